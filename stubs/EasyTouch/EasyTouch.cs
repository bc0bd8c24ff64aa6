// Stand-in for EasyTouch: the touch events and finger position of one finger that the host or a test puts down, slides and lifts.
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
/// The scene's touch component: the game subscribes to its static events, which only FingerDown,
/// FingerMove and FingerUp raise (called by the host or a test, as a player's finger on the
/// screen), and its Update, for a finger held down past longTapTime.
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

    private static Vector2 s_Finger;
    private static float s_DownTime = -1f;
    private static bool s_LongTap;

    /// <summary>
    /// Where the finger last touched.
    /// </summary>
    public static Vector2 GetFingerPosition(int fingerIndex)
    {
        return s_Finger;
    }

    /// <summary>
    /// A finger touches the screen at that point (pixels from the bottom left): On_TouchStart, then
    /// On_TouchDown.
    /// </summary>
    public static void FingerDown(Vector2 position)
    {
        s_Finger = position;
        s_DownTime = Time.realtimeSinceStartup;
        s_LongTap = false;
        Raise(On_TouchStart, position);
        Raise(On_TouchDown, position);
    }

    /// <summary>
    /// The finger, still down, slides to that point: On_Drag.
    /// </summary>
    public static void FingerMove(Vector2 position)
    {
        Gesture gesture = new Gesture { touchCount = 1, position = position, deltaPosition = position - s_Finger };
        s_Finger = position;
        if (On_Drag != null)
        {
            On_Drag(gesture);
        }
    }

    /// <summary>
    /// The finger leaves the screen at that point: On_TouchUp.
    /// </summary>
    public static void FingerUp(Vector2 position)
    {
        s_Finger = position;
        s_DownTime = -1f;
        if (s_LongTap)
        {
            Raise(On_LongTapEnd, position);
        }
        Raise(On_TouchUp, position);
    }

    /// <summary>
    /// A finger held down for longTapTime: On_LongTapStart, once.
    /// </summary>
    void Update()
    {
        if (s_DownTime >= 0f && !s_LongTap && Time.realtimeSinceStartup - s_DownTime >= longTapTime)
        {
            s_LongTap = true;
            Raise(On_LongTapStart, s_Finger);
        }
    }

    private static void Raise(GestureHandler handlers, Vector2 position)
    {
        if (handlers != null)
        {
            handlers(new Gesture { touchCount = 1, position = position });
        }
    }
}
