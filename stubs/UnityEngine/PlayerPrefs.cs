// Stand-in for Unity's UnityEngine.PlayerPrefs (the engine is not here): a small JSON key/value file, PlayerPrefs.json in
// Application.persistentDataPath, read on first use and written on each Set and Save.
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static string _file;
        private static JsonObject _values;

        private static JsonObject Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (file != _file)
                {
                    _file = file;
                    _values = (File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)) as JsonObject : null) ?? new JsonObject();
                }
                return _values;
            }
        }

        // A key stored with another type reads as the default, as in Unity.
        private static JsonNode Get(string key, JsonValueKind kind)
        {
            JsonNode node;
            return Values.TryGetPropertyValue(key, out node) && node != null && node.GetValueKind() == kind ? node : null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            var node = Get(key, JsonValueKind.Number);
            return node == null ? defaultValue : node.GetValue<int>();
        }

        public static string GetString(string key, string defaultValue = "")
        {
            var node = Get(key, JsonValueKind.String);
            return node == null ? defaultValue : node.GetValue<string>();
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save()
        {
            var text = Values.ToJsonString();
            File.WriteAllText(_file, text);
        }
    }
}
