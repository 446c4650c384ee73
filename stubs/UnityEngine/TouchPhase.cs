// Stand-in for Unity's UnityEngine.TouchPhase (the engine is not here).
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
        Canceled = 4
    }
}
