// Part of the engine stand-in: the immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIText ...); it draws nothing, no control is ever pressed and each control returns the value given to it.
namespace UnityEngine
{
    public class GUIContent
    {
    }

    public class GUIStyle
    {
        /// <summary>Nothing is laid out: no line has height.</summary>
        public float CalcHeight(GUIContent content, float width)
        {
            return 0f;
        }

        /// <summary>A style looked up by name from the skin; the skin is empty, so it is a plain style of that name.</summary>
        public static implicit operator GUIStyle(string str)
        {
            return new GUIStyle();
        }
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public static class GUI
    {
        public static bool Button(Rect position, string text)
        {
            return false;
        }

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
        }

        public static void Box(Rect position, string text, GUIStyle style)
        {
        }

        public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
        {
            return selected;
        }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width)
        {
            return new GUILayoutOption();
        }

        public static void BeginArea(Rect screenRect)
        {
        }

        public static void EndArea()
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }

        public static void BeginVertical(params GUILayoutOption[] options)
        {
        }

        public static void EndVertical()
        {
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
        }

        public static void Box(string text, params GUILayoutOption[] options)
        {
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return false;
        }

        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return value;
        }

        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            return value;
        }
    }

    public enum FocusType
    {
        Passive = 2
    }

    public static class GUIUtility
    {
        private static int s_NextControlId = 1;

        public static int hotControl { get; set; }

        public static int GetControlID(int hint, FocusType focus)
        {
            return s_NextControlId++;
        }
    }

    public enum EventType
    {
        mouseDown = 0,
        mouseUp = 1,
        Layout = 8
    }

    /// <summary>The GUI event being handled; no input reaches the GUI, so it is always a layout pass.</summary>
    public sealed class Event
    {
        private static readonly Event s_Current = new Event();

        public static Event current
        {
            get { return s_Current; }
        }

        public Vector2 mousePosition
        {
            get { return Vector2.zero; }
        }

        public EventType GetTypeForControl(int controlID)
        {
            return EventType.Layout;
        }
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; }

        public Vector2 pixelOffset { get; set; }
    }
}
