// Part of the engine stand-in (Unity's serialized event listeners, which are not here): a listener that the editor set
// on an event in a prefab (a component, its method and the argument the editor gave). It is copied with the object,
// pointing at the copy's control and root. The component is looked up when pressed: the first of its class on the
// control or its parents, else on the root or below it, so a card template's own script, added when the window wakes,
// is the one of the card's copy.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine.Events
{
    [Serializable]
    public class PersistentCall
    {
        public GameObject control;
        public GameObject root;
        public string typeName;
        public string methodName;
        public string argument;

        // A method that takes the editor's argument, or the event's own value (dynamic), or nothing.
        internal void Invoke(object[] eventArgs)
        {
            var target = Lineage(control.transform).Concat(root.Hierarchy()).SelectMany(g => g.components)
                .FirstOrDefault(c => c.GetType().Name == typeName)
                ?? throw new InvalidOperationException("no component " + typeName + " for " + methodName);
            var method = target.GetType().GetMethods().Where(m => m.Name == methodName && m.GetParameters().Length <= 1)
                .OrderByDescending(m => m.GetParameters().Length == (argument != null || eventArgs.Length > 0 ? 1 : 0)).First();
            var parameters = method.GetParameters();
            object[] values = parameters.Length == 0 ? new object[0]
                : argument == null ? eventArgs
                : new[] { parameters[0].ParameterType.IsEnum ? Enum.Parse(parameters[0].ParameterType, argument, true)
                    : Convert.ChangeType(argument, parameters[0].ParameterType, CultureInfo.InvariantCulture) };
            method.Invoke(target, values);
        }

        static IEnumerable<GameObject> Lineage(Transform t)
        {
            for (; t != null; t = t.parent) yield return t.gameObject;
        }
    }
}
