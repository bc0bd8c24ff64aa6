// Part of the engine stand-in: the frame loop that the host and the tests drive (the engine's player loop).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string methodName;
            public double due;
        }

        private sealed class PendingDestroy
        {
            public Object target;
            public double due;
        }

        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> s_NotStarted = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        private static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();

        /// <summary>The time of one frame at the rate the game asks for (Application.targetFrameRate),
        /// 30 frames a second while it asks for none.</summary>
        public static float FrameTime
        {
            get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30); }
        }

        /// <summary>One frame (of FrameTime unless given): Time, Start, FixedUpdate, Update, coroutines,
        /// Invokes, LateUpdate, the GUI pass (OnGUI), end-of-frame coroutines, then the Destroys due.</summary>
        public static void Step(float deltaTime = 0f)
        {
            // Game time moves by a set step rather than by the wall-clock time between frames as
            // in Unity, so a frame's length does not depend on how long its code took.
            Time.Advance(deltaTime > 0f ? deltaTime : FrameTime);
            RunStarts();
            // FixedUpdate runs exactly once per frame, with the frame's step, unlike Unity, which
            // runs it zero or more times on its own fixed timestep.
            RunUpdates(b => b.m_FixedUpdate);
            RunUpdates(b => b.m_Update);
            RunCoroutines(false);
            RunInvokes();
            RunUpdates(b => b.m_LateUpdate);
            GUIScreen.BeginPass();
            // OnGUI is called once per frame here, where Unity calls it once for each GUI event,
            // at least a layout and a repaint.
            RunUpdates(b => b.m_OnGUI);
            GUIScreen.EndPass();
            RunCoroutines(true);
            RunDestroys();
        }

        /// <summary>Runs frames for that much game time.</summary>
        public static void Run(float seconds, float deltaTime = 0f)
        {
            deltaTime = deltaTime > 0f ? deltaTime : FrameTime;
            int frames = (int)Math.Ceiling(seconds / deltaTime - 1e-4);
            for (int i = 0; i < frames; i++)
            {
                Step(deltaTime);
            }
        }

        /// <summary>Steps until done() (checked before each frame) or until timeoutSeconds of game time
        /// have passed; returns done().</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds = 60f, float deltaTime = 0f)
        {
            deltaTime = deltaTime > 0f ? deltaTime : FrameTime;
            double elapsed = 0;
            while (!done())
            {
                if (elapsed >= timeoutSeconds)
                {
                    return false;
                }
                Step(deltaTime);
                elapsed += deltaTime;
            }
            return true;
        }

        /// <summary>Destroys every object at once and forgets coroutines, Invokes, pending Starts and
        /// Destroys; resets Time's step and scale (its clock runs on), the screen's size and the frame
        /// rate asked for.</summary>
        public static void Reset()
        {
            for (int pass = 0; pass < 10 && GameObject.Roots.Count > 0; pass++)
            {
                foreach (GameObject root in GameObject.Roots.ToArray())
                {
                    Object.DestroyNow(root);
                }
            }
            GameObject.Roots.Clear();
            s_Behaviours.Clear();
            s_NotStarted.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            Prefabs.Forget();
            GUIScreen.Reset();
            Time.Reset();
            Screen.Reset();
            Application.targetFrameRate = 0;
        }

        /// <summary>OnApplicationQuit on every behaviour.</summary>
        public static void Quit()
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                if (!behaviour.m_Destroyed)
                {
                    behaviour.CallMessage("OnApplicationQuit");
                }
            }
        }

        // ---- registration (from MonoBehaviour and Object) ----

        internal static void Register(MonoBehaviour behaviour)
        {
            s_Behaviours.Add(behaviour);
            s_NotStarted.Add(behaviour);
        }

        internal static void Unregister(MonoBehaviour behaviour)
        {
            s_Behaviours.Remove(behaviour);
            s_NotStarted.Remove(behaviour);
            s_Invokes.RemoveAll(i => i.owner == (object)behaviour);
        }

        internal static void AddCoroutine(Coroutine coroutine)
        {
            s_Coroutines.Add(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine coroutine in s_Coroutines)
            {
                if (coroutine.m_Owner == (object)owner && match(coroutine))
                {
                    coroutine.m_Done = true;
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float time)
        {
            s_Invokes.Add(new PendingInvoke { owner = owner, methodName = methodName, due = Time.s_Time + time });
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            s_Destroys.Add(new PendingDestroy { target = target, due = Time.s_Time + delay });
        }

        // ---- phases ----

        private static void RunStarts()
        {
            foreach (MonoBehaviour behaviour in s_NotStarted.ToArray())
            {
                if (behaviour.m_Destroyed)
                {
                    s_NotStarted.Remove(behaviour);
                    continue;
                }
                if (behaviour.m_Started || !behaviour.m_Running)
                {
                    continue;
                }
                behaviour.m_Started = true;
                s_NotStarted.Remove(behaviour);
                behaviour.CallMessage("Start");
            }
        }

        private static void RunUpdates(Func<MonoBehaviour, Action> select)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToArray())
            {
                Action action = select(behaviour);
                if (action == null || behaviour.m_Destroyed || !behaviour.m_Started || !behaviour.m_Running)
                {
                    continue;
                }
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in s_Coroutines.ToArray())
            {
                bool ready = endOfFrame ? !coroutine.m_Done && coroutine.WaitsForEndOfFrame : coroutine.IsReady();
                if (ready)
                {
                    coroutine.Advance();
                }
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        private static void RunInvokes()
        {
            foreach (PendingInvoke invoke in s_Invokes.ToArray())
            {
                if (invoke.due > Time.s_Time || !s_Invokes.Remove(invoke))
                {
                    continue;
                }
                if (invoke.owner.m_Destroyed)
                {
                    continue;
                }
                MethodInfo method = MonoBehaviour.FindMethod(invoke.owner.GetType(), invoke.methodName, 0);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + invoke.owner.GetType().Name + "." + invoke.methodName + " couldn't be called.");
                    continue;
                }
                MonoBehaviour.SafeInvoke(method, invoke.owner, null);
            }
        }

        private static void RunDestroys()
        {
            foreach (PendingDestroy pending in s_Destroys.ToArray())
            {
                if (pending.due > Time.s_Time)
                {
                    continue;
                }
                s_Destroys.Remove(pending);
                Object.DestroyNow(pending.target);
            }
        }
    }
}
