/*
 * Runs the in-game store dialog. On open it picks a category view, builds each item tile with its
 * icon and buy handler, and covers tiles with an overlay message when they cannot be bought. Awake
 * runs the shared base setup and listens for scenario events, which build the category lists when
 * setup data arrives and later refresh unlock counts or shield availability. Resource-update
 * listening is added in Open and removed in Close, so resource labels and kit availability refresh
 * only while the dialog is open. The two display flags record which list is shown and decide which
 * events trigger an availability refresh.
 */
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;


public class DialogStore : DialogStoreBase {

	#region Fields
	
	/// <summary>
	/// When a verify flag is set, a buy with a cash cost above zero goes through a cash-spend
	/// confirmation first. The hide flags affect the back button only when Open is called with that
	/// category.
	/// </summary>
	[Header("Settings")]
	public bool verifyPurchaseResource = false;
	public bool verifyPurchaseShield = false;
	public bool resourceHidesBackButton = false;
	public bool shieldHidesBackButton = false;

	[Header("References")]
	public Text suppliesText;
	public Sprite shieldItemImage;

	/// <summary>
	/// Set by OnShowItemList and cleared by OnShowCategories. Shield-status and resource events
	/// refresh tiles only when the matching list is on screen.
	/// </summary>
	private	bool isShieldsDisplayed = false;
	private bool isResourcesDisplayed = false;

	#endregion
	#region Unity

	private void Awake() {		
		DoAwakeBase("uiStoreText");
		EventManager.event_ScenarioEvent += OnScenarioEvent;
	}
	
	#endregion
	#region Buttons

	/// <summary>
	/// Grid objects are not bought here. The dialog closes and placement of a new object begins, so
	/// the purchase finishes elsewhere. Nothing happens if the object's maximum is already reached
	/// or the game is in alert mode.
	/// </summary>
	private void OnBuyObjectClick(StoreBuyableItem item, PurchasableGridObjectVO data) {
		if (data.HasMaxAllowed()) {
			return;
		}
		
		if(GameManager.IsAlertMode()) return;

		ScenarioManager.LogicEvent("SequenceMakePurchase", UIManager.GetToken(item.buyButton.gameObject));
		Close();
		GameManager.StartPlaceNewObject(data);
	}
	
	private void OnBuyResourceClick(StoreBuyableItem item, ResourceKitVO data) {
		// Wrapped in a delegate so it can run at once or as the confirmation callback. The
		// scenario event is sent just before the buy request in both cases.
		ReturnVoid OnComplete = delegate {
			ScenarioManager.LogicEvent("SequenceMakePurchase", UIManager.GetToken(item.buyButton.gameObject));
			bool proceed = ActionManager.DoRequestBuyResourceKit(data);
			if (proceed) {
				
			}
		};
		
		if (verifyPurchaseResource && data.costCash > 0) {
			GameManager.UI.ConfirmSpendCash(data.costCash, OnComplete);
		} else {
			OnComplete();
		}
	}
	
	/// <summary>
	/// Refused in alert mode or while a shield is already active on the map. UpdateAvailability
	/// shows the matching overlay in that case.
	/// </summary>
	private void OnBuyShieldClick(StoreBuyableItem item, ShieldVO data) {
		if(GameManager.IsAlertMode()) return;
		if(MapManager.HasShield()) return;

		ReturnVoid OnComplete = delegate {
			ScenarioManager.LogicEvent("SequenceMakePurchase", UIManager.GetToken(item.buyButton.gameObject));
			bool proceed = ActionManager.DoRequestBuyShield(data);
			if (proceed) {
			}
		};
		
		if (verifyPurchaseShield && data.costCash > 0) {
			GameManager.UI.ConfirmSpendCash(data.costCash, OnComplete);
		} else {
			OnComplete();
		}
	}
	
	private void OnInfoClick(PurchasableGridObjectVO data) {
		GameManager.UI.ShowObjectInfo(data);
	}
	
	#endregion
	#region EventManager
	
	/// <summary>
	/// SETUP_DATA builds the per-category lists. Shield status changes refresh tiles only when the
	/// dialog is open, the item grid is visible and the shields list is the one shown.
	/// </summary>
	private void OnScenarioEvent(string id, object data = null) {
		if (id == EventManager.SETUP_DATA) {			
			InitialiseCategories();			
			
		} else if (id == EventManager.NEW_UNLOCKS_UPDATED) {
			UpdateNewUnlockCounts();
		} else if (IsOpen() && id == EventManager.SHIELD_STATUS_CHANGED && itemContainer.activeSelf && isShieldsDisplayed) {

			UpdateAvailability ();
		}
	}
	
	/// <summary>
	/// Each resource type updates its own label, and veg maps to the optional supplies label. Any
	/// update then re-checks availability if the resource list is showing, because kit limits
	/// depend on the amounts currently held.
	/// </summary>
	private void OnResourceUpdated(string type, int amount) {
		
		if (type == "cash") { 
			cashText.text = ResourceManager.GetCash().ToString();
		} else if (type == "coins") {
			secondaryResourceText.text = ResourceManager.GetCoins().ToString();
		} else if (type == "wood") {
			tertiaryResourceText.text = ResourceManager.GetHardware().ToString();
		} else if (type == "veg" && suppliesText != null) {
			suppliesText.text = ResourceManager.GetPower().ToString();
		}
		
		if (itemContainer.activeSelf && isResourcesDisplayed) {
			UpdateAvailability();
		}
	}
	
	#endregion
	#region Dialog Base
	
	/// <summary>
	/// Falls back to the category grid when the category is NONE, has no list in itemListLookup, or
	/// has no matching entry in categories. For example, Open(RESOURCES) before setup data arrives
	/// shows the category grid, because the lookup is still empty.
	/// </summary>
	public void Open(StoreCategoryType category) {
		if(category == StoreCategoryType.NONE || !itemListLookup.ContainsKey(category)) {
			OnShowCategories();
		} else {
			StoreCategoryItem itemCategory = null;
			
			foreach(StoreCategoryItem item in categories) {
				if(item.objectType == category) {
					itemCategory = item;
					break;
				}
			}
			
			if(itemCategory == null) {
				OnShowCategories();
			} else { 
				OnShowItemList(itemCategory);
				
				// Runs after OnShowItemList, which turns the back button on, so these flags can
				// hide it again for the resources or shields list.
				if(category == StoreCategoryType.RESOURCES) {
					backButton.gameObject.SetActive(!resourceHidesBackButton);
				} else if(category == StoreCategoryType.SHIELDS) {
					backButton.gameObject.SetActive(!shieldHidesBackButton);
				}
			}
		}
		
		cashText.text = ResourceManager.GetCash().ToString();
		secondaryResourceText.text = ResourceManager.GetCoins().ToString();
		tertiaryResourceText.text = ResourceManager.GetHardware().ToString();
		
		if (suppliesText != null) {
			suppliesText.text = ResourceManager.GetPower().ToString();
		}
		
		GameManager.HideCamera();
		base.Open();
		
		EventManager.OnScenarioEvent("OpenStore");
		// Close removes this handler again, so resource updates reach the dialog only between Open
		// and Close.
		EventManager.event_ResourceUpdated += OnResourceUpdated;
	}
	
	public override void Close() {
		EventManager.event_ResourceUpdated -= OnResourceUpdated;
		
		
		base.Close();
		
	}
	
	/// <summary>
	/// Clears both flags so that event-driven refreshes stop once the item list is hidden.
	/// </summary>
	protected override void OnShowCategories() {
		isResourcesDisplayed = isShieldsDisplayed = false;
		
		base.OnShowCategories();
	}
	
	protected override void OnShowItemList(StoreCategoryItem category) {
		isResourcesDisplayed = category.objectType == StoreCategoryType.RESOURCES;
		isShieldsDisplayed = category.objectType == StoreCategoryType.SHIELDS;
		
		base.OnShowItemList(category);
	}
	
	/// <summary>
	/// Chooses the tile icon and buy callback by item type. Shields use the inspector sprite and
	/// resource kits use the large resource image. Everything else uses a building portrait plus a
	/// small badge for the resource it produces or stores. Factories show the badge only when they
	/// produce a positive quantity, and silos only when their capacity is positive.
	/// </summary>
	protected override StoreBuyableItem CreateItem(PurchasableGridObjectVO data) {
		StoreBuyableItem item = base.CreateItem(data);
	
		Sprite iconSprite = null;
		System.Action<Button> buyClickCB = null;

		if(data.type() == "shield") {
			ShieldVO sh = data as ShieldVO;
			iconSprite = shieldItemImage;
			// The closures capture this tile and the cast data, so each buy button routes back to
			// its own item.
			buyClickCB = delegate(Button buybtn) {
				OnBuyShieldClick(item, sh);
			};
			item.resourceIcon.gameObject.SetActive(false);
		} else if(data.type() == "resourceKit") {
			ResourceKitVO rk = data as ResourceKitVO;
			iconSprite = InterfaceController.GetResourceLarge(rk.resource);
			buyClickCB = delegate(Button buybtn) {
				OnBuyResourceClick(item, rk);
			};
			item.resourceIcon.gameObject.SetActive(false);
		} else {
			iconSprite = InterfaceController.GetBuildingImage(data.GetPortraitName());
			buyClickCB = delegate(Button buybtn) {
				OnBuyObjectClick(item, data);
			};
			
			if(iconSprite == null) {
				Debug.LogError("Store Dialog :: Missing icon for item :: " + data.GetPortraitName());
			}
			
			if(data.type() == "factory") {
				FactoryVO fact = data as FactoryVO;
				item.resourceIcon.sprite = InterfaceController.GetResourceSmall(fact.producedResource);
				item.resourceIcon.gameObject.SetActive(fact.producedResourceQuantity > 0);
			} else if(data.type() == "silo") {
				SiloVO silo = data as SiloVO;
				item.resourceIcon.sprite = InterfaceController.GetResourceSmall(silo.resource);
				item.resourceIcon.gameObject.SetActive(silo.capacity > 0);
			} else {
				item.resourceIcon.gameObject.SetActive(false);
			}
			
		}
		
		// A missing building icon leaves the prefab's sprite in place rather than clearing it.
		if(iconSprite != null) {
			item.itemImage.sprite = iconSprite;
		}
		
		UIManager.SetOnClick("ShopItem_" + data.name, item.buyButton, buyClickCB);
		
		// Decorations show the info button only when IsConstruction is true. Any other item that
		// has an info display always shows it.
		if(data.HasInfoDisplay()) {
			DecorationVO decVO = data as DecorationVO;
			bool visible = decVO == null || decVO.IsConstruction();

			item.infoButton.gameObject.SetActive(visible);

			if(visible) {
				UIManager.SetOnClick(item.infoButton, delegate(Button infobtn) {
					OnInfoClick(data);
				});
			}
		} else {
			item.infoButton.gameObject.SetActive(false);
		}
		
		return item;
	}
	
	/// <summary>
	/// Works out at most one overlay message. A non-null message turns the overlay on with that
	/// text, and null hides it.
	/// </summary>
	protected override void UpdateAvailability(StoreBuyableItem item) {
		
		
		string overlayLabel = null;
		PurchasableGridObjectVO data = item.data;
		
		if (data.type() == "shield") {
			if (MapManager.HasShield()) {
				overlayLabel = L.S("uiBuyAlreadyShield");
			}
		} else if (data.type() == "resourceKit") {
			ResourceKitVO rk = data as ResourceKitVO;
			string resType = rk.resource;
			if (ResourceManager.GetResource(resType) >= ResourceManager.GetMaxResource(resType)) {
				overlayLabel = L.S("uiMaxAllowed");
			} else if (rk.resourceQuantity > ResourceManager.GetMaxResource(resType) - ResourceManager.GetResource(resType)) {
				overlayLabel = L.S("uiSuppliesExceedsLimit");
			}
		} else {
			int max = data.GetMaxAllowed();
			int count = GameManager.ShopData.GetCount(data.type(), data.id);
			
			// A max of zero or less means no limit. Otherwise the required level is compared with
			// the upgrade level of the GetUpgradeDependency object, and the message puts the level
			// in place of %s and the core name in place of %o.
			if(max > 0 && count >= max) {
				overlayLabel = L.S("uiMaxAllowed");
			} else {
				UpgradableObject core = GameManager.GetUpgradeDependency() as UpgradableObject;
				int levelReq = data.GetLevelRequired();
				
				if (levelReq > core.PlayerUpgrade.upgradeLevel) {
					overlayLabel = L.S("uiRequiredObject").Replace("%s", levelReq.ToString()).Replace("%o", core.GetCoreName(true));
				}
			}
		}
		
		if(overlayLabel == null) {
			item.overlayContainer.SetActive(false);
		} else {
			item.overlayContainer.SetActive(true);
			item.overlayText.text = overlayLabel;
		}
	}
	#endregion
	#region Properties
	#region Properties
	#endregion
	#endregion
}
