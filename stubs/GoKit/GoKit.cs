// Stand-in for GoKit: property tweens set by reflection, carried to their end value by the frame loop, then completed.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public enum GoEaseType
{
    Linear
}

/// <summary>
/// Whether the tweens advance with the scaled or the unscaled frame time.
/// </summary>
public enum GoUpdateType
{
    Update,
    TimeScaleIndependentUpdate
}

/// <summary>
/// The properties a tween changes, with its ease and delay.
/// </summary>
public class GoTweenConfig
{
    public GoEaseType easeType;
    /// <summary>
    /// When set, maps the elapsed fraction (0 to 1) to the value fraction.
    /// </summary>
    public AnimationCurve easeCurve;
    public float delay;

    internal readonly List<GoTweenProperty> properties = new List<GoTweenProperty>();

    public GoTweenConfig intProp(string propName, int endValue, bool isRelative)
    {
        return Add(propName, endValue, isRelative);
    }

    public GoTweenConfig vector2Prop(string propName, Vector2 endValue, bool isRelative)
    {
        return Add(propName, endValue, isRelative);
    }

    public GoTweenConfig colorProp(string propName, Color endValue, bool isRelative)
    {
        return Add(propName, endValue, isRelative);
    }

    /// <summary>
    /// Scales the target's localScale to the same value on every axis.
    /// </summary>
    public GoTweenConfig scale(float endValue, bool isRelative)
    {
        return Add("localScale", new Vector3(endValue, endValue, endValue), isRelative);
    }

    internal GoTweenConfig Add(string propName, object endValue, bool isRelative)
    {
        GoTweenProperty p = new GoTweenProperty();
        p.name = propName;
        p.endValue = endValue;
        p.isRelative = isRelative;
        properties.Add(p);
        return this;
    }
}

/// <summary>
/// One property of a config; reached by reflection on the target unless get and set are given.
/// </summary>
internal class GoTweenProperty
{
    internal string name;
    internal object endValue;
    internal bool isRelative;
    internal Func<object, object> get;
    internal Action<object, object> set;
}

/// <summary>
/// Base of the tweens: timing, completion and removal.
/// </summary>
public abstract class AbstractGoTween
{
    internal object target;
    internal float duration;
    internal float delay;
    internal float elapsed;
    internal bool started;
    internal Action<AbstractGoTween> onComplete;

    /// <summary>
    /// The handler is called with the tween once its end values are set.
    /// </summary>
    public void setOnCompleteHandler(Action<AbstractGoTween> onComplete)
    {
        this.onComplete = onComplete;
    }

    /// <summary>
    /// Sets the end values at once and stops the tween; the completion handler is not called.
    /// </summary>
    public void complete()
    {
        Apply(1f);
        Go.Remove(this);
    }

    /// <summary>
    /// Stops the tween where it is.
    /// </summary>
    public void destroy()
    {
        Go.Remove(this);
    }

    internal abstract void Apply(float t);

    /// <summary>
    /// True once the target is a destroyed engine object.
    /// </summary>
    internal bool IsTargetGone()
    {
        UnityEngine.Object unityTarget = target as UnityEngine.Object;
        return target is UnityEngine.Object && unityTarget == null;
    }

    /// <summary>
    /// Advances by dt seconds; true when the end is reached.
    /// </summary>
    internal bool Step(float dt)
    {
        if (delay > 0f)
        {
            delay -= dt;
            return false;
        }

        elapsed += dt;
        if (elapsed < duration)
        {
            Apply(elapsed / duration);
            return false;
        }

        Apply(1f);
        return true;
    }
}

/// <summary>
/// Tweens the properties of a config on one target.
/// </summary>
public class GoTween : AbstractGoTween
{
    readonly GoTweenProperty[] properties;
    readonly AnimationCurve easeCurve;
    object[] starts;
    object[] ends;

    public GoTween(object target, float duration, GoTweenConfig config, Action<AbstractGoTween> onComplete = null)
    {
        this.target = target;
        this.duration = duration;
        this.onComplete = onComplete;
        delay = config.delay;
        easeCurve = config.easeCurve;
        properties = config.properties.ToArray();
        foreach (GoTweenProperty p in properties)
        {
            if (p.get == null)
            {
                Bind(p, target.GetType());
            }
        }
    }

    static void Bind(GoTweenProperty p, Type type)
    {
        PropertyInfo prop = type.GetProperty(p.name, BindingFlags.Public | BindingFlags.Instance);
        if (prop != null)
        {
            p.get = o => prop.GetValue(o, null);
            p.set = (o, v) => prop.SetValue(o, v, null);
            return;
        }

        FieldInfo field = type.GetField(p.name, BindingFlags.Public | BindingFlags.Instance);
        if (field == null)
        {
            throw new MissingMemberException(type.Name, p.name);
        }
        p.get = o => field.GetValue(o);
        p.set = (o, v) => field.SetValue(o, v);
    }

    internal override void Apply(float t)
    {
        if (!started)
        {
            // The start values are read when the tween starts, after its delay.
            started = true;
            starts = new object[properties.Length];
            ends = new object[properties.Length];
            for (int i = 0; i < properties.Length; i++)
            {
                starts[i] = properties[i].get(target);
                ends[i] = properties[i].isRelative ? Sum(starts[i], properties[i].endValue) : properties[i].endValue;
            }
        }

        if (easeCurve != null && t < 1f)
        {
            t = easeCurve.Evaluate(t);
        }

        for (int i = 0; i < properties.Length; i++)
        {
            properties[i].set(target, t >= 1f ? ends[i] : Lerp(starts[i], ends[i], t));
        }
    }

    static object Lerp(object a, object b, float t)
    {
        if (a is int)
        {
            return (int)Math.Round((int)a + ((int)b - (int)a) * (double)t);
        }
        if (a is float)
        {
            return (float)a + ((float)b - (float)a) * t;
        }
        if (a is Vector2)
        {
            return (Vector2)a + ((Vector2)b - (Vector2)a) * t;
        }
        if (a is Vector3)
        {
            return Vector3.Lerp((Vector3)a, (Vector3)b, t);
        }
        return Color.Lerp((Color)a, (Color)b, t);
    }

    static object Sum(object a, object b)
    {
        if (a is int)
        {
            return (int)a + (int)b;
        }
        if (a is float)
        {
            return (float)a + (float)b;
        }
        if (a is Vector2)
        {
            return (Vector2)a + (Vector2)b;
        }
        if (a is Vector3)
        {
            return (Vector3)a + (Vector3)b;
        }
        Color x = (Color)a;
        Color y = (Color)b;
        return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
    }
}

/// <summary>
/// Runs the added tweens from the engine's frame loop through a hidden object.
/// </summary>
public static class Go
{
    public static GoUpdateType defaultUpdateType;

    static readonly List<AbstractGoTween> running = new List<AbstractGoTween>();
    static GoKitDriver driver;

    public static void addTween(AbstractGoTween tween)
    {
        if (driver == null)
        {
            GameObject go = new GameObject("GoKit");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<GoKitDriver>();
        }

        if (!running.Contains(tween))
        {
            running.Add(tween);
        }
    }

    /// <summary>
    /// Stops every running tween on the target, without completion.
    /// </summary>
    public static void killAllTweensWithTarget(object target)
    {
        running.RemoveAll(t => Equals(t.target, target));
    }

    internal static void Remove(AbstractGoTween tween)
    {
        running.Remove(tween);
    }

    internal static void Update()
    {
        float dt = defaultUpdateType == GoUpdateType.TimeScaleIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
        foreach (AbstractGoTween tween in running.ToArray())
        {
            if (!running.Contains(tween))
            {
                continue;
            }

            if (tween.IsTargetGone())
            {
                running.Remove(tween);
                continue;
            }

            if (!tween.Step(dt) || !running.Contains(tween))
            {
                continue;
            }

            running.Remove(tween);
            if (tween.onComplete != null)
            {
                tween.onComplete(tween);
            }
        }
    }
}

/// <summary>
/// The tweens that the game starts straight from a Transform or a Material; each is added at once.
/// </summary>
public static class GoTweenExtensions
{
    public static GoTween positionTo(this Transform self, float duration, Vector3 endValue, bool isRelative)
    {
        return Start(self, duration, new GoTweenConfig().Add("position", endValue, isRelative));
    }

    public static GoTween scaleTo(this Transform self, float duration, float endValue, bool isRelative)
    {
        return Start(self, duration, new GoTweenConfig().scale(endValue, isRelative));
    }

    /// <summary>
    /// Fades the material's named colour.
    /// </summary>
    public static GoTween colorTo(this Material self, float duration, Color endValue, string colorName)
    {
        GoTweenConfig config = new GoTweenConfig().Add(colorName, endValue, false);
        GoTweenProperty p = config.properties[0];
        p.get = o => ((Material)o).GetColor(colorName);
        p.set = (o, v) => ((Material)o).SetColor(colorName, (Color)v);
        return Start(self, duration, config);
    }

    static GoTween Start(object target, float duration, GoTweenConfig config)
    {
        GoTween tween = new GoTween(target, duration, config);
        Go.addTween(tween);
        return tween;
    }
}

/// <summary>
/// Sits on the hidden "GoKit" object and advances every tween once a frame.
/// </summary>
internal class GoKitDriver : MonoBehaviour
{
    void Update()
    {
        Go.Update();
    }
}
