// Stand-in for Unity's UnityEngine.Events.UnityEventBase (the engine is not here): the listener list shared by
// UnityEvent and UnityEvent<T0>. Listeners run in the order added; adding or removing during Invoke affects the
// next Invoke only; a listener's exception is logged and the others still run. The editor's (persistent) listeners are
// serialized with the event and run first, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> m_Calls = new List<Delegate>();
        private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        internal void AddPersistentListener(GameObject control, GameObject root, string typeName, string methodName, string argument)
        {
            m_PersistentCalls.Add(new PersistentCall { control = control, root = root, typeName = typeName, methodName = methodName, argument = argument });
        }

        protected void AddCall(Delegate call)
        {
            m_Calls.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            m_Calls.RemoveAll(c => c.Target == call.Target && c.Method == call.Method);
        }

        public void RemoveAllListeners()
        {
            m_Calls.Clear();
        }

        protected void InvokeCalls<T>(Action<T> invoke, params object[] args) where T : Delegate
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                try
                {
                    call.Invoke(args);
                }
                catch (Exception e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            foreach (var call in m_Calls.ToArray())
            {
                try
                {
                    invoke((T)call);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
