// Stand-in for Unity's UnityEngine.EventSystems.ExecuteEvents (the engine is not here): delivers a UI event to the enabled
// handlers on an object, or on the first object up the hierarchy that has one. A handler's exception is logged.
using System;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        /// <summary>
        /// The call on each handler is one Action&lt;T&gt; here, whereas Unity's Execute also takes
        /// the event data and passes it to an EventFunction&lt;T&gt; delegate.
        /// </summary>
        public static bool Execute<T>(GameObject target, Action<T> functor) where T : class
        {
            if (target == null)
            {
                return false;
            }
            var handled = false;
            foreach (var component in target.GetComponents<Component>())
            {
                var handler = component as T;
                var behaviour = component as Behaviour;
                if (handler == null || behaviour != null && !(behaviour.enabled && behaviour.gameObject.activeInHierarchy))
                {
                    continue;
                }
                handled = true;
                try
                {
                    functor(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handled;
        }

        public static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> functor) where T : class
        {
            var handlerObject = GetEventHandler<T>(root);
            Execute(handlerObject, functor);
            return handlerObject;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : class
        {
            for (var t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                foreach (var component in t.gameObject.GetComponents<Component>())
                {
                    var behaviour = component as Behaviour;
                    if (component is T && (behaviour == null || behaviour.enabled && behaviour.gameObject.activeInHierarchy))
                    {
                        return t.gameObject;
                    }
                }
            }
            return null;
        }
    }
}
