/*
 * Runs the unit training dialog. It lists buyable units, shows the units queued for training and
 * displays the overall time left and the cost to finish everything. Awake subscribes to
 * EventManager events and wires the buttons, and the event handlers then add, move or remove queue
 * items. The unit in training sits in the single reused trainItemWaiting slot, and every other
 * queued unit gets its own instantiated item in _trainingLookup. A timer created in Open and
 * removed in Close calls OnUpdateThink, which handlers also call directly after each change.
 * Holding a buy item makes Update fire repeated clicks on its buy button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

public class DialogTraining : DialogBaseUI
{
	[Header("Settings")]
	public bool enableHoldTraining;
	/// <summary>
	/// Seconds between pointer down on a buy item and the first automatic buy.
	/// </summary>
	public float holdTrainDelay;
	/// <summary>
	/// Seconds between each later automatic buy while the pointer stays down.
	/// </summary>
	public float holdTrainInterval;

	[Header("Prefabs")]
	public GameObject prefabBuyItem;
	public GameObject prefabWaitItem;

	[Header("References")]
	public TrainItemWait trainItemWaiting;

	public GameObject trainUnitContainer;
	public GameObject trainMoreUnitsInfo;

	public Text diamondsDisplayText;
	public Text creditsDisplayText;
	public Text topBarDisplayText;

	public Button closeButton;

	public Text timeLeftText;
	public Image timeLeftBar;

	public Button finishTrainButton;
	public LayoutGroup buyUnitsGrid;
	public LayoutGroup waitUnitsGrid;

	public Text finishNowText;
	public Text finishNowCost;

	List<TrainItemBuy> buyItemList;

	/// <summary>
	/// Wait items keyed by unitId for units other than the one in trainItemWaiting.
	/// OnTrainingStarted removes an entry when its unit moves into the slot, so a unit shows only
	/// once.
	/// </summary>
	Dictionary<string, TrainItemWait> _trainingLookup;

	/// <summary>
	/// Full width of the time-left bar, captured on the first OnUpdateThink. Zero means it has not
	/// been captured yet.
	/// </summary>
	float _defaultTimeLeftBarW;
	Timer _onUpdateTimer;

	/// <summary>
	/// Last shown state, so UpdateTrainingArea toggles the panels only when the state changes.
	/// </summary>
	bool _wereUnitsTraining = false;

	TrainItemBuy _currentHoldTarget;
	float _nextHoldTrainTime;
	/// <summary>
	/// Set by Update just before it fires a synthetic click, so the buy handler accepts clicks
	/// during a hold. Pointer up clears it.
	/// </summary>
	bool _holdTrainTrigger;

	void Awake()
	{
		EventManager.event_TrainingAdded += OnTrainingAdded;
		EventManager.event_TrainingRemoved += OnTrainingRemoved;
		EventManager.event_TrainingStarted += OnTrainingStarted;
		EventManager.event_ScenarioEvent += OnScenarioEvent;
		EventManager.event_ResourceUpdated += OnResourceUpdated;
		EventManager.event_AddWaitingToTrain += OnAddWaitingToTrain;
		EventManager.event_RemoveWaitingToTrain += OnRemoveWaitingToTrain;

		_trainingLookup = new Dictionary<string, TrainItemWait>();

		// The slot's unit changes over time, so the unit to cancel is read from coreId when
		// clicked rather than captured at wiring time.
		UIManager.SetOnClick(trainItemWaiting.cancelBtn, (Button button) =>
		{
			if (!string.IsNullOrEmpty(trainItemWaiting.coreId))
			{
				GameManager.CancelTrainingUnit(trainItemWaiting.coreId);
			}
		});

		UIManager.SetOnClick("FinishTrainButton", finishTrainButton, (Button button) =>
		{
			// On the territory map the dialog closes itself before the request to train all units
			// is sent.
			if (MapManager.IsTerritoryMap)
				Close();
				
			ActionManager.DoRequestTrainAllUnits();
		});

		UIManager.SetOnClick("CloseTrainButton", closeButton, (Button button) =>
		{
			Close();
		});

		// Nothing is training at start, so the info panel shows instead of the queue.
		trainUnitContainer.SetActive(false);
		trainMoreUnitsInfo.SetActive(true);
		trainItemWaiting.gameObject.SetActive(false);

		finishNowText.text = L.S("uiTrainingTrainAll");

		gameObject.SetActive(false);
	}

	/// <summary>
	/// Destroys any previous buy items and rebuilds them from GameManager.unitVOs. Units with
	/// sortOrder zero or below are left out, and the rest are sorted by ascending minLevel.
	/// List.Sort is not stable, so units with equal minLevel can appear in any order.
	/// </summary>
	void Populate()
	{
		if (buyItemList != null)
		{
			foreach (TrainItemBuy item in buyItemList)
			{
				if (item != null)
					GameObject.Destroy(item.gameObject);
			}
			buyItemList.Clear();
		}
		else
		{
			buyItemList = new List<TrainItemBuy>();
		}

		List<UnitVO> units = new List<UnitVO>();
		foreach (var kvp in GameManager.unitVOs)
		{
			UnitVO unitVo = kvp.Value;
			if (unitVo.sortOrder <= 0)
				continue;

			units.Add(kvp.Value);
		}

		// Order by minLevel
		units.Sort(delegate(UnitVO a, UnitVO b) { return a.minLevel.CompareTo(b.minLevel); });

		// Add buyable units
		foreach(UnitVO vo in units)
		{
			var go = GameObject.Instantiate(prefabBuyItem) as GameObject;
			var buyItem = go.GetComponent<TrainItemBuy>();

			int level = GameManager.GetCurrentUnitLevel(vo.id);
			UnitLevelVO unitLevelData = GameManager.GetUnitLevelVO(vo.id, level);

			// The price comes from the unit's current level data and falls back to the base unit
			// cost when that level has no data.
			int cost = (unitLevelData == null) ? vo.costCoins : unitLevelData.costCoins;
			buyItem.SetData(vo, cost);

			UIManager.SetOnClick(buyItem.infoButton, (Button button) =>
			{
				GameManager.UI.ShowObjectInfo(buyItem.vo);
			});
			
			UIManager.SetOnClick("TrainingBuy_" + buyItem.vo.id, buyItem.buyButton, (Button button) =>
			{
				// With no hold in progress, ordinary clicks train a unit. While a hold is active,
				// only clicks fired from Update (trigger set) get through. Either way the unit
				// must be unlocked.
				if (_currentHoldTarget == null || _holdTrainTrigger)
				{
					if (GameManager.IsUnitUnlocked(buyItem.vo))
						ActionManager.DoRequestTrainNewUnit(buyItem.vo, false);
				}
			});
			
			if (enableHoldTraining)
			{
				UIManager.SetEventTrigger(buyItem.gameObject, EventTriggerType.PointerDown, (BaseEventData eventData) =>
				{
					OnItemHoldStart(buyItem);
				}, true);
				
				UIManager.SetEventTrigger(buyItem.gameObject, EventTriggerType.PointerUp, (BaseEventData eventData) =>
				{
					OnItemHoldEnd();
				}, false);
			}

			// Passing false keeps the prefab's local values so the layout group can place the
			// item.
			go.transform.SetParent(buyUnitsGrid.transform, false);
			buyItemList.Add(buyItem);
		}
	}

	void UpdateLockedItems()
	{
		if (buyItemList == null)
			return;

		foreach (TrainItemBuy item in buyItemList)
		{
			UpdateLockedItem(item);
		}
	}
	
	/// <summary>
	/// Checks in priority order: a locked unit with a dependency object shows the requirement text,
	/// otherwise a full population shows the max-pop text, otherwise the item is unlocked. A locked
	/// unit with no dependency object is displayed unlocked, but the buy handler still checks
	/// unlock.
	/// </summary>
	void UpdateLockedItem(TrainItemBuy item)
	{
		bool isUnlocked = GameManager.IsUnitUnlocked(item.vo);
		bool isMaxPop = !GameManager.Population.CanHave(item.vo.population);

		var dependency = GameManager.GetDependencyObject(item.vo);
		if (!isUnlocked && dependency != null)
		{
			// %s is replaced with the item's minLevel and %o with the dependency's name.
			string unlockStr = L.S("uiRequiredObject").Replace("%s", item.minLevel.ToString()).Replace("%o", dependency.GetName());
			item.SetLocked(true, unlockStr);
		}
		
		else if (isMaxPop)
		{
			item.SetLocked(true, L.S("maxPopReachedTitle"));
		}
		
		else
		{
			item.SetLocked(false);
		}
	}

	/// <summary>
	/// Rebuilds the queue from scratch. Entries that share a unitId only refresh the count text of
	/// the existing item, because AddTrainingUnit finds them already placed.
	/// </summary>
	void AddTrainingList()
	{
		ClearTrainingUnits();

		List<PlayerUnitVO> list = GameManager.GetTrainingUnits();
		foreach (PlayerUnitVO vo in list)
		{
			AddTrainingUnit(vo);
		}

		UpdateTrainingArea();

		OnUpdateThink();
	}
	
	void AddTrainingUnit(PlayerUnitVO vo)
	{
		TrainItemWait item = null;
		// Shows the total queued for this unit id, not a per-entry count.
		string amountStr = GameManager.GetTrainingCountTotal(vo.unitId).ToString();

		if (!_trainingLookup.ContainsKey(vo.unitId))
		{
			// The slot is free, so this unit takes the head slot instead of getting a new item.
			if (string.IsNullOrEmpty(trainItemWaiting.coreId))
			{
				item = trainItemWaiting;
				
				if (trainItemWaiting.coreId != vo.unitId)
					item.unitImage.sprite = InterfaceController.GetPortrait(vo.GetCoreData().GetPortraitName());
				
				item.SetBarPercent(0);
				item.amountText.text = amountStr;
				item.coreId = vo.unitId;

				item.gameObject.SetActive(true);
			}
			
			else if (trainItemWaiting.coreId == vo.unitId)
			{
				item = trainItemWaiting;

				item.amountText.text = amountStr;
				item.SetBarPercent(0);
				item.gameObject.SetActive(true);
			}
			
			else
			{
				// Creates a new wait item whose cancel button captures this unit id.
				var go = GameObject.Instantiate(prefabWaitItem) as GameObject;
				item = go.GetComponent<TrainItemWait>();
				
				item.amountText.text = amountStr;
				item.unitImage.sprite = InterfaceController.GetPortrait(vo.GetCoreData().GetPortraitName());

				UIManager.SetOnClick(item.cancelBtn, (Button button) =>
				{
					GameManager.CancelTrainingUnit(vo.unitId);
				});

				go.transform.SetParent(waitUnitsGrid.transform, false);

				_trainingLookup[vo.unitId] = item;
			}
		}
		else
		{
			item = _trainingLookup[vo.unitId];
			item.amountText.text = amountStr;
		}
	}

	/// <summary>
	/// IsUnitTraining is true when the slot is occupied or any lookup item exists. The container
	/// and the info panel swap only on a change of that state.
	/// </summary>
	void UpdateTrainingArea()
	{
		if (IsUnitTraining())
		{
			if (!_wereUnitsTraining)
			{
				trainUnitContainer.SetActive(true);
				trainMoreUnitsInfo.SetActive(false);

				_wereUnitsTraining = true;
			}
		}
		else if (_wereUnitsTraining)
		{
			trainUnitContainer.SetActive(false);
			trainMoreUnitsInfo.SetActive(true);

			_wereUnitsTraining = false;
		}
	}

	bool IsUnitTraining()
	{
		return (!string.IsNullOrEmpty(trainItemWaiting.coreId) || _trainingLookup.Count > 0);
	}

	/// <summary>
	/// Clears the slot in place and destroys every lookup item. Used before a full rebuild and on
	/// TRAIN_ALL.
	/// </summary>
	void ClearTrainingUnits()
	{
		trainItemWaiting.SetBarPercent(0);
		trainItemWaiting.gameObject.SetActive(false);
		trainItemWaiting.coreId = null;

		foreach (KeyValuePair<string, TrainItemWait> kvp in _trainingLookup)
		{
			GameObject.Destroy(kvp.Value.gameObject);
		}
		_trainingLookup.Clear();
	}

	/// <summary>
	/// Searches the lookup first, then the slot, and ignores unknown ids. The remaining count is
	/// read back from GameManager. At zero or below, the slot is reset or the lookup item is
	/// destroyed. Otherwise only the count text changes.
	/// </summary>
	void RemoveTrainingUnit(PlayerUnitVO vo)
	{
		TrainItemWait item = null;
		if (_trainingLookup.ContainsKey(vo.unitId))
		{
			item = _trainingLookup[vo.unitId];
		}
		if (item == null && trainItemWaiting.coreId == vo.unitId)
		{
			item = trainItemWaiting;
		}
		if (item == null)
		{
			return;
		}

		int count = GameManager.GetTrainingCountTotal(vo.unitId);

		if (count <= 0)
		{
			if (item == trainItemWaiting)
			{
				item.coreId = null;
				item.SetBarPercent(0);
				item.gameObject.SetActive(false);
			}
			else
			{
				GameObject.Destroy(item.gameObject);
				_trainingLookup.Remove(vo.unitId);
			}
		}
		else
		{
			item.amountText.text = count.ToString();
		}
	}

	// =============================================================================
	// EVENT HANDLERS
	// =============================================================================

	void OnItemHoldStart(TrainItemBuy item)
	{
		_currentHoldTarget = item;
		_nextHoldTrainTime = Time.time + holdTrainDelay;
	}

	void OnItemHoldEnd()
	{
		_currentHoldTarget = null;
		_holdTrainTrigger = false;
	}

	/// <summary>
	/// Only clears the tooltip on the unit dependency's grid object. Queue items arrive through
	/// OnAddWaitingToTrain.
	/// </summary>
	void OnTrainingAdded(PlayerUnitVO vo)
	{
		GridObject obj = GameManager.GetDependencyGridObject("unit");
		if (obj != null)
			GameManager.UI.RemoveToolTip(obj);
	}
	
	void OnTrainingRemoved(PlayerUnitVO vo)
	{
		RemoveTrainingUnit(vo);
		UpdateTrainingArea();

		OnUpdateThink();
	}

	/// <summary>
	/// Moves the started unit into the head slot, overwriting whatever it showed. A lookup item for
	/// the same unit is destroyed so the unit is not listed twice.
	/// </summary>
	void OnTrainingStarted(PlayerUnitVO vo)
	{
		if (trainItemWaiting.coreId != vo.unitId)
		{
			TrainItemWait item = trainItemWaiting;
			
			item.unitImage.sprite = InterfaceController.GetPortrait(vo.GetCoreData().GetPortraitName());
			item.coreId = vo.unitId;
			item.gameObject.SetActive(true);

			string amountStr = GameManager.GetTrainingCountTotal(vo.unitId).ToString();
			if (_trainingLookup.ContainsKey(vo.unitId))
			{
				item.amountText.text = amountStr;
				GameObject.Destroy(_trainingLookup[vo.unitId].gameObject);
				_trainingLookup.Remove(vo.unitId);
			}
			else
			{
				item.amountText.text = amountStr;
			}
		}

		OnUpdateThink();
	}

	/// <summary>
	/// The ids are checked independently, not as else-ifs. MAP_TYPE_LOADED rebuilds the queue only
	/// when its data is the string "unit".
	/// </summary>
	void OnScenarioEvent(string id, object data = null)
	{
		if (id == EventManager.REFRESH_DATA)
		{
			UpdateTitleBar();
			UpdateResourcesBar();
			Populate();
		}
		
		if (id == EventManager.DEPENDENCY_UPDATED)
		{
			UpdateLockedItems();
		}
		
		if (id == EventManager.MAP_TYPE_LOADED && (string)data == "unit")
		{
			AddTrainingList();
		}
		
		if (id == EventManager.FINISH_MAP_TRANSITION)
		{
			UpdateLockedItems();
		}
		
		if (id == EventManager.POPULATION_UPDATED)
		{
			UpdateTitleBar();
			UpdateLockedItems();
		}
		
		if (id == EventManager.TRAIN_ALL)
		{
			ClearTrainingUnits();
		}
	}

	/// <summary>
	/// Only failed removals update the view. A temporary PlayerUnitVO wraps a blank object so
	/// RemoveTrainingUnit can look the unit up by unitId.
	/// </summary>
	void OnRemoveWaitingToTrain(UnitVO vo, int index, bool wasSuccess)
	{
		if (!wasSuccess)
		{
			PlayerUnitVO playerUnitVo = new PlayerUnitVO(NewObjectVO.Blank(vo), vo);
			RemoveTrainingUnit(playerUnitVo);

			UpdateTrainingArea();
			OnUpdateThink();
		}
	}
	
	void OnAddWaitingToTrain(UnitVO vo, int index)
	{
		PlayerUnitVO playerUnitVo = new PlayerUnitVO(NewObjectVO.Blank(vo), vo);
		AddTrainingUnit(playerUnitVo);

		UpdateTrainingArea();
		OnUpdateThink();
	}

	void OnResourceUpdated(string type, int amount)
	{
		if (type == "cash" || type == "coins")
		{
			UpdateResourcesBar();
		}
	}

	/// <summary>
	/// Drives hold-to-train. Example: with delay 0.5 and interval 0.2, a press at t=10 buys at
	/// 10.5, 10.7, 10.9 and so on until pointer up clears the target.
	/// </summary>
	void Update()
	{
		if (_currentHoldTarget == null || Time.time < _nextHoldTrainTime)
			return;
		
		_holdTrainTrigger = true;
		_nextHoldTrainTime = Time.time + holdTrainInterval;
		
		UIManager.InvokeOnClick(_currentHoldTarget.buyButton);
	}

	// =============================================================================
	// UPDATER
	// =============================================================================

	void StartUpdater()
	{
		// Creates the timer only when none exists, so repeated opens do not stack timers. It
		// refreshes at once instead of waiting for the first tick.
		if (_onUpdateTimer == null)
		{
			_onUpdateTimer = new Timer(1f, 0, OnUpdateThink, TimerType.FIXED);
			OnUpdateThink();
		}
	}
	
	void ClearUpdater()
	{
		if (_onUpdateTimer != null)
		{
			_onUpdateTimer.Remove();
			_onUpdateTimer = null;
		}
	}

	/// <summary>
	/// Bar width is full × (1 − timeLeft/maxTime). Example: full 200, maxTime 100 and timeLeft 25
	/// give 200 − 2×25 = 150. Time left is clamped so it never goes below zero.
	/// </summary>
	void OnUpdateThink()
	{
		if (_defaultTimeLeftBarW == 0)
			_defaultTimeLeftBarW = timeLeftBar.rectTransform.sizeDelta.x;

		int maxTime = GameManager.GetFinalTrainDuration();
		int timeLeft = Mathf.Max(GameManager.GetFinalTrainTime() - GameManager.GetTime(), 0);

		float w = _defaultTimeLeftBarW - ((_defaultTimeLeftBarW / maxTime) * timeLeft);
		Vector2 pos = timeLeftBar.rectTransform.anchoredPosition;

		timeLeftText.text = GameUtil.GetTimeLeftText(timeLeft);
		// Keeps the bar's x anchored at 0 and its y unchanged, so it grows from the left edge.
		timeLeftBar.rectTransform.anchoredPosition = new Vector2(0, pos.y);
		timeLeftBar.rectTransform.sizeDelta = new Vector2(w, timeLeftBar.rectTransform.sizeDelta.y);

		if (!string.IsNullOrEmpty(trainItemWaiting.coreId))
		{
			int timeToTrain = GameManager.GetTrainTimeLeft(trainItemWaiting.coreId);

			UnitVO vo = GameManager.GetUnitCoreData(trainItemWaiting.coreId);
			// A value of −1 is replaced with the full training time, which gives a bar of 0.
			// Example: trainingTime 60 and timeToTrain 15 give 1 − 15/60 = 0.75.
			if (timeToTrain == -1)
				timeToTrain = vo.LevelData.trainingTime;

			trainItemWaiting.timeLeft.text = GameUtil.GetTimeLeftText(timeToTrain);
			trainItemWaiting.SetBarPercent(1f - ((1f / vo.LevelData.trainingTime) * timeToTrain));
		}

		finishNowCost.text = GameManager.GetTotalTrainCost().ToString();
	}
	
	// =============================================================================
	// RESOURCES
	// =============================================================================

	void UpdateResourcesBar()
	{
		// Cash fills the diamonds text and coins fill the credits text.
		diamondsDisplayText.text = ResourceManager.GetCash().ToString();
		creditsDisplayText.text = ResourceManager.GetCoins().ToString();
	}

	void UpdateTitleBar()
	{
		int curPop = GameManager.Population.GetAmount();
		int capPop = GameManager.Population.GetCap();

		// Appends population as current/cap, for example "(12/20)".
		topBarDisplayText.text = L.S("uiUnitTraining") + " (" + curPop.ToString() + "/" + capPop.ToString() + ")";
	}
	
	// =============================================================================
	// FRAMEWORK
	// =============================================================================

	public override void Open()
	{
		// The updater starts before base.Open. The HUD token is added only if it is missing, so
		// reopening does not duplicate it. Close reverses each step in the same order.
		GameManager.HideCamera();

		StartUpdater();
		base.Open();

		var tokens = InterfaceController.HUD.TokenList;
		if (tokens != null && !tokens.Contains("FinishTrainButton"))
			tokens.Add("FinishTrainButton");

		ScenarioManager.LogicEvent("OnTrainDialogOpened", "True");
		ScenarioManager.LogicEvent("SequenceTrainUnits", EventManager.TRAINING_OPENED);

		EventManager.OnScenarioEvent(EventManager.TRAINING_OPENED);
		InterfaceController.AttackBuffer.Open();
	}

	public override void Close()
	{
		GameManager.ShowCamera();

		ClearUpdater();
		base.Close();
		
		ScenarioManager.LogicEvent("OnTrainDialogOpened", "False");
		ScenarioManager.LogicEvent("SequenceTrainUnits", EventManager.TRAINING_CLOSED);

		EventManager.OnScenarioEvent(EventManager.TRAINING_CLOSED);
		InterfaceController.AttackBuffer.Close(true);
	}
}
