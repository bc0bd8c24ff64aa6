/*
 * Routes each value object received from the server to a handler chosen by its runtime type's
 * short name, and runs one-shot callbacks registered per action name. The static constructor
 * builds the collections and timers and fills the handler table before any member is used.
 * SetGameController must be called before packets can flow, since that is where the packet event
 * gets subscribed. Each packet is offered to GameManager.Schema first, falls back to the handler
 * table only if the schema declines it, and then is always announced through EventManager.
 * returnHooks is shared between AddResponseHook, which fills it, and CallResponseHooks, which
 * drains it.
 */
namespace com.raldaRex.dv8.game {
    using com.raldaRex.dv8.bank;
    using com.raldaRex.dv8.net;
    using com.raldaRex.dv8.util;
    using com.raldaRex.dv8.vo;
    using System;
    using System.Collections.Generic;

    public static partial class ActionManager {
        // Methods
        static ActionManager() {
            // The room identifiers start as empty strings rather than null, so string checks on
            // them work before any room is joined.
            roomPlayerId = string.Empty;
            roomMapId = string.Empty;
            maxTrainingLimit = -1;
            queue = new List<VOBase>();
            waiting = new Dictionary<string, Timer>();
            startMoveQueue = new Queue<MoveActionQueueItem>();
            resourceList = new Dictionary<string, int>();
            // The resource timer is kept in a field, unlike the update timer below, so later code
            // can reach it.
            resourceTimer = new Timer(2.0, 0, new Timer.OnFinish(DoUpdateResources), TimerType.FIXED);
            returnHooks = new Dictionary<string, List<OnActionReturn>>();
            // returnHooks must already exist here, while voTypes is created lazily by the first
            // AddTypeVO call.
            SetupTypeVOs();
            // The interval is the float literal 0.1 widened to double. This timer is not stored,
            // so nothing in this class holds a reference to it.
            new Timer(0.10000000149011612, 0, new Timer.OnFinish(OnUpdate), TimerType.TIMESCALE_INDEPENDENT);
        }

        public static void SetGameController(GameController gameController)
        {
            // server stays null until this runs.
            server = gameController.server;
            // Each call adds another subscription, so calling this twice would handle every packet
            // twice.
            server.PacketReceivedEvent += HandleServerPacketReceivedEvent;
        }

        private static void SetupTypeVOs() {
            // Each type may be registered only once, because Dictionary.Add throws on a duplicate
            // key; every registration here uses the default discardLocalServer of false.
            AddTypeVO<DeadVO>(ProcessDeadVO);
            AddTypeVO<MessageVO>(ProcessMessageVO);
            AddTypeVO<AttackListVO>(ProcessAttackListVO);
            AddTypeVO<CrateVO>(ProcessCrateVO);
            AddTypeVO<AttackLogUpdateVO>(ProcessAttackLogUpdateVO);
            AddTypeVO<PlayerAvatarItemVO>(ProcessPlayerAvatarItemVO);
            AddTypeVO<ActionVO>(ProcessActionVO);
            AddTypeVO<DeployVO>(ProcessDeployVO);
            AddTypeVO<UseAbilityVO>(ProcessUseAbilityVO);
            AddTypeVO<AttackVO>(ProcessAttackVO);
            AddTypeVO<RecallVO>(ProcessRecallVO);
            AddTypeVO<BuildSlotVO>(ProcessBuildSlotVO);
            AddTypeVO<UnitSlotVO>(ProcessUnitSlotVO);
            AddTypeVO<UnitLevelVO>(ProcessUnitLevelVO);
            AddTypeVO<EncounterVO>(ProcessEncounterVO);
            AddTypeVO<HealVO>(ProcessHealVO);
            AddTypeVO<ServerSettingsVO>(ProcessServerSettings);
            AddTypeVO<AllianceDataVO>(ProcessAllianceDataVO);
            AddTypeVO<NewsStoriesVO>(ProcessNewsStoriesVO);
            AddTypeVO<NewObjectVO>(ProcessNewObject);
            AddTypeVO<EndInvasionVO>(ProcessEndInvasionVO);
            AddTypeVO<SiloDestroyedVO>(ProcessSiloDestroyedVO);
            AddTypeVO<UpgradeVO>(ProcessUpgradeVO);
            AddTypeVO<ShopDataVO>(ProcessShopDataVO);
            AddTypeVO<PlayerEncounterVO>(ProcessPlayerEncounterVO);
            AddTypeVO<UnlockPlayerUnitVO>(ProcessUnlockPlayerUnitVO);
            AddTypeVO<PlayerIdVO>(ProcessResponseGetPlayerId);
            AddTypeVO<TimeSyncVO>(ProcessTimeSyncVO);
            AddTypeVO<SetupDataVO>(ProcessResponseGetSetupData);
            AddTypeVO<ResourcesVO>(ProcessResourcesVO);
            AddTypeVO<PlayerDataVO>(ProcessPlayerDataVO);
            AddTypeVO<RefreshDataVO>(ProcessResponseGetRefreshData);
            AddTypeVO<BuildingLevelVO>(ProcessBuildingLevel);
            AddTypeVO<PlayerMapDataVO>(ProcessMapData);
            AddTypeVO<ErrorResponseVO>(ProcessErrorResponseVO);
            AddTypeVO<ActionRequestVO>(ProcessActionRequest);
            AddTypeVO<RemoveItemVO>(ProcessRemoveItemVO);
            AddTypeVO<ResourceVO>(ProcessResourceVO);
            AddTypeVO<PlayerIdentityVO>(ProcessPlayerIdentityVO);
            AddTypeVO<LeaderboardDataVO>(ProcessLeaderboardDataVO);
            AddTypeVO<VerifyPurchaseVO>(ProcessVerifyPurchaseVO);
            AddTypeVO<PurchaseErrorVO>(ProcessPurchaseError);
            AddTypeVO<RepairAllActionVO>(ProcessRepairAllActionVO);
            AddTypeVO<PlayerUnitsVO>(ProcessPlayerUnitsVO);
            AddTypeVO<BattleArenaListVO>(ProcessBattleArenaListVO);
            AddTypeVO<MatchedPlayerMapVO>(ProcessMatchedPlayerMapVO);
            AddTypeVO<ActionResponseVO>(ProcessActionResponse);
            AddTypeVO<ValidationErrorVO>(ProcessValidationError);
            AddTypeVO<PlayerCampaignMapVO>(ProcessPlayerCampaignMapVO);
            AddTypeVO<WalkthroughVO>(ProcessWalkthroughVO);
            AddTypeVO<MatchedTerritoryVO>(ProcessMatchedTerritoryVO);
            AddTypeVO<TerritoryMapVO>(ProcessTerritoryMapVO);
            AddTypeVO<TerritoryControlVO>(ProcessTerritoryList);
            AddTypeVO<TerritoryInfoVO>(ProcessTerritoryInfoVO);
            AddTypeVO<TerritoryBattleVO>(ProcessTerritoryEndBattle);
            AddTypeVO<ClanVO>(ProcessClanVO);
            AddTypeVO<ClanListVO>(ProcessClanListVO);
            AddTypeVO<ClanJoinRequestVO>(ProcessClanJoinRequestVO);
        }

        private static void AddTypeVO<T>(System.Action<T> action, bool discardLocalServer = false) where T: IVOIn {
            if (voTypes == null) {
                voTypes = new Dictionary<string, System.Action<IVOIn>>();
            }
            // Type.Name carries no namespace, so LastIndexOf returns -1 and Substring(0) keeps the
            // whole name; for DeadVO the key is "DeadVO".
            string fullname = typeof(T).Name;
            string key = fullname.Substring(fullname.LastIndexOf(".") + 1);
            // The wrapper closes over action and discardLocalServer. With false, the first test is
            // true and the handler always runs; with true, the VO is dropped while
            // LocalServer.IsLoaded() returns true.
            voTypes.Add(key, delegate(IVOIn vo) {
                if (!discardLocalServer || !LocalServer.IsLoaded()) {
                    // The cast relies on the key matching the runtime type name; two VO types
                    // sharing a Name in different namespaces would collide and throw
                    // InvalidCastException here.
                    action((T)vo);
                } else {
                    UnityEngine.DBG.Warning("Action::VO::" + typeof(T).Name, "Discarding this VO as we have a local server active!");
                }
            });
        }

        private static void HandleServerPacketReceivedEvent(string voType, IVOIn vo) {
            // The voType string from the event is ignored; the name is rebuilt from the object's
            // runtime type instead.
            ProcessUntypedVO(vo);
        }

        private static void ProcessUntypedVO(IVOIn vo) {
            if (vo == null) {
                UnityEngine.DBG.Error("Action::ProcessUntypedVO", "Cannot process a null VO");
                return;
            }
            string fullname = vo.GetType().Name;
            string voName = fullname.Substring(fullname.LastIndexOf(".") + 1);
            UnityEngine.DBG.Warning("Action::ProcessUntypedVO", "Processing " + voName);
            // A true return from the schema means it consumed the VO, so the typed handler is
            // skipped. The packet event below still fires in both cases.
            if (!GameManager.Schema.ProcessUntypedVO(voName, vo)) {
                CallTypeVO(vo);
            }
            EventManager.OnPacketReceived(voName, vo);
        }

        private static void CallTypeVO(IVOIn vo) {
            string fullname = vo.GetType().Name;
            string voName = fullname.Substring(fullname.LastIndexOf(".") + 1);
            // VO types with no registered handler are silently ignored.
            if (voTypes.ContainsKey(voName)) {
                voTypes[voName](vo);
            }
        }

        private static void CallResponseHooks(string action, bool success, VOBase vo) {
            // The global event fires before any per-action hook, and it fires even when no hooks
            // exist.
            EventManager.OnActionResponse(action, success, vo);
            if (returnHooks.ContainsKey(action)) {
                List<OnActionReturn> returnFunctions = returnHooks[action];
                // Hooks run in registration order, and null entries are skipped. A hook must not
                // add to this same action's list while it runs, because changing a List during
                // foreach throws.
                foreach (OnActionReturn returnFunction in returnFunctions) {
                    if (returnFunction != null) {
                        returnFunction(success, vo);
                    }
                }
                // The list is emptied but kept, so each hook fires for exactly one response and
                // must be re-added to hear the next one.
                returnFunctions.Clear();
            }
        }

        public static void AddResponseHook(string action, OnActionReturn callback) {
            // The list for the action is created even when callback is null; only non-null
            // callbacks are stored.
            if (!returnHooks.ContainsKey(action)) {
                returnHooks[action] = new List<OnActionReturn>();
            }
            if (callback != null) {
                returnHooks[action].Add(callback);
            }
        }

        private static void ProcessErrorResponseVO(ErrorResponseVO vo) {
            GameUtil.Warning("Error Response VO (" + vo.reason + ")");
            // The method returns early only when reason is non-empty and contains "opencrate". For
            // example, "opencrate failed" shows no popup, while "timeout" or a null reason shows
            // the disconnect popup.
            if (!(string.IsNullOrEmpty(vo.reason) || !vo.reason.Contains("opencrate"))) {
                return;
            }
            GameManager.UI.PopupDisconnect("Error with action request :: " + vo.reason);
        }

        private static void ProcessPurchaseError(PurchaseErrorVO vo) {
            UnityEngine.Debug.LogError(string.Format("PURCHASE ERROR, ACTION: {0}, EXPECTED: {1}, SENT: {2}", vo.request.action, vo.expected, vo.request.GetInt("cost")));
            // The purchase error is rewrapped as a ValidationErrorVO with a fixed code, so it
            // takes the same handling path as a server validation error.
            ValidationErrorVO validationErrorVO = new ValidationErrorVO();
            validationErrorVO.code = 1890;
            validationErrorVO.action = vo.request.action;
            validationErrorVO.info = new Dictionary<string, object>();
            // info carries the object type and id of the failing request, taken straight from
            // vo.request.
            validationErrorVO.info["objectType"] = vo.request.type;
            validationErrorVO.info["id"] = vo.request.id;
            ProcessValidationError(validationErrorVO);
        }

        // Fields
        public static string roomPlayerId;
        public static string roomMapId;
        public static bool roomVisiting;
        private static SFS2XConnector server;
        private static bool hasSentDeviceInfo;
        /// <summary>
        /// Keys are short type names as built in AddTypeVO, and values are the type-checking
        /// wrappers around each handler.
        /// </summary>
        private static Dictionary<string, System.Action<IVOIn>> voTypes;
        /// <summary>
        /// Keys are action names; the lists are consumed and cleared by CallResponseHooks.
        /// </summary>
        private static Dictionary<string, List<OnActionReturn>> returnHooks;
        private static Dictionary<string, Timer> waiting;
        private static Dictionary<string, int> resourceList;
        private static Queue<MoveActionQueueItem> startMoveQueue;
        private static List<VOBase> queue;
        private static bool isPushRegistered;
        private static bool hasWarnedNewVersion;
        private static ActionRequestVO trainUnitRequest;
        /// <summary>
        /// Starts at -1 from the static constructor.
        /// </summary>
        private static int maxTrainingLimit;
        private static ActionRequestVO deployUnitRequest;
        private static Timer deployUnitTimer;
        /// <summary>
        /// Created in the static constructor with DoUpdateResources as its finish callback and
        /// TimerType.FIXED.
        /// </summary>
        private static Timer resourceTimer;
        private static Timer joinMapTimer;
        private static Timer encounterStartTimer;
        private static Timer encounterEndTimer;
        private static Timer mapCrateSpawnTimer;
        private static Timer mapCrateExpireTimer;
        private static bool _loadingTerritoryMap;
        private static float nextGetShopData;
    }
}
