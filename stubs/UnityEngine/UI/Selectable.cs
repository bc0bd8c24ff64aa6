// Part of the engine stand-in: the UI's controls (Selectable, Button, InputField); they keep their values and call their listeners when invoked.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;

        public Graphic targetGraphic { get; set; }

        /// <summary>The target graphic, if it is an Image.</summary>
        public Image image
        {
            get { return targetGraphic as Image; }
            set { targetGraphic = value; }
        }

        /// <summary>Interactable, and no CanvasGroup on it or above it forbids interaction.</summary>
        public bool IsInteractable()
        {
            if (!interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>Keeps the listeners of onClick; no pointer reaches the UI, so nothing clicks it.</summary>
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        /// <summary>Listeners are added at run time, so a copy made by Instantiate is not meant to share them.</summary>
        [field: System.NonSerialized]
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    /// <summary>Typed text is set through text; ending the edit is onEndEdit.Invoke(text).</summary>
    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string m_Text = string.Empty;

        /// <summary>0 for no limit.</summary>
        public int characterLimit { get; set; }

        /// <summary>Cut to characterLimit when one is set.</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? string.Empty;
                if (characterLimit > 0 && m_Text.Length > characterLimit)
                {
                    m_Text = m_Text.Substring(0, characterLimit);
                }
            }
        }

        [field: System.NonSerialized]
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
    }
}
