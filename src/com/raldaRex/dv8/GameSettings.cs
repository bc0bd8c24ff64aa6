/*
 * Scene component that holds the game settings as inspector fields and exposes them statically.
 * Awake instantiates the interface controller prefab, if one is set, and then records itself as
 * the shared instance. Read returns that instance, falling back to a scene search until Awake has
 * run. The static accessors such as Terminator and Music each go through Read to hand out one of
 * the nested serializable config objects, so they throw a NullReferenceException when no
 * GameSettings exists in the loaded scenes.
 */
using UnityEngine;

namespace com.raldaRex.dv8
{
	public class GameSettings : CachedMB 
	{
		private static GameSettings instance;

		/// <summary>
		/// The underlying values are 0, 1 and 2 in declaration order, so casting to int gives one
		/// of those numbers.
		/// </summary>
		public enum VSyncEnum
		{
			NONE,
			EVERY_FRAME,
			EVERY_OTHER_FRAME
		}

		[Header("Release + Broker")]
		public bool validationErrors = true;
		public bool releaseMode;
		public bool logIncomingData;
		public bool enableLogging = true;
		public int versionCode;
		public bool enableFacebookLogin = true;
		public int singleplayerZones = 2;
		public bool allowHardGfxChange = true;
		public string gameVersion = "v1.0.0";
		public string gameAppName = string.Empty;
		public string gcmAppId = string.Empty;

		[Header("App Rating")]
		public bool rateAppSystem = true;
		public int rateVictoryCount = 1;

		[Header("Google Analytics")]
		public string gooPropertyID = string.Empty;
		public string gooBundleID = string.Empty;

		[Header("Supersonic Ads")]
		public string ssaAppId = string.Empty;

		/// <summary>
		/// Nested config objects such as this are serialized inline in the component and returned
		/// by the static accessors below; brokerConfig backs Broker.
		/// </summary>
		public BrokerConfig brokerConfig;

		[Header("Walkthrough")]
		public bool walkthroughDebug;
		public int startWalkthroughStage;
		public bool pauseWalkthroughStage;
		public string walkthroughId = "debug";

		public bool showIntro = true;
		[Header("Language Settings")]
		public LanguageConfig languages;
		public int numLoaderTips;

		[Header("Game Specific")]
		public bool unlockAllSingleplayer;
		public bool bloodModeEnabled;
		public bool splatModeEnabled;
		public bool alertModeIdleAnims;
		public bool showUnitIcons;
		public float advisorDelay = 1.5f;
		public float clearDeadDelay = 30f;

		/// <summary>
		/// Range only limits the inspector slider; a value set from code is not clamped.
		/// </summary>
		[Range(0,1f)]
		public float damagedPercent = 0.33f;
		public float maxSelectRadius = 8;
		public int maxUnitSquadSize = 8;
		public bool canAttackMovingUnits = true;
		
		[Header("Selection Settings")]
		public bool selectByTile;
		public bool unitDoubleTapQueue;
		public AutoLockType unitAutoLock;

		[Header("Movement Settings")]
		public bool unitsQueueMovement = true;

		[Space(5)]
		public bool enablePanting = false;
		public bool disablePantInWalkthrough;
		public float unitPantingTime = 1;
		public float avatarPantScale = 1.5f;
		public float encounterPantScale = 2.5f;
		public bool unitHealthAffectsSpeed;
		[Range(0, 1f)]
		public float unitLowestSpeed;

		[Space(5)]
		public float unitSpeedMultiplier = 0.025f;

		public bool postAttackTransition;
		public bool postAttackMapLoad;
		[Header("Battle Summary Settings")]
		public float medalWinDelay = 5.5f;
		public float singleplayerWinDelay = 1.5f;

		public bool runtimeQualityCheck = false;
		[Header("Quality Settings")]
		public int minimumMemory = 128;
		public int highProcessorCount = 2;
		public int highMemory = 768;
		public int highGraphicsMemory = 256;
		public int lowFrameRateThreshold = 30;
		public float runtimeQualityInterval = 5;

		[Space(5)]
		public int androidFrameRate = 60;
		/// <summary>
		/// Android and iOS each get their own frame rate and vsync choice; nothing in this class
		/// applies them.
		/// </summary>
		public VSyncEnum androidVSyncCount = VSyncEnum.EVERY_FRAME;

		[Space(5)]
		public int iosFrameRate = 60;
		public VSyncEnum iosVSyncCount = VSyncEnum.EVERY_FRAME;

		[Space(5)]
		public Material lowSpecBorder;
		public Material highSpecBorder;
		public Material lowSpecGround;
		public Material highSpecGround;

		[Space(5)]
		public ResolutionConfig resolutionDownScaling;

		[Space(5)]
		public bool simpleProfile = false;

		[Space(5)]
		public bool simulateLatency = false;
		public int targetLatency;
		public LatencyConfig latencyConfig;

		[Header("Latency/Timing")]
		public float maximumResponseTime = 5f;
		public float fixedDeltaTime = 0.02f;
		public float actionValidationTime = 5f;
		public float garbageCollectEvery = 1f;

		[Range(0,1f)]
		[Header("Terminator + Resources")]
		public float calculateTimeAI = 0.1f;

		public TerminatorConfig terminatorConfig;

		public ResourceConfig resourceConfig;

		[Space(5)]
		public int maxResource = 8001000;

		[Header("Default Avatar Weapon")]
		public int weaponRange;
		public int weaponEnergy;

		[Header("Camera Settings")]
		public float cameraPanSpeed = 3f;
		public int cameraPadding = 2;

		[Header("Map Settings")]
		public int mapSizeY = 46;
		public int mapSizeX = 46;
		public int borderSize = 3;
		public int weaponVsBuilding = 8;
		public int weaponVsUnit = 20;

		/// <summary>
		/// Hidden from the inspector; the max defaults match the default 46x46 map size but are not
		/// derived from mapSizeX or mapSizeY.
		/// </summary>
		[HideInInspector]
		public int cameraMinX;
		[HideInInspector]
		public int cameraMaxX = 46;
		[HideInInspector]
		public int cameraMinY;
		[HideInInspector]
		public int cameraMaxY = 46;

		[Header("Prefab Settings")]
		public PrefabConfig prefabDefines;
		public PathConfig pathConfig;
		public MusicConfig musicConfig;

		public ServiceConfig activeServices;
		public DebugConfig debugConfig;

		public static GameSettings Read
		{
			get 
			{
				// Before Awake sets instance, each call searches the scene with FindObjectOfType
				// and does not cache the result, so early reads repeat the search and return null
				// when no GameSettings is loaded.
				if(instance == null)
					return GameObject.FindObjectOfType<GameSettings>();
				
				return instance;
			}
		}

		public static TerminatorConfig Terminator
		{ get { return Read.terminatorConfig; }}

		public static ResourceConfig Resource
		{ get { return Read.resourceConfig; }}

		public static LatencyConfig Latency
		{ get { return Read.latencyConfig; }}

		public static ServiceConfig Services
		{ get { return Read.activeServices; }}

		public static BrokerConfig Broker
		{  get { return Read.brokerConfig; }}

		public static PrefabConfig Prefabs
		{ get { return Read.prefabDefines; }}

		public static PathConfig Paths
		{ get { return Read.pathConfig; }}

		public static MusicConfig Music
		{ get { return Read.musicConfig; }}

		public static DebugConfig Debug
		{ get { return Read.debugConfig; }}

		public static LanguageConfig Language
		{ get { return Read.languages; }}

		public void Awake()
		{
			// The controller is instantiated before instance is assigned, so anything reading
			// settings during that instantiation goes through the scene-search fallback in Read.
			if(prefabDefines.interfaceController != null)
			{
				GameObject.Instantiate(prefabDefines.interfaceController);
			}

			// The last GameSettings to run Awake replaces any earlier one as the shared instance.
			instance = this;
		}
	} 
}
