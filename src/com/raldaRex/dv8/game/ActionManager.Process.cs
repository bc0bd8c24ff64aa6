/*
 * Applies the value objects that arrive from the server, or from the local server, to the game's
 * state and to the map, and tells the UI. Start-up is a chain: each reply asks for the next item,
 * in the order player id, setup data (skipped when the copy held is current), server settings,
 * refresh data, room join, recall, and then map data. VOs that need a map but arrive before one is
 * loaded go into the shared queue, and DoQueuedActions replays them once a map is loaded. Most
 * handlers end with ActionReturned, which clears the action's waiting entry and runs its response
 * hooks. The handlers share the pending purchase and deploy tables, the encounter and crate
 * timers, and the room ids with the rest of ActionManager.
 */
namespace com.raldaRex.dv8.game {
    using com.raldaRex.dv8;
    using com.raldaRex.dv8.bank;
    using com.raldaRex.dv8.net;
    using com.raldaRex.dv8.util;
    using com.raldaRex.dv8.vo;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// The handlers. Each Process* applies what the server (or LocalServer) sends to the game's
    /// state, raises the events the UI listens for, and answers the response hooks of the action
    /// it replies to.
    /// </summary>
    public static partial class ActionManager {
        // Fields
        // The unlocks saved on the device are read with the first refresh data only.
        private static bool hasLoadedUnlocks;

        #region Replies
        /// <summary>
        /// The reply to an action has arrived: it no longer counts as being sent, and its hooks run.
        /// </summary>
        private static void ActionReturned(string action, bool success, VOBase vo) {
            // A reply with no action name has no waiting entry and no hooks, so nothing happens.
            if (string.IsNullOrEmpty(action)) {
                return;
            }
            // The waiting entry is removed first and then its key. If a second reply comes for the
            // same action name, it finds no entry and only runs the hooks.
            if (waiting.ContainsKey(action)) {
                waiting[action].Remove();
                waiting.Remove(action);
            }
            // The hooks run for every reply, whether it succeeded or failed, even when nothing was
            // waiting under that name.
            CallResponseHooks(action, success, vo);
        }

        /// <summary>
        /// The server's echo of sent actions (and the local server's answer to every action it
        /// does not model): each action is applied unless this client already applied it.
        /// </summary>
        public static void ProcessActionRequest(ActionRequestVO vo) {
            // A missing request, or one with no action list, is ignored and calls no hooks.
            if (vo == null || vo.actions == null) {
                return;
            }
            // The loop runs over a copy, so a handler that changes vo.actions while an action is
            // applied does not disturb it.
            List<ActionVO> actions = new List<ActionVO>(vo.actions);
            foreach (ActionVO action in actions) {
                ProcessActionVO(action);
                // Only the local player's actions close a waiting entry. This also happens when
                // ProcessActionVO skipped the action because it had already been applied. Other
                // players' actions are applied but call no hooks.
                if (PlayerManager.IsLocalPlayer(action.playerId)) {
                    ActionReturned(action.action, true, action);
                }
            }
        }

        /// <summary>
        /// The reply to DV8.updateData: the results are routed like any other VO, and the target
        /// lists it carries replace those of the refresh data.
        /// </summary>
        private static void ProcessActionResponse(ActionResponseVO vo) {
            // The version check comes first, so an update popup still appears when no refresh data
            // is held yet.
            CheckVersion(vo.currentVersion, vo.minVersion);

            // Each list replaces the refresh data's list only when the response carries it; a null
            // list leaves the held one unchanged.
            RefreshDataVO refresh = GameManager.RefreshData;
            if (refresh != null) {
                // Only the three target lists mark a change. A response that carries only messages
                // replaces refresh.messages and does not call UpdateTargetLists.
                bool targetsChanged = false;
                if (vo.randomTargets != null) {
                    refresh.randomTargets = vo.randomTargets;
                    targetsChanged = true;
                }
                if (vo.attackTargets != null) {
                    refresh.attackTargets = vo.attackTargets;
                    targetsChanged = true;
                }
                if (vo.enemies != null) {
                    refresh.enemies = vo.enemies;
                    targetsChanged = true;
                }
                if (vo.messages != null) {
                    refresh.messages = vo.messages;
                }
                if (vo.gifts != null) {
                    refresh.gifts = vo.gifts;
                }
                if (vo.visitNotifications != null) {
                    refresh.visitNotifications = vo.visitNotifications;
                }
                if (targetsChanged) {
                    GameManager.UI.UpdateTargetLists();
                }
            }

            // The results are routed after the lists are replaced and in the order they arrive.
            // Null entries are skipped.
            if (vo.results != null) {
                foreach (IVOIn result in vo.results) {
                    if (result != null) {
                        ProcessUntypedVO(result);
                    }
                }
            }
        }

        /// <summary>
        /// A rejected action: its client-side change is undone where that can be done, and the
        /// player is told why.
        /// </summary>
        public static void ProcessValidationError(ValidationErrorVO vo) {
            // The friendly reason is worked out once, for both the warning log and the console
            // message in the default case.
            string reason = ServerError.FriendlyString(vo.code);
            DBG.Warning("Action::ValidationError", vo.action + " was rejected: " + reason + " (" + vo.code + ")");

            // Without extra info the rejection only shows a popup and runs the hooks. Nothing on
            // the client is rolled back.
            if (vo.HasInfo()) {
                // The server's resources replace the client's whole resource state, which undoes
                // any spending done ahead of the server.
                ResourcesVO resources = vo.GetResourcesVO();
                if (resources != null) {
                    ResourceManager.FromVO(resources);
                }
                DeadVO dead = vo.GetDeadVO();
                if (dead != null) {
                    ProcessDeadVO(dead);
                }
                EndInvasionVO endInvasion = vo.GetEndInvasionVO();
                if (endInvasion != null) {
                    ProcessEndInvasionVO(endInvasion);
                }
                // The rejected action is cleared from its object, so the object no longer shows
                // that action in progress.
                GridObject gridObject = vo.GetObject();
                if (gridObject != null) {
                    gridObject.ClearAction(vo.action);
                }

                // A rejected purchase is refunded through UndoPurchase. A rejected deploy releases
                // its unit, with awaitingDeploy set back to false, so the unit can be deployed
                // again.
                if (vo.action == ServerAction.BUY_OBJECT) {
                    UndoPurchase(vo.GetObjectType(), vo.GetObjectID());
                } else if (vo.action == ServerAction.DEPLOY || vo.action == ServerAction.DEPLOY_AVATAR) {
                    string id = vo.GetObjectID();
                    if (pendingDeploys.ContainsKey(id)) {
                        pendingDeploys[id].awaitingDeploy = false;
                        pendingDeploys.Remove(id);
                    }
                }
            }

            // The error code picks the popup. The four limit codes share PopupMaxExceeded. Any
            // other code is written to the console only when the validationErrors setting is on.
            switch (vo.code) {
                case ServerError.POSITION_OCCUPIED:
                    GameManager.UI.PopupUnitHere();
                    break;
                case ServerError.BASE_SHIELDED:
                    GameManager.UI.PopupBaseShielded();
                    break;
                case ServerError.USER_SHIELDED:
                    GameManager.UI.PopupUserShielded();
                    break;
                case ServerError.MAX_EXCEEDED:
                case ServerError.UNDEPLOYED_UNITS_MAX_REACHED:
                case ServerError.MAX_UNITS_REACHED:
                case ServerError.MAX_PLAYERS_REACHED:
                    GameManager.UI.PopupMaxExceeded();
                    break;
                default:
                    if (GameSettings.Read.validationErrors) {
                        GameManager.UI.ConsoleLog(ConsoleLogType.ERROR, vo.action + " :: " + reason);
                    }
                    break;
            }

            // The hooks get success false and the error VO itself.
            ActionReturned(vo.action, false, vo);
        }

        /// <summary>
        /// Rolls back a purchase the client applied ahead of the server. Units bought into training
        /// are keyed "train" plus the temp id, and placed objects are keyed by the temp id alone.
        /// </summary>
        private static void UndoPurchase(string type, string tempId) {
            // Without a temp id there is nothing to match, so no refund is made.
            if (string.IsNullOrEmpty(tempId)) {
                return;
            }

            // Example: type "unit" with temp id "3" looks up key "train3". The id parses to index
            // 3, that training entry is removed, its population is taken back off, the cost is
            // refunded, and the key is dropped.
            if (type == "unit" && pendingPurchases.ContainsKey("train" + tempId)) {
                int index;
                if (int.TryParse(tempId, out index)) {
                    UnitVO unit = GameManager.RemoveWaitingToTrain(index, false);
                    if (unit != null && GameManager.Population != null) {
                        GameManager.Population.AddAmount(-unit.population);
                    }
                }
                // The refund happens even when the temp id does not parse as an index. The return
                // keeps the placement path below from running for a training purchase.
                Refund(pendingPurchases["train" + tempId]);
                pendingPurchases.Remove("train" + tempId);
                return;
            }

            // For any other purchase the place request is always dropped, but a refund is made
            // only when a pending purchase exists under that id.
            GameManager.RemovePlaceRequest(tempId);
            if (pendingPurchases.ContainsKey(tempId)) {
                Refund(pendingPurchases[tempId]);
                pendingPurchases.Remove(tempId);
            }
        }

        /// <summary>
        /// Compares this build's versionCode with the server's numbers: a required minimum forces
        /// an update, and a newer current version only warns.
        /// </summary>
        private static void CheckVersion(int currentVersion, int minVersion) {
            int version = GameSettings.Read.versionCode;
            // A minVersion of 0 or less means there is no minimum. Example: with versionCode 40
            // and minVersion 42, the forced popup (true) is shown and the method returns, so the
            // optional warning is not shown as well.
            if (minVersion > 0 && minVersion > version) {
                GameManager.UI.PopupUpdate(true);
                return;
            }
            // With versionCode 40 and currentVersion 41, the optional popup (false) is shown only
            // the first time, because hasWarnedNewVersion stays set afterwards.
            if (currentVersion > version && !hasWarnedNewVersion) {
                hasWarnedNewVersion = true;
                GameManager.UI.PopupUpdate(false);
            }
        }
        #endregion

        #region Start
        private static void ProcessResponseGetPlayerId(PlayerIdVO vo) {
            SimpleProfile.Pop();
            // The local player id is set before any later step, because those steps use
            // IsLocalPlayer and GetLocalPlayerId.
            PlayerManager.SetLocalPlayerId(vo.playerId);
            // The second argument of SetLoadingText rises at each step of the start chain: 17.5,
            // 20, 22.5, 25, and then 50 in ProcessMapData.
            GameManager.UI.SetLoadingText("@gameLoading", 17.5f);

            // Setup data already held and as new as the server's is not asked for again.
            if (GameManager.HasSetupData && GameManager.SetupData.lastUpdate == vo.setupDataLastUpdate) {
                // When the setup data is skipped, the chain goes straight to the step that
                // ProcessResponseGetSetupData would have asked for next.
                server.DoRequestGetServerSettings();
            } else {
                server.DoRequestGetSetupData();
            }
        }

        /// <summary>
        /// The setup data's currency items are then asked of the store, which links its products
        /// to them (PurchaseManager.InitializePurchases).
        /// </summary>
        private static void ProcessResponseGetSetupData(SetupDataVO vo) {
            // The setup data must be set before InitializePurchases, which reads its currency
            // items.
            GameManager.SetSetupData(vo);
            PurchaseManager.InitializePurchases();
            GameManager.UI.SetLoadingText("@gameLoading", 20f);
            server.DoRequestGetServerSettings();
        }

        private static void ProcessServerSettings(ServerSettingsVO vo) {
            SimpleProfile.Pop();
            SettingsManager.Server = vo;
            // A serverTime of 0 or less leaves the client's clock as it was.
            if (vo.serverTime > 0) {
                GameManager.SetServerTime(vo.serverTime);
            }
            // Effects are precached only when the server asks for it and a camera exists.
            if (vo.precacheEffects && GameManager.Camera != null) {
                GameManager.PrecacheAllEffects();
            }
            GameManager.UI.SetLoadingText("@gameLoading", 22.5f);
            server.DoRequestGetRefreshData();
        }

        /// <summary>
        /// The player's data. Once it is set the player's base room is joined; the base itself is
        /// asked for when the join's recall returns.
        /// </summary>
        private static void ProcessResponseGetRefreshData(RefreshDataVO vo) {
            SimpleProfile.Pop();
            // The flag is cleared on arrival, so a new refresh can be asked for while this one is
            // still being applied.
            server.requestedRefreshData = false;

            // Missing lists are replaced with empty ones before SetRefreshData. Code that reads
            // the refresh data later then finds empty collections instead of null.
            if (vo.unlockPlayerUnits == null) {
                vo.unlockPlayerUnits = new List<UnlockPlayerUnitVO>();
            }
            if (vo.unitLevels == null) {
                vo.unitLevels = new List<PlayerUnitLevelVO>();
            }
            if (vo.abilities == null) {
                vo.abilities = new PlayerAbilityVO[0];
            }
            if (vo.tasks == null) {
                vo.tasks = new TaskDataVO[0];
            }
            if (vo.avatarItems == null) {
                vo.avatarItems = new PlayerAvatarItemVO[0];
            }
            if (vo.campaignIds == null) {
                vo.campaignIds = new string[0];
            }

            GameManager.SetRefreshData(vo);
            // maxTrainingLimit follows the unit slots. ProcessUnitSlotVO and ProcessPlayerDataVO
            // set it again the same way.
            maxTrainingLimit = GameManager.UnitSlots;
            CheckVersion(vo.currentVersion, vo.minVersion);

            if (vo.newsStories != null && vo.newsStories.Length > 0) {
                GameManager.UI.SetCurrentNews(new List<NewsStoryVO>(vo.newsStories));
            }
            // The unlocks saved on the device are loaded only on the first refresh, so their
            // new-unlock markers are not loaded again on later refreshes.
            if (!hasLoadedUnlocks) {
                hasLoadedUnlocks = true;
                GameManager.LoadNewUnlocks();
            }

            // The room is set only when no room is chosen yet. On the first start it becomes the
            // local player's own map; a room picked earlier is kept.
            if (string.IsNullOrEmpty(roomMapId)) {
                roomPlayerId = PlayerManager.GetLocalPlayerId();
                roomMapId = GameManager.PlayerData.mapId;
            }

            GameManager.UI.SetLoadingText("@gameLoading", 25f);
            // The map itself is not asked for here. The join leads to a recall, and
            // ProcessRecallVO calls GoToRoomMap, which asks for the map data while no map is
            // loaded.
            server.DoRequestJoinRoom(roomPlayerId, roomMapId);
        }

        /// <summary>
        /// A player who has not finished the tutorial gets its stages; the walkthrough scenario
        /// plays them on the local server.
        /// </summary>
        private static void ProcessWalkthroughVO(WalkthroughVO vo) {
            // The stages are loaded when the walkthrough is not complete, and also when no player
            // data is held yet.
            if (GameManager.PlayerData != null && GameManager.PlayerData.walkthroughComplete) {
                return;
            }
            GameManager.Schema.LoadWalkthrough(new Walkthrough(vo));
        }

        private static void ProcessMapData(PlayerMapDataVO vo) {
            SimpleProfile.Pop();
            if (vo == null) {
                return;
            }
            // The VO's lists are initialized before LoadMap reads them.
            vo.InitializeLists();
            // Only the local player's own map turns off visit-only mode. Loading another player's
            // map leaves both flags as they were.
            if (PlayerManager.IsLocalPlayer(vo.playerId)) {
                MapManager.SetVisitOnly(false);
                roomVisiting = false;
            }
            GameManager.UI.SetLoadingText("@gameLoading", 50f);
            vo.LoadMap();
        }

        private static void ProcessShopDataVO(ShopDataVO vo) {
            // The time of arrival is stamped with the game clock before the shop data is stored
            // and handed to the UI.
            vo.timeReceived = GameManager.GetTime();
            GameManager.ShopData = vo;
            GameManager.UI.ProcessShopData(vo);
        }

        /// <summary>
        /// The stories asked for once the base has loaded: the news dialog shows them (once a
        /// session).
        /// </summary>
        private static void ProcessNewsStoriesVO(NewsStoriesVO vo) {
            // Stories that are absent leave the current news as it is and open no dialog.
            if (vo.newsStories == null) {
                return;
            }
            GameManager.UI.SetCurrentNews(new List<NewsStoryVO>(vo.newsStories));
            GameManager.UI.ShowNewsDialog(true);
        }

        private static void ProcessTimeSyncVO(TimeSyncVO vo) {
            GameManager.SetServerTime(vo.serverTime);
            server.StartTimeSyncWaiter(true);
            // A crate is scheduled only when the server gives a time, no spawn timer is running,
            // and no crate is on the map. This keeps a regular sync from stacking a second crate
            // or resetting a running timer.
            if (vo.timeTillNextCrate > 0 && mapCrateSpawnTimer == null && MapManager.GetCrateObject() == null) {
                ScheduleCrate(vo.timeTillNextCrate);
            }
        }

        private static void ProcessMessageVO(MessageVO vo) {
            if (string.IsNullOrEmpty(vo.content)) {
                return;
            }
            // The type "alert" opens a popup. Any other type shows its content as a screen
            // message.
            if (vo.type == "alert") {
                GameManager.UI.ShowGenericPopup(vo.type, vo.content, "SERVER_MESSAGE");
            } else {
                GameManager.UI.SetScreenMessage(vo.content);
            }
        }
        #endregion

        #region Actions
        /// <summary>
        /// Applies one action to the map: another player's action, the server's echo of one of
        /// ours, or one of ours applied at once (SFS2XConnector.ProcessClientSide). An action this
        /// client has already applied is skipped.
        /// </summary>
        public static void ProcessActionVO(ActionVO vo) {
            if (vo == null) {
                return;
            }
            // GameManager.Schema sees the action first. When it returns true, the action is
            // treated as handled and nothing below runs.
            if (GameManager.Schema.ProcessActionVO(vo)) {
                return;
            }
            // An action this client has already applied is skipped, so the server's echo of a
            // local action does not apply it twice.
            if (vo.HasProcessed()) {
                return;
            }
            // Map actions that arrive before a map is loaded are queued for DoQueuedActions.
            // Alliance, avatar, shield and clan actions run at once, because they do not go
            // through this object lookup.
            if (!MapManager.HasMapData() && IsMapAction(vo.action)) {
                queue.Add(vo);
                return;
            }

            // The object is looked up once for every case. It may be null, and unit is null
            // whenever the object is not a UnitObject.
            GridObject gridObject = MapManager.FindGridObject(vo.type, vo.id);
            UnitObject unit = gridObject as UnitObject;

            switch (vo.action) {
                case ServerAction.START_MOVE: {
                    TravellingObject traveller = gridObject as TravellingObject;
                    string pathString = vo.GetString("path");
                    // A START_MOVE without a traveller or without a path is dropped.
                    if (traveller == null || string.IsNullOrEmpty(pathString)) {
                        break;
                    }
                    // If another player's traveller is still walking, the new path waits as a
                    // pushed "Move" action. Our own traveller's walk is cancelled and the new path
                    // replaces it.
                    if (traveller.IsMoving()) {
                        if (!traveller.IsUnderOurControl()) {
                            // Another player's unit finishes its walk first.
                            traveller.PushAction("Move", vo);
                            break;
                        }
                        traveller.CancelWalking(false);
                    }
                    traveller.WalkAlongPath(PathFinderUtil.StringToList(pathString));
                    break;
                }
                case ServerAction.MOVE: {
                    // The && binds tighter than the ||, so the move is skipped when there is no
                    // object, or when the object is selected while move mode is on. A server move
                    // then does not fight the player's drag.
                    if (gridObject == null || gridObject.IsSelected(false) && SelectionManager.IsMoveMode()) {
                        break;
                    }
                    TravellingObject traveller = gridObject as TravellingObject;
                    // A traveller that is walking is left alone, because its walk sets its
                    // position.
                    if (traveller != null && traveller.IsMoving()) {
                        break;
                    }
                    // A missing rotation keeps the object's current rotation, and the height is
                    // taken from its current transform. Only the row and column come from the
                    // action.
                    int rotation = vo.HasValue("rotation") ? vo.GetInt("rotation") : gridObject.GetRotation();
                    gridObject.SetPositionFromVO(gridObject.transform.position.y, rotation, vo.GetInt("rowPosition"), vo.GetInt("colPosition"));
                    break;
                }
                case ServerAction.SELL:
                case ServerAction.REMOVE_STATIC_ITEM:
                    if (gridObject != null) {
                        RemoveObject(gridObject);
                    }
                    break;
                case ServerAction.RECALL:
                case ServerAction.RECALL_INACTIVE_UNIT:
                    // The action is cleared and the withdraw starts at once. The object leaves the
                    // map only when the 2.0 s timer fires, so the closure first checks that the
                    // unit still exists and is valid.
                    if (unit != null) {
                        unit.ClearAction(vo.action);
                        unit.SetToWithdraw();
                        // The unit leaves the map once its withdraw teleport has played.
                        new Timer(2.0, 1, delegate {
                            if (unit != null && unit.IsValid()) {
                                WithdrawToTransporter(unit);
                            }
                        });
                    }
                    break;
                case ServerAction.UNIT_MODE:
                    if (unit != null) {
                        unit.SetTerminator(vo.GetInt("mode"));
                    }
                    break;
                case ServerAction.UNIT_DETECTED:
                    if (unit != null) {
                        // The stealth flag is the inverse of "detected": detected true turns
                        // stealth off.
                        unit.SetStealthed(!vo.GetBool("detected"));
                    }
                    break;
                case ServerAction.LOCAL_ADJUST:
                    if (unit != null) {
                        unit.SetHealth(vo.GetInt("health"));
                        unit.UpdateHealthBar();
                    }
                    break;
                case ServerAction.RESPAWN_AVATAR: {
                    AvatarObject avatar = gridObject as AvatarObject;
                    if (avatar != null) {
                        avatar.DoAvatarRespawn(false, true);
                    }
                    break;
                }
                case ServerAction.CHANGE_ALLIANCE:
                    PlayerManager.SetAlliance(vo.playerId, vo.GetInt("allianceId"));
                    break;
                case ServerAction.CHANGE_AVATAR: {
                    AvatarObject avatar = FindAvatar(vo.playerId);
                    if (avatar != null) {
                        avatar.SetAvatarId(vo.GetInt("avatarId"));
                    }
                    break;
                }
                case ServerAction.RENAME_AVATAR: {
                    MapPlayerVO player = PlayerManager.FindPlayer(vo.playerId);
                    if (player != null) {
                        player.name = vo.GetString("name");
                    }
                    AvatarObject avatar = FindAvatar(vo.playerId);
                    if (avatar != null) {
                        avatar.PlayerAvatar.name = vo.GetString("name");
                    }
                    break;
                }
                case ServerAction.DISABLE_SHIELD:
                    // The shield is disabled only when the loaded map belongs to the player whose
                    // shield ended.
                    if (MapManager.ThisMap != null && MapManager.GetMapPlayerId() == vo.playerId) {
                        MapManager.DisableShield();
                    }
                    break;
                case ServerAction.JOIN_CLAN:
                    // Joining is applied only for the local player. Another player's join changes
                    // nothing in these handlers.
                    if (PlayerManager.IsLocalPlayer(vo.playerId)) {
                        GameManager.Clans.Join(vo.id);
                    }
                    break;
                case ServerAction.LEAVE_CLAN:
                    // When the local player leaves, the clan is left. For anyone else, only that
                    // member is removed.
                    if (PlayerManager.IsLocalPlayer(vo.playerId)) {
                        GameManager.Clans.Leave();
                    } else {
                        GameManager.Clans.RemoveMember(vo.playerId);
                    }
                    break;
                case ServerAction.KICK_CLAN_MEMBER:
                    // A kick compares the targetId field, not the sender, because the player who
                    // kicks is not the one who leaves.
                    if (PlayerManager.IsLocalPlayer(vo.GetString("targetId"))) {
                        GameManager.Clans.Leave();
                    } else {
                        GameManager.Clans.RemoveMember(vo.GetString("targetId"));
                    }
                    break;
                case ServerAction.UPDATE_CLAN:
                    GameManager.Clans.UpdateDetails(vo);
                    break;
                case ServerAction.CHANGE_CLAN_LEADER:
                    GameManager.Clans.SetClanLeader(vo.id, vo.GetString("targetId"));
                    break;
                case ServerAction.UPDATE_CLAN_REQUEST:
                    GameManager.Clans.CancelRequest(vo.GetString("requestId"));
                    break;
            }
        }

        /// <summary>
        /// These are the ProcessActionVO cases that look for an object on the map. A case added
        /// there that needs the map must be added here too, or it runs before any map exists and
        /// finds no object.
        /// </summary>
        private static bool IsMapAction(string action) {
            switch (action) {
                case ServerAction.START_MOVE:
                case ServerAction.MOVE:
                case ServerAction.SELL:
                case ServerAction.REMOVE_STATIC_ITEM:
                case ServerAction.RECALL:
                case ServerAction.RECALL_INACTIVE_UNIT:
                case ServerAction.UNIT_MODE:
                case ServerAction.UNIT_DETECTED:
                case ServerAction.LOCAL_ADJUST:
                case ServerAction.RESPAWN_AVATAR:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Runs every 0.1 s: moves held back for a walking traveller start once it has stopped.
        /// </summary>
        private static void OnUpdate() {
            // The count is taken before the loop. Items put back because their traveller is still
            // walking are not dequeued again in the same pass. Example: with 3 items and one
            // traveller walking, the loop ends after 3 dequeues, with that item back in the queue.
            int count = startMoveQueue.Count;
            while (count-- > 0) {
                MoveActionQueueItem item = startMoveQueue.Dequeue();
                TravellingObject traveller = item.traveller;
                // Items whose traveller is gone, invalid or dead are dropped, not retried.
                if (traveller == null || !traveller.IsValid() || traveller.IsDead()) {
                    continue;
                }
                if (traveller.IsMoving()) {
                    startMoveQueue.Enqueue(item);
                    continue;
                }
                StartMove(traveller, item.target, item.forceUpdateClient, item.pathData);
            }
        }

        /// <summary>
        /// Replays the VOs that arrived while no map was loaded.
        /// </summary>
        public static void DoQueuedActions() {
            if (queue.Count == 0) {
                return;
            }
            // The queue is copied and cleared before the replay. A VO that queues itself again,
            // because there is still no map, goes into the fresh queue and is neither lost nor
            // replayed in an endless loop.
            List<VOBase> pending = new List<VOBase>(queue);
            queue.Clear();
            foreach (VOBase vo in pending) {
                IVOIn vin = vo as IVOIn;
                // Only entries that are IVOIn are routed again; any other entry is discarded with
                // the rest.
                if (vin != null) {
                    CallTypeVO(vin);
                }
            }
        }

        /// <summary>
        /// Called while the map is cleared: everything held for the old map is dropped.
        /// </summary>
        public static void DoMapCleanup() {
            // Queued VOs, held moves, pending deploys, both kinds of timers, and the deploy
            // request and its timer all belong to the old map. Dropping them keeps them from
            // acting on the next map.
            ClearEncounterTimers();
            ClearCrateTimers();
            startMoveQueue.Clear();
            queue.Clear();
            pendingDeploys.Clear();
            if (deployUnitTimer != null) {
                deployUnitTimer.Remove();
                deployUnitTimer = null;
            }
            deployUnitRequest = null;
        }
        #endregion

        #region Map objects
        public static void ProcessNewObject(NewObjectVO vo) {
            // coreData is null when the type and core id are unknown. A new object of that kind is
            // then not built.
            GridObjectVO coreData = GameManager.GetCoreDataByType(vo.type, vo.coreId);
            bool isLocal = PlayerManager.IsLocalPlayer(vo.playerId);

            // A unit bought into training: column and row -1.
            if (vo.type == "unit" && vo.col == -1 && vo.row == -1) {
                // Only the local player's training is changed here. The hooks below still run for
                // a VO of this kind from anyone.
                if (isLocal && coreData != null) {
                    int index;
                    // The temp id doubles as the training index. Unlike UndoPurchase, the pending
                    // purchase is dropped without a refund, because the purchase went through.
                    if (int.TryParse(vo.tempId, out index)) {
                        GameManager.RemoveWaitingToTrain(index, true);
                    }
                    pendingPurchases.Remove("train" + vo.tempId);

                    PlayerUnitVO unit = PlayerGridObjectVO.FromNewObject(vo, coreData) as PlayerUnitVO;
                    if (unit != null) {
                        // A unit that is readyToUse goes straight to the transporter; otherwise it
                        // is trained first.
                        if (vo.readyToUse) {
                            GameManager.AddToTransporter(unit);
                        } else {
                            GameManager.AddToTraining(unit);
                        }
                    }
                    // The next slot and the final training time are updated even when the built VO
                    // is not a PlayerUnitVO.
                    GameManager.DoUpdateNextUnitSlot();
                    GameManager.UpdateFinalTrainTime();
                }
                ActionReturned(ServerAction.BUY_OBJECT, true, vo);
                return;
            }

            // A placed object needs a map, so the VO waits in the queue until DoQueuedActions
            // replays it.
            if (!MapManager.HasMapData()) {
                queue.Add(vo);
                return;
            }

            // Only the local player's objects are matched to a place request, by temp id.
            PlaceObjectInfo info = isLocal ? GameManager.FindPlaceRequest(vo.tempId) : null;
            if (info != null && info.gridObject != null) {
                // The placed object takes the server's id and joins the map.
                GridObject placed = info.gridObject;
                placed.PlayerData.id = vo.id;
                // A unique id or map id that is empty keeps the value the client already had.
                if (!string.IsNullOrEmpty(vo.uniqueId)) {
                    placed.PlayerData.uniqueId = vo.uniqueId;
                }
                if (!string.IsNullOrEmpty(vo.playerMapId)) {
                    placed.PlayerData.playerMapId = vo.playerMapId;
                }
                placed.GetClientId(true);
                // The object is added to the map manager and then to the map data. Removing the
                // request and the pending purchase afterwards leaves nothing for a later rejection
                // to refund.
                MapManager.AddGridObjectManual(placed);
                MapManager.ThisMap.AddToMapData(placed.PlayerData);
                GameManager.RemovePlaceRequest(vo.tempId, true);
                pendingPurchases.Remove(vo.tempId);
            } else if (coreData != null && MapManager.FindGridObject(vo.type, vo.id) == null) {
                PlayerGridObjectVO data = PlayerGridObjectVO.FromNewObject(vo, coreData);
                PlayerTravellingObjectVO travellerData = data as PlayerTravellingObjectVO;
                if (travellerData != null) {
                    // Travellers that another player places arrive with the teleport-in flag set.
                    travellerData.teleportIn = true;
                }
                AddMapObject(data);
            }

            ActionReturned(ServerAction.BUY_OBJECT, true, vo);
        }

        /// <summary>
        /// Adds an object of any kind to the map and to the map data.
        /// </summary>
        private static GridObject AddMapObject(PlayerGridObjectVO data) {
            // The type string chosen here is used at the end to look the new object up again.
            string type = null;
            // PlayerAvatarVO is tested before PlayerUnitVO because an avatar VO is also a
            // PlayerUnitVO (ProcessDeployVO casts it that way). Tested in the other order, an
            // avatar would be added as a plain unit.
            if (data is PlayerAvatarVO) {
                type = "avatar";
                MapManager.AddAvatar((PlayerAvatarVO)data, true, true);
            } else if (data is PlayerUnitVO) {
                type = "unit";
                MapManager.AddUnit((PlayerUnitVO)data);
            } else if (data is PlayerFactoryVO) {
                type = "factory";
                MapManager.AddFactory((PlayerFactoryVO)data);
            } else if (data is PlayerContributorVO) {
                type = "contributor";
                MapManager.AddContributor((PlayerContributorVO)data);
            } else if (data is PlayerDecorationVO) {
                type = "decoration";
                MapManager.AddDecoration((PlayerDecorationVO)data);
            } else if (data is PlayerSpawnPadVO) {
                type = "spawnpad";
                MapManager.AddSpawnPad((PlayerSpawnPadVO)data);
            } else if (data is PlayerTeleporterVO) {
                type = "teleporter";
                MapManager.AddTeleporter((PlayerTeleporterVO)data);
            } else if (data is PlayerTerrainVO) {
                type = "terrain";
                MapManager.AddTerrain((PlayerTerrainVO)data);
            } else if (data is PlayerSiloVO) {
                type = "silo";
                MapManager.AddSilo((PlayerSiloVO)data);
            } else if (data is PlayerTrapVO) {
                type = "trap";
                MapManager.AddTrap((PlayerTrapVO)data);
            }

            // Data of an unknown kind adds nothing to the scene or the map data, and the method
            // returns null.
            if (type == null) {
                return null;
            }
            PlayerMapDataVO map = MapManager.ThisMap;
            if (map != null) {
                // AddToMapData would make an avatar the map owner's.
                if (data is PlayerAvatarVO) {
                    map.avatars.Add((PlayerAvatarVO)data);
                } else {
                    map.AddToMapData(data);
                }
            }
            // The result is whatever the map manager now holds under that type and id. It is null
            // if the manager did not add the object.
            return MapManager.FindGridObject(type, data.id);
        }

        /// <summary>
        /// Takes an object off the map and out of the map data.
        /// </summary>
        private static void RemoveObject(GridObject gridObject) {
            // The map data entry goes first, while the object can still give its type and server
            // id, and then the object leaves the scene. An object without player data is only
            // taken off the scene.
            if (MapManager.ThisMap != null && gridObject.PlayerData != null) {
                MapManager.ThisMap.RemovePlayerData(gridObject.GetCoreType(), gridObject.GetServerId());
            }
            MapManager.RemoveFromScene(gridObject);
        }

        /// <summary>
        /// Takes the object of that type and id off the map, when it is there.
        /// </summary>
        private static void RemoveObject(string type, string id) {
            GridObject gridObject = MapManager.FindGridObject(type, id);
            if (gridObject != null) {
                RemoveObject(gridObject);
            }
        }

        /// <summary>
        /// Takes the listed units off the map.
        /// </summary>
        private static void RemoveUnits(string[] unitIds) {
            if (unitIds == null) {
                return;
            }
            foreach (string unitId in unitIds) {
                // Every id is removed as type "unit", so avatars in the list stay on the map. Ids
                // that are not found are skipped.
                RemoveObject("unit", unitId);
            }
        }

        /// <summary>
        /// Puts a unit or avatar on the map as deployed; it teleports in.
        /// </summary>
        private static UnitObject AddDeployedUnit(PlayerUnitVO data) {
            // A trainingLevel of 0 marks a unit still in training (see ProcessPlayerUnitsVO), so a
            // deployed unit is given at least level 1.
            data.teleportIn = true;
            if (data.trainingLevel == 0) {
                data.trainingLevel = 1;
            }
            UnitObject unit = AddMapObject(data) as UnitObject;
            if (unit != null) {
                // The deployed mark is set only when an object was created. The null result is
                // returned to the caller as it is.
                unit.SetHasDeployed();
            }
            return unit;
        }

        /// <summary>
        /// A withdrawn unit leaves the map; the local player's goes back to the transporter.
        /// </summary>
        private static void WithdrawToTransporter(UnitObject unit) {
            // The data and the owner check are read before RemoveObject takes the unit off the
            // scene. A withdrawn unit of another player is simply dropped.
            PlayerUnitVO data = unit.PlayerUnit;
            bool isLocal = unit.IsLocalPlayers(false);
            RemoveObject(unit);
            if (isLocal && data != null) {
                GameManager.AddToTransporter(data);
            }
        }

        private static AvatarObject FindAvatar(string playerId) {
            // This is a linear scan of every grid object. It returns the first avatar of that
            // player, or null when there is none.
            foreach (GridObject gridObject in MapManager.GetGridObjects()) {
                AvatarObject avatar = gridObject as AvatarObject;
                if (avatar != null && avatar.GetPlayerId() == playerId) {
                    return avatar;
                }
            }
            return null;
        }

        private static void ProcessRemoveItemVO(RemoveItemVO vo) {
            RemoveObject(vo.objectType, vo.objectId);
            // Resources are adjusted only for the local player, and only when the amount is not
            // zero. A negative amount takes resources away.
            if (PlayerManager.IsLocalPlayer(vo.playerId) && !string.IsNullOrEmpty(vo.resourceType) && vo.resourceAmount != 0) {
                ResourceManager.ServerUpdate(vo.resourceType, vo.resourceAmount);
            }
        }

        private static void ProcessDeadVO(DeadVO vo) {
            GridObject gridObject = MapManager.FindGridObject(vo.objectType, vo.id);
            if (gridObject == null) {
                return;
            }
            gridObject.ClearAction(vo.action);
            // An object that is already dead only has its action cleared. The kill, with its
            // OnKilled callbacks, happens once.
            if (!gridObject.IsDead()) {
                gridObject.SetHealth(0);
                gridObject.InvokeOnKilled();
            }
        }

        public static void ProcessUpgradeVO(UpgradeVO vo) {
            UpgradableObject building = MapManager.FindGridObject(vo.objectType, vo.objectId) as UpgradableObject;
            if (building != null && vo.levelData != null) {
                // The level is read before FinishUpgrade and FromUpgradeVO change it. Without
                // this, the rise in level could not be detected.
                int previousLevel = building.GetUpgradeLevel();
                if (building.IsUpgrading(true)) {
                    building.FinishUpgrade();
                }
                building.FromUpgradeVO(vo);

                // The events and task checks run only when the level rises, for example from 3 to
                // 4. A repeated VO for the same level only refreshes the data. Dependency levels
                // change only for the local player's buildings.
                if (vo.levelData.level > previousLevel) {
                    if (building.IsLocalPlayers()) {
                        if (GameManager.IsUpgradeDependency(building)) {
                            GameManager.SetUpgradeDependencyLevel(building);
                        }
                        if (GameManager.IsResearchDependency(building)) {
                            GameManager.SetResearchDependencyLevel(building);
                        }
                        GameManager.UpdateDependencyLevel(building);
                        GameManager.RefreshAbilityList();
                    }

                    EventManager.OnScenarioEvent(EventManager.UPGRADE_COMPLETE, building);
                    ScenarioManager.LogicEvent("SequenceUpgradeObject", EventManager.UPGRADE_COMPLETE);
                    ScenarioManager.LogicEvent("SequenceUpgradeObject", "FinishUpgrade;" + building.GetUniqueId() + ";" + building.GetCoreName(false));
                    TaskManager.CheckTasks(building.GetTaskInfo("upgradeComplete"));
                }
            }
            // The hooks run even when the building is not found or the VO has no level data.
            ActionReturned(ServerAction.FINISH_UPGRADE, true, vo);
        }

        /// <summary>
        /// The next level's data for an upgradable object, shown in its upgrade dialog.
        /// </summary>
        private static void ProcessBuildingLevel(BuildingLevelVO vo) {
            UpgradableObject building = MapManager.FindGridObject(vo.buildingType, vo.requesteeId) as UpgradableObject;
            if (building != null) {
                // The level data is stored on the building before the dialog reads it. When the
                // building is not found, only the hooks run.
                building.buildLevelVO = vo;
                GameManager.UI.ShowUpgradeInfo(vo, building);
            }
            ActionReturned(ServerAction.GET_BUILDING_LEVEL_DATA, true, vo);
        }

        private static void ProcessBuildSlotVO(BuildSlotVO vo) {
            // A slot this client bought was added when it was bought.
            if (!IsSendingAction(ServerAction.BUY_BUILD_SLOT)) {
                GameManager.IncrementBuildSlots();
            }
            ActionReturned(ServerAction.BUY_BUILD_SLOT, true, vo);
        }

        private static void ProcessUnitSlotVO(UnitSlotVO vo) {
            // Unlike build slots, a unit slot is always incremented here. The training limit is
            // then read again from the new slot count.
            GameManager.IncrementUnitSlots();
            maxTrainingLimit = GameManager.UnitSlots;
            ActionReturned(ServerAction.BUY_UNIT_SLOT, true, vo);
        }

        private static void ProcessRepairAllActionVO(RepairAllActionVO vo) {
            // The repair is applied only to the map that is loaded, and only when this client is
            // not itself sending REPAIR_ALL.
            if (MapManager.ThisMap != null && vo.playerMapId == MapManager.GetThisUniqueId() && !IsSendingAction(ServerAction.REPAIR_ALL)) {
                GameManager.RepairAllObjects(false);
                if (vo.paid) {
                    GameManager.RepairAllObjects(true);
                }
                // Unit ids that are not on the map are skipped.
                if (vo.units != null) {
                    foreach (string unitId in vo.units) {
                        GridObject unit = MapManager.FindGridObject("unit", unitId);
                        if (unit != null) {
                            unit.RestoreHealth(false);
                        }
                    }
                }
            }
            ActionReturned(ServerAction.REPAIR_ALL, true, vo);
        }

        private static void ProcessSiloDestroyedVO(SiloDestroyedVO vo) {
            // All five silo limits are set from the VO. Loot is added only when it has a type and
            // is above zero.
            ResourceManager.SetSiloCapacity("coins", vo.coinsLimit, true);
            ResourceManager.SetSiloCapacity("insects", vo.insectsLimit, true);
            ResourceManager.SetSiloCapacity("veg", vo.vegLimit, true);
            ResourceManager.SetSiloCapacity("meat", vo.meatLimit, true);
            ResourceManager.SetSiloCapacity("wood", vo.woodLimit, true);
            if (!string.IsNullOrEmpty(vo.lootType) && vo.loot > 0) {
                ResourceManager.ServerUpdate(vo.lootType, vo.loot);
            }
        }
        #endregion

        #region Battle
        /// <summary>
        /// Turns the targets of an attack into the hit records that attackers and targets use.
        /// A target that is not on the map is kept with a null target.
        /// </summary>
        public static List<AttackInfo> GetAttackInfoList(AttackTargetVO[] targets, GridObject attacker) {
            // Null targets give an empty list. Null entries are skipped. Position is set only for
            // targets found on the map, and callers remove the others before use.
            List<AttackInfo> infoList = new List<AttackInfo>();
            if (targets == null) {
                return infoList;
            }
            foreach (AttackTargetVO targetVO in targets) {
                if (targetVO == null) {
                    continue;
                }
                AttackInfo info = new AttackInfo();
                info.vo = targetVO;
                info.attacker = attacker;
                info.target = MapManager.FindGridObject(targetVO.GetTargetType(), targetVO.GetTargetId());
                info.damage = targetVO.damage;
                info.newHealth = targetVO.health;
                info.additionalLoot = targetVO.additionalLoot;
                info.timeBonus = targetVO.timeBonus;
                if (info.target != null) {
                    info.position = info.target.GetWorldPos();
                }
                infoList.Add(info);
            }
            return infoList;
        }

        public static void ProcessAttackVO(AttackVO vo) {
            if (!MapManager.HasMapData()) {
                queue.Add(vo);
                return;
            }

            GridObject attacker = MapManager.FindGridObject(vo.attackerType, vo.attackerId);
            AttackTargetVO[] targets = vo.targets;
            // An attack without a target list becomes a single target built from the attack VO
            // itself.
            if (targets == null) {
                targets = new AttackTargetVO[] { AttackTargetVO.FromAttackVO(vo) };
            }

            // The base damage only ever rises here. A lower value from the server is ignored.
            if (vo.baseDamage > MapManager.GetBaseDamage()) {
                MapManager.SetBaseDamage(vo.baseDamage);
            }

            List<AttackInfo> infoList = GetAttackInfoList(targets, attacker);
            // Targets that are not on the map are dropped, so every entry below has a target.
            infoList.RemoveAll(info => info.target == null);

            // Each remaining target is given itself as the attacker before taking the hit.
            if (attacker == null) {
                // Nothing left to fire: the damage is simply applied.
                foreach (AttackInfo info in infoList) {
                    info.attacker = info.target;
                    info.target.TakeAttackInfo(info);
                }
            } else {
                // The attack action is cleared even when every target was dropped.
                attacker.ClearAction(ServerAction.ATTACK);
                if (infoList.Count > 0) {
                    // The VO's main target leads the shot when it is in the list; otherwise the
                    // first hit leads.
                    GridObject mainTarget = MapManager.FindGridObject(vo.targetType, vo.targetId);
                    AttackInfo first = infoList.Find(info => info.target == mainTarget);
                    if (first == null) {
                        first = infoList[0];
                    }

                    UnitObject unit = attacker as UnitObject;
                    TurretObject turret = attacker as TurretObject;
                    TrapObject trap = attacker as TrapObject;
                    // Units and turrets shoot, and traps attack, with the lead hit and the full
                    // list. Any other attacker applies the damage directly.
                    if (unit != null) {
                        unit.ShootAt(first, infoList);
                    } else if (turret != null) {
                        turret.ShootAt(first, infoList);
                    } else if (trap != null) {
                        trap.AttackObject(first, infoList);
                    } else {
                        foreach (AttackInfo info in infoList) {
                            info.target.TakeAttackInfo(info);
                        }
                    }
                }
            }

            // The damage events are raised once the hits have been handed out, and before the
            // hooks run.
            RaiseDamageEvents(infoList);
            ActionReturned(ServerAction.ATTACK, true, vo);
        }

        /// <summary>
        /// The scenario logic that waits on damage and kills.
        /// </summary>
        private static void RaiseDamageEvents(List<AttackInfo> infoList) {
            foreach (AttackInfo info in infoList) {
                GridObject target = info.target;
                if (target == null) {
                    continue;
                }
                GridObject attacker = info.attacker;
                // The payload keeps ten fixed fields: target team, core type and core id; attacker
                // unique id, team, core type and core id; then target and attacker player ids. A
                // missing attacker leaves its fields empty, so every field stays in the same
                // position. OnTakeDamage adds the new health and the damage after the target's
                // unique id and these fields.
                string data = ";" + GetTeam(target) + ";" + target.GetCoreType() + ";" + target.GetCoreId()
                    + ";" + (attacker != null ? attacker.GetUniqueId() : string.Empty)
                    + ";" + (attacker != null ? GetTeam(attacker) : string.Empty)
                    + ";" + (attacker != null ? attacker.GetCoreType() : string.Empty)
                    + ";" + (attacker != null ? attacker.GetCoreId() : string.Empty)
                    + ";" + target.GetPlayerId()
                    + ";" + (attacker != null ? attacker.GetPlayerId() : string.Empty);

                ScenarioManager.LogicEvent("OnTakeDamage", target.GetUniqueId() + data + ";" + info.newHealth + ";" + info.damage, true);
                // OnKilled is raised only for hits whose didKill flag is set when this runs.
                if (info.didKill) {
                    ScenarioManager.LogicEvent("OnKilled", target.GetUniqueId() + data, true);
                }
            }
        }

        private static string GetTeam(GridObject gridObject) {
            // The checks run in order, so the local player's objects are "Player" even when they
            // are in the local alliance.
            if (gridObject.IsLocalPlayers(false)) {
                return "Player";
            }
            if (gridObject.IsInLocalAlliance()) {
                return "Ally";
            }
            return "Enemy";
        }

        public static void ProcessUseAbilityVO(UseAbilityVO vo) {
            if (!MapManager.HasMapData()) {
                queue.Add(vo);
                return;
            }

            AbilityVO ability = GameManager.GetAbilityCoreData(vo.abilityId);
            if (vo.baseDamage > MapManager.GetBaseDamage()) {
                MapManager.SetBaseDamage(vo.baseDamage);
            }

            // The hits are credited to the player's avatar, or to one of their objects.
            GridObject owner = FindAvatar(vo.playerId);
            if (owner == null) {
                foreach (GridObject gridObject in MapManager.GetGridObjects()) {
                    if (gridObject.GetPlayerId() == vo.playerId) {
                        owner = gridObject;
                        break;
                    }
                }
            }

            List<AttackInfo> infoList = GetAttackInfoList(vo.targets, owner);
            infoList.RemoveAll(info => info.target == null);

            AbilityInfo prefab = null;
            if (GameSettings.Prefabs != null && GameSettings.Prefabs.abilities != null) {
                // The search does not stop at a match, so when two entries share an ability id,
                // the last one wins.
                foreach (AbilityPrefabKV entry in GameSettings.Prefabs.abilities) {
                    if (entry.abilityId == vo.abilityId) {
                        prefab = entry.prefab;
                    }
                }
            }

            AbilityInfo effect = null;
            if (prefab != null) {
                // The effect is placed at the VO's column and row.
                effect = UnityEngine.Object.Instantiate(prefab, new ColumnRow(vo.col, vo.row).ToVec3(0f), Quaternion.identity) as AbilityInfo;
            }
            if (effect != null) {
                effect.ability = ability;
                // Without core data for the ability, the effect gets radius 0.
                effect.radius = ability != null ? ability.radius : 0;
                effect.attackerId = vo.playerId;
                effect.attackInfo = infoList;
                // With an effect, the hits are applied only when the effect reports that its
                // attack has finished. Without a prefab or an effect, they are applied at once.
                effect.onAttackFinished = delegate(AbilityInfo abilityInfo, List<AttackInfo> list) {
                    ApplyAbility(ability, list);
                };
                // DontRequireReceiver lets the OnSetUp message go out even when nothing on the
                // effect handles it.
                effect.SendMessage("OnSetUp", SendMessageOptions.DontRequireReceiver);
            } else {
                ApplyAbility(ability, infoList);
            }

            // The hooks run at once, before any effect has finished.
            ActionReturned(ServerAction.USE_PLAYER_ABILITY, true, vo);
        }

        private static void ApplyAbility(AbilityVO ability, List<AttackInfo> infoList) {
            List<AttackInfo> hits = new List<AttackInfo>();
            foreach (AttackInfo info in infoList) {
                GridObject target = info.target;
                // Targets that are gone or no longer valid by the time the ability lands are
                // skipped.
                if (target == null || !target.IsValid()) {
                    continue;
                }
                // A disabling ability does no damage. A contributor is disabled with the damage
                // value as the amount, and other objects are unaffected. Neither raises a damage
                // event.
                if (ability != null && ability.isDisabling) {
                    ContributorObject contributor = target as ContributorObject;
                    if (contributor != null) {
                        contributor.DisableFor(info.damage);
                    }
                    continue;
                }
                // A negative damage heals. For example, damage -25 adds 25 health, and no damage
                // event is raised.
                if (info.damage < 0) {
                    target.AddHealth(-info.damage);
                    continue;
                }
                // A hit without an attacker is credited to the target itself. Only the real hits
                // raise damage events.
                if (info.attacker == null) {
                    info.attacker = target;
                }
                target.TakeAttackInfo(info);
                hits.Add(info);
            }
            RaiseDamageEvents(hits);
        }

        private static void ProcessHealVO(HealVO vo) {
            // A dummy packet changes nothing and only runs the hooks. The VO's damage field is the
            // amount healed.
            if (!vo.dummyPacket) {
                GridObject target = MapManager.FindGridObject(vo.targetType, vo.targetId);
                if (target != null) {
                    target.AddHealth(vo.damage);
                }
                GridObject healer = MapManager.FindGridObject(vo.healerType, vo.healerId);
                if (healer != null) {
                    healer.ClearAction(ServerAction.HEAL_OBJECT);
                }
            }
            ActionReturned(ServerAction.HEAL_OBJECT, true, vo);
        }

        /// <summary>
        /// A unit or the avatar comes onto the map. A player's first unit on someone else's map
        /// starts their battle there.
        /// </summary>
        public static void ProcessDeployVO(DeployVO vo) {
            if (!MapManager.HasMapData()) {
                queue.Add(vo);
                return;
            }

            // objectData that is not unit data is ignored, and no hooks run.
            PlayerUnitVO unitData = vo.objectData as PlayerUnitVO;
            if (unitData == null) {
                return;
            }
            bool isLocal = PlayerManager.IsLocalPlayer(unitData.playerId);
            bool isAvatar = unitData is PlayerAvatarVO;

            // The deploying player is registered, so their name and alliance are known before
            // their unit appears.
            if (vo.playerData != null && !string.IsNullOrEmpty(vo.playerData.playerId)) {
                PlayerManager.AddPlayer(vo.playerData);
            }

            if (isLocal) {
                PlayerUnitVO pending;
                // The local player's unit leaves the transporter. The pending-deploy copy is used
                // when one exists; otherwise the VO's own data is used.
                if (pendingDeploys.TryGetValue(unitData.id, out pending)) {
                    pendingDeploys.Remove(unitData.id);
                    GameManager.RemoveFromTransporter(pending);
                } else {
                    GameManager.RemoveFromTransporter(unitData);
                }
            }

            // The unit is bound to the map that is loaded. Only the local player's unit gets a
            // fresh teleport time.
            unitData.awaitingDeploy = false;
            unitData.playerMapId = MapManager.GetThisUniqueId();
            if (isLocal) {
                unitData.lastTeleportTime = GameManager.GetTime();
            }

            UnitObject unit = AddDeployedUnit(unitData);
            // When the object could not be added, no events and no hooks follow.
            if (unit == null) {
                return;
            }

            if (isLocal) {
                if (isAvatar) {
                    MapManager.SetLocalAvatar(unit as AvatarObject);
                } else {
                    MapManager.AddSessionUnit(unit);
                }
                // Only the local player's units deployed on their own map add to defense
                // population. Avatars never do.
                if (MapManager.IsLocalPlayersMap() && !isAvatar && GameManager.Population != null) {
                    GameManager.Population.AddDefenseAmount(unit.GetPopulation());
                }
            }

            // The first unit of a player on another player's map starts their battle.
            PlayerMapDataVO map = MapManager.ThisMap;
            // A player's first unit on a map that is not theirs starts their battle. Later units
            // find the invader already listed, and the map owner's own units never start one.
            if (map.playerId != unitData.playerId && map.GetInvader(unitData.playerId) == null) {
                if (MapManager.IsTerritoryMap) {
                    GameManager.TerritoryControl.StartBattle(unitData.playerId);
                } else {
                    map.AddInvader(unitData.playerId);
                }
                if (isLocal) {
                    MapManager.CancelMandatoryAttack();
                    PlayerAttackInfoVO localInvader = map.GetLocalInvader();
                    if (localInvader != null) {
                        GameManager.UI.ShowBattleTimer(localInvader, localInvader.lastInvasionTime, true);
                    }
                }
            }

            EventManager.OnScenarioEvent(EventManager.UNIT_DEPLOYED, unit);
            ScenarioManager.LogicEvent("SequenceDefenseDeploy", EventManager.UNIT_DEPLOYED);
            ScenarioManager.LogicEvent("OnDeploy", unit.GetUniqueId() + ";" + unitData.GetCoreId(), true);
            if (isLocal) {
                TaskManager.CheckTasks(unit.GetTaskInfo("deploy"));
            }
            // Avatar and unit deploys close different waiting actions.
            ActionReturned(isAvatar ? ServerAction.DEPLOY_AVATAR : ServerAction.DEPLOY, true, vo);
        }

        /// <summary>
        /// A player's units go back to the transporter. When the local player's recall finds
        /// roomMapId not loaded, that map is loaded: at the start, and when going home.
        /// </summary>
        public static void ProcessRecallVO(RecallVO vo) {
            bool isLocal = PlayerManager.IsLocalPlayer(vo.playerId);
            if (vo.units != null) {
                foreach (PlayerUnitVO unit in vo.units) {
                    if (unit == null) {
                        continue;
                    }
                    // Each recalled VO is removed under its own type, so avatars are taken off as
                    // "avatar". Only the local player's units go back to the transporter.
                    RemoveObject(unit is PlayerAvatarVO ? "avatar" : "unit", unit.id);
                    if (isLocal) {
                        GameManager.AddToTransporter(unit);
                    }
                }
            }
            ActionReturned(ServerAction.RECALL_ALL_UNITS, true, vo);

            // Only the local player's recall may load or change the map.
            if (isLocal) {
                GoToRoomMap();
            }
        }

        private static void GoToRoomMap() {
            if (string.IsNullOrEmpty(roomMapId)) {
                return;
            }
            // Nothing loaded yet: the room has just been joined.
            if (MapManager.ThisMap == null) {
                server.DoRequestGetMapData(PlayerManager.GetLocalPlayerId(), roomMapId);
                return;
            }
            // Nothing more happens when the player is already at home, or while the walkthrough is
            // the active scenario.
            if (MapManager.IsLocalPlayersMap() || ScenarioManager.GetActive() is Walkthrough) {
                return;
            }
            // Only the way home is taken from here.
            if (GameManager.PlayerData == null || roomMapId != GameManager.PlayerData.mapId) {
                return;
            }
            StartJoinOtherMap(PlayerManager.GetLocalPlayerId(), roomMapId, false, false);
        }

        /// <summary>
        /// A battle on the current map has ended.
        /// </summary>
        public static void ProcessEndInvasionVO(EndInvasionVO vo) {
            PlayerMapDataVO map = MapManager.ThisMap;
            // With no map loaded, the end is ignored and no hooks run.
            if (map == null) {
                return;
            }

            InvasionEndType endType = (InvasionEndType)vo.endType;
            bool isLocalAttacker = PlayerManager.IsLocalPlayer(vo.attackerId);
            // When the invader is no longer listed on the map, the copy carried by the VO is used
            // for the timer UI.
            PlayerAttackInfoVO invader = map.RemoveInvader(vo.attackerId, endType, false, true);
            if (invader == null) {
                invader = vo.invader;
            }

            RemoveUnits(vo.unitsRemoved);

            // Cash and infamy go to the local attacker. When the attacker is someone else and the
            // map is the local player's own, the defender gets the shield and infamy.
            if (isLocalAttacker) {
                if (vo.cashAward > 0) {
                    ResourceManager.ServerUpdate("cash", vo.cashAward);
                }
                if (vo.attackerInfamyAdjustment != 0) {
                    ResourceManager.ServerUpdate("infamy", vo.attackerInfamyAdjustment);
                }
                MapManager.CancelMandatoryAttack();
                GameManager.UI.HideBattleTimer(invader);
                GameManager.UI.ShowAttackSummary(MapManager.HasAttacked(), true, false);
            } else {
                if (MapManager.IsLocalPlayersMap()) {
                    if (vo.defenderShieldDuration > 0) {
                        // The shield end is an absolute time. With the clock at 1000 and a
                        // duration of 3600, 4600 is stored in both places.
                        int shieldTime = GameManager.GetTime() + vo.defenderShieldDuration;
                        MapManager.SetShieldTime(shieldTime);
                        if (MapManager.PlayerMap != null) {
                            MapManager.PlayerMap.shieldTime = shieldTime;
                        }
                    }
                    if (vo.defenderInfamyAdjustment != 0) {
                        ResourceManager.ServerUpdate("infamy", vo.defenderInfamyAdjustment);
                    }
                }
                GameManager.UI.HideBattleTimer(invader);
            }

            GameManager.UpdateAlertMode();
            EventManager.OnScenarioEvent(EventManager.BATTLE_END, vo);
            ActionReturned(ServerAction.END_INVASION, true, vo);
        }

        private static void ProcessAttackListVO(AttackListVO vo) {
            GameManager.SetAttackList(vo);
            ActionReturned(ServerAction.GET_ATTACK_TARGETS, true, vo);
        }

        private static void ProcessAttackLogUpdateVO(AttackLogUpdateVO vo) {
            GameManager.AddAttackTarget(vo.ToPlayerAttackInfo());
        }

        /// <summary>
        /// The reply to a best match: its map is joined (and the battle cost is paid).
        /// </summary>
        private static void ProcessMatchedPlayerMapVO(MatchedPlayerMapVO vo) {
            // An empty map id or "0" means there was no match, and the transition goes back in.
            if (string.IsNullOrEmpty(vo.playerMapId) || vo.playerMapId == "0") {
                GameManager.UI.ConsoleLog(ConsoleLogType.WARNING, "No match found");
                GameManager.TransitionIn(null);
                return;
            }

            int matchId;
            // The match id is stored only when the map id parses as an integer.
            if (int.TryParse(vo.playerMapId, out matchId)) {
                GameManager.Schema.SetNextMatchId(matchId);
            }
            LevelCostVO cost = GameManager.GetBattleCost();
            if (cost != null && cost.amount > 0) {
                // The battle cost is paid as soon as the match is found, in coins when the cost
                // names no resource.
                ResourceManager.AddResource(string.IsNullOrEmpty(cost.resource) ? "coins" : cost.resource, -cost.amount);
            }
            StartJoinOtherMap(vo.targetPlayerId, vo.playerMapId, false, vo.reason == 1);
        }

        private static void ProcessBattleArenaListVO(BattleArenaListVO vo) {
            DBG.Log("Action::BattleArenaList", (vo.rooms == null ? 0 : vo.rooms.Length) + " arena rooms");
        }
        #endregion

        #region Encounters and crates
        /// <summary>
        /// The times of the local map's next AI encounter: the start asks for it, and the end
        /// finishes one still running.
        /// </summary>
        public static void ProcessPlayerEncounterVO(PlayerEncounterVO vo) {
            // The old timers are cleared first, even when the VO is null, so an earlier schedule
            // never outlives a new reply.
            ClearEncounterTimers();
            if (vo == null) {
                return;
            }

            RemoveUnits(vo.unitsRemoved);

            if (vo.timeTillStart > 0) {
                // The UI gets the absolute start time, while the timer takes the delay itself.
                GameManager.UI.SetEncounterTimeToStart(GameManager.GetTime() + vo.timeTillStart);
                encounterStartTimer = new Timer(vo.timeTillStart, 1, delegate {
                    encounterStartTimer = null;
                    DoRequestStartEncounter(false);
                });
            }
            if (vo.timeTillEnd > 0) {
                ScheduleEncounterEnd(vo.timeTillEnd);
            }
        }

        /// <summary>
        /// Finishes the encounter after the given time when any of its units are still on the map.
        /// </summary>
        private static void ScheduleEncounterEnd(int seconds) {
            // Callers clear the encounter timers before calling this, because the field is simply
            // overwritten. The finish is asked for only when encounter units are still on the map
            // when the timer fires.
            encounterEndTimer = new Timer(seconds, 1, delegate {
                encounterEndTimer = null;
                if (MapManager.GetEncounterUnitCount() > 0) {
                    DoRequestFinishEncounter();
                }
            });
        }

        public static void ClearEncounterTimers() {
            if (encounterStartTimer != null) {
                encounterStartTimer.Remove();
                encounterStartTimer = null;
            }
            if (encounterEndTimer != null) {
                encounterEndTimer.Remove();
                encounterEndTimer = null;
            }
        }

        /// <summary>
        /// An AI encounter attacks the local map: its units come onto the map after the spawn
        /// delay.
        /// </summary>
        private static void ProcessEncounterVO(EncounterVO vo) {
            if (!MapManager.HasMapData()) {
                queue.Add(vo);
                return;
            }
            // An encounter aimed at another map is ignored. An empty map id is accepted as this
            // map.
            if (!string.IsNullOrEmpty(vo.playerMapId) && vo.playerMapId != MapManager.GetThisUniqueId()) {
                return;
            }

            if (vo.mapPlayer != null) {
                PlayerManager.AddPlayer(vo.mapPlayer);
            }
            GameManager.DeductEncountersRemaining();
            // An encounter without a duration is listed with -1.
            MapManager.ThisMap.AddInvader(vo.playerId, vo.duration > 0 ? vo.duration : -1);

            PlayerUnitVO[] units = vo.units;
            Timer.OnFinish spawn = delegate {
                // The spawn may run after a delay, so it checks again that a map is still loaded.
                // Units are flagged as encounter units before they are added.
                if (units == null || !MapManager.HasMapData()) {
                    return;
                }
                foreach (PlayerUnitVO unit in units) {
                    unit.isEncounterUnit = true;
                    AddDeployedUnit(unit);
                }
                GameManager.UpdateAlertMode();
            };
            // The spawn timer is not kept in a field, so ClearEncounterTimers does not cancel it.
            // The map check in the closure covers that case.
            if (vo.spawnTimeDelay > 0) {
                new Timer(vo.spawnTimeDelay, 1, spawn);
            } else {
                spawn();
            }

            // The start timer is cleared because the encounter has begun. The end is then
            // scheduled again from this VO's duration.
            ClearEncounterTimers();
            if (vo.duration > 0) {
                ScheduleEncounterEnd(vo.duration);
            }
            ActionReturned(ServerAction.START_ENCOUNTER, true, vo);
        }

        /// <summary>
        /// Starts the local map's crate clock from the map data: a crate that is out already, or
        /// the time until the next one.
        /// </summary>
        public static void UpdateMapCrateSystem(PlayerMapDataVO map) {
            ClearCrateTimers();
            // Crates run only on the local player's own map, and never during the walkthrough.
            if (map == null || !MapManager.IsLocalPlayersMap() || GameManager.IsInWalkthrough()) {
                return;
            }
            // A crate that is already out takes precedence: it is spawned and given its expiry.
            // The next crate is scheduled only when none is out.
            if (map.timeTillCrateExpires > 0) {
                MapManager.SpawnCrate();
                mapCrateExpireTimer = new Timer(map.timeTillCrateExpires, 1, OnCrateExpired);
            } else if (map.timeTillNextCrate > 0) {
                ScheduleCrate(map.timeTillNextCrate);
            }
        }

        private static void ScheduleCrate(int seconds) {
            // A running spawn timer is replaced, so only one is ever pending. The UI gets the
            // absolute spawn time.
            if (mapCrateSpawnTimer != null) {
                mapCrateSpawnTimer.Remove();
            }
            GameManager.UI.SetCrateSpawnTime(GameManager.GetTime() + seconds);
            mapCrateSpawnTimer = new Timer(seconds, 1, OnCrateSpawn);
        }

        private static void OnCrateSpawn() {
            // The field is cleared first, so ProcessTimeSyncVO may schedule again. No crate
            // appears when the player is away from home at that moment.
            mapCrateSpawnTimer = null;
            if (!MapManager.IsLocalPlayersMap()) {
                return;
            }
            MapManager.SpawnCrate();
            // A crate expiry time of 0 or less leaves the crate out until it is opened.
            if (GameManager.SetupData.crateExpiryTime > 0) {
                mapCrateExpireTimer = new Timer(GameManager.SetupData.crateExpiryTime, 1, OnCrateExpired);
            }
        }

        private static void OnCrateExpired() {
            mapCrateExpireTimer = null;
            MapManager.DestroyCrate();
        }

        private static void ClearCrateTimers() {
            if (mapCrateSpawnTimer != null) {
                mapCrateSpawnTimer.Remove();
                mapCrateSpawnTimer = null;
            }
            if (mapCrateExpireTimer != null) {
                mapCrateExpireTimer.Remove();
                mapCrateExpireTimer = null;
            }
        }

        /// <summary>
        /// What an opened crate held, and when the next one comes.
        /// </summary>
        private static void ProcessCrateVO(CrateVO vo) {
            // The opened crate can no longer expire. Its expiry timer is stopped so DestroyCrate
            // does not run.
            if (mapCrateExpireTimer != null) {
                mapCrateExpireTimer.Remove();
                mapCrateExpireTimer = null;
            }
            if (!string.IsNullOrEmpty(vo.resource) && vo.amount > 0) {
                // The effect and the floating text show the amount ServerUpdate returns, not
                // vo.amount.
                int added = ResourceManager.ServerUpdate(vo.resource, vo.amount);
                GameManager.UI.ResourceCollectEffect(MapManager.LastCratePos, vo.resource, added);
                GameManager.UI.AddFloatingText(MapManager.LastCratePos, vo.resource, added);
            }
            if (vo.timeTillNextCrate > 0) {
                ScheduleCrate(vo.timeTillNextCrate);
            }
            ActionReturned(ServerAction.OPEN_CRATE, true, vo);
        }
        #endregion

        #region Player
        private static void ProcessResourcesVO(ResourcesVO vo) {
            // An empty player id counts as the local player's. Resources for anyone else are
            // ignored.
            if (!string.IsNullOrEmpty(vo.playerId) && !PlayerManager.IsLocalPlayer(vo.playerId)) {
                return;
            }
            ResourceManager.FromVO(vo);
            // The shield time is updated only when it is above zero.
            if (vo.shieldTime > 0 && MapManager.PlayerMap != null) {
                MapManager.PlayerMap.shieldTime = vo.shieldTime;
            }
            GameManager.UI.UpdateMainscreenResources();
        }

        private static void ProcessResourceVO(ResourceVO vo) {
            if (!string.IsNullOrEmpty(vo.playerId) && !PlayerManager.IsLocalPlayer(vo.playerId)) {
                return;
            }
            ResourceManager.ServerUpdate(vo.resourceType, vo.amount);
        }

        private static void ProcessPlayerDataVO(PlayerDataVO vo) {
            PlayerDataVO playerData = GameManager.PlayerData;
            // Data is applied only when player data is held and the ids match; an empty id counts
            // as a match.
            if (playerData == null || (!string.IsNullOrEmpty(vo.id) && vo.id != playerData.id)) {
                return;
            }
            playerData.level = vo.level;
            playerData.levelUpXP = vo.levelUpXP;
            playerData.unitSlots = vo.unitSlots;
            playerData.buildSlots = vo.buildSlots;
            playerData.upgradeDependencyLevel = vo.upgradeDependencyLevel;
            playerData.researchDependencyLevel = vo.researchDependencyLevel;
            playerData.clanId = vo.clanId;
            playerData.clanRequestId = vo.clanRequestId;
            ResourceManager.SetXP(vo.XP);
            ResourceManager.SetCash(vo.cash);
            ResourceManager.SetCoins(vo.coins);
            // The VO's fields are mapped onto the resource setters as the code pairs them: wood to
            // hardware, meat to ammo, insects to lucid, veg to power, and totalScorePoints to
            // infamy.
            ResourceManager.SetHardware(vo.wood);
            ResourceManager.SetAmmo(vo.meat);
            ResourceManager.SetLucid(vo.insects);
            ResourceManager.SetPower(vo.veg);
            ResourceManager.SetInfamy(vo.totalScorePoints);
            // The alliance is changed through PlayerManager, and only when it differs from the one
            // held.
            if (vo.allianceId != playerData.allianceId) {
                PlayerManager.SetAlliance(playerData.id, vo.allianceId);
            }
            maxTrainingLimit = GameManager.UnitSlots;
            GameManager.UI.UpdateMainscreenResources();
        }

        /// <summary>
        /// A player's look, name or alliance has changed.
        /// </summary>
        private static void ProcessPlayerIdentityVO(PlayerIdentityVO vo) {
            // Empty fields leave the player's name, avatar or colour as it was.
            MapPlayerVO player = PlayerManager.FindPlayer(vo.playerId);
            if (player != null) {
                if (!string.IsNullOrEmpty(vo.avatarName)) {
                    player.name = vo.avatarName;
                }
                if (!string.IsNullOrEmpty(vo.avatarId)) {
                    player.avatarId = vo.avatarId;
                }
                if (!string.IsNullOrEmpty(vo.colour)) {
                    player.paletteColor = vo.colour;
                }
            }

            AvatarObject avatar = FindAvatar(vo.playerId);
            if (avatar != null) {
                int avatarId;
                // The avatar changes only when the id parses and differs from the current one.
                if (int.TryParse(vo.avatarId, out avatarId) && avatarId != avatar.GetCurrentAvatarId()) {
                    avatar.SetAvatarId(avatarId);
                }
                if (!string.IsNullOrEmpty(vo.avatarName)) {
                    avatar.PlayerAvatar.name = vo.avatarName;
                }
            }

            if (vo.alliance != null && PlayerManager.FindAllianceId(vo.playerId) != vo.alliance.allianceId) {
                PlayerManager.SetAlliance(vo.playerId, vo.alliance.allianceId);
            }
            // The local name is set only when it has actually changed.
            if (PlayerManager.IsLocalPlayer(vo.playerId) && !string.IsNullOrEmpty(vo.avatarName) && vo.avatarName != PlayerManager.GetLocalName()) {
                GameManager.SetAvatarName(vo.avatarName);
            }
        }

        private static void ProcessAllianceDataVO(AllianceDataVO vo) {
            // The single alliance is passed as a one-element array.
            GameManager.SetAllianceStats(new AllianceDataVO[] { vo });
            if (GameManager.PlayerData != null && vo.allianceId == PlayerManager.GetLocalAllianceId()) {
                GameManager.UI.SetLocalAlliance(vo);
            }
        }

        private static void ProcessPlayerAvatarItemVO(PlayerAvatarItemVO vo) {
            // This is read before ActionReturned closes BUY_AVATAR_ITEM. An item this client
            // bought skips the UI notice, so only items granted from elsewhere announce
            // themselves.
            bool bought = IsSendingAction(ServerAction.BUY_AVATAR_ITEM);
            AddOwnedAvatarItem(vo);
            AvatarItemVO coreData = vo.GetCoreData();
            if (coreData != null && !bought) {
                GameManager.UI.OnBuyAvatarItem(coreData);
            }
            ActionReturned(ServerAction.BUY_AVATAR_ITEM, true, vo);
        }

        private static void ProcessUnlockPlayerUnitVO(UnlockPlayerUnitVO vo) {
            GameManager.AddUnlockUnitVO(vo);
            UnitVO unit = GameManager.GetUnitCoreData(vo.unitId);
            if (unit != null) {
                // The unlock is recorded, and marked as new only when the unit's core data is
                // known.
                GameManager.AddNewUnlock(unit);
            }
        }

        private static void ProcessUnitLevelVO(UnitLevelVO vo) {
            GameManager.FinishResearch(vo.unitId);
            ActionReturned(ServerAction.COMPLETE_UNIT_RESEARCH, true, vo);
        }

        /// <summary>
        /// The reply to a store purchase: a verified purchase gives its resources.
        /// </summary>
        private static void ProcessVerifyPurchaseVO(VerifyPurchaseVO vo) {
            // A failed verification gives nothing and runs the hooks with success false.
            if (vo.success) {
                if (!string.IsNullOrEmpty(vo.resourceType) && vo.amount > 0) {
                    ResourceManager.ServerUpdate(vo.resourceType, vo.amount);
                }
                if (vo.playerPromo != null) {
                    GameManager.RedeemPromo(vo.playerPromo.id);
                }
                if (vo.promoUnits != null) {
                    foreach (PlayerUnitVO unit in vo.promoUnits) {
                        GameManager.AddToTransporter(unit);
                    }
                }
                GameManager.TrackAdjustPurchase(vo.centPrice, vo.productId);
                GameManager.TrackAdjustName("payment_complete");
            }
            ActionReturned(ServerAction.VERIFY_TRANSACTION, vo.success, vo);
        }

        /// <summary>
        /// The undeployed units the player takes onto a campaign map.
        /// </summary>
        private static void ProcessPlayerUnitsVO(PlayerUnitsVO vo) {
            // The transporter is emptied first, so the list replaces it rather than adding to it.
            GameManager.ResetTransporter();
            if (vo.units != null) {
                foreach (PlayerUnitVO unit in vo.units) {
                    // A unit with trainingLevel 0 goes to training; any other unit goes to the
                    // transporter.
                    if (unit.trainingLevel == 0) {
                        GameManager.AddToTraining(unit);
                    } else {
                        GameManager.AddToTransporter(unit);
                    }
                }
            }
            ActionReturned(ServerAction.GET_UNDEPLOYED_UNITS, true, vo);
        }

        /// <summary>
        /// What is left to loot on a campaign map caps what the player can gain there.
        /// </summary>
        private static void ProcessPlayerCampaignMapVO(PlayerCampaignMapVO vo) {
            ResourceManager.SetLimits(vo);
            ActionReturned(ServerAction.START_CAMPAIGN_MAP, true, vo);
        }

        private static void ProcessLeaderboardDataVO(LeaderboardDataVO vo) {
            EventManager.OnGetLeaderboardData(vo);
            ActionReturned(ServerAction.LEADERBOARD_DATA, true, vo);
        }
        #endregion

        #region Territory control
        private static void ProcessMatchedTerritoryVO(MatchedTerritoryVO vo) {
            // An empty territory id means nothing was found, and the transition goes back in.
            // Otherwise the territory id is asked for next.
            if (string.IsNullOrEmpty(vo.allianceTerritoryId)) {
                GameManager.UI.ConsoleLog(ConsoleLogType.WARNING, "No territory found");
                GameManager.TransitionIn(null);
                return;
            }
            server.DoRequestGetTerritoryId(vo.allianceTerritoryId);
        }

        private static void ProcessTerritoryMapVO(TerritoryMapVO vo) {
            StartJoinOtherMap(vo.targetPlayerId, vo.playerMapId, false, false);
        }

        private static void ProcessTerritoryList(TerritoryControlVO vo) {
            // A missing list becomes an empty array before the update.
            if (vo.data == null) {
                vo.data = new TerritoryDataVO[0];
            }
            GameManager.TerritoryControl.UpdateTerritoryList(vo);
            GameManager.UI.UpdateTerritoryControlAvailability();
            ActionReturned(ServerAction.GET_TERRITORY_LIST, true, vo);
        }

        private static void ProcessTerritoryInfoVO(TerritoryInfoVO vo) {
            GameManager.TerritoryControl.UpdateInfo(vo);
            ActionReturned(ServerAction.GET_TERRITORY_INFO, true, vo);
        }

        private static void ProcessTerritoryEndBattle(TerritoryBattleVO vo) {
            // Rewards go to the local player, or to whoever receives the VO when it names no
            // player. The territory is left in either case.
            if (vo.rewards != null && (string.IsNullOrEmpty(vo.playerId) || PlayerManager.IsLocalPlayer(vo.playerId))) {
                foreach (ResourceVO reward in vo.rewards) {
                    ResourceManager.ServerUpdate(reward.resourceType, reward.amount);
                }
            }
            GameManager.TerritoryControl.Leave(vo);
            ActionReturned(ServerAction.END_TERRITORY_BATTLE, true, vo);
        }
        #endregion

        #region Clans
        private static void ProcessClanVO(ClanVO vo) {
            GameManager.Clans.ProcessClanData(vo);
            ActionReturned(ServerAction.GET_CLAN_INFO, true, vo);
        }

        private static void ProcessClanListVO(ClanListVO vo) {
            // A missing clan list becomes an empty array before processing. No hooks run for a
            // list.
            if (vo.list == null) {
                vo.list = new ClanVO[0];
            }
            GameManager.Clans.ProcessClanList(vo);
        }

        private static void ProcessClanJoinRequestVO(ClanJoinRequestVO vo) {
            GameManager.Clans.ProcessClanJoinRequest(vo);
            ActionReturned(ServerAction.JOIN_CLAN, true, vo);
        }
        #endregion
    }
}
