/*
 * Central static store and per-frame driver for the game client. SetSetupData turns the static
 * definitions into per-type lookup tables and dependency records, and SetRefreshData loads the
 * player's state, syncs server time and rebuilds the research and ability caches. Most other
 * methods read these tables, so setup data must be loaded before refresh data and before any
 * lookup, because several methods dereference setupData, playerData or refreshData without a null
 * check. SetupSchema has to run before anything that logs or draws through UI, including
 * SetGameController. Update is meant to run every frame. It requests time syncs, advances the
 * training queue, moves placement and ghost objects, and samples the frame rate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.net;
using com.adjust.sdk;

namespace com.raldaRex.dv8.game
{
	public static class GameManager
	{
		/// <summary>
		/// The three fixed keys name the upgrade, research and defense slots in dependencyObjects.
		/// AddDependencyObject writes them and GetUpgradeDependency, GetResearchDependency and
		/// GetDefenseDependency read them.
		/// </summary>
		private static string UPGRADE_KEY = "upgrade";
		private static string RESEARCH_KEY = "research";
		private static string DEFENSE_KEY = "defense";

		private static Dictionary<int, AllianceDataVO> allianceStats = new Dictionary<int, AllianceDataVO>();
		/// <summary>
		/// transporterLookup is the record of units held in the transporter. transporterUnits is
		/// only an array copy of its values, rebuilt by UpdateTransporterUnitsArray after every
		/// add, remove or reset.
		/// </summary>
		private static Dictionary<string, PlayerUnitVO> transporterLookup = new Dictionary<string, PlayerUnitVO>();
		private static PlayerUnitVO[] transporterUnits;
		/// <summary>
		/// Units queued for training, in the order they were added. DoUpdateNextUnitSlot starts a
		/// new unit only when none in this list has a trainingStartTime above 0.
		/// </summary>
		private static List<PlayerUnitVO> trainingQueue = new List<PlayerUnitVO>();
		/// <summary>
		/// Every grid-object definition, keyed by its display name across all types. When two types
		/// share a name, the one written later in SetSetupData replaces the earlier one.
		/// </summary>
		private static Dictionary<string, GridObjectVO> gridObjectVOs = new Dictionary<string, GridObjectVO>();
		/// <summary>
		/// The unit level currently in force for each unit id. SetRefreshData rebuilds it and
		/// FinishResearch updates it.
		/// </summary>
		private static Dictionary<string, UnitLevelVO> unitLevelLookup = new Dictionary<string, UnitLevelVO>();
		/// <summary>
		/// In-progress research records keyed by unit id. A record stays here until FinishResearch
		/// removes it.
		/// </summary>
		private static Dictionary<string, PlayerUnitLevelVO> researching = new Dictionary<string, PlayerUnitLevelVO>();
		/// <summary>
		/// Live map objects that act as dependencies. The key is either one of the three fixed keys
		/// or a key from setupData.dependencyObjects.
		/// </summary>
		private static Dictionary<string, GridObject> dependencyObjects = new Dictionary<string, GridObject>();
		/// <summary>
		/// Units waiting to be trained, keyed by the index handed out by AddWaitingToTrain.
		/// </summary>
		private static Dictionary<int, UnitVO> waitingToTrain = new Dictionary<int, UnitVO>();
		/// <summary>
		/// Maps event names to tracking tokens. It is created in SetSetupData, so TrackAdjustName
		/// needs setup data to have been loaded first.
		/// </summary>
		private static Dictionary<string, string> adjustEvents;
		private static AttackListVO attackList;
		/// <summary>
		/// A deadline in Time.realtimeSinceStartup seconds for the next time-sync request. Setting
		/// it to 0, as GetTimeDataNow does, makes the next Update send one.
		/// </summary>
		private static float nextGetTimeData;
		private static SFS2XConnector server;
		private static List<UnitVO> sortedUnitData;
		private static RefreshDataVO refreshData;
		private static PlayerDataVO playerData;
		private static SetupDataVO setupData;
		private static UnitVO minPopulationUnit;
		private static CameraController camera;
		private static UnityEngine.Camera mainCamera;
		private static GameController gameController;
		private static GridObjectVO upgradeDependVO;
		private static GridObjectVO defenseDependVO;
		private static GridObjectVO researchDependVO;
		private static List<GridObjectVO> newUnlocks = new List<GridObjectVO>();
		private static BaseGameSchema schema;
		private static BaseGameUI ui;
		private static ReturnVoid onBackHandler;
		private static ShopDataVO shopData;
		/// <summary>
		/// finalTrainTime and finalTrainDuration are cached results, and only UpdateFinalTrainTime
		/// recalculates them.
		/// </summary>
		private static int finalTrainTime;
		private static int finalTrainDuration;
		/// <summary>
		/// The value of RealTime at the last server sync. GetTime and GetTimeFloat add the seconds
		/// elapsed since this point to serverTime.
		/// </summary>
		private static float nextServerTimeAdd;
		private static string accessToken = string.Empty;
		private static string userId = string.Empty;
		private static float pingMs;
		private static bool _isIntroPlaying;
		/// <summary>
		/// This is public. Writing it directly, without also resetting nextServerTimeAdd, shifts
		/// GetTime by the seconds already elapsed since the last sync.
		/// </summary>
		public static int serverTime;
		public static bool introFinish;
		/// <summary>
		/// These three fields control AutoDetectQualitySettings: whether the first check has run,
		/// whether more checks are allowed, and the Time.time when the next one may run.
		/// </summary>
		private static bool _alreadyDetectedQuality;
		private static bool _canDoQualityCheck = true;
		private static float _nextQualityCheck;
		/// <summary>
		/// Highest seen upgrade level per dependency, keyed by core type followed directly by core
		/// id.
		/// </summary>
		private static Dictionary<string, int> _dependencyLevels = new Dictionary<string, int>();
		private static TerritoryControlService _territoryControl;
		private static ClanService _clanService;
		private static PopulationService population;
		private static FacebookService facebook;
		private static GoogleService google;
		/// <summary>
		/// The boost end time in server seconds, as returned by GetTime. A value of 0 means no
		/// boost is active.
		/// </summary>
		private static int _boostAllEndTime;
		private static int _boostsUsedThisBattle;
		private static Timer _transitionOutDelayTimer;
		private static Dictionary<string, PlayerAbilityVO> playerAbilities = new Dictionary<string, PlayerAbilityVO>();
		private static int buildingCount;
		public static Dictionary<string, AvatarItemVO> avatarItemLookup = new Dictionary<string, AvatarItemVO>();
		/// <summary>
		/// Captured when the class is first initialised. RealTime counts from this moment, so every
		/// GetTime result depends on it.
		/// </summary>
		private static DateTime dateStartTime = DateTime.Now;
		private static List<int> validAvatarIds;
		private static Dictionary<string, Dictionary<string, string>> avatarInfoCache;
		private static AvatarItemVO maxAvatarItemAttributes;
		/// <summary>
		/// The three threshold tables map a cost to a tracking token. LoadAdjustEvents fills them
		/// and TrackDictionaryCost reads them.
		/// </summary>
		private static Dictionary<int, string> _adjustTrainAllTable;
		private static Dictionary<int, string> _adjustBuildFastTable;
		private static Dictionary<int, string> _adjustBuyDecorationTable;
		private static Dictionary<string, CampaignZoneVO> campaignZoneLookup;
		private static TravellingObject moveGridObserver;
		public static IDictionary<string, ResourceKitVO> resourceKitVOs = new Dictionary<string, ResourceKitVO>();
		public static IDictionary<string, ContributorVO> contributorVOs = new Dictionary<string, ContributorVO>();
		public static IDictionary<string, SpawnPadVO> spawnPadVOs = new Dictionary<string, SpawnPadVO>();
		public static IDictionary<string, DecorationVO> decorationVOs = new Dictionary<string, DecorationVO>();
		public static IDictionary<string, FactoryVO> factoryVOs = new Dictionary<string, FactoryVO>();
		public static IDictionary<string, TeleporterVO> teleporterVOs = new Dictionary<string, TeleporterVO>();
		public static IDictionary<string, TerrainVO> terrainVOs = new Dictionary<string, TerrainVO>();
		public static IDictionary<string, TrapVO> trapVOs = new Dictionary<string, TrapVO>();
		public static IDictionary<string, AvatarVO> avatarVOs = new Dictionary<string, AvatarVO>();
		public static IDictionary<int, LevelVO> levelVOs = new Dictionary<int, LevelVO>();
		public static IDictionary<string, ShieldVO> shieldVOs = new Dictionary<string, ShieldVO>();
		public static IDictionary<string, UnitVO> unitVOs = new Dictionary<string, UnitVO>();
		public static IDictionary<string, SiloVO> siloVOs = new Dictionary<string, SiloVO>();
		/// <summary>
		/// The server time of the last boost-all. GetBoostAllCooldown counts the cooldown from it.
		/// </summary>
		private static int lastBoostAllTime;
		public static IDictionary<string, AbilityVO> abilityVOs = new Dictionary<string, AbilityVO>();
		/// <summary>
		/// When true, the next UpdateAlertMode reports its state as initial, whether or not the
		/// state changed. ResetAlertMode sets it back to true.
		/// </summary>
		private static bool firstAlertMode = true;
		private static bool isAlertMode;
		public static string currentTrainCoreId;
		private static GridObject ghostObject;
		private static GhostCallback ghostCallback;
		private static bool ghostAutoRemove;
		/// <summary>
		/// Compared against Time.time, which is scaled, so this cooldown runs slower while slow
		/// motion is active.
		/// </summary>
		private static float nextSlowmoTime;
		private static bool pauseGhostObject;
		private static bool wasFingerDownLast;
		/// <summary>
		/// Compared against Time.realtimeSinceStartup, so the ghost's grace period does not depend
		/// on timeScale.
		/// </summary>
		private static float nextCanMoveGhost;
		/// <summary>
		/// Pending placements keyed by tempId. The tempId is the string form of placeCounter at the
		/// time the placement started.
		/// </summary>
		private static Dictionary<string, PlaceObjectInfo> placeRequests = new Dictionary<string, PlaceObjectInfo>();
		private static PlaceObjectInfo placeObjectInfo;
		/// <summary>
		/// Increases by one on each placement start, so each tempId in a session differs from the
		/// others.
		/// </summary>
		private static int placeCounter;
		private static DraggableObject movableReticule;
		private static Timer showRepairTimer;
		private static bool hasShownAutoRepair;
		private static bool willUnloadNextFrame;
		private static bool isServerTimeSynced;
		private static bool hasInitialTimeData;
		/// <summary>
		/// Increases by one on every AddWaitingToTrain call and is never reset here, so each index
		/// it returns is different.
		/// </summary>
		private static int waitingToTrainIndex;
		/// <summary>
		/// fpsUpdateInterval, fpsAccumulate, fpsFrameCount and fpsTimeLeft make up the averaging
		/// window that UpdateFPS uses to produce fpsCurrent.
		/// </summary>
		private static float fpsUpdateInterval = 0.5f;
		private static float fpsAccumulate;
		private static float fpsCurrent;
		private static int fpsFrameCount;
		private static float fpsTimeLeft;
		/// <summary>
		/// The realtime deadline for the next drain of the prefab unload queue in Update.
		/// </summary>
		public static float nextUnloadQueue;
		public static float lastSyncRequestTime;
		public static string timeDataMapId;
		/// <summary>
		/// The login states seen on the previous Update. They are compared each frame so that login
		/// and logout events fire only on a change.
		/// </summary>
		private static bool _wasFacebookLoggedIn;
		private static bool _wasGoogleLoggedIn;

		/// <summary>
		/// ClearGhostObject calls this with the ghost before the ghost is removed from the scene.
		/// </summary>
		public delegate void GhostCallback(GridObject ghostObject);

		/// <summary>
		/// Field initialisers run before this body, so transporterLookup already exists and the
		/// array starts out empty rather than null. The touch handlers stay subscribed to EasyTouch
		/// for the rest of the run.
		/// </summary>
		static GameManager()
		{
			UpdateTransporterUnitsArray();
			EasyTouch.On_TouchUp += On_TouchUp;
			EasyTouch.On_TouchStart += On_TouchStart;
		}
		
		public static PlayerDataVO PlayerData
		{
			get { return playerData; }
		}

		public static RefreshDataVO RefreshData
		{
			get { return refreshData; }
		}

		public static SetupDataVO SetupData
		{
			get { return setupData; }
		}

		public static List<UnitVO> SortedUnitData
		{
			get { return sortedUnitData; }
		}

		public static bool HasSetupData
		{
			get { return (setupData != null); }
		}

		public static int TutorialStage
		{
			// This reads playerData, so it throws until SetRefreshData has run.
			get { return PlayerData.walkthroughProgress; }
		}

		public static LevelVO CurrentLevelData
		{
			// Returns null when the setup data has no LevelVO for the player's level.
			get { return GetLevelData(GetPlayerLevel()); }
		}

		public static BrokerConnector Broker 
		{ 
			get { return Controller.broker; }
		}

		public static int BuildSlots
		{
			// The setup's base slot count plus the slots the player has bought. For example, 3
			// base slots and 2 extra give 5. AddBuildingCount uses this total as its upper clamp.
			get 
			{
				int build = setupData.numBuildSlots;
				int extra = playerData.buildSlots;
				return build + extra;
			}
		}

		public static int MinBuildSlots
		{
			get { return setupData.numBuildSlots; }
		}

		public static int MaxBuildSlots
		{
			get { return setupData.maxBuildSlots; }
		}

		public static int UnitSlots
		{
			// The same sum as BuildSlots, taken from the unit slot fields.
			get
			{
				int build = setupData.numUnitSlots;
				int extra = playerData.unitSlots;
				return build + extra;
			}
		}

		public static int MinUnitSlots
		{
			get { return setupData.numUnitSlots; }
		}

		public static int MaxUnitSlots
		{
			get { return setupData.maxUnitSlots; }
		}

        public static string UserId
        {
            get
            {
                return userId;
            }
            set
            {
                userId = value;
            }
        }

        public static string AccessToken
        {
            get
            {
                return accessToken;
            }
            set
            {
                accessToken = value;
            }
        }

		public static GameController Controller 
		{ 
			get { return gameController; }
		}

		public static ShopDataVO ShopData
		{
			get { return shopData; }
			set { shopData = value; }
		}

		public static CameraController Camera
		{
			get { return camera; }
		}

		public static ReturnVoid BackHandler
		{
			get { return onBackHandler; }
			set { onBackHandler = value; }
		}

		public static SFS2XConnector Server
		{
			get { return server; }
		}

		public static float Latency
		{
			get { return pingMs; }
		}

		public static BaseGameSchema Schema
		{
			get { return schema; }
		}
		
		public static BaseGameUI UI
		{
			get { return ui; }
		}

		public static float FPS
		{
			get { return fpsCurrent; }
		}

		public static TerritoryControlService TerritoryControl
		{
			// Created on first access. SetSetupData initialises it, so it is normally first
			// touched there.
			get 
			{
				if (_territoryControl == null)
				{
					_territoryControl = new TerritoryControlService();
				}
				return _territoryControl;
			}
		}

		public static ClanService Clans
		{
			get 
			{
				if (_clanService == null)
				{
					_clanService = new ClanService();
				}
				return _clanService;
			}
		}

		public static PopulationService Population
		{
			get { return population; }
		}

		public static FacebookService Facebook
		{
			get { return facebook; }
		}

		public static GoogleService Google
		{
			get { return google; }
		}

		public static bool IsBoostAllActive()
		{
			// The comparison is strict, so the boost already counts as inactive in the exact
			// second it ends. After ResetBoostsUsed the end time is 0, which never exceeds the
			// current time.
			return _boostAllEndTime > GetTime();
		}

		public static int GetBoostTimeLeft()
		{
			// For example, with the end at 1200 and the time at 1150, 50 seconds are left.
			if (IsBoostAllActive())
				return _boostAllEndTime - GetTime();
			return 0;
		}

		public static void SetBoostsUsed(int boostsUsed)
		{
			_boostsUsedThisBattle = boostsUsed;
		}

		public static float GetBoostAllCostModifier()
		{
			// The modifier grows with each boost used in the current battle. Once the count passes
			// the end of the table, the last entry is reused. With 3 modifiers and 5 boosts used,
			// index 4 is clamped to 2.
			float[] a = SetupData.boostAllCostModifiers;
			int index = _boostsUsedThisBattle;
			if (index >= a.Length)
				index = a.Length - 1;
			return a[index];
		}

		public static int GetBoostAllCost()
		{
			// This rounds up, so a resupply amount of 100 with a modifier of 1.25 costs 125, and
			// with 1.255 it costs 126. It needs a resupply entry for the current
			// upgrade-dependency level.
			return Mathf.CeilToInt(GetResupplyData().amount * GetBoostAllCostModifier());
		}

		public static void ResetBoostsUsed()
		{
			// Clearing lastBoostAllTime also clears the cooldown. A later GetBoostAllCooldown then
			// measures from 0, which is normally already far in the past.
			_boostAllEndTime = 0;
			_boostsUsedThisBattle = 0;
			lastBoostAllTime = 0;
		}

		public static void SetBoostAllActive()
		{
			// The end time is in server seconds, so IsBoostAllActive and GetBoostTimeLeft compare
			// it against GetTime. Each activation also moves the cost up the modifier table.
			_boostAllEndTime = GetTime() + SetupData.boostAllDuration;
			_boostsUsedThisBattle++;
		}

		public static int GetUpgradeDependencyLevel()
		{
			return PlayerData.upgradeDependencyLevel;
		}

		public static void SetUpgradeDependencyLevel(UpgradableObject upgradable)
		{
			// The stored level only ever rises. With 4 stored and an object at level 3, the value
			// stays 4.
			int level = upgradable.GetUpgradeLevel();
			if (level > PlayerData.upgradeDependencyLevel)
				PlayerData.upgradeDependencyLevel = upgradable.GetUpgradeLevel();
		}

		public static int GetResearchDependencyLevel()
		{
			return PlayerData.researchDependencyLevel;
		}

		public static GridObjectVO GetResearchDependencyData()
		{
			return researchDependVO;
		}

		public static GridObjectVO GetDefenseDependencyData()
		{
			return defenseDependVO;
		}

		public static void SetResearchDependencyLevel(UpgradableObject upgradable)
		{
			// The same only-rises rule as the upgrade level, applied to the research dependency
			// level.
			int level = upgradable.GetUpgradeLevel();
			if (level > PlayerData.researchDependencyLevel)
				PlayerData.researchDependencyLevel = upgradable.GetUpgradeLevel();
		}

		public static bool IsDefenseDependency(UpgradableObject upgradable)
		{
			// A match needs both the core type and the core id to equal the setup's defense
			// dependency. A missing definition or object gives false.
			if (defenseDependVO == null || upgradable == null)
				return false;
			if (defenseDependVO.type() != upgradable.GetCoreType())
				return false;
			if (defenseDependVO.id != upgradable.GetCoreId())
				return false;
			return true;
		}

		public static bool IsUpgradeDependency(UpgradableObject upgradable)
		{
			// Compared against the setup's upgrade dependency by type and id, the same way as the
			// defense check.
			if (upgradeDependVO == null || upgradable == null)
				return false;
			if (upgradeDependVO.type() != upgradable.GetCoreType())
				return false;
			if (upgradeDependVO.id != upgradable.GetCoreId())
				return false;
			return true;
		}

		public static bool IsResearchDependency(UpgradableObject upgradable)
		{
			// Compared against the setup's research dependency by type and id, the same way as the
			// defense check.
			if (researchDependVO == null || upgradable == null)
				return false;
			if (researchDependVO.type() != upgradable.GetCoreType())
				return false;
			if (researchDependVO.id != upgradable.GetCoreId())
				return false;
			return true;
		}

		public static bool IsObjectDependency(string coreType, GridObject upgradable)
		{
			// This is a reference comparison. It is true only for the exact object that
			// AddDependencyObject registered under coreType.
			GridObject go = GetDependencyGridObject(coreType);
			return (go != null && go == upgradable);
		}

		public static void SetupSchema(BaseGameSchema newSchema, BaseGameUI newUI)
		{ 
			// The schema is initialised before the UI, and colours are added only after the UI is
			// initialised. The language is set last, from the device language.
			schema = newSchema;
			schema.Initialize();
			ui = newUI;
			ui.Initialize();
			ui.AddColors();
            LangManager.SetLanguage(Application.systemLanguage);
		}

		public static void Initialise()
		{
			// Population, Facebook and Google return null until this has run. HasMinPopulation and
			// Update call into them.
			SettingsManager.Load();
			population = new PopulationService();
			facebook = new FacebookService();
			facebook.Init();
			google = new GoogleService();
			google.Init();
			SingleplayerCampaign.PopulateCampaigns();
			SelectionManager.Enable();
			EventManager.OnInitialise();
			AudioManager.Mute();
			CmdManager.Initialise();
		}

		public static void SetGameController(GameController gameController)
		{
			GameManager.gameController = gameController;
			server = gameController.server;
			// The camera is looked up by the MainCamera tag, and Camera.main is used when no
			// object has the tag. A missing CameraController is logged through UI, so SetupSchema
			// must have run first.
			GameObject cameraInstance = GameObject.FindGameObjectWithTag("MainCamera");
			if (cameraInstance == null)
			{
				camera = UnityEngine.Camera.main.GetComponent<CameraController>();
			}
			else
			{
				camera = cameraInstance.GetComponent<CameraController>();
			}
			if (camera == null)
			{
				UI.ConsoleLog(ConsoleLogType.ERROR, "Could not find a camera controller attached to the scene!");
			}
			MapManager.MapParent = gameController.mapParent;
			mainCamera = GameObject.FindGameObjectWithTag ("MainCamera").GetComponent<UnityEngine.Camera>();
		}

		public static GameController GetGameController()
		{
			return gameController;
		}

		public static float FactoryCollectMultiplier()
		{
			// A dead avatar takes priority over the avatar's own bonus. With no avatar on the map,
			// collections are unscaled at 1.
			AvatarObject avatar = MapManager.GetAvatar();
			if (avatar != null && avatar.IsDead(false))
				return SetupData.deadAvatarCollectMulti;
			if (avatar != null)
				return avatar.GetCollectBonus();
			return 1f;
		}

		public static void IncreaseVictoryCount()
		{
			// The victory count persists in PlayerPrefs under "Victories". Once it reaches
			// rateVictoryCount, the "ShownRate" flag is set to 1, and it is written only the first
			// time.
			if (!GameSettings.Read.rateAppSystem)
			{
				DBG.Warning("Game::IncreaseVictoryCount", "Not increasing victory count as rating system is disabled!");
				return;
			}
			PlayerPrefs.SetInt("Victories", PlayerPrefs.GetInt("Victories", 0) + 1);
			PlayerPrefs.Save();
			Debug.LogError("Vic: " + PlayerPrefs.GetInt("Victories") + " / " + GameSettings.Read.rateVictoryCount);

			if (PlayerPrefs.GetInt("Victories") >= GameSettings.Read.rateVictoryCount)
			{
				Debug.LogError("Shown Rate: " + PlayerPrefs.GetInt("ShownRate"));
				if (PlayerPrefs.GetInt("ShownRate") != 1)
				{
					PlayerPrefs.SetInt("ShownRate", 1); // don't show again.
					PlayerPrefs.Save();
				}
			}

		}

		public static void Highlight(Vector2 position)
		{
			// The highlight prefab is spawned by a one-shot Timer, while the camera starts moving
			// to the position and zooming at once.
			new Timer(1, 1, delegate() {
				GameObject go = PrefabManager.LoadGameLogic("Effects/Highlight");
				go.transform.position = position;
			}, TimerType.FIXED);
			Camera.TweenTo(position);
			Camera.TweenView(11);
		}

		public static void IncrementBuildSlots()
		{
            // The count is capped at the maximum build slots.
            PlayerData.buildSlots = Mathf.Min(PlayerData.buildSlots + 1, SetupData.maxBuildSlots);
			EventManager.OnScenarioEvent(EventManager.BUILD_SLOTS_UPDATED, null);
		}

		public static int GetBuildSlotCost(int index = -1)
		{
			if (index != -1)
				return SetupData.buildSlotCost[index].amount;
			// The cost of the next slot is indexed by the current slot total and clamped to the
			// last entry. With 4 slots and a 3-entry table it uses index 2. An explicit index is
			// used as given, with no bounds clamp.
			int max = Mathf.Min(BuildSlots, SetupData.buildSlotCost.Length - 1);
			return SetupData.buildSlotCost[max].amount;
		}

		public static void IncrementUnitSlots()
		{
			// Unlike IncrementBuildSlots, this has no cap.
			PlayerData.unitSlots++;
			EventManager.OnScenarioEvent(EventManager.UNIT_SLOTS_UPDATED, null);
		}

		public static int GetUnitSlotCost(int index = -1)
		{
			if (index != -1)
				return SetupData.unitSlotCost[index].amount;
			// The index is clamped the same way as for build slots. Note that the unit slot count
			// itself has no upper limit when it is incremented.
			int max = Mathf.Min(UnitSlots, SetupData.unitSlotCost.Length - 1);
			return SetupData.unitSlotCost[max].amount;
		}

		public static int GetPlayerLevel()
		{
			// This reads playerData directly and throws until SetRefreshData has run.
			return playerData.level;
		}

		public static void TransitionOut(float delay, ReturnVoid callback = null)
		{
			// A zero delay runs the transition at once. Otherwise any pending delayed transition
			// is replaced, so only the most recent delay takes effect.
			if (Mathf.Approximately(delay, 0f))
			{
				TransitionOut(callback);
				return;
			}
			
			if (_transitionOutDelayTimer != null)
				_transitionOutDelayTimer.Remove();
			
			_transitionOutDelayTimer = new Timer(delay, 1, delegate() {
				TransitionOut(callback);
			});
		}

		public static void TransitionOut(ReturnVoid callback = null)
		{
			// An immediate transition cancels a delayed one still waiting, so it cannot run a
			// second time later.
			if (_transitionOutDelayTimer != null)
			{
				_transitionOutDelayTimer.Remove();
				_transitionOutDelayTimer = null;
			}
			UI.TransitionOut(callback);
		}

		public static bool IsTransitioning()
		{
			return UI.IsTransitioning();
		}

		public static void TransitionIn(ReturnVoid callback = null)
		{
			// The loading screen is hidden before the transition starts.
			UI.ShowLoadingScreen(false);
			UI.TransitionIn(callback);
		}

		public static void HideCamera()
		{
		}

		public static void ShowCamera()
		{
		}

		public static bool isCameraDisabled()
		{
			return true;
		}

		public static void UpdateShopCount(string type, string id, int amount)
		{
			// Shop counts are ignored until shop data has been assigned.
			if (shopData != null)
				shopData.AddAmount(type, id, amount);
		}

		public static PlayerAbilityVO GetPlayerAbilityVO(string abilityId)
		{
			// Returns null for abilities the player has no record for yet. RefreshAbilityList uses
			// that null to decide what to create.
			if (playerAbilities.ContainsKey(abilityId))
				return playerAbilities[abilityId];
			return null;
		}

		private static void AddPlayerAbilityVO(PlayerAbilityVO vo, bool sendEvent = true)
		{
			// Duplicates are rejected, and the first record is kept.
			if (playerAbilities.ContainsKey(vo.abilityId))
			{
				DBG.Error("Game::AddPlayerAbilityVO", "Duplicate PlayerAbilityVO found. Which one do you want to use");
				return;
			}
			playerAbilities.Add(vo.abilityId, vo);
			// SetRefreshData passes false here, so a reload stores abilities without sending the
			// added event or opening the unlock bar.
			if (sendEvent)
			{
				EventManager.OnScenarioEvent(EventManager.PLAYER_ABILITY_ADDED, vo);
				UI.AbilityBarUnlock(vo.GetCoreData(), vo);
			}
		}

		public static void PrecacheAllEffects()
		{
			PrecacheEffectsOfType("Effects/DV8/Prefabs/Impacts/");
			PrecacheEffectsOfType("Effects/DV8/Prefabs/Resource/");
			PrecacheEffectsOfType("Effects/DV8/Prefabs/Deaths/");
		}

		public static void PrecacheEffectsOfType(string type)
		{
			// One instance of every prefab under the path is spawned at the camera's look-at
			// target. Its audio sources are switched off so the spawned copies stay silent. This
			// method does not destroy the instances.
			Vector3 position = Camera.lookAtTarget;
			Quaternion rotation = Quaternion.identity;
			UnityEngine.Object[] effects = Resources.LoadAll(type);
			foreach (UnityEngine.Object effect in effects)
			{
				GameObject go = UnityEngine.Object.Instantiate(effect, position, rotation) as GameObject;
				AudioSource[] sources = go.GetComponentsInChildren<AudioSource>();
				foreach (AudioSource source in sources)
				{
					source.enabled = false;
				}
			}
		}

		public static int GetBuildingCount()
		{
			return buildingCount;
		}

		public static LevelCostVO GetBattleCost()
		{
			// Costs are keyed by the upgrade dependency level. Null is returned when the table is
			// missing or has no entry for that level.
			int level = GetUpgradeDependencyLevel();
			Dictionary<int, LevelCostVO> lookup = SetupData.battleCostLookup;
			if (lookup != null && lookup.ContainsKey(level))
				return lookup[level];
			return null;
		}

		public static LevelCostVO GetResupplyData()
		{
			int level = PlayerData.upgradeDependencyLevel;
			Dictionary<int, LevelCostVO> lookup = SetupData.resupplyLookup;

			if (lookup != null && lookup.ContainsKey(level))
				return lookup[level];
			return null;
		}

		public static void AddBuildingCount(int amount)
		{
			// The count changes only on the local player's own map, and it is clamped between 0
			// and BuildSlots. For example, 4 plus 3 with 5 slots gives 5. The event fires either
			// way.
			if (MapManager.IsLocalPlayersMap())
				buildingCount = Mathf.Clamp(buildingCount + amount, 0, BuildSlots);
			EventManager.OnScenarioEvent(EventManager.BUILDING_COUNT_UPDATED, null);
		}

		public static void ResetBuildingCount()
		{
			// The event fires only when the count actually changes.
			if (buildingCount != 0)
			{
				buildingCount = 0;
				EventManager.OnScenarioEvent(EventManager.BUILDING_COUNT_UPDATED, null);
			}
		}

		public static void AddUnlockUnitVO(UnlockPlayerUnitVO vo)
		{
			// Appended to the current refreshData, so the next SetRefreshData replaces it with
			// whatever the server sends.
			refreshData.unlockPlayerUnits.Add(vo);
		}

		public static bool IsUnitUnlocked(UnitVO vo)
		{
			// A unit is unlocked by reaching the required dependency level or by an explicit
			// unlock record with its id. The level check comes first.
			if (vo.GetLevelRequired() <= GetDependencyLevel(vo))
				return true;
			foreach (UnlockPlayerUnitVO unitVO in refreshData.unlockPlayerUnits)
			{
				if (unitVO.unitId == vo.id)
					return true;
			}
			return false;
		}

		public static PlayerPromoVO GetPromo(string productId)
		{
			if (refreshData.promotions == null)
				return null;
			int time = GetTime();
			foreach (PlayerPromoVO promo in refreshData.promotions)
			{
				// A promotion with no productId applies to every product. The first valid match in
				// list order is returned.
				if (string.IsNullOrEmpty(promo.productId) || promo.productId == productId)
				{
					if (IsPromotionValid(promo, time))
						return promo;
				}
			}
			return null;
		}

		public static PlayerPromoVO GetShortestPromotion()
		{
			if (refreshData.promotions == null)
				return null;
			int time = GetTime();
			PlayerPromoVO shortest = null;
			// Each candidate is compared by expiryDate, and only a valid one replaces the current
			// pick. Null is returned when no promotion qualifies.
			foreach (PlayerPromoVO promo in refreshData.promotions)
			{
				if (shortest == null || promo.expiryDate < shortest.expiryDate)
				{
					if (IsPromotionValid(promo, time))
						shortest = promo;
				}
			}
			return shortest;
		}

		private static bool IsPromotionValid(PlayerPromoVO promo, int time)
		{
			// An expiryDate of 0 means the promotion never expires. Even so, it still needs at
			// least one redemption left.
			if (promo.expiryDate == 0 || promo.expiryDate > time)
			{
				if (promo.redemptionsLeft > 0)
					return true;
			}
			return false;
		}

		public static void RedeemPromo(string promoId)
		{
			// Only the first promotion with the id is decremented. Once redemptionsLeft reaches 0,
			// IsPromotionValid rejects it.
			foreach (PlayerPromoVO promo in refreshData.promotions)
			{
				if (promo.id == promoId)
				{
					promo.redemptionsLeft--;
					EventManager.OnScenarioEvent(EventManager.PROMOTION_APPLIED, promo);
					break;
				}
			}
		}

		public static bool IsBundleAvailable(CurrencyItemVO vo)
		{
			return (GetBundleTimeLeft(vo) > 0);
		}

		public static int GetBundleTimeLeft(CurrencyItemVO vo)
		{
			// A bundle's window is measured from the moment the walkthrough was completed. With
			// completion at 5000, availableFrom 600 and availableDuration 3600, the bundle is live
			// from 5600 to 9200. Outside that window the method returns -1, so IsBundleAvailable
			// is false.
			int timeoutStart = PlayerData.walkthroughCompletionTime + vo.availableFrom;
			int timeoutEnd = timeoutStart + vo.availableDuration;
			int time = GetTime();
			if (time < timeoutStart)
				return -1;
			if (timeoutEnd < time)
				return -1;
			return timeoutEnd - time;
		}

		public static List<CurrencyItemVO> GetBundles()
		{
			List<CurrencyItemVO> bundles = new List<CurrencyItemVO>();
			// Only bundle items whose window is open now are kept, in setup order.
			foreach (CurrencyItemVO vo in SetupData.currencyItems)
			{
				if (vo.IsBundle() && IsBundleAvailable(vo))
					bundles.Add(vo);
			}
			return bundles;
		}

		public static CurrencyItemVO GetEarliestBundle()
		{
			List<CurrencyItemVO> list = GetBundles();
			if (list.Count == 0)
				return null;
			// The list is a new one from GetBundles, so sorting it leaves the setup data's order
			// unchanged.
			list.Sort(BundleSort);
			return list[0];
		}

		private static int BundleSort(CurrencyItemVO a, CurrencyItemVO b)
		{
			int compStart = PlayerData.walkthroughCompletionTime;
			// This orders bundles by the end of their window, so the soonest to expire comes
			// first. Equal end times return 1, which means the sort is not stable between them.
			if (compStart + a.availableFrom + a.availableDuration < compStart + b.availableFrom + b.availableDuration)
				return -1;
			return 1;
		}

		public static CurrencyItemVO GetCurrencyData(string productId)
		{
			// This is a linear search by sku. Null is returned when no item matches.
			foreach (CurrencyItemVO vo in SetupData.currencyItems)
			{
				if (vo.sku == productId)
					return vo;
			}
			return null;
		}

		public static void OpenStorePage()
		{
			// iPhone builds use the iOS store URL, and every other platform uses the Android one.
			string url = SetupData.androidStoreURL;
			if (Application.platform == RuntimePlatform.IPhonePlayer)
				url = SetupData.iosStoreURL;
			if (string.IsNullOrEmpty(url))
				url = "market://details?id=com.example.stormforce";
			Application.OpenURL(url);
		}

		#region WALKTHROUGH
		public static void NextTutorialStage()
		{
			// The stage is advanced locally first, and the request then sends the new value.
			PlayerData.walkthroughProgress++;
			ActionManager.DoRequestUpdateWalkthrough();
		}

		public static void SetWalkthroughStage(int stage)
		{
			PlayerData.walkthroughProgress = stage;
			ActionManager.DoRequestUpdateWalkthrough();
		}

		public static bool IsInWalkthrough()
		{ 
			return !Walkthrough.IsComplete;
		}

		public static int GetWalkthroughLimit()
		{
			// A player limit of 0 means no limit of the player's own, so the setup-wide limit
			// applies.
			if (PlayerData.walkthroughProgressLimit == 0)
				return SetupData.walkthroughProgressLimit;
			return PlayerData.walkthroughProgressLimit;
		}

		public static bool IsInIntro(){
			return _isIntroPlaying;
		}
		
		public static void FinishTutorial(string changesJson = null)
		{
			// Progress jumps straight to the limit. The scenario finishes only outside a loaded
			// single-player campaign, and the completion event fires in both cases.
			PlayerData.walkthroughProgress = GetWalkthroughLimit();
			PlayerData.walkthroughComplete = true;
			TrackAdjustName("tutorial_finish");
			ActionManager.DoRequestUpdateWalkthrough(changesJson);
			if (!SingleplayerCampaign.IsLoaded())
			{
				ScenarioManager.Finish();
			}
			EventManager.OnScenarioEvent(EventManager.WALKTHROUGH_COMPLETE, null);
		}

		public static bool IsCinematic()
		{
			return ScenarioManager.IsCinematic();
		}
		#endregion WALKTHROUGH

		#region HEROES
		public static AvatarItemVO GetAvatarItemCoreData(PlayerAvatarItemVO vo)
		{
			return GetAvatarItemCoreData(vo.equipType, vo.avatarItemId);
		}

		public static AvatarItemVO GetAvatarItemFirstType(string equipType)
		{
			AvatarItemVO smallest = null;
			int level = 0;
			foreach (AvatarItemVO vo in SetupData.avatarItems)
			{
				if (vo.equipType == equipType)
				{
					// The item with the lowest unlockLevel of the type is chosen. On a tie the
					// first one is kept.
					if (smallest == null || vo.unlockLevel < level)
					{
						smallest = vo;
						level = vo.unlockLevel;
					}
				}
			}
			return smallest;
		}
		
		public static AvatarItemVO GetAvatarItemCoreData(string equipType, string avatarItemId)
		{
			// The key must match the "equipType:id" form that SetSetupData uses to fill
			// avatarItemLookup.
			string key = equipType + ":" + avatarItemId;
			if (avatarItemLookup.ContainsKey(key))
				return avatarItemLookup[key];
			return null;
		}
		#endregion

		#region UNIT RESEARCH
		public static void SetServerTime(int serverTime)
		{
			int time = GetTime();
			// The difference shows how far local time had drifted since the previous sync. A
			// negative value means the local estimate was ahead of the server.
			DBG.Error("ServerTime", "New Server Time: " + serverTime + " Old Server Time: " + time + " Difference: " + (serverTime - time));
			GameManager.serverTime = serverTime;
			// This records the local moment of the sync. GetTime counts elapsed seconds from here,
			// so it must be set together with serverTime.
			nextServerTimeAdd = RealTime;
			SetServerTimeSynced();
		}

		public static string GetLocalGuid()
		{
			return refreshData.guid;
		}

		public static int GetTime()
		{
			// Returns the last server timestamp plus the whole seconds of real time since that
			// sync, rounded to the nearest second. For example, with serverTime 1000 recorded when
			// RealTime was 50.0, a call at RealTime 62.6 returns 1000 + 13 = 1013.
			return serverTime + Mathf.RoundToInt(RealTime - nextServerTimeAdd);
		}

		public static double GetTimeFloat()
		{
			// This is the same sum as GetTime without the rounding, so callers can get sub-second
			// progress. In the example above it returns 1012.6.
			return serverTime + (RealTime - nextServerTimeAdd);
		}

		public static void StartResearch(UnitLevelVO vo)
		{
			// The new record is inactive and starts at the current server time. It goes into
			// refreshData.unitLevels and is indexed in researching. unitLevelLookup keeps the old
			// level until FinishResearch. Starting again for the same unit replaces its entry in
			// researching.
			PlayerUnitLevelVO researchVO = new PlayerUnitLevelVO();
			researchVO.active = false;
			researchVO.unitId = vo.unitId;
			researchVO.skipCost = vo.skipCost;
			researchVO.level = vo.level;
			researchVO.playerId = PlayerManager.GetLocalPlayerId();
			researchVO.startTime = GetTime();
			researchVO.researchTime = vo.researchTime;
			refreshData.unitLevels.Add(researchVO);
			researching[researchVO.unitId] = researchVO;			
			EventManager.OnScenarioEvent(EventManager.START_UNIT_RESEARCH, researchVO);
		}

		public static void FinishResearch(string unitId, int researchCost = 0)
		{
			// Units that are not being researched are ignored, so a repeated finish is harmless.
			// The cost is charged as negative cash, so 50 becomes AddCash(-50).
			if (!researching.ContainsKey(unitId))
				return;
			PlayerUnitLevelVO researchVO = researching[unitId];
			researchVO.active = true;
			researchVO.startTime = 0;
			researching.Remove(unitId);
			ResourceManager.AddCash(-researchCost, false);
			// The finished level's definition replaces the previous one in force. If no
			// UnitLevelVO matches, null is stored.
			UnitLevelVO vo = GetUnitLevelVO(unitId, researchVO.level);
			unitLevelLookup[unitId] = vo;
			EventManager.OnScenarioEvent(EventManager.FINISH_UNIT_RESEARCH, researchVO);
		}

		public static UnitLevelVO GetUnitLevelVO(string unitLevelId)
		{
			// This is a linear scan. Null is returned when setup has no level list or nothing
			// matches.
			if (setupData.unitLevels == null)
				return null;
			foreach (UnitLevelVO unitLevel in setupData.unitLevels)
			{
				if (unitLevel.id == unitLevelId)
					return unitLevel;
			}
			return null;
		}

		public static UnitLevelVO GetUnitLevelVO(string unitId, int level)
		{
			if (setupData.unitLevels == null)
				return null;
			foreach (UnitLevelVO unitLevel in setupData.unitLevels)
			{
				if (unitLevel.unitId == unitId && unitLevel.level == level)
					return unitLevel;
			}
			return null;
		}
		#endregion UNIT RESEARCH

		public static GridObject FindDependencyObject(string dependencyType)
		{
			// The dependency definition is resolved first, and the map is then searched for its
			// first object of that type and id.
			GridObjectVO vo = GetDependencyObject(dependencyType);
			if (vo != null)
				return MapManager.FindFirstGridObject(vo.type(), vo.id);
			return null;
		}

		#region SERVER CONTROL
		public static void Quit()
		{
			gameController.Quit();
		}
		#endregion
		
		#region UNITS
		public static int GetCurrentUnitLevel(string unitId)
		{
			if (unitLevelLookup.ContainsKey(unitId))
				return unitLevelLookup[unitId].level;
			// Units with no level record count as level 1.
			return 1;
		}
		#endregion UNITS
		
		#region DEPENDENCY
		public static void UpdateDependencyLevel(UpgradableObject upgradable)
		{
			// Only the local player's objects that AddDependencyObject has already registered take
			// part. Levels only rise, and DEPENDENCY_UPDATED fires just when the stored level
			// changes.
			if (!upgradable.IsLocalPlayers())
				return;

			if (!dependencyObjects.ContainsValue(upgradable))
				return;
			int level = upgradable.GetUpgradeLevel();
			// The key is the core type followed directly by the core id, with no separator. It
			// must match the key built in GetDependencyLevel.
			string key = upgradable.GetCoreType() + upgradable.GetCoreId();
			bool diff = false;
			if (_dependencyLevels.ContainsKey(key))
			{
				if (level > _dependencyLevels[key]) //only mark as different if the level has gone up
				{
					_dependencyLevels[key] = level;
					diff = true;
				}
			}
			else
			{
				_dependencyLevels[key] = level;
				diff = true;
			}
			if (diff)
				EventManager.OnScenarioEvent(EventManager.DEPENDENCY_UPDATED, upgradable);
		}
		#endregion DEPENDENCY

		#region ABILITIES
		public static void RefreshAbilityList()
		{
			// A record is created for each ability that has none and whose minLevel the ability
			// dependency level reaches. These go through AddPlayerAbilityVO with events, so each
			// new one opens the unlock UI.
			int level = GetAbilityDependencyLevel();
			string playerId = PlayerManager.GetLocalPlayerId();
			foreach (AbilityVO vo in SetupData.abilities)
			{
				string abilityId = vo.id;
				PlayerAbilityVO pvo = GetPlayerAbilityVO(abilityId);
				if (pvo == null && level >= vo.minLevel)
				{
					pvo = new PlayerAbilityVO();
					pvo.abilityId = abilityId;
					pvo.playerId = playerId;
					pvo.lastUseTime = 0;
					AddPlayerAbilityVO(pvo);
				}
			}
		}
		#endregion

		#region DEPENDENCY
		public static int GetDependencyLevel(string coreType, string coreId)
		{
			string key = coreType + coreId;
			if (_dependencyLevels.ContainsKey(key))
				return _dependencyLevels[key];
			// Dependencies not yet seen count as level 1.
			return 1;
		}

		public static float RealTime
		{
			get
			{
				// This measures wall-clock time from DateTime.Now since the class was first
				// loaded. It ignores Time.timeScale, so slow motion does not slow game time. A
				// change to the device clock moves it.
				TimeSpan diff = DateTime.Now.Subtract(dateStartTime);
				return (float)diff.TotalSeconds;
			}
		}

		public static int GetDependencyLevel(string coreType)
		{
			// This resolves the definition through GetDependencyObject, including its fallback to
			// the upgrade dependency, and then reads the level stored for that type and id.
			GridObjectVO vo = GetDependencyObject(coreType);
			if (vo == null)
				return 1;
			return GetDependencyLevel(vo.type(), vo.id);
		}

		public static int GetDependencyLevel(GridObjectVO vo)
		{
			// Uses the dependency for this definition's own type.
			return GetDependencyLevel(vo.type());
		}

		public static GridObjectVO GetDependencyObject(string coreType)
		{
			SetupDataVO setup = SetupData;
			if (setup == null || setup.dependencyObjects == null)
				return null;
			if (setup.dependencyObjects.ContainsKey(coreType))
				return setup.dependencyObjects[coreType];
			// A type with no dependency of its own falls back to the upgrade dependency.
			return upgradeDependVO;
		}

		public static GridObjectVO GetAbilityDependencyObject()
		{
			return GetDependencyObject("ability");
		}

		public static bool IsAbilityDependency(GridObject gridObject)
		{
			// True only when this object's type and id match the ability dependency definition.
			string id = gridObject.GetCoreId();
			string type = gridObject.GetCoreType();
			GridObjectVO vo = GetAbilityDependencyObject();
			if (vo == null)
				return false;
			return vo.id == id && vo.type() == type;
		}

		public static int GetAbilityDependencyLevel()
		{
			return GetDependencyLevel("ability");
		}

		public static bool IsAbilityUnlocked(AbilityVO vo)
		{
			return GetAbilityDependencyLevel() >= vo.minLevel;
		}

		public static GridObjectVO GetDependencyObject(GridObjectVO vo)
		{
			return GetDependencyObject(vo.type());
		}
		
		public static void ResetDependencyLevels()
		{
			_dependencyLevels.Clear();
		}
		
		public static void ClearDependencyObjects()
		{
			dependencyObjects.Clear();
		}
		
		public static void AddDependencyObject(GridObject gridObject)
		{
			// One object can be stored under several keys, such as a fixed key and a setup
			// dependency key, and a later match replaces an earlier object under the same key.
			UpgradableObject uo = gridObject as UpgradableObject;

			// The upgrade dependency takes priority, then research. A defense dependency does not
			// return early, so it is also matched against the per-type dependency table below.
			if (uo != null && IsUpgradeDependency(uo))
			{
				dependencyObjects[UPGRADE_KEY] = gridObject;
				return;
			}

			if (uo != null && IsResearchDependency(uo))
			{
				dependencyObjects[RESEARCH_KEY] = gridObject;
				return;
			}

			if (uo != null && IsDefenseDependency(uo))
			{
				dependencyObjects[DEFENSE_KEY] = gridObject;
			}

			string gridType = gridObject.GetCoreType();
			string gridId = gridObject.GetCoreId();
			// Every entry in setupData.dependencyObjects whose definition matches this object's
			// type and id points to this object.
			foreach (KeyValuePair<string, GridObjectVO> kvp in setupData.dependencyObjects)
			{
				GridObjectVO depVO = kvp.Value;
				string depKey = kvp.Key;
				if (depVO == null)
					continue;
				if (depVO.type () == gridType && depVO.id == gridId)
					dependencyObjects[depKey] = gridObject;
			}
		}

		public static GridObject GetDefenseDependency()
		{
			if (dependencyObjects.ContainsKey(DEFENSE_KEY))
				return dependencyObjects[DEFENSE_KEY];
			return null;
		}

		public static GridObject GetResearchDependency()
		{
			if (dependencyObjects.ContainsKey(RESEARCH_KEY))
				return dependencyObjects[RESEARCH_KEY];
			return null;
		}

		public static GridObject GetUpgradeDependency()
		{
			if (dependencyObjects.ContainsKey(UPGRADE_KEY))
				return dependencyObjects[UPGRADE_KEY];
			return null;
		}

		public static GridObject GetDependencyGridObject(GridObject subject)
		{
			return GetDependencyGridObject(subject.GetCoreType());
		}

		public static GridObject GetDependencyGridObject(string coreType)
		{
			if (dependencyObjects.ContainsKey(coreType))
				return dependencyObjects[coreType];
			return null;
		}
		#endregion DEPENDENCY

		public static void SetRefreshData(RefreshDataVO refreshData)
		{
            // The debug start stage overrides the server value before anything else reads
            // playerData.
            if (GameSettings.Read.startWalkthroughStage > 0)
            {
                refreshData.playerData.walkthroughProgress = GameSettings.Read.startWalkthroughStage;
            }
            DebugInfo.Instance.playerData = refreshData.playerData;
            TaskManager.SetTaskData(refreshData.tasks);
			// Server time is set before refreshData is stored. This lets GetTime read the new
			// timestamp during the rest of this method and in event handlers.
			SetServerTime(refreshData.serverTime);
			GameManager.refreshData = refreshData;
			playerData = refreshData.playerData;

			// Achievements listed in the refresh are unlocked again on every refresh.
			if (refreshData.googleAchievementIds != null)
			{
				foreach (string gameId in refreshData.googleAchievementIds)
				{
					Google.UnlockAchievement(gameId);
				}
			}

			// These caches are rebuilt from scratch on every refresh. Abilities are then added
			// without events, so a refresh does not replay the unlock UI.
			playerAbilities.Clear();
			unitLevelLookup.Clear();
			researching.Clear();
			foreach (PlayerUnitLevelVO vo in refreshData.unitLevels)
			{
				UnitLevelVO uvo;
				if (vo.active)
				{
					uvo = GetUnitLevelVO(vo.unitLevelId);
				}
				else
				{
					researching[vo.unitId] = vo;
					// While research is in progress, the unit's usable level is the one below the
					// level being researched. Researching level 3 leaves level 2 in force until
					// FinishResearch swaps it in.
					uvo = GetUnitLevelVO(vo.unitId, vo.level - 1);
				}
				// When several records exist for the same unit, the highest level wins, so older
				// records cannot lower it.
				if (unitLevelLookup.ContainsKey(vo.unitId))
				{
					if (uvo.level > unitLevelLookup[vo.unitId].level)
						unitLevelLookup[vo.unitId] = uvo;
				}
				else
				{
					unitLevelLookup[vo.unitId] = uvo;
				}
			}			
			foreach (PlayerAbilityVO abilityVO in refreshData.abilities)
				AddPlayerAbilityVO(abilityVO, false);
			// The main screen and REFRESH_DATA listeners run only after every cache above has been
			// rebuilt.
			UI.UpdateMainscreenResources();
			EventManager.OnScenarioEvent(EventManager.REFRESH_DATA, null);
		}

		public static PlayerUnitLevelVO GetResearchData(string unitId)
		{
			// Returns null when the unit has no research in progress.
			if (researching.ContainsKey(unitId))
				return researching[unitId];
			return null;
		}

		public static PlayerUnitLevelVO GetResearchData()
		{
			if (researching.Count == 0)
				return null;
			//grab the first thing being researched;
			return researching.First().Value;
		}

		public static void BuildValidAvatarIds()
		{
			// Only avatars with a positive sortOrder are kept, in dictionary order.
			// Convert.ToInt32 throws for a key that is not a number.
			validAvatarIds = new List<int>();
			foreach (KeyValuePair<string, AvatarVO> kvp in avatarVOs)
			{
				if (kvp.Value.sortOrder <= 0)
					continue;
				validAvatarIds.Add(Convert.ToInt32(kvp.Key));
			}
		}

		public static Dictionary<string, string> NextAvatarInfo(int currentId)
		{
			// Info for the avatar after currentId. An unknown id falls to avatar 1.
			return GetAvatarInfo(NextAvatarId(currentId));
		}

		public static void SetAllianceStats(AllianceDataVO[] stats)
		{
			foreach (AllianceDataVO vo in stats)
			{
				// The first record stored for an alliance is kept, and later ones are ignored.
				if (!allianceStats.ContainsKey(vo.allianceId))
					allianceStats[vo.allianceId] = vo;
			}
		}

		public static AllianceDataVO GetAllianceStats(int allianceId)
		{
			// Returns null for alliances that SetAllianceStats has not seen.
			if (allianceStats.ContainsKey(allianceId))
				return allianceStats[allianceId];
			return null;
		}

		public static int NextAvatarId(int currentId)
		{
			// The id list is built lazily. Only avatars with a sortOrder above 0 take part, in
			// dictionary order. The list wraps at both ends.
			if (validAvatarIds == null)
				BuildValidAvatarIds();
			for (int i = 0; i < validAvatarIds.Count; i++)
			{
				int id = validAvatarIds[i];
				if (id == currentId)
				{
					int index = i + 1;
					if (index >= validAvatarIds.Count)
						return validAvatarIds[0];
					return validAvatarIds[index];
				}
			}
			// An unknown id falls back to 1.
			return 1;
		}

		public static int PrevAvatarId(int currentId)
		{
			// This mirrors NextAvatarId. The first avatar wraps around to the last, and an unknown
			// id gives 1.
			if (validAvatarIds == null)
				BuildValidAvatarIds();
			for (int i = 0; i < validAvatarIds.Count; i++)
			{
				int id = validAvatarIds[i];
				if (id == currentId)
				{
					int index = i - 1;
					if (index < 0)
						return validAvatarIds[validAvatarIds.Count - 1];
					return validAvatarIds[index];
				}
			}
			return 1;
		}

		public static Dictionary<string, string> PrevAvatarInfo(int currentId)
		{
			// Info for the avatar before currentId, using the same wrap-around as PrevAvatarId.
			return GetAvatarInfo(PrevAvatarId(currentId));
		}

		public static Dictionary<string, string> GetAvatarInfo(int id)
		{
			// Results are cached per id. Misses are not cached, so an id with no avatar is
			// searched again on each call.
			if (avatarInfoCache == null)
				avatarInfoCache = new Dictionary<string, Dictionary<string, string>>();
			
			string key = id.ToString();
			if (avatarInfoCache.ContainsKey(key))
				return avatarInfoCache[key];
			
			foreach (KeyValuePair<string, AvatarVO> kvp in avatarVOs)
			{
				if (kvp.Key != key)
					continue;
				// The className is split on '.', with the first part as the body and the second as
				// the head. Names with fewer than two parts yield no info.
				string[] parts = kvp.Value.className.Split('.');
				if (parts.Length < 2)
					continue;

				Dictionary<string, string> dict = new Dictionary<string, string>();
				dict.Add("Head", parts[1]);
				dict.Add("Body", parts[0]);
				avatarInfoCache[key] = dict;
				return dict;
			}
			return null;
		}

		public static UnitLevelVO GetUnitLevelVO(UnitObject unitObject)
		{
			// Resolved through the unit's own level id rather than through unitLevelLookup.
			return GetUnitLevelVO(unitObject.PlayerUnit.unitLevelId);
		}

		#region SPECIAL UNIT COSTS
		public static int GetRepairAllCost()
		{
			// Dependency level 1 maps to index 0. Any level past the table uses the final entry,
			// so level 12 with 10 costs uses index 9.
			int level = GetUpgradeDependencyLevel() - 1;
			LevelCostVO[] lookup = SetupData.repairAllCosts;
			int max = lookup.Length - 1;
			if (level > max)
				return lookup[max].amount;
			return lookup[level].amount;
		}
		#endregion

		#region AVATAR
		public static bool DoesOwnAvatarItem(AvatarItemVO vo)
		{
			// This is a linear check of the player's owned items by equip type and id.
			foreach (PlayerAvatarItemVO playerItemVO in RefreshData.avatarItems)
			{
				if (playerItemVO.equipType == vo.equipType && playerItemVO.avatarItemId == vo.id)
					return true;
			}
			return false;
		}

		public static AvatarItemVO GetMaxAvatarItemAttr()
		{
			return maxAvatarItemAttributes;
		}

		#region AVATAR CHANGE
		public static int GetChangeAvatarHeadCost()
		{
			// The first change is free. The setup cost applies only after the player has changed
			// once.
			if (playerData.hasChangedIdentity)
				return SetupData.avatarChangeCost;
			return 0;
		}

		public static int GetChangeAllianceCost()
		{
			// Follows the same first-change-free rule as the avatar head.
			if (playerData.hasChangedAlliance)
				return SetupData.allianceChangeCost;
			return 0;
		}
		#endregion
		#endregion

		#region ADJUST
		public static void TrackAdjustName(string name)
		{
			// Names with no loaded token are dropped silently.
			if (adjustEvents.ContainsKey(name))
				GameManager.TrackAdjust(adjustEvents[name]);
		}

		private static void TrackDictionaryCost(Dictionary<int, string> dictionary, int cost)
		{
			if (dictionary != null)
			{
				foreach (KeyValuePair<int, string> kvp in dictionary)
				{
					// Every threshold at or below the cost fires. With keys 100, 200 and 500, a
					// cost of 250 fires 100 and 200.
					if (cost >= kvp.Key)
						GameManager.TrackAdjust(kvp.Value);
				}
			}
		}

		public static void TrackTrainAll(int cost)
		{
			// The cost thresholds fire only for a positive cost. The plain "train_all" event fires
			// every time.
			if (cost > 0)
				TrackDictionaryCost(_adjustTrainAllTable, cost);
			GameManager.TrackAdjustName("train_all");
		}

		public static void TrackBuildFast(int cost)
		{
			// Uses the same threshold rule as TrackTrainAll, with the build-fast table.
			if (cost > 0)
				TrackDictionaryCost(_adjustBuildFastTable, cost);
			GameManager.TrackAdjustName("build_fast");
		}

		public static void TrackTaskComplete(string taskId)
		{
			// The event name is "complete_task_" followed directly by the task id, and it fires
			// only when a token was loaded under that name.
			GameManager.TrackAdjustName("complete_task_" + taskId);
		}
		
		public static void TrackTutorialStage(int stageId)
		{
			// The stage number is appended with no separator, for example "tutorial_stage3".
			GameManager.TrackAdjustName("tutorial_stage" + stageId);
		}

		public static void TrackBuyDecoration(int cost)
		{
			// A paid purchase fires the thresholds and "buy_decoration_cost". Every purchase fires
			// "buy_decoration".
			if (cost > 0)
			{
				TrackDictionaryCost(_adjustBuyDecorationTable, cost);
				GameManager.TrackAdjustName("buy_decoration_cost");
			}
			GameManager.TrackAdjustName("buy_decoration");
		}

		private static void AddSplitCost(string inputString, string code, Dictionary<int, string> dictionary)
		{
			// The cost is the text after the last underscore. For example, "train_all_200" maps
			// 200 to its code.
			string[] splitString = inputString.Split('_');
			int cost = GameUtil.StringToInt(splitString[splitString.Length - 1]);
			dictionary[cost] = code;
		}

		public static void LoadAdjustEvents(AdjustEventVO[] events)
		{
			// The threshold tables are rebuilt from scratch. adjustEvents itself is created fresh
			// by SetSetupData just before this call.
			_adjustTrainAllTable = new Dictionary<int, string>();
			_adjustBuildFastTable = new Dictionary<int, string>();
			_adjustBuyDecorationTable = new Dictionary<int, string>();

			foreach (AdjustEventVO vo in events)
			{
				// Every event is also kept by name, including the cost-threshold events.
				adjustEvents[vo.eventName] = vo.code;
				if (vo.eventName.StartsWith("train_all_"))
				{
					AddSplitCost(vo.eventName, vo.code, _adjustTrainAllTable);
				}
				else if (vo.eventName.StartsWith("build_fast_"))
				{
					AddSplitCost(vo.eventName, vo.code, _adjustBuildFastTable);
				}
				else if (vo.eventName.StartsWith("buy_decoration_"))
				{
					AddSplitCost(vo.eventName, vo.code, _adjustBuyDecorationTable);
				}
			}
		}

        #endregion

		#region SETUP DATA
		public static void SetSetupData(SetupDataVO data)
		{
			DebugInfo.Instance.setupData = data;
			// The type dictionaries are emptied first so that data removed from the server does
			// not linger between setups.
			ClearDictionaryVOs();
			adjustEvents = new Dictionary<string, string>();
			if (data.adjustEvents != null)
				LoadAdjustEvents(data.adjustEvents);
			// Each attribute keeps its own maximum across all items. Items with health 100 and
			// radius 3 and with health 80 and radius 5 give health 100 and radius 5.
			maxAvatarItemAttributes = new AvatarItemVO();
			setupData = data;

			if (data.avatarItems != null)
			{
				foreach (AvatarItemVO item in data.avatarItems)
				{
					avatarItemLookup[item.equipType + ":" + item.id] = item;
					maxAvatarItemAttributes.maxHealth = Mathf.Max(maxAvatarItemAttributes.maxHealth, item.maxHealth);
					maxAvatarItemAttributes.attackAPCost = Mathf.Max(maxAvatarItemAttributes.attackAPCost, item.attackAPCost);
					maxAvatarItemAttributes.attackRadius = Mathf.Max(maxAvatarItemAttributes.attackRadius, item.attackRadius);
					maxAvatarItemAttributes.attackVsBuilding = Mathf.Max(maxAvatarItemAttributes.attackVsBuilding, item.attackVsBuilding);
					maxAvatarItemAttributes.attackVsUnit = Mathf.Max(maxAvatarItemAttributes.attackVsUnit, item.attackVsUnit);
				}
			}

			// Resource kits, shields, abilities and levels are indexed only by id. They never
			// enter the by-name table, so GetCoreDataByName cannot find them.
			foreach (ResourceKitVO kit in data.resourceKits)
				resourceKitVOs[kit.id] = kit;

			foreach (ContributorVO contributor in data.contributors)
			{
				gridObjectVOs[contributor.name] = contributor;
				contributorVOs[contributor.id] = contributor;
			}

			foreach (DecorationVO decoration in data.decorations)
			{
				gridObjectVOs[decoration.name] = decoration;
				decorationVOs[decoration.id] = decoration;
			}

			// Spawn pads and terrain may be absent. The other lists are iterated without a null
			// check and are required.
			if (data.spawnpads != null)
			{
				foreach (SpawnPadVO spawnPad in data.spawnpads)
				{
					gridObjectVOs[spawnPad.name] = spawnPad;
					spawnPadVOs[spawnPad.id] = spawnPad;
				}
			}

			foreach (FactoryVO factory in data.factories)
			{
				gridObjectVOs[factory.name] = factory;
				factoryVOs[factory.id] = factory;
			}

			if (data.terrain != null)
			{
				foreach (TerrainVO terrain in data.terrain)
				{
					gridObjectVOs[terrain.name] = terrain;
					terrainVOs[terrain.id] = terrain;
				}
			}

			foreach (ShieldVO shield in data.shields)
				shieldVOs[shield.id] = shield;

			foreach (AbilityVO ability in data.abilities)
				abilityVOs[ability.id] = ability;

			foreach (AvatarVO avatar in data.avatars)
			{
				gridObjectVOs[avatar.name] = avatar;
				avatarVOs[avatar.id] = avatar;
			}

			sortedUnitData = new List<UnitVO>();
			foreach (UnitVO unit in data.units)
			{
				// A unit that throws is logged and skipped, and the loop carries on with the next
				// one.
				try
				{
					// The unit with the smallest population is tracked, for HasMinPopulation.
					if (minPopulationUnit == null || unit.population < minPopulationUnit.population)
						minPopulationUnit = unit;
					gridObjectVOs[unit.name] = unit;
					unitVOs[unit.id] = unit;
					sortedUnitData.Add(unit);
				}
				catch
				{
					DBG.Error("Game::SetSetupData", "Error loading unit type");
				}
			}
			// Units are ordered by sortOrder for display. The unitVOs lookup is unaffected.
			sortedUnitData.Sort((a, b) => a.sortOrder.CompareTo(b.sortOrder));

			foreach (LevelVO levelVO in data.levels)
				levelVOs[levelVO.level] = levelVO;

			foreach (TrapVO trap in data.traps)
			{
				gridObjectVOs[trap.name] = trap;
				trapVOs[trap.id] = trap;
			}

			foreach (SiloVO silo in data.silos)
			{
				gridObjectVOs[silo.name] = silo;
				siloVOs[silo.id] = silo;
			}

			// These lookups must come after every type dictionary is filled, because
			// GetCoreDataByType reads from them. A type it does not handle yields null.
			upgradeDependVO = GetCoreDataByType(data.upgradeDependencyType, data.upgradeDependencyId);
			researchDependVO = GetCoreDataByType(data.researchDependencyType, data.researchDependencyId);
			defenseDependVO = GetCoreDataByType(data.defenseDependencyType, data.defenseDependencyId);

			data.resupplyLookup = new Dictionary<int, LevelCostVO>();
			if (data.unitResupplyData != null)
			{
				DBG.Log("Game::SetSetupData", "Adding resupply data to lookup table...");
				// Dictionary.Add throws if two entries share a level, so each level must appear
				// once in the setup data.
				foreach (LevelCostVO cost in data.unitResupplyData)
					data.resupplyLookup.Add(cost.level, cost);
			}

			data.battleCostLookup = new Dictionary<int, LevelCostVO>();
			if (data.enterBattleCost != null)
			{
				DBG.Log("Game::SetSetupData", "Adding battle cost data to lookup table...");
				foreach (LevelCostVO cost in data.enterBattleCost)
					data.battleCostLookup.Add(cost.level, cost);
			}

			campaignZoneLookup = new Dictionary<string, CampaignZoneVO>();
			if (data.campaignZones != null)
			{
				DBG.Log("Game::SetSetupData", "Fetching Campaign Zone data for setup...");
				foreach (CampaignZoneVO zone in data.campaignZones)
				{
					// The map table is rebuilt on every setup, so a repeated SetSetupData does not
					// keep stale maps.
					zone.mapData = new Dictionary<string, CampaignMapVO>();
					DBG.Log("Game::SetSetupData", "Compiling map data for Zone " + zone.id + " (" + zone.name + ")");
					string previousMapId = string.Empty;
					// Maps are chained in the zone's mapIds order. Each map's lastMapId is the
					// previous map found, and the first map's is empty. IsCampaignMapUnlocked
					// relies on this chain.
					foreach (string mapId in zone.mapIds)
					{
						foreach (CampaignMapVO map in data.campaignMaps)
						{
							if (map.id == mapId)
							{
								DBG.Log("Game::SetSetupData", "\t\tAdding Map " + mapId + " to the Zone (" + zone.name + ")");
								map.zone = zone;
								map.lastMapId = previousMapId;
								zone.mapData[mapId] = map;
								previousMapId = mapId;
							}
						}
					}
					campaignZoneLookup[zone.id] = zone;
				}
			}

			// These services are initialised only after all setup tables are filled and stored,
			// and SETUP_DATA fires last.
			TerritoryControl.Initialise();
			Clans.Initialise();
			EventManager.OnScenarioEvent(EventManager.SETUP_DATA, null);
		}

		public static bool IsMedalSystemActive()
		{
			// With a local server loaded, the map's own flag decides. Otherwise the system is
			// active only when the current map has a local invader.
			if (LocalServer.IsLoaded())
				return MapManager.ThisMap.localMedalSystem;
			PlayerMapDataVO map = MapManager.ThisMap;
			return map != null && map.HasLocalInvader();
		}

		public static int GetMedalVictoryCount()
		{
			PlayerMapDataVO map = MapManager.ThisMap;
			// A missing map or a count of 0 both count as one victory.
			if (map == null)
				return 1;
			int victories = map.localMedalVictory;
			if (victories == 0)
				return 1;
			return victories;
		}

		public static List<GridObjectVO> GetNewUnlocks()
		{
			return newUnlocks;
		}

		public static bool IsWithinEncounterPeriod()
		{
			// The encounter period has begun only when the time is strictly later than its start.
			return GetTime() > refreshData.encounterPeriodStart;
		}

		public static int GetEncountersRemaining()
		{
			// Only DeductEncountersRemaining changes this locally, and SetRefreshData replaces it.
			return refreshData.encountersRemaining;
		}

		public static bool IsNextEncounterReady()
		{
			return IsWithinEncounterPeriod() && GetEncountersRemaining() > 0;
		}

		public static bool HasMinPopulation()
		{
			// False before any unit is loaded. Otherwise it is true when the population service
			// can take the smallest unit's population.
			if (minPopulationUnit != null && Population.CanHave(minPopulationUnit.population))
				return true;
			return false;
		}

		public static void DeductEncountersRemaining()
		{
			// This is a local decrement with no lower bound check, and the next refresh replaces
			// it.
			refreshData.encountersRemaining--;
		}

		public static List<GridObjectVO> GetUnlocksForLevel(int level)
		{
			// Only decorations, contributors, factories, silos and traps are considered, and each
			// needs a positive sortOrder and an exact level match.
			List<GridObjectVO> unlocks = new List<GridObjectVO>();
			foreach (DecorationVO vo in decorationVOs.Values)
			{
				if (vo.sortOrder > 0 && vo.GetLevelRequired() == level)
					unlocks.Add(vo);
			}
			foreach (ContributorVO vo in contributorVOs.Values)
			{
				if (vo.sortOrder > 0 && vo.GetLevelRequired() == level)
					unlocks.Add(vo);
			}
			foreach (FactoryVO vo in factoryVOs.Values)
			{
				if (vo.sortOrder > 0 && vo.GetLevelRequired() == level)
					unlocks.Add(vo);
			}
			foreach (SiloVO vo in siloVOs.Values)
			{
				if (vo.sortOrder > 0 && vo.GetLevelRequired() == level)
					unlocks.Add(vo);
			}
			foreach (TrapVO vo in trapVOs.Values)
			{
				if (vo.sortOrder > 0 && vo.GetLevelRequired() == level)
					unlocks.Add(vo);
			}
			return unlocks;
		}

		public static void SetMoveGridObserver(TravellingObject observer)
		{
			moveGridObserver = observer;
		}

		public static TravellingObject GetMoveGridObserver()
		{
			// An observer that has gone invalid is dropped, so later calls return null without
			// checking it again.
			if (moveGridObserver == null || !moveGridObserver.IsValid())
			{
				moveGridObserver = null;
				return null;
			}
			return moveGridObserver;
		}

		public static void ClearTrainingQueue()
		{
			// A new list replaces the old one. A caller still holding the list from
			// GetTrainingUnits keeps the old contents.
			trainingQueue = new List<PlayerUnitVO>();
		}

		public static void ClearDictionaryVOs()
		{
			// Only the dictionaries listed here are emptied. SetSetupData calls this before
			// refilling them.
			resourceKitVOs.Clear();
			contributorVOs.Clear();
			teleporterVOs.Clear();
			decorationVOs.Clear();
			avatarItemLookup.Clear();
			factoryVOs.Clear();
			terrainVOs.Clear();
			abilityVOs.Clear();
			shieldVOs.Clear();
			avatarVOs.Clear();
			unitVOs.Clear();
			trapVOs.Clear();
			siloVOs.Clear();
		}

		public static GridObjectVO GetCoreDataByType(string type, string id)
		{
			// The type string selects the dictionary. An unknown type or an unknown id gives null.
			switch (type)
			{
			case "contributor":
				return GetContributorCoreData(id);
			case "decoration":
				return GetDecorationCoreData(id);
			case "spawnpad":
				return GetSpawnPadCoreData(id);
			case "teleporter":
				return GetTeleporterCoreData(id);
			case "avatar":
				return GetAvatarCoreData(id);
			case "factory":
				return GetFactoryCoreData(id);
			case "terrain":
				return GetTerrainCoreData(id);
			case "trap":
				return GetTrapCoreData(id);
			case "unit":
				return GetUnitCoreData(id);
			case "silo":
				return GetSiloCoreData(id);
			default:
				return null;
			}
		}

		public static GridObjectVO GetCoreDataByName(string name)
		{
			// This finds any definition indexed by name in SetSetupData, whatever its type.
			if (gridObjectVOs.ContainsKey(name))
				return gridObjectVOs[name];
			return null;
		}

		public static ResourceKitVO GetResourceKitCoreData(string coreId)
		{
			if (resourceKitVOs.ContainsKey(coreId))
				return resourceKitVOs[coreId];
			return null;
		}

		public static ContributorVO GetContributorCoreData(string coreId)
		{
			if (contributorVOs.ContainsKey(coreId))
				return contributorVOs[coreId];
			return null;
		}

		public static SpawnPadVO GetSpawnPadCoreData(string coreId)
		{
			if (spawnPadVOs.ContainsKey(coreId))
				return spawnPadVOs[coreId];
			return null;
		}

		public static DecorationVO GetDecorationCoreData(string coreId)
		{
			if (decorationVOs.ContainsKey(coreId))
				return decorationVOs[coreId];
			return null;
		}

		public static FactoryVO GetFactoryCoreData(string coreId)
		{
			if (factoryVOs.ContainsKey(coreId))
				return factoryVOs[coreId];
			return null;
		}

		public static TeleporterVO GetTeleporterCoreData(string coreId)
		{
			if (teleporterVOs.ContainsKey(coreId))
				return teleporterVOs[coreId];
			return null;
		}

		public static TerrainVO GetTerrainCoreData(string coreId)
		{
			if (terrainVOs.ContainsKey(coreId))
				return terrainVOs[coreId];
			return null;
		}

		public static TrapVO GetTrapCoreData(string coreId)
		{
			if (trapVOs.ContainsKey(coreId))
				return trapVOs[coreId];
			return null;
		}

		public static AvatarVO GetAvatarCoreData(string coreId)
		{
			if (avatarVOs.ContainsKey(coreId))
				return avatarVOs[coreId];
			return null;
		}

		public static LevelVO GetLevelData(int level)
		{
			if (levelVOs.ContainsKey(level))
				return levelVOs[level];
			return null;
		}

		public static int GetTotalTrainCost()
		{
			// Started and queued units add their own rush cost. Units still waiting to train add
			// their trainNowCost, scaled by GameUtil.ScaleCost.
			int total = 0;
			int time = GetTime();
			foreach (PlayerUnitVO vo in GetTrainingUnits())
			{
				total += vo.RushTrainCost();
			}
			foreach (KeyValuePair<int, UnitVO> kvp in GetWaitingToTrain())
			{
				UnitVO levelData = kvp.Value.LevelData;
				total += GameUtil.ScaleCost(levelData.trainNowCost, time, levelData.trainingTime);
			}
			return total;
		}

		public static ShieldVO GetShieldCoreData(string coreId)
		{
			if (shieldVOs.ContainsKey(coreId))
				return shieldVOs[coreId];
			return null;
		}

		public static UnitVO GetUnitCoreData(string coreId)
		{
			if (unitVOs.ContainsKey(coreId))
				return unitVOs[coreId];
			return null;
		}

		public static SiloVO GetSiloCoreData(string coreId)
		{
			if (siloVOs.ContainsKey(coreId))
				return siloVOs[coreId];
			return null;
		}

		public static AbilityVO GetAbilityCoreData(string coreId)
		{
			if (abilityVOs.ContainsKey(coreId))
				return abilityVOs[coreId];
			return null;
		}
		#endregion SETUP DATA

		#region TARGETS
		public static Dictionary<string, PlayerAttackInfoVO[]> GetTargetLists()
		{
			// The keys name the battle map tabs. The active tab and GetRandomTargets return the
			// same array.
			Dictionary<string, PlayerAttackInfoVO[]> lists = new Dictionary<string, PlayerAttackInfoVO[]>();
			lists.Add("battleMapTabActive", GetActiveTargets());
			lists.Add("battleMapTabMostWanted", GetMostWantedTargets());
			lists.Add("battleMapTabInProgress", GetInProgressTargets());
			lists.Add("battleMapTabAllies", GetAllianceTargets());
			lists.Add("battleMapTabEnemies", GetEnemyTargets());
			lists.Add("battleMapTabBattlegrounds", GetWastelandTargets());
			return lists;
		}

		public static PlayerAttackInfoVO[] GetRandomTargets()
		{
			return refreshData.randomTargets;
		}

		public static PlayerAttackInfoVO[] GetActiveTargets()
		{
			return refreshData.randomTargets;
		}

		public static PlayerAttackInfoVO[] GetInProgressTargets()
		{
			return refreshData.attackTargets;
		}

		public static PlayerAttackInfoVO[] GetWastelandTargets()
		{
			List<PlayerAttackInfoVO> targets = new List<PlayerAttackInfoVO>();
			// This sorts the shared campaign id list in place.
			SingleplayerCampaign.CampaignIds.Sort();
			foreach (string campaignId in SingleplayerCampaign.CampaignIds)
			{
				targets.Add(GetCampaign(campaignId));
			}
			return targets.ToArray();
		}

		public static void SetAttackList(AttackListVO vo)
		{
			attackList = vo;
			EventManager.OnScenarioEvent(EventManager.ATTACK_LIST_UPDATED, vo);
		}

		public static AttackListVO GetAttackList()
		{
			return attackList;
		}

		public static int GetEncounterUnitCount()
		{
			int count = 0;
			// Only living, valid encounter units on the map are counted.
			foreach (GridObject gridObject in MapManager.GetGridObjects())
			{
				UnitObject unit = gridObject as UnitObject;
				if (unit != null && unit.IsEncounterUnit())
				{
					if (unit.IsDead(false) || !unit.IsValid())
						continue;
					count++;
				}
			}
			return count;
		}

		private static PlayerAttackInfoVO GetCampaign(string name)
		{
			// Campaign targets have player id "0" and are flagged as campaign maps. targetMapId is
			// null when no campaign map uses that file name.
			PlayerAttackInfoVO vo = new PlayerAttackInfoVO();
			vo.targetMapId = CampaignFileToId(name);
			vo.isCampaignMap = true;
			vo.playerId = "0";
			vo.name = name;
			return vo;
		}

		public static PlayerAttackInfoVO[] GetMostWantedTargets()
		{
			return refreshData.mostWanted;
		}

		public static PlayerAttackInfoVO[] GetModeratorTargets()
		{
			return refreshData.moderatorPlayers;
		}

		public static PlayerAttackInfoVO[] GetAllianceTargets()
		{
			return refreshData.allianceMembers;
		}

		public static PlayerAttackInfoVO[] GetEnemyTargets()
		{
			return refreshData.enemies;
		}
		#endregion TARGETS

		#region REPAIR
		public static void RepairAllObjects(bool bInstantly = false)
		{
			List<GridObject> gridObjects = MapManager.GetGridObjects();
			// The instant path finishes repairs at once. Objects still under construction are
			// skipped in both paths.
			if (bInstantly)
			{
				foreach (GridObject gridObject in gridObjects)
				{
					if (BuildableObject.IsObjectBuilding(gridObject))
						continue;
					RepairableObject repairable = gridObject as RepairableObject;
					if (repairable != null)
						repairable.FinishRepair();
				}
			}
			else
			{
				// The loop runs backwards, and nulls are skipped, because starting a repair may
				// change the list.
				for (int i = gridObjects.Count - 1; i >= 0; i--)
				{
					GridObject gridObject = gridObjects[i];
					if (gridObject == null)
						continue;
					if (BuildableObject.IsObjectBuilding(gridObject))
						continue;
					if (gridObject is RepairableObject)
						(gridObject as RepairableObject).StartRepair();
				}
			}
		}

		public static bool DoObjectsNeedRepair(bool repairNow = false)
		{
			// Returns at the first damaged object. Unless repairNow is set, only objects already
			// repairing count. Objects under construction and static decorations never count.
			foreach (GridObject gridObject in MapManager.GetGridObjects())
			{
				int maxHealth = gridObject.GetMaxHealth();
				RepairableObject repairable = gridObject as RepairableObject;
				// Objects with no max health have no health to restore.
				if (repairable == null || maxHealth == 0)
					continue;
				if (!repairNow && !repairable.IsRepairing())
					continue;
				BuildableObject buildable = gridObject as BuildableObject;
				if (buildable != null && buildable.IsBuilding())
					continue;
				DecorationObject decoration = gridObject as DecorationObject;
				if (decoration != null && decoration.IsStatic())
					continue;
				if (gridObject.GetHealth() < maxHealth)
				{
					DBG.Log("Game::DoObjectsNeedRepair", gridObject.GetIdentityString() + " needs repair, starting repair now...");
					return true;
				}
			}
			return false;
		}
		#endregion REPAIR

		public static void SetLastBoostAllTime(int time)
		{
			lastBoostAllTime = time;
		}

		public static int GetBoostAllCooldown()
		{
			// For example, last use at 1000 with a cooldown of 300 at time 1200 leaves 100. Past
			// the end the result stays 0.
			int cooldownEnd = lastBoostAllTime + SetupData.boostAllCooldown;
			int timeLeft = cooldownEnd - GetTime();
			return Math.Max(timeLeft, 0);
		}

		public static float GetLootMultiplier(int attackerLevel, int targetLevel)
		{
			// A positive diff means the attacker is the higher level. Fighting up pays more and
			// fighting down pays less. For example, attacker 5 against target 7 gives diff -2 and
			// 1.5x. Attacker 9 against target 4 gives diff 5, which falls to the default 0.05x.
			// Equal levels give 1x.
			int diff = attackerLevel - targetLevel;
			if (diff < 0)
			{
				switch (-diff)
				{
				case 1:
					return 1.1f;
				case 2:
					return 1.5f;
				default:
					return 2f;
				}
			}
			if (diff > 0)
			{
				switch (diff)
				{
				case 1:
					return 0.9f;
				case 2:
					return 0.5f;
				case 3:
					return 0.25f;
				default:
					return 0.05f;
				}
			}
			return 1f;
		}

		public static void RestartNextGetTimeData()
		{
			int interval = 10;
			if (SettingsManager.Server != null)
				interval = SettingsManager.Server.timeSyncInterval;
			// The interval defaults to 10 s when there are no server settings.
			nextGetTimeData = Time.realtimeSinceStartup + interval;
		}

		public static void SetQuality(bool highSpec)
		{
			// The setting is saved only when the value actually changes.
			BoolSetting setting = SettingsManager.GetSetting<BoolSetting>("highSpec");
			if (setting.currentValue != highSpec)
			{
				setting.SetValue(highSpec);
				SettingsManager.Save();
			}
		}

		public static void SetQuality(string quality)
		{
			if (!GameSettings.Read.allowHardGfxChange)
			{
				DBG.Warning("Game::SetQuality", "Not setting quality level. Hard graphics change is disabled.");
				return;
			}
			// The level is chosen by name. An unknown name changes nothing, and a match also
			// unloads unused assets.
			string[] names = QualitySettings.names;
			for (int i = 0; i < names.Length; i++)
			{
				if (names[i] == quality)
				{
					QualitySettings.SetQualityLevel(i, false);
					Resources.UnloadUnusedAssets();
					return;
				}
			}
		}

		#region ALERT MODE
		public static void UpdateAlertMode()
		{
			// Alert mode is on when encounter units exist, when the map has invaders, or when a
			// scenario runs on another player's map.
			bool wasAlertMode = isAlertMode;
			isAlertMode = false;
			if (MapManager.GetEncounterUnitCount() > 0)
				isAlertMode = true;
			PlayerMapDataVO map = MapManager.ThisMap;
			if (map != null && map.GetInvaderCount() > 0)
				isAlertMode = true;
			if (ScenarioManager.IsActive() && !MapManager.IsLocalPlayersMap())
				isAlertMode = true;

			// The first evaluation after a reset always reports its state, flagged as initial.
			// Later calls report only changes.
			if (firstAlertMode)
			{
				EventManager.OnAlertModeChanged(isAlertMode, true);
				firstAlertMode = false;
				return;
			}
			if (wasAlertMode && !isAlertMode)
				EventManager.OnAlertModeChanged(false, false);
			else if (!wasAlertMode && isAlertMode)
				EventManager.OnAlertModeChanged(true, false);
		}

		public static void ResetAlertMode()
		{
			firstAlertMode = true;
			isAlertMode = false;
		}

		public static void SetAlertMode(bool enabled)
		{
			// No event is sent here. The next UpdateAlertMode compares its result against this
			// value.
			isAlertMode = enabled;
		}

		public static bool IsAlertMode()
		{
			return isAlertMode;
		}
		#endregion ALERT MODE

		public static void ResetPlaceRequests()
		{
			// A new dictionary replaces the old one, so pending placements are forgotten without
			// being removed from the scene.
			placeRequests = new Dictionary<string, PlaceObjectInfo>();
		}

		#region TRANSPORTER
		private static void UpdateTransporterUnitsArray()
		{
			// This is a fresh snapshot on every change. Callers holding the old array keep seeing
			// the old contents.
			transporterUnits = new PlayerUnitVO[transporterLookup.Count];
			transporterLookup.Values.CopyTo(transporterUnits, 0);
		}

		public static void ResetTransporter()
		{
			transporterLookup.Clear();
			UpdateTransporterUnitsArray();
		}

		public static UnitVO GetMinPopulationUnit()
		{
			return minPopulationUnit;
		}

		public static PlayerUnitVO[] GetTransporterUnits()
		{
			// A null array is rebuilt first. Normally the static constructor has already built it.
			if (transporterUnits == null)
				UpdateTransporterUnitsArray();
			return transporterUnits;
		}

		public static int GetTransporterUnitCount()
		{
			if (transporterUnits == null)
				UpdateTransporterUnitsArray();
			return transporterUnits.Length;
		}

		public static Dictionary<string, int> GetTransporterAmounts()
		{
			// This counts records per unit id. Two records of one unit and one of another give
			// counts of 2 and 1.
			Dictionary<string, int> amounts = new Dictionary<string, int>();
			foreach (PlayerUnitVO vo in transporterUnits)
			{
				if (!amounts.ContainsKey(vo.unitId))
					amounts[vo.unitId] = 0;
				amounts[vo.unitId] = amounts[vo.unitId] + 1;
			}
			return amounts;
		}

		public static int GetTransporterCountByName(string name)
		{
			// The name must resolve to a unit definition, and any other type gives 0. Matches are
			// counted by the unit's id.
			UnitVO unitVO = GetCoreDataByName(name) as UnitVO;
			if (unitVO == null)
				return 0;
			string unitId = unitVO.id;
			int count = 0;
			foreach (PlayerUnitVO vo in transporterUnits)
			{
				if (vo.unitId == unitId)
					count++;
			}
			return count;
		}

		public static PlayerUnitVO FindTransporterUnit(string id)
		{
			// A null id gives null. Avatar records must be looked up with their "avatar_" prefix.
			if (id != null && transporterLookup.ContainsKey(id))
				return transporterLookup[id];
			return null;
		}

		public static void RemoveFromTransporter(PlayerUnitVO vo)
		{
			string key = vo.id;
			// Avatar records get a prefix so that an avatar and a unit sharing an id do not
			// overwrite each other. Adding and removing must build the key the same way.
			if (vo is PlayerAvatarVO)
				key = "avatar_" + key;
			DBG.Log("Game::RemoveFromTransporter", "Removing " + key + " from the transporter");
			transporterLookup.Remove(key);
			UpdateTransporterUnitsArray();
			EventManager.OnTransporterRemoved(vo);
		}

		public static void AddToTransporter(PlayerUnitVO vo)
		{
			// -1 marks the unit as having no grid position. Its action point time and deploy flag
			// are cleared, and an entry with the same key is replaced.
			vo.colPosition = -1;
			vo.rowPosition = -1;
			vo.lastActionPointTime = 0;
			vo.awaitingDeploy = false;
			string key = vo.id;
			if (vo is PlayerAvatarVO)
				key = "avatar_" + key;
			transporterLookup[key] = vo;
			UpdateTransporterUnitsArray();
			EventManager.OnTransporterAdded(vo);
		}
		#endregion TRANSPORTER

		#region TRAINING
		public static PlayerUnitVO FindTrainingUnit(string id)
		{
			// This is a linear search by the record's own id, not by unit type.
			foreach (PlayerUnitVO vo in trainingQueue)
			{
				if (vo.id == id)
					return vo;
			}
			return null;
		}

		public static List<PlayerUnitVO> GetTrainingUnits()
		{
			return trainingQueue;
		}

		public static int GetFinalTrainTime()
		{
			return finalTrainTime;
		}

		public static void CancelTrainingUnit(string coreId)
		{
			PlayerUnitVO cancelVO = null;
			// The last queued unit of this type is chosen. This only sends the cancel request, and
			// the queue is not changed here.
			foreach (PlayerUnitVO vo in trainingQueue)
			{
				if (vo.unitId == coreId)
					cancelVO = vo;
			}
			if (cancelVO != null)
				ActionManager.DoRequestCancelTrain(cancelVO);
		}

		public static int GetTrainTimeLeft(string coreId)
		{
			int timeLeft = -1;
			int time = GetTime();
			for (int i = 0; i < trainingQueue.Count; i++)
			{
				PlayerUnitVO vo = trainingQueue[i];
				if (vo.unitId != coreId)
					continue;
				if (vo.trainingStartTime == 0)
					continue;
				// Only the first started unit of the type is measured. The method returns -1 if
				// none has started.
				int endTime = vo.trainingStartTime + vo.GetCoreData().LevelData.trainingTime;
				timeLeft = endTime - time;
				break;
			}
			return timeLeft;
		}

		public static int GetFinalTrainDuration()
		{
			return finalTrainDuration;
		}

		/// <summary>
		/// Started units add their remaining time and queued units add their full time. For
		/// example, at time 100, with one unit started at 90 lasting 30 and one queued unit lasting
		/// 20, the result is 100 + 20 + 20 = 140 and the duration is 50.
		/// </summary>
		public static void UpdateFinalTrainTime()
		{
			int time = GetTime();
			finalTrainTime = time;
			finalTrainDuration = 0;
			for (int i = 0; i < trainingQueue.Count; i++)
			{
				PlayerUnitVO vo = trainingQueue[i];
				int trainingTime = vo.GetCoreData().trainingTime;
				int endTime = vo.trainingStartTime + trainingTime;
				if (vo.trainingStartTime > 0)
					finalTrainTime += endTime - time;
				else
					finalTrainTime += trainingTime;
				finalTrainDuration += trainingTime;
			}
			// A started unit that is already overdue can push the total below now, so the result
			// is clamped to the present.
			finalTrainTime = Math.Max(finalTrainTime, time);
			finalTrainDuration = Math.Max(finalTrainDuration, 0);
		}

		public static void RemoveFromTraining(PlayerUnitVO vo)
		{
			trainingQueue.Remove(vo);
			EventManager.OnTrainingRemoved(vo);
		}

		public static void AddToTraining(PlayerUnitVO vo)
		{
			// The first unit added while no type is current becomes the current type, which
			// DoUpdateNextUnitSlot prefers.
			if (string.IsNullOrEmpty(currentTrainCoreId))
				currentTrainCoreId = vo.unitId;
			trainingQueue.Add(vo);
			EventManager.OnTrainingAdded(vo);
		}
		#endregion TRAINING

		public static void SetAvatarName(string name)
		{
			// Both the displayed name and the flag that the name has been changed are set locally.
			refreshData.avatarName = name;
			playerData.hasChangedName = true;
			UI.SetAvatarName(name);
		}

		public static void GoToLocalMap()
		{
			// Any loaded campaign map is cleared first. When the player is on another map, the
			// room id is pointed at their own map and all units are recalled.
			SingleplayerCampaign campaign = SingleplayerCampaign.Get();
			if (campaign != null)
				campaign.ClearMap();
			if (!MapManager.IsLocalPlayersMap())
			{
				ActionManager.roomMapId = PlayerData.mapId;
				ActionManager.DoRequestRecallAllUnits();
			}
		}

		public static void GetNewsStories()
		{
			server.DoRequestGetNewsStories();
		}

		public static void SetGhostObject(GridObject ghostObject, GhostCallback ghostCallback = null, bool ghostAutoRemove = true)
		{
			// A previous ghost is cleared first, so its callback and auto-removal run before the
			// new ghost takes over.
			if (GameManager.ghostObject != null)
				ClearGhostObject();
			GameManager.ghostAutoRemove = ghostAutoRemove;
			GameManager.ghostCallback = ghostCallback;
			GameManager.ghostObject = ghostObject;
			pauseGhostObject = false;
		}

        #region Campaign

        public static Dictionary<string, CampaignMapVO> GetCampaignZoneMaps(string zoneId)
        {
            // Returns null for an unknown zone. The map table is the one built in SetSetupData.
            if (campaignZoneLookup.ContainsKey(zoneId))
                return campaignZoneLookup[zoneId].mapData;
            return null;
        }

        /// <summary>
        /// returns zone's data
        /// </summary>
        /// <param name="zoneId"></param>
        /// <returns></returns>
        public static CampaignZoneVO GetCampaignZoneData(string zoneId)
        {
            if (campaignZoneLookup.ContainsKey(zoneId))
                return campaignZoneLookup[zoneId];
            return null;
        }

        /// <summary>
        /// returns map's data
        /// </summary>
        /// <param name="mapId"></param>
        /// <returns></returns>
        public static CampaignMapVO GetCampaignMapData(string mapId)
        {
            // This searches the setup's map list directly, not the per-zone tables.
            foreach (CampaignMapVO vo in SetupData.campaignMaps)
            {
                if (vo.id == mapId)
                    return vo;
            }
            return null;
        }

        public static bool IsCampaignMapComplete(string mapId)
        {
            // A map counts as complete when its id appears in the refresh data's campaign list.
            foreach (string id in RefreshData.campaignIds)
            {
                if (id == mapId)
                    return true;
            }
            return false;
        }

		public static string CampaignFileToId(string fileName)
		{
			// This maps a file name to its map id, and returns null when no map uses that file.
			foreach (CampaignMapVO vo in SetupData.campaignMaps)
			{
				if (vo.fileName == fileName)
					return vo.id;
			}
			return null;
		}	

        public static bool IsCampaignZoneUnlocked(CampaignZoneVO vo)
        {
            // A zone opens once the upgrade dependency level reaches its minLevel.
            if (GetUpgradeDependencyLevel() >= vo.minLevel)
                return true;
            return false;
        }

        public static bool IsCampaignZoneUnlocked(string zoneId)
        {
            CampaignZoneVO vo = GetCampaignZoneData(zoneId);
            if (vo != null && IsCampaignZoneUnlocked(vo))
                return true;
            return false;
        }

        public static bool IsCampaignMapUnlocked(string mapId)
        {
            // The debug setting opens every map. Otherwise the map's zone must be open, and the
            // map before it in the zone must be complete.
            if (GameSettings.Read.unlockAllSingleplayer)
                return true;
            CampaignMapVO vo = GetCampaignMapData(mapId);
            if (vo == null)
                return false;
            if (vo.zone == null)
            {
                DBG.Error("Game::IsCampaignUnlocked", "Campaign (" + mapId + ") is not attached to any zone!");
                return false;
            }
            if (!IsCampaignZoneUnlocked(vo.zone))
                return false;
            //check for the last map
            if (String.IsNullOrEmpty(vo.lastMapId))
                return true;
            return IsCampaignMapComplete(vo.lastMapId);
        }

        #endregion

        public static string GetAvatarHeadName(string avatarId)
		{
			// Convert.ToInt32 throws when the id is not a number.
			int id = Convert.ToInt32(avatarId);
			return GetAvatarHeadName(id);
		}

		public static string GetAvatarHeadName(int avatarId)
		{
			Dictionary<string, string> result = GetAvatarInfo(avatarId);
			if (result != null)
				return result["Head"];
			// "M1" is used when no avatar info is found.
			return "M1";
		}
		
		public static GridObject GetGhostObject()
		{
			return ghostObject;
		}
		
		public static void ClearGhostObject()
		{
			if (ghostObject == null)
				return;
			// The callback runs while the object still exists, before any removal.
			if (ghostCallback != null)
				ghostCallback(ghostObject);
			if (ghostAutoRemove)
				ghostObject.RemoveFromScene(false);
			ghostCallback = null;
			ghostObject = null;
		}
		
		#region Steering
		private static void PlaceObjectUpdate()
		{
			// Only unit placement is steered here. The finger index stays -1 until On_TouchStart
			// assigns one.
			if (!IsPlacingObject() || !IsPlacingUnit())
				return;
			if (placeObjectInfo.fingerIndex == -1)
				return;
			Vector2 pos = EasyTouch.GetFingerPosition(placeObjectInfo.fingerIndex);
			if (!UIManager.IsPanelAt(pos))
			{
				GridObject go = placeObjectInfo.gridObject;
				Vector2 realPos = GameUtil.ScreenPointToWorldXY(pos);
				Vector3 currPosition = go.transform.position;
				// Adding 0.5 before flooring rounds to the nearest whole tile. For example, 3.4
				// becomes 3, 3.5 becomes 4, and -0.6 becomes -1.
				float newX = Mathf.Floor(realPos.x + 0.5f);
				float newY = Mathf.Floor(realPos.y + 0.5f);
				go.SetWorldPos(new Vector3(newX, currPosition.y, newY));
				if (newX != currPosition.x || newY != currPosition.z)
				{
					Vector2 oldPos = new Vector2(currPosition.x, currPosition.z);
					Vector2 newPos = new Vector2(newX, newY);
					int rotation = go.GetRotation();
					go.OnGhostMove(oldPos, newPos, rotation, rotation);
				}
			}
		}

		public static void StartSlowmo(GridObject gridObject)
		{
			// A slow motion that is already running, or the 5 s cooldown, blocks a new one.
			if (Time.timeScale < 1f || Time.time < nextSlowmoTime)
				return;
			
			Vector2 target = gridObject.GetPos(false);
			bool skipNormal = gridObject.ShouldSkipSlowmoEffect();

			if (!skipNormal)
			{
				Camera.SetTweenSpeed(.3f);
				Camera.TweenTo(target);
				Camera.SetTweenSpeed(.3f);
				Camera.TweenView(7f);
				Camera.SetTweenSpeed(3f);
				Camera.TweenTo(Camera.GetAngle() + 180);
			}

			// Selection and the UI are disabled in a zero-delay one-shot Timer rather than
			// directly.
			new Timer(0, 1, delegate() {
				SelectionManager.Disable ();
				UIManager.Disable();
			});
			gridObject.OnStartSlowmo();
			
			nextSlowmoTime = Time.time + 5f;
			// Objects that skip the effect still get the UI lock and the cooldown, but keep normal
			// speed.
			if (!skipNormal)
				Time.timeScale = 0.25f;
		}

		public static void PlayGhostObject()
		{
			pauseGhostObject = false;
		}

		public static void PauseGhostObject()
		{
			pauseGhostObject = true;
		}

		private static void GhostObjectUpdate()
		{
			// A missing or paused ghost, or one with no finger, resets the finger tracking so the
			// next touch starts a new grace period.
			if (ghostObject == null || pauseGhostObject || ghostObject.GetFingerIndex() == -1) {
				wasFingerDownLast = false;
				return;
			}
			
			Vector2 pos = EasyTouch.GetFingerPosition(ghostObject.GetFingerIndex());
			// EasyTouch reports zero when the finger is no longer down. That ends the drag, and a
			// ghost with a callback is cleared.
			if (pos == Vector2.zero)
			{
				if (ghostCallback != null)
					SelectionManager.ClearGhostObject();
				wasFingerDownLast = false;
				return;
			}
			if (!wasFingerDownLast)
			{
				wasFingerDownLast = true;
				// There is a short grace period after the finger first lands, so a tap does not
				// jump the ghost to the touch point.
				nextCanMoveGhost = Time.realtimeSinceStartup + 0.15f;
			}

			if (SelectionManager.IsBlocked())
				return;

			if (!ScenarioManager.CanDrag(ghostObject))
				return;

			if (Time.realtimeSinceStartup >= nextCanMoveGhost && !UIManager.IsPanelAt(pos))
			{
				Vector2 realPos = GameUtil.ScreenPointToWorldXY(pos);
				Vector3 currPosition = ghostObject.transform.position;
				// This snaps the ghost to the grid the same way as placed objects. OnGhostMove
				// fires only when the tile actually changes.
				float newX = Mathf.Floor(realPos.x + 0.5f);
				float newY = Mathf.Floor(realPos.y + 0.5f);
				ghostObject.transform.position = new Vector3(newX, currPosition.y, newY);
				if (newX != currPosition.x || newY != currPosition.z)
				{
					Vector2 oldPos = new Vector2(currPosition.x, currPosition.z);
					Vector2 newPos = new Vector2(newX, newY);
					int rotation = ghostObject.GetRotation();
					ghostObject.OnGhostMove(oldPos, newPos, rotation, rotation);
					UI.UpdateMoveMode();
				}
			}
		}
		#endregion Steering

		#region UNIT THINKS
		private static void DoTrainUnitThink(int index, int curTime)
		{
			// Unstarted units are skipped. With a start at 100 and a training time of 30,
			// completion is requested from time 130 on.
			PlayerUnitVO playerUnit = trainingQueue[index];
			if (playerUnit.trainingStartTime == 0)
				return;
			
			UnitVO unitVO = GetUnitCoreData(playerUnit.unitId);
			UnitVO levelVO = unitVO.LevelData;
			
			if (curTime >= playerUnit.trainingStartTime + levelVO.trainingTime)
			{
				ActionManager.DoRequestCompleteTrain(playerUnit);
			}
		}

		public static string GetCurrentTrainCoreId()
		{
			return currentTrainCoreId;
		}

		public static void DoUpdateNextUnitSlot()
		{
			// An empty queue clears the current type. Otherwise, with no unit started, the next
			// unit of the current type is started, or else the first unstarted unit.
			if (trainingQueue.Count == 0)
			{
				currentTrainCoreId = null;
				return;
			}
			PlayerUnitVO trainUnit = null;
			for (int i = 0; i < trainingQueue.Count; i++)
			{
				PlayerUnitVO training = trainingQueue[i];
				// Only one unit trains at a time. If any unit has started, nothing new is started.
				if (training.trainingStartTime > 0)
				{
					return;
				}
			}
			
			// The unit type that trained last is preferred, so consecutive units of one type stay
			// together.
			if (!String.IsNullOrEmpty(currentTrainCoreId))
			{
				for (int i = 0; i < trainingQueue.Count; i++)
				{
					PlayerUnitVO training = trainingQueue[i];
					if (training.unitId == currentTrainCoreId)
					{
						trainUnit = training;
						break;
					}
				}
			}
			
			if (trainUnit == null)
			{
				for (int i = 0; i < trainingQueue.Count; i++)
				{
					PlayerUnitVO training = trainingQueue[i];
					if (training.trainingStartTime == 0)
					{
						trainUnit = training;
						break;
					}
				}
			}
			
			if (trainUnit != null)
			{
				currentTrainCoreId = trainUnit.unitId;
				ActionManager.DoRequestStartTrainUnit(trainUnit);
			}
		}
		
		public static void RemoveAttackTarget(string playerId)
		{
			RefreshDataVO refreshData = RefreshData;
			bool changed = false;
			// Each list is copied, the last entry with the target id is dropped, and the array is
			// replaced. The UI lists are refreshed at the end.
			if (refreshData.enemies != null)
			{
				List<PlayerAttackInfoVO> list = refreshData.enemies.ToList();
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (list[i].targetId == playerId)
					{
						list.RemoveAt(i);
						changed = true;
						break;
					}
				}
				if (changed)
					refreshData.enemies = list.ToArray();
			}
			if (refreshData.attackTargets != null)
			{
				List<PlayerAttackInfoVO> list = refreshData.attackTargets.ToList();
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (list[i].targetId == playerId)
					{
						list.RemoveAt(i);
						changed = true;
						break;
					}
				}
				if (changed)
					refreshData.attackTargets = list.ToArray();
			}
			UI.UpdateTargetLists();
		}
		
		public static void AddAttackTarget(PlayerAttackInfoVO attackInfo)
		{
			RefreshDataVO refreshData = RefreshData;
			bool exists = false;
			// An existing entry for the same target is replaced in place, and a new one is
			// appended. A null list stays null and does not receive the target.
			if (refreshData.enemies != null)
			{
				exists = false;
				for (int i = 0; i < refreshData.enemies.Length; i++)
				{
					PlayerAttackInfoVO vo = refreshData.enemies[i];
					if (vo.targetId == attackInfo.targetId)
					{
						refreshData.enemies[i] = attackInfo;
						exists = true;
						break;
					}
				}
				if (!exists)
					refreshData.enemies = GameUtil.AddToArray(refreshData.enemies, attackInfo, true);
			}
			if (refreshData.attackTargets != null)
			{
				exists = false;
				for (int i = 0; i < refreshData.attackTargets.Length; i++)
				{
					PlayerAttackInfoVO vo = refreshData.attackTargets[i];
					if (vo.targetId == attackInfo.targetId)
					{
						refreshData.attackTargets[i] = attackInfo;
						exists = true;
						break;
					}
				}
				if (!exists)
					refreshData.attackTargets = GameUtil.AddToArray(refreshData.attackTargets, attackInfo, true);
			}
			UI.UpdateTargetLists();
		}
		
		private static void UpdateTrainingQueue()
		{
			int curTime = GetTime();
			// The loop runs backwards because completing a unit can remove it from the queue
			// during this pass.
			for (int i = trainingQueue.Count - 1; i >= 0; i--)
			{
				DoTrainUnitThink(i, curTime);
			}
			
			PlayerUnitLevelVO researchVO = GetResearchData();
			if (researchVO != null && researchVO.GetTimeLeft() <= 0 && !researchVO.active)
			{
				ActionManager.DoRequestCompleteResearch(GetUnitCoreData(researchVO.unitId));
			}
		}
		
		public static int GetTrainingCountTotal(string coreId = null)
		{
			// A null or empty coreId counts every unit. Units waiting to train are included along
			// with the queue.
			bool allUnits = String.IsNullOrEmpty(coreId);
			int sum = 0;
			for (int i = 0; i < trainingQueue.Count; i++)
			{
				PlayerUnitVO vo = trainingQueue[i];
				if (allUnits || vo.GetCoreId() == coreId)
					sum++;
			}
			
			foreach (KeyValuePair<int, UnitVO> kvp in waitingToTrain)
			{
				UnitVO vo = kvp.Value;
				if (allUnits || vo.id == coreId)
					sum++;
			}
			
			return sum;
		}
		
		public static int GetTrainingUnitCount()
		{
			// Only units that have started count. Queued units are left out.
			int sum = 0;
			for (int i = 0; i < trainingQueue.Count; i++)
			{
				PlayerUnitVO vo = trainingQueue[i];
				if (vo.trainingStartTime > 0)
					sum++;
			}
			return sum;
		}

		public static void On_TouchStart(Gesture gesture)
		{
			// During unit placement, a touch after the delay takes the finger and disables
			// selection for the drag. For other placements, the finger is handed to the placed
			// object.
			if (IsPlacingUnit() && Time.realtimeSinceStartup > placeObjectInfo.touchDelay)
			{
				placeObjectInfo.fingerIndex = gesture.fingerIndex;
				SelectionManager.Disable();
				SelectionManager.SetDraggingObject(true);
			}
			else if (IsPlacingObject())
			{
				placeObjectInfo.fingerIndex = gesture.fingerIndex;
				placeObjectInfo.gridObject.SetFingerIndex(gesture.fingerIndex);
			}
		}
		
		public static void On_TouchUp(Gesture gesture)
		{
			// Releasing after the delay deploys the unit, drops the placement request while
			// keeping the deploy data, and re-enables selection.
			if (IsPlacingUnit() && Time.realtimeSinceStartup > placeObjectInfo.touchDelay)
			{
				ActionManager.DoRequestDeployUnit(placeObjectInfo);
				ClearPlaceObjectInfo(true);
				SelectionManager.Enable();
				SelectionManager.SetDraggingObject(false);
			}
		}
		
		public static void RemovePlaceRequest(string tempId, bool bKeepObject = false)
		{
			// Unless told to keep it, the object is removed from the scene before the request is
			// forgotten.
			if (placeRequests.ContainsKey(tempId))
			{
				if (!bKeepObject)
					placeRequests[tempId].gridObject.RemoveFromScene(false);
				placeRequests.Remove(tempId);
			}
		}
		
		public static void ClearPlaceObjectInfo(bool bRemoveRequest = true)
		{
			// Does nothing when there is no placement. By default the matching request and its
			// object are removed as well.
			if (placeObjectInfo == null)
				return;
			if (bRemoveRequest)
				RemovePlaceRequest(placeObjectInfo.tempId);
			placeObjectInfo = null;
		}
		
		public static PlaceObjectInfo FindPlaceRequest(string tempId)
		{
			if (placeRequests.ContainsKey(tempId))
				return placeRequests[tempId];
			return null;
		}
		
		public static PlaceObjectInfo GetPlaceObjectInfo()
		{
			return placeObjectInfo;
		}
		
		public static bool IsPlacingObject()
		{
			return (placeObjectInfo != null);
		}
		
		public static bool IsPlacingUnit()
		{
			// True only when a placement is active and its object is a unit.
			if (IsPlacingObject() && placeObjectInfo.gridObject is UnitObject)
				return true;
			return false;
		}
		
		public static GridObject StartPlaceNewObject(PlayerUnitVO unitVO)
		{
			return StartPlaceNewObject(GetUnitCoreData(unitVO.unitId), unitVO);
		}

		public static void RemoveMovableReticule()
		{
			if (movableReticule != null)
			{
				MapManager.RemoveFromScene(movableReticule, false);
				movableReticule = null;
			}
		}

		public static void CancelMovableReticule()
		{
			SelectionManager.CancelMovement(true);
			RemoveMovableReticule();
		}

		public static DraggableObject GetMovableReticule()
		{
			return movableReticule;
		}

		public static DraggableObject CreateMovableReticule(ReturnVoid callback = null, string playerDataId = "", int radiusSize = 1)
		{
			// A reticule cannot be created while one exists or while move mode is on. Both cases
			// are logged, and null is returned.
			if (movableReticule != null)
			{
				DBG.Error("Game::CreateMovableReticule", "Already have an active movable reticule");
				return null;
			}

			if (SelectionManager.IsMoveMode())
			{
				DBG.Error("Game::CreateMovableReticule", "Already in move mode, can't create movable reticule");
				return null;
			}

			GameObject go = GameSettings.Prefabs.areaOfEffect;

			if (go == null)
			{
				DBG.Error("Game::CreateMovableReticule", "No Area of Effect prefab set in GameSettings");
				return null;
			}

			// The component is added when the prefab does not already have one.
			GameObject newGO = GameObject.Instantiate(go) as GameObject;
			movableReticule = newGO.GetComponent<DraggableObject>();
			if (movableReticule == null)
				movableReticule = newGO.AddComponent<DraggableObject>();

			GridObjectVO coreData = new GridObjectVO();
			coreData.id = "999";
			coreData.numCols = 1;
			coreData.numRows = 1;
		
			PlayerGridObjectVO playerData = new PlayerGridObjectVO();
			// A fresh Guid is used when no id is given.
			playerData.id = String.IsNullOrEmpty(playerDataId) ? Guid.NewGuid().ToString() : playerDataId;
			movableReticule.SetCoreData(coreData);
			movableReticule.SetPlayerData(playerData);
			movableReticule.SetMoveCallback(callback);
			// Placed at the screen centre, snapped to the nearest tile the same way as ghosts.
			Vector2 clickXY = GameUtil.ScreenPointToWorldXY(new Vector2(Screen.width / 2f, Screen.height / 2f));
			movableReticule.transform.position = new Vector3(Mathf.Floor(clickXY.x + 0.5f), movableReticule.GetGhostY(), Mathf.Floor(clickXY.y + 0.5f));

			// A size above 1 scales the reticule in x and z, and a size of 1 or less keeps the
			// prefab's scale.
			if (radiusSize > 1)
			{
				movableReticule.transform.localScale = new Vector3(radiusSize, 1, radiusSize);
			}

			SelectionManager.SetMoveModeEnabled(movableReticule);
			SelectionManager.DisableCancel();
			MapManager.AddGridObjectManual(movableReticule, true);

			return movableReticule;
		}
		
		public static GridObject StartPlaceNewObject(GridObjectVO coreData, PlayerGridObjectVO playerData = null, bool ignoreDialog = false)
		{
			// An unfinished placement is finished before a new one starts.
			if (IsPlacingObject())
			{
				SelectionManager.FinishPlaceMode(true);
			}
			// A retry from the build-slot popup passes ignoreDialog, so the popup is not shown
			// again.
			ReturnVoid callback = delegate() {
				GameManager.StartPlaceNewObject(coreData, playerData, true);
			};

			UnitVO unitVO = coreData as UnitVO;
			RepairableGridObjectVO buildableVO = coreData as RepairableGridObjectVO;
			bool requireBuildSlot = false;
			if (buildableVO != null && buildableVO.OnRequireBuildSlot())
				requireBuildSlot = true;

			if (!ignoreDialog && requireBuildSlot && !UI.PopupFinishBuild(callback))
				return null;
			
			// A definition that produces no prefab returns null and leaves no placement state
			// behind.
			GridObject go = coreData.CreatePrefab();
			if (go != null)
			{
				++placeCounter;
				placeObjectInfo = new PlaceObjectInfo();
				placeObjectInfo.playerData = playerData;
				placeObjectInfo.fingerIndex = -1;
				placeObjectInfo.gridObject = go;
				// Touches within 0.1 s of starting placement are ignored by the unit placement
				// handlers, so the tap that began placement does not also deploy.
				placeObjectInfo.touchDelay = Time.realtimeSinceStartup + 0.1f;
				placeObjectInfo.position = Vector2.zero;
				placeObjectInfo.buildName = coreData.name;
				placeObjectInfo.buildId = coreData.id;
				placeObjectInfo.tempId = placeCounter.ToString();
				placeObjectInfo.gridObject.SetCoreData(coreData);
				placeRequests[placeObjectInfo.tempId] = placeObjectInfo;

				// Units do not enter move mode. They follow the touch and deploy on touch up.
				if (unitVO != null)
				{
					go.OnStartPlaceMode();
					return go;
				}
				
				Vector2 clickXY = GameUtil.ScreenPointToWorldXY(new Vector2(Screen.width / 2f, Screen.height / 2f));
				go.transform.position = new Vector3(Mathf.Floor(clickXY.x + 0.5f), go.GetGhostY(), Mathf.Floor(clickXY.y + 0.5f));
				
				SelectionManager.SetMoveModeEnabled(go);
				EventManager.OnPlaceModeBegin(go);
				go.OnStartPlaceMode();
				return go;
			}
			return null;
		}

		public static GridObject StartPlaceNewObject(string name, PlayerGridObjectVO playerData = null)
		{
			GridObjectVO vo = GetCoreDataByName(name);
			if (vo == null)
			{
				UI.ConsoleLog(ConsoleLogType.ERROR, "Could not start placing non-existant object: " + name);
				return null;
			}
			
			return StartPlaceNewObject(vo, playerData);
		}
		
		public static BuildingLevelVO GetBuildingLevel(UpgradableObject upgradable, int objectLevel)
		{
			// Returns the first entry matching type, id and level, or null.
			if (setupData.buildingLevels == null)
				return null;
			string buildingType = upgradable.GetCoreType();
			string buildingId = upgradable.GetCoreId();
			foreach (BuildingLevelVO vo in setupData.buildingLevels)
			{
				if (buildingType == vo.buildingType && buildingId == vo.buildingId && objectLevel == vo.level)
					return vo;
			}
			return null;
		}
		
		public static BuildingLevelVO GetMaxLevel(UpgradableGridObjectVO upgradable)
		{
			// When the max level has no entry, the level 1 entry is returned, and null when that
			// is missing too.
			BuildingLevelVO vo = GetBuildingLevel(upgradable, upgradable.maxLevel);
			if (vo != null)
				return vo;
			return GetBuildingLevel(upgradable, 1);
		}
		
		public static BuildingLevelVO GetBuildingLevel(UpgradableGridObjectVO upgradable, int objectLevel)
		{
			if (setupData.buildingLevels == null)
				return null;
			string buildingType = upgradable.type();
			string buildingId = upgradable.id;
			foreach (BuildingLevelVO vo in setupData.buildingLevels)
			{
				if (buildingType == vo.buildingType && buildingId == vo.buildingId && objectLevel == vo.level)
					return vo;
			}
			return null;
		}
		
		public static bool HasTransporterUnits()
		{
			// Built on GetTransporterUnits, which rebuilds a null array first.
			return GetTransporterUnits().Length > 0;
		}

		public static void ResetAutoRepairDialog()
		{
			// Allows the automatic repair dialog to show again, since ShowRepairDialog with isAuto
			// shows it once until this is called.
			hasShownAutoRepair = false;
		}

		public static void ShowRepairDialog(float delay = -1f, bool isAuto = false)
		{
			if (!MapManager.IsLocalPlayersMap() || IsAlertMode())
				return;
			// A dialog that is already pending is not scheduled twice.
			if (showRepairTimer != null && showRepairTimer.IsRunning())
				return;
			if (isAuto && hasShownAutoRepair)
				return;
			if (ScenarioManager.IsActive())
				return;
			if (IsInWalkthrough())
				return;

			if (isAuto)
				hasShownAutoRepair = true;

			// A delay of -1 means the 3 s default, and 0 opens the dialog now.
			if (delay == -1f)
				delay = 3f;
			if (delay > 0)
			{
				showRepairTimer = new Timer(delay, 1, delegate() {
					// The timer calls back with 0, so every guard is checked again when it fires.
					ShowRepairDialog(0f);
				}, TimerType.SYNCED);
			}
			else
			{
				showRepairTimer = null;
				UI.OpenRepairAll();
			}
		}
		
		public static bool ShouldDisableShield(OnActionReturn callback = null)
		{
			// With an active shield, the disable-shield popup opens, and true tells the caller to
			// stop.
			if (MapManager.HasShield(true))
			{
				UI.PopupDisableShield(callback);
				return true;
			}
			return false;
		}
		
		public static void UnloadNextFrame()
		{
			// Update performs the unload on its next pass and then clears the flag.
			willUnloadNextFrame = true;
		}
		
		public static void CalculatePing(float pingValue)
		{
			// A negative reading is used as its absolute value.
			if (pingValue <= 0)
			{
				pingValue = Mathf.Abs(pingValue);
			}
			// The reading is stored as given, and the latency display is refreshed.
			pingMs = pingValue;
			UI.UpdateLatency();
		}
		
		public static bool IsServerTimeSynced()
		{
			return isServerTimeSynced;
		}

		public static void SetServerTimeSynced()
		{
			// SetServerTime sets this. Nothing in this class sets it back to false.
			isServerTimeSynced = true;
		}

		public static void GetInitialTimeData()
		{
			// This only sets the flag, and only on the first call.
			if (hasInitialTimeData)
				return;
			hasInitialTimeData = true;
		}

		public static bool HasInitialTimeData()
		{
			return hasInitialTimeData;
		}
		
		public static int AddWaitingToTrain(UnitVO vo, SpawnPadObject spawnPad = null)
		{
			// The index advances even for spawn pads, which are not stored. This keeps every
			// returned index unique.
			int TrainCache = waitingToTrainIndex;
			if (spawnPad == null) //don't add as a normal unit for spawn pads
			{
				waitingToTrain[TrainCache] = vo;
				EventManager.OnAddWaitingToTrain(vo, TrainCache);
			}
			waitingToTrainIndex++;
			return TrainCache;
		}
		
		public static Dictionary<int, UnitVO> GetWaitingToTrain()
		{
			return waitingToTrain;
		}
		
		public static UnitVO RemoveWaitingToTrain(int index, bool wasSuccess = false)
		{
			// An unknown index returns null and sends no event.
			UnitVO vo = null;
			if (waitingToTrain.ContainsKey(index))
			{
				vo = waitingToTrain[index];
				waitingToTrain.Remove(index);
				EventManager.OnRemoveWaitingToTrain(vo, index, wasSuccess);
			}
			return vo;
		}
		
		public static void GetTimeDataNow()
		{
			// A next time of 0 makes the next Update send a time-sync request.
			nextGetTimeData = 0;
		}
		
		public static void LoadNewUnlocks()
		{
			// Each definition whose type-plus-id key exists in PlayerPrefs is appended to
			// newUnlocks.
			foreach (KeyValuePair<string, GridObjectVO> kvp in gridObjectVOs)
			{
				GridObjectVO vo = kvp.Value;
				string key = vo.type() + vo.id;
				if (PlayerPrefs.HasKey(key))
				{
					DBG.Log("Game::LoadNewUnlocks", "Loading unlock from disk: " + vo.GetName());
					newUnlocks.Add(vo);
				}
			}
			EventManager.OnScenarioEvent(EventManager.NEW_UNLOCKS_UPDATED, null);
		}
		
		public static void SilentNewUnlock(GridObjectVO vo)
		{
			string key = vo.type() + vo.id;
			// The unlock is marked as seen on disk without being added to the new-unlock list or
			// firing an event.
			if (!PlayerPrefs.HasKey(key))
			{
				PlayerPrefs.SetInt(key, 1);
				PlayerPrefs.Save();
			}
		}
		
		public static bool IsEncounterSystemPaused()
		{
			// Encounters pause during the walkthrough, under a shield, or in alert mode.
			if (GameManager.IsInWalkthrough() || MapManager.HasShield(false) || GameManager.IsAlertMode())
				return true;
			return false;
		}
		
		public static void AddNewUnlock(GridObjectVO vo, bool saveAndEvent = true)
		{
			// The stored key is the type followed by the id. A key that is already present is
			// treated as already seen and is not added again.
			string key = vo.type() + vo.id;
			if (!PlayerPrefs.HasKey(key))
			{
				newUnlocks.Add(vo);
				PlayerPrefs.SetInt(key, 1);
			}
			if (saveAndEvent)
			{
				PlayerPrefs.Save();
				EventManager.OnScenarioEvent(EventManager.NEW_UNLOCKS_UPDATED, null);
			}
		}
		
		public static void RemoveNewUnlock(GridObjectVO vo, bool saveAndEvent = true)
		{
			// Removes the entry from the list and deletes its PlayerPrefs key only when the key is
			// present.
			string key = vo.type() + vo.id;
			if (PlayerPrefs.HasKey(key))
			{
				newUnlocks.Remove(vo);
				PlayerPrefs.DeleteKey(vo.type() + vo.id);
			}
			if (saveAndEvent)
			{
				PlayerPrefs.Save();
				EventManager.OnScenarioEvent(EventManager.NEW_UNLOCKS_UPDATED, null);
			}
		}
		#endregion // UNIT THINKS
		
		#region FPS
		private static void UpdateFPS()
		{
			// deltaTime is unscaled by the division here, so the sample stays a real frame rate
			// even in slow motion.
			fpsTimeLeft -= Time.deltaTime;
			// Dividing timeScale by deltaTime gives the frame rate corrected for slow motion. At
			// timeScale 0.25 and a 0.0167 s frame, the sample is about 15.
			fpsAccumulate += Time.timeScale / Time.deltaTime;
			++fpsFrameCount;
			
			if (fpsTimeLeft <= 0.0)
			{
				// This is the average of the samples over about 0.5 s.
				fpsCurrent = fpsAccumulate / fpsFrameCount;
				fpsTimeLeft = fpsUpdateInterval;
				fpsAccumulate = 0f;
				fpsFrameCount = 0;

				if (_alreadyDetectedQuality && _canDoQualityCheck)
				{
					AutoDetectQualitySettings();
				}
			}
		}

		public static void AutoDetectQualitySettings()
		{
			// The first call always runs. Later calls run only when the runtime check is enabled
			// and the interval has passed.
			if (!_alreadyDetectedQuality || GameSettings.Read.runtimeQualityCheck)
			{
				if (_alreadyDetectedQuality && Time.time < _nextQualityCheck)
					return;
				if (SettingsManager.GetBool("highSpec") && fpsCurrent < GameSettings.Read.lowFrameRateThreshold)
				{
					bool promptShown = UI.PopupLowPerformance(delegate() {
						SetQuality(false);
					});
					// Once the prompt has been shown, no further checks run in this session.
					if (promptShown)
					{
						_canDoQualityCheck = false;
					}
				}
				
				_alreadyDetectedQuality = true;
				_nextQualityCheck = Time.time + GameSettings.Read.runtimeQualityInterval;
			}
		}

		public static void Update()
		{
			// A time sync is requested only with map and setup data loaded. The map id is sent
			// only on the player's own map while encounters run, and it is null otherwise.
			if (MapManager.HasMapData() && HasSetupData && Time.realtimeSinceStartup >= nextGetTimeData)
			{
				string mapId = null;
				string userId = PlayerManager.GetLocalPlayerId();
				// A new request is scheduled only after the current one is sent.
				if (MapManager.IsLocalPlayersMap() && !IsEncounterSystemPaused() && !IsInWalkthrough())
				{
					mapId = MapManager.GetLocalUniqueId();
				}
				timeDataMapId = mapId;
				lastSyncRequestTime = Time.realtimeSinceStartup;
				server.DoRequestGetTimeData(userId, mapId);
				RestartNextGetTimeData();
			}
			
			if (willUnloadNextFrame)
			{
				// Resources.UnloadUnusedAssets runs at most once per frame, however many times
				// UnloadNextFrame was called.
				Resources.UnloadUnusedAssets();
				willUnloadNextFrame = false;
			}
			
			// The prefab unload queue is drained at most every 0.1 s.
			if (Time.realtimeSinceStartup >= nextUnloadQueue)
			{
				PrefabManager.ClearUnloadQueue();
				nextUnloadQueue = Time.realtimeSinceStartup + 0.1f;
			}
			
            // Everything below needs a loaded map.
            if (MapManager.ThisMap == null)
            {
                return;
            }

			bool fbLoggedIn = Facebook.IsLoggedIn();
			// The event fires only on a change in login state, not every frame.
			if (_wasFacebookLoggedIn != fbLoggedIn)
			{
				_wasFacebookLoggedIn = fbLoggedIn;
				if (fbLoggedIn)
				{
					EventManager.OnScenarioEvent(EventManager.FACEBOOK_LOGIN, null);
				}
				else
				{
					EventManager.OnScenarioEvent(EventManager.FACEBOOK_LOGOUT, null);
				}
			}

			bool googleLoggedIn = Google.IsLoggedIn();
			if (_wasGoogleLoggedIn != googleLoggedIn)
			{
				_wasGoogleLoggedIn = googleLoggedIn;
				if (googleLoggedIn)
				{
					EventManager.OnScenarioEvent(EventManager.GOOGLE_LOGIN, null);
				}
				else
				{
					EventManager.OnScenarioEvent(EventManager.GOOGLE_LOGOUT, null);
				}
			}
			
			// The training queue runs before placement and ghost movement, and frame sampling runs
			// after them.
			MapManager.ShowWalkPositions(false);
			SelectionManager.Update();
			MapManager.Update();
			UpdateTrainingQueue();
			PlaceObjectUpdate();
			GhostObjectUpdate();
			UpdateFPS();
			TerritoryControl.Update();
			// The map's own update is held during the walkthrough.
			if (!IsInWalkthrough())
				MapManager.ThisMap.Update();
        }
		#endregion FPS

		public static string GetPlatform()
		{
			return "google";
		}

		//Intro Methods
		public static void StartIntroPlaying(){
			_isIntroPlaying = true;
		}
		
		public static void StopIntroPlaying(){
			_isIntroPlaying = false;
		}

		public static void HideIntro(){
			// This relies on a scene object named "IntroScene" with a child named "Intro", and
			// throws when either is missing.
			GameObject intro = GameObject.Find("IntroScene");
			GameObject go = intro.transform.Find ("Intro").gameObject;
			go.SetActive (false);
		}

		/// <summary>
		/// Skipped once introFinish is set, so a finished intro is not shown again.
		/// </summary>
		public static void ShowIntro(){
			if (!introFinish) {
				GameObject intro = GameObject.Find ("IntroScene");
				GameObject go = intro.transform.Find ("Intro").gameObject;
				go.SetActive (true);
			}
		}

		public static void HideIntroUI(){
			// Hides the map UI, walkthrough, touch input and main camera. ShowIntroUI restores all
			// of these except the camera, which ShowMainCamera turns back on.
			GameObject interfaceController = GameObject.Find("InterfaceController(Clone)");
			GameObject control = GameObject.Find("Control");
			GameObject easyTouch = control.transform.Find("EasyTouch").gameObject;
			GameObject mainCamera = control.transform.Find("MainCamera").gameObject;
			GameObject mapUI = interfaceController.transform.Find("mapUI(Clone)").gameObject;
			GameObject walkthrough = interfaceController.transform.Find("walkthrough(Clone)").gameObject;
			mapUI.SetActive(false);
			walkthrough.SetActive(false);
			easyTouch.SetActive(false);
			mainCamera.SetActive(false);
		}

		public static void ShowIntroUI(){
			GameObject interfaceController = GameObject.Find("InterfaceController(Clone)");
			GameObject control = GameObject.Find("Control");
			GameObject mapUI = interfaceController.transform.Find("mapUI(Clone)").gameObject;
			mapUI.SetActive(true);
			GameObject walkthrough = interfaceController.transform.Find("walkthrough(Clone)").gameObject;
			walkthrough.SetActive(true);
			GameObject easyTouch = control.transform.Find("EasyTouch").gameObject;
			easyTouch.SetActive(true);
		}

		public static void ShowMainCamera(){
			GameObject control = GameObject.Find("Control");
			GameObject mainCamera = control.transform.Find("MainCamera").gameObject;
			mainCamera.SetActive(true);
		}

		public static void TrackAdjust(string tokenId, Dictionary<string, string> args = null)
		{
			// Each optional argument becomes a callback parameter on the event before it is sent.
			AdjustEvent adjustEvent = new AdjustEvent(tokenId);
			if (args != null)
			{
				foreach (KeyValuePair<string, string> kvp in args)
				{
					adjustEvent.addCallbackParameter(kvp.Key, kvp.Value);
				}
			}
			Adjust.trackEvent(adjustEvent);
		}

		public static void TrackAdjustPurchase(double cents, string productId)
		{
			// Revenue is reported in GBP, and the product id goes with the event as a callback
			// parameter.
			AdjustEvent adjustEvent = new AdjustEvent("ADJUST_PURCHASE_EVENT_TOKEN");
			adjustEvent.setRevenue(cents, "GBP");
			adjustEvent.addCallbackParameter("productId", productId);
			Adjust.trackEvent(adjustEvent);
		}

		public static void RedeemAdReward(string type, int amount)
		{
			// With the period starting at 1000, a period length of 3600 and the time at 4700, 4600
			// is below 4700, so a new period begins.
			int time = GetTime();
			// If the period has expired, a new one starts with a count of 1. Otherwise this reward
			// is added to the current period.
			if (PlayerData.adCreditPeriodStart + SetupData.adRewardPeriod < time)
			{
				PlayerData.adCreditPeriodStart = time;
				PlayerData.adCreditPeriodCount = 1;
			}
			else
			{
				PlayerData.adCreditPeriodCount++;
			}
			ResourceManager.AddResource(type, amount, false);
			UI.UpdateAdvertButton();
		}
	}
}
