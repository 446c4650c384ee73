// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (the engine is not here): data sent with a UI event.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
