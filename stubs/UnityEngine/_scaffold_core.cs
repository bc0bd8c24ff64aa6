// TEMPORARY scaffold: bare declarations so that the game's declarations bind. Replace and delete.
using System;
namespace UnityEngine
{
    public class Object { }
    public class Component : Object { }
    public class Behaviour : Component { }
    public class MonoBehaviour : Behaviour { }
    public class GameObject : Object { }
    public class Transform : Component { }
    public class RectTransform : Transform { }
    public class Coroutine { }
    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction { public WaitForSeconds(float s) { } }
    public class WaitForEndOfFrame : YieldInstruction { }
    public class TextAsset : Object { }
    public class WWW { }
    public class WWWForm { }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum SystemLanguage { English, Unknown }
    public enum KeyCode { None }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    public class HideInInspector : Attribute { }
    public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float h) { } }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string m) { } }
    public class RequireComponent : Attribute { public RequireComponent(Type t) { } public RequireComponent(Type t, Type t2) { } }
    public class RangeAttribute : Attribute { public RangeAttribute(float a, float b) { } }
    public class SerializeField : Attribute { }
    public class ExecuteInEditMode : Attribute { }
    public class Sprite : Object { }
}
