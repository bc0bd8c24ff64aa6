// Part of the engine stand-in: the immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIText ...) on a plain screen: buttons are pressed by a click on their caption, labels and boxes are kept as text, other controls return the value given to them.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The screen of the immediate-mode GUI. Each frame the loop calls OnGUI on the running
    /// behaviours once (one pass); a button returns true in the pass after its caption was clicked
    /// ("Next 2" clicks the second "Next" of the pass; a caption not drawn in that pass does
    /// nothing), and the labels and boxes that the pass draws are kept as its text.
    /// </summary>
    public static class GUIScreen
    {
        private static readonly List<string> s_Clicked = new List<string>();
        private static readonly Dictionary<string, int> s_Drawn = new Dictionary<string, int>();
        private static List<string> s_Pressing = new List<string>();
        private static List<string> s_Texts = new List<string>();

        /// <summary>The labels and boxes that the last pass drew, in order.</summary>
        public static IReadOnlyList<string> Shown { get; private set; } = new string[0];

        /// <summary>A click on the button with that caption, taken by the next pass.</summary>
        public static void Click(string caption)
        {
            s_Clicked.Add(caption);
        }

        internal static void BeginPass()
        {
            s_Pressing = new List<string>(s_Clicked);
            s_Clicked.Clear();
            s_Drawn.Clear();
            s_Texts = new List<string>();
        }

        internal static void EndPass()
        {
            Shown = s_Texts;
        }

        internal static bool Pressed(string caption)
        {
            int n;
            s_Drawn.TryGetValue(caption, out n);
            s_Drawn[caption] = ++n;
            return s_Pressing.Remove(caption + " " + n) || (n == 1 && s_Pressing.Remove(caption));
        }

        internal static void Draw(string text)
        {
            s_Texts.Add(text);
        }

        internal static void Reset()
        {
            s_Clicked.Clear();
            BeginPass();
            EndPass();
        }
    }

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
            return GUIScreen.Pressed(text);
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
            GUIScreen.Draw(text);
        }

        public static void Box(string text, params GUILayoutOption[] options)
        {
            GUIScreen.Draw(text);
        }

        public static bool Button(string text, params GUILayoutOption[] options)
        {
            return GUIScreen.Pressed(text);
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
