/*
 * Asks the player to confirm a purchase. Open(text, cost, callback) sets the message, the cost
 * label and the action, and the buy button closes the dialog and then runs that action.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class DialogPurchaseConfirm: DialogBaseUI {
	[Header("References")]
	public Text titleText;
	public Text messageText;
	public Text costText;
	public Image costResource;
	public Button buyButton;

	/// <summary>
	/// This must be set through Open(text, cost, callback) before the buy button is used, because
	/// OnPurchaseClick invokes it directly.
	/// </summary>
	private Action callbackDelegate;

	public void Awake() {
		gameObject.SetActive(false);
		titleText.text = L.S("uiPurchaseConfirmationDialog");
		UIManager.SetOnClick("PurchaseConfirmButton", buyButton, OnPurchaseClick);

		//Close button, FindComponent because not all dialogs have it by default.
		Button closeButton = GameUtil.FindComponent<Button>(transform, "bg/closeButton");
		if(closeButton != null) {
			UIManager.SetOnClick(closeButton, (Button button) => {
				Close();
			});
		}

		SetCloseDetector();
	}

	private void OnPurchaseClick(Button button) {
		Close();
		callbackDelegate();
	}

	public void Open(string text, int cost, Action callback) {
		costText.text = cost + "";
		callbackDelegate = callback;

		// The message goes through Langify, so a text key passed to Open is shown localised.
		Langify(messageText, text);
		Open();
	}
}
