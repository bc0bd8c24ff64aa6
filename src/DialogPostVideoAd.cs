/*
 * Dialog shown after a video ad. Open(index, amount) closes the pre-ad dialog, shows the single
 * reward slot that matches index with its amount, then opens. The watch button shows a video ad
 * through GameManager.Schema and closes, and ToggleWatchAd lets callers hide that button.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;

public class DialogPostVideoAd : DialogBaseUI {

	[Header("References")]
	public PostVideoAdReward[] rewardObjects;
	public Button watchVideoButton;
	public Button closeButton;

	// ------------------------------------------------------------------------

	[Serializable]
	public class PostVideoAdReward {
		public GameObject gameObject;
		public Text rewardText;
	}

	// ------------------------------------------------------------------------
	private void Awake() {
		gameObject.SetActive(false);

		SetCloseDetector();

		UIManager.SetOnClick(closeButton, delegate(Button cls) {
			Close();
		});

		UIManager.SetOnClick(watchVideoButton, delegate(Button ok) {
			GameManager.Schema.ShowVideoAd();
			Close();
		});
	}
	// ------------------------------------------------------------------------
	public void ToggleWatchAd(bool show) {
		watchVideoButton.gameObject.SetActive(show);
	}
	// ------------------------------------------------------------------------
	public void Open(int index, int amount) {
		InterfaceController.PreVideoAd.Close();
		SetReward(index, amount);

		Open();
	}
	// ------------------------------------------------------------------------
	private void SetReward(int index, int amount) {
		// Walks the slots from last to first and shows only the one at index, so an index outside
		// the array hides all of them. The $amount token in the localized text becomes the amount,
		// for example 50.
		int i = rewardObjects.Length;
		while (i-- > 0) {
			PostVideoAdReward obj = rewardObjects[i];

			if (index == i) {
				obj.gameObject.SetActive(true);
				obj.rewardText.text = L.S("videoRewardAmount").Replace("$amount", "" + amount);
			} else {
				obj.gameObject.SetActive(false);
			}
		}
	}
}
