/*
 * Drives the main game HUD: it keeps a local cache of resource counts and shows it on bars and
 * labels, wires every HUD button and tooltip, and switches HUDState configurations to suit the
 * loaded map and the alert or shield condition. Control comes in through the static EventManager
 * events subscribed in Awake and through OnScenarioEvent, where SETUP_DATA runs Initialise and
 * FINISH_MAP_TRANSITION runs SetMapLoadState, which fills the resource cache on its first run. Two
 * state slots are shared by most methods: _activeMapState holds the map type and _activeState
 * holds normal, alert or shield, and a button is shown only when both permit it. On another
 * player's map the objectives panel tracks the share of resources looted so far. Collection
 * feedback spawns icons that fly from a world position to a HUD icon and runs counter tweens on
 * texts and bars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

/// <summary>
/// normalState, alertState, shieldState, battleTimer, SetToken, SetOnClick, GetBounds,
/// GetScreenPosition and the timer start and stop calls are not declared in this class and come
/// from BaseHUD.
/// </summary>
public class MainHUD : BaseHUD
{
	/// <summary>
	/// When testCollectTween is set, TweenCollectResource ignores the amount/max ratio and spawns
	/// maxIconTweens icons for counted resources.
	/// </summary>
	[Header("Settings")]
	public bool testCollectTween;

	/// <summary>
	/// SetMapLoadState puts exactly one of these, or visitState, into _activeMapState after each
	/// map transition.
	/// </summary>
	[Header("Map Types")]
	public HUDState ownMapState;
	public HUDState enemyMapState;
	public HUDState campaignMapState;

	[Header("Map States")]
	public HUDState visitState;

	[Header("Resource Displays")]
	public BarDisplay coinDisplay;
	public Text coinMaxDisplay;
	public BarDisplay hardwareDisplay;
	public Text hardwareMaxDisplay;
	public BarDisplay suppliesDisplay;
	public Text suppliesMaxDisplay;
	public Button resourceButton;
	public GameObject cashDisplay;
	public Text cashText;
	public Button cashButton;
	public GameObject infamyDisplay;
	public Text infamyText;

	[Header("Icon Animations")]
	public AnimationControl cashIconAnimation;
	public AnimationControl coinIconAnimation;
	public AnimationControl hardwareIconAnimation;
	public AnimationControl suppliesIconAnimation;
	public GameObject trainButtonAnimation;
	public UILifeTime missionButtonAnimation;

	/// <summary>
	/// Sprite names that InterfaceController.GetImage resolves for medal, battle time and xp
	/// collect tweens; other resources use GetResourceSmall.
	/// </summary>
	[Header("Collect Icon Names")]
	public string xpSpriteName;
	public string medalSpriteName;
	public string timeSpriteName;

	[Header("Collect Tween Icons")]
	public Image coinDisplayIcon;
	public Image cashDisplayIcon;
	public Image hardwareDisplayIcon;
	public Image suppliesDisplayIcon;
	public Image xpDisplayIcon;
	public Image medalDisplayIcon;
	public Image battleTimerImage;
	public Image medalAvatarIcon;
	public Image medalHeadquartersIcon;
	public Image medalDamageIcon;

	/// <summary>
	/// barTweenTime at zero or below makes every counter jump straight to its new value;
	/// barTweenDelay is used both as the icon animation delay and as the bar tween start delay.
	/// </summary>
	[Header("Collect Tween Settings")]
	public float barTweenTime;
	public float barTweenDelay;
	public float iconTweenTime;
	public int maxIconTweens;
	/// <summary>
	/// Replaces the world y of every collect start point before it is projected to the screen, so
	/// icons start at one fixed height.
	/// </summary>
	public float iconTweenYOffset;
	/// <summary>
	/// Each icon start gets a random jitter in [-randomTweenOffset, randomTweenOffset] on x and y;
	/// zero disables it.
	/// </summary>
	public float randomTweenOffset;
	/// <summary>
	/// Seconds CreateTweenIcons waits between spawning one icon and the next.
	/// </summary>
	public float iconTweenInterval;
	/// <summary>
	/// A value of exactly 1 skips the scale tween.
	/// </summary>
	[Range(0f, 1f)]
	public float iconTweenScale;
	/// <summary>
	/// A value of exactly 1 skips the fade tween.
	/// </summary>
	[Range(0f, 1f)]
	public float iconTweenAlpha;
	/// <summary>
	/// Fraction of iconTweenTime before fading starts; with a time of 1 s and 0.6 here, the fade
	/// starts at 0.6 s and lasts 0.4 s, ending together with the move.
	/// </summary>
	[Range(0f, 1f)]
	public float iconTweenAlphaStartAt;
	public Image iconResourceTween;
	public AnimationCurve iconTweenCurve;

	[Header("Player Info")]
	public HUDConnectionIcon connectionInfo;
	public GameObject playerInfoContainer;
	public Text nameText;
	public Text levelText;
	public BarDisplay xpDisplay;
	public Button avatarButton;
	public Image avatarImage;
	public Image allianceImage;

	[Header("Timer Displays")]
	public TimerDisplay crateDisplay;
	public TimerDisplay encounterDisplay;
	public TimerDisplay scoutDisplay;

	[Header("Shield Display")]
	public TimerDisplay shieldDisplay;
	public Image shieldActiveIcon;
	public Image shieldInactiveIcon;
	public Button shieldButton;

	[Header("Population Display")]
	public GameObject populationContainer;
	public Text attackPopulationText;
	public Text defensePopulationText;

	[Header("Build Slots")]
	public GameObject buildContainer;
	public Text buildCount;
	public Button buildButton;

	[Header("Medal Display")]
	public GameObject medalContainer;
	public StateToggle battleMedalAvatar;
	public StateToggle battleMedalHq;
	public StateToggle battleMedalDamage;
	public BarDisplay damageDisplay;

	[Header("Buttons")]
	public Button storeButton;
	public Button battleButton;
	public Button territoryControlButton;
	public Button attackLogButton;
	public Button missionButton;
	public Button leaderboardButton;
	public Button adDisplayButton;

	[Header("Buttons Text")]
	public Text storeButtonText;
	public Text battleButtonText;
	public Text territoryControlButtonText;

	[Header("Button Notification")]
	public GameObject storeNotification;
	public Text storeNotificationText;
	public GameObject attackLogNotification;
	public Text attackLogNotificationText;
	public GameObject missionNotification;
	public Text missionNotificationText;
	public RectTransform missionCompletePopup;

	[Header("Objectives Display")]
	public GameObject objectivesContainer;
	public GameObject objectivesInfamyContainer;
	public StateToggle objectivesOnline;
	public Image objectivesAvatarImage;
	public Image objectivesLootBar;
	public Text objectivesLootText;
	public Text objectivesNameText;
	public Text objectivesCoinsText;
	public Text objectivesHardwareText;
	public Text objectivesSuppliesText;
	public Text objectivesInfamyGainText;
	public Text objectivesInfamyLostText;

	[Header("Misc Displays")]
	public AbilityDisplay abilityDisplay;
	public NotificationDisplay messageDisplay;
	public PromotionDisplay promotionDisplay;
	public BundleDisplay[] bundleDisplays;

	[Header("Tooltips")]
	public UILifeTime cashTooltip;
	public UILifeTime coinsTooltip;
	public UILifeTime hardwareTooltip;
	public UILifeTime suppliesTooltip;
	public UILifeTime infamyTooltip;
	public UILifeTime playerTooltip;
	public UILifeTime enemyTooltip;
	public UILifeTime enemyCoinsTooltip;
	public UILifeTime enemyHardwareTooltip;
	public UILifeTime enemySuppliesTooltip;
	public UILifeTime buildSlotsTooltip;
	public UILifeTime shieldTooltip;
	public UILifeTime attackPopulationTooltip;
	public UILifeTime defensePopulationTooltip;
	public UILifeTime crateTooltip;
	public UILifeTime encounterTooltip;
	public UILifeTime connectionTooltip;

	[Header("Tooltip Buttons")]
	public Button cashTooltipButton;
	public Button coinsTooltipButton;
	public Button hardwareTooltipButton;
	public Button suppliesTooltipButton;
	public Button infamyTooltipButton;
	public Button playerTooltipButton;
	public Button enemyTooltipButton;
	public Button enemyCoinsTooltipButton;
	public Button enemyHardwareTooltipButton;
	public Button enemySuppliesTooltipButton;
	public Button buildSlotsTooltipButton;
	public Button shieldTooltipButton;
	public Button attackPopulationTooltipButton;
	public Button defensePopulationTooltipButton;
	public Button crateTooltipButton;
	public Button encounterTooltipButton;
	public Button connectionTooltipButton;

	/// <summary>
	/// Null until the first UpdateAllDisplays and set back to null by Initialise; while null,
	/// OnResourceUpdated ignores events and the next SetMapLoadState repopulates it. Keys are cash,
	/// coins, wood, veg, infamy and xp.
	/// </summary>
	private Dictionary<string, int> _resourceCounts;

	/// <summary>
	/// Cached by SetMapLoadState and passed to every HUDState activation in SetMapState.
	/// </summary>
	private bool _isLocalPlayersMap;
	/// <summary>
	/// Map-type slot; null until a map loads and after Initialise or OnDisconnect.
	/// </summary>
	private HUDState _activeMapState;
	/// <summary>
	/// Overlay slot holding normalState, alertState or shieldState, chosen in UpdateMapState.
	/// </summary>
	private HUDState _activeState;

	/// <summary>
	/// At most one running tween per text; entries are removed by OnTextTweenComplete.
	/// </summary>
	private Dictionary<Text, TextTween> _activeTextTweens;
	/// <summary>
	/// At most one running tween per bar; entries are removed by OnBarTweenComplete.
	/// </summary>
	private Dictionary<BarDisplay, BarDisplayTween> _activeBarTweens;

	/// <summary>
	/// Built in Awake; switches between the active and inactive shield icons.
	/// </summary>
	private StateToggle _shieldIcon;
	/// <summary>
	/// Flipped by clicking the player tooltip button; decides whether the level label or the xp bar
	/// text is refreshed.
	/// </summary>
	private bool _showXp;

	/// <summary>
	/// Per resource, the amount available when the attack started plus any later increases.
	/// </summary>
	private Dictionary<string, float> _lootingMaxResources;
	/// <summary>
	/// Per resource, the amount last read from MapManager; UpdateAttackInfo diffs new readings
	/// against it.
	/// </summary>
	private Dictionary<string, float> _lootingResources;
	/// <summary>
	/// Total looted so far, summed over all resources.
	/// </summary>
	private float _lootCurrentValue;
	/// <summary>
	/// Total lootable, the starting amounts plus any increases; the loot bar shows
	/// _lootCurrentValue divided by this.
	/// </summary>
	private float _lootMaxValue;

	/// <summary>
	/// Makes the attack-imminent battle message show once per encounter time set.
	/// </summary>
	private bool _displayedEncounterMessage = false;

	/// <summary>
	/// Maps BundleDisplay names to displays; names are matched against bundle skus in UpdateBundle.
	/// </summary>
	private Dictionary<string, BundleDisplay> _bundleLookup;
	private BundleDisplay _activeBundle;
	/// <summary>
	/// Once true, UpdateBundle returns early without looking for a bundle.
	/// </summary>
	private bool _noBundlesLeft = false;

	/// <summary>
	/// Runs once per component; states are replaced by InitialiseState's return value before
	/// anything else reads them.
	/// </summary>
	protected override void Awake () 
	{
		base.Awake ();

		_activeTextTweens = new Dictionary<Text, TextTween> ();
		_activeBarTweens = new Dictionary<BarDisplay, BarDisplayTween> ();

		ownMapState = InitialiseState (ownMapState);
		enemyMapState = InitialiseState (enemyMapState);
		campaignMapState = InitialiseState (campaignMapState);

		normalState = InitialiseState (normalState);
		alertState = InitialiseState (alertState);
		shieldState = InitialiseState (shieldState);

		visitState = InitialiseState (visitState);

		// The shield toggle is created at runtime from the two icon objects rather than assigned
		// in the inspector.
		_shieldIcon = gameObject.AddComponent<StateToggle> ();
		_shieldIcon.onState = shieldActiveIcon.gameObject;
		_shieldIcon.offState = shieldInactiveIcon.gameObject;

		abilityDisplay.Initialise ();
		messageDisplay.Initialise ();
		promotionDisplay.Initialise ();

		//For tooltips
		SetTooltipHandler (cashTooltipButton, cashTooltip);
		SetTooltipHandler (coinsTooltipButton, coinsTooltip);
		SetTooltipHandler (hardwareTooltipButton, hardwareTooltip);
		SetTooltipHandler (suppliesTooltipButton, suppliesTooltip);
		SetTooltipHandler (infamyTooltipButton, infamyTooltip);
		SetTooltipHandler (shieldTooltipButton, shieldTooltip);
		SetTooltipHandler (buildSlotsTooltipButton, buildSlotsTooltip);
		SetTooltipHandler (attackPopulationTooltipButton, attackPopulationTooltip);
		SetTooltipHandler (defensePopulationTooltipButton, defensePopulationTooltip);
		SetTooltipHandler (crateTooltipButton, crateTooltip);
		SetTooltipHandler (encounterTooltipButton, encounterTooltip);
		SetTooltipHandler (connectionTooltipButton, connectionTooltip);
		// The player tooltip button also toggles between level and xp text.
		SetTooltipHandler (playerTooltipButton, playerTooltip, OnLevelDisplayClick);

		SetTooltipHandler (enemyTooltipButton, enemyTooltip);
		SetTooltipHandler (enemyCoinsTooltipButton, enemyCoinsTooltip);
		SetTooltipHandler (enemyHardwareTooltipButton, enemyHardwareTooltip);
		SetTooltipHandler (enemySuppliesTooltipButton, enemySuppliesTooltip);

		// Static event subscriptions; the handlers read _resourceCounts and the state slots, so
		// they guard against those being unset.
		EventManager.event_ResourceUpdated += OnResourceUpdated;
		EventManager.event_TaskComplete += OnTaskComplete;
		EventManager.event_ObjectTeleported += OnAvatarDeployed;
		EventManager.event_ObjectKilled += OnAvatarKilled;
		EventManager.event_ScenarioEvent += OnPromotionUpdate;

		if (storeButtonText != null) {
			storeButtonText.text = L.S ("uiStoreText");
		}

		if (battleButtonText != null) {
			battleButtonText.text = L.S ("uiBattleText");
		}
		
		if (territoryControlButtonText != null) {
			territoryControlButtonText.text = L.S ("uiTerritoryControlText");
		}
	}

	/// <summary>
	/// Leaving either the button or the tooltip unassigned skips wiring; on click the tooltip is
	/// shown first, then the extra action runs with the clicked button.
	/// </summary>
	private void SetTooltipHandler (Button button, UILifeTime tooltip, Action<Button> additional = null)
	{
		if (button == null || tooltip == null) {
			return;
		}

		UIManager.SetOnClick(button, delegate(Button btn) {
			tooltip.Show();

			if (additional != null) {
				additional(btn);
			}
		});
	}

	/// <summary>
	/// Run on SETUP_DATA; clears cached counts and both state slots so the next map transition
	/// rebuilds everything, then registers displays and buttons under string tokens.
	/// </summary>
	private void Initialise ()
	{
		_resourceCounts = null;

		// The threshold has to be set before encounterDisplay.Initialise, which runs next.
		encounterDisplay.hideTheshold = GameManager.SetupData.encounterDisplayTime;

		encounterDisplay.Initialise ();
		crateDisplay.Initialise ();
		battleTimer.Initialise ();
		scoutDisplay.Initialise ();
		shieldDisplay.Initialise ();

		// Passing null deactivates whatever state is active and leaves the slot empty.
		SetMapState (ref _activeState, null);
		SetMapState (ref _activeMapState, null);

		// Each HUD element is registered under a fixed token string; ShowMissionComplete and the
		// store and avatar handlers look up tokens by GameObject.
		SetToken (coinDisplay.gameObject, "CoinDisplay");
		SetToken (cashDisplay.gameObject, "CashDisplay");
		SetToken (hardwareDisplay.gameObject, "HardwareDisplay");
		SetToken (suppliesDisplay.gameObject, "SuppliesDisplay");
		SetToken (infamyDisplay, "InfamyDisplay");
		SetToken (playerInfoContainer, "PlayerInfoDisplay");
		SetToken (populationContainer, "PopulationDisplay");
		SetToken (buildContainer, "BuildDisplay");
		SetToken (connectionInfo.gameObject, "ConnectionDisplay");
		SetToken (objectivesContainer, "ObjectivesDisplay");
		SetToken (objectivesInfamyContainer, "ObjectivesInfamyDisplay");
		SetToken (objectivesOnline.gameObject, "OnlineDisplay");
		SetToken (shieldDisplay.container, "ShieldDisplay");
		SetToken (encounterDisplay.container, "EncounterDisplay");
		SetToken (crateDisplay.container, "CrateDisplay");
		SetToken (battleTimer.container, "BattleDisplay");
		SetToken (medalContainer, "MedalDisplay");
		SetToken (damageDisplay.gameObject, "DamageDisplay");
		SetToken (messageDisplay.gameObject, "MessageDisplay");

		// Each SetOnClick pairs a token name with its button and forwards the click to a private
		// handler below.
		SetOnClick("StoreButton", storeButton, delegate(Button button) {
			OnOpenStore();
		});
		
		SetOnClick("BattleButton", battleButton, delegate(Button button) {
			OnOpenBattleDialog();
		});
		
		SetOnClick("TerritoryControlButton", territoryControlButton, delegate(Button button) {
			OnOpenTerritoryControlDialog();
		});

		SetOnClick("BuildSlotButton", buildButton, delegate(Button button) {
			OnGetBuildSlots();
		});
		
		SetOnClick("GetDiamondsButton", cashButton, delegate(Button button) {
			OnGetCash();
		});

		SetOnClick("GetResourcesButton", resourceButton, delegate(Button button) {
			OnGetResources();
		});
		
		SetOnClick("GetShieldButton", shieldButton, delegate(Button button) {
			OnGetShield();
		});
		
		SetOnClick("AvatarSettingsButton", avatarButton, delegate(Button button) {
			OnOpenAvatarSettings();
		});
		
		SetOnClick("MissionsButton", missionButton, delegate(Button button) {
			OnOpenMissions();
		});
		
		SetOnClick("AttackLogButton", attackLogButton, delegate(Button button) {
			OnOpenAttackLog();
		});
		
		SetOnClick("LeaderboardButton", leaderboardButton, delegate(Button button) {
			OnOpenLeaderboard();
		});

		SetOnClick("VideoAdButton", adDisplayButton, delegate(Button button) {
			OnShowVideo();
		});
	}

	/// <summary>
	/// Fills the cache and redraws, then calls the training and task handlers with empty arguments
	/// so the train animation and the mission badge match the current data.
	/// </summary>
	private void SetInitialState ()
	{
		UpdateAllDisplays ();

		OnTrainingCountEvent (null);
		OnTaskComplete (null, null, 0);
	}

	/// <summary>
	/// Visible only if the map state enables the button, the overlay state either has no setting
	/// (NONE) or enables it, and count is above zero; a null map state hides it.
	/// </summary>
	private void UpdateAttackLogButton (int count)
	{
		// Example: map state allows it, shield state is NONE, count 0, so the button is hidden;
		// count 2 shows it.
		bool active = _activeMapState != null && _activeMapState.IsActive(_activeMapState.attackLogButton);

		if (active && _activeState != null) {
			active = _activeState.attackLogButton == HUDStateSetting.NONE || _activeState.IsActive(_activeState.attackLogButton);
		}

		if (active) {
			attackLogButton.gameObject.SetActive(count > 0);
		} else {
			attackLogButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same rule as the attack log button, but the final visibility comes from TerritoryControl
	/// availability instead of a count.
	/// </summary>
	public void UpdateTerritoryControlButton () 
	{
		bool active = _activeMapState != null && _activeMapState.IsActive(_activeMapState.territoryControlButton);
		
		if (active && _activeState != null) {
			active = _activeState.territoryControlButton == HUDStateSetting.NONE || _activeState.IsActive(_activeState.territoryControlButton);
		}
		
		if (active) {
			territoryControlButton.gameObject.SetActive(GameManager.TerritoryControl.IsAvaialble);
		} else {
			territoryControlButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unlike the attack log and territory buttons, a null map state places no restriction here;
	/// each non-null state can only turn the request off.
	/// </summary>
	public void AdButtonVisible (bool isVisible)
	{
		if (adDisplayButton != null) {
			if (isVisible && _activeMapState != null) {
				isVisible &= _activeMapState.IsActive(_activeMapState.videoAdButton);
			}

			if (isVisible && _activeState != null) {
				isVisible &= _activeState.videoAdButton == HUDStateSetting.NONE || _activeState.IsActive(_activeState.videoAdButton);
			}

			adDisplayButton.gameObject.SetActive(isVisible);
		}
	}

	/// <summary>
	/// The map type is picked in priority order: own map, then campaign, then visit-only, then
	/// enemy.
	/// </summary>
	private void SetMapLoadState ()
	{
		// First load after Initialise: fill the resource cache before any display reads it.
		if (_resourceCounts == null) {
			SetInitialState ();
		}

		_isLocalPlayersMap = MapManager.IsLocalPlayersMap ();
		bool isCampaignMap = SingleplayerCampaign.IsLoaded ();
		HUDState state;

		if (_isLocalPlayersMap) {
			state = ownMapState;
		} else if (isCampaignMap) {
			state = campaignMapState;
		} else if (MapManager.IsVisitOnly()) {
			state = visitState;
		} else {
			state = enemyMapState;
		}

		SetMapState (ref _activeMapState, state);
		_activeMapState = state;

		// On the own map the bars are refreshed from the cache; elsewhere the objectives panel and
		// loot counters are reset for the new target.
		if (_isLocalPlayersMap) {
			UpdateDisplay (coinDisplay, coinMaxDisplay, "coins");
			UpdateDisplay (hardwareDisplay, hardwareMaxDisplay, "wood");
			UpdateDisplay (suppliesDisplay, suppliesMaxDisplay, "veg");
		} else {
			SetAttackInfo ();
		}

		// false because SetMapState above has already activated the map state; only the overlay
		// and the dependent buttons are refreshed.
		UpdateMapState (false);
		UpdateTrainAnimation ();
		UpdateBundle ();
		UpdatePromotion ();

		// The ability bar is for the local avatar on a map that is not the player's own.
		bool useCharacterAbilities = !_isLocalPlayersMap && MapManager.HasLocalAvatar ();
		GameManager.UI.ShowAbilityBar (useCharacterAbilities);

		// One immediate tick so the states show current timers before the periodic timer starts.
		OnTimerUpdate ();
		StartTimer ();
	}

	/// <summary>
	/// Deactivates the old state before activating the new one and writes the slot in between.
	/// </summary>
	private void SetMapState (ref HUDState activeState, HUDState state, bool allowReset = false)
	{
		// Re-passing the active state is a no-op unless allowReset is true, which deactivates and
		// reactivates it to re-apply its settings.
		if (!allowReset && activeState == state) {
			return;
		}

		if (activeState != null) {
			activeState.SetActive(false, false);
		}

		activeState = state;

		if (state != null) {
			state.SetActive (true, _isLocalPlayersMap);
		}
	}

	/// <summary>
	/// Re-evaluates the overlay state after alert or shield changes; does nothing before a map has
	/// loaded.
	/// </summary>
	public void UpdateMapState (bool updateMapState = true)
	{
		if (_activeMapState == null) {
			return;
		}

		// The map state is reapplied first so the overlay state's settings are applied on top of
		// it.
		if (updateMapState) {
			SetMapState (ref _activeMapState, _activeMapState, true);
		}

		// Alert takes precedence over shield, and shield over normal.
		if (GameManager.IsAlertMode ()) {
			SetMapState (ref _activeState, alertState);
		} else if (MapManager.HasShield (false)) {
			SetMapState (ref _activeState, shieldState);
		} else {
			SetMapState (ref _activeState, normalState);
		}

		UpdateBundle ();
		UpdatePromotion ();

		UpdateAttackLogCount ();
		UpdateTerritoryControlButton ();
	}

	/// <summary>
	/// Reads all six tracked resources fresh from ResourceManager, which also corrects any drift
	/// from the delta updates in OnResourceUpdated.
	/// </summary>
	public void UpdateAllDisplays ()
	{
		if (_resourceCounts == null) {
			_resourceCounts = new Dictionary<string, int>();
		}

		_resourceCounts["cash"] = ResourceManager.GetResource ("cash");
		_resourceCounts["coins"] = ResourceManager.GetResource ("coins");
		_resourceCounts["wood"] = ResourceManager.GetResource ("wood");
		_resourceCounts["veg"] = ResourceManager.GetResource ("veg");
		_resourceCounts["infamy"] = ResourceManager.GetResource ("infamy");
		_resourceCounts["xp"] = ResourceManager.GetResource ("xp");

		UpdateResource (cashText, "cash");
		UpdateResource (infamyText, "infamy");
		UpdateDisplay (coinDisplay, coinMaxDisplay, "coins");
		UpdateDisplay (hardwareDisplay, hardwareMaxDisplay, "wood");
		UpdateDisplay (suppliesDisplay, suppliesMaxDisplay, "veg");
		UpdateLevel ();
		UpdateXpDisplay ();

		UpdatePopulationDisplay ();
		UpdateAttackLogCount ();
		UpdateStoreNotificationCount ();
		UpdateMissionNotificationCount ();
		UpdateTrainNotificationCount ();

		// Only the first open task is used, for the single TASK message bar.
		List<Task> openTask = TaskManager.GetOpenTasks (1, false);

		if (openTask.Count == 0) {
			messageDisplay.RemoveSingleMessage (ScreenMessageType.TASK);
		} else {
			NotificationDisplayItem bar = messageDisplay.SingleMessage (ScreenMessageType.TASK, openTask[0].title, 0, true, false, false, false, false);
			// Handlers are cleared before adding so repeated refreshes leave one click handler on
			// the bar.
			bar.ClearClickHandlers ();

			bar.AddClickHandler (delegate() {
				GameManager.UI.ShowMissionsDialog(true);
			});
		}
	}

	private void UpdateLevel ()
	{
		UpdateLevelText ();
	}

	/// <summary>
	/// The bar shows progress inside the current level, measured from the previous level's xp
	/// threshold.
	/// </summary>
	private void UpdateXpDisplay ()
	{
		if (xpDisplay == null) {
			return;
		}

		int xp = ResourceManager.GetXP ();
		int target = ResourceManager.GetTargetXP ();

		int level = GameManager.GetPlayerLevel ();
		// Example: level 3 with level 2 at 500 xp, xp 650 and target 900, so the bar is set to 150
		// of 400; at level 1 the offset is 0.
		int minXp = level > 1 ? GameManager.GetLevelData (level - 1).numXp : 0;
		
		xpDisplay.SetBar (xp - minXp, target - minXp, _showXp);
	}

	/// <summary>
	/// With _showXp the xp bar's own text is refreshed; otherwise levelText shows the localised
	/// label followed by the level number.
	/// </summary>
	private void UpdateLevelText ()
	{
		int level = GameManager.GetPlayerLevel ();

		if (_showXp) {
			xpDisplay.UpdateText ();
		} else {
			levelText.text = L.S ("levelText") + level;
		}
	}

	/// <summary>
	/// The resource key must already be in _resourceCounts; the Dictionary indexer throws
	/// KeyNotFoundException otherwise.
	/// </summary>
	private void UpdateDisplay (BarDisplay display, Text maxDisplay, string resource)
	{
		int amount = _resourceCounts [resource];
		int max = ResourceManager.GetMaxResource (resource, false, -1);

		SetResourceDisplay (display, maxDisplay, amount, max);
	}

	/// <summary>
	/// A missing bar skips everything, including the max label; a missing max label only skips the
	/// label.
	/// </summary>
	private void SetResourceDisplay (BarDisplay display, Text maxDisplay, int amount, int max, bool updateText = true)
	{
		if (display == null) {
			return;
		}

		display.SetBar (amount, max, updateText);

		if (maxDisplay != null) {
			maxDisplay.text = max.ToString ();
		}
	}

	private void UpdateResource (Text display, string resource)
	{
		SetResource (display, _resourceCounts [resource]);
	}

	private void SetResource (Text display, int amount)
	{
		if (display == null) {
			return;
		}

		display.text = amount.ToString ();
	}

	public void UpdatePopulationDisplay () 
	{
		UpdateCountText (attackPopulationText, GameManager.Population.GetAmount (), GameManager.Population.GetCap ());
		UpdateCountText (defensePopulationText, GameManager.Population.GetDefenseAmount (), GameManager.Population.GetDefenseCap ());
	}

	public void UpdateBuildSlots ()
	{
		// Example: 5 slots and 3 buildings show "2/5".
		int available = GameManager.BuildSlots - GameManager.GetBuildingCount ();
		UpdateCountText (buildCount, available, GameManager.BuildSlots);
	}

	/// <summary>
	/// Formats as "current/max" with no spacing.
	/// </summary>
	private void UpdateCountText (Text field, int current, int max)
	{
		string separator = "/";
		field.text = current + separator + max;
	}

	/// <summary>
	/// spawnTime is an absolute game time; values below 1 mean no crate is pending.
	/// </summary>
	public void SetCrateTime (int spawnTime)
	{
		SetTimer (crateDisplay, spawnTime, true);

		// Example: spawnTime 1000 at game time 940 gives 60 seconds left.
		int duration = spawnTime < 1 ? 0 : spawnTime - GameManager.GetTime ();

		if (duration == 0) {
			messageDisplay.RemoveSingleMessage(ScreenMessageType.CRATE);
		} else {
			// The collectable message is replaced by a countdown message while a crate is pending.
			messageDisplay.RemoveSingleMessage(ScreenMessageType.CRATE_COLLECTABLE);
			messageDisplay.SingleMessage(ScreenMessageType.CRATE, L.S ("uiMessageCrateDrop") + " " + GameUtil.GetTimeLeftText(duration, false), spawnTime, true, false, false, true, true);
		}
	}

	/// <summary>
	/// Resets the once-per-encounter flag so the next time the countdown enters the display window
	/// the battle message plays again.
	/// </summary>
	public void SetEncounterTime (int spawnTime) 
	{
		SetTimer (encounterDisplay, spawnTime, true);

		int duration = spawnTime < 1 ? 0 : spawnTime - GameManager.GetTime ();

		_displayedEncounterMessage = false;
		UpdateEncounterTime (duration);
	}

	public void SetShieldTime (int expiryTime)
	{
		SetTimer (shieldDisplay, expiryTime, false);

		UpdateShieldTime ();
	}

	/// <summary>
	/// Takes a relative duration and stores it as an absolute expiry by adding the current game
	/// time.
	/// </summary>
	public void SetScoutTime (int duration)
	{
		SetTimer (scoutDisplay, duration + GameManager.GetTime (), true);
	}

	/// <summary>
	/// Refreshes the shield timer and switches the icon on whether any time remains.
	/// </summary>
	public void UpdateShieldTime ()
	{
		int timer = UpdateTimer (shieldDisplay, GameManager.GetTime (), false);

		// Zero or negative remaining time shows the localised "none" text and the inactive icon.
		if (timer <= 0) {
			shieldDisplay.displayText.text = L.S ("none");
			_shieldIcon.Toggle (false);
		} else {
			_shieldIcon.Toggle (true);
		}
	}

	public void UpdateEncounterTime ()
	{
		int timer = UpdateTimer (encounterDisplay, GameManager.GetTime (), true);
		UpdateEncounterTime (timer);
	}

	/// <summary>
	/// Shows the encounter countdown only inside the window 0 &lt; timeLeft &lt;=
	/// encounterDisplayTime and removes it otherwise.
	/// </summary>
	private void UpdateEncounterTime (int timeLeft)
	{
		// Example: with a window of 300, 120 seconds left is shown, while 400 or 0 removes the
		// message.
		if (0 < timeLeft && timeLeft <= GameManager.SetupData.encounterDisplayTime) {
			// The negated flag is passed, so only the first message inside the window gets true
			// for that argument.
			messageDisplay.SingleMessage(ScreenMessageType.ENCOUNTER, L.S ("uiMessageEncounter") + " " + GameUtil.GetTimeLeftText(timeLeft, false), 0, true, false, false, !_displayedEncounterMessage, true);

			if (!_displayedEncounterMessage) {
				GameManager.UI.ShowBattleMessage("attackImminent");
				_displayedEncounterMessage = true;
			}
		} else {
			messageDisplay.RemoveSingleMessage(ScreenMessageType.ENCOUNTER);
		}
	}

	/// <summary>
	/// Run each tick; rewrites the crate countdown message or removes it once under one second
	/// remains.
	/// </summary>
	public void UpdateCrateTime () 
	{
		int duration = UpdateTimeDisplay (crateDisplay);

		if (duration < 1) {
			messageDisplay.RemoveSingleMessage(ScreenMessageType.CRATE);
		} else {
			messageDisplay.SingleMessage(ScreenMessageType.CRATE, L.S ("uiMessageCrateDrop") + " " + GameUtil.GetTimeLeftText(duration, false), 0, true, false, false, false, true);
		}
	}

	public void UpdateScoutTime ()
	{
		UpdateTimeDisplay (scoutDisplay);
	}

	/// <summary>
	/// Negative remaining time is clamped to 0.
	/// </summary>
	private int UpdateTimeDisplay (TimerDisplay timer) 
	{
		int timeLeft = UpdateTimer (timer, GameManager.GetTime (), false);

		if (timeLeft < 0) {
			return 0;
		}

		return timeLeft;
	}

	/// <summary>
	/// The localised prefix is written only while time remains; at 0 the text is left as
	/// UpdateTimer set it.
	/// </summary>
	private int UpdateTimeDisplay (TimerDisplay timer, string prependTime) 
	{
		int timeLeft = UpdateTimeDisplay (timer);

		if (timeLeft > 0) {
			timer.displayText.text = L.S (prependTime) + GameUtil.GetTimeLeftText (timeLeft, false);
		}

		return timeLeft;
	}

	/// <summary>
	/// Counts enemy targets outside the local player's alliance, then updates both the badge and
	/// the button visibility with that count.
	/// </summary>
	public void UpdateAttackLogCount ()
	{
		PlayerAttackInfoVO[] targets = GameManager.GetEnemyTargets ();
		int count = 0;

		int allianceId = PlayerManager.GetLocalAllianceId ();

		foreach (PlayerAttackInfoVO target in targets) {
			if (target.allianceId != allianceId) {
				count++;
			}
		}

		SetAttackLogNotificationCount (count);
		UpdateAttackLogButton (count);
	}

	public void SetStoreNotificationCount (int numNewItems)
	{
		SetNotificationCount (storeNotification, storeNotificationText, numNewItems);
	}

	public void SetMissionNotificationCount (int numNewItems)
	{
		SetNotificationCount (missionNotification, missionNotificationText, numNewItems);
	}

	public void SetAttackLogNotificationCount (int numNewItems)
	{
		SetNotificationCount (attackLogNotification, attackLogNotificationText, numNewItems);
	}

	/// <summary>
	/// Only shown while the HUD and the mission button are both active.
	/// </summary>
	public void ShowMissionComplete ()
	{
		if (gameObject.activeSelf && missionButton.gameObject.activeSelf) {
			RectTransform display = Instantiate (missionCompletePopup);

			// false keeps the prefab's local layout rather than its world position when
			// reparenting under the HUD.
			display.transform.SetParent(transform, false);

			RectTransform buttonBounds = GetBounds (missionButton);
			// Places the popup at the button's right edge and vertical centre, in the HUD's
			// anchored coordinates.
			display.anchoredPosition = new Vector2 (buttonBounds.anchoredPosition.x + buttonBounds.rect.xMax, buttonBounds.anchoredPosition.y + buttonBounds.rect.center.y);
		}
	}

	/// <summary>
	/// The train button animates when there are no transporter units and the minimum population is
	/// met.
	/// </summary>
	private void UpdateTrainAnimation ()
	{
		bool isActive = GameManager.GetTransporterUnits().Length == 0 && GameManager.HasMinPopulation ();

		trainButtonAnimation.SetActive (isActive);
	}

	private void UpdateStoreNotificationCount () 
	{
		List<GridObjectVO> newUnlocks = GameManager.GetNewUnlocks ();
		SetStoreNotificationCount (newUnlocks.Count);
	}

	private void UpdateMissionNotificationCount () 
	{
		int collectableTasks = TaskManager.GetCollectable ();
		SetMissionNotificationCount (collectableTasks);
	}

	public void UpdateConnection ()
	{
		if (connectionInfo == null) {
			return;
		}

		connectionInfo.SetIcon (GameManager.Latency);
	}

	public void UpdateAttackLoot (string resource)
	{
		UpdateAttackInfo (resource);
	}

	public void UpdateAttackInfoOnline (bool isOnline)
	{
		objectivesOnline.Toggle (isOnline);
	}

	/// <summary>
	/// With updateStartingLoot it records a starting amount; otherwise it counts the drop since the
	/// last reading as loot and redraws the loot bar and percentage.
	/// </summary>
	private void UpdateAttackInfo (string resource, bool updateStartingLoot = false)
	{
		// _lootingResources must already exist, and for a normal update must already hold this
		// resource; SetAttackInfo creates it before SetMaxLootValue seeds it.
		int resourceCount = MapManager.GetAvailableResource (resource, true);

		if (updateStartingLoot) {
			_lootingMaxResources[resource] = resourceCount;
			_lootMaxValue += resourceCount;
		} else {
			// Example: start at coins 100, wood 50, veg 0, so the max is 150; coins falling to 70
			// gives a change of 30, so the bar reads 20%.
			float changeCount = _lootingResources[resource] - resourceCount;

			// An increase is flipped positive and added to both the max and the looted total:
			// coins rising from 70 to 80 gives 40 of 160, so 25%.
			if (changeCount < 0) {
				changeCount *= -1;
				_lootMaxValue += changeCount;
				_lootingMaxResources[resource] += changeCount;
			}

			_lootCurrentValue += changeCount;

			// A zero max is replaced by the looted total so the ratio does not divide by zero when
			// anything has been taken.
			if (Mathf.Approximately (_lootMaxValue, 0)) {
				_lootMaxValue = _lootCurrentValue;
			}

			// The fill is capped at 1, and the label shows the floored percentage.
			float lootPercent = Math.Min (_lootCurrentValue / _lootMaxValue, 1);
			objectivesLootBar.fillAmount = lootPercent;

			lootPercent = Mathf.Floor (lootPercent * 100);
			objectivesLootText.text = lootPercent + "%";
		}

		// Stored last so the next call diffs against this reading; the matching objectives label
		// is then updated.
		_lootingResources[resource] = resourceCount;

		if (resource == "coins") {
			objectivesCoinsText.text = resourceCount.ToString ();
		} else if (resource == "wood") {
			objectivesHardwareText.text = resourceCount.ToString ();
		} else if (resource == "veg") {
			objectivesSuppliesText.text = resourceCount.ToString ();
		}
	}

	/// <summary>
	/// Resets the objectives panel for the map being attacked: avatar head, infamy gain and loss,
	/// online status and name, then zeroes the loot counters.
	/// </summary>
	private void SetAttackInfo () 
	{
		if (objectivesAvatarImage != null) {
			int headId = MapManager.GetThisAvatarId ();
			Sprite avatarHead = InterfaceController.GetAvatarHead (GameManager.GetAvatarHeadName (headId));

			if (avatarHead == null) {
				objectivesAvatarImage.gameObject.SetActive (false);
			} else {
				objectivesAvatarImage.gameObject.SetActive (true);
				objectivesAvatarImage.sprite = avatarHead;
			}
		}

		if (objectivesInfamyGainText != null) {
			objectivesInfamyGainText.text = MapManager.GetAvailableResource ("scorePointsGain", false).ToString ();
		}

		if (objectivesInfamyLostText != null) {
			objectivesInfamyLostText.text = MapManager.GetAvailableResource ("scorePointsLoss", false).ToString ();
		}

		UpdateAttackInfoOnline (MapManager.IsOwnerOnline ());
		objectivesNameText.text = MapManager.GetThisAvatarName ().ToUpper ();

		// The loot dictionaries and totals must be reset before SetMaxLootValue records the new
		// starting amounts.
		objectivesLootBar.fillAmount = 0f;
		objectivesLootText.text = "0%";
		_lootCurrentValue = 0;
		_lootingResources = new Dictionary<string, float>();

		SetMaxLootValue ();
	}

	/// <summary>
	/// Sums the three lootable resources into a fresh max and records each starting amount.
	/// </summary>
	private void SetMaxLootValue ()
	{
		_lootMaxValue = 0;
		_lootingMaxResources = new Dictionary<string, float>();

		UpdateAttackInfo ("coins", true);
		UpdateAttackInfo ("wood", true);
		UpdateAttackInfo ("veg", true);
	}

	/// <summary>
	/// Spawns icons that fly from a world position to the matching HUD icon; unknown resources and
	/// hidden icons do nothing.
	/// </summary>
	public void TweenCollectResource (Vector3 position, string resource, int amount, int max = 0)
	{
		if (!gameObject.activeSelf) {
			return;
		}

		Image hudIcon = null;
		bool dontCount = false;

		if (resource == "battleTime")
		{
			hudIcon = battleTimerImage;
			dontCount = true;
		} else if (resource == "medal") {
			hudIcon = medalDisplayIcon;
			dontCount = true;

			// Medals are not tweened on the player's own map.
			if (MapManager.IsLocalPlayersMap()) {
				return;
			}
		} else if (resource == "cash") {
			hudIcon = cashDisplayIcon;
			dontCount = true;
		} else if (resource == "coins") {
			hudIcon = coinDisplayIcon;
		} else if (resource == "wood") {
			hudIcon = hardwareDisplayIcon;
		} else if (resource == "veg") {
			hudIcon = suppliesDisplayIcon;
		} else if (resource == "xp") {
			hudIcon = xpDisplayIcon;
			dontCount = true;
		}

		// Also returns for any resource name not matched above, since hudIcon stays null.
		if (hudIcon == null || !hudIcon.IsVisible()) {
			return;
		}

		Sprite tweenSprite = null;

		if (resource == "medal") {
			tweenSprite = InterfaceController.GetImage(medalSpriteName);
		} else if (resource == "battleTime") {
			tweenSprite = InterfaceController.GetImage(timeSpriteName);
		} else if (resource == "xp") {
			tweenSprite = InterfaceController.GetImage(xpSpriteName);
		} else {
			tweenSprite = InterfaceController.GetResourceSmall(resource);
		}

		// Resources flagged dontCount always spawn one icon; the others scale with amount/max
		// unless max is 0 or testCollectTween is set.
		int count = maxIconTweens;
		
		if (dontCount) {
			count = 1;
		} else if (!testCollectTween && max > 0) {
			// Example: maxIconTweens 10, amount 30, max 200 gives ceil(1.5), so 2 icons.
			count = Mathf.CeilToInt(maxIconTweens * ((float) amount / (float) max));

			// Never more icons than max: with max 3 and a full amount, 10 is cut to 3.
			if (count > max) {
				count = max;
			}
		}
	
		TweenIconToHud (position, hudIcon, tweenSprite, count);
	}

	public void TweenIconCollect (Vector3 worldPos, Image target, Sprite icon)
	{
		if (target == null || !target.IsVisible()) {
			return;
		}

		TweenIconToHud(worldPos, target, icon, 1);
	}

	/// <summary>
	/// Projects the adjusted world point and the target icon to screen positions, then spawns the
	/// icons over time in a coroutine.
	/// </summary>
	private void TweenIconToHud (Vector3 from, Image target, Sprite icon, int count)
	{
		// Overwrites the y of the local copy of the start point; the caller's vector is untouched.
		from.y = iconTweenYOffset;

		Vector2 startPos = GetScreenPosition (from);
		Vector2 targetPos = GetGlobalScreenPos (target);

		StartCoroutine (CreateTweenIcons (icon, count, startPos, targetPos));
	}

	/// <summary>
	/// A count of 0 or less spawns nothing; a wait of iconTweenInterval follows every spawn,
	/// including the last.
	/// </summary>
	private IEnumerator CreateTweenIcons (Sprite resourceSprite, int count, Vector2 startPos, Vector2 targetPos)
	{
		while (count-- > 0) {
			CreateTweenIcon (resourceSprite, startPos, targetPos);
			yield return new WaitForSeconds (iconTweenInterval);
		}
	}

	/// <summary>
	/// Each icon is a new instance of iconResourceTween under the HUD, moved linearly to the target
	/// and destroyed together with its tween when the move completes.
	/// </summary>
	private void CreateTweenIcon (Sprite resourceSprite, Vector2 startPos, Vector2 targetPos)
	{
		GoTweenConfig config = new GoTweenConfig();
		config.easeType = GoEaseType.Linear;
		config.vector2Prop("anchoredPosition", targetPos, false);

		// Exact comparisons with 1 decide whether scale and fade tweens are added at all.
		if (iconTweenScale != 1) {
			config.scale(iconTweenScale, false);
		}

		Image img = Instantiate (iconResourceTween);
		img.transform.SetParent(transform);
		img.sprite = resourceSprite;
		img.name = "TweenResourceIcon";
		RectTransform tweenRect = img.GetComponent<RectTransform> ();

		// Jitter is applied per axis to a copy of the start point so each icon in a batch starts
		// slightly apart.
		if (randomTweenOffset == 0) {
			tweenRect.anchoredPosition = startPos;
		} else {
			Vector2 randomPos = new Vector2(startPos.x, startPos.y);
			randomPos.x += UnityEngine.Random.Range(-randomTweenOffset, randomTweenOffset);
			randomPos.y += UnityEngine.Random.Range(-randomTweenOffset, randomTweenOffset);

			tweenRect.anchoredPosition = randomPos;
		}

		GoTween tween = new GoTween (tweenRect, iconTweenTime, config);
		// Completion destroys both the image and the tween.
		tween.setOnCompleteHandler(delegate(AbstractGoTween complete) {
			Destroy(img.gameObject);
			tween.destroy();
		});
		Go.addTween(tween);

		if (iconTweenAlpha != 1) {
			Color toColor = img.color;
			toColor.a = iconTweenAlpha;
			
			config = new GoTweenConfig();
			config.easeType = GoEaseType.Linear;
			config.colorProp("color", toColor, false);
			// The fade is delayed and shortened so it ends at iconTweenTime, when the move ends.
			config.delay = iconTweenTime * iconTweenAlphaStartAt;

			tween = new GoTween (img, iconTweenTime * (1 - iconTweenAlphaStartAt), config);
			tween.setOnCompleteHandler(delegate(AbstractGoTween cmplt) {
				tween.destroy();
			});
			Go.addTween(tween);
		}
	}

	public void TweenInfamyDisplay (int oldValue, int newValue)
	{
		TweenTextCount (infamyText, barTweenTime, oldValue, newValue);
	}

	public void TweenCashDisplay (int oldValue, int newValue)
	{
		cashIconAnimation.Play(barTweenDelay, null, true);
		TweenTextCount (cashText, barTweenTime, oldValue, newValue);
	}

	public void TweenCoinDisplay (int oldValue, int newValue)
	{
		coinIconAnimation.Play(barTweenDelay, null, true);
		TweenDisplayCount (coinDisplay, barTweenTime, oldValue, newValue);
	}
	
	public void TweenHardwareDisplay (int oldValue, int newValue)
	{
		hardwareIconAnimation.Play(barTweenDelay, null, true);
		TweenDisplayCount (hardwareDisplay, barTweenTime, oldValue, newValue);
	}
	
	public void TweenSuppliesDisplay (int oldValue, int newValue)
	{
		suppliesIconAnimation.Play(barTweenDelay, null, true);
		TweenDisplayCount (suppliesDisplay, barTweenTime, oldValue, newValue);
	}

	/// <summary>
	/// Values are offset by the previous level's threshold, the same way as in UpdateXpDisplay, so
	/// the tween runs inside the current level's bar.
	/// </summary>
	public void TweenXpDisplay (int oldValue, int newValue)
	{
		int level = GameManager.GetPlayerLevel ();
		int minXp = level > 1 ? GameManager.GetLevelData (level - 1).numXp : 0;

		TweenDisplayCount (xpDisplay, barTweenTime, oldValue - minXp, newValue - minXp, _showXp);
	}

	/// <summary>
	/// Counts a text from oldValue to newValue over time, or sets it at once when time is zero or
	/// below.
	/// </summary>
	private void TweenTextCount (Text textfield, float time, int oldValue, int newValue)
	{
		if (time <= 0) {
			SetResource(textfield, newValue);
			return;
		}

		// A running tween is completed first and its current value becomes the new start, so rapid
		// updates carry on from the number on screen.
		if (_activeTextTweens.ContainsKey(textfield)) {
			TextTween activeTween = _activeTextTweens[textfield];
			activeTween.Complete ();
			oldValue = activeTween.currentValue;
		}

		TextTween tween = new TextTween(textfield, oldValue, newValue, time, 0, OnTextTweenComplete);

		// Dictionary.Add throws on a duplicate key, so the entry must be gone by now;
		// OnTextTweenComplete is the only place here that removes it.
		_activeTextTweens.Add (textfield, tween);
	}

	/// <summary>
	/// Same pattern as TweenTextCount, for bars, with updateText passed through to the bar tween.
	/// </summary>
	private void TweenDisplayCount (BarDisplay display, float time, int oldValue, int newValue, bool updateText = true)
	{
		if (time <= 0) {
			// The instant path keeps the bar's current maxValue and passes no max label.
			SetResourceDisplay(display, null, newValue, display.maxValue, updateText);
			return;
		}

		if (_activeBarTweens.ContainsKey(display)) {
			BarDisplayTween activeTween = _activeBarTweens[display];
			activeTween.Complete ();
			oldValue = activeTween.currentValue;
		}

		BarDisplayTween tween = new BarDisplayTween(display, oldValue, newValue, time, barTweenDelay, updateText, OnBarTweenComplete);
		
		_activeBarTweens.Add (display, tween);
	}

	private void OnTextTweenComplete (TextTween tween)
	{
		_activeTextTweens.Remove (tween.textfield);
	}
	
	private void OnBarTweenComplete (BarDisplayTween tween)
	{
		_activeBarTweens.Remove (tween.display);
	}

	/// <summary>
	/// Does nothing without a map or once the campaign is complete.
	/// </summary>
	protected override void OnLeaveBattle ()
	{
		SingleplayerCampaign campaign = SingleplayerCampaign.Get ();

		if (MapManager.ThisMap == null || campaign != null && campaign.IsComplete ()) {
			return;
		}

		PlayerMapDataVO mapData = MapManager.ThisMap;

		if (mapData == null) {
			return;
		}

		// A local invader is recalled from the map; otherwise the screen transitions back to the
		// player's own map.
		if (mapData.HasLocalInvader ()) {
			mapData.RemoveInvader(PlayerManager.GetLocalPlayerId(), InvasionEndType.Recall, true, false, 0);
		} else {
			GameManager.TransitionOut(delegate() { GameManager.GoToLocalMap(); });
		}
	}

	private void OnOpenMissions ()
	{
		GameManager.UI.ShowMissionsDialog(true);
	}

	private void OnOpenAvatarSettings () 
	{
		ScenarioManager.LogicEvent ("SequenceMakePurchase", UIManager.GetToken (avatarButton.gameObject), true);
		GameManager.UI.ShowAvatarSettings(true);
	}

	private void OnGetOffer ()
	{
		GameManager.UI.ShowMoreResource ("cash", -1, null, false);
	}

	private void OnOpenAttackLog()
	{
		GameManager.UI.ShowAttackLog(true);
	}

	private void OnOpenLeaderboard()
	{
		GameManager.UI.ShowLeaderboard(true);
	}

	/// <summary>
	/// With no transporter units the train-units popup opens instead of the battle dialog.
	/// </summary>
	private void OnOpenBattleDialog () 
	{
		if (GameManager.GetTransporterUnits().Length == 0) {
			GameManager.UI.PopupTrainUnits(null);
		} else {
			GameManager.UI.ShowBattleDialog(true);
		}
	}

	private void OnOpenTerritoryControlDialog ()
	{
		GameManager.UI.ShowTerritoryControl(true);
	}

	/// <summary>
	/// Logs the scenario step with the store button's token, removes the advisor and requests shop
	/// data instead of opening a dialog here.
	/// </summary>
	private void OnOpenStore () 
	{
		ScenarioManager.LogicEvent ("SequenceMakePurchase", UIManager.GetToken (storeButton.gameObject), true);
		UIManager.RemoveAdvisor ();
		ActionManager.DoRequestGetShopData(false);
	}

	private void OnGetResources ()
	{
		GameManager.UI.ShowBuyMore (string.Empty);
	}

	private void OnGetCash () 
	{
		GameManager.UI.ShowBuyMore ("cash");
	}

	private void OnGetShield () 
	{
		GameManager.UI.OpenStoreShields();
	}

	private void OnGetBuildSlots () 
	{
		GameManager.UI.ShowBuildingSlots(true);
	}

	private void OnShowVideo ()
	{
		GameManager.UI.ShowPreVideoAdDialog (true);
	}

	/// <summary>
	/// The train animation is refreshed before the base class handles the event.
	/// </summary>
	protected override void OnTrainingCountEvent (PlayerUnitVO vo)
	{
		UpdateTrainAnimation ();
		base.OnTrainingCountEvent (vo);
	}

	/// <summary>
	/// While the defense dependency is upgrading, the building slots dialog opens instead of
	/// training.
	/// </summary>
	protected override void OnOpenTraining ()
	{
		UpgradableObject dependency = GameManager.GetDefenseDependency () as UpgradableObject;

		if (dependency != null && dependency.IsUpgrading(false)) {
			GameManager.UI.ShowBuildingSlots(true);
		} else {
			GameManager.UI.ShowTrainingDialog(true);
		}
	}

	/// <summary>
	/// Toggles between level and xp text; the bar itself is not redrawn.
	/// </summary>
	private void OnLevelDisplayClick (Button button)
	{
		_showXp = !_showXp;
		UpdateLevelText ();
	}

	/// <summary>
	/// amount is a change, not a total; the cached value is adjusted and the matching display
	/// redrawn.
	/// </summary>
	private void OnResourceUpdated (string resource, int amount)
	{
		// Events that arrive before the first UpdateAllDisplays are ignored.
		if (_resourceCounts == null) {
			return;
		}

		// A null or empty resource name asks for a full refresh.
		if (string.IsNullOrEmpty (resource)) {
			UpdateAllDisplays ();
			return;
		}

		// Resources the cache does not track are ignored.
		if (!_resourceCounts.ContainsKey (resource)) {
			return;
		}

		int newTotal = _resourceCounts [resource] + amount;
		int max = ResourceManager.GetMaxResource (resource, false, -1);

		// -1 means no cap. Example: coins 900 + 200 with max 1000 is stored as 1000.
		if (max != -1) {
			newTotal = Math.Min (newTotal, max);
		}

		_resourceCounts [resource] = newTotal;

		if (resource == "cash") {
			SetResource (cashText, newTotal);
		} else if (resource == "coins") {
			SetResourceDisplay (coinDisplay, coinMaxDisplay, newTotal, max);
		} else if (resource == "wood") {
			SetResourceDisplay (hardwareDisplay, hardwareMaxDisplay, newTotal, max);
		} else if (resource == "veg") {
			SetResourceDisplay (suppliesDisplay, suppliesMaxDisplay, newTotal, max);
		} else if (resource == "infamy") {
			SetResource (infamyText, newTotal);
		} else if (resource == "xp") {
			UpdateXpDisplay ();
		}
	}

	/// <summary>
	/// REFRESH_DATA rebuilds the bundle lookup; UpdateBundle needs it once a bundle is found, and
	/// Dictionary.Add throws if two displays share a name.
	/// </summary>
	private void OnPromotionUpdate (string id, object data)
	{
		if (id == EventManager.REFRESH_DATA) {
			// Each display is initialised as it is added to the lookup.
			_bundleLookup = new Dictionary<string, BundleDisplay> ();

			foreach (BundleDisplay display in bundleDisplays) {
				display.Initialise ();
				_bundleLookup.Add (display.name, display);
			}	
		} else if (id == EventManager.BUNDLE_EXPIRED) {
			UpdateBundle ();
			UpdatePromotion ();
		} else if (id == EventManager.PROMOTION_APPLIED) {
			UpdatePromotion ();
		}
	}

	/// <summary>
	/// On territory maps every scenario event is ignored.
	/// </summary>
	protected override void OnScenarioEvent (string id, object data)
	{
		if (MapManager.IsTerritoryMap) {
			return;
		}

		if (id == EventManager.SETUP_DATA) {
			Initialise ();
		} else if (id == EventManager.PLAYER_LEVEL_UP) {
			messageDisplay.AddMessage(ScreenMessageType.LEVEL_UP, L.S ("uiMessageLevelUp"), 20, true, true, false);
			UpdateLevel ();
			UpdateXpDisplay ();
		} else if (id == EventManager.SILO_CAPACITY_UPDATED && _isLocalPlayersMap) {
			string resource = (string)data;

			if (resource == "coins") {
				UpdateDisplay(coinDisplay, coinMaxDisplay, resource);
			} else if (resource == "wood") {
				UpdateDisplay(hardwareDisplay, hardwareMaxDisplay, resource);
			} else if (resource == "veg") {
				UpdateDisplay(suppliesDisplay, suppliesMaxDisplay, resource);
			}
		} else if (id == EventManager.POPULATION_UPDATED) {
			// With either slot empty the population is always refreshed; otherwise it is refreshed
			// when either state enables the population setting.
			if (_activeMapState == null || _activeState == null) {
				UpdatePopulationDisplay ();
			} else {
				bool isActive = false;

				if (_activeMapState.IsActive(_activeMapState.population)) {
					isActive = true;
				}

				if (_activeState.IsActive(_activeState.population)) {
					isActive = true;
				}

				if (isActive) {
					UpdatePopulationDisplay ();
				}
			}
		} else if (id == EventManager.ALERT_MODE_CHANGED) {
			UpdateMapState(true);
		} else if (id == EventManager.SHIELD_STATUS_CHANGED) {
			int expiryTime = MapManager.GetShieldTime ();
			SetShieldTime (expiryTime);

			UpdateMapState(true);
		} else if (id == EventManager.FINISH_MAP_TRANSITION) {
			SetMapLoadState ();

			// The post-walkthrough dialog is shown once, on the first own-map load after the
			// walkthrough, and a PlayerPrefs flag stops it repeating.
			if (MapManager.IsLocalPlayersMap () && 
			    !GameManager.IsInWalkthrough () && PlayerPrefs.GetInt ("PostWalkthroughDialog", 0) == 0) {
				PlayerPrefs.SetInt ("PostWalkthroughDialog", 1);
				InterfaceController.PostWalkthrough.gameObject.SetActive (true);
			}
		} else if (id == EventManager.TRAINING_START || id == EventManager.UNIT_TRAINED || id == EventManager.TRAIN_ALL) {
			UpdateTrainAnimation ();

			int trainingCount = UpdateTrainNotificationCount ();

			// The training-complete message appears only when nothing is left training and the
			// trained unit has no grid position (-1, -1).
			if (trainingCount == 0 && id == EventManager.UNIT_TRAINED) {
				PlayerUnitVO unit = (PlayerUnitVO)data;
				
				if (unit.colPosition == -1 && unit.rowPosition == -1) {
					messageDisplay.AddMessage(ScreenMessageType.TRAIN, L.S ("uiMessageTrainingComplete"), 20, true, true, false);
				}
			}
		} else if (id == EventManager.NEW_UNLOCKS_UPDATED) {
			UpdateStoreNotificationCount ();
		} else if (id == "TaskCollected") {
			UpdateMissionNotificationCount ();
		} else if (id == EventManager.WALKTHROUGH_COMPLETE) {
			battleTimer.Visible = true;
			GameManager.UI.UpdateAdvertButton ();
		} else if (id == EventManager.UPGRADE_COMPLETE) {
			UpdateTerritoryControlButton ();
		}
	}

	/// <summary>
	/// Stops the periodic timer when there is no map data or the HUD is hidden; otherwise forwards
	/// the tick to both active states.
	/// </summary>
	protected override void OnTimerUpdate ()
	{
		if (!MapManager.HasMapData () || !IsVisible ()) {
			StopTimer ();
			return;
		}
		
		if (_activeMapState != null) {
			_activeMapState.OnTimerUpdate ();
		}
		
		if (_activeState != null) {
			_activeState.OnTimerUpdate ();
		}
	}

	/// <summary>
	/// The arguments are not read; the mission badge and task message are rebuilt from TaskManager.
	/// </summary>
	private void OnTaskComplete (Task t, SubTask s, int amount)
	{
		int collectibleTask = TaskManager.GetCollectable ();
		SetMissionNotificationCount (collectibleTask);

		if (collectibleTask > 0) {
			missionButtonAnimation.Show();
		}

		List<Task> openTask = TaskManager.GetOpenTasks (1, false);

		if (openTask.Count == 0) {
			messageDisplay.RemoveSingleMessage (ScreenMessageType.TASK);
		} else {
			messageDisplay.SingleMessage(ScreenMessageType.TASK, openTask[0].title, 0, true, false, true, false, false);
		}
	}

	/// <summary>
	/// Shows the ability bar when the local player's avatar is deployed onto another player's map.
	/// </summary>
	private void OnAvatarDeployed (GridObject obj, TeleportType type)
	{
		AvatarObject avatar = obj as AvatarObject;

		if (avatar == null || !avatar.IsLocalPlayers(false) || _isLocalPlayersMap) {
			return;
		}

		if (type == TeleportType.Deploy) {
			GameManager.UI.ShowAbilityBar(true);
		}
	}

	private void OnAvatarKilled (GridObject attacker, GridObject target)
	{
		AvatarObject avatar = target as AvatarObject;

		if (avatar == null || !avatar.IsLocalPlayers(false) || _isLocalPlayersMap) {
			return;
		}

		GameManager.UI.ShowAbilityBar(false);
	}

	/// <summary>
	/// Promotions and bundles are hidden during the walkthrough, an active scenario, alert mode, or
	/// on any map that is not the player's own.
	/// </summary>
	private bool ShouldHidePromotions ()
	{
		if (GameManager.IsInWalkthrough ()) {
			return true;
		}

		if (ScenarioManager.IsActive ()) {
			return true;
		}
		
		if (!MapManager.IsLocalPlayersMap ()) {
			return true;
		}
		
		if (GameManager.IsAlertMode ()) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// A shown bundle takes priority, so the promotion stays hidden while _activeBundle is set.
	/// </summary>
	private void UpdatePromotion ()
	{
		if (_activeBundle != null || ShouldHidePromotions()) {
			promotionDisplay.Hide ();
			return;
		}
		
		PlayerPromoVO promo = GameManager.GetShortestPromotion ();

		promotionDisplay.Show (promo);
	}

	/// <summary>
	/// Keeps one bundle display visible: the one named after the earliest bundle's sku.
	/// </summary>
	private void UpdateBundle () 
	{ 
		// Hiding clears _activeBundle so the next call can pick a bundle again.
		if (_noBundlesLeft || ShouldHidePromotions()) {
			if (_activeBundle != null) {

				_activeBundle.Hide ();
				_activeBundle = null;
			}

			return;
		}

		// A new bundle is looked up only when none is active.
		if (_activeBundle == null) {
			CurrencyItemVO bundle = GameManager.GetEarliestBundle ();

			if (bundle != null && _bundleLookup.ContainsKey(bundle.sku)) {
				_activeBundle = _bundleLookup [bundle.sku];
			}

			// With no matching display every bundle is deactivated and the search is latched off.
			if (_activeBundle == null) {
				HideBundles ();
				_noBundlesLeft = true;
			} else {
				string skuToShow = bundle.sku;

				foreach (BundleDisplay display in bundleDisplays) {
					if (display.name == skuToShow) {
						display.Show();
					} else {
						display.Hide();
					}
				}
			}
		}
	}

	/// <summary>
	/// Deactivates the GameObjects directly rather than calling each display's Hide.
	/// </summary>
	private void HideBundles ()
	{
		foreach (BundleDisplay display in bundleDisplays) {
			display.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Drops the active bundle, clears all screen messages and deactivates both states so the next
	/// map load starts from nothing.
	/// </summary>
	public void OnDisconnect ()
	{
		_activeBundle = null;
		messageDisplay.Clear ();
		SetMapState (ref _activeState, null);
		SetMapState (ref _activeMapState, null);
	}
}
