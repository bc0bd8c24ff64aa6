// Stand-in for EasyTouch: the touch events and finger positions, fed by the host or a test instead of a touch screen.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One touch or gesture as the events hand it to their handlers.
/// </summary>
public class Gesture
{
    public int fingerIndex;
    public int touchCount;
    public Vector2 position;
    public Vector2 deltaPosition;
    public float deltaPinch;
    public float twistAngle;
    public GameObject pickObject;
}

/// <summary>
/// The scene's touch component: its static events are raised only through Raise.
/// </summary>
public class EasyTouch : MonoBehaviour
{
    public delegate void GestureHandler(Gesture gesture);

    /// <summary>
    /// The events that Raise can raise, named as the events.
    /// </summary>
    public enum EvtType
    {
        On_TouchStart,
        On_TouchDown,
        On_TouchUp,
        On_Drag,
        On_PinchIn,
        On_PinchOut,
        On_Twist,
        On_LongTapStart,
        On_LongTapEnd
    }

    public static event GestureHandler On_TouchStart;
    public static event GestureHandler On_TouchDown;
    public static event GestureHandler On_TouchUp;
    public static event GestureHandler On_Drag;
    public static event GestureHandler On_PinchIn;
    public static event GestureHandler On_PinchOut;
    public static event GestureHandler On_Twist;
    public static event GestureHandler On_LongTapStart;
    public static event GestureHandler On_LongTapEnd;

    /// <summary>
    /// The component last woken in the scene.
    /// </summary>
    public static EasyTouch instance;

    /// <summary>
    /// Seconds a finger stays down before a long tap; kept as set.
    /// </summary>
    public float longTapTime;

    static readonly Dictionary<int, Vector2> fingers = new Dictionary<int, Vector2>();

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Where the finger is, or zero when it is not down.
    /// </summary>
    public static Vector2 GetFingerPosition(int fingerIndex)
    {
        Vector2 position;
        return fingers.TryGetValue(fingerIndex, out position) ? position : Vector2.zero;
    }

    /// <summary>
    /// Raises one event with the gesture. The finger of the gesture counts as down at its position
    /// from a touch start until its touch up.
    /// </summary>
    public static void Raise(EvtType type, Gesture gesture)
    {
        if (type == EvtType.On_TouchUp)
        {
            fingers.Remove(gesture.fingerIndex);
        }
        else
        {
            fingers[gesture.fingerIndex] = gesture.position;
        }

        GestureHandler handler = null;
        switch (type)
        {
            case EvtType.On_TouchStart:
                handler = On_TouchStart;
                break;
            case EvtType.On_TouchDown:
                handler = On_TouchDown;
                break;
            case EvtType.On_TouchUp:
                handler = On_TouchUp;
                break;
            case EvtType.On_Drag:
                handler = On_Drag;
                break;
            case EvtType.On_PinchIn:
                handler = On_PinchIn;
                break;
            case EvtType.On_PinchOut:
                handler = On_PinchOut;
                break;
            case EvtType.On_Twist:
                handler = On_Twist;
                break;
            case EvtType.On_LongTapStart:
                handler = On_LongTapStart;
                break;
            case EvtType.On_LongTapEnd:
                handler = On_LongTapEnd;
                break;
        }

        if (handler != null)
        {
            handler(gesture);
        }
    }
}
