// Stand-in for Unity's UnityEngine.Touch (the engine is not here): one finger's state in a frame.
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public TouchPhase phase { get; set; }

        public TouchType type { get; set; }
    }
}
