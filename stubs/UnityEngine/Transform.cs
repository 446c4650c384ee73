// Stand-in for Unity's UnityEngine.Transform (the engine is not here): the hierarchy (parent, children, sibling order)
// and plain positions; the world position is the parent chain's offsets with scales multiplied, without rotation.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each transform's parent link and ordered child list in step, and derives world
    /// position and scale recursively up the parent chain.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Transform parentValue;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);

        public Transform parent
        {
            get => parentValue;
            set => SetParent(value);
        }

        public int childCount => children.Count;

        public Vector3 position
        {
            get => parentValue is null ? localPosition : parentValue.TransformPoint(localPosition);
            set => localPosition = parentValue is null ? value : parentValue.InverseTransformPoint(value);
        }

        Vector3 lossyScale
        {
            get
            {
                var s = parentValue is null ? new Vector3(1, 1, 1) : parentValue.lossyScale;
                return new Vector3(s.x * localScale.x, s.y * localScale.y, s.z * localScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 o = position, s = lossyScale;
            return new Vector3(o.x + p.x * s.x, o.y + p.y * s.y, o.z + p.z * s.z);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 o = position, s = lossyScale;
            return new Vector3(Divide(p.x - o.x, s.x), Divide(p.y - o.y, s.y), Divide(p.z - o.z, s.z));
        }

        static float Divide(float a, float b) => b == 0 ? 0 : a / b;

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentValue)) return;
            var world = position;
            bool wasActive = gameObject.activeInHierarchy;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            if (worldPositionStays) position = world;
            if (gameObject.activeInHierarchy != wasActive) gameObject.ActivationChanged(!wasActive);
        }

        // Finds a descendant by a path of names "a/b/c"; inside placeholders missing children are made on demand.
        public Transform Find(string path) => Find(path, gameObject.placeholder);

        internal Transform Find(string path, bool makeMissing)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                var next = t.children.FirstOrDefault(c => c.name == part);
                if (next is null && makeMissing && t.gameObject.placeholder) next = t.gameObject.MakeBlankChild(part).transform;
                if (next is null) return null;
                t = next;
            }
            return t;
        }

        public Transform GetChild(int index) => children[index];

        // True for the transform itself and for any of its descendants.
        public bool IsChildOf(Transform parent)
        {
            for (var t = this; t != null; t = t.parentValue)
                if (ReferenceEquals(t, parent)) return true;
            return false;
        }

        /// <summary>
        /// A root gives 0 here, whereas Unity gives its index among the scene's root objects.
        /// </summary>
        public int GetSiblingIndex() => parentValue is null ? 0 : parentValue.children.IndexOf(this);

        public void SetAsLastSibling()
        {
            // On a root this does nothing, while Unity moves the object to the end of the scene's
            // roots.
            if (parentValue is null) return;
            parentValue.children.Remove(this);
            parentValue.children.Add(this);
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // Copies the local placement (Instantiate, or AddComponent<RectTransform> swapping the transform).
        internal virtual void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
        }

        // Puts t in this transform's place (AddComponent<RectTransform> on a plain object, as Unity does).
        internal void ReplaceWith(Transform t)
        {
            t.CopyFrom(this);
            t.owner = owner;
            t.parentValue = parentValue;
            t.children = children;
            foreach (var c in children) c.parentValue = t;
            if (parentValue != null) parentValue.children[parentValue.children.IndexOf(this)] = t;
            owner.components[0] = t;
            destroyed = true;
        }
    }
}
