/*
 * Shows a timed bundle offer: the main currency amount, up to two extra items and the price, with
 * a button that buys the bundle. Unit items are added first, then an extra build slot. Open
 * repopulates only when a different offer object is passed, then refreshes the countdown. Update
 * keeps the countdown running each frame and closes the dialog once time is up.
 */
namespace com.raldaRex.dv8.game
{
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DialogBundleOffer : DialogBaseUI
{
	private void Awake()
	{
		gameObject.SetActive(false);

		_dynamicItems = new List<BundleOfferItem>();
		_resourceIcons = new Dictionary<string, Sprite>();
		foreach (var icon in icons)
		{
			// A later entry with the same type replaces an earlier one.
			_resourceIcons[icon.type] = icon.icon;
		}

		Langify(buttonText, "uiGetNowText");
		SetCloseDetector();
	}

	void Populate(CurrencyItemVO vo)
	{
		_bundle = vo;
		Langify(titleText, "bundle_" + vo.sku);
		UIManager.SetOnClick(button, (btn) => OnClick(vo));
		// With no store product, the bundle's own price is shown; otherwise the product's price
		// text is used.
		if (vo.product == null)
		{
			costText.text = vo.price.ToString();
		}
		else
		{
			costText.text = vo.product.price;
		}

		// Shows cash when the bundle contains any, otherwise coins. For example, a bundle with 0
		// cash and 500 coins shows the coins amount.
		var resource = (vo.GetResource("cash") > 0) ? "cash" : "coins";
		mainItem.image.sprite = _resourceIcons[resource];
		mainItem.displayText.text = vo.GetResource(resource) + " " + ResourceManager.ResourceToName(resource);

		foreach (var item in _dynamicItems)
		{
			Object.Destroy(item.gameObject);
		}
		_dynamicItems.Clear();

		var unitItems = vo.GetBundleItemIds("units");
		foreach (var unit in unitItems)
		{
			CreateUnitItem(unit);
		}

		var buildSlotAmount = vo.GetResource("buildSlot");
		if (buildSlotAmount > 0)
		{
			CreateBuildSlot();
		}
	}

	void CreateBuildSlot()
	{
		// Only two holders exist. Since units are added first, the build slot shows only when
		// fewer than two units are included.
		if (_dynamicItems.Count >= 2) return;

		var item = Object.Instantiate(prefabBuildSlot);
		Langify(item.displayText, "extraBuildSlot");

		AddItem(item);
	}

	void CreateUnitItem(string unitId)
	{
		if (_dynamicItems.Count >= 2) return;

		var core = GameManager.GetUnitCoreData(unitId);
		var item = Object.Instantiate(prefabUnit);

		item.image.sprite = InterfaceController.GetPortrait(core.GetLargePortrait());
		item.displayText.text = core.GetName();

		AddItem(item);
	}

	void AddItem(BundleOfferItem item)
	{
		_dynamicItems.Add(item);
		// The first item goes under bundleItem1 and the second under bundleItem2.
		switch (_dynamicItems.Count)
		{
			case 1:
				item.transform.SetParent(bundleItem1, false);
				break;
			case 2:
				item.transform.SetParent(bundleItem2, false);
				break;
		}
	}

	public void Open(CurrencyItemVO vo)
	{
		if (_bundle != vo)
		{
			Populate(vo);
		}
		// Called directly so the countdown is correct, or the dialog already closed, before it
		// shows.
		Update();
		Open();
	}

	void Update()
	{
		int timeLeft = GameManager.GetBundleTimeLeft(_bundle);
		if (timeLeft <= 0)
		{
			Close();
			return;
		}

		if (timeText != null)
		{
			timeText.text = GameUtil.GetTimeLeftText(timeLeft);
		}
	}

	void OnClick(CurrencyItemVO vo)
	{
		Close();
		
		// In release mode the store purchase runs. Otherwise a successful transaction under the
		// bundle's sku, with a new 32-hex-digit order id, is sent straight for verification.
		if (GameSettings.Read.releaseMode)
		{
			if (vo.product != null)
			{
				PurchaseManager.PurchaseResource(vo.product.productId);
			}
		}
		else
		{
			ActionManager.DoRequestVerifyTransaction(new IAPTransaction()
			{
				productId = vo.sku,
				orderId = Guid.NewGuid().ToString("n"),
				receiptToken = string.Empty,
				success = true
			});
		}
	}
	
	[Header("Settings")]
	public ResourceIcon[] icons;

	[Header("Prefabs")]
	public BundleOfferItem prefabBuildSlot;
	public BundleOfferItem prefabUnit;

	[Header("Components")]
	public Text titleText;
	public Text timeText;
	public Text costText;
	public Text buttonText;
	public Button button;

	[Space(5)]
	public BundleOfferItem mainItem;
	public Transform bundleItem1;
	public Transform bundleItem2;

	CurrencyItemVO _bundle;
	List<BundleOfferItem> _dynamicItems;
	Dictionary<string, Sprite> _resourceIcons;

	[Serializable]
	public class ResourceIcon
	{
		public string type;
		public Sprite icon;
	}
}
}
