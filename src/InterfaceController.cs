using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using modernwar.ui.dialog.battle;

/// <summary>
/// Root of the interface, made by GameSettings from its prefab. The HUDs and dialogs are children
/// of the prefab: each is wired in a field, or else found once among the children by its type.
/// Popups made from the popup prefabs are listed here while they show. The sprite look-ups read
/// the prefab's sprite lists (named sprites are found by name). The bottom bars listed here are
/// given to the bottom bar controller, which shows the bar of each object selected; an object
/// being placed or moved shows the move buttons.
/// </summary>
public class InterfaceController : MonoBehaviour
{
	[Serializable]
	public class ResourceSpriteKV
	{
		public string resource;
		public Sprite small;
		public Sprite large;
	}

	[Serializable]
	public class LevelIconKV
	{
		public string type;
		public Sprite[] icons = new Sprite[0];
	}

	[Serializable]
	public class BottomBarKV
	{
		public BottomBarType type;
		public BottomBarBase prefab;
	}

	[Serializable]
	public class ClanRegionKV
	{
		public string id;
		public Sprite icon;
	}

	[Header("HUD")]
	public MainHUD hud;
	public TerritoryHUD territoryHud;
	public MapUIController map;
	public BottomBarController bottomBar;
	public AttackBufferCore attackBuffer;
	public DefendBuffer defendBuffer;
	public WalkthroughUIController walkthrough;
	public ConsoleWindow console;
	public BottomBarKV[] bottomBars = new BottomBarKV[0];

	[Header("Dialogs")]
	public DialogAbilities abilities;
	public DialogAttackLog attackLog;
	public DialogAttackRepelled attackRepelled;
	public DialogAvatarSettings avatarSettings;
	public DialogBattle battle;
	public DialogBattleMenu battleMenu;
	public DialogBattleSummary battleVictory;
	public DialogBattleSummary battleDefeat;
	public DialogBattleSummaryCash battleSummaryCash;
	public DialogBuildSlots buildSlots;
	public DialogBundleOffer bundleOffer;
	public DialogClanInfo clanInfo;
	public DialogConfirmation confirmAction;
	public DialogExtendSinglePlayer extendTime;
	public DialogJoinClan joinClan;
	public DialogLeaderboard leaderboard;
	public DialogLoading loading;
	public DialogMissions missions;
	public DialogNameAvatar nameAvatar;
	public DialogNews news;
	public DialogObjectInfo objectInfo;
	public DialogPostVideoAd postVideoAd;
	public DialogPreVideoAd preVideoAd;
	public DialogBaseUI postWalkthrough;
	public DialogPurchase purchase;
	public DialogPurchaseConfirm purchaseConfirm;
	public DialogReconnecting reconnecting;
	public DialogRepairAll repairAll;
	public DialogSettings settings;
	public DialogStore store;
	public DialogTerritoryControl territoryControl;
	public DialogTerritoryInfo territoryInfo;
	public DialogTerritorySummary territorySummary;
	public DialogTraining training;
	public DialogTransition transition;
	public DialogUnitInfo unitInfo;
	public DialogUnitUnlocked unitUnlocked;
	public DialogUpgradeItem upgradeItem;
	public DialogUpgradeUnit upgradeUnit;

	[Header("Popup Prefabs")]
	public DialogGeneric prefabGenericDialog;
	public DialogFinishBuild prefabFinishBuild;
	public DialogMoreResource prefabMoreResource;
	public DialogStartMission prefabStartMission;

	[Header("Alliances & Clans")]
	public AllianceInfo[] allianceData = new AllianceInfo[0];
	public Sprite[] clanIcons = new Sprite[0];
	public ClanRegionKV[] clanRegions = new ClanRegionKV[0];

	[Header("Sprites")]
	public ResourceSpriteKV[] resourceSprites = new ResourceSpriteKV[0];
	public Sprite[] portraits = new Sprite[0];
	public Sprite[] avatarHeads = new Sprite[0];
	public Sprite[] buildingImages = new Sprite[0];
	public Sprite[] abilityImages = new Sprite[0];
	public Sprite[] equipmentImages = new Sprite[0];
	public Sprite[] newsImages = new Sprite[0];
	public Sprite[] images = new Sprite[0];
	/// <summary>
	/// Indexed by star type.
	/// </summary>
	public Sprite[] medalImages = new Sprite[0];
	public LevelIconKV[] objectLevelIcons = new LevelIconKV[0];

	private static InterfaceController _instance;
	private bool _initialized;
	private List<DialogPopup> _popups = new List<DialogPopup>();

	/// <summary>
	/// Set in Awake; before that the scene is searched on each call.
	/// </summary>
	public static InterfaceController Instance
	{
		get
		{
			if (_instance == null)
				return FindObjectOfType<InterfaceController>();

			return _instance;
		}
	}

	/// <summary>
	/// True once the controller has started, so every dialog has run its Awake.
	/// </summary>
	public static bool HasInitialized()
	{
		return _instance != null && _instance._initialized;
	}

	void Awake()
	{
		_instance = this;
		EventManager.event_ObjectSelected += OnObjectSelected;
		EventManager.event_PlaceModeBegin += OnPlaceModeBegin;
	}

	void Start()
	{
		foreach (BottomBarKV bar in bottomBars)
			BottomBar.AddType(bar.type, bar.prefab);

		_initialized = true;
	}

	void OnDestroy()
	{
		EventManager.event_ObjectSelected -= OnObjectSelected;
		EventManager.event_PlaceModeBegin -= OnPlaceModeBegin;
	}

	/// <summary>
	/// A selected object shows its bottom bar, unless a scenario holds it back.
	/// </summary>
	private void OnObjectSelected(GridObject gridObject)
	{
		if (ScenarioManager.CanShowBottomBar(gridObject))
			GameManager.UI.ShowBottomBar(gridObject);
	}

	/// <summary>
	/// A new object being placed shows the confirm, cancel and rotate buttons.
	/// </summary>
	private void OnPlaceModeBegin(GridObject gridObject)
	{
		GameManager.UI.ShowMoveMode(gridObject, true);
	}

	/// <summary>
	/// The wired field, else the first child with that component (inactive ones included), kept.
	/// </summary>
	private static T Find<T>(ref T field) where T : Component
	{
		if (field == null)
			field = Instance.GetComponentInChildren<T>(true);

		return field;
	}

	#region HUD & Dialogs

	public static MainHUD HUD { get { return Find(ref Instance.hud); } }
	public static TerritoryHUD TerritoryHUD { get { return Find(ref Instance.territoryHud); } }
	public static MapUIController Map { get { return Find(ref Instance.map); } }
	public static BottomBarController BottomBar { get { return Find(ref Instance.bottomBar); } }
	public static AttackBufferCore AttackBuffer { get { return Find(ref Instance.attackBuffer); } }
	public static DefendBuffer DefendBuffer { get { return Find(ref Instance.defendBuffer); } }
	public static WalkthroughUIController Walkthrough { get { return Find(ref Instance.walkthrough); } }
	public static ConsoleWindow Console { get { return Find(ref Instance.console); } }

	public static DialogAbilities Abilities { get { return Find(ref Instance.abilities); } }
	public static DialogAttackLog AttackLog { get { return Find(ref Instance.attackLog); } }
	public static DialogAttackRepelled AttackRepelled { get { return Find(ref Instance.attackRepelled); } }
	public static DialogAvatarSettings AvatarSettings { get { return Find(ref Instance.avatarSettings); } }
	public static DialogBattle Battle { get { return Find(ref Instance.battle); } }
	public static DialogBattleMenu BattleMenu { get { return Find(ref Instance.battleMenu); } }
	/// <summary>
	/// Victory and defeat are two instances of one dialog type, so both must be wired.
	/// </summary>
	public static DialogBattleSummary BattleVictory { get { return Instance.battleVictory; } }
	public static DialogBattleSummary BattleDefeat { get { return Instance.battleDefeat; } }
	public static DialogBattleSummaryCash BattleSummaryCash { get { return Find(ref Instance.battleSummaryCash); } }
	public static DialogBuildSlots BuildSlots { get { return Find(ref Instance.buildSlots); } }
	public static DialogBundleOffer BundleOffer { get { return Find(ref Instance.bundleOffer); } }
	public static DialogClanInfo ClanInfo { get { return Find(ref Instance.clanInfo); } }
	public static DialogConfirmation ConfirmAction { get { return Find(ref Instance.confirmAction); } }
	public static DialogExtendSinglePlayer ExtendTime { get { return Find(ref Instance.extendTime); } }
	public static DialogJoinClan JoinClan { get { return Find(ref Instance.joinClan); } }
	public static DialogLeaderboard Leaderboard { get { return Find(ref Instance.leaderboard); } }
	public static DialogLoading Loading { get { return Find(ref Instance.loading); } }
	public static DialogMissions Missions { get { return Find(ref Instance.missions); } }
	public static DialogNameAvatar NameAvatar { get { return Find(ref Instance.nameAvatar); } }
	public static DialogNews News { get { return Find(ref Instance.news); } }
	public static DialogObjectInfo ObjectInfo { get { return Find(ref Instance.objectInfo); } }
	public static DialogPostVideoAd PostVideoAd { get { return Find(ref Instance.postVideoAd); } }
	public static DialogPreVideoAd PreVideoAd { get { return Find(ref Instance.preVideoAd); } }
	/// <summary>
	/// A plain panel, so it must be wired.
	/// </summary>
	public static DialogBaseUI PostWalkthrough { get { return Instance.postWalkthrough; } }
	public static DialogPurchase Purchase { get { return Find(ref Instance.purchase); } }
	public static DialogPurchaseConfirm PurchaseConfirm { get { return Find(ref Instance.purchaseConfirm); } }
	public static DialogReconnecting Reconnecting { get { return Find(ref Instance.reconnecting); } }
	public static DialogRepairAll RepairAll { get { return Find(ref Instance.repairAll); } }
	public static DialogSettings Settings { get { return Find(ref Instance.settings); } }
	public static DialogStore Store { get { return Find(ref Instance.store); } }
	public static DialogTerritoryControl TerritoryControl { get { return Find(ref Instance.territoryControl); } }
	public static DialogTerritoryInfo TerritoryInfo { get { return Find(ref Instance.territoryInfo); } }
	public static DialogTerritorySummary TerritorySummary { get { return Find(ref Instance.territorySummary); } }
	public static DialogTraining Training { get { return Find(ref Instance.training); } }
	public static DialogTransition Transition { get { return Find(ref Instance.transition); } }
	public static DialogUnitInfo UnitInfo { get { return Find(ref Instance.unitInfo); } }
	public static DialogUnitUnlocked UnitUnlocked { get { return Find(ref Instance.unitUnlocked); } }
	public static DialogUpgradeItem UpgradeItem { get { return Find(ref Instance.upgradeItem); } }
	public static DialogUpgradeUnit UpgradeUnit { get { return Find(ref Instance.upgradeUnit); } }

	public static AllianceInfo[] AllianceData { get { return Instance.allianceData; } }

	/// <summary>
	/// Whether the pointer is over the interface.
	/// </summary>
	public static bool IsHovering()
	{
		return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
	}

	/// <summary>
	/// Sets the line below the main text of the loading screen.
	/// </summary>
	public void SetScreenMessage(string text)
	{
		Loading.tipOfDayText.text = text;
	}

	/// <summary>
	/// Shows the localised battle message of that type (e.g. "attackImminent") in the HUD.
	/// </summary>
	public void ShowBattleMessage(string type)
	{
		HUD.messageDisplay.AddMessage(ScreenMessageType.ATTACK, L.S(type), 5, true, true, true);
	}

	#endregion

	#region Popups

	/// <summary>
	/// Shows a popup: it is placed under the controller and listed until RemovePopup.
	/// </summary>
	public void AddPopup(DialogPopup popup)
	{
		if (!_popups.Contains(popup))
			_popups.Add(popup);

		popup.transform.SetParent(transform, false);
		popup.gameObject.SetActive(true);
	}

	/// <summary>
	/// Takes a popup off the list and destroys it.
	/// </summary>
	public void RemovePopup(DialogPopup popup)
	{
		_popups.Remove(popup);
		Destroy(popup.gameObject);
	}

	/// <summary>
	/// Whether a showing popup must be answered before another may show.
	/// </summary>
	public bool HasDecision()
	{
		foreach (DialogPopup popup in _popups)
		{
			if (popup != null && popup.MustDecide())
				return true;
		}

		return false;
	}

	public bool IsShowingPopup(string id)
	{
		foreach (DialogPopup popup in _popups)
		{
			if (popup != null && popup.IsUniqueId(id))
				return true;
		}

		return false;
	}

	#endregion

	#region Sprites

	private static Sprite FindSprite(Sprite[] sprites, string name)
	{
		foreach (Sprite sprite in sprites)
		{
			if (sprite != null && sprite.name == name)
				return sprite;
		}

		return null;
	}

	private static ResourceSpriteKV FindResource(string resource)
	{
		foreach (ResourceSpriteKV kv in Instance.resourceSprites)
		{
			if (kv.resource == resource)
				return kv;
		}

		return null;
	}

	public static Sprite GetResourceSmall(string resource)
	{
		ResourceSpriteKV kv = FindResource(resource);
		return kv != null ? kv.small : null;
	}

	public static Sprite GetResourceLarge(string resource)
	{
		ResourceSpriteKV kv = FindResource(resource);
		return kv != null ? kv.large : null;
	}

	public static Sprite GetPortrait(string name)
	{
		return FindSprite(Instance.portraits, name);
	}

	public static Sprite GetAvatarHead(string name)
	{
		return FindSprite(Instance.avatarHeads, name);
	}

	public static Sprite GetBuildingImage(string name)
	{
		return FindSprite(Instance.buildingImages, name);
	}

	/// <summary>
	/// With warnIfMissing, an unknown name is logged.
	/// </summary>
	public static Sprite GetAbilityImage(string name, bool warnIfMissing = true)
	{
		Sprite sprite = FindSprite(Instance.abilityImages, name);

		if (sprite == null && warnIfMissing)
			DBG.Warning("InterfaceController::GetAbilityImage", "No ability image named " + name);

		return sprite;
	}

	public static Sprite GetEquipmentImage(string name)
	{
		return FindSprite(Instance.equipmentImages, name);
	}

	public static Sprite GetNewsImage(string name)
	{
		return FindSprite(Instance.newsImages, name);
	}

	public static Sprite GetImage(string name)
	{
		return FindSprite(Instance.images, name);
	}

	public static Sprite GetMedalImage(int starType)
	{
		Sprite[] medals = Instance.medalImages;
		return starType >= 0 && starType < medals.Length ? medals[starType] : null;
	}

	/// <summary>
	/// The icon for a level of an object type; levels start at 1 and those past the last icon
	/// show the last.
	/// </summary>
	public static Sprite GetObjectLevelIcon(string type, int level)
	{
		foreach (LevelIconKV kv in Instance.objectLevelIcons)
		{
			if (kv.type == type && kv.icons.Length > 0)
				return kv.icons[Mathf.Clamp(level - 1, 0, kv.icons.Length - 1)];
		}

		return null;
	}

	public static Sprite GetClanImage(int index)
	{
		Sprite[] icons = Instance.clanIcons;
		return index >= 0 && index < icons.Length ? icons[index] : null;
	}

	public static List<string> GetClanRegionList()
	{
		List<string> ids = new List<string>();

		foreach (ClanRegionKV region in Instance.clanRegions)
			ids.Add(region.id);

		return ids;
	}

	public static Sprite GetClanRegionIcon(string id)
	{
		foreach (ClanRegionKV region in Instance.clanRegions)
		{
			if (region.id == id)
				return region.icon;
		}

		return null;
	}

	/// <summary>
	/// The alliance with that id, or null.
	/// </summary>
	public static AllianceInfo GetAllainceData(int id)
	{
		foreach (AllianceInfo info in Instance.allianceData)
		{
			if (info.id == id)
				return info;
		}

		return null;
	}

	public static Sprite GetAllianceImage(int id)
	{
		AllianceInfo info = GetAllainceData(id);
		return info != null ? info.icon : null;
	}

	public static Sprite GetSmallAllianceImage(int id)
	{
		AllianceInfo info = GetAllainceData(id);
		return info != null ? info.smallImage : null;
	}

	/// <summary>
	/// "-" for an unknown alliance, as AllianceInfo.Name gives.
	/// </summary>
	public static string GetAllianceName(int id)
	{
		AllianceInfo info = GetAllainceData(id);
		return info != null ? info.Name : "-";
	}

	#endregion
}
