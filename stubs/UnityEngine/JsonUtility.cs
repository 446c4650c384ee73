// Stand-in for Unity's UnityEngine.JsonUtility (the engine is not here): JSON of an object's serialized fields by Unity's
// rules. Public fields and non-public [SerializeField] fields are written; static, readonly and [NonSerialized] fields,
// properties, engine objects and types that are neither primitive, string, enum, [Serializable] project types, nor
// arrays or List<T> of those (e.g. Dictionary) are skipped. Reading keeps a field's value when the JSON lacks it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            var stream = new MemoryStream();
            var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (var writer = new Utf8JsonWriter(stream, options))
            {
                WriteObject(writer, obj, obj.GetType(), 0);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            JsonNode node;
            try
            {
                node = JsonNode.Parse(json);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
            var obj = node as JsonObject;
            if (obj == null)
            {
                throw new ArgumentException("JSON must represent an object type.");
            }
            // No check refuses MonoBehaviour or ScriptableObject types here, whereas Unity's
            // FromJson throws for them and they must be read with FromJsonOverwrite.
            return (T)ReadObject(obj, New(typeof(T)), typeof(T));
        }

        private static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType) && (t == type || t.Namespace != "UnityEngine"); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && IsSerializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        private static bool IsLeaf(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string);
        }

        private static bool IsComposite(Type t)
        {
            // Requiring this assembly means that [Serializable] types from other assemblies are
            // skipped in this stub, whereas Unity writes them from any assembly.
            return t.Assembly == typeof(JsonUtility).Assembly && t.IsDefined(typeof(SerializableAttribute), false)
                && !t.IsAbstract && !t.IsInterface && !t.IsEnum && !typeof(Object).IsAssignableFrom(t);
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        }

        private static bool IsSerializable(Type t)
        {
            var element = ElementType(t);
            if (element != null)
            {
                return ElementType(element) == null && (IsLeaf(element) || IsComposite(element));
            }
            return IsLeaf(t) || IsComposite(t);
        }

        private static object New(Type t)
        {
            if (t == typeof(string))
            {
                return string.Empty;
            }
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(t, true);
            }
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            foreach (var f in Fields(type))
            {
                if (depth >= MaxDepth && !IsLeaf(f.FieldType))
                {
                    continue;
                }
                writer.WritePropertyName(f.Name);
                WriteValue(writer, f.GetValue(obj), f.FieldType, depth + 1);
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            var element = ElementType(type);
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? string.Empty);
            }
            else if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (type == typeof(float))
            {
                writer.WriteNumberValue((float)value);
            }
            else if (type == typeof(double))
            {
                writer.WriteNumberValue((double)value);
            }
            else if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
            }
            else if (IsLeaf(type))
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else if (element != null)
            {
                writer.WriteStartArray();
                if (value != null)
                {
                    foreach (var item in (IEnumerable)value)
                    {
                        WriteValue(writer, item, element, depth);
                    }
                }
                writer.WriteEndArray();
            }
            else
            {
                WriteObject(writer, value ?? New(type), type, depth);
            }
        }

        private static object ReadObject(JsonObject json, object target, Type type)
        {
            foreach (var f in Fields(type))
            {
                JsonNode node;
                if (json.TryGetPropertyValue(f.Name, out node) && node != null)
                {
                    f.SetValue(target, ReadValue(node, f.FieldType, f.GetValue(target)));
                }
            }
            return target;
        }

        private static object ReadValue(JsonNode node, Type type, object current)
        {
            var element = ElementType(type);
            if (element != null)
            {
                var array = node as JsonArray;
                if (array == null)
                {
                    return current;
                }
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (var item in array)
                {
                    var blank = New(element);
                    list.Add(item == null ? blank : ReadValue(item, element, blank));
                }
                if (!type.IsArray)
                {
                    return list;
                }
                var result = Array.CreateInstance(element, list.Count);
                list.CopyTo(result, 0);
                return result;
            }
            if (!IsLeaf(type))
            {
                var obj = node as JsonObject;
                return obj == null ? current : ReadObject(obj, current ?? New(type), type);
            }
            var value = node as JsonValue;
            if (value == null)
            {
                return current;
            }
            var kind = value.GetValueKind();
            var text = kind == JsonValueKind.String ? value.GetValue<string>() : value.ToJsonString();
            if (type == typeof(string))
            {
                return text;
            }
            if (type == typeof(bool))
            {
                if (kind == JsonValueKind.True || kind == JsonValueKind.False)
                {
                    return kind == JsonValueKind.True;
                }
                decimal flag;
                return decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out flag) ? flag != 0 : current;
            }
            // Accepting an enum's name as a JSON string is an addition of this stub, where Unity
            // reads enum fields only from numbers.
            if (type.IsEnum && kind == JsonValueKind.String && Enum.IsDefined(type, text))
            {
                return Enum.Parse(type, text);
            }
            if (type == typeof(float) || type == typeof(double))
            {
                double real;
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real)
                    ? Convert.ChangeType(real, type, CultureInfo.InvariantCulture)
                    : current;
            }
            decimal number;
            if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                return current;
            }
            number = decimal.Truncate(number);
            return type.IsEnum
                ? Enum.ToObject(type, (long)number)
                : Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
        }
    }
}
