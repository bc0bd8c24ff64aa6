// TEMPORARY scaffold: bare declarations so that the game's declarations bind. Replace and delete.
namespace UnityEngine
{
    public class AudioClip : Object { }
    public class AudioSource : Behaviour { }
    public class Material : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Shader : Object { }
    public class Mesh : Object { }
    public class Renderer : Component { }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }
    public class LineRenderer : Renderer { }
    public class ParticleSystem : Component { }
    public class Camera : Behaviour { }
    public class Light : Behaviour { }
    public class Animator : Behaviour { }
    public class Animation : Behaviour { }
    public class Rigidbody : Component { }
    public class Canvas : Behaviour { }
    public class CanvasGroup : Behaviour { }
    public class GUIStyle { }
    public class GUIContent { }
    public class GUIText : Behaviour { }
    public enum Space { World, Self }
}
namespace UnityEngine.Rendering { public enum ShadowCastingMode { Off, On } }
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public class UnityEvent { }
}
namespace UnityEngine.EventSystems
{
    public class EventSystem : UnityEngine.MonoBehaviour { }
    public class BaseEventData { }
    public enum EventTriggerType { PointerClick }
    public class EventTrigger : UnityEngine.MonoBehaviour { public class Entry { } }
}
namespace UnityEngine.UI
{
    public class Graphic : UnityEngine.MonoBehaviour { }
    public class Text : Graphic { }
    public class Image : Graphic { }
    public class RawImage : Graphic { }
    public class Selectable : UnityEngine.MonoBehaviour { }
    public class Button : Selectable { }
    public class InputField : Selectable { }
    public class ScrollRect : UnityEngine.MonoBehaviour { }
    public class LayoutGroup : UnityEngine.MonoBehaviour { }
}
namespace UnityEngine.Events { public delegate void UnityAction<T0>(T0 a); }

