// Stand-in for Unity's UnityEngine.MonoBehaviour (the engine is not here): script base whose messages
// (Awake, OnEnable, Start, Update, ...) are found by reflection and called by the frame runner like Unity does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        static readonly ConcurrentDictionary<(Type, string, string), MethodInfo> methods = new ConcurrentDictionary<(Type, string, string), MethodInfo>();

        // awoken: Awake ran. running: OnEnable ran and OnDisable not since. started: Start ran.
        internal bool awoken, running, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal void Activate()
        {
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
            }
            if (enabled && !running && gameObject.activeInHierarchy)
            {
                running = true;
                Send("OnEnable");
            }
        }

        internal void Deactivate()
        {
            StopAllCoroutines();
            if (!running) return;
            running = false;
            Send("OnDisable");
        }

        internal override void EnabledChanged()
        {
            if (!awoken || destroyed || !gameObject.activeInHierarchy || running == enabled) return;
            running = enabled;
            Send(enabled ? "OnEnable" : "OnDisable");
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Deactivate();
            if (awoken) Send("OnDestroy");
            PlayerLoop.behaviours.Remove(this);
            base.DestroyNow();
        }

        // The method a message or a by-name call reaches: declared on the type or a base class, any access; of its
        // overloads, the one whose parameters take the arguments, else the first that takes no more of them.
        static MethodInfo FindMethod(Type type, string name, object[] args) =>
            methods.GetOrAdd((type, name, args.Length == 0 ? string.Empty : string.Join(",", args.Select(a => a == null ? "null" : a.GetType().FullName))), (key, arguments) =>
        {
            for (var t = key.Item1; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == key.Item2 && x.GetParameters().Length <= arguments.Length).ToList();
                var m = found.FirstOrDefault(x => Takes(x.GetParameters(), arguments)) ?? found.FirstOrDefault();
                if (m != null) return m;
            }
            return null;
        }, args);

        static bool Takes(ParameterInfo[] parameters, object[] args) => parameters.Length == args.Length
            && parameters.Select((p, i) => args[i] == null ? !p.ParameterType.IsValueType : p.ParameterType.IsInstanceOfType(args[i])).All(ok => ok);

        // Calls a message if the script has it; an exception is logged and the caller goes on, like Unity.
        internal object Send(string message, params object[] args)
        {
            var m = FindMethod(GetType(), message, args);
            if (m == null) return null;
            try
            {
                return m.Invoke(this, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            if (FindMethod(GetType(), methodName, new[] { value }) == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Send(methodName, value) is IEnumerator routine ? Begin(routine, methodName) : null;
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine, methodName);
            coroutines.Add(co);
            PlayerLoop.coroutines.Add(co);
            co.Step();
            return co;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var co in coroutines.Where(c => c.methodName == methodName).ToArray()) co.Stop();
        }

        public void StopAllCoroutines()
        {
            foreach (var co in coroutines.ToArray()) co.Stop();
        }

        public void Invoke(string methodName, float time) => PlayerLoop.ScheduleInvoke(this, methodName, time);

        public static void print(object message) => Debug.Log(message);
    }
}
