// TEMPORARY scaffold: bare declarations so that the game's declarations bind. Replace and delete.
namespace UnityEngine
{
    public struct Vector2 { }
    public struct Vector3 { }
    public struct Vector4 { }
    public struct Quaternion { }
    public struct Color { }
    public struct Rect { }
    public class AnimationCurve { }
    public static class Random { }
}
