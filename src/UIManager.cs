/*
 * Ties UI GameObjects to string tokens and routes button clicks, touch input and advisor speech
 * through the scenario layer. SetToken stores a token on an InterfaceToken component and in
 * unityTokenList. GetByUnityToken resolves a token back to its object and prunes entries whose
 * object has been destroyed. SetOnClick wraps each button handler so that scenario rules, logging
 * and a UI sound run before it, and keeps the wrapper so InvokeOnClick or InvokeButtonClick can
 * fire it from code. ShowAdvisor and the touch-down hook share nextCanCloseSpeech, so a tap closes
 * the advisor only after its delay has run out.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections.Generic;

using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

public static class UIManager
{
	/// <summary>
	/// Maps each token to the last GameObject registered under it; registering the same token again
	/// replaces the earlier object.
	/// </summary>
	public static Dictionary<string, GameObject> unityTokenList = new Dictionary<string, GameObject>();

	private static string _advisorId = null;
	private static GameObject _mapPointer = null;
	/// <summary>
	/// Holds handlers keyed by token, only for buttons given a token through SetOnClick;
	/// InvokeButtonClick reads them.
	/// </summary>
	private static Dictionary<string, Action<Button>> _tokenClickHandlers = new Dictionary<string, Action<Button>>();
	/// <summary>
	/// Holds the wrapped listener attached to each button, so InvokeOnClick runs the same checks a
	/// real click would.
	/// </summary>
	private static Dictionary<Button, UnityAction> _buttonClickHandlers = new Dictionary<Button, UnityAction>();

	private static bool isDisabled = false;
	/// <summary>
	/// The real-time moment, in Time.realtimeSinceStartup seconds, before which a touch does not
	/// close the advisor.
	/// </summary>
	private static float nextCanCloseSpeech = 0;
	
	static UIManager()
	{
		// Runs before the first use of any UIManager member, so touch handling starts only from
		// that point.
		EasyTouch.On_TouchDown += On_TouchDown;
	}

	public static void SetToken(GameObject go, string token)
	{
		InterfaceToken it = go.GetComponent<InterfaceToken>();
		if (it != null)
		{
			// Removes whatever object the old token points at, even a different object, before
			// mapping the new token to go.
			ClearToken(it.token);
			RegisterToken(go, token);
			it.token = token;
			return;
		}

		it = go.AddComponent<InterfaceToken>();
		it.token = token;
		RegisterToken(go, token);
	}

	public static string GetToken(GameObject go)
	{
		InterfaceToken it = go.GetComponent<InterfaceToken>();
		if (it != null)
		{
			return it.token;
		}

		return null;
	}

	public static void Freeze()
	{
		Time.timeScale = 0;
	}

	public static void UnFreeze()
	{
		Time.timeScale = 1;
	}

	public static Vector2 GetPos(GameObject go)
	{
		return go.GetComponent<RectTransform>().anchoredPosition;
	}

	public static void SetPos(GameObject go, float x, float y)
	{
		go.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
	}

	public static void SetPos(GameObject a, GameObject b, float lx, float ly)
	{
		RectTransform arect = a.GetComponent<RectTransform>();
		RectTransform brect = b.GetComponent<RectTransform>();

		// Parents a to b, keeping a's local values, then offsets a from b's own anchored position
		// by (lx, ly).
		arect.SetParent(brect, false);
		arect.anchoredPosition = brect.anchoredPosition + new Vector2(lx, ly);
	}

	public static Vector2 GetSize(RectTransform rect)
	{
		return rect.sizeDelta;
	}

	public static Vector2 GetSize(GameObject go)
	{
		return GetSize(go.GetComponent<RectTransform>());
	}

	public static void SetSize(RectTransform rect, float w, float h)
	{
		rect.sizeDelta = new Vector2(w, h);
	}
	
	public static void SetSize(GameObject go, float w, float h)
	{
		SetSize(go.GetComponent<RectTransform>(), w, h);
	}

	public static EventTrigger.Entry SetEventTrigger(GameObject go, EventTriggerType triggerType, 
		UnityAction<BaseEventData> action, bool checkInteractivity) 
	{
		EventTrigger eventTrigger = go.GetComponent<EventTrigger>();
		if (eventTrigger == null)
		{
			eventTrigger = go.AddComponent<EventTrigger>();
		}

		// The listener checks CanInteract when the event fires, not when it is added, so the
		// scenario rules in force at that moment decide.
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
		trigger.AddListener((BaseEventData eventData) => 
		{
			if (checkInteractivity && !CanInteract(go))
			{
				return;
			}

			action.Invoke(eventData);
		});

		EventTrigger.Entry entry = new EventTrigger.Entry
		{
			callback = trigger,
			eventID = triggerType
		};

		if (eventTrigger.delegates == null)
		{
			eventTrigger.delegates = new List<EventTrigger.Entry> ();
		}

		// Entries accumulate, so calling this twice for the same event type leaves both callbacks
		// registered.
		eventTrigger.delegates.Add (entry);

		return entry;
	}

	public static void InvokeOnClick(Button button)
	{
		if (_buttonClickHandlers.ContainsKey(button))
		{
			UnityAction action = _buttonClickHandlers[button];
			action.Invoke();
		}
	}

	/// <summary>
	/// Runs the token's handler directly, without the CanInteract, CustomButtonBehaviour and sound
	/// steps a real click goes through, then logs OnUIClick afterwards.
	/// </summary>
	public static void InvokeButtonClick(string token)
	{
		if (_tokenClickHandlers.ContainsKey(token))
		{
			// A handler whose token no longer maps to a live object is stale and is dropped.
			GameObject goUI = GetByUnityToken(token);
			if (goUI == null)
			{
				_tokenClickHandlers.Remove(token);
				return;
			}
			Button buttonUI = goUI.GetComponent<Button>();
			_tokenClickHandlers[token].Invoke(buttonUI);
			ScenarioManager.LogicEvent("OnUIClick", token, true);
		}
	}

	/// <summary>
	/// With a token, the button also becomes reachable by InvokeButtonClick; the token map keeps
	/// only the latest handler for each token.
	/// </summary>
	public static void SetOnClick(string token, Button button, Action<Button> onClick)
	{
		if (token != null)
		{
			UIManager.SetToken(button.gameObject, token);
			_tokenClickHandlers[token] = onClick;
		}
		
		SetOnClick(button, onClick);
	}

	public static void SetOnClick(Button button, Action<Button> onClick)
	{
		GameObject parent = button.gameObject;
		UnityAction action = () => 
		{
			if (!CanInteract(parent))
				return;

			string token = GetToken(parent);
			if (token != null)
			{
				ScenarioManager.LogicEvent("OnUIClick", token, true);
				// When the scenario claims the click, the sound and onClick are skipped; OnUIClick
				// has already been logged by then.
				if (ScenarioManager.CustomButtonBehaviour(token))
					return;
			}

			AudioManager.PlayUI("GUI_02");
			onClick.Invoke(button);
		};

		// Clearing the listeners first means each button runs at most one wrapped handler, the one
		// set last.
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(action);
		_buttonClickHandlers[button] = action;
	}

	public static bool CanInteract(GameObject go)
	{
		return ScenarioManager.CanInteractWith(go);
	}

	public static bool IsPanelAt(Vector2 position)
	{
		return InterfaceController.IsHovering();
	}

	public static Vector3 PixelsToWorld(float x, float y)
	{
		Rect screenSize = ScreenSize();
		// The y axis is flipped into viewport space: on an 800x600 screen, pixel (400, 150)
		// becomes viewport (0.5, 0.75).
		Vector3 position = new Vector3(x / screenSize.width, 1f - (y / screenSize.height), 0);
		Vector3 wpos = GameManager.Camera.camera.ViewportToWorldPoint(position);
		// Depth is dropped so that the point lies on the z = 0 plane.
		wpos.z = 0;

		return wpos;
	}

	public static GameObject CreateMapPointer(Vector3 position, bool attackPointer = false)
	{
		// Only one pointer exists at a time, so the previous one is destroyed first.
		RemoveMapPointer();

		string strClip = attackPointer ? "attack" : "move";
		_mapPointer = GameManager.UI.ShowMapIndicator(position, strClip);
		return _mapPointer;
	}

	public static void RemoveMapPointer()
	{
		if (_mapPointer != null)
		{
			UnityEngine.Object.Destroy(_mapPointer);
			_mapPointer = null;
		}
	}

	public static bool IsDisabled()
	{
		return isDisabled;
	}

	public static void Disable()
	{
		isDisabled = true;
	}

	public static void Enable()
	{
		isDisabled = false;
	}

	public static bool IsAdvisorActive()
	{
		return GameManager.UI.IsAdvisorActive();
	}

	public static void ShowAdvisor(AdvisorSide side, string text, string sprite = null, string id = null, bool isAlternate = false)
	{	
		// The deadline moves forward only once the previous one has passed. With a delay of 2,
		// showing at t=10 sets 12, and showing again at t=11 keeps 12.
		if (Time.realtimeSinceStartup >= nextCanCloseSpeech)
			nextCanCloseSpeech = Time.realtimeSinceStartup + GameSettings.Read.advisorDelay;

		_advisorId = id;
		GameManager.UI.ShowAdvisor(side, text, sprite, isAlternate);
	}

	public static void RemoveAdvisor(string id)
	{
		// Closes the advisor only if id equals the one stored by the last ShowAdvisor; a null id
		// matches an advisor shown without an id.
		if (_advisorId == id)
		{
			RemoveAdvisor();
		}
	}

	public static void RemoveAdvisor()
	{
		GameManager.UI.RemoveAdvisor();
	}

	public static void SetAdvisorCallback(ReturnVoid callback)
	{
		GameManager.UI.SetAdvisorCallback(callback);
	}

	public static void SetAdvisorDelay(float delay)
	{
		nextCanCloseSpeech = Time.realtimeSinceStartup + delay;
	}

	public static void SetPosition(MonoBehaviour panel, float x, float y)
	{
		Transform t = panel.transform;

		Vector3 pos = t.localPosition;
		pos.x = x;
		// Y is negated, so a positive y moves the panel down.
		pos.y = -y;
		t.localPosition = pos;
	}

	private static Rect screenSize;
	private static bool gotScrSize;
	public static Rect ScreenSize(bool forceGet = false)
	{
		// The size is read once and cached; pass forceGet to read Screen again after a resolution
		// change.
		if (gotScrSize && !forceGet)
			return screenSize;

		gotScrSize = true;
		screenSize = new Rect(0, 0, Screen.width, Screen.height);

		return screenSize;
	}

	public static float ScreenRatio()
	{
		return (float)Screen.width / (float)Screen.height;
	}
	
	public static void SetActive(string name, bool isActive)
	{
		GameObject go = GameObject.Find(name);
		if (go != null)
		{
			go.SetActive(isActive);
		}
	}

	public enum AdvisorSide
	{
		Left,
		Right
	}
		
	public enum ArrowDirection
	{
		Left,
		Right,
		Up,
		Down
	}

	public static bool IsVisible(string token)
	{
		GameObject go = GetByUnityToken(token);
		if (go != null)
		{
			return go.IsVisible();
		}

		return false;
	}

	public static void RegisterToken(GameObject go, string token)
	{
		unityTokenList[token] = go;
	}

	public static void ClearToken(GameObject go)
	{
		string token = GetToken(go);
		if (string.IsNullOrEmpty(token))
			return;

		if (!unityTokenList.ContainsKey(token))
			return;

		// Removes the entry only while it still points to this object, so a token taken over by
		// another object is kept.
		if (unityTokenList[token] == go)
			unityTokenList.Remove(token);
	}

	public static void ClearToken(string token)
	{
		if (string.IsNullOrEmpty(token))
			return;

		if (unityTokenList.ContainsKey(token))
			unityTokenList.Remove(token);
	}

	public static GameObject GetByUnityToken(string token)
	{
		if (string.IsNullOrEmpty(token))
			return null;

		if (!unityTokenList.ContainsKey(token))
			return null;

		GameObject go = unityTokenList[token];
		// A destroyed Unity object compares equal to null, so stale entries are pruned at lookup.
		if (go == null)
		{
			unityTokenList.Remove(token);
			return null;
		}
		return go;
	}

	private static void On_TouchDown(Gesture gesture)
	{
		// Ignore all presses while the disconnect popup is active
		if (GameManager.UI.IsPopupActive("DISCONNECTED"))
			return;

		// Any touch closes the advisor once the delay set by ShowAdvisor or SetAdvisorDelay has
		// passed.
		if (Time.realtimeSinceStartup >= nextCanCloseSpeech)
		{
			RemoveAdvisor();
		}
	}
}
