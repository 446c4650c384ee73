// Stand-in for the JSONObject asset's JSONObject class (the asset is not here): a JSON tree read and written with
// System.Text.Json. An object keeps its keys and values in two parallel lists, so [int] reads the values in order.
// Text that is not JSON gives a NULL object.
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type
    {
        NULL,
        STRING,
        NUMBER,
        OBJECT,
        ARRAY,
        BOOL
    }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public float n;
    public long i;
    public bool b;
    bool isInteger;

    public JSONObject()
    {
    }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT)
        {
            keys = new List<string>();
        }
        if (t == Type.OBJECT || t == Type.ARRAY)
        {
            list = new List<JSONObject>();
        }
    }

    public JSONObject(string json)
    {
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                Read(document.RootElement);
            }
        }
        catch (JsonException)
        {
            type = Type.NULL;
        }
    }

    JSONObject(JsonElement element)
    {
        Read(element);
    }

    public bool IsNull
    {
        get { return type == Type.NULL; }
    }

    public bool IsObject
    {
        get { return type == Type.OBJECT; }
    }

    public bool IsArray
    {
        get { return type == Type.ARRAY; }
    }

    public int Count
    {
        get { return list == null ? -1 : list.Count; }
    }

    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
    }

    public JSONObject this[string key]
    {
        get { return HasField(key) ? list[keys.IndexOf(key)] : null; }
    }

    public bool HasField(string name)
    {
        return IsObject && keys.Contains(name);
    }

    public void AddField(string name, string value)
    {
        AddField(name, new JSONObject { type = Type.STRING, str = value });
    }

    public void AddField(string name, long value)
    {
        AddField(name, Number(value));
    }

    public void AddField(string name, JSONObject value)
    {
        // In this stub, an array or other non-object value turns into an empty object here and
        // loses its entries. The JSONObject asset instead keeps an array's entries under the keys
        // "0", "1" and so on. A null value is also added as a field here, where the asset ignores
        // it.
        if (!IsObject)
        {
            type = Type.OBJECT;
            keys = new List<string>();
            list = new List<JSONObject>();
        }
        keys.Add(name);
        list.Add(value);
    }

    public void SetField(string name, long value)
    {
        if (HasField(name))
        {
            list[keys.IndexOf(name)] = Number(value);
        }
        else
        {
            AddField(name, value);
        }
    }

    // Compact JSON text.
    public override string ToString()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer);
            }
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    static JSONObject Number(long value)
    {
        return new JSONObject { type = Type.NUMBER, i = value, n = value, isInteger = true };
    }

    void Read(JsonElement element)
    {
        switch (element.ValueKind)
        {
        case JsonValueKind.Object:
            type = Type.OBJECT;
            keys = new List<string>();
            list = new List<JSONObject>();
            foreach (JsonProperty property in element.EnumerateObject())
            {
                keys.Add(property.Name);
                list.Add(new JSONObject(property.Value));
            }
            break;
        case JsonValueKind.Array:
            type = Type.ARRAY;
            list = new List<JSONObject>();
            foreach (JsonElement item in element.EnumerateArray())
            {
                list.Add(new JSONObject(item));
            }
            break;
        case JsonValueKind.String:
            type = Type.STRING;
            str = element.GetString();
            break;
        case JsonValueKind.Number:
            type = Type.NUMBER;
            isInteger = element.TryGetInt64(out i);
            double d = element.GetDouble();
            n = (float)d;
            if (!isInteger)
            {
                i = (long)d;
            }
            break;
        case JsonValueKind.True:
        case JsonValueKind.False:
            type = Type.BOOL;
            b = element.GetBoolean();
            break;
        default:
            type = Type.NULL;
            break;
        }
    }

    void Write(Utf8JsonWriter writer)
    {
        switch (type)
        {
        case Type.OBJECT:
            writer.WriteStartObject();
            for (int k = 0; k < keys.Count; k++)
            {
                writer.WritePropertyName(keys[k]);
                list[k].Write(writer);
            }
            writer.WriteEndObject();
            break;
        case Type.ARRAY:
            writer.WriteStartArray();
            foreach (JSONObject item in list)
            {
                item.Write(writer);
            }
            writer.WriteEndArray();
            break;
        case Type.STRING:
            writer.WriteStringValue(str);
            break;
        case Type.NUMBER:
            if (isInteger)
            {
                writer.WriteNumberValue(i);
            }
            else
            {
                writer.WriteNumberValue(n);
            }
            break;
        case Type.BOOL:
            writer.WriteBooleanValue(b);
            break;
        default:
            writer.WriteNullValue();
            break;
        }
    }
}
