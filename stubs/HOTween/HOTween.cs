// Stand-in for HOTween: property tweens set by reflection, carried to their end value by the frame loop, then completed.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween
{
    public enum EaseType
    {
        EaseInOutSine,
        EaseInOutCubic
    }

    /// <summary>
    /// What HOTween.To changes: the properties with their end values, the ease and the completion.
    /// </summary>
    public class TweenParms
    {
        internal readonly List<string> names = new List<string>();
        internal readonly List<object> endValues = new List<object>();
        internal EaseType easeType;
        internal Action onComplete;

        /// <summary>
        /// A Vector3 given for a Quaternion property is taken as euler angles.
        /// </summary>
        public TweenParms Prop(string propName, object endValue)
        {
            names.Add(propName);
            endValues.Add(endValue);
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            this.easeType = easeType;
            return this;
        }

        public TweenParms OnComplete(Action function)
        {
            onComplete = function;
            return this;
        }
    }

    /// <summary>
    /// One running tween.
    /// </summary>
    public class Tweener
    {
        internal object target;
        internal float duration;
        internal float elapsed;
        internal TweenParms parms;
        internal PropertyInfo[] props;
        internal Vector3[] starts;
        internal bool started;

        /// <summary>
        /// Advances by dt seconds; true when the end is reached.
        /// </summary>
        internal bool Step(float dt)
        {
            if (!started)
            {
                // The start values are read on the first frame.
                started = true;
                starts = new Vector3[props.Length];
                for (int i = 0; i < props.Length; i++)
                {
                    object value = props[i].GetValue(target, null);
                    starts[i] = value is Quaternion ? ((Quaternion)value).eulerAngles : (Vector3)value;
                }
            }

            elapsed += dt;
            float t = elapsed < duration ? Ease(elapsed / duration) : 1f;
            for (int i = 0; i < props.Length; i++)
            {
                Vector3 end = (Vector3)parms.endValues[i];
                if (props[i].PropertyType == typeof(Quaternion))
                {
                    Vector3 from = starts[i];
                    Vector3 euler = new Vector3(Mathf.LerpAngle(from.x, end.x, t), Mathf.LerpAngle(from.y, end.y, t), Mathf.LerpAngle(from.z, end.z, t));
                    props[i].SetValue(target, Quaternion.Euler(euler), null);
                }
                else
                {
                    props[i].SetValue(target, Vector3.Lerp(starts[i], end, t), null);
                }
            }
            return elapsed >= duration;
        }

        float Ease(float t)
        {
            if (parms.easeType == EaseType.EaseInOutCubic)
            {
                if (t < 0.5f)
                {
                    return 4f * t * t * t;
                }
                float u = 2f - 2f * t;
                return 1f - u * u * u / 2f;
            }
            return (float)((1.0 - Math.Cos(Math.PI * t)) / 2.0);
        }
    }

    /// <summary>
    /// Makes the tweens and advances them from the engine's frame loop through a hidden object.
    /// </summary>
    public static class HOTween
    {
        static readonly List<Tweener> running = new List<Tweener>();
        static Core.HOTweenDriver driver;

        /// <summary>
        /// Moves the named public properties of the target to their end values over the duration.
        /// </summary>
        public static Tweener To(object target, float duration, TweenParms parms)
        {
            if (driver == null)
            {
                GameObject go = new GameObject("HOTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<Core.HOTweenDriver>();
            }

            Tweener tween = new Tweener();
            tween.target = target;
            tween.duration = duration;
            tween.parms = parms;
            tween.props = new PropertyInfo[parms.names.Count];
            for (int i = 0; i < parms.names.Count; i++)
            {
                tween.props[i] = target.GetType().GetProperty(parms.names[i], BindingFlags.Public | BindingFlags.Instance);
                if (tween.props[i] == null)
                {
                    throw new MissingMemberException(target.GetType().Name, parms.names[i]);
                }
            }
            running.Add(tween);
            return tween;
        }

        internal static void Update()
        {
            foreach (Tweener tween in running.ToArray())
            {
                UnityEngine.Object unityTarget = tween.target as UnityEngine.Object;
                if (tween.target is UnityEngine.Object && unityTarget == null)
                {
                    // The target was destroyed: the tween ends without its completion.
                    running.Remove(tween);
                    continue;
                }

                if (!tween.Step(Time.deltaTime))
                {
                    continue;
                }

                running.Remove(tween);
                if (tween.parms.onComplete != null)
                {
                    tween.parms.onComplete();
                }
            }
        }
    }
}

namespace Holoville.HOTween.Core
{
    /// <summary>
    /// Sits on the hidden "HOTween" object and advances every tween once a frame.
    /// </summary>
    public class HOTweenDriver : MonoBehaviour
    {
        void Update()
        {
            HOTween.Update();
        }
    }
}
