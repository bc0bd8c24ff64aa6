/*
 * Info panel for a building or unit. SetObjectData fills the title, description, portrait and
 * general stats, then shows one type-specific block chosen by the type string. Values come from
 * the static data when obj is null and from the placed object otherwise, so the same panel serves
 * both cases. The Toggle methods switch whole groups of rows on or off, and every branch sets each
 * group, so rows left over from the previous object are hidden. Headings are localized once in
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class DialogObjectInfo : DialogBaseUI {

	[Header("Generic")]
	public Text titleText;
	public Text descriptionText;
	public Image objectImage;

	[Header("Value Headings")]
	public Text healthHeading;
	public Text maxAllowedHeading;
	public Text buildTimeHeading;
	public Text repairTimeHeading;

	[Header("Value Displays")]
	public Text healthDisplay;
	public Text maxAllowedDisplay;
	public Text buildTimeDisplay;
	public Text repairTimeDisplay;

	[Header("Seperator")]
	public GameObject seperator;
	public Text seperatorText;

	[Header("Turret Info")]
	public GameObject turretRange;
	public Text turretRangeHeader;
	public Text turretRangeDisplay;

	public GameObject turretDamage;
	public Text turretDamageHeader;
	public Text turretDamageDisplay;

	public GameObject turretCooldown;
	public Text turretCooldownHeader;
	public Text turretCooldownDisplay;

	public GameObject turretDamageSpecial;
	public Text turretDamageSpecialHeader;
	public Text turretDamageSpecialDisplay;

	[Header("Factory/Silo Info")]
	public GameObject capacity;
	public Image capacityResourceImage;
	public Text capacityHeader;
	public Text capacityDisplay;

	public GameObject production;
	public Image productionResourceImage;
	public Text productionHeader;
	public Text productionDisplay;
	// ------------------------------------------------------------------------
	public void Awake() {
		gameObject.SetActive(false);

		Button cls = GameUtil.FindComponent<Button>(transform, "bg/closeButton");
		if (cls != null) {
			UIManager.SetOnClick(cls, delegate(Button button) {
				Close();
			});
		}

		healthHeading.text = L.S("uiUnitInfoHealth");
		maxAllowedHeading.text = L.S("uiUnitInfoMaxAllowed");
		buildTimeHeading.text = L.S("uiUnitInfoBuildTime");
		repairTimeHeading.text = L.S("uiUnitInfoRepairTime");

		turretRangeHeader.text = L.S("uiUnitInfoWeaponRange");
		turretDamageHeader.text = L.S("uiUnitInfoDamageToUnits");
		turretCooldownHeader.text = L.S("uiUnitInfoShotTime");

		capacityHeader.text = L.S("uiUnitInfoCapacity");
		productionHeader.text = L.S("uiUnitInfoProduces");

		SetCloseDetector();
	}

	/// <summary>
	/// obj may be null; each stat then falls back to the values in coreData.
	/// </summary>
	public void SetObjectData(RepairableGridObjectVO coreData, UpgradableObject obj) {
		if (coreData is UpgradableGridObjectVO) {
			// Only upgradable data with a placed object that has levels gets a level suffix: the
			// name, then the localized level word and the level number in parentheses.
			if (obj == null || obj.GetMaxLevel() == 0) {
				titleText.text = coreData.GetName();
			} else {
				int currentLevel = 1;
				if (obj != null)
					currentLevel = obj.PlayerUpgrade.upgradeLevel;

				string level = LangManager.GetString("uiLevel");
				string displayName = coreData.GetName() + " (" + level + " " + currentLevel + ")";
				titleText.text = displayName;
			}
		} else {
			titleText.text = coreData.GetName();
		}

		descriptionText.text = coreData.GetDescription();
		objectImage.sprite = InterfaceController.GetBuildingImage(coreData.GetLargePortrait());

		// Health
		int health = (obj == null ? coreData.maxHealth : obj.GetMaxHealth());
		healthDisplay.text = health.ToString();

		// Repair Time
		repairTimeDisplay.text = GameUtil.GetTimeLeftText(coreData.repairTime * health);

		// Build Time
		BuildableGridObjectVO build = coreData as BuildableGridObjectVO;
		// Data that is not buildable shows a build time of zero.
		buildTimeDisplay.text = GameUtil.GetTimeLeftText(build == null ? 0 : build.buildTime);

		// Maximum
		int maxOwnable = GameManager.ShopData.GetCount(coreData.type(), coreData.id);
		// Shown as the shop count over the allowed maximum, for example 2/5.
		maxAllowedDisplay.text = maxOwnable + "/" + coreData.GetMaxAllowed();

		if (obj != null && obj.GetUpgradeLevel() > 1)
			repairTimeDisplay.text = GameUtil.GetTimeLeftText(coreData.repairTime * obj.GetMaxHealth());

		string type = coreData.type();
		// The type string decides which cast is made in each branch, so it must match the classes
		// of coreData and obj. For example, contributor data is read as ContributorVO without an
		// object and as ContributorObject with one.
		if (type == "contributor") {
			ToggleContributor(true);
			ToggleFactory(false);

			seperator.SetActive(true);
			seperatorText.text = L.S("uiAttackInfo");

			if (obj == null) { // Spawned Unit
				ContributorVO data = coreData as ContributorVO;

				turretRangeDisplay.text = data.attackRadius.ToString();
				turretCooldownDisplay.text = data.attackCooldown.ToString();
				turretDamageDisplay.text = data.attack.ToString();
			} else { // Upgradable Unit
				ContributorObject space = obj as ContributorObject;

				turretRangeDisplay.text = space.GetAttackRadius().ToString();
				turretCooldownDisplay.text = space.GetAttackCooldown().ToString();
				turretDamageDisplay.text = space.GetAttackAmount().ToString();
			}
		} else if (type == "factory") {
			ToggleContributor(false);
			ToggleFactory(true);

			FactoryVO data = coreData as FactoryVO;
			int capacity = data.producedResourceQuantity;
			float production = data.ProductionPerHour;

			if (obj != null) {
				FactoryObject space = obj as FactoryObject;
				capacity = space.GetQuantityMax();
				production = space.PlayerFactory.ProductionPerHour;
			}

			// A factory that holds nothing hides its block and the separator; otherwise capacity
			// and hourly production are shown with the produced resource's icon.
			seperator.SetActive(capacity > 0);

			if (capacity == 0) {
				ToggleFactory(false);
			} else {
				seperatorText.text = L.S("uiFactoryInfo");

				Sprite resource = InterfaceController.GetResourceSmall(data.producedResource);
				capacityResourceImage.sprite = resource;
				productionResourceImage.sprite = resource;

				capacityDisplay.text = capacity.ToString();
				productionDisplay.text = production.ToString();
			}
		} else if (type == "silo") {
			ToggleContributor(false);
			ToggleSilo(true);

			SiloVO data = coreData as SiloVO;
			int capacity = data.maxCapacity;

			if (obj != null) {
				SiloObject space = obj as SiloObject;
				capacity = space.GetMaxCapacity();
			}

			// The separator and capacity row are hidden when capacity is zero, as for factories.
			seperator.SetActive(capacity > 0);

			if (capacity == 0) {
				ToggleSilo(false);
			} else {
				capacityResourceImage.sprite = InterfaceController.GetResourceSmall(data.resource);
				capacityDisplay.text = capacity.ToString();
			}
		} else if (type == "trap") {
			// Traps show range and damage but no cooldown, reading both from the static data even
			// when an object is given.
			ToggleTrap(true);

			seperator.SetActive(true);
			seperatorText.text = L.S("uiAttackInfo");

			TrapVO data = coreData as TrapVO;

			turretRangeDisplay.text = data.attackRadius.ToString();
			turretDamageDisplay.text = data.attack.ToString();
		} else {
			// Any other type shows no separator and no type-specific rows.
			seperator.SetActive(false);

			ToggleContributor(false);
			ToggleFactory(false);
		}
	}

	#region Toggle Segments
	private void ToggleContributor(bool on) {
		turretRange.SetActive(on);
		turretCooldown.SetActive(on);
		turretDamage.SetActive(on);
		// The special damage row is hidden whatever the value of on.
		turretDamageSpecial.SetActive(false);
	}

	private void ToggleFactory(bool on) {
		capacity.SetActive(on);
		production.SetActive(on);
	}

	private void ToggleSilo(bool on) {
		capacity.SetActive(on);
		// Silos share the capacity row with factories, but production is always hidden for them.
		production.SetActive(false);
	}

	private void ToggleTrap(bool on) {
		turretRange.SetActive(on);
		turretDamage.SetActive(on);
		turretCooldown.SetActive(false);
		turretDamageSpecial.SetActive(false);

		ToggleFactory(false);
	}
	#endregion
}
