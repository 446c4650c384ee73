// Stand-in for Unity's UnityEngine.Object (the engine is not here): base of all engine objects, with Unity's "fake null" after Destroy.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Treats a destroyed object as equal to null and as false, as Unity does; DontDestroyOnLoad
    /// here marks the object's GameObject without checking that it is a root, whereas Unity keeps
    /// only root objects across loads.
    /// </summary>
    public class Object
    {
        static int lastId;
        readonly int id = ++lastId;
        string _name = "";
        internal bool destroyed;

        public string name
        {
            get => GetName();
            set => SetName(value);
        }

        internal virtual string GetName() => _name;
        internal virtual void SetName(string value) => _name = value;

        public override string ToString() => this ? name + " (" + GetType().FullName + ")" : "null";
        public override bool Equals(object other) => (other == null || other is Object) && this == other as Object;
        public override int GetHashCode() => id;

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return !b;
            if (b is null) return a.destroyed;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = Cloner.CloneHierarchy(source, parent);
            return (T)map[original];
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) PlayerLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) obj.DestroyNow();
        }

        internal virtual void DestroyNow() => destroyed = true;

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.keepOnLoad = true;
        }

        public static Object FindObjectOfType(Type type) =>
            GameObject.sceneObjects.Where(g => g.activeInHierarchy).SelectMany(g => g.components)
                .FirstOrDefault(c => type.IsInstanceOfType(c) && c);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    }
}
