// Stand-in for Unity's UnityEngine.EventSystems.IBeginDragHandler (the engine is not here): receives a drag's start.
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }
}
