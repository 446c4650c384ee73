// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0> (the engine is not here): an event whose listeners take one argument.
namespace UnityEngine.Events
{
    [System.Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeCalls<UnityAction<T0>>(call => call(arg0), arg0);
        }
    }
}
