/*
 * Shows the ad reward amounts from setup data in a row of text fields. Its buttons either close
 * the dialog or ask the game schema to show a video ad.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

public class DialogPreVideoAd: DialogBaseUI {
	[Header("References")]
	public Text[] rewardTexts;
	public Button watchVideoButton;
	public Button closeButton;

	void Awake() {
		gameObject.SetActive(false);
		SetCloseDetector();

		UIManager.SetOnClick(closeButton, button => {
			Close();
		});

		UIManager.SetOnClick(watchVideoButton, button => {
			GameManager.Schema.ShowVideoAd();
		});
	}

	public override void Open() {
		int[] rewards = GameManager.SetupData.adRewards;

		//Output each reward for its text field.
		for(int i = 0; i < rewards.Length; i++) {
			// Rewards beyond the number of text fields are skipped. For example, four rewards and
			// three fields fill only the first three fields.
			if(rewardTexts.Length >= (i + 1))
				rewardTexts[i].text = "" + rewards[i];
		}

		base.Open();
	}
}
