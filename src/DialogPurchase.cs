/*
 * Builds a store grid of cash packs from setup data, ordered by quantity. A pack with an active
 * promo uses an offer item, and offers that need a timer are refreshed every frame. The grid is
 * built on the first Open and rebuilt only after a promotion is applied; later opens just refresh
 * offer state. While open, the dialog listens for promotion events and, if enabled, cash updates,
 * and it drops both subscriptions on Close. A buy click goes to the purchase manager, except
 * outside release mode with test mode on, where a fake successful transaction is sent for
 * verification.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class DialogPurchase: DialogBaseUI {
	[Header("Settings")]
	public bool testMode;
	public bool updateOnPurchase;
	public bool closeOnPurchase;

	[Header("Prefabs")]
	public StoreCashItem prefabCashItem;
	public StoreCashOffer prefabCashOffer;

	[Header("References")]
	public Text titleText;
	public Text resourceText;
	public LayoutGroup itemGrid;	

	/// <summary>
	/// This flag is false until PopulateItems runs. A promotion applied while the dialog is not
	/// open clears it, so the next Open rebuilds the grid.
	/// </summary>
	private bool _populated = false;
	private List<StoreCashItem> _items;
	private List<StoreCashOffer> _offers;

	public void Awake() {
		gameObject.SetActive(false);
		_items = new List<StoreCashItem>();
		_offers = new List<StoreCashOffer>();
		titleText.text = L.S("uiGetMoreDialog");

		//Close button, FindComponent because not all dialogs have it by default.
		Button closeButton = GameUtil.FindComponent<Button>(transform, "bg/topbar/closeButton");
		if(closeButton != null) {
			UIManager.SetOnClick(closeButton, (Button button) => {
				Close();
			});
		}
	}

	private void PopulateItems() {
		// Remove existing items
		foreach (StoreCashItem item in _items) Destroy(item.gameObject);
		_items.Clear();
		_offers.Clear();

		// Server orders currency items alphabetically, order by quantity
		List<int> keys = new List<int>();
		Dictionary<int, CurrencyItemVO> list = new Dictionary<int, CurrencyItemVO>();
		foreach(CurrencyItemVO currency in GameManager.SetupData.currencyItems) {
			// Test mode lets through packs that have no store product. Outside test mode, only
			// packs with a real-money product appear.
			if(currency.platform == "google" && currency.type == "cash" && (testMode || currency.product != null)) {
				int key = currency.quantity;
				list[key] = currency;
				keys.Add(key);
			}
		}

		// Keys sort ascending, so packs of 500, 100 and 1200 are added as 100, 500, 1200.
		keys.Sort();
		foreach(int i in keys) {
			AddItem(list[i]);
		}

		_populated = true;
		// Update is called directly so new offers show the right timer state at once, before the
		// next frame.
		Update();
	}

	private void AddItem(CurrencyItemVO currency) {
		PlayerPromoVO promo = GameManager.GetPromo(currency.sku);

		StoreCashItem item;
		// The promo lookup by sku decides between a plain item and an offer item. Both are handled
		// as StoreCashItem afterwards.
		if(promo == null) {
			item = GetGridComponent<StoreCashItem>(prefabCashItem, itemGrid);

		} else {
			item = GetGridComponent<StoreCashOffer>(prefabCashOffer, itemGrid);
			StoreCashOffer co = item as StoreCashOffer;
			co.Populate(currency, promo);
			// Only offers that need a timer go into _offers, which Update walks every frame.
			if(co.requiresTimerUpdate) {
				co.UpdateState();
				_offers.Add(co);
			}
		}
		string value = currency.quantity + "";
		item.titleText.text = value + " " + L.S("cashText");

		// A real-money pack uses the store product id and its price string. An in-game pack uses
		// its sku and numeric price.
		string productId = null; // real money vs in game currency
		if(currency.product != null) {
			item.buttonText.text = currency.product.price;
			productId = currency.product.productId;

		} else {
			productId = currency.sku;
			item.buttonText.text = currency.price + "";
		}

		// Each lambda captures its own productId, so every button buys its own pack.
		UIManager.SetOnClick(item.buyButton, (button) => {
			OnPurchaseClick(productId);
		});
		_items.Add(item);
	}

	public override void Open() {
		resourceText.text = ResourceManager.GetCash() + "";
		if(_populated) {
			Update();
		} else {
			PopulateItems();
		}
		base.Open();

		GameManager.TrackAdjustName("payment_open");
		EventManager.event_ScenarioEvent += OnPromoApplied;
		if(updateOnPurchase) EventManager.event_ResourceUpdated += OnCashUpdated;
	}

	public override void Close() {
		EventManager.event_ScenarioEvent -= OnPromoApplied;
		if(updateOnPurchase) EventManager.event_ResourceUpdated -= OnCashUpdated;
		base.Close();
	}

	void Update() {
		foreach(StoreCashOffer item in _offers) {
			item.UpdateState();
		}
	}

	private void OnCashUpdated(string resource, int amount) {
		if(resource == "cash") resourceText.text = ResourceManager.GetCash() + "";
	}

	private void OnPurchaseClick(string productId = null) {
		// The dialog closes before the purchase starts whenever closeOnPurchase is set.
		if(closeOnPurchase) Close();
		if(productId != null) {
			// In release mode the real purchase path is always taken, whatever testMode says.
			if(GameSettings.Read.releaseMode || !testMode) {
				PurchaseManager.PurchaseResource(productId);
			} else {
				// The order id is a new GUID in "n" format, which is 32 hex digits with no
				// hyphens. The receipt is empty.
				ActionManager.DoRequestVerifyTransaction(new IAPTransaction() { productId = productId, orderId = Guid.NewGuid().ToString("n"), receiptToken = string.Empty, success = true });
			}
		}
	}

	private void OnPromoApplied(string id, object data = null) {
		if(id == EventManager.PROMOTION_APPLIED) {
			if(IsOpen()) {
				PopulateItems();
			} else {
				_populated = false;
			}
		}
	}
}
