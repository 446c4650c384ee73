// Stand-in for Unity's UnityEngine.GameObject (the engine is not here): an object in the scene holding components, with activation and lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every live object of the scene (prefab assets loaded by Resources are not in it), in creation order.
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        // isAsset: part of a prefab loaded by Resources. placeholder: made from a prefab stand-in, so
        // transform.Find makes missing children. onDemand: a made-up blank child, GetComponent<T> adds T.
        internal bool isAsset, placeholder, onDemand, keepOnLoad, dying;

        public GameObject(string name) : this(name, false, false) { }

        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            isAsset = asset;
            Attach(rect ? new RectTransform() : new Transform());
            if (!asset) sceneObjects.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;

        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && !isAsset && !dying && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public bool active => activeInHierarchy;

        public void SetActive(bool value)
        {
            if (activeSelfValue == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (activeInHierarchy != was) ActivationChanged(!was);
        }

        // Runs Awake/OnEnable (or OnDisable) on this object and its active children, parents first.
        internal void ActivationChanged(bool on)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray())
            {
                if (activeInHierarchy != on) return;
                if (on) b.Activate(); else b.Deactivate();
            }
            foreach (var child in transform.children.ToArray())
                if (child.gameObject.activeSelfValue && activeInHierarchy == on) child.gameObject.ActivationChanged(on);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
            // Asking for Transform, or for RectTransform once the swap above is done, returns the
            // existing transform in this stub, where Unity does not add a second transform
            // component.
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.m_Type0) == null) AddComponent(r.m_Type0);
            // No DisallowMultipleComponent check is made in this stub, so a second copy of such a
            // component is added, where Unity refuses it.
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            if (c is MonoBehaviour b && !isAsset)
            {
                PlayerLoop.behaviours.Add(b);
                if (activeInHierarchy) b.Activate();
            }
        }

        public T GetComponent<T>() => GetComponent(typeof(T)) is T c ? c : default;

        public Component GetComponent(Type type)
        {
            var found = components.FirstOrDefault(type.IsInstanceOfType);
            // In this stub a component missing on an onDemand child is created and then filled by
            // Resources, where Unity's GetComponent returns null when the object lacks the type.
            if (found is null && onDemand && !type.IsAbstract && typeof(Component).IsAssignableFrom(type))
            {
                found = AddComponent(type);
                Resources.Fill(found, 1, new[] { type });
            }
            return found;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        // Looks up the hierarchy for a component that is there: a made-on-demand child adds nothing here.
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.components.OfType<T>().FirstOrDefault() is T c) return c;
            return default;
        }

        // This object and all its descendants, depth first.
        internal IEnumerable<GameObject> Hierarchy() =>
            new[] { this }.Concat(transform.children.SelectMany(c => c.gameObject.Hierarchy()));

        public static GameObject Find(string name)
        {
            if (!name.Contains('/'))
                return sceneObjects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
            var parts = name.TrimStart('/').Split('/', 2);
            return sceneObjects.Where(g => g.transform.parent is null && g.name == parts[0])
                .Select(g => parts.Length == 1 ? g.transform : g.transform.Find(parts[1], false))
                .FirstOrDefault(t => t != null && t.gameObject.activeInHierarchy)?.gameObject;
        }

        // A blank placeholder child (see Resources).
        internal GameObject MakeBlankChild(string childName)
        {
            var child = new GameObject(childName, isAsset, true) { placeholder = true, onDemand = true };
            child.transform.SetParent(transform, false);
            return child;
        }

        internal override void DestroyNow()
        {
            if (dying) return;
            bool wasActive = activeInHierarchy;
            dying = true;
            if (wasActive) ActivationChanged(false);
            foreach (var b in components.OfType<MonoBehaviour>().ToArray()) b.DestroyNow();
            foreach (var child in transform.children.ToArray()) child.gameObject.DestroyNow();
            transform.parent?.children.Remove(transform);
            foreach (var c in components) c.destroyed = true;
            destroyed = true;
            sceneObjects.Remove(this);
        }
    }
}
