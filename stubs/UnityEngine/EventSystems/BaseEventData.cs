// Stand-in for Unity's UnityEngine.EventSystems.BaseEventData (the engine is not here): data sent with a UI event.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        protected EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }
}
