// Part of the engine stand-in: the UI's layout and scrolling components; they keep their values and lay out nothing.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutGroup : MonoBehaviour
    {
    }

    public class ScrollRect : MonoBehaviour
    {
    }
}
