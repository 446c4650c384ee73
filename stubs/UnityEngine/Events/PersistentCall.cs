// Part of the engine stand-in (Unity's serialized event listeners, which are not here): a listener that the editor set
// on an event in a prefab (a component, its method and the argument the editor gave). It is copied with the object,
// pointing at the copy's component.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;

        // A method that takes the editor's argument, or the event's own value (dynamic), or nothing.
        internal void Invoke(object[] eventArgs)
        {
            var method = target.GetType().GetMethods().Where(m => m.Name == methodName && m.GetParameters().Length <= 1)
                .OrderByDescending(m => m.GetParameters().Length == (argument != null || eventArgs.Length > 0 ? 1 : 0)).First();
            var parameters = method.GetParameters();
            object[] values = parameters.Length == 0 ? new object[0]
                : argument == null ? eventArgs
                : new[] { parameters[0].ParameterType.IsEnum ? Enum.Parse(parameters[0].ParameterType, argument, true)
                    : Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
            method.Invoke(target, values);
        }
    }
}
