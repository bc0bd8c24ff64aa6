/*
 * Drives the building upgrade dialog. It lists the local player's upgradable grid objects in a
 * sorted side list and shows stats, cost, timer and unlocks for the selected one. Open first
 * validates the cached list, which scenario events rebuild or mark stale, then paints the view
 * through SetItem and shows the dialog. SetItem is the one repaint path: item selection and timer
 * completion re-enter it after clearing the timer and spawned unlock portraits, which Close also
 * clears. objectLookup maps each list row back to its grid object, and item with nextLevelData
 * hold the current selection for the upgrade button and the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class DialogUpgradeItem : DialogBaseUpgrade
{
	// Prefabs
	[Header("Prefabs")]
	public GameObject prefabUnlockedItem;

	// References
	[Header("References")]
	public GameObject unlockedItemsTitle;
	public LayoutGroup unlockedItemsGrid;

	public Image capacityIcon;
	public Image productionIcon;

	public UpgradeBar healthBar;
	public UpgradeBar capacityBar;
	public UpgradeBar productionBar;
	public UpgradeBar damageBar;
	public UpgradeBar rangeBar;
	public UpgradeBar accuracyBar;
	public UpgradeBar shotTimeBar;

	public Text healthBarTitle;
	public Text capacityBarTitle;
	public Text productionBarTitle;
	public Text damageBarTitle;
	public Text accuracyBarTitle;
	public Text rangeBarTitle;
	public Text shotTimeBarTitle;

	// Private
	private UpgradableObject item;
	private BuildingLevelVO nextLevelData;
	private UpgradeItem selectedItem;
	private Timer updater;
	private List<GameObject> unlockedItems;
	private Dictionary<UpgradeItem, UpgradableObject> objectLookup;
	private bool stateValidated;

	/// <summary>
	/// Orders contributors first, then factories, then silos, then other types; within one type
	/// lower sortOrder comes first, and for equal sortOrder the higher upgrade level comes first.
	/// </summary>
	private class GridObjectComparer : IComparer<UpgradableObject>
	{
		public int Compare(UpgradableObject a, UpgradableObject b) {
			string typeA = a.GetCoreType();
			string typeB = b.GetCoreType();

			if (typeA == typeB) {
				UpgradableGridObjectVO coreA = a.CoreUpgrade;
				UpgradableGridObjectVO coreB = b.CoreUpgrade;
				if (coreA.sortOrder != coreB.sortOrder) {
					return (coreA.sortOrder < coreB.sortOrder) ? -1 : 1;
				}
				else {
					if (a.PlayerUpgrade.upgradeLevel == b.PlayerUpgrade.upgradeLevel) {
						return 0;
					}
					else {
						// The reversed comparison puts higher levels first: level 3 against level
						// 1 returns -1, so the level 3 object sorts ahead.
						return (a.PlayerUpgrade.upgradeLevel < b.PlayerUpgrade.upgradeLevel) ? 1 : -1;
					}
				}
			}

			// Type precedence is checked pair by pair, so factory against contributor reaches the
			// second branch and returns 1, moving the contributor ahead.
			if (typeA == "contributor") {
				return -1;
			}
			else if (typeB == "contributor") {
				return 1;
			}
			if (typeA == "factory") {
				return -1;
			}
			else if (typeB == "factory") {
				return 1;
			}
			if (typeA == "silo") {
				return -1;
			}
			else if (typeB == "silo") {
				return 1;
			}

			return 1;
		}
	}

	// Core
	public void Awake() {
		// Deactivated here so the dialog stays hidden until opened.
		gameObject.SetActive(false);
		upgradeTimeTitle.text = L.S("uiUpgradeTime");
		healthBarTitle.text = L.S("uiUpgradeNormalHealth");
		capacityBarTitle.text = L.S("uiUpgradeCapacity");
		productionBarTitle.text = L.S("uiUpgradeProduction");
		damageBarTitle.text = L.S("uiUpgradeDamage");
		accuracyBarTitle.text = L.S("uiUpgradeAccuracy");
		rangeBarTitle.text = L.S("uiUpgradeRange");
		shotTimeBarTitle.text = L.S("uiUpgradeAttackTime");
		UIManager.SetOnClick("UpgradeButton", upgradeButton, delegate(Button button) {
			OnUpgradeClick();
		});
		Button closeButton = GameUtil.FindComponent<Button>(transform, "bg/closeButton");
		if (closeButton != null) {
			UIManager.SetOnClick(closeButton, delegate(Button button) {
				Close();
			});			
		}
		SetCloseDetector();

		// Subscribed in Awake, so events that change the player's objects reach the cached list
		// even while the dialog is hidden.
		EventManager.event_ScenarioEvent += OnScenarioEvent;
	}

	/// <summary>
	/// Repaints the whole dialog for one object and the level data of its next upgrade; both are
	/// stored for OnUpgradeClick and OnTimerUpdate.
	/// </summary>
	private void SetItem(UpgradableObject obj, BuildingLevelVO nextLevelData) {
		item = obj;
		this.nextLevelData = nextLevelData;
		// Taken from the passed level data, not the player's record, and used to choose which
		// unlocks are listed.
		int currentLevel = nextLevelData.level;
		SetTitle(obj.CoreData.GetName(), obj.PlayerUpgrade.upgradeLevel);
		SetTimeLeft(nextLevelData.upgradeTime);

		// Image
		string portrait = obj.CorePurchase.GetLargePortrait();
		Sprite image = InterfaceController.GetBuildingImage(portrait);
		imageContainer.sprite = image;

		// The timer's callback is also called once at once, so the countdown and finish button
		// appear before the first tick.
		if (obj.IsUpgrading()) {
			updater = new Timer(1, -1, OnTimerUpdate, TimerType.FIXED);
			OnTimerUpdate();
		}
		else if (nextLevelData.upgradeCostCash > 0) {
			SetUpgradeButton("uiUpgradeBtn", nextLevelData.upgradeCostCash, "cash");			
		}
		else if (nextLevelData.upgradeCostWood > 0) {
			SetUpgradeButton("uiUpgradeBtn", nextLevelData.upgradeCostWood, "wood");
		}
		else if (nextLevelData.upgradeCostCoins > 0) {
			SetUpgradeButton("uiUpgradeBtn", nextLevelData.upgradeCostCoins, "coins");
		}

		// Upgrading requires full health; after that it is blocked at max level or when the
		// dependency level is below minLevel, so minLevel 5 against level 4 shows the required-HQ
		// text with %s replaced by 5.
		if (obj.IsMaxHealth()) {
			if (obj.IsMaxLevel()) {
				SetUpgradeAvailable(false, L.S("uiUpgradeMaxLevel"));
			}
			else if (GameManager.GetUpgradeDependencyLevel() < nextLevelData.minLevel) {
				// The literal backslash-n sequence in the localized text is turned into a real
				// line break.
				string message = L.S("uiRequiredHQ").Replace("%s", nextLevelData.minLevel.ToString()).Replace("\\n", "\n");
				SetUpgradeAvailable(false, message);
			}
			else {
				SetUpgradeAvailable(true, null);
			}
		}
		else {
			string message = L.S("uiCannotUpgrade").Replace("%o", obj.GetCoreName());
			SetUpgradeAvailable(false, message);
		}

		// SetUnlockDisplay runs after the availability checks so its training-halted message can
		// override what was set above.
		SetBarDisplays(obj);
		SetUnlockDisplay(obj, currentLevel);
		SetUpgradableDisplay(obj);
	}

	/// <summary>
	/// Each bar gets the current, next-level and max-level value; the max comes from the level data
	/// at the object's max level.
	/// </summary>
	private void SetBarDisplays(UpgradableObject obj) {
		BuildingLevelVO maxLevel = GameManager.GetBuildingLevel(obj, obj.GetMaxLevel());

		// At upgrade level 1 the core data's maxHealth is shown instead of the player record's
		// healthMax.
		int healthCurrent = (obj.GetUpgradeLevel() == 1) ? obj.CoreData.maxHealth : obj.PlayerUpgrade.healthMax;
		healthBar.SetBarDisplay(healthCurrent, nextLevelData.health, maxLevel.health);

		string type = obj.GetCoreType();
		// Contributor
		if (type == "contributor") {
			capacityBar.SetActive(false);
			productionBar.SetActive(false);
			
			damageBar.SetActive(true);
			accuracyBar.SetActive(true);
			rangeBar.SetActive(true);
			shotTimeBar.SetActive(true);
			
			ContributorVO coreData = obj.CoreData as ContributorVO;
			PlayerContributorVO playerData = obj.PlayerData as PlayerContributorVO;

			// A zero player value falls back to the core value; the same rule is used for each
			// stat below.
			int currentValue = (playerData.attack == 0) ? coreData.attack : playerData.attack;
			damageBar.SetBarDisplay(currentValue, nextLevelData.contributorAttack, maxLevel.contributorAttack);

			currentValue = (playerData.accuracy == 0) ? coreData.accuracy : playerData.accuracy;
			accuracyBar.SetBarDisplay(currentValue, nextLevelData.contributorAccuracy, maxLevel.contributorAccuracy);

			currentValue = (playerData.attackRadius == 0) ? coreData.attackRadius : playerData.attackRadius;
			rangeBar.SetBarDisplay(currentValue, nextLevelData.contributorRadius, maxLevel.contributorRadius);

			currentValue = (playerData.attackCooldown == 0) ? coreData.attackCooldown : playerData.attackCooldown;
			shotTimeBar.SetBarDisplay(currentValue, nextLevelData.contributorAttackCooldown, maxLevel.contributorAttackCooldown);
		}

		// Factory
		else if (type == "factory") {
			damageBar.SetActive(false);
			accuracyBar.SetActive(false);
			rangeBar.SetActive(false);
			shotTimeBar.SetActive(false);

			FactoryVO coreData = obj.CoreData as FactoryVO;
			PlayerFactoryVO playerData = obj.PlayerData as PlayerFactoryVO;

			// When production is zero after the fallback, both resource bars are hidden.
			int maxProduction = (playerData.quantityMax == 0) ? coreData.producedResourceQuantity : playerData.quantityMax;
			if (maxProduction == 0) {
				capacityBar.SetActive(false);
				productionBar.SetActive(false);
			}
			else {
				capacityBar.SetActive(true);
				productionBar.SetActive(true);
				Sprite icon = InterfaceController.GetResourceSmall(coreData.producedResource);
				capacityIcon.sprite = icon;
				productionIcon.sprite = icon;
				capacityBar.SetBarDisplay(maxProduction, nextLevelData.factoryQuantity, maxLevel.factoryQuantity);
				// The fallback here tests productionTime rather than the per-hour value, and
				// per-hour rates are truncated for the bars, so 12.9 shows as 12.
				float prodPer = (playerData.productionTime == 0) ? coreData.ProductionPerHour : playerData.ProductionPerHour;
				productionBar.SetBarDisplay((int)prodPer, (int)nextLevelData.FactoryProductionPerHour, (int)maxLevel.FactoryProductionPerHour);
			}
		}

		// Silo
		else if (type == "silo") {
			productionBar.SetActive(false);
			damageBar.SetActive(false);
			accuracyBar.SetActive(false);
			rangeBar.SetActive(false);
			shotTimeBar.SetActive(false);

			SiloVO coreData = obj.CoreData as SiloVO;
			PlayerSiloVO playerData = obj.PlayerData as PlayerSiloVO;

			// A silo whose capacity is zero after the fallback hides the capacity bar.
			int maxCapacity = (playerData.capacityMax == 0) ? coreData.maxCapacity : playerData.capacityMax;
			if (maxCapacity == 0) {
				capacityBar.SetActive(false);
			}
			else {
				Sprite icon = InterfaceController.GetResourceSmall(coreData.resource);
				capacityIcon.sprite = icon;
				capacityBar.SetActive(true);
				capacityBar.SetBarDisplay(maxCapacity, nextLevelData.siloCapacity, maxLevel.siloCapacity);
			}
		}

		// Other
		else {
			// Other types keep only the health bar.
			capacityBar.SetActive(false);
			productionBar.SetActive(false);
			damageBar.SetActive(false);
			accuracyBar.SetActive(false);
			rangeBar.SetActive(false);
			shotTimeBar.SetActive(false);
		}
	}

	/// <summary>
	/// Removes the running timer if there is one and nulls the field, so repeated calls do nothing.
	/// </summary>
	private void ClearUpdater() {
		if (updater == null) {
			return;
		}
		updater.Remove();
		updater = null;
	}

	// Public
	public void Open(UpgradableObject obj, BuildingLevelVO nextLevelData) {
		// Must run before SetItem, because SetUpgradableDisplay searches the objectLookup that
		// this builds.
		ValidateState();
		SetItem(obj, nextLevelData);
		Open();
		EventManager.OnScenarioEvent("OpenUpgradeDialog", this);
	}

	/// <summary>
	/// Stops the timer and destroys the spawned unlock portraits before the base close runs.
	/// </summary>
	public override void Close() {
		ClearUpdater();
		ClearUnlocks();
		base.Close();
	}

	// Private
	private void ValidateState() {
		// The flag starts false, so the first Open builds the list; later calls rebuild only after
		// an event resets it.
		if (stateValidated) {
			return;
		}
		ClearObjectList();
		GenerateObjectList();
		stateValidated = true;
	}		

	/// <summary>
	/// Untoggles the previously highlighted row and highlights the row mapped to the current
	/// object; if no row matches, selectedItem keeps the old row.
	/// </summary>
	private void SetUpgradableDisplay(UpgradableObject current) {
		if (selectedItem != null) {
			selectedItem.button.Toggle(false);
		}
		foreach (var kv in objectLookup) {
			// Upgrade button showing
			if (kv.Value == current) {
				kv.Key.button.Toggle(true);
				selectedItem = kv.Key;
				break;
			}
		}
	}

	private void GenerateObjectList() {
		// ValidateState calls ClearObjectList first, so the old rows are gone before rows are
		// added here in sorted order.
		objectList = new List<UpgradeItem>();
		objectLookup = new Dictionary<UpgradeItem, UpgradableObject>();

		// Get items
		List<UpgradableObject> sortedObjects = GetSortedItems();
		foreach (var obj in sortedObjects) {
			AddUpgradableItem(obj); // Also adds to objectLookup
		}
	}

	private void AddUpgradableItem(UpgradableObject obj) {
		string name = obj.CoreData.GetName();
		Sprite image = InterfaceController.GetBuildingImage(obj.CorePurchase.GetPortraitName());
		UpgradeItem item = AddUpgradableItem(name, obj.PlayerUpgrade.upgradeLevel, image);
		// Clicks are wired on the row's off-state button; OnItemSelected resolves the row from
		// that button's parent and finds the object through objectLookup.
		UIManager.SetOnClick(item.button.offState, OnItemSelected);
		objectLookup.Add(item, obj);
	}

	/// <summary>
	/// Keeps grid objects of an allowed type that the local player owns, that are upgradable, have
	/// a nonzero max level and are not decorations, then sorts them with GridObjectComparer.
	/// </summary>
	private List<UpgradableObject> GetSortedItems() {
		List<GridObject> gridObjects = MapManager.GetGridObjects();
		List<UpgradableObject> validObjects = new List<UpgradableObject>();
		foreach (GridObject go in gridObjects) {
			if (!IsValidUpgradableItem(go.GetCoreType())) {
				continue;
			}
			if (!go.IsLocalPlayers()) {
				continue;
			}
			UpgradableObject uo = (go as UpgradableObject);
			if (uo == null) {
				continue;
			}
			if (uo.GetMaxLevel() == 0) {
				continue;
			}
			if (uo.GetCoreType() == "decoration") {
				continue;
			}
			validObjects.Add(uo);
		}
		var comparer = new GridObjectComparer();
		validObjects.Sort(comparer);
		var returnData = new List<UpgradableObject>();
		foreach (var item in validObjects) {
			returnData.Add(item);
		}
		return returnData;
	}

	/// <summary>
	/// OnScenarioEvent also uses this, so events about excluded types never trigger a rebuild.
	/// </summary>
	private bool IsValidUpgradableItem(string gridObjectType) {
		// Skip Avatar
		if (gridObjectType == "avatar") {
			return false;
		}
		// Skip spawnpad
		if (gridObjectType == "spawnpad") {
			return false;
		}
		// Skip Terrain
		if (gridObjectType == "terrain") {
			return false;
		}
		// Skip Unit
		if (gridObjectType == "unit") {
			return false;
		}
		return true;
	}

	/// <summary>
	/// An unlock is listed only when its required level equals nextLevel exactly.
	/// </summary>
	private void SetUnlockDisplay(UpgradableObject item, int nextLevel) {
		bool unlocksUpgrade = GameManager.IsUpgradeDependency(item);
		bool unlocksAbility = GameManager.IsAbilityDependency(item);
		GridObjectVO unitDependency = GameManager.GetDependencyObject("unit");
		// The object unlocks units only when it matches the unit dependency object by both id and
		// type.
		bool unlocksUnit = (unitDependency != null && unitDependency.id == item.GetCoreId() && unitDependency.type() == item.GetCoreType());

		bool showDisplay = unlocksUpgrade || unlocksAbility || unlocksUnit;
		// Upgrading a unit-unlocking object is blocked while any unit is training.
		if (unlocksUnit && GameManager.GetTrainingUnitCount() > 0) {
			SetUpgradeAvailable(false, L.S("uiTrainingHaltedUpgrade"));
		}

		unlockedItemsTitle.gameObject.SetActive(showDisplay);
		unlockedItemsGrid.gameObject.SetActive(showDisplay);

		// With nothing to show, the list is nulled so ClearUnlocks has nothing to destroy.
		if (!showDisplay) {
			unlockedItems = null;
			return;
		}
		unlockedItems = new List<GameObject>();
		
		if (unlocksAbility) {
			foreach (AbilityVO ability in GameManager.abilityVOs.Values) {
				// Abilities are matched on minLevel.
				if (ability.minLevel == nextLevel) {
					AddUnlockPortrait(ability);
				}	
			}
		}

		if (unlocksUnit) {
			foreach (UnitVO unit in GameManager.unitVOs.Values) {
				CheckUnlocking(unit, nextLevel);
			}
		}

		if (unlocksUpgrade) {
			foreach (DecorationVO decoration in GameManager.decorationVOs.Values) {
				CheckUnlocking(decoration, nextLevel);
			}
			foreach (ContributorVO contributor in GameManager.contributorVOs.Values) {
				CheckUnlocking(contributor, nextLevel);
			}
			foreach (FactoryVO factory in GameManager.factoryVOs.Values) {
				CheckUnlocking(factory, nextLevel);
			}
			foreach (SiloVO silo in GameManager.siloVOs.Values) {
				CheckUnlocking(silo, nextLevel);
			}
			foreach (SpawnPadVO spawnPad in GameManager.spawnPadVOs.Values) {
				CheckUnlocking(spawnPad, nextLevel);
			}
			foreach (TrapVO trap in GameManager.trapVOs.Values) {
				CheckUnlocking(trap, nextLevel);
			}
		}
	}

	private void CheckUnlocking(UnitVO coreData, int targetLevel) {
		// Entries with sortOrder 0 or below are never listed.
		if (coreData.sortOrder > 0 && coreData.minLevel == targetLevel) {
			AddUnlockPortrait(coreData);
		}
	}

	private void CheckUnlocking(PurchasableGridObjectVO coreData, int targetLevel) {
		if (coreData.sortOrder > 0 && coreData.GetLevelRequired() == targetLevel) {
			AddUnlockPortrait(coreData);
		}
	}

	private void AddUnlockPortrait(AbilityVO ability) {
		Sprite image = InterfaceController.GetAbilityImage(ability.GetPortraitIcon());
		AddUnlockPortrait(image, ability.GetName());
	}

	private void AddUnlockPortrait(PurchasableGridObjectVO coreData) {
		Sprite image;
		// Types outside the listed cases add no portrait; units take the character portrait source
		// instead of building images.
		switch (coreData.type()) {
		case "contributor":
		case "decoration":
		case "factory":
		case "silo":
		case "spawnpad":
		case "trap":
			image = InterfaceController.GetBuildingImage(coreData.GetPortraitName());
			break;
		case "unit":
			image = InterfaceController.GetPortrait(coreData.GetPortraitName());
			break;
		default:
			return;
		}
		AddUnlockPortrait(image, coreData.GetName());
	}

	private void AddUnlockPortrait(Sprite image, string name) {
		// Portraits are tracked in unlockedItems for ClearUnlocks; SetParent with false keeps the
		// prefab's local layout instead of its world position.
		GameObject obj = Instantiate(prefabUnlockedItem);
		UpgradeUnlockItem item = obj.GetComponent<UpgradeUnlockItem>();
		item.nameText.text = name;
		item.image.sprite = image;
		unlockedItems.Add(obj);
		obj.transform.SetParent(unlockedItemsGrid.transform, false);
	}

	/// <summary>
	/// Destroys the portraits but leaves the list reference in place; SetUnlockDisplay replaces it
	/// on the next repaint.
	/// </summary>
	private void ClearUnlocks() {
		if (unlockedItems == null) {
			return;
		}
		foreach (var obj in unlockedItems) {
			Destroy(obj);
		}
	}

	private void OnUpgradeClick() {
		// Closing first stops the timer and removes the portraits before any request or popup.
		Close();

		// Complete Upgrade
		if (item.IsUpgrading()) {
			ActionManager.DoRequestUpgradeComplete(item);
		}
		// Apply Upgrade
		else {
			// The checks run in order: dependency level, alert mode, then the finish-build popup,
			// which gets this method as its callback; if any check fails, nothing is requested.
			if (nextLevelData.minLevel > GameManager.GetUpgradeDependencyLevel()) {
				GameManager.UI.PopupMinHQ(nextLevelData.minLevel);
				return;
			}
			if (GameManager.IsAlertMode()) {
				return;
			}
			if (!GameManager.UI.PopupFinishBuild(OnUpgradeClick)) {
				return;
			}
			ActionManager.DoRequestUpgradeBuilding(item);
			SelectionManager.ClearSelection(false);
		}
	}

	private void OnTimerUpdate() {
		int time = item.UpgradeTime();
		// While time remains, each tick refreshes the countdown and the cash cost of finishing.
		if (time > 0) {
			SetTimeLeft(time);
			SetUpgradeButton("phraseFinishUpgrade", item.UpgradeCost(), "cash");
		}
		else {
			ClearUpdater();
			ClearUnlocks();
			// At zero the timer stops itself and the dialog repaints with the level after the
			// stored one, so stored level 3 loads the level 4 data.
			BuildingLevelVO nextLevelData = GameManager.GetBuildingLevel(item, this.nextLevelData.level + 1);
			SetItem(item, nextLevelData);
		}
	}

	private void OnItemSelected(Button button) {
		GameObject container = button.gameObject.transform.parent.gameObject;
		UpgradeItem item = container.GetComponent<UpgradeItem>();
		// Clicks whose parent carries no UpgradeItem are ignored.
		if (item != null) {
			ClearUnlocks();
			ClearUpdater();
			UpgradableObject obj = objectLookup[item];
			// The object's cached level data is used when present; otherwise the level matching
			// its current upgrade level is looked up.
			BuildingLevelVO level = obj.buildLevelVO;
			if (level == null) {
				level = GameManager.GetBuildingLevel(obj, obj.GetUpgradeLevel());
			}
			SetItem(obj, level);
		}
	}

	private void OnScenarioEvent(string id, object data) {
		// A purchase, upgrade start or upgrade completion for a list-eligible object rebuilds the
		// list at once, even while the dialog is hidden.
		if (id == EventManager.GRID_OBJECT_PURCHASED || id == EventManager.UPGRADE_COMPLETE || id == EventManager.START_UPGRADE) {
			UpgradableObject obj = data as UpgradableObject;
			if (obj != null && IsValidUpgradableItem(obj.GetCoreType())) {
				stateValidated = false;
				ValidateState();
			}
		}
		else if (id == EventManager.CLEAR_MAP_ITEMS) {
			// Clearing map items only marks the list stale, so the next Open rebuilds it.
			stateValidated = false;
		}
	}
}
