/*
 * Base store dialog that shows a grid of category buttons and, once one is chosen, a grid of item
 * tiles built from that category's list. DoAwakeBase wires the close, back and category buttons.
 * InitialiseCategories then fills the lookup from category type to item list, and it must run
 * before any list is shown. Switching lists destroys the old tiles, builds new ones through the
 * overridable CreateItem, then runs UpdateAvailability over them. New-unlock counts are recomputed
 * per category from the game's list of new unlocks.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;

public class DialogStoreBase : DialogBaseUI {
	
	#region Fields
	
	[Header("Prefabs")]
	public GameObject prefabStoreItem;

	[Header("Main Displays")]
	public Text titleText;
	public Text cashText;
	public Text secondaryResourceText;
	public Text tertiaryResourceText;
	
	[Header("Control Buttons")]
	public Button closeButton;
	public Button backButton;

	[Header("Grid Displays")]
	public GameObject categoryContainer;
	public List<StoreCategoryItem> categories;
	
	public GameObject itemContainer;
	public LayoutGroup itemGrid;
	
	/// <summary>
	/// Filled by InitialiseCategories. OnShowItemList indexes it directly, so a category must be
	/// initialised before its list can be shown.
	/// </summary>
	protected Dictionary<StoreCategoryType, List<PurchasableGridObjectVO>> itemListLookup;
	
	protected StoreCategoryType _currentList = StoreCategoryType.NONE;
	
	/// <summary>
	/// Both are rebuilt on every ShowItems call and stay null until the first list is shown, which
	/// UpdateAvailability checks for.
	/// </summary>
	private Dictionary<PurchasableGridObjectVO, StoreBuyableItem> _displayedItemLookup;
	private List<StoreBuyableItem> _displayedItems;
	
	#endregion
	#region DialogBase
	
	protected void DoAwakeBase(string dialogTitle) {
		// Hides the dialog at startup, and it stays hidden until opened.
		gameObject.SetActive(false);

		Langify(titleText, dialogTitle, false);
		
		UIManager.SetOnClick(closeButton, delegate(Button closeBtn) {
			Close();
		});

		UIManager.SetOnClick(backButton, delegate(Button backBtn) {
			OnShowCategories();
		});

		SetCloseDetector();

		// Created empty here and filled only when InitialiseCategories runs.
		itemListLookup = new Dictionary<StoreCategoryType, List<PurchasableGridObjectVO>>();
		
		foreach(StoreCategoryItem item in categories) {
			SetupCategory(item);
		}
	}
	
	private void SetupCategory(StoreCategoryItem category) {
		UIManager.SetOnClick(category.token, category.button, delegate(Button btn) {
			OnShowItemList(category);
		});

		category.nameText.text = L.S(category.langLookup);
	}
	
	protected void InitialiseCategories() {
		foreach(StoreCategoryItem item in categories) {
			item.Initialise();
			itemListLookup[item.objectType] = item.itemList;
		}
		
		UpdateNewUnlockCounts();
	}
	
	/// <summary>
	/// Destroys the tile objects of the last shown list. The lists themselves are replaced by the
	/// next ShowItems call.
	/// </summary>
	private void ClearItems() {
		if(_displayedItems == null) {
			return;
		}
		
		foreach(StoreBuyableItem item in _displayedItems) {
			Destroy(item.gameObject);
		}
	}
	
	private void ShowItems(List<PurchasableGridObjectVO> items) {
		_displayedItems = new List<StoreBuyableItem>();
		_displayedItemLookup = new Dictionary<PurchasableGridObjectVO, StoreBuyableItem>();
		
		foreach(PurchasableGridObjectVO data in items) {
			StoreBuyableItem item = CreateItem(data);
			_displayedItems.Add(item);
			_displayedItemLookup[data] = item;
		}
		
		UpdateAvailability();
	}
	
	protected virtual StoreBuyableItem CreateItem(PurchasableGridObjectVO data) {
		StoreBuyableItem item = GetGridComponent<StoreBuyableItem>(prefabStoreItem, itemGrid);
        item.data = data;

        item.newItemIndicator.SetActive(data.isNew);
		
		item.name = data.GetName();
		item.titleText.text = data.GetName();
		
		SetItemCostDisplay(item, data);
		
		return item;
	}
	
	/// <summary>
	/// Cash takes precedence over coins, and coins over a build resource. An item with none of
	/// these leaves the prefab's cost display unchanged. The amount turns red when the player holds
	/// less than the cost, for example a cost of 50 cash with 40 cash held.
	/// </summary>
	protected virtual void SetItemCostDisplay(StoreBuyableItem item, PurchasableGridObjectVO data) {
		int cost = 0;
		string costType = null;
		
		if (data.costCash > 0) {
			cost = data.CostCashEffective();
			costType = "cash";
		} else if (data.costCoins > 0) {
			cost = data.CostCoinsEffective();
			costType = "coins";
		} else {
			BuildableGridObjectVO build = data as BuildableGridObjectVO;
			
			if (build != null) {
				cost = build.buildResourceQuantity;
				costType = build.buildResource;
			}
		}
		
		if (costType != null) {
			item.resourceText.text = cost.ToString();
			item.resourceImage.sprite = InterfaceController.GetResourceSmall(costType);
			item.resourceText.color = ResourceManager.GetResource(costType) < cost ? Color.red : Color.white;
		}
	}
	
	protected void UpdateAvailability() {
		if(_displayedItems == null) {
			return;
		}
		
		foreach(StoreBuyableItem item in _displayedItems) {
			UpdateAvailability(item);
		}
	}
	
	/// <summary>
	/// Empty hook that subclasses override to set each tile's overlay.
	/// </summary>
	protected virtual void UpdateAvailability(StoreBuyableItem item) {
	}
	
	#endregion
	#region DialogBase
	
	public override void Open() {
		base.Open();
	}
	
	/// <summary>
	/// Opening a list clears that category's new-unlock markers before its tiles are built.
	/// </summary>
	protected virtual void OnShowItemList(StoreCategoryItem category) {
		ScenarioManager.LogicEvent("SequenceMakePurchase", category.token);
		
		categoryContainer.SetActive(false);
		itemContainer.SetActive(true);
		backButton.gameObject.SetActive(true);
		
		ClearItems();
		category.ClearUnlocks();

		_currentList = category.objectType;
		
		List<PurchasableGridObjectVO> items = itemListLookup[category.objectType];
		ShowItems(items);
	}
	
	protected virtual void OnShowCategories() {
		_currentList = StoreCategoryType.NONE;
		
		categoryContainer.SetActive(true);
		itemContainer.SetActive(false);
		backButton.gameObject.SetActive(false);
	}
	
	protected virtual StoreBuyableItem GetItem(PurchasableGridObjectVO data) {
		if(_displayedItemLookup.ContainsKey(data)) {
			return _displayedItemLookup[data];
		}
		
		return null;
	}
	
	#endregion
	#region New Unlocks

	protected void UpdateNewUnlockCounts() {
		foreach(StoreCategoryItem category in categories) {
			UpdateNewUnlockCount(category);
		}
	}
	
	/// <summary>
	/// Collects the new unlocks that are purchasable and belong to this category, then hands them
	/// to the category to set its count. Unlocks that are not purchasable are skipped.
	/// </summary>
	private void UpdateNewUnlockCount(StoreCategoryItem category) {
		List<PurchasableGridObjectVO> unlocks = new List<PurchasableGridObjectVO>();
		
		StoreCategoryType forCategory = category.objectType;

		foreach(GridObjectVO item in GameManager.GetNewUnlocks()) {
			PurchasableGridObjectVO data = item as PurchasableGridObjectVO;
			if(data == null) continue;
			if(forCategory != StoreCategoryItem.GetItemCategory(data)) continue;
			unlocks.Add(data);
		}
	
		category.SetNewUnlocks(unlocks);
	}
	
	#endregion
}
