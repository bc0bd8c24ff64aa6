// Part of the engine stand-in: Canvas, CanvasGroup and CanvasRenderer; they keep their values and draw nothing.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;

        /// <summary>The camera of a screen-space-camera or world-space canvas; null for an overlay canvas.</summary>
        public Camera worldCamera { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;
    }

    /// <summary>The tint a graphic is drawn with on top of its colour (what cross-fades change).</summary>
    public class CanvasRenderer : Component
    {
        private Color m_Color = Color.white;

        public void SetColor(Color color)
        {
            m_Color = color;
        }

        public void SetAlpha(float alpha)
        {
            m_Color.a = alpha;
        }

        public float GetAlpha()
        {
            return m_Color.a;
        }
    }
}
