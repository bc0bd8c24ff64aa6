/*
 * Popup with a title, body text, an okay button and a close button, where each button can run an
 * optional caller callback. The static Show method builds it from title and text passed through
 * L.T and refuses duplicates by unique id. It returns the instance so the caller can attach
 * callbacks or hide the close button.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class DialogGeneric : DialogPopup
{
    // private vars
    private ReturnVoid _onOkay = null;
    private ReturnVoid _onClose = null;

    // pub funcs
    public void Awake()
    {
        Button closeButton = GameUtil.FindComponent<Button>(transform, "bg/closeButton");
        if (closeButton != null)
        {
            // Close runs first, then _onClose. OnOkay uses the reverse order, running the callback
            // before closing.
            UIManager.SetOnClick("GenericCloseButton", closeButton, 
                                 (button) =>
                                 {
                                     Close();

                                     if (_onClose != null)
                                     {
                                         _onClose();
                                     }
                                 });
        }

        Button okayButton = GameUtil.FindComponent<Button>(transform, "bg/okButton");
        if (okayButton != null)
        {
            UIManager.SetOnClick("GenericOkayButton", okayButton, (button) =>
                                                          {
                                                              OnOkay();
                                                          });
        }

        SetCloseDetector();
    }

    private void OnOkay()
    {
        if (_onOkay != null)
        {
            _onOkay();
        }

        Close();
    }

    public void HideClose()
    {
        Button closeButton = GameUtil.FindComponent<Button>(transform, "bg/closeButton");
        if (closeButton != null)
        {
            closeButton.gameObject.SetActive(false);
        }  
    }

    public void SetOkayText(string text)
    {
        Langify("bg/okButton/displayTxt", text, true);
    }

    public void SetTitle(string text)
    {
        Langify("bg/displayTxt", text, true);
    }

    public void SetText(string text)
    {
        Langify("bg/contentTxt", text, true);
    }

    public void SetOnClose(ReturnVoid onClose)
    {
        _onClose = onClose;
    }

    public void SetOnOkay(ReturnVoid onOkay)
    {
        _onOkay = onOkay;
    }

    #region " Static "

    // pub funcs
    public static DialogGeneric Show(string title, string text, string uniqueId = null, bool mustDecide = false)
    {
        InterfaceController IC = InterfaceController.Instance;

        // A pending decision blocks ordinary dialogs, but a mustDecide dialog is shown anyway.
        if ((!mustDecide && IC.HasDecision()))
        {
            return null;
        }

        if (string.IsNullOrEmpty(uniqueId))
        {
            // When no id is given, the MD5 of the title plus the text serves as the id, so an
            // identical message is not stacked twice.
            uniqueId = GameUtil.MD5Hash(title + text);
        }

        if (IC.IsShowingPopup(uniqueId))
        {
            return null;
        }   

        DialogGeneric dialog = GameObject.Instantiate(IC.prefabGenericDialog);
        dialog.SetText(L.T(text));
        dialog.SetTitle(L.T(title));
        // Must-decide state and id are set before Open so that the interface controller sees them
        // when the dialog opens.
        dialog.SetMustDecide(mustDecide);
        dialog.SetUniqueId(uniqueId);

        dialog.Open();

        return dialog;
    }

    #endregion
}
