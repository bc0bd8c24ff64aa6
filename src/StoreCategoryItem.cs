using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

/// <summary>
/// A store category tab: lists the setup data's items of its objectType and shows how many of them
/// are new unlocks.
/// </summary>
public class StoreCategoryItem : MonoBehaviour {
	[Header("Settings")]
	public string token;
	public string langLookup;
	public StoreCategoryType objectType;

	[Header("References")]
	public Button button;
	public Text nameText;
	public GameObject newUnlocksContainer;
	public Text newUnlocksText;

	[HideInInspector]
	public List<PurchasableGridObjectVO> itemList;

	private List<PurchasableGridObjectVO> _newUnlocks = new List<PurchasableGridObjectVO>();

	/// <summary>
	/// Rebuilds the list from the setup data, keeping the setup data's order.
	/// </summary>
	public void Initialise() {
		itemList = new List<PurchasableGridObjectVO>();
		SetupDataVO setup = GameManager.SetupData;

		AddItems(setup.resourceKits);
		AddItems(setup.shields);
		AddItems(setup.alliances);
		AddItems(setup.avatars);
		AddItems(setup.avatarItems);
		AddItems(setup.factories);
		AddItems(setup.contributors);
		AddItems(setup.silos);
		AddItems(setup.decorations);
		AddItems(setup.traps);
	}

	private void AddItems(PurchasableGridObjectVO[] items) {
		if (items == null) {
			return;
		}

		foreach (PurchasableGridObjectVO data in items) {
			if (GetItemCategory(data) == objectType) {
				itemList.Add(data);
			}
		}
	}

	/// <summary>
	/// The badge shows the number of new unlocks and hides when there are none.
	/// </summary>
	public void SetNewUnlocks(List<PurchasableGridObjectVO> unlocks) {
		_newUnlocks = unlocks;

		newUnlocksContainer.SetActive(unlocks.Count > 0);
		newUnlocksText.text = unlocks.Count.ToString();
	}

	/// <summary>
	/// Marks this category's new unlocks as seen; the last removal saves and raises the update
	/// event, which refreshes the badges.
	/// </summary>
	public void ClearUnlocks() {
		List<PurchasableGridObjectVO> unlocks = _newUnlocks;
		_newUnlocks = new List<PurchasableGridObjectVO>();

		for (int i = 0; i < unlocks.Count; i++) {
			GameManager.RemoveNewUnlock(unlocks[i], i == unlocks.Count - 1);
		}

		newUnlocksContainer.SetActive(false);
	}

	/// <summary>
	/// Avatar items go by equip type: "armor" and "weapon" have their own tabs, the rest share the
	/// item tab; the map's buildings share the building tab. Anything else has no category.
	/// </summary>
	public static StoreCategoryType GetItemCategory(PurchasableGridObjectVO data) {
		string type = data.type();

		if (type == "resourceKit") {
			return StoreCategoryType.RESOURCES;
		} else if (type == "shield") {
			return StoreCategoryType.SHIELDS;
		} else if (type == "alliance") {
			return StoreCategoryType.ALLIANCES;
		} else if (type == "avatar") {
			return StoreCategoryType.AVATARS;
		} else if (type == "avataritem") {
			string equipType = (data as AvatarItemVO).equipType;

			if (equipType == "armor") {
				return StoreCategoryType.AVATAR_ARMOURS;
			} else if (equipType == "weapon") {
				return StoreCategoryType.AVATAR_WEAPONS;
			}

			return StoreCategoryType.AVATAR_ITEMS;
		} else if (type == "factory" || type == "contributor" || type == "silo" || type == "decoration" || type == "trap") {
			return StoreCategoryType.BUILDINGS;
		}

		return StoreCategoryType.NONE;
	}
}
