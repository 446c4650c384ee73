// Stand-in for Unity's UnityEngine.Component (the engine is not here): a part attached to a GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;

        internal override string GetName() => owner.name;
        internal override void SetName(string value) => owner.name = value;

        public T GetComponent<T>() => owner.GetComponent<T>();
        public Component GetComponent(Type type) => owner.GetComponent(type);
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();

        internal override void DestroyNow()
        {
            // Here a Transform is silently kept, whereas Unity also refuses to destroy it but logs
            // an error.
            if (destroyed || this is Transform) return;
            destroyed = true;
            owner.components.Remove(this);
        }
    }
}
