/*
 * Popup offered when the player lacks a resource: it shows what is missing and a price, and its
 * confirm button runs a callback set by Show before closing. Show is the entry point. It refuses
 * to open a second copy or to open while another decision is pending, then picks one of two flows:
 * buy the shortfall directly for cash, or send the player to the buy-more screen. It fills the
 * title, content text, image and price through the public setters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using _L = com.raldaRex.dv8.game.L;
using _Util = com.raldaRex.dv8.util.GameUtil;
using _OnReturn = com.raldaRex.dv8.util.ReturnVoid;
using _ResMan = com.raldaRex.dv8.game.ResourceManager;
using _ActMan = com.raldaRex.dv8.game.ActionManager;
using _OnResponse = com.raldaRex.dv8.game.OnActionReturn;
using _VOBase = com.raldaRex.dv8.vo.VOBase;

public class DialogMoreResource : DialogPopup {

	public const string UNIQUE_ID = "GET_MORE_RESOURCE";

	public string diamondResourceImage;

	/// <summary>
	/// Run by the confirm button before the dialog closes; when null the button only closes.
	/// </summary>
	private _OnReturn _onOkay;

	// ------------------------------------------------------------------------
	public override void Open() {
		base.Open();
	}

	public override void Close() {
		base.Close();
	}
	// ------------------------------------------------------------------------
	#region Unity
	public void Awake() {
		// Close button(s)
		Button cls = _Util.FindComponent<Button>(transform, "bg/closeButton");
		if (cls != null) {
			UIManager.SetOnClick(cls, delegate(Button button) {
				Close();
			});
		}

		// OK
		Button ok = _Util.FindComponent<Button>(transform, "bg/finishNowButton");
		if (ok != null) {
			UIManager.SetOnClick(ok, delegate(Button button) {
				OnGetMore();
			});
		}

		Langify("bg/titleTxt", "outOfResources");
		Langify("bg/finishNowButton/finishTxt", "uguiGetNow");

		SetCloseDetector();
	}
	#endregion
	// ---------------------------------------------

	#region Button Listeners
	private void OnGetMore() {
		if (_onOkay != null)
			_onOkay();

		Close();
	}
	#endregion
	// ---------------------------------------------

	#region Static Access
	public static bool IsShowing() {
		return InterfaceController.Instance.IsShowingPopup(UNIQUE_ID);
	}
	// ------------------------------------------------------------------------
	public static void Show(string resource, int amount = -1, _OnReturn onBuyResource = null, bool useNearest = false) {
		if (IsShowing() || InterfaceController.Instance.HasDecision())
			return;

		string resourceName = _ResMan.ResourceToName(resource);

		InterfaceController ic = InterfaceController.Instance;

		int resourceP1 = _ResMan.GetResource(resource);
		// The direct purchase path is taken only for non-cash resources when the need exceeds
		// holdings. Example: holding 300 with a need of 500 and a storage maximum of 1000 gives a
		// remainder of 200, priced by ResourcesToCash.
		if (amount > resourceP1 && resource != "cash") {
			int remainder = amount - resourceP1;
			int resourceMax = _ResMan.GetMaxResource(resource);

			// A need above storage capacity cannot be met by buying, so a storage message replaces
			// this dialog; for example, a need of 1200 with a maximum of 1000.
			if (amount > resourceMax) {
				string newAmount = amount + " " + resourceName;
				GameManager.UI.ShowGenericPopup("@notEnoughStorage", L.S("needMoreStorage").Replace("%s", newAmount));
				return;
			}

			if (remainder > resourceMax)
				remainder = resourceMax - resourceP1;

			int cashCost = _ResMan.ResourcesToCash(resource, remainder);
			DialogMoreResource dlg = Instantiate<DialogMoreResource>(ic.prefabMoreResource);
			dlg.SetUniqueId(UNIQUE_ID);
			dlg.SetResource(resource, remainder);
			dlg.SetTitle(_L.S("buyResourceText").Replace("%s", resourceName));
			dlg.SetCost(cashCost);
			dlg.SetCallback(delegate() {
				if (onBuyResource != null) {
					// The hook is added before the request is sent, so the caller's callback is in
					// place when the "buyresourcedirect" response comes back.
					_ActMan.AddResponseHook("buyresourcedirect", delegate(bool success, _VOBase data) {
						onBuyResource();
					});
				}

				_ActMan.BuyRequestBuyResourceDirect(resource, remainder, cashCost);
			});
			dlg.Open();
		} else {
			// Reached for cash, or when holdings already cover the amount. Both the shown amount
			// and the price are amount minus holdings: holding 20 cash with a need of 50 shows 30,
			// while the default amount of -1 gives a negative value and the price text is blanked.
			DialogMoreResource dlg = Instantiate<DialogMoreResource>(ic.prefabMoreResource);
			dlg.SetUniqueId(UNIQUE_ID);
			dlg.SetResource(resource, 0 - (resourceP1 - amount));
			dlg.SetTitle(L.S("buyResourceText").Replace("%s", resourceName));

			int cost = 0 - (resourceP1 - amount);
			if (cost > 0)
				dlg.SetCost(cost);
			else
				dlg.Langify("bg/finishNowButton/finishPriceTxt", "", true);
			dlg.SetCallback(delegate() {
				// This flow buys nothing itself; confirming opens the buy-more screen for the
				// resource.
				GameManager.UI.ShowBuyMore(resource);
			});
			dlg.Open();
		}
	}
	#endregion
	// ---------------------------------------------

	public void SetResource(string resource, int amount) {
		string resourceName = _ResMan.ResourceToName(resource);

		Langify("bg/contentTxt", _L.S("notEnoughResource").Replace("%s", resourceName), true);

		Image resImage = Find<Image>("bg/finishImage");
		if (resImage != null) {
			Sprite resourceImage = InterfaceController.GetResourceLarge(resource);

			// Cash can use a separate sprite named in diamondResourceImage; the large resource
			// sprite stays when that name is empty or does not resolve to an image.
			if (resource == "cash" && !String.IsNullOrEmpty(diamondResourceImage)) {
				Sprite alternateImage = InterfaceController.GetImage(diamondResourceImage);
				if (alternateImage != null)
					resourceImage = alternateImage;
			}

			if (resourceImage != null)
				resImage.sprite = resourceImage;
		}
	}

	public void SetTitle(string title) {
		Langify("bg/titleTxt", title, true);
	}

	public void SetCost(int cost) {
		Langify("bg/finishNowButton/finishPriceTxt", cost + "", true);
	}

	public void SetCallback(_OnReturn callback) {
		_onOkay = callback;
	}
}
