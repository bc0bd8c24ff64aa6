using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8;

/// <summary>
/// Stack of on-screen messages. AddMessage always adds a new row, SingleMessage keeps one row per
/// message type and rewrites it. A row with an expire time of N is removed N seconds after it was
/// last set; 0 keeps it until it is removed.
/// </summary>
public class NotificationDisplay : MonoBehaviour {
	[Header("Prefabs")]
	public NotificationDisplayItem prefabItem;

	[Header("References")]
	public LayoutGroup itemContainer;

	private List<NotificationDisplayItem> _items;
	private Dictionary<ScreenMessageType, NotificationDisplayItem> _singleItems;

	public void Initialise() {
		_items = new List<NotificationDisplayItem>();
		_singleItems = new Dictionary<ScreenMessageType, NotificationDisplayItem>();
	}

	/// <summary>
	/// showImmediately puts the new row first instead of last.
	/// </summary>
	public NotificationDisplayItem AddMessage(ScreenMessageType type, string text, int expireTime = 0, bool showIcon = true, bool closeOnClick = true, bool showImmediately = false) {
		NotificationDisplayItem item = CreateItem(type);

		item.Set(type, text, expireTime, showIcon, closeOnClick, false);
		Place(item, showImmediately);

		return item;
	}

	/// <summary>
	/// An existing row of the type keeps its click handlers; with keepPosition it also keeps its
	/// place instead of being moved by showImmediately.
	/// </summary>
	public NotificationDisplayItem SingleMessage(ScreenMessageType type, string text, int expireTime = 0, bool showIcon = true, bool closeOnClick = false, bool highlight = false, bool showImmediately = false, bool keepPosition = false) {
		NotificationDisplayItem item = GetSingleMessage(type);
		bool isNew = item == null;

		if (isNew) {
			item = CreateItem(type);
			_singleItems[type] = item;
		}

		item.Set(type, text, expireTime, showIcon, closeOnClick, highlight);

		if (isNew || !keepPosition) {
			Place(item, showImmediately);
		}

		return item;
	}

	public void RemoveSingleMessage(ScreenMessageType type) {
		NotificationDisplayItem item = GetSingleMessage(type);

		if (item != null) {
			RemoveItem(item);
		}
	}

	public void Clear() {
		foreach (NotificationDisplayItem item in _items) {
			if (item != null) {
				Destroy(item.gameObject);
			}
		}

		_items.Clear();
		_singleItems.Clear();
	}

	/// <summary>
	/// Rows are removed from the bookkeeping at once; the object itself goes at the end of the
	/// frame.
	/// </summary>
	public void RemoveItem(NotificationDisplayItem item) {
		_items.Remove(item);

		if (_singleItems.ContainsKey(item.type) && _singleItems[item.type] == item) {
			_singleItems.Remove(item.type);
		}

		Destroy(item.gameObject);
	}

	private NotificationDisplayItem GetSingleMessage(ScreenMessageType type) {
		if (_singleItems.ContainsKey(type)) {
			return _singleItems[type];
		}

		return null;
	}

	private NotificationDisplayItem CreateItem(ScreenMessageType type) {
		NotificationDisplayItem item = Instantiate(prefabItem);
		item.transform.SetParent(itemContainer.transform, false);
		item.Initialise(this);

		_items.Add(item);

		return item;
	}

	private void Place(NotificationDisplayItem item, bool first) {
		if (first) {
			item.transform.SetAsFirstSibling();
		} else {
			item.transform.SetAsLastSibling();
		}
	}

	/// <summary>
	/// Walks backwards so removing a row does not skip the next one.
	/// </summary>
	private void Update() {
		if (_items == null) {
			return;
		}

		float now = Time.time;
		int i = _items.Count;

		while (i-- > 0) {
			NotificationDisplayItem item = _items[i];

			if (item.HasExpired(now)) {
				RemoveItem(item);
			}
		}
	}
}
