// Stand-in for Unity's UnityEngine.EventSystems.IPointerEnterHandler (the engine is not here): receives the pointer moving onto the object.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
