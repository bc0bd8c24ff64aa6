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
    /// "screen" prints it or its last parts (a tap on the first such button that shows), an input
    /// field's path and its new text ("nameInputText = Red Foxes", the edit ended as a player ends it),
    /// and "screen", which prints the texts, buttons and input fields that show. A repeated name
    /// among an object's shown children is numbered from its second ("TrainItemBuy(Clone) 2"). A
    /// touch's handler that throws is logged as the engine logs a script's callback, and the game
    /// goes on.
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
                Logged(() => EasyTouch.FingerUp(EasyTouch.GetFingerPosition(0)));
            }
        }

        /// <summary>
        /// One typed line: its touch; else, in a development build, an entry in the console window,
        /// and in a release build one line that says that nothing shown is named so.
        /// </summary>
        public static void Type(string line, bool development)
        {
            Logged(delegate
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
            });
        }

        /// <summary>A touch's handlers, whose exception is logged as the engine logs a script's callback's.</summary>
        private static void Logged(Action touch)
        {
            try
            {
                touch();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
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

            // Text typed into an input field, and its edit ended: only one that shows and is interactable takes it.
            int equals = line.IndexOf(" = ", StringComparison.Ordinal);
            if (equals > 0)
            {
                InputField field = Find<InputField>(line.Substring(0, equals));
                if (field != null)
                {
                    if (field.IsInteractable())
                    {
                        field.text = line.Substring(equals + 3);
                        field.onEndEdit.Invoke(field.text);
                    }
                    return true;
                }
            }

            // A finger's tap on a button: only one that shows and is interactable takes it.
            Button button = Find<Button>(line);
            if (button == null)
            {
                return false;
            }
            if (button.IsInteractable())
            {
                UIManager.InvokeOnClick(button);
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
                InputField field = item.Value.GetComponent<InputField>();
                if (field != null)
                {
                    shown.Add(item.Key + " = " + field.text + " (input field" + (field.IsInteractable() ? ")" : ", not interactable)"));
                }
            }
            return shown;
        }

        /// <summary>The first shown component of that type whose path is the one typed or ends with it.</summary>
        private static T Find<T>(string path) where T : Component
        {
            return Shown().Where(s => s.Key == path || s.Key.EndsWith("/" + path)).Select(s => s.Value.GetComponent<T>()).FirstOrDefault(c => c != null);
        }

        /// <summary>The objects that show, each with its path: under the interface from its children, under a bottom bar from the bar.</summary>
        private static IEnumerable<KeyValuePair<string, Transform>> Shown()
        {
            IEnumerable<Transform> roots = UnityEngine.Object.FindObjectsOfType<BottomBarBase>().Select(bar => bar.transform);
            if (InterfaceController.Instance != null)
            {
                roots = InterfaceController.Instance.transform.Cast<Transform>().Concat(roots);
            }
            return Shown(roots, string.Empty);
        }

        /// <summary>The objects among these that show and all that shows under them, each with its path; a name repeated among them numbered from its second.</summary>
        private static IEnumerable<KeyValuePair<string, Transform>> Shown(IEnumerable<Transform> transforms, string parentPath)
        {
            Dictionary<string, int> named = new Dictionary<string, int>();
            foreach (Transform transform in transforms)
            {
                if (!transform.gameObject.activeInHierarchy)
                {
                    continue;
                }
                int count;
                named.TryGetValue(transform.name, out count);
                named[transform.name] = ++count;
                string path = parentPath + transform.name + (count > 1 ? " " + count : string.Empty);
                yield return new KeyValuePair<string, Transform>(path, transform);
                foreach (KeyValuePair<string, Transform> item in Shown(transform.Cast<Transform>(), path + "/"))
                {
                    yield return item;
                }
            }
        }
    }
}
