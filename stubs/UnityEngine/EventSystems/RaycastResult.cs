// Stand-in for Unity's UnityEngine.EventSystems.RaycastResult (the engine is not here): the object found under a pointer.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }
}
