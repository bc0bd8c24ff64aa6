/*
 * A general confirmation dialog. Callers set the title, body and button texts by lang key, then
 * call Open with a callback that runs after the dialog closes on confirm. The close button and the
 * optional cancel button only close it, without the callback.
 */
namespace com.raldaRex.dv8.game
{
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.util;

public class DialogConfirmation : DialogBaseUI
{
	private void Awake()
	{
		gameObject.SetActive(false);

		UIManager.SetOnClick("ConfirmationClose", closeButton, (cls) => Close());
		if (cancelButton != null)
		{
			UIManager.SetOnClick("ConfirmationClose", cancelButton, (cncl) => Close());
		}
		SetCloseDetector();
	}

	public void SetText(string contentLang, string titleLang = "dialogConfirmAction")
	{
		Langify(titleText, titleLang);
		Langify(displayText, contentLang);
	}

	public void SetButtonText(string confirmLang, string cancelLang = "buttonCancel")
	{
		Langify(confirmText, confirmLang);
		Langify(cancelText, cancelLang);
	}

	public void Open(ReturnVoid callback)
	{
		Open();

		// Bound on every Open so the confirm button runs this call's callback; the dialog closes
		// before the callback runs.
		UIManager.SetOnClick("ConfirmDialogButton", confirmButton, (btn) =>
		{
			Close();
			if (callback != null) callback();
		});
	}

	[Header("Text")]
	public Text titleText;
	public Text displayText;
	public Text cancelText;
	public Text confirmText;

	[Header("Buttons")]
	public Button closeButton;
	public Button cancelButton;
	public Button confirmButton;
}
}
