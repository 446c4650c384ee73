// Stand-in for Unity's UnityEngine.EventSystems.IDragHandler (the engine is not here): receives a drag's moves.
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }
}
