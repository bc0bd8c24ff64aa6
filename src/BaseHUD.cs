/*
 * Base behaviour for a battle heads-up display canvas. Awake wires whichever common buttons are
 * assigned to click handlers through UIManager, records each token it registers, and subscribes to
 * training and scenario events that refresh a training badge. Subclasses call Show or Hide, and
 * StartTimer or StopTimer. They override OnTimerUpdate, which runs on each tick of a
 * fixed-interval timer and once on Show. Screen-position helpers depend on GetScreenOffset, which
 * caches the canvas scale and the offset derived from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

[RequireComponent(typeof(Canvas))]
public class BaseHUD : MonoBehaviour {

	[Header("Common Settings")]
	public float updateInterval;

	[Header("Button Notification Settings")]
	public int notificationMaxCount;
	/// <summary>
	/// Text shown in a badge instead of the number once the count exceeds notificationMaxCount.
	/// </summary>
	public string notificationMaxDisplay;

	[Header("Common States")]
	public Image stateIndicator;
	public HUDState normalState;
	public HUDState alertState;
	public HUDState shieldState;

	[Header("Common Elements")]
	public Button settingsButton;
	public TimerDisplay battleTimer;


	[Header("TrainingButton")]
	public Button trainingButton;
	public Text trainingButtonText;
	public Image trainingButtonBar;
	[Space(5)]
	public GameObject trainNotification;
	public Text trainNotificationText;


	[Header("Leave Battle Button")]
	public Button leaveBattleButton;
	public Text leaveBattleButtonText;


	[Header("Boost Button")]
	public Button boostUnitsButton;
	public Image boostUnitsButtonFillImage;
	public Image boostUnitsResourceIcon;
	public Text boostUnitsResourceText;


	[Header("Next Map Button")]
	public Button nextMapButton;
	public Image nextMapResourceIcon;
	public Text nextMapResourceText;


	private Canvas _canvas;
	private RectTransform _canvasTransform;
	/// <summary>
	/// Starts at 0, so the GetScreenOffset call in Awake fills the cache unless the canvas
	/// scaleFactor is also 0.
	/// </summary>
	private float _canvasScale;
	private Vector2 _screenOffset;
	private Timer _updateTimer;
	/// <summary>
	/// Collects every token passed to SetToken or SetOnClick, in registration order and including
	/// duplicates; TokenList exposes this same list.
	/// </summary>
	private List<string> _tokens;



	public List<string> TokenList {
		get { return _tokens; }
	}



	protected virtual void Awake() {
		// The HUD starts hidden and only appears when Show is called.
		gameObject.SetActive(false);
		_canvas = GetComponent<Canvas>();
		_canvasTransform = GetComponent<RectTransform>();
		// GetScreenOffset reads _canvas and _canvasTransform, so this call must follow the two
		// assignments above.
		_screenOffset = GetScreenOffset();
		_tokens = new List<string>();

		if(leaveBattleButtonText != null) {
			leaveBattleButtonText.text = L.S("uiHomeButton");
		}

		if(trainingButtonText != null) {
			trainingButtonText.text = L.S("uiTrainingGetUnits");
		}

		if(settingsButton != null) {
			SetOnClick("SettingsButton", settingsButton, (Button button) => OnOpenSettings());
		}

		if(leaveBattleButton != null) {
			SetOnClick("LeaveBattleButton", leaveBattleButton, (Button button) => GameManager.UI.PopupLeaveBattle(OnLeaveBattle));
		}

		if(boostUnitsButton != null) {
			SetOnClick("BoostUnitsButton", boostUnitsButton, (Button button) => OnBoostUnits());
		}

		if(nextMapButton != null) {
			SetOnClick("NextMapButton", nextMapButton, (Button button) => OnGetNextMap());
		}

		if(trainingButton != null) {
			SetOnClick("TrainingButton", trainingButton, (Button button) => OnOpenTraining());
		}

		// The handler reaches SetNotificationCount, which writes to both objects without null
		// checks, so it is subscribed only when both are assigned.
		if(trainNotification != null && trainNotificationText != null) {
			EventManager.event_TrainingAdded += OnTrainingCountEvent;
			EventManager.event_TrainingRemoved += OnTrainingCountEvent;
			EventManager.event_TrainingStarted += OnTrainingCountEvent;
		}

		// Subscribed unconditionally because OnScenarioEvent checks the badge objects itself.
		EventManager.event_ScenarioEvent += OnScenarioEvent;
	}

	protected void SetToken(GameObject go, string token) {
		_tokens.Add(token);
		UIManager.SetToken(go, token);
	}

	protected void SetOnClick(string token, Button button, System.Action<Button> onClick) {
		_tokens.Add(token);
		UIManager.SetOnClick(token, button, onClick);
	}

	/// <summary>
	/// Clones the given prefab and parents the clone under this HUD, keeping its local layout
	/// (worldPositionStays is false). It then initialises the clone with this HUD and returns it.
	/// </summary>
	protected HUDState InitialiseState(HUDState state) {
		HUDState newState = Instantiate<HUDState>(state);
		newState.transform.SetParent(transform, false);
		newState.Initialise(this);
		return newState;
	}


	// --- Display Methods -------------------------------------------------------------------------------------------//
	public bool IsVisible() {
		return gameObject.activeSelf;
	}

	public virtual void Show() {
		// Refreshes once before activation so the first visible frame shows current values.
		OnTimerUpdate();
		gameObject.SetActive(true);
	}

	public virtual void Hide() {
		gameObject.SetActive(false);
	}



	// --- Timer Methods ---------------------------------------------------------------------------------------------//
	protected virtual float GetUpdateInterval() {
		return updateInterval;
	}

	/// <summary>
	/// The timer is built on the first call, using the interval GetUpdateInterval returns at that
	/// moment; later calls only unpause it, so a later interval change is not picked up.
	/// </summary>
	protected void StartTimer() {
		if(_updateTimer == null) {
			// fixed loop time (frame rate independent)
			_updateTimer = new Timer(GetUpdateInterval(), -1, OnTimerUpdate, TimerType.FIXED);
		}

		_updateTimer.Unpause();
	}

	/// <summary>
	/// Calling this before StartTimer has ever run does nothing.
	/// </summary>
	protected void StopTimer() {
		if(_updateTimer == null) {
			return;
		}

		_updateTimer.Pause();
	}

	protected virtual void OnTimerUpdate() {
		
	}



	// --- Battle Time Methods ---------------------------------------------------------------------------------------//
	public virtual void SetBattleTime(int expiryTime) {
		SetTimer(battleTimer, expiryTime, true);
	}

	public virtual void AddToBattleTime(int amount) {
		ExtendTimer(battleTimer, amount, true);
	}
	public virtual void UpdateBattleTime() {
		UpdateTimer(battleTimer, GameManager.GetTime(), true);
	}
	/// <summary>
	/// A null display is ignored. With updateNow it redraws at once against GameManager time, with
	/// the force flag set.
	/// </summary>
	protected virtual void SetTimer(TimerDisplay display, int value, bool updateNow = false) {
		if(display == null) {
			return;
		}

		display.SetTime(value);

		if(updateNow) {
			int time = GameManager.GetTime();
			display.UpdateTime(time, true);
		}
	}

	protected virtual void ExtendTimer(TimerDisplay display, int by, bool updateNow = false) {
		if(display == null) {
			return;
		}

		display.ExtendTime(by);

		if(updateNow) {
			display.UpdateTime(GameManager.GetTime(), true);
		}
	}

	/// <summary>
	/// Returns 0 when there is no display, otherwise whatever the display's UpdateTime returns.
	/// </summary>
	protected virtual int UpdateTimer(TimerDisplay display, int time, bool forceUpdate = false) {
		if(display == null) {
			return 0;
		}

		return display.UpdateTime(time, forceUpdate);
	}



	// --- Notification Methods --------------------------------------------------------------------------------------//
	public void SetTrainNotificationCount(int numItems) {
		SetNotificationCount(trainNotification, trainNotificationText, numItems);
	}

	protected int UpdateTrainNotificationCount() {
		int total = GameManager.GetTrainingCountTotal(null);
		SetTrainNotificationCount(total);
		return total;
	}

	protected void SetNotificationCount(GameObject container, Text textfield, int count) {
		// The badge hides for counts of 0 or less, but its text is still written.
		container.SetActive(count > 0);

		// With notificationMaxCount 99, a count of 150 shows notificationMaxDisplay, while 99
		// shows "99".
		if(count > notificationMaxCount) {
			textfield.text = notificationMaxDisplay;
		}
		else {
			textfield.text = count.ToString();
		}
	}

	public void UpdateTrainingBar() {
		float amount = 0;
		// The bar stays empty when no units are training.
		if(GameManager.GetTrainingUnitCount() != 0) {

			var dur = GameManager.GetFinalTrainDuration();
			var trainTime = GameManager.GetFinalTrainTime() - GameManager.GetTime();
			// Elapsed fraction of the training time. With dur 60, final time 100 and now 70, the
			// remaining time is 30, so (60-30)/60 = 0.5. The float cast keeps the division
			// fractional, and the result is not clamped.
			amount = (float)(dur - trainTime) / dur;
		}

		trainingButtonBar.fillAmount = amount;
	}



	// --- Events ----------------------------------------------------------------------------------------------------//
	protected virtual void OnScenarioEvent(string id, object data) {
		// Only the training-start, unit-trained and train-all ids trigger a recount, and only when
		// the badge exists.
		if(trainNotification != null && trainNotificationText != null && (id == EventManager.TRAINING_START || id == EventManager.UNIT_TRAINED || id == EventManager.TRAIN_ALL)) {
			UpdateTrainNotificationCount();
		}
	}

	protected virtual void OnTrainingCountEvent(PlayerUnitVO vo) {
		UpdateTrainNotificationCount();
	}

	protected virtual void OnOpenSettings() {
		GameManager.UI.ShowSettingsDialog(true);
	}

	protected virtual void OnGetNextMap() {
		GameManager.Server.DoRequestGetBestMatch(0);
	}

	protected virtual void OnLeaveBattle() {

	}

	protected virtual void OnBoostUnits() {
		var data = GameManager.GetResupplyData();
		var cost = GameManager.GetBoostAllCost();

		// When short of the resource, the player gets a prompt to obtain more. Its callback
		// re-runs this method, so the check repeats before any resupply request.
		if(!ResourceManager.HasResource(data.resource, cost)) {
			GameManager.UI.ShowMoreResource(data.resource, cost, () => OnBoostUnits(), false);
			return;
		}

		ActionManager.DoRequestResupplyAllUnits();
	}

	protected virtual void OnOpenTraining() {
		GameManager.UI.ShowTrainingDialog(true);
	}



	// --- Position Helpers ------------------------------------------------------------------------------------------//
	protected RectTransform GetBounds(Component target) {
		return target.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Projects the point through the game camera into screen pixels, divides by the canvas scale,
	/// then adds the offset multiplied by the scale. With scale 2, offset (-240,-135) and
	/// projection (200,100), this gives (100,50) + (-480,-270) = (-380,-220).
	/// </summary>
	protected Vector2 GetScreenPosition(Vector3 worldPoint) {
		Vector2 offset = GetScreenOffset();
		Vector2 offsetInPixels = offset * _canvasScale;
		Vector2 localPos = RectTransformUtility.WorldToScreenPoint(GameManager.Camera.camera, worldPoint);
		Vector2 scaledPos = localPos / _canvasScale;
		return scaledPos + offsetInPixels;
	}
	/// <summary>
	/// Same arithmetic as GetScreenPosition, but it starts from the image's world x and y instead
	/// of a camera projection.
	/// </summary>
	protected Vector2 GetGlobalScreenPos(Image img){
		Vector2 offset = GetScreenOffset();
		Vector2 offsetInPixels = offset * _canvasScale;
		Vector2 localPos = new Vector2(img.transform.position.x,img.transform.position.y);
		Vector2 scaledPos = localPos / _canvasScale;
		return scaledPos + offsetInPixels;
	}
	protected Vector2	 GetScreenOffset() {
		float scale = _canvas.scaleFactor;

		// The offset is recomputed only when the scale changes. It is the canvas rect corner
		// divided by the scale, so a rect x of -480 at scale 2 gives -240.
		if(scale != _canvasScale) {
			_canvasScale = scale;
			Rect bounds = _canvasTransform.rect;
			_screenOffset.x = bounds.x / scale;
			_screenOffset.y = bounds.y / scale;
		}

		return _screenOffset;
	}
}
