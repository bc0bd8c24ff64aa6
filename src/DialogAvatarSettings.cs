/*
 * Runs a store dialog where the player changes avatar head, alliance and equipment, with a live 3D
 * preview drawn into a RawImage. Open reads the current avatar and alliance, creates a fresh
 * preview scene, caches the avatar's base stats once, and then shows either the category list or
 * one item list; Close destroys that scene and stops listening for resource updates. CreateItem
 * wires each row's buy and preview clicks to handlers that send change or purchase requests.
 * SetItemCostDisplay and UpdateCurrentState hide the buy button on the current row and record it
 * in _avatarId, _alliance or _equippedItems. Previews change only the scene and stat bars and set
 * _avatarChanged, so going back to the categories redraws the real avatar.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class DialogAvatarSettings : DialogStoreBase
{
	/// <summary>
	/// When verifyAvatarChange or verifyAlliancePurchase is set and the matching change cost is
	/// above zero, the request waits for a cash confirmation. displayZeroCost makes a zero price
	/// show as the number 0 instead of the localized change label.
	/// </summary>
	[Header("Settings")]
	public bool verifyAvatarChange;
	public bool verifyAlliancePurchase;
	public bool displayZeroCost;

	/// <summary>
	/// avatarViewScene is a prefab that each Open instantiates again; avatarViewImage shows the
	/// render texture of that copy's camera.
	/// </summary>
	[Header("Avatar Preview")]
	public AvatarSettingsScene avatarViewScene;
	public RawImage avatarViewImage;

	/// <summary>
	/// Each bar compares three values: base plus the equipped item, base plus the previewed item,
	/// and base plus the best item stats.
	/// </summary>
	[Header("Info")]
	public UpgradeBar healthBar;
	public UpgradeBar rangeBar;
	public UpgradeBar unitDamageBar;
	public UpgradeBar buildingDamageBar;
	public UpgradeBar actionPointBar;
	public Text healthText;
	public Text rangeText;
	public Text unitDamageText;
	public Text buildingDamageText;
	public Text actionPointText;

	/// <summary>
	/// Maps equip type to the item the list treats as equipped. It is recreated empty whenever an
	/// equipment list opens and filled as rows are marked current.
	/// </summary>
	private Dictionary<string, AvatarItemVO> _equippedItems;
	private AllianceVO _alliance;
	private string _avatarId;
	private AvatarSettingsScene _avatarScene;
	private bool _avatarChanged;
	/// <summary>
	/// Set once the base stats below are read; nothing shown resets it, so later opens reuse the
	/// first values.
	/// </summary>
	private bool _gotAvatarValues;
	private int _health, _range, _actionPoints, _buildingDamage, _unitDamage;


	/// <summary>
	/// The scenario listener is added here and stays attached whether or not the dialog is open,
	/// unlike the resource listener that Open adds.
	/// </summary>
	void Awake()
	{
		DoAwakeBase("uiIdentityDialog");

		Langify(healthText, "uiIdentityHealth");
		Langify(rangeText, "uiIdentityRange");
		Langify(buildingDamageText, "uiIdentityVsBuilding");
		Langify(unitDamageText, "uiIdentityVsUnits");
		Langify(actionPointText, "uiIdentityEnergy");

		EventManager.event_ScenarioEvent += OnScenarioEvent;
	}

	public void SetAlliance(AllianceDataVO data)
	{
		AllianceVO oldCurrent = _alliance;
		// Becomes null when no alliance in setup data matches the id; SetItemCostDisplay then
		// marks no alliance row as current.
		_alliance = GetAlliance(data.allianceId);

		if (IsOpen() && _currentList == StoreCategoryType.ALLIANCES)
		{
			// The old alliance's buy button is shown again before the new one is hidden, so
			// exactly one row reads as current; an alliance missing from setup data has no row.
			if (oldCurrent != null)
			{
				UpdateCurrentState(GetItem(oldCurrent), false);
			}

			if (_alliance != null)
			{
				UpdateCurrentState(GetItem(_alliance), true);
			}
		}
	}

	public void SetAvatarName(string name)
	{
	}

	/// <summary>
	/// Uses _avatarScene, which Open creates. Rows are then matched by the string id, because
	/// SetItemCostDisplay compares AvatarVO.id against _avatarId as strings.
	/// </summary>
	public void SetAvatar(AvatarObject avatar)
	{
		string oldAvatarId = _avatarId;
		_avatarId = avatar.GetCurrentAvatarId().ToString();
		_avatarScene.Refresh(avatar);

		if (IsOpen() && _currentList == StoreCategoryType.AVATARS)
		{
			AvatarVO oldAvatar = GameManager.GetAvatarCoreData(oldAvatarId);
			StoreBuyableItem item = GetItem(oldAvatar);
			UpdateCurrentState(item, false);

			AvatarVO newAvatar = GameManager.GetAvatarCoreData(_avatarId);
			item = GetItem(newAvatar);
			UpdateCurrentState(item, true);
		}
	}

	/// <summary>
	/// Rows change only when the map already holds an item of the same equip type. The old row gets
	/// its buy button back, the new row goes through SetItemCostDisplay, and the bars are redrawn
	/// from the avatar.
	/// </summary>
	public void EquipItem(AvatarItemVO coreData)
	{
		AvatarObject avatar = MapManager.GetAvatar();
		if (_avatarScene != null)
		{
			_avatarScene.Refresh(avatar);
		}

		// The preview scene is refreshed only while it exists; list rows are only touched when an
		// equipment list is showing.
		if (IsOpen())
		{
			// Only the three equipment categories show rows that this method can update.
			bool isRefresh = false;

			switch (_currentList)
			{
				case StoreCategoryType.AVATAR_ITEMS:
				{
					isRefresh = true;
					break;
				}
				case StoreCategoryType.AVATAR_WEAPONS:
				{
					isRefresh = true;
					break;
				}
				case StoreCategoryType.AVATAR_ARMOURS:
				{
					isRefresh = true;
					break;
				}
			}

			if (isRefresh)
			{
				string equipType = coreData.equipType;

				if (_equippedItems.ContainsKey(equipType))
				{
					StoreBuyableItem oldItem = GetItem(_equippedItems[equipType]);
					UpdateCurrentState(oldItem, false);

					StoreBuyableItem newItem = GetItem(coreData);
					// SetItemCostDisplay is used instead of UpdateCurrentState so the price
					// switches to the equip cost now that the item is owned. It marks the row
					// current only if the avatar reports the item as equipped.
					SetItemCostDisplay(newItem, coreData);
					// The entry is overwritten whatever the cost display decided, so later
					// previews compare against coreData.
					_equippedItems[equipType] = coreData;
					RefreshAvatarItems(avatar);
				}
			}
		}
	}

	/// <summary>
	/// A current row hides its buy button. For alliance and equipment rows, becoming current also
	/// records the data. Passing false records nothing, because the next true call overwrites the
	/// entry. Avatar rows record nothing; _avatarId comes from Open and SetAvatar.
	/// </summary>
	private void UpdateCurrentState(StoreBuyableItem item, bool isCurrent)
	{
		string itemType = item.data.type();
		item.buyButton.gameObject.SetActive(!isCurrent);

		if (itemType == "avatar")
		{
		}
		else if (itemType == "alliance")
		{
			var alliance = item.data as AllianceVO;

			if (isCurrent)
			{
				_alliance = alliance;
			}
		}
		else if (itemType == "avataritem")
		{
			var avataritem = item.data as AvatarItemVO;

			if (isCurrent)
			{
				_equippedItems[avataritem.equipType] = avataritem;
			}
		}
	}

	/// <summary>
	/// Scans the setup alliances in order, converting each id with Convert.ToInt32, and returns the
	/// first match or null.
	/// </summary>
	AllianceVO GetAlliance(int id)
	{
		AllianceVO[] alliances = GameManager.SetupData.alliances;

		foreach (AllianceVO data in alliances)
		{
			if (Convert.ToInt32(data.id) == id)
			{
				return data;
			}
		}

		return null;
	}

	/// <summary>
	/// Changes only the head shown in the scene. Example: with confirmed id "3", previewing "5"
	/// sets _avatarChanged true and previewing "3" sets it false.
	/// </summary>
	private void OnAvatarPreview(StoreBuyableItem item, AvatarVO data)
	{
		_avatarChanged = data.id != _avatarId;
		_avatarScene.ChangeHead(data.id);
	}

	/// <summary>
	/// Does nothing on the current head. Otherwise the lambda logs the purchase step to the
	/// scenario system with the button's token and then sends the change request. _avatarId is left
	/// alone until SetAvatar runs.
	/// </summary>
	private void OnAvatarChange(StoreBuyableItem item, AvatarVO data)
	{
		if (_avatarId == data.id)
		{
			return;
		}

		ReturnVoid changeAvatar = ()=>
		{
			ScenarioManager.LogicEvent("SequenceMakePurchase", UIManager.GetToken(item.buyButton.gameObject), true);
			ActionManager.DoRequestChangeAvatar(Convert.ToInt32(data.id));
		};

		if (verifyAvatarChange && GameManager.GetChangeAvatarHeadCost() > 0)
		{
			GameManager.UI.ConfirmSpendCash(GameManager.GetChangeAvatarHeadCost(), changeAvatar);
		}
		else
		{
			changeAvatar();
		}
	}

	/// <summary>
	/// There is no same-alliance check here. The current alliance's row has its buy button hidden
	/// by UpdateCurrentState.
	/// </summary>
	private void OnAllianceChange(StoreBuyableItem item, int allianceId)
	{
		ReturnVoid changeAlliance = ()=>
		{
			ScenarioManager.LogicEvent("SequenceMakePurchase", UIManager.GetToken(item.buyButton.gameObject), true);
			ActionManager.DoRequestChangeAlliance(allianceId);
		};

		if (verifyAlliancePurchase && GameManager.GetChangeAllianceCost() > 0)
		{
			GameManager.UI.ConfirmSpendCash(GameManager.GetChangeAllianceCost(), changeAlliance);
		}
		else
		{
			changeAlliance();
		}
	}

	/// <summary>
	/// The bars compare the equipped item of the same slot with the previewed one. If that slot has
	/// nothing recorded, the bars stay as they are, but the preview still counts as a change.
	/// </summary>
	private void OnEquipPreview(StoreBuyableItem item, AvatarItemVO data)
	{
		if (_equippedItems.ContainsKey(data.equipType))
		{
			UpdateAvatarInfo(_equippedItems[data.equipType], data);
		}

		if (_equippedItems.ContainsKey(data.equipType))
		{
			AvatarItemVO equipped = _equippedItems[data.equipType];
			// Compared with !=, so previewing the equipped item itself clears the flag.
			_avatarChanged = equipped != data;
		}
		else
		{
			_avatarChanged = true;
		}

		_avatarScene.EquipItem(data);
	}

	/// <summary>
	/// A locked item returns silently; UpdateAvailability shows the lock overlay. An unowned item
	/// is bought, which logs the purchase step; an owned one is only switched, with no scenario
	/// event.
	/// </summary>
	private void OnEquipAvatarItem(StoreBuyableItem item, AvatarItemVO data)
	{
		if (GameManager.GetPlayerLevel() < data.unlockLevel)
		{
			return;
		}

		if (!GameManager.DoesOwnAvatarItem(data))
		{
			ScenarioManager.LogicEvent("SequenceMakePurchase", UIManager.GetToken(item.buyButton.gameObject), true);
			ActionManager.DoRequestBuyAvatarItem(data); 
		}
		else
		{
			ActionManager.DoRequestChangeAvatarItem(data);
		}
	}

	/// <summary>
	/// Each bar gets base+old, base+new and base+max. Example: with _health 100 and armor maxHealth
	/// values of 20 old, 35 new and 50 max, the bar receives 120, 135 and 150. Equip types other
	/// than "armor" and "weapon" move no bar.
	/// </summary>
	private void UpdateAvatarInfo(AvatarItemVO oldItem, AvatarItemVO newItem)
	{
		AvatarItemVO maxItem = GameManager.GetMaxAvatarItemAttr();

		if (newItem.equipType == "armor")
		{
			healthBar.SetBarDisplay(_health + oldItem.maxHealth, _health + newItem.maxHealth, _health + maxItem.maxHealth);
		}
		else if (newItem.equipType == "weapon")
		{
			rangeBar.SetBarDisplay(_range + oldItem.attackRadius, _range + newItem.attackRadius, _range + maxItem.attackRadius);
			actionPointBar.SetBarDisplay(_actionPoints + oldItem.attackAPCost, _actionPoints + newItem.attackAPCost, _actionPoints + maxItem.attackAPCost);
			buildingDamageBar.SetBarDisplay(_buildingDamage + oldItem.attackVsBuilding, _buildingDamage + newItem.attackVsBuilding, _buildingDamage + maxItem.attackVsBuilding);
			unitDamageBar.SetBarDisplay(_unitDamage + oldItem.attackVsUnit, _unitDamage + newItem.attackVsUnit, _unitDamage + maxItem.attackVsUnit);
		}
	}

	/// <summary>
	/// Base stats come from the core avatar the first time only. The bars are then rebuilt from the
	/// equipped weapon and armor.
	/// </summary>
	private void RefreshAvatarDisplay(AvatarObject avatar)
	{
		_avatarScene.Refresh(avatar);

		if (!_gotAvatarValues)
		{
			AvatarVO baseAttributes = avatar.CoreAvatar;
			_health = baseAttributes.maxHealth;
			_range = baseAttributes.attackRadius;
			_actionPoints = baseAttributes.attackAPCost;
			_buildingDamage = baseAttributes.attackVsBuilding;
			_unitDamage = baseAttributes.attackVsUnit;
			_gotAvatarValues = true;
		}

		RefreshAvatarItems(avatar);
	}

	/// <summary>
	/// Passing the same item as old and new makes each bar show its current value with no
	/// difference. The weapon call sets only the weapon bars and the armor call sets only health.
	/// </summary>
	private void RefreshAvatarItems(AvatarObject avatar)
	{
		AvatarItemVO weaponItem = avatar.GetWeaponItem();
		AvatarItemVO fakeItem = weaponItem;
		UpdateAvatarInfo(fakeItem, fakeItem);

		AvatarItemVO armorItem = avatar.GetArmorItem();
		fakeItem = armorItem;
		UpdateAvatarInfo(fakeItem, fakeItem);
	}

	private void OnScenarioEvent(string id, object data = null)
	{
		if (id == EventManager.SETUP_DATA)
		{
			InitialiseCategories();
		}
		else if (id == EventManager.NEW_UNLOCKS_UPDATED)
		{
			UpdateNewUnlockCounts();
		}
	}

	/// <summary>
	/// Cash goes to the main counter and "veg" to the secondary one, read from GetPower. Either way
	/// UpdateAvailability is then called so row prices and overlays can follow the new amounts.
	/// </summary>
	private void OnResourceUpdated(string type, int amount)
	{
		if (type == "cash")
		{
			cashText.text = ResourceManager.GetCash().ToString();
		}
		else if (type == "veg")
		{
			secondaryResourceText.text = ResourceManager.GetPower().ToString();
		}

		UpdateAvailability();
	}

	/// <summary>
	/// _avatarId and _alliance must be set before any list is built, because SetItemCostDisplay
	/// reads them to mark the current rows.
	/// </summary>
	public void Open(StoreCategoryType category)
	{
		// Texts
		cashText.text = ResourceManager.GetCash().ToString();
		secondaryResourceText.text = ResourceManager.GetPower().ToString();
		tertiaryResourceText.text = L.S("uiLevel") + " " + GameManager.GetPlayerLevel();

		// Set avatar preview
		AvatarObject avatar = MapManager.GetAvatar();
		_avatarId = avatar.GetCurrentAvatarId().ToString();
		_alliance = GetAlliance(MapManager.GetThisAllianceId());

		// A new scene copy per open, parked at a fixed position; its camera's target texture feeds
		// the RawImage.
		_avatarScene = UnityEngine.Object.Instantiate<AvatarSettingsScene>(avatarViewScene);
		_avatarScene.transform.position = new Vector3(100f, 100f, 100f);
		avatarViewImage.texture = _avatarScene.sceneCamera.targetTexture;
		RefreshAvatarDisplay(avatar);
		_avatarScene.Activate();

		// An unknown category, or one in the lookup but missing from categories, falls back to the
		// category list.
		if (category == StoreCategoryType.NONE || !itemListLookup.ContainsKey(category))
		{
			OnShowCategories(avatar);
		}
		else
		{
			StoreCategoryItem cat = null;

			foreach (StoreCategoryItem listData in categories)
			{
				if (listData.objectType == category)
				{
					cat = listData;
					break;
				}
			}

			if (cat == null)
			{
				OnShowCategories();
			}
			else
			{
				OnShowItemList(cat);

				// An alliances list opened directly hides the back button, so the category list
				// cannot be reached from it.
				if (category == StoreCategoryType.ALLIANCES)
				{
					backButton.gameObject.SetActive(false);
				}
			}
		}

		// The resource listener is added after the lists are built and removed again in Close.
		base.Open();

		EventManager.event_ResourceUpdated += OnResourceUpdated;
	}

	/// <summary>
	/// Destroys the scene copy made by Open, so every Open needs a matching Close.
	/// </summary>
	public override void Close()
	{
		UnityEngine.Object.Destroy(_avatarScene.gameObject);
		EventManager.event_ResourceUpdated -= OnResourceUpdated;
		base.Close();
	}

	/// <summary>
	/// If a preview altered the look, redraws the real avatar and clears the flag before showing
	/// the categories.
	/// </summary>
	private void OnShowCategories(AvatarObject avatar)
	{
		if (_avatarChanged)
		{
			_avatarChanged = false;
			RefreshAvatarDisplay(avatar);
		}

		base.OnShowCategories();
	}

	protected override void OnShowCategories()
	{
		AvatarObject avatar = MapManager.GetAvatar();
		OnShowCategories(avatar);
	}

	/// <summary>
	/// The equipment map starts empty before the base call, so any rows marked current afterwards
	/// rebuild it for this list.
	/// </summary>
	protected override void OnShowItemList(StoreCategoryItem category)
	{
		switch (category.objectType)
		{
			case StoreCategoryType.AVATAR_ITEMS:
			{
				_equippedItems = new Dictionary<string, AvatarItemVO>();
				break;
			}
			case StoreCategoryType.AVATAR_WEAPONS:
			{
				_equippedItems = new Dictionary<string, AvatarItemVO>();
				break;
			}
			case StoreCategoryType.AVATAR_ARMOURS:
			{
				_equippedItems = new Dictionary<string, AvatarItemVO>();
				break;
			}
		}

		base.OnShowItemList(category);
	}

	/// <summary>
	/// Alliance rows get no preview handler. Avatar and equipment rows get both buy and preview
	/// handlers, each capturing the row and its typed data. A missing icon is logged only for
	/// equipment, and the row keeps its prefab sprite.
	/// </summary>
	protected override StoreBuyableItem CreateItem(PurchasableGridObjectVO data)
	{
		StoreBuyableItem item = base.CreateItem(data);
		Sprite image = null;
		Action<Button> onPreview = null;
		Action<Button> onBuy = null;

		if (data.type() == "avatar")
		{
			AvatarVO av = data as AvatarVO;
			string headImage = GameManager.GetAvatarHeadName(Convert.ToInt32(av.id));
			image = InterfaceController.GetAvatarHead(headImage);

			onBuy = (Button buybtn)=>
			{
				OnAvatarChange(item, av);
			};

			onPreview = (Button itembtn)=>
			{
				OnAvatarPreview(item, av);
			};
		}
		else if (data.type() == "alliance")
		{
			AllianceVO all = data as AllianceVO;
			int num = Convert.ToInt32(all.id);
			image = InterfaceController.GetAllianceImage(num);

			onBuy = (Button buybtn)=>
			{
				OnAllianceChange(item, num);
			};
		}
		else if (data.type() == "avataritem")
		{
			AvatarItemVO ai = data as AvatarItemVO;
			image = InterfaceController.GetEquipmentImage(ai.GetIconName());

			onBuy = (Button buybtn)=>
			{
				OnEquipAvatarItem(item, ai);
			};

			onPreview = (Button itembtn)=>
			{
				OnEquipPreview(item, ai);
			};

			if (image == null)
			{
				Debug.LogError("Avatar Dialog :: Missing icon for avatar item :: " + ai.GetIconName());
			}
		}

		if (image != null)
		{
			item.itemImage.sprite = image;
		}

		// The buy button is registered under "ShopItem_" plus the data name even when onBuy stays
		// null for other types.
		UIManager.SetOnClick("ShopItem_" + data.name, item.buyButton, onBuy);

		if (onPreview != null)
		{
			UIManager.SetOnClick(item.itemContainer, onPreview);
		}

		if (!data.HasInfoDisplay())
		{
			item.infoButton.gameObject.SetActive(false);
		}

		return item;
	}

	/// <summary>
	/// A zero cost with displayZeroCost off shows the change label and hides the icon. Otherwise
	/// the price is shown with its resource icon, in red when the balance is lower. Example: a cost
	/// of 200 with 150 cash shows red, and a balance equal to the cost stays white.
	/// </summary>
	protected override void SetItemCostDisplay(StoreBuyableItem item, PurchasableGridObjectVO data)
	{
		if (data.type() == "avatar")
		{
			AvatarVO myData = item.data as AvatarVO;
			int changeAvatarHeadCost = GameManager.GetChangeAvatarHeadCost();

			if (changeAvatarHeadCost == 0 && !displayZeroCost)
			{
				Langify(item.resourceText, "uiIdentityChange");
				item.resourceImage.gameObject.SetActive(false);
			}
			else
			{
				item.resourceText.text = changeAvatarHeadCost.ToString();
				item.resourceImage.sprite = InterfaceController.GetResourceSmall("cash");
				item.resourceText.color = ResourceManager.GetResource("cash") < changeAvatarHeadCost ? Color.red : Color.white;
			}

			UpdateCurrentState(item, _avatarId == myData.id);
		}
		else if (data.type() == "alliance")
		{
			AllianceVO myData = item.data as AllianceVO;
			int changeAllianceCost = GameManager.GetChangeAllianceCost();

			if (changeAllianceCost == 0 && !displayZeroCost)
			{
				Langify(item.resourceText, "uiIdentityChange");
				item.resourceImage.gameObject.SetActive(false);
			}
			else
			{
				item.resourceText.text = changeAllianceCost.ToString();
				item.resourceImage.sprite = InterfaceController.GetResourceSmall("cash");
				item.resourceText.color = ResourceManager.GetResource("cash") < changeAllianceCost ? Color.red : Color.white;
			}

			// With no current alliance, no row is marked current.
			UpdateCurrentState(item, _alliance != null && _alliance.id == myData.id);
		}
		else if (data.type() == "avataritem")
		{
			AvatarItemVO avataritem = data as AvatarItemVO;
			bool owned = GameManager.DoesOwnAvatarItem(avataritem);

			// Once owned, the row shows the equip price and resource instead of the purchase
			// price.
			int cost = owned ? avataritem.equipCost : avataritem.cost;
			string resource = owned ? avataritem.equipCostResource : avataritem.costResource;

			AvatarObject avatar = MapManager.GetAvatar();
			// Without an avatar on the map, no equipment row is current.
			bool isEquipped = avatar != null && avatar.HasEquipped(avataritem);
			UpdateCurrentState(item, isEquipped);

			if (cost == 0 && !displayZeroCost)
			{
				Langify(item.resourceText, "uiIdentityChange");
				item.resourceImage.gameObject.SetActive(false);
			}
			else
			{
				item.resourceText.text = cost.ToString();
				item.resourceImage.sprite = InterfaceController.GetResourceSmall(resource);
				item.resourceText.color = ResourceManager.GetResource(resource) < cost ? Color.red : Color.white;
			}
		}
	}

	/// <summary>
	/// Cost display is refreshed first; only equipment rows can get a lock message. Example: with
	/// unlockLevel 12 and player level 10, the overlay shows the localized text with $level
	/// replaced by "12".
	/// </summary>
	protected override void UpdateAvailability(StoreBuyableItem item)
	{
		string error = null;
		PurchasableGridObjectVO data = item.data;
		SetItemCostDisplay(item, item.data);

		if (data.type() == "avataritem")
		{
			AvatarItemVO avataritem = data as AvatarItemVO;

			if (GameManager.GetPlayerLevel() < avataritem.unlockLevel)
			{
				error = L.S("uiItemUnlockLevel").Replace("$level", avataritem.unlockLevel.ToString());
			}
		}

		if (error == null)
		{
			item.overlayContainer.SetActive(false);
		}
		else
		{
            item.overlayContainer.SetActive(true);
			item.overlayText.text = error;
		}
	}
}
