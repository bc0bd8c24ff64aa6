/*
 * Shows the session cash reward and runs a caller's callback when the close button is clicked. The
 * dialog does not close itself; closing is left to that callback.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class DialogBattleSummaryCash : DialogBaseUI
{
	[Header("References")]
	public Text titleText;
	public Text infoText;
	public Text cashText;

	private ReturnVoid _closeCallback;

	public void Awake()
	{
		gameObject.SetActive(false);
		if (titleText != null)
		{
			titleText.text = L.S("uiSummaryCashReward");
		}

		var closeButton = this.Find<Button>("closeButton");
		if (closeButton != null)
		{
			UIManager.SetOnClick(closeButton, (Button button) =>
			{
				OnHomeClick();
			});
		}
	}

	/// <summary>
	/// The callback is cleared after one run, so further clicks do nothing until Open sets a new
	/// one.
	/// </summary>
	private void OnHomeClick()
	{
		if (_closeCallback != null)
		{
			_closeCallback();
			_closeCallback = null;
		}
	}

	public void Open(ReturnVoid closeCallback)
	{
		if (cashText != null)
		{
			cashText.text = "x" + ResourceManager.GetSessionString("cash");
		}
		_closeCallback = closeCallback;
		Open();
	}
}
