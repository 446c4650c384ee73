// Stand-in for Unity's UnityEngine.EventSystems.IPointerClickHandler (the engine is not here): receives a press and release on the same object.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
