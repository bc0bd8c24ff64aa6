// Stand-in for LeanTween: value and rotate tweens that the frame loop carries to their end value, then completes.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ease curves and loop kinds that the game sets on a tween.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeOutQuad,
    easeInOutCubic,
    easeInOutSine,
    pingPong
}

/// <summary>
/// Handle of one tween, asked about with LeanTween.isTweening.
/// </summary>
public class LTRect
{
    internal LTDescr descr;
}

/// <summary>
/// One running tween: its settings are changed by the set* calls right after it is made.
/// </summary>
public class LTDescr
{
    public int uniqueId;
    public LTRect ltRect;

    internal GameObject gameObject;
    internal float time;
    internal float passed;
    internal float delay;
    internal bool useFrames;
    internal bool destroyOnComplete;
    internal bool destroysObject;
    internal LeanTweenType easeType = LeanTweenType.linear;
    internal LeanTweenType loopType = LeanTweenType.linear;
    internal int loopCount;
    internal bool reversed;
    internal bool started;
    internal bool cancelled;
    internal Action onStart;
    internal Action<float> onValue;
    internal Action<object> onComplete;

    public LTDescr setEase(LeanTweenType easeType)
    {
        this.easeType = easeType;
        return this;
    }

    public LTDescr setDestroyOnComplete(bool doesDestroy)
    {
        destroyOnComplete = doesDestroy;
        return this;
    }

    /// <summary>
    /// With frames on, the time and the delay count frames instead of seconds.
    /// </summary>
    public LTDescr setUseFrames(bool useFrames)
    {
        this.useFrames = useFrames;
        return this;
    }

    public LTDescr setLoopType(LeanTweenType loopType)
    {
        this.loopType = loopType;
        return this;
    }

    /// <summary>
    /// A count of 0 or 1 plays the tween once; pingPong runs every other pass backwards.
    /// </summary>
    public LTDescr setLoopCount(int loopCount)
    {
        this.loopCount = loopCount;
        return this;
    }

    /// <summary>
    /// Called with null once the end value is set.
    /// </summary>
    public LTDescr setOnComplete(Action<object> onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /// <summary>
    /// Stops the tween where it is, without its completion.
    /// </summary>
    public void cancel()
    {
        cancelled = true;
        LeanTween.Remove(this);
    }

    /// <summary>
    /// Advances by one frame; true when the last pass has reached its end.
    /// </summary>
    internal bool Step(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            return false;
        }

        if (!started)
        {
            started = true;
            if (onStart != null)
            {
                onStart();
            }
        }

        passed += dt;
        if (passed < time)
        {
            float t = Ease(passed / time);
            onValue(reversed ? 1f - t : t);
            return false;
        }

        onValue(reversed ? 0f : 1f);
        if (loopCount > 1)
        {
            loopCount--;
            passed = 0f;
            if (loopType == LeanTweenType.pingPong)
            {
                reversed = !reversed;
            }
            return false;
        }

        return true;
    }

    float Ease(float t)
    {
        switch (easeType)
        {
            case LeanTweenType.easeOutQuad:
                return 1f - (1f - t) * (1f - t);
            case LeanTweenType.easeInOutSine:
                return (float)((1.0 - Math.Cos(Math.PI * t)) / 2.0);
            case LeanTweenType.easeInOutCubic:
                if (t < 0.5f)
                {
                    return 4f * t * t * t;
                }
                float u = 2f - 2f * t;
                return 1f - u * u * u / 2f;
            default:
                return t;
        }
    }
}

/// <summary>
/// Makes the tweens and advances them from the engine's frame loop through a hidden object.
/// </summary>
public static class LeanTween
{
    static readonly List<LTDescr> running = new List<LTDescr>();
    static LeanTweenDriver driver;
    static int lastId;

    /// <summary>
    /// Turns the object's euler angles from where they are when the tween starts to the given ones.
    /// With destroy on complete set, the object is destroyed at the end.
    /// </summary>
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform trans = gameObject.transform;
        Vector3 from = Vector3.zero;
        LTDescr d = Add(gameObject, time);
        d.destroysObject = true;
        d.onStart = () => from = trans.eulerAngles;
        d.onValue = t => trans.eulerAngles = Vector3.Lerp(from, to, t);
        return d;
    }

    /// <summary>
    /// Calls onUpdate each frame with a value between from and to, and with to at the end. The
    /// object only owns the tween: once it is destroyed, the tween ends without its completion.
    /// </summary>
    public static LTDescr value(GameObject gameObject, Action<float> onUpdate, float from, float to, float time)
    {
        LTDescr d = Add(gameObject, time);
        d.onValue = t => onUpdate(from + (to - from) * t);
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Vector3> onUpdate, Vector3 from, Vector3 to, float time)
    {
        LTDescr d = Add(gameObject, time);
        d.onValue = t => onUpdate(Vector3.Lerp(from, to, t));
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Color> onUpdate, Color from, Color to, float time)
    {
        LTDescr d = Add(gameObject, time);
        d.onValue = t => onUpdate(Color.Lerp(from, to, t));
        return d;
    }

    /// <summary>
    /// True from the tween's making (its delay included) until it completes or is cancelled.
    /// </summary>
    public static bool isTweening(LTRect ltRect)
    {
        return ltRect != null && running.Contains(ltRect.descr);
    }

    static LTDescr Add(GameObject gameObject, float time)
    {
        if (driver == null)
        {
            GameObject go = new GameObject("LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<LeanTweenDriver>();
        }

        LTDescr d = new LTDescr();
        d.uniqueId = ++lastId;
        d.ltRect = new LTRect();
        d.ltRect.descr = d;
        d.gameObject = gameObject;
        d.time = time;
        running.Add(d);
        return d;
    }

    internal static void Remove(LTDescr d)
    {
        running.Remove(d);
    }

    internal static void Update()
    {
        foreach (LTDescr d in running.ToArray())
        {
            if (d.cancelled)
            {
                continue;
            }

            if (d.gameObject == null)
            {
                running.Remove(d);
                continue;
            }

            bool done = d.Step(d.useFrames ? 1f : Time.deltaTime);
            if (!done || d.cancelled)
            {
                continue;
            }

            running.Remove(d);
            if (d.destroyOnComplete && d.destroysObject)
            {
                UnityEngine.Object.Destroy(d.gameObject);
            }
            if (d.onComplete != null)
            {
                d.onComplete(null);
            }
        }
    }
}

/// <summary>
/// Sits on the hidden "LeanTween" object and advances every tween once a frame.
/// </summary>
internal class LeanTweenDriver : MonoBehaviour
{
    void Update()
    {
        LeanTween.Update();
    }
}
