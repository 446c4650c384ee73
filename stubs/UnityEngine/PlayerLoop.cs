// Stand-in for Unity's player loop (the engine is not here): runs the frames that call the scripts' messages,
// step coroutines and Invoke timers, and carry out deferred Destroy and scene loads, on the virtual clock.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float FrameLength = 1f / 30;
        // A long wait runs at most this many frames (longer ones), so that hours pass quickly.
        const int MaxFramesPerAdvance = 300;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float time, int frame)> invokes = new List<(MonoBehaviour, string, float, int)>();
        static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        internal static bool inFrame;

        // One frame: Start for new scripts, Update, coroutines, Invoke timers, LateUpdate,
        // end-of-frame coroutines, due Destroys, then a requested scene load.
        public static void RunFrame(float deltaTime = FrameLength)
        {
            inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                foreach (var b in behaviours.ToArray())
                    if (b.running && !b.started)
                    {
                        b.started = true;
                        b.Send("Start");
                    }
                SendToRunning("Update");
                StepCoroutines(false);
                foreach (var call in invokes.Where(i => Time.frameCount > i.frame && Time.time >= i.time).ToArray())
                {
                    invokes.Remove(call);
                    if (call.target) call.target.Send(call.method);
                }
                SendToRunning("LateUpdate");
                StepCoroutines(true);
                foreach (var d in destroys.Where(d => Time.time >= d.time).ToArray())
                {
                    destroys.Remove(d);
                    d.target.DestroyNow();
                }
            }
            finally
            {
                inFrame = false;
            }
            SceneManager.FinishLoad();
        }

        // Runs frames until the virtual clock has moved on by seconds.
        public static void Advance(float seconds)
        {
            float frame = Math.Max(FrameLength, seconds / MaxFramesPerAdvance);
            while (seconds > 1e-5f)
            {
                float step = Math.Min(frame, seconds);
                RunFrame(step);
                seconds -= step;
            }
        }

        // Sends a message (e.g. OnApplicationPause, OnApplicationQuit) to every script on an active object.
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
                if (b.gameObject.activeInHierarchy) b.Send(message, args);
        }

        // For tests: destroys every scene object, forgets loaded assets and restarts the clock, as a new start of the
        // program on a device with its network on.
        public static void Reset()
        {
            Application.QuitRequested = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            foreach (var go in GameObject.sceneObjects.ToArray()) go.DestroyNow();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            Resources.Clear();
            SceneManager.Reset();
            Time.Reset();
        }

        internal static void ScheduleDestroy(Object target, float delay) => destroys.Add((target, Time.time + delay));

        internal static void ScheduleInvoke(MonoBehaviour target, string method, float delay) =>
            invokes.Add((target, method, Time.time + delay, Time.frameCount));

        static void SendToRunning(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.running && b.started) b.Send(message);
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                try
                {
                    if (co.Ready(endOfFrame)) co.Step();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.Stop();
                }
            }
        }
    }
}
