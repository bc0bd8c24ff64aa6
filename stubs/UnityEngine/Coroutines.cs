// Part of the engine stand-in: coroutines and the instructions they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine: a stack of enumerators (a yielded IEnumerator runs to its end
    /// before its caller goes on) and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly string m_MethodName;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Waiting;
        private double m_ResumeAt;
        internal int m_LastFrame = -1;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal bool WaitsForEndOfFrame
        {
            get { return m_Waiting is WaitForEndOfFrame; }
        }

        /// <summary>True when what the coroutine waits for is over (end of frame excepted).</summary>
        internal bool IsReady()
        {
            if (m_Done || m_LastFrame == Time.frameCount || m_Waiting is WaitForEndOfFrame)
            {
                return false;
            }
            if (m_Waiting is WaitForSeconds)
            {
                return Time.s_Time >= m_ResumeAt;
            }
            var other = m_Waiting as Coroutine;
            if (other != null)
            {
                return other.m_Done;
            }
            // Anything else, a WWW included (its request is over when it is made): the next frame.
            return true;
        }

        /// <summary>Runs the coroutine up to its next yield (or its end).</summary>
        internal void Advance()
        {
            m_LastFrame = Time.frameCount;
            m_Waiting = null;
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    m_Done = true;
                    return;
                }
                if (m_Done)
                {
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        m_Done = true;
                    }
                    continue;
                }
                object current = top.Current;
                var nested = current as IEnumerator;
                if (nested != null)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_Waiting = current;
                var wait = current as WaitForSeconds;
                if (wait != null)
                {
                    m_ResumeAt = Time.s_Time + wait.m_Seconds;
                }
                return;
            }
        }
    }
}
