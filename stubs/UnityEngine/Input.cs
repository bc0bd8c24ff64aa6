// Part of the engine stand-in: Input (no keyboard, mouse or touches: nothing is ever pressed).
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape,
        Keypad1
    }

    public static class Input
    {
        public static bool GetKeyDown(string name)
        {
            return false;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return false;
        }

        public static bool GetMouseButton(int button)
        {
            return false;
        }

        public static float GetAxis(string axisName)
        {
            return 0f;
        }
    }
}
