// Part of the engine stand-in: MonoBehaviour, its message methods found by reflection, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_Running;
        internal Action m_Update;
        internal Action m_LateUpdate;
        internal Action m_FixedUpdate;
        internal Action m_OnGUI;

        /// <summary>The method of that name with that many parameters, looked up from the class down to
        /// MonoBehaviour whatever its access; null if none.</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(AnyInstance))
                {
                    if (method.Name == name && method.GetParameters().Length == parameterCount && !method.ContainsGenericParameters)
                    {
                        found = method;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[key] = found;
            return found;
        }

        /// <summary>Invokes a method, logging (not throwing) any exception it raises.</summary>
        internal static object SafeInvoke(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>Calls a parameterless message method if the class has one; an IEnumerator one runs as a coroutine.</summary>
        internal void CallMessage(string name)
        {
            MethodInfo method = FindMethod(GetType(), name, 0);
            if (method == null)
            {
                return;
            }
            object result = SafeInvoke(method, this, null);
            var routine = result as IEnumerator;
            if (routine != null)
            {
                StartCoroutine(routine);
            }
        }

        private Action MakeAction(string name)
        {
            MethodInfo method = FindMethod(GetType(), name, 0);
            if (method == null)
            {
                return null;
            }
            if (method.ReturnType == typeof(void))
            {
                return (Action)method.CreateDelegate(typeof(Action), this);
            }
            return () => CallMessage(name);
        }

        /// <summary>Added to a GameObject: enters the loop's lists.</summary>
        internal void Register()
        {
            m_Update = MakeAction("Update");
            m_LateUpdate = MakeAction("LateUpdate");
            m_FixedUpdate = MakeAction("FixedUpdate");
            m_OnGUI = MakeAction("OnGUI");
            EngineLoop.Register(this);
        }

        internal void AwakeIfNeeded()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                CallMessage("Awake");
            }
            RefreshRunning();
        }

        internal override void RefreshRunning()
        {
            if (!m_Awoken || m_Destroyed || m_GameObject == null)
            {
                return;
            }
            SetRunning(m_Enabled && m_GameObject.activeInHierarchy);
        }

        internal void SetRunning(bool running)
        {
            if (m_Running == running)
            {
                return;
            }
            m_Running = running;
            CallMessage(running ? "OnEnable" : "OnDisable");
        }

        internal override void DestroyComponent()
        {
            StopAllCoroutines();
            SetRunning(false);
            if (m_Awoken)
            {
                CallMessage("OnDestroy");
            }
            base.DestroyComponent();
            EngineLoop.Unregister(this);
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutine(routine, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = FindMethod(GetType(), methodName, 1) ?? FindMethod(GetType(), methodName, 0);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new[] { value } : null;
            var routine = (IEnumerator)SafeInvoke(method, this, args);
            if (routine == null)
            {
                return null;
            }
            return StartCoroutine(routine, methodName);
        }

        private Coroutine StartCoroutine(IEnumerator routine, string methodName)
        {
            if (m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine, methodName);
            EngineLoop.AddCoroutine(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, c => c.m_MethodName == methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineLoop.StopCoroutines(this, c => c == routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, c => true);
        }

        // ---- Invoke ----

        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time);
        }
    }
}
