using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8;

/// <summary>
/// One row of the NotificationDisplay: its text, an optional icon and highlight, and the actions run
/// when it is clicked.
/// </summary>
public class NotificationDisplayItem : MonoBehaviour {
	[Header("References")]
	public Button button;
	public Text messageText;
	public GameObject icon;
	public GameObject highlight;

	[HideInInspector]
	public ScreenMessageType type;

	private NotificationDisplay _display;
	private List<Action> _clickHandlers = new List<Action>();
	private bool _closeOnClick;
	private float _expireAt;

	public void Initialise(NotificationDisplay display) {
		_display = display;

		UIManager.SetOnClick(button, (Button btn) => {
			OnClick();
		});
	}

	/// <summary>
	/// An expire time of zero or less never expires.
	/// </summary>
	public void Set(ScreenMessageType type, string text, int expireTime, bool showIcon, bool closeOnClick, bool isHighlighted) {
		this.type = type;
		messageText.text = text;
		_closeOnClick = closeOnClick;
		_expireAt = expireTime > 0 ? Time.time + expireTime : 0f;

		if (icon != null) {
			icon.SetActive(showIcon);
		}

		if (highlight != null) {
			highlight.SetActive(isHighlighted);
		}
	}

	public bool HasExpired(float now) {
		return _expireAt > 0f && now >= _expireAt;
	}

	public void AddClickHandler(Action handler) {
		_clickHandlers.Add(handler);
	}

	public void ClearClickHandlers() {
		_clickHandlers.Clear();
	}

	/// <summary>
	/// Handlers run in the order they were added, before a close-on-click row removes itself.
	/// </summary>
	private void OnClick() {
		foreach (Action handler in _clickHandlers.ToArray()) {
			handler();
		}

		if (_closeOnClick) {
			_display.RemoveItem(this);
		}
	}
}
