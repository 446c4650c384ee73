// Stand-in for Unity's UnityEngine.Resources (the engine is not here): loads from the Resources folder beside the program.
// A prefab is Resources/<path>.prefab listing its root's component classes, one a line (and "field count" lines for
// the lengths of editor-made lists, "field = PATH" lines for a field's part that the editor laid deeper than the root,
// "PATH [Toggle] => Component.Method [argument]" lines for the listeners the editor sets on the Button (or Toggle) at
// PATH under the root, "." for the root itself, and "PATH Component field=value" lines for a component the editor put on
// the child at PATH (or the one already there, on the root for "."), with the values of its text, number or bool
// fields); loading it makes a blank placeholder asset (see Fill). Text files (.txt,
// .json, .bytes) load as TextAsset; art is a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        // How deep placeholder children get their own reference fields filled.
        const int MaxFillDepth = 2;
        static readonly string[] TextExtensions = { ".txt", ".json", ".bytes" };
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();

        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var folder = Path.Combine(Root, path);
            if (!Directory.Exists(folder)) return new T[0];
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.Combine(path, Path.GetRelativePath(folder, f)).Replace('\\', '/'))
                .Select(f => f.Substring(0, f.Length - Path.GetExtension(f).Length))
                .Distinct().Select(Load<T>).Where(a => a != null).ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true };

        internal static void Clear() => cache.Clear();

        static Object Load(string path, Type type)
        {
            if (cache.TryGetValue((path, type), out var asset)) return asset;
            var file = Path.Combine(Root, path);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var prefab = File.Exists(file + ".prefab") ? LoadPrefab(path, file + ".prefab") : null;
                asset = type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab?.GetComponent(type);
            }
            if (asset == null && (type == typeof(Object) || type == typeof(TextAsset)))
            {
                var text = TextExtensions.Select(e => file + e).FirstOrDefault(File.Exists);
                if (text != null) asset = new TextAsset(File.ReadAllText(text)) { name = Path.GetFileName(path) };
            }
            if (asset == null && type != typeof(Object) && type != typeof(TextAsset) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
                asset = (Object)Activator.CreateInstance(type);
            if (asset != null) asset.name = Path.GetFileName(path);
            return cache[(path, type)] = asset;
        }

        static GameObject LoadPrefab(string path, string file)
        {
            if (cache.TryGetValue((path, typeof(GameObject)), out var loaded)) return (GameObject)loaded;
            var prefab = new GameObject(Path.GetFileName(path), true, true) { placeholder = true };
            var counts = new Dictionary<string, int>();
            var listeners = new List<string>();
            var places = new Dictionary<string, string>();
            var parts = new List<string[]>();
            foreach (var line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                if (line.Contains(" = "))
                {
                    var place = line.Split(" = ", 2);
                    places[place[0].Trim()] = place[1].Trim();
                    continue;
                }
                if (line.Contains(" => "))
                {
                    listeners.Add(line);
                    continue;
                }
                var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 2 && int.TryParse(words[1], out var count))
                {
                    counts[words[0]] = count;
                    continue;
                }
                if (words.Length > 1)
                {
                    parts.Add(words);
                    continue;
                }
                var type = ComponentType(line);
                if (type == null) Debug.LogError("Prefab " + path + ": no component class " + line);
                else prefab.AddComponent(type);
            }
            foreach (var c in prefab.components.ToArray()) Fill(c, 1, new[] { c.GetType() }, counts, places);
            foreach (var words in parts)
            {
                var holder = At(prefab, words[0]);
                var partType = ComponentType(words[1]);
                var part = holder.components.FirstOrDefault(partType.IsInstanceOfType) ?? holder.AddComponent(partType);
                foreach (var field in words.Skip(2).Select(w => w.Split('=', 2)))
                {
                    var info = part.GetType().GetField(field[0]);
                    info.SetValue(part, Convert.ChangeType(field[1], info.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                }
            }
            foreach (var line in listeners) AddListener(prefab, path, line);
            cache[(path, typeof(GameObject))] = prefab;
            return prefab;
        }

        // The object a prefab line names: "." for the root, else the path under it (made if missing).
        static GameObject At(GameObject prefab, string path) => path == "." ? prefab : prefab.transform.Find(path, true).gameObject;

        static Type ComponentType(string name) => typeof(Resources).Assembly.GetTypes()
            .FirstOrDefault(t => (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t));

        // "PATH [Toggle] => Component.Method [argument]": the component is the first of that class on PATH or its parents,
        // else on the root or below it, looked up when pressed (see PersistentCall); the object at PATH gets a Button (a
        // Toggle) unless it has one.
        static void AddListener(GameObject prefab, string path, string line)
        {
            var sides = line.Split(" => ", 2);
            var call = sides[1].Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            int dot = call[0].LastIndexOf('.');
            string typeName = call[0].Substring(0, dot);
            var control = sides[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var holder = At(prefab, control[0]);
            if (ComponentType(typeName) == null)
            {
                Debug.LogError("Prefab " + path + ": no component class " + typeName + " for " + line);
                return;
            }
            UnityEngine.Events.UnityEventBase onPress = control.Length > 1 && control[1] == "Toggle"
                ? (holder.components.OfType<UI.Toggle>().FirstOrDefault() ?? holder.AddComponent<UI.Toggle>()).onValueChanged
                : (holder.components.OfType<UI.Button>().FirstOrDefault() ?? holder.AddComponent<UI.Button>()).onClick;
            onPress.AddPersistentListener(holder, prefab, typeName, call[0].Substring(dot + 1), call.Length > 1 ? call[1] : null);
        }

        // The placeholder rule: a script's serialized reference field (GameObject or a component) that is still null
        // gets a blank child named after the field carrying that component, whose own fields are filled in turn up to
        // MaxFillDepth, never making again a type already on the chain. A list or array field that the prefab file
        // gives a length ("field count" line, for editor-made rows such as OrdersWindow.regions) gets that many blank
        // parts named field0, field1, ...; other null serialized fields get the empty value Unity's loading gives
        // them ("", empty array or list, a new [Serializable] object).
        internal static void Fill(Component c, int depth, Type[] chain, Dictionary<string, int> counts = null, Dictionary<string, string> places = null)
        {
            if (!Cloner.IsEngineType(c.GetType())) FillFields(c, c.transform, depth, chain, counts, places);
        }

        static void FillFields(object target, Transform host, int depth, Type[] chain, Dictionary<string, int> counts, Dictionary<string, string> places = null)
        {
            foreach (var f in Cloner.SerializedFields(target.GetType()))
            {
                var type = f.FieldType;
                var value = f.GetValue(target);
                var element = type.IsArray ? type.GetElementType()
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
                if (element != null && counts != null && counts.TryGetValue(f.Name, out var count) && (value == null || ((IList)value).Count == 0))
                {
                    var list = type.IsArray ? Array.CreateInstance(element, count) : (IList)Activator.CreateInstance(type);
                    for (int i = 0; i < count; i++)
                    {
                        var item = Part(host, f.Name + i, element, depth, chain, counts);
                        if (type.IsArray) list[i] = item; else list.Add(item);
                    }
                    f.SetValue(target, list);
                }
                else if (value != null) continue;
                else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                {
                    if (type.IsAbstract || chain.Contains(type)) continue;
                    f.SetValue(target, Part(host, places != null && places.TryGetValue(f.Name, out var place) ? place : f.Name, type, depth, chain, counts));
                }
                else if (type == typeof(string)) f.SetValue(target, "");
                else if (type.IsArray) f.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (!typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) f.SetValue(target, Activator.CreateInstance(type));
            }
        }

        // A blank part under host: a child, the component on it (filled in turn), or a [Serializable] row whose own
        // references are made under that child.
        static object Part(Transform host, string name, Type type, int depth, Type[] chain, Dictionary<string, int> counts)
        {
            var child = host.Find(name, true).gameObject;
            if (type == typeof(GameObject)) return child;
            if (typeof(Component).IsAssignableFrom(type))
            {
                var part = child.components.FirstOrDefault(type.IsInstanceOfType) ?? child.AddComponent(type);
                if (depth < MaxFillDepth) Fill(part, depth + 1, chain.Append(type).ToArray(), counts);
                return part;
            }
            var row = Activator.CreateInstance(type);
            FillFields(row, child.transform, depth, chain, counts);
            return row;
        }
    }
}
