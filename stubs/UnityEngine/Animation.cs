// Part of the engine stand-in: legacy Animation and the Animator; they keep the state that plays and animate nothing.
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

        internal AnimationState(AnimationClip clip)
        {
            this.clip = clip;
            name = clip.name;
        }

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
    /// Its states are the clips that its prefab names (and its default clip); it keeps the one that
    /// plays, and animates nothing.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField]
        private AnimationClip[] m_Animations = new AnimationClip[0];

        [System.NonSerialized]
        private Dictionary<string, AnimationState> m_States;

        [System.NonSerialized]
        private string m_Playing;

        public AnimationClip clip { get; set; }

        public WrapMode wrapMode { get; set; }

        public bool isPlaying
        {
            get { return m_Playing != null; }
        }

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new Dictionary<string, AnimationState>();
                    foreach (AnimationClip named in m_Animations)
                    {
                        m_States[named.name] = new AnimationState(named);
                    }
                    if (clip != null && !m_States.ContainsKey(clip.name))
                    {
                        m_States[clip.name] = new AnimationState(clip);
                    }
                }
                return m_States;
            }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return States.TryGetValue(name, out state) ? state : null;
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        /// <summary>The default clip; false if there is none.</summary>
        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            if (this[animation] == null)
            {
                return false;
            }
            m_Playing = animation;
            return true;
        }

        /// <summary>
        /// Ignores mode, unlike Unity, which stops the other states of the layer or all states;
        /// here only the playing name changes.
        /// </summary>
        public bool Play(string animation, PlayMode mode)
        {
            return Play(animation);
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        /// <summary>
        /// fadeLength is ignored: the state switches at once, where Unity blends over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Stop()
        {
            m_Playing = null;
        }

        /// <summary>
        /// Stays true from Play until Stop because no time passes here; in Unity a clip that does
        /// not loop stops at its end.
        /// </summary>
        public bool IsPlaying(string name)
        {
            return m_Playing == name;
        }

        public IEnumerator GetEnumerator()
        {
            return States.Values.GetEnumerator();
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
    /// Keeps the state last played. Its controller is the list of transitions that its prefab file
    /// gives ("parameter=value>State": setting that parameter to that value reaches that state at
    /// once); other parameters move it nowhere, and it is never in a transition.
    /// </summary>
    public class Animator : Behaviour
    {
        [System.NonSerialized]
        private string m_State;

        public string[] transitions;

        public void SetBool(string name, bool value)
        {
            string condition = name + "=" + (value ? "true" : "false") + ">";
            foreach (string transition in transitions ?? new string[0])
            {
                if (transition.StartsWith(condition, System.StringComparison.Ordinal))
                {
                    m_State = transition.Substring(condition.Length);
                }
            }
        }

        /// <summary>
        /// Stores nothing, unlike Unity, which keeps the parameter and may follow transitions on
        /// it.
        /// </summary>
        public void SetInteger(string name, int value)
        {
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_State = stateName;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_Name = m_State };
        }

        /// <summary>
        /// Always false, where Unity gives true during a transition.
        /// </summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }
}
