/*
 * A popup that shows a campaign map's title, a formatted description and first-time rewards, and
 * starts the mission when its start button is clicked. Show creates the dialog from the interface
 * controller's prefab, tags it with a fixed unique id, fills it through SetData and opens it. Show
 * does nothing while one is already showing or a decision is pending. While open, the dialog
 * closes itself on a clear-map-items scenario event. It raises scenario events when opened and
 * when the mission is started.
 */
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class DialogStartMission: DialogPopup {
	public const string UNIQUE_ID = "START_MISSION";

	[Header("Prefabs")]
	public RewardItemUI coinItemPrefab;
	public RewardItemUI cashItemPrefab;
	public RewardItemUI hardwareItemPrefab;
	public RewardItemUI suppliesItemPrefab;
	public RewardItemUI xpItemPrefab;

	private CampaignMapVO _mapData;

	public override void Open() {
		// Close and start handlers are found and wired inside Open, and each button is optional.
		Button closeButton = GameUtil.FindComponent<Button>(transform, "bg/closeButton");
		if(closeButton != null) {
			UIManager.SetOnClick(closeButton, (Button button) => {
				Close();
			});
		}

		Button startButton = GameUtil.FindComponent<Button>(transform, "bg/finishNowButton");
		if(startButton != null) {
			UIManager.SetOnClick("StartMissionButton", startButton, (Button button) => {
				OnStartMission();
			});
		}

		// This subscription lasts until Close, so a clear-map-items event dismisses the popup
		// while it is up.
		EventManager.event_ScenarioEvent += OnScenarioEvent;
		base.Open();
		EventManager.OnScenarioEvent("StartMissionOpened");
	}

	private void OnScenarioEvent(string id, object data = null) {
		if(id == EventManager.CLEAR_MAP_ITEMS) Close();
	}

	public override void Close() {
		EventManager.event_ScenarioEvent -= OnScenarioEvent;
		base.Close();
	}

	private void OnStartMission () {
		Close();
		// Close runs first, then the closed event, then the battle starts with the map given to
		// SetData.
		EventManager.OnScenarioEvent("StartMissionClosed");
		InterfaceController.Battle.DoStartMission(_mapData);
	}

	public void SetData(CampaignMapVO mapData) {
		_mapData = mapData;
		Langify("bg/titleTxt", mapData.fileName + "_title");
		// Regex.Unescape turns escape sequences in the localised bullet string into real
		// characters before it is inserted.
		string bp = Regex.Unescape(L.S("bulletPoint"));
		string text = L.S(mapData.fileName + "_desc");
		text = text.Replace("[br]", "\n");
		text = text.Replace("[bp]", bp);
		text = text.Replace("[*]", "\n" + bp + " ");
		// As an example, "[StartList]A[*]B[EndList]" becomes two line breaks, a coloured bullet
		// and A, a line break, a bullet and B, then the closing colour tag.
		text = text.Replace("[StartList]", "\n\n<color=#ffc963>" + bp + " ");
		text = text.Replace("[EndList]", "</color>");
		Langify("bg/contentTxt", text, true);

		LayoutGroup rewardsPanel = Find<LayoutGroup>("bg/rewardsPanel");
		// Coins, cash and XP rewards are listed only while the map is not yet complete.
		if(!GameManager.IsCampaignMapComplete(mapData.id)) {
			AddRewardItem(rewardsPanel, coinItemPrefab, mapData.rewardCoins);
			AddRewardItem(rewardsPanel, cashItemPrefab, mapData.rewardCash);
			AddRewardItem(rewardsPanel, xpItemPrefab, mapData.rewardXp);
		}
	}

	private void AddRewardItem(LayoutGroup parent, RewardItemUI prefab, int amount) {
		// Zero or negative amounts add no item.
		if(amount > 0) {
			RewardItemUI item = Instantiate(prefab);
			// Passing false keeps the prefab's local transform values, so the layout group places
			// the item.
			item.transform.SetParent(parent.transform, false);
			item.SetAmount(amount);
		}
	}

	// Static

	public static bool IsShowing() {
		return InterfaceController.Instance.IsShowingPopup(UNIQUE_ID);
	}

	public static void Show(CampaignMapVO mapData) {
		//don't bother when it's already showing or we are showing a decision like (building name etc)
		if (IsShowing () || InterfaceController.Instance.HasDecision()) return;

		//do the show-dialog thing..
		InterfaceController interfaceCtr = InterfaceController.Instance;
		DialogStartMission dialog = Instantiate(interfaceCtr.prefabStartMission) as DialogStartMission;
		// The unique id is set before Open, and IsShowing looks up that same id.
		dialog.SetUniqueId(UNIQUE_ID);
		dialog.SetData(mapData);
		dialog.Open();
	}
}
