// Stand-in for Unity's UnityEngine.Rect (the engine is not here): an axis-aligned rectangle from its corner and size.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }

        public float y { get; set; }

        public float width { get; set; }

        public float height { get; set; }

        public bool Contains(Vector2 point)
        {
            return point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        }
    }
}
