// Stand-in for EasyTouch: the touch events and finger positions of a device without a touch screen (no event is raised, no finger is down).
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
/// The scene's touch component: the game subscribes to its static events, which nothing raises.
/// </summary>
public class EasyTouch : MonoBehaviour
{
    public delegate void GestureHandler(Gesture gesture);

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

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Where the finger is: no finger is ever down, so zero.
    /// </summary>
    public static Vector2 GetFingerPosition(int fingerIndex)
    {
        return Vector2.zero;
    }
}
