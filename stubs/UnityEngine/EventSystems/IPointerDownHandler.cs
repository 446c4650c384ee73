// Stand-in for Unity's UnityEngine.EventSystems.IPointerDownHandler (the engine is not here): receives a press on the object.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
