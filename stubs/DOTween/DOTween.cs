// Stand-in for DOTween: transform and camera tweens and sequences, carried to their end value by the frame loop, then completed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Base of tweens and sequences: a duration, a position in it and a completion.
    /// </summary>
    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal float duration;
        internal float elapsed;
        internal bool completed;

        /// <summary>
        /// Sets the values for the given time since the tween's start.
        /// </summary>
        internal abstract void Goto(float time);

        internal abstract bool IsTargetGone();

        internal void Complete()
        {
            completed = true;
            if (onComplete != null)
            {
                onComplete();
            }
        }
    }

    /// <summary>
    /// Moves one value of a transform or a camera; the start value is read when it starts.
    /// </summary>
    public class Tweener : Tween
    {
        internal UnityEngine.Object target;
        internal Action onStart;
        internal Action<float> onValue;
        bool started;

        internal override void Goto(float time)
        {
            if (!started)
            {
                started = true;
                onStart();
            }
            onValue(duration > 0f && time < duration ? time / duration : 1f);
        }

        internal override bool IsTargetGone()
        {
            return target == null;
        }
    }

    /// <summary>
    /// Tweens placed on one time line: Append puts one after the end so far, Insert at a time.
    /// </summary>
    public class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        readonly List<float> startTimes = new List<float>();

        public Sequence Append(Tween tween)
        {
            return Insert(duration, tween);
        }

        public Sequence Insert(float atPosition, Tween tween)
        {
            DOTween.Remove(tween);
            children.Add(tween);
            startTimes.Add(atPosition);
            duration = Math.Max(duration, atPosition + tween.duration);
            return this;
        }

        /// <summary>
        /// A sequence plays from its making, so this only hands it back.
        /// </summary>
        public Sequence Play()
        {
            return this;
        }

        internal override void Goto(float time)
        {
            for (int i = 0; i < children.Count; i++)
            {
                Tween child = children[i];
                float local = time - startTimes[i];
                if (child.completed || local < 0f)
                {
                    continue;
                }

                if (child.IsTargetGone())
                {
                    // A tween whose target was destroyed ends without its completion.
                    child.completed = true;
                    continue;
                }

                child.Goto(local);
                if (local >= child.duration)
                {
                    child.Complete();
                }
            }
        }

        internal override bool IsTargetGone()
        {
            return false;
        }
    }

    /// <summary>
    /// Makes sequences and advances every tween from the engine's frame loop through a hidden object.
    /// </summary>
    public static class DOTween
    {
        static readonly List<Tween> running = new List<Tween>();
        static DOTweenDriver driver;

        public static void Init()
        {
            if (driver == null)
            {
                GameObject go = new GameObject("DOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenDriver>();
            }
        }

        public static Sequence Sequence()
        {
            Sequence sequence = new Sequence();
            Add(sequence);
            return sequence;
        }

        /// <summary>
        /// Every tween plays from its making, until it is put into a sequence.
        /// </summary>
        internal static void Add(Tween tween)
        {
            Init();
            running.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            running.Remove(tween);
        }

        internal static void Update()
        {
            foreach (Tween tween in running.ToArray())
            {
                if (tween.IsTargetGone())
                {
                    running.Remove(tween);
                    continue;
                }

                tween.elapsed += Time.deltaTime;
                tween.Goto(tween.elapsed);
                if (tween.elapsed >= tween.duration)
                {
                    running.Remove(tween);
                    tween.Complete();
                }
            }
        }
    }

    /// <summary>
    /// The tweens that the game starts straight from a Transform or a Camera, and their completion.
    /// </summary>
    public static class TweenShortcuts
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Make(target, duration, () => from = target.localPosition, t => target.localPosition = Vector3.Lerp(from, endValue, t));
        }

        /// <summary>
        /// Turns the euler angles the short way round to the given ones.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return Make(target, duration, () => from = target.eulerAngles, t => target.eulerAngles = new Vector3(Mathf.LerpAngle(from.x, endValue.x, t), Mathf.LerpAngle(from.y, endValue.y, t), Mathf.LerpAngle(from.z, endValue.z, t)));
        }

        public static Tweener DOFieldOfView(this Camera target, float endValue, float duration)
        {
            float from = 0f;
            return Make(target, duration, () => from = target.fieldOfView, t => target.fieldOfView = from + (endValue - from) * t);
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        static Tweener Make(UnityEngine.Object target, float duration, Action onStart, Action<float> onValue)
        {
            Tweener tween = new Tweener();
            tween.target = target;
            tween.duration = duration;
            tween.onStart = onStart;
            tween.onValue = onValue;
            DOTween.Add(tween);
            return tween;
        }
    }

    /// <summary>
    /// Sits on the hidden "DOTween" object and advances every tween once a frame.
    /// </summary>
    internal class DOTweenDriver : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }
    }
}
