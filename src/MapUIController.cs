/*
 * Creates, tracks and destroys map overlay widgets parented under this object: health and progress
 * bars, icons, notifications, floating text and a move interface. Each tracked kind sits in its
 * own dictionary keyed by the GridObject it follows, so a target holds at most one of each kind,
 * because Dictionary.Add throws on a duplicate key. Skins come from inspector fields, with bars
 * falling back to defaultBarSkin. With useInternalUpdaters set, each bar receives a closure that
 * reads its source's timers and redraws itself through UpdateBarDisplay. Awake must run before any
 * other member, since it creates the dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class MapUIController : MonoBehaviour {
	/// <summary>
	/// When useInternalUpdaters is false, bars only receive skins here, so their values must be
	/// pushed in through the public UpdateBarDisplay overloads.
	/// </summary>
	[Header("Settings")]
	public bool useInternalUpdaters;

	[Header("UI Bars")]
	public MapBarDisplay healthBar;
	public MapProgressBar progressBar;

	[Header("UI Bar Skins")]
	public MapUISkin defaultBarSkin;
	public MapUISkin playerHealthBarSkin;
	public MapUISkin enemyHealthBarSkin;
	public MapUISkin repairBarSkin;
	public MapUISkin buildBarSkin;
	public MapUISkin upgradeBarSkin;
	public MapUISkin trainingBarSkin;
	public MapUISkin researchBarSkin;
	public MapUISkin respawnBarSkin;
	public MapUISkin disabledBarSkin;
	
	[Header("UI Notifications")]
	public MapNotification avatarNotification;
	public MapNotification crateNotification;
	public MapNotification factoryNotification;
	public MapNotification siloNotification;
	public MapNotification trainNotification;
	public MapNotification unitNotification;

	[Header("UI Notification Skins")]
	public MapUISkin coinNotificationSkin;
	public MapUISkin cashNotificationSkin;
	public MapUISkin hardwareNotificationSkin;
	public MapUISkin supplyNotificationSkin;
	public MapUISkin playerAvatarSkin;
	public MapUISkin enemyAvatarSkin;

	[Header("UI Icons")]
	public MapIcon genericIcon;
	public MapIcon unitLevelIcon;
	public MapObjectUI repairIcon;
	public MapObjectUI deployIcon;
	public MapMoveController moveControl;

	[Header("UI Misc.")]
	public MapFloatingText floatingText;

	/// <summary>
	/// Each dictionary maps a target to its single widget of that kind. Create methods that call
	/// Add throw if the target already has one.
	/// </summary>
	private Dictionary<GridObject, MapBarDisplay> _healthBars;
	private Dictionary<GridObject, MapProgressBar> _progressBars;
	private Dictionary<GridObject, MapIcon> _genericIcons;
	private Dictionary<GridObject, MapIcon> _unitLevelIcons;
	private Dictionary<GridObject, MapObjectUI> _repairIcons;
	private Dictionary<GridObject, MapNotification> _notifications;
	/// <summary>
	/// Factory timers share their keys with _notifications, and DestroyNotification removes both
	/// together.
	/// </summary>
	private Dictionary<GridObject, Timer> _factoryTimers;

	/// <summary>
	/// A single untracked move UI; it is not keyed by target.
	/// </summary>
	private MapMoveController _moveInterface;

	//=============================
	// Primary Methods
	//=============================
	void Awake() {
		// The dictionaries are created here; every other member assumes they exist.
		_healthBars		= new Dictionary<GridObject, MapBarDisplay>();
		_progressBars	= new Dictionary<GridObject, MapProgressBar>();
		_repairIcons	= new Dictionary<GridObject, MapObjectUI>();
		_notifications	= new Dictionary<GridObject, MapNotification>();
		_factoryTimers	= new Dictionary<GridObject, Timer>();
		_genericIcons	= new Dictionary<GridObject, MapIcon>();
		_unitLevelIcons	= new Dictionary<GridObject, MapIcon>();
	}

	//=============================
	// Create & Destroy Methods
	//=============================
	public void RemoveAll() {
		// The null checks skip widgets already destroyed elsewhere, since a destroyed Unity object
		// compares equal to null.
		foreach (MapBarDisplay display in _healthBars.Values) {
			if (display != null) { Destroy(display.gameObject); }
		}

		foreach (MapProgressBar bar in _progressBars.Values) {
			if (bar != null) { Destroy(bar.gameObject); }
		}

		foreach (MapObjectUI icon in _repairIcons.Values) {
			if (icon != null) { Destroy(icon.gameObject); }
		}

		foreach (MapNotification notification in _notifications.Values) {
			if (notification != null) { Destroy(notification.gameObject); }
		}

		// Timers are not Unity objects, so no null check is made. Removing them stops their
		// closures from touching the notifications destroyed just above.
		foreach (Timer timer in _factoryTimers.Values) {
			timer.Remove();
		}

		foreach (MapIcon icon in _genericIcons.Values) {
			if (icon != null) { Destroy(icon.gameObject); }
		}

		foreach (MapIcon icon in _unitLevelIcons.Values) {
			if (icon != null) { Destroy(icon.gameObject); }
		}

		// Clearing happens after the loops, because modifying a dictionary while enumerating it
		// throws.
		_healthBars.Clear();
		_progressBars.Clear();
		_repairIcons.Clear();
		_notifications.Clear();
		_factoryTimers.Clear();
		_genericIcons.Clear();
		_unitLevelIcons.Clear();

		// The move interface is not in any dictionary, so it is torn down separately.
		DestroyMoveInterface();
	}

	/// <summary>
	/// Instantiates the prefab under this transform, keeping its local layout because
	/// worldPositionStays is false.
	/// </summary>
	private T CreateElement<T>(T prefab) where T : MapBaseUI {
		T element = Instantiate(prefab);
		element.transform.SetParent(transform, false);
		return element;
	}

	/// <summary>
	/// A missing key is a no-op. The entry is removed before Destroy, which Unity defers to the end
	/// of the frame.
	/// </summary>
	private void DestroyElement<T>(GridObject target, Dictionary<GridObject, T> list) where T : MapBaseUI{
		if (list.ContainsKey(target)) {
			T element = list[target];
			list.Remove(target);

			Destroy(element.gameObject);
		}
	}

	/// <summary>
	/// Drops only the dictionary entry and leaves the object alone, which suits an element that is
	/// already going away. Only the four listed types are matched; any other T, including MapIcon,
	/// changes nothing, and _factoryTimers is untouched.
	/// </summary>
	public void OnDestroyElement<T>(GridObject target) where T : MapBaseUI {
		if (typeof(T) == typeof(MapProgressBar)) {
			if (_progressBars.ContainsKey(target)) {
				_progressBars.Remove(target);
			}
		} else if (typeof(T) == typeof(MapBarDisplay)) {
			if (_healthBars.ContainsKey(target)) {
				_healthBars.Remove(target);
			}
		} else if (typeof(T) == typeof(MapNotification)) {
			if (_notifications.ContainsKey(target)) {
				_notifications.Remove(target);
			}
		} else if (typeof(T) == typeof(MapObjectUI)) {
			if (_repairIcons.ContainsKey(target)) {
				_repairIcons.Remove(target);
			}
		}
	}

	//=============================
	// Main
	//=============================
	public void CreateDeployIcon(GridObject target) {
		// The deploy icon is not stored in any dictionary, so RemoveAll leaves it in place.
		MapObjectUI icon = CreateElement<MapObjectUI>(deployIcon);
		icon.Initialise(target);
	}

	public bool HasRepairIcon(GridObject target) {
		return _repairIcons.ContainsKey(target);
	}

	public void CreateRepairIcon(GridObject target) {
		MapObjectUI icon = CreateElement<MapObjectUI>(repairIcon);
		icon.Initialise(target);

		// Add throws if the target already has a repair icon, so check HasRepairIcon first.
		_repairIcons.Add(target, icon);
	}

	public void DestroyRepairIcon(GridObject target) {
		DestroyElement<MapObjectUI>(target, _repairIcons);
	}

	/// <summary>
	/// An existing level icon is reused by swapping its sprite. Otherwise one is created, but a
	/// null sprite creates and stores nothing.
	/// </summary>
	public void CreateUnitLevelIcon(GridObject target, Sprite icon) {
		if (_unitLevelIcons.ContainsKey(target)) { 
			MapIcon levelIcon = _unitLevelIcons[target];
			levelIcon.SetSprite(icon);
		} else {
			MapIcon levelIcon = CreateIcon(target, icon, unitLevelIcon);
			
			if (levelIcon != null) {
				_unitLevelIcons.Add(target, levelIcon);
			}
		}
	}

	public void DestroyUnitLevelIcon(GridObject target) {
		DestroyElement<MapIcon>(target, _unitLevelIcons);
	}

	public void CreateGenericIcon(GridObject target, Sprite icon) {
		// Unlike the unit level icon, there is no reuse here; a second call for the same target
		// reaches Add with a duplicate key.
		MapIcon mapIcon = CreateIcon(target, icon, genericIcon);
		
		if (mapIcon != null) {
			_genericIcons.Add(target, mapIcon);
		}
	}

	public void DestroyGenericIcon(GridObject target) {
		DestroyElement<MapIcon>(target, _genericIcons);
	}

	/// <summary>
	/// Returns null without instantiating when the target or sprite is null, and callers store only
	/// non-null results.
	/// </summary>
	private MapIcon CreateIcon(GridObject target, Sprite icon, MapIcon prefab) {
		//Do not create if target doesn't exist or the built icon doesn't exist
		if (target == null || icon == null) { return null; }

		MapIcon mapIcon = CreateElement<MapIcon>(prefab);
		mapIcon.SetSprite(icon);
		mapIcon.Initialise(target);

		return mapIcon;
	}	

	public bool HasNotification(GridObject target) {
		// GetNotification also prunes entries whose object was destroyed.
		return GetNotification(target) != null;
	}

	public void ShowNotification(GridObject target) {
		MapNotification target_notification = GetNotification(target);
		if (target_notification != null) {
			target_notification.Show();
		}
	}

	public void HideNotification(GridObject target) {
		MapNotification target_notification = GetNotification(target);
		if (target_notification != null) {
			target_notification.Hide();
		}
	}

	public void DestroyNotification(GridObject target) {
		// The timer is removed first so no further tick touches the notification being destroyed.
		if (_factoryTimers.ContainsKey(target)) {
			Timer timer = _factoryTimers[target];
			_factoryTimers.Remove(target);
			timer.Remove();
		}

		DestroyElement<MapNotification>(target, _notifications);
	}

	/// <summary>
	/// Titles with the player's name, shows a score as text, and picks the skin by whether the
	/// avatar is in the local alliance.
	/// </summary>
	public void CreateAvatarNotification(AvatarObject target) {
		MapNotification notification = CreateNotification(target, avatarNotification);
		notification.SetTitle(target.GetPlayerName());
		// The score is the avatar owner's: the local player's own, an invader's from its invasion,
		// else the map owner's.
		PlayerAttackInfoVO invader = MapManager.ThisMap.GetInvader(target.GetPlayerId());
		int score = target.IsLocalPlayers() ? GameManager.RefreshData.playerData.totalScorePoints
			: (invader != null ? invader.totalScorePoints : MapManager.ThisMap.totalScorePoints);
		notification.SetText(score.ToString());

		MapUISkin tempSkin = target.IsInLocalAlliance() ? playerAvatarSkin : enemyAvatarSkin;
		notification.SetSkin(tempSkin);
	}

	public void CreateUnitNotification(UnitObject target) {
		MapNotification notification = CreateNotification(target, unitNotification);
		notification.SetTitle(target.GetPlayerName());

		// UILifeTime is optional. When it is present, expiry goes through DestroyNotification so
		// the dictionary entry is dropped as well.
		UILifeTime tempTimer = notification.GetComponent<UILifeTime>();
		if (tempTimer != null) {
			tempTimer.onDeath = () => {
				DestroyNotification(target);
			};
		}
	}

	public void CreateCrateNotification(CrateObject target) {
		MapNotification notification;
		
		// With no crate prefab assigned, the silo prefab is used with the cash skin.
		if (crateNotification == null) {
			notification = CreateNotification(target, siloNotification);
			SetNotificationSkin(notification, "cash");
		} else {
			notification = CreateNotification(target, crateNotification);
		}

		UnityEngine.UI.Button button = notification.GetComponent<UnityEngine.UI.Button>();
		if (button != null) {
			// A tap pre-selects the crate only when ScenarioManager allows selecting it.
			UIManager.SetOnClick("CrateCollectIcon", button, (UnityEngine.UI.Button b) => {
				if (ScenarioManager.CanSelect(target)) {
					target.OnPreSelect();
				}
			});
		}
	}
	
	public void CreateFactoryNotification(FactoryObject target) {
		MapNotification notification = CreateNotification(target, factoryNotification);
		SetNotificationSkin(notification, target.CoreFactory.producedResource);

		UnityEngine.UI.Button button = notification.GetComponent<UnityEngine.UI.Button>();
		UIManager.SetOnClick("FactoryCollectIcon", button, (UnityEngine.UI.Button b) => {
			
			if (ScenarioManager.CanSelect(target)) {
				ActionManager.DoRequestFactoryCollect(target);
				// The icon is hidden as soon as collection is requested. The timer below keeps
				// recomputing its visibility on each tick.
				notification.Hide();
			}			
		});

		// Polls at the HUD's update interval. The icon is active only while the factory is ready
		// to collect and its icon isn't hidden, and the amount text is refreshed each time. The
		// timer is removed by DestroyNotification or RemoveAll.
		Timer timer = new Timer(InterfaceController.HUD.updateInterval, -1, () => {
			notification.gameObject.SetActive(!target.CollectIconHidden() && target.ReadyToCollect(false));
			notification.SetText(target.GetProduceAmount(-1).ToString());
		}, TimerType.FIXED);
		_factoryTimers.Add(target, timer);
	}

	public void CreateSiloNotification(SiloObject target) {
		MapNotification notification = CreateNotification(target, siloNotification);
		SetNotificationSkin(notification, target.CoreSilo.resource);
	}

	public void CreateTrainNotification(GridObject target) {
		// Without a train prefab nothing is created.
		if (trainNotification != null) {
			CreateNotification(target, trainNotification);
		}
	}

	/// <summary>
	/// All notification kinds share one dictionary, so a target can have only one notification of
	/// any kind; a second Add throws.
	/// </summary>
	private MapNotification CreateNotification(GridObject target, MapNotification prefab) {
		MapNotification notification = CreateElement<MapNotification>(prefab);
		notification.Initialise(target);

		_notifications.Add(target, notification);

		return notification;
	}

	/// <summary>
	/// Maps a resource key to a skin: "wood" to the hardware skin, "veg" to the supply skin. An
	/// unknown key passes null to SetSkin.
	/// </summary>
	private void SetNotificationSkin(MapNotification notification, string type) {
		MapUISkin tempSkin = null;

		if (type == "coins") {
			tempSkin = coinNotificationSkin;
		} else if (type == "cash") {
			tempSkin = cashNotificationSkin;
		} else if (type == "wood") {
			tempSkin = hardwareNotificationSkin;
		} else if (type == "veg") {
			tempSkin = supplyNotificationSkin;
		}

		notification.SetSkin(tempSkin);
	}

	/// <summary>
	/// An entry whose widget was destroyed elsewhere compares equal to null. It is removed here and
	/// the lookup returns null.
	/// </summary>
	private MapNotification GetNotification(GridObject target) {
		if (_notifications.ContainsKey(target)) {
			MapNotification notification = _notifications[target];
			if (notification == null) {
				_notifications.Remove(target);
			} else {
				return notification;
			}
		}
		return null;
	}

	public void CreateMoveInterface(GridObject obj, bool showAll) {
		// Only one move interface is held. Creating another overwrites the field without
		// destroying the old one, so call DestroyMoveInterface first.
		_moveInterface = CreateElement<MapMoveController>(moveControl);
		_moveInterface.Initialise(obj, showAll);
	}

	public void DestroyMoveInterface() {
		if (_moveInterface != null) {
			Destroy(_moveInterface.gameObject);
		}
	}

	public void UpdateMoveInterface() {
		if (_moveInterface != null) {
			_moveInterface.UpdateState();
		}
	}

	/// <summary>
	/// Converts a timer category to a bar type. CONTRIBUTOR becomes DISABLED, and any unlisted
	/// category falls back to BUILD.
	/// </summary>
	public MapBarType GetBarType(TimeProgressType type) {
		MapBarType ret = MapBarType.BUILD;

		switch(type) {
			case TimeProgressType.AVATAR:	 {ret = MapBarType.RESPAWN; break;}
			case TimeProgressType.CONTRIBUTOR: {ret = MapBarType.DISABLED; break;}
			case TimeProgressType.REPAIR:	 {ret = MapBarType.REPAIR; break;}
			case TimeProgressType.RESEARCH:	 {ret = MapBarType.RESEARCH; break;}
			case TimeProgressType.TRAIN:	 {ret = MapBarType.TRAIN; break;}
			case TimeProgressType.UPGRADE:	 {ret = MapBarType.UPGRADE; break;}
		}

		return ret;
	}

	public void CreateBar(GridObject target, MapBarType type) {
		// Health bars are kept apart from every other type, which all share _progressBars. A
		// target therefore has at most one progress bar, and UpdateBarType switches what it shows.
		if (type == MapBarType.HEALTH) {
			MapBarDisplay display = CreateElement<MapBarDisplay>(healthBar);
			display.Initialise(target);
			// Names the object after the target. For example, a core name "Wall" gives
			// "Wall::HEALTH".
			display.name = target.GetCoreName() + "::" + type;
			SetHealthUpdater(target, display);
			_healthBars.Add(target, display);
		} else {
			MapProgressBar bar = CreateElement<MapProgressBar>(progressBar);
			bar.Initialise(target);
			SetBarUpdateMethod(target, bar, type);
			_progressBars.Add(target, bar);
		}		
	}

	public void DestroyBar(GridObject target, MapBarType type = MapBarType.ANY) {
		// The zero enum value clears both kinds, HEALTH clears only the health bar, and any other
		// type clears the target's single progress bar.
		if (type == 0) {
			DestroyElement<MapBarDisplay>(target, _healthBars);
			DestroyElement<MapProgressBar>(target, _progressBars);
		} else if (type == MapBarType.HEALTH) {
			DestroyElement<MapBarDisplay>(target, _healthBars);
		} else {
			DestroyElement<MapProgressBar>(target, _progressBars);
		}
	}

	public void ShowBar(GridObject target, MapBarType type) {
		MapBarDisplay display = GetBar(target, type);

		if (display != null) {
			display.Show();
		}
	}

	public void HideBar(GridObject target, MapBarType type) {
		MapBarDisplay display = GetBar(target, type);

		if (display != null) {
			display.Hide();
		}
	}

	public bool HasBar(GridObject target, MapBarType type) {
		return GetBar(target, type) != null;
	}

	/// <summary>
	/// Type only separates health from progress. Any non-HEALTH type, including ANY, returns the
	/// progress bar, and a missing bar gives null.
	/// </summary>
	private MapBarDisplay GetBar(GridObject target, MapBarType type) {
		if (type == MapBarType.HEALTH) {
			if (_healthBars.ContainsKey(target)) {
				return _healthBars[target];
			}
		} else {
			if (_progressBars.ContainsKey(target)) {
				return _progressBars[target];
			}
		}

		return null;
	}

	/// <summary>
	/// The as-cast yields a MapProgressBar only for a progress bar; with the default ANY the
	/// progress bar is looked up.
	/// </summary>
	public void UpdateBarDisplay(GridObject target, int maxValue, int currentValue, MapBarType type = MapBarType.ANY) {
		MapProgressBar bar = GetBar(target, type) as MapProgressBar;
		UpdateBarDisplay(bar, maxValue, currentValue);
	}

	/// <summary>
	/// Sets only the scale, with no null check, so a bar of that kind must already exist for the
	/// target.
	/// </summary>
	public void UpdateBarDisplay(GridObject target, float percentage, MapBarType type = MapBarType.ANY) {
		MapBarDisplay bar = GetBar(target, type);
		bar.SetScale(percentage);
	}

	/// <summary>
	/// current is the time remaining, and the scale is the fraction elapsed.
	/// </summary>
	private void UpdateBarDisplay(MapProgressBar bar, int max, int current) {
		string timeLeft = GameUtil.GetTimeLeftText(current);
		bar.SetText(timeLeft);

		// For example, max 60 and current 15 give (60-15)/60 = 0.75. With max 0 the float division
		// yields a non-finite value rather than throwing.
		float perentage = (float)(max - current) / (float)max;
		bar.SetScale(perentage);
	}

	/// <summary>
	/// Rebinds the skin and updater of an existing progress bar to a new type without recreating
	/// it.
	/// </summary>
	public void UpdateBarType(GridObject target, MapBarType type) {
		MapProgressBar bar = GetBar(target, type) as MapProgressBar;
		SetBarUpdateMethod(target, bar, type);
	}

	/// <summary>
	/// HEALTH, ANY and any unlisted type leave the bar unchanged.
	/// </summary>
	private void SetBarUpdateMethod(GridObject target, MapProgressBar bar, MapBarType type) {
		switch(type) {
			case MapBarType.REPAIR:		{ SetRepairUpdater(target, bar); break; }
			case MapBarType.BUILD:		{ SetBuildUpdater(target, bar); break; }
			case MapBarType.UPGRADE:	{ SetUpgradeUpdater(target, bar); break; }
			case MapBarType.RESPAWN:	{ SetRespawnUpdater(target, bar); break; }
			case MapBarType.DISABLED:	{ SetDisabledUpdater(target, bar); break; }
			case MapBarType.TRAIN:		{ SetTrainUpdater(target, bar); break; }
			case MapBarType.RESEARCH:	{ SetResearchUpdater(target, bar); break; }
		}
	}

	private void SetHealthUpdater(GridObject target, MapBarDisplay bar) {
		// The skin depends on whether the target belongs to the local player, and a null choice
		// falls back to defaultBarSkin.
		MapUISkin tempSkin = target.IsLocalPlayers() ? playerHealthBarSkin : enemyHealthBarSkin;
		if (tempSkin == null) { tempSkin = defaultBarSkin; }
		bar.SetSkin(tempSkin);
		
		if (useInternalUpdaters) {
			// The closure reads health on every call. For example, 30 of 120 scales the bar to
			// 0.25. It always returns 0.
			bar.SetUpdateMethod (	
				() => {
					float prog = (float)target.GetHealth() / (float)target.GetMaxHealth();
					bar.SetScale(prog);
					return 0;
				}
			);
		}
	}

	private void SetRepairUpdater(GridObject target, MapProgressBar bar) {
		MapUISkin tempSkin = (repairBarSkin == null) ? defaultBarSkin : repairBarSkin;
		bar.SetSkin(tempSkin);

		if (useInternalUpdaters) {
			// The as-cast assumes the target is a RepairableObject. The closure redraws the bar
			// and returns the remaining repair time.
			RepairableObject repairable = target as RepairableObject;

			bar.SetUpdateMethod (	
				() => {
					int current = repairable.RepairTime();
					int max = repairable.MaxRepairTime();
					UpdateBarDisplay(bar, max, current);
					return current;
				}
			);
		}
	}

	private void SetBuildUpdater(GridObject target, MapProgressBar bar) {
		MapUISkin tempSkin = (buildBarSkin == null) ? defaultBarSkin : buildBarSkin;
		bar.SetSkin(tempSkin);
		
		if (useInternalUpdaters) {
			BuildableObject buildable = target as BuildableObject;

			bar.SetUpdateMethod (	
				() => {
					int current = buildable.BuildTime();
					int max		= buildable.MaxBuildTime();
					UpdateBarDisplay(bar, max, current);
					return current;
				}
			);
		}
	}

	private void SetUpgradeUpdater(GridObject target, MapProgressBar bar) {
		MapUISkin tempSkin = upgradeBarSkin == null ? defaultBarSkin : upgradeBarSkin;
		bar.SetSkin(tempSkin);
		
		if (useInternalUpdaters) {
			UpgradableObject upgradeable = target as UpgradableObject;

			bar.SetUpdateMethod (	
				() => {
					int current = upgradeable.UpgradeTime();
					int max 	= upgradeable.TimeToUpgrade();
					UpdateBarDisplay(bar, max, current);					
					return current;
				}
			);
		}
	}

	/// <summary>
	/// Only the skin is set; no update method is assigned, so this bar's values come only from
	/// UpdateBarDisplay calls.
	/// </summary>
	private void SetRespawnUpdater(GridObject target, MapProgressBar bar) {
		MapUISkin tempSkin = respawnBarSkin == null ? defaultBarSkin : respawnBarSkin;
		bar.SetSkin(tempSkin);

		if (useInternalUpdaters) {

		}
	}

	private void SetDisabledUpdater(GridObject target, MapProgressBar bar) {
		MapUISkin tempSkin = disabledBarSkin == null ? defaultBarSkin : disabledBarSkin;
		bar.SetSkin(tempSkin);

		if (useInternalUpdaters) {
			// A null method clears any closure left from a previous type, such as after
			// UpdateBarType switches a bar to DISABLED.
			bar.SetUpdateMethod(null);
		}
	}

	private void SetTrainUpdater(GridObject target, MapProgressBar bar) {
		MapUISkin tempSkin = trainingBarSkin == null ? defaultBarSkin : trainingBarSkin;
		bar.SetSkin(tempSkin);

		if (useInternalUpdaters) {
			bar.SetUpdateMethod (
				() => {
					// The target is ignored: remaining time is the global final train time minus
					// now, against the global duration.
					int current = GameManager.GetFinalTrainTime() - GameManager.GetTime();
					int max = GameManager.GetFinalTrainDuration();
					UpdateBarDisplay(bar, max, current);

					return current;
				}
			);
		}
	}

	private void SetResearchUpdater(GridObject target, MapProgressBar bar) {
		MapUISkin tempSkin = researchBarSkin == null ? defaultBarSkin : researchBarSkin;
		bar.SetSkin(tempSkin);

		if (useInternalUpdaters) {
			// The research data object is fetched once, when the updater is bound. The closure
			// then reads that same object's remaining time on every call.
			PlayerUnitLevelVO reData = GameManager.GetResearchData();

			bar.SetUpdateMethod (
				() => {
					int current = reData.GetTimeLeft();
					int max = reData.researchTime;
					UpdateBarDisplay(bar, max, current);

					return current;
				}
			);
		}
	}

	/// <summary>
	/// Shows "+" and the amount, so 25 becomes "+25", styled by the resource key. An unknown key
	/// leaves the text as Initialise set it.
	/// </summary>
	public MapFloatingText AddFloatingText(string resource, int amount) {
		MapFloatingText text = CreateElement<MapFloatingText>(floatingText);
		text.Initialise();

		string display = "+" + amount.ToString();

		if (resource == "cash") {
			text.Set(display, text.cash);
		} else if (resource == "coins") {
			text.Set(display, text.coins);
		} else if (resource == "wood") {
			text.Set(display, text.hardware);
		} else if (resource == "veg") {
			text.Set(display, text.supplies);
		} else if (resource == "xp") {
			text.Set(display, text.xp);
		} else if (resource == "medal") {
			text.Set(display, text.medalGained);
		} else if (resource == "battleTime") {
			text.Set(display, text.timeGained);
		}

		return text;
	}

	/// <summary>
	/// Shows arbitrary text in the given colour, with no resource lookup.
	/// </summary>
	public MapFloatingText AddFloatingText(string text, Color colour) {
		MapFloatingText floatText = CreateElement<MapFloatingText>(floatingText);
		floatText.Initialise();
		floatText.Set(text, colour);

		return floatText;
	}
}
