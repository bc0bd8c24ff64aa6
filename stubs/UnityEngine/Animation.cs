// Part of the engine stand-in: legacy Animation and the Animator; they keep their states and animate nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Seconds.</summary>
        public float length { get; set; }
    }

    public class AnimationState
    {
        public string name { get; private set; }

        public AnimationClip clip { get; private set; }

        public bool enabled { get; set; }

        public float weight { get; set; }

        public float time { get; set; }

        public float speed { get; set; } = 1f;

        public float length
        {
            get { return clip != null ? clip.length : 0f; }
        }
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    /// <summary>
    /// Holds named states; they come from clips set in the engine's data, which is not written, so
    /// the list stays empty. Playing one enables it (weight 1) and stops the rest; a cross-fade is
    /// done at once. Time does not run, so a state plays until it is stopped.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get; set; }

        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get { return Find(name); }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = Find(name);
            return state != null ? state.clip : null;
        }

        /// <summary>Plays the default clip.</summary>
        public bool Play()
        {
            if (clip == null)
            {
                return false;
            }
            AnimationState state = m_States.Find(s => s.clip == clip);
            return state != null && Play(state.name);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        /// <summary>False if there is no state of that name.</summary>
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = Find(animation);
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in m_States)
            {
                if (other != state)
                {
                    other.enabled = false;
                    other.weight = 0f;
                }
            }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState state in m_States)
            {
                state.enabled = false;
                state.time = 0f;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = Find(name);
            return state != null && state.enabled;
        }

        public IEnumerator GetEnumerator()
        {
            return m_States.ToArray().GetEnumerator();
        }

        private AnimationState Find(string name)
        {
            return m_States.Find(s => s.name == name);
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public bool IsName(string name)
        {
            return m_Name != null && m_Name == name;
        }
    }

    /// <summary>
    /// Keeps its parameters and the state last played. It has no state machine, so parameters move it
    /// nowhere and it is never in a transition.
    /// </summary>
    public class Animator : Behaviour
    {
        [System.NonSerialized]
        private readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
        [System.NonSerialized]
        private string m_State;

        public void SetBool(string name, bool value)
        {
            m_Parameters[name] = value;
        }

        public void SetInteger(string name, int value)
        {
            m_Parameters[name] = value;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_State = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State };
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }
}
