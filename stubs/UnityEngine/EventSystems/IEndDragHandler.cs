// Stand-in for Unity's UnityEngine.EventSystems.IEndDragHandler (the engine is not here): receives a drag's end.
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}
