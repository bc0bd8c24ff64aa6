// Part of the engine stand-in: the UI's graphics (Graphic, Text, Image, RawImage); they keep their values and draw nothing.
namespace UnityEngine.UI
{
    /// <summary>
    /// A UI element drawn with a colour and a material. Cross-fades set the CanvasRenderer's tint at
    /// once, whatever the duration, and leave color alone.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;

        public Material material { get; set; }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer renderer = GetComponent<CanvasRenderer>();
                return renderer != null ? renderer : gameObject.AddComponent<CanvasRenderer>();
            }
        }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha)
        {
            CanvasRenderer renderer = canvasRenderer;
            if (!useAlpha)
            {
                targetColor.a = renderer.GetAlpha();
            }
            renderer.SetColor(targetColor);
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            canvasRenderer.SetAlpha(alpha);
        }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;

        public Font font { get; set; }

        public int fontSize { get; set; } = 14;

        public FontStyle fontStyle { get; set; }

        public TextAnchor alignment { get; set; }
    }

    public class Image : Graphic
    {
        public enum FillMethod
        {
            Horizontal = 0,
            Radial360 = 4
        }

        public enum OriginHorizontal
        {
            Left = 0
        }

        private float m_FillAmount = 1f;

        public Sprite sprite { get; set; }

        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

        public int fillOrigin { get; set; }

        /// <summary>Kept between 0 and 1.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
