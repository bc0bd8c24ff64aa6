// Part of the engine stand-in: legacy Animation and the Animator; they animate nothing.
using System.Collections;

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
    /// Its states come from clips set in the engine's data, which is not written, so it has none:
    /// no state is found and nothing plays.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip { get; set; }

        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get { return null; }
        }

        public AnimationClip GetClip(string name)
        {
            return null;
        }

        /// <summary>False: there is no state to play.</summary>
        public bool Play()
        {
            return false;
        }

        public bool Play(string animation)
        {
            return false;
        }

        public bool Play(string animation, PlayMode mode)
        {
            return false;
        }

        public void CrossFade(string animation)
        {
        }

        public void CrossFade(string animation, float fadeLength)
        {
        }

        public void Stop()
        {
        }

        public bool IsPlaying(string name)
        {
            return false;
        }

        public IEnumerator GetEnumerator()
        {
            return new AnimationState[0].GetEnumerator();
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
    /// Keeps the state last played. It has no state machine, so parameters move it nowhere and it is
    /// never in a transition.
    /// </summary>
    public class Animator : Behaviour
    {
        [System.NonSerialized]
        private string m_State;

        public void SetBool(string name, bool value)
        {
        }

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

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }
    }
}
