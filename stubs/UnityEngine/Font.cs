// Part of the engine stand-in: fonts and the text style enums the UI keeps.
namespace UnityEngine
{
    public class Font : Object
    {
    }

    public enum FontStyle
    {
        Normal = 0
    }

    public enum TextAnchor
    {
        UpperLeft = 0
    }
}
