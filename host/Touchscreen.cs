// The start: the player's touches typed on standard input (a finger on the map's tiles, a tap on a shown button) and the screen printed.
using System;
using System.Collections.Generic;
using System.Linq;
using com.raldaRex.dv8.util;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The touchscreen of the game's scene, one typed line a touch: "tap C R" (a finger down on the
    /// tile at column C, row R, and up on the next frame), "press C R" (down and held), "drag C R"
    /// (the held finger slides there), "lift" (the finger leaves the screen), a button's path as
    /// "screen" prints it or its last parts (a tap on the first such button that shows), and
    /// "screen", which prints the texts and buttons that show.
    /// </summary>
    public static class Touchscreen
    {
        private static bool s_Tapped;

        /// <summary>Before each frame: the finger that a tap put down on the last frame leaves the screen.</summary>
        public static void Frame()
        {
            if (s_Tapped)
            {
                s_Tapped = false;
                EasyTouch.FingerUp(EasyTouch.GetFingerPosition(0));
            }
        }

        /// <summary>
        /// One typed line: its touch; else, in a development build, an entry in the console window,
        /// and in a release build one line that says that nothing shown is named so.
        /// </summary>
        public static void Type(string line, bool development)
        {
            if (Take(line))
            {
                return;
            }
            if (development)
            {
                Scene.TypeIntoConsole(line);
            }
            else
            {
                Console.WriteLine("Nothing on the screen is named " + line + ".");
            }
        }

        /// <summary>
        /// Takes one typed line as its touch; false, with nothing done, for a line that is none of
        /// them and names no button that shows.
        /// </summary>
        private static bool Take(string line)
        {
            line = line.Trim();
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            int col, row;
            if (words.Length == 3 && int.TryParse(words[1], out col) && int.TryParse(words[2], out row))
            {
                Vector2 point = ScreenPoint(col + 0.25f, row + 0.25f);
                switch (words[0])
                {
                    case "tap":
                        EasyTouch.FingerDown(point);
                        s_Tapped = true;
                        return true;
                    case "press":
                        EasyTouch.FingerDown(point);
                        return true;
                    case "drag":
                        EasyTouch.FingerMove(point);
                        return true;
                }
            }
            switch (line)
            {
                case "lift":
                    EasyTouch.FingerUp(EasyTouch.GetFingerPosition(0));
                    return true;
                case "screen":
                    foreach (string shown in Screen())
                    {
                        Console.WriteLine("[Screen] " + shown);
                    }
                    return true;
            }

            // A finger's tap on a button: only one that shows and is interactable takes it.
            KeyValuePair<string, Button> button = Buttons().FirstOrDefault(b => b.Key == line || b.Key.EndsWith("/" + line));
            if (button.Value == null)
            {
                return false;
            }
            if (button.Value.IsInteractable())
            {
                UIManager.InvokeOnClick(button.Value);
            }
            return true;
        }

        /// <summary>The screen point of a place on the map's grid (a tile's corner at its column and row).</summary>
        public static Vector2 ScreenPoint(float x, float y)
        {
            return Camera.main.WorldToScreenPoint(GameUtil.XYToWorld(x, y, 0f));
        }

        /// <summary>
        /// What shows, in the order of the hierarchy: each text as "path = text" and each button as
        /// "[path]", marked when it isn't interactable; from the interface (with its popups) and the
        /// bottom bars.
        /// </summary>
        public static List<string> Screen()
        {
            List<string> shown = new List<string>();
            foreach (KeyValuePair<string, Transform> item in Shown())
            {
                Text text = item.Value.GetComponent<Text>();
                if (text != null && !string.IsNullOrEmpty(text.text))
                {
                    shown.Add(item.Key + " = " + text.text);
                }
                Button button = item.Value.GetComponent<Button>();
                if (button != null)
                {
                    shown.Add("[" + item.Key + "]" + (button.IsInteractable() ? string.Empty : " (not interactable)"));
                }
            }
            return shown;
        }

        private static IEnumerable<KeyValuePair<string, Button>> Buttons()
        {
            return Shown().Select(s => new KeyValuePair<string, Button>(s.Key, s.Value.GetComponent<Button>())).Where(b => b.Value != null);
        }

        /// <summary>The objects that show, each with its path: under the interface from its children, under a bottom bar from the bar.</summary>
        private static IEnumerable<KeyValuePair<string, Transform>> Shown()
        {
            if (InterfaceController.Instance != null)
            {
                foreach (Transform child in InterfaceController.Instance.transform)
                {
                    foreach (KeyValuePair<string, Transform> item in Shown(child, child.name))
                    {
                        yield return item;
                    }
                }
            }
            foreach (BottomBarBase bar in UnityEngine.Object.FindObjectsOfType<BottomBarBase>())
            {
                foreach (KeyValuePair<string, Transform> item in Shown(bar.transform, bar.name))
                {
                    yield return item;
                }
            }
        }

        private static IEnumerable<KeyValuePair<string, Transform>> Shown(Transform transform, string path)
        {
            if (!transform.gameObject.activeInHierarchy)
            {
                yield break;
            }
            yield return new KeyValuePair<string, Transform>(path, transform);
            foreach (Transform child in transform)
            {
                foreach (KeyValuePair<string, Transform> item in Shown(child, path + "/" + child.name))
                {
                    yield return item;
                }
            }
        }
    }
}
