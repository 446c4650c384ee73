// Stand-in for Unity's UnityEngine.Events.UnityEvent (the engine is not here): an event whose listeners take no arguments.
namespace UnityEngine.Events
{
    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            InvokeCalls<UnityAction>(call => call());
        }
    }
}
