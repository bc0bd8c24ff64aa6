/*
 * Shows the build queue dialog. It has one card per building under construction or being upgraded,
 * then a placeholder for each unused build slot, then a purchase card for each slot that can still
 * be bought. Every rebuild goes through UpdateBuildingDisplay, which destroys the old cards,
 * recreates them from the map and refreshes the time and cost texts. Open starts a repeating timer
 * only when some job exists; the timer keeps the countdowns current and triggers a rebuild once
 * any job reaches zero. Scenario events for slot purchases and for upgrade starts or completions
 * also force a rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using Object = UnityEngine.Object;

public class DialogBuildSlots : DialogBaseUI
{
	[Header("Settings")]
	public float updateInterval;

	[Header("Prefabs")]
	public GameObject prefabSlotEmpty;
	public GameObject prefabSlotItem;
	public GameObject prefabSlotPurchase;

	[Header("References")]
	public Text titleText;
	public Text resourceText;
	public Image resourceIcon;
	public LayoutGroup itemDisplayGrid;

	/// <summary>
	/// Set on the first Initialise. Until then the card lists are null, so ClearObjectDisplay must
	/// skip its work.
	/// </summary>
	private bool initialised;
	/// <summary>
	/// Total slots the player could ever own: the sum of the maximum and minimum counts from
	/// GameManager.
	/// </summary>
	private int maxItemCount;
	private int currentItemCount;

	private List<BuildSlotPurchase> slotList;
	private List<BuildSlotItem> objectList;
	private Dictionary<BuildSlotItem, BuildableObject> objectLookup;

	/// <summary>
	/// At most one timer exists. StartUpdater does nothing while this is set, and ClearUpdater
	/// nulls it after removing it.
	/// </summary>
	private Timer updater;

	// Use this for initialization
	public void Awake()
	{
		gameObject.SetActive(false);
		Button closeButton = GameUtil.FindComponent<Button>(transform, "topbar/closeButton");
		if (closeButton != null)
		{
			UIManager.SetOnClick(closeButton, delegate{
				Close();
			});
		}
		SetCloseDetector();

		EventManager.event_ScenarioEvent += OnScenarioEvent;
	}

	void Initialise()
	{
		initialised = true;

		maxItemCount = GameManager.MaxBuildSlots + GameManager.MinBuildSlots;
		currentItemCount = GameManager.BuildSlots;
		CreateObjectDisplay();

		// Shows free slots over owned slots. For example, 3 owned slots with one building under
		// way gives "(2/3)".
		int count = currentItemCount - objectList.Count;
		titleText.text = L.S("uiWindowBuild")+" ("+count+"/"+currentItemCount+")";
		UpdateResourceDisplay();
	}

	void UpdateResourceDisplay()
	{
		int value = ResourceManager.GetCash();
		resourceText.text = value.ToString();
	}

	void StartUpdater()
	{
		if (updater != null) return;
		updater = new Timer(updateInterval, -1, OnTimerUpdate, TimerType.FIXED);
	}

	void ClearUpdater()
	{
		if (updater == null) return;

		updater.Remove();
		updater = null;
	}

	void CreateObjectDisplay()
	{
		objectList = new List<BuildSlotItem>();
		objectLookup = new Dictionary<BuildSlotItem, BuildableObject>();

		BuildableObject buildable;
		List<GridObject> buildings = MapManager.GetGridObjects();
		foreach (GridObject gridObject in buildings)
		{
			buildable = gridObject as BuildableObject;
			if (buildable == null) continue;
			if (buildable.IsBuilding() || buildable.IsUpgrading(false))
			{
				CreateItem(buildable);
			}
		}

		slotList = new List<BuildSlotPurchase>();
		// If more jobs are running than slots owned, this goes negative and no placeholders are
		// made.
		int emptySlotCount = currentItemCount - objectList.Count;
		for (int i = 0; i < emptySlotCount; i++)
		{
			CreateSlot();
		}

		int cashBalance = ResourceManager.GetCash();
		// Example: a minimum of 2 and a maximum of 3 give 5 in total. With 3 owned, two purchase
		// cards appear, costing GetBuildSlotCost(3) and GetBuildSlotCost(4).
		int buySlotCount = maxItemCount - currentItemCount;
		for (int i = 0; i < buySlotCount; i++)
		{
			int cost = GameManager.GetBuildSlotCost(currentItemCount + i);
			BuildSlotPurchase slot = CreateSlot(cost);
			// Only the next slot in order can be bought; later cards are shown but disabled.
			slot.buyButton.interactable = (i == 0);
			// Red marks a price above the cash held when the display was built. It is not
			// re-evaluated until the next rebuild.
			slot.resourceText.color = (cost > cashBalance) ? Color.red : Color.white;
		}
	}

	void CreateItem(BuildableObject obj)
	{
		BuildSlotItem item = GetGridComponent<BuildSlotItem>(prefabSlotItem, itemDisplayGrid);
		item.titleText.text = obj.GetCoreName(true);
		item.finishText.text = L.S("uiFinishNow");
		item.resourceImage.sprite = InterfaceController.GetResourceSmall("cash");

		Sprite sprite = InterfaceController.GetBuildingImage(obj.GetPortraitName());
		item.itemImage.sprite = sprite;

		item.building = obj;
		// The click handler finds its card again through the button's parent, so the finish button
		// must stay a direct child of the card root.
		UIManager.SetOnClick(item.finishButton, OnFinishBuilding);

		objectList.Add(item);
		objectLookup.Add(item, obj);
	}

	BuildSlotPurchase CreateSlot(int? cost = null)
	{
		// A null cost picks the empty-slot prefab with no buy handler; any value makes a purchase
		// card.
		GameObject prefab = (cost == null) ? prefabSlotEmpty : prefabSlotPurchase;
		BuildSlotPurchase slot = GetGridComponent<BuildSlotPurchase>(prefab, itemDisplayGrid);
		if (cost == null)
		{
			slot.titleText.text = L.S("uiSlotAvailable");
		}
		else
		{
			slot.titleText.text = L.S("uiExtraSlot");
			slot.resourceText.text = cost.ToString();
			slot.resourceImage.sprite = InterfaceController.GetResourceSmall("cash");
			UIManager.SetOnClick(slot.buyButton, OnBuyBuildSlot);
		}

		slotList.Add(slot);
		return slot;
	}

	void ClearObjectDisplay()
	{
		if (!initialised) return;

		foreach (BuildSlotItem item in objectList)
		{
			GameObject.Destroy(item.gameObject);
		}
		foreach (BuildSlotPurchase slot in slotList)
		{
			GameObject.Destroy(slot.gameObject);
		}
	}

	void UpdateBuildingDisplay()
	{
		ClearObjectDisplay();
		Initialise();
		// Fills the time and cost texts at once instead of waiting for the first tick. If a job
		// has just finished, this can itself trigger another rebuild.
		OnTimerUpdate();
	}

	public override void Open()
	{
		UpdateBuildingDisplay();

		// With no jobs running there is nothing to count down, so no timer is started.
		if (objectList.Count > 0)
		{
			StartUpdater();
		}
		base.Open();

		EventManager.OnScenarioEvent("OpenBuilding");
	}

	public override void Close()
	{
		ClearUpdater();
		base.Close();
	}

	void OnTimerUpdate()
	{
		int timeLeft;
		int cost;

		bool refresh = false;
		int count = objectList.Count;
		// Walks the cards from last to first and checks every card, even after one is found
		// finished.
		while (count-- > 0)
		{
			BuildSlotItem item = objectList[count];
			if (item.building.IsBuilding())
			{
				timeLeft = item.building.BuildTime();
				cost = item.building.BuildCost();

			}
			else if (item.building.IsUpgrading(false))
			{
				timeLeft = item.building.UpgradeTime();
				cost = item.building.UpgradeCost();
			}
			else
			{
				// A card whose building is neither building nor upgrading counts as finished.
				timeLeft = cost = 0;
			}

			if (timeLeft > 0)
			{
				item.resourceText.text = cost.ToString();
				item.resourceImage.sprite = InterfaceController.GetResourceSmall("cash");
				item.timeLeftText.text = GameUtil.GetTimeLeftText(timeLeft);
			}
			else
			{
				refresh = true;
			}
		}

		if (refresh)
		{
			UpdateBuildingDisplay();
			// Stops ticking once the rebuilt display has no running jobs.
			if (objectList.Count == 0)
			{
				ClearUpdater();
			}
		}
	}

	void OnFinishBuilding(Button button)
	{
		GameObject entry = button.gameObject.transform.parent.gameObject;
		BuildSlotItem item = entry.GetComponent<BuildSlotItem>();
		BuildableObject obj = item.building;

		// Upgrade is tested before construction, so a building reporting both is finished as an
		// upgrade.
		if (obj.IsUpgrading(false))
		{
			ActionManager.DoRequestUpgradeComplete(obj, true);
		}
		else if (obj.IsBuilding())
		{
			ActionManager.DoRequestCompleteBuild(obj, obj.BuildCost());
		}
	}

	void OnBuyBuildSlot(Button button)
	{
		// Skips the request while a previous slot purchase is still being sent, so repeated taps
		// add no second request. The new slot shows up through the BUILD_SLOTS_UPDATED event.
		if (!ActionManager.IsSendingAction("buybuildslot"))
		{
			ActionManager.DoRequestBuyBuildSlot();
		}
	}

	void OnScenarioEvent(string id, object data = null)
	{
		bool refresh = false;
		// All three events only rebuild the cards; the updater is left as it is.
		if (id == EventManager.BUILD_SLOTS_UPDATED)
		{
			refresh = true;
		}
		else if (id == EventManager.START_UPGRADE)
		{
			refresh = true;
		}
		else if (id == EventManager.UPGRADE_COMPLETE)
		{
			refresh = true;
		}
		if (refresh)
		{
			UpdateBuildingDisplay();
		}
	}
}
