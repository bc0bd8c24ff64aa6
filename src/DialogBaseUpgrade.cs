/*
 * Base for upgrade dialogs. It fills the title, remaining time and cost button, lists upgradable
 * objects as toggle rows in a grid, and enables or blocks the upgrade button with an optional
 * overlay message. Subclasses call these helpers and own the objectList contents.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

public class DialogBaseUpgrade : DialogBaseUI
{
	[Header("Prefabs")]
	public GameObject prefabUpgradeItem;

	[Header("References")]
	public Text dialogTitle;
	public Image imageContainer;
	public Button upgradeButton;
	public Text upgradeButtonText;
	public Text upgradeCost;
	public Image upgradeCostIcon;
	public Text upgradeTimeTitle;
	public Text upgradeTime;
	public LayoutGroup itemListGrid;
	public GameObject unavailableOverlay;
	public Text unavailableText;

	/// <summary>
	/// Must be created by a subclass before AddUpgradableItem, which adds to it.
	/// </summary>
	protected List<UpgradeItem> objectList;

	/// <summary>
	/// Example: "Barracks" at level 3 becomes "Barracks (" + the localized level word + " 3)".
	/// </summary>
	protected void SetTitle(string objName, int objLevel)
	{
		string level = LangManager.GetString("uiLevel");
		string title = objName + " (" + level + " " + objLevel + ")";
		dialogTitle.text = title;
	}

	protected void SetTimeLeft(int timeLeft)
	{
		string text = GameUtil.GetTimeLeftText(timeLeft);
		upgradeTime.text = text;
	}

	/// <summary>
	/// The cost turns red only when it exceeds the balance: 500 against 400 is red, and 400 against
	/// 400 stays white.
	/// </summary>
	protected void SetUpgradeButton(string text, int cost, string resource)
	{
		upgradeButtonText.text = L.S(text);
		upgradeCost.text = cost.ToString();
		Sprite image = InterfaceController.GetResourceSmall(resource);
		upgradeCostIcon.sprite = image;
		upgradeCost.color = cost > ResourceManager.GetResource(resource) ? Color.red : Color.white;
	}

	/// <summary>
	/// Each row gets a new ButtonToggle on its selected and unselected states, starting unselected.
	/// </summary>
	protected UpgradeItem AddUpgradableItem(string name, int level, Sprite image)
	{
		UpgradeItem item = base.GetGridComponent<UpgradeItem>(prefabUpgradeItem, itemListGrid);
		item.nameText.text = name;
		item.level.text = L.S("uiLevel") + " " + level.ToString();
		item.image.sprite = image;
		ButtonToggle toggle = item.gameObject.AddComponent<ButtonToggle>();
		toggle.onState = item.selectedState;
		toggle.offState = item.unselectedState;
		toggle.Toggle(false);
		item.button = toggle;

		objectList.Add(item);

		return item;
	}

	/// <summary>
	/// Does nothing when objectList is null; otherwise destroys each row's game object.
	/// </summary>
	protected void ClearObjectList()
	{
		if (objectList == null)
		{
			return;
		}

		foreach (UpgradeItem item in objectList)
		{
			Destroy(item.gameObject);
		}
	}
 
	/// <summary>
	/// The overlay appears whenever the upgrade is unavailable. Its text changes only in that case,
	/// and becomes null if no text is passed.
	/// </summary>
	protected void SetUpgradeAvailable (bool available, string unavailableTxt = null)
	{
		upgradeButton.interactable = available;

		if (unavailableOverlay != null)
		{
			unavailableOverlay.SetActive(!available);
		}

		if (!available && unavailableText != null)
		{
			unavailableText.text = unavailableTxt;
		}
	}
}
