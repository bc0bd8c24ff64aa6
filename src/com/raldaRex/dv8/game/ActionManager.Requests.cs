/*
 * Builds client action requests for the game server, and for most of them applies the result on
 * the client before sending. Each public DoRequest method checks its input and takes any cost
 * through CanPay and Pay. It then builds an ActionVO with NewAction, which stamps it with the
 * current game time, changes local state, and hands it to Send or SendApplied. SetSendingAction
 * tracks each action name in waiting until a reply arrives or a timer runs out. pendingPurchases
 * keeps what each purchase took so it can be refunded, and pendingDeploys keeps the units waiting
 * to appear. Deploys made with sendNow false are batched in deployUnitRequest, and campaign
 * resource gains are summed in resourceList; both are sent later.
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
    /// The senders. Each DoRequest* builds the ActionVO the server expects (action names from
    /// ServerAction), makes the client-side change at once, and sends it through
    /// SFS2XConnector.SendActionRequest. An action whose effect is already applied here carries
    /// "processed" = true, so that its echo (ActionRequestVO) is not applied a second time.
    /// </summary>
    public static partial class ActionManager {
        // Fields
        // Undeployed unit records that a deploy request is waiting on, keyed by the request id.
        private static Dictionary<string, PlayerUnitVO> pendingDeploys = new Dictionary<string, PlayerUnitVO>();
        // What a purchase took from the player, keyed by the temporary id, refunded when it fails.
        private static Dictionary<string, Dictionary<string, int>> pendingPurchases = new Dictionary<string, Dictionary<string, int>>();

        #region Sending
        /// <summary>
        /// Called by SFS2XConnector for every action it sends. The action counts as being sent
        /// until its reply arrives or actionValidationTime passes.
        /// </summary>
        public static void SetSendingAction(string action, string logData) {
            // A null or empty action name is ignored: nothing is logged and no timer is started.
            if (string.IsNullOrEmpty(action)) {
                return;
            }
            // Logging happens only when there is log data; the timer below starts either way.
            if (!string.IsNullOrEmpty(logData)) {
                DBG.Log("Action::Send", action + " :: " + logData);
            }
            // Entries are keyed by action name, not by object id, so two MOVE actions for
            // different objects share one entry. A second send removes the first send's timer, so
            // only the newest send's timeout can fire.
            if (waiting.ContainsKey(action)) {
                waiting[action].Remove();
            }
            // When this timer fires it logs a warning and drops the entry. IsSendingAction then
            // turns false even if no reply ever came.
            waiting[action] = new Timer(GameSettings.Read.actionValidationTime, 1, delegate {
                DBG.Warning("Action::Send", "No reply received for " + action);
                waiting.Remove(action);
            }, TimerType.TIMESCALE_INDEPENDENT);
        }

        /// <summary>
        /// True from the moment SetSendingAction records the name until the entry is removed,
        /// either on reply or by the timeout callback above.
        /// </summary>
        public static bool IsSendingAction(string action) {
            return waiting.ContainsKey(action);
        }

        /// <summary>
        /// The action is stamped with GameManager.GetTime() when it is built, not when it is sent.
        /// A deploy that waits in the batch keeps the time at which DoRequestDeployUnit ran.
        /// </summary>
        private static ActionVO NewAction(string type, string action, string id) {
            return new ActionVO(type, action, id, GameManager.GetTime());
        }

        /// <summary>
        /// Takes the type from GetCoreType and the id from GetServerId, so the action names the
        /// object by its server-side id rather than any local one.
        /// </summary>
        private static ActionVO NewAction(GridObject gridObject, string action) {
            return NewAction(gridObject.GetCoreType(), action, gridObject.GetServerId());
        }

        /// <summary>
        /// ignoreLocalServer is passed straight to SendActionRequest. Requests for campaign,
        /// player, clan and territory data pass true.
        /// </summary>
        private static void Send(ActionVO vo, bool ignoreLocalServer = false) {
            server.SendActionRequest(vo, ignoreLocalServer);
        }

        /// <summary>
        /// For actions whose effect the client has already applied.
        /// </summary>
        private static void SendApplied(ActionVO vo, bool ignoreLocalServer = false) {
            // Use this only after the local change is made. The echo of a processed action is
            // skipped, so if the local change were left out it would never be applied on this
            // client.
            vo.AddValue("processed", true);
            Send(vo, ignoreLocalServer);
        }

        /// <summary>
        /// Whether the player has a cost. When the player has too little, the more-resource dialog
        /// is shown (if asked).
        /// </summary>
        private static bool CanPay(string resource, int amount, bool showMoreResource = true) {
            // A cost of zero or less, or an empty resource name, always counts as payable. For
            // example, Pay("cash", 0) succeeds without touching resources, which lets timed-out
            // builds, upgrades and repairs share the same path as paid rushes.
            if (amount <= 0 || string.IsNullOrEmpty(resource) || ResourceManager.HasResource(resource, amount)) {
                return true;
            }
            // The dialog is given the full amount asked for, not the shortfall.
            if (showMoreResource) {
                GameManager.UI.ShowMoreResource(resource, amount);
            }
            return false;
        }

        /// <summary>
        /// Takes a cost from the player; nothing is taken when CanPay refuses it.
        /// </summary>
        private static bool Pay(string resource, int amount, bool showMoreResource = true) {
            if (!CanPay(resource, amount, showMoreResource)) {
                return false;
            }
            // Uses the same guards as CanPay, so a free cost never reaches AddResource.
            if (amount > 0 && !string.IsNullOrEmpty(resource)) {
                ResourceManager.AddResource(resource, -amount);
            }
            return true;
        }

        /// <summary>
        /// Works in two passes: every cost is checked before any is taken. With coins 100 and wood
        /// 50 asked for but only 20 wood held, nothing is taken. The first failing entry shows its
        /// dialog and stops the loop. An empty map always succeeds.
        /// </summary>
        private static bool Pay(Dictionary<string, int> costs, bool showMoreResource = true) {
            foreach (KeyValuePair<string, int> cost in costs) {
                if (!CanPay(cost.Key, cost.Value, showMoreResource)) {
                    return false;
                }
            }
            foreach (KeyValuePair<string, int> cost in costs) {
                // Only positive entries are taken. Zero entries, such as cash 0 on a coin-only
                // item, are skipped.
                if (cost.Value > 0) {
                    ResourceManager.AddResource(cost.Key, -cost.Value);
                }
            }
            return true;
        }

        /// <summary>
        /// A null map refunds nothing. Each positive amount is given back through
        /// ResourceManager.ServerUpdate with its third argument set to true, not through
        /// AddResource.
        /// </summary>
        private static void Refund(Dictionary<string, int> costs) {
            if (costs == null) {
                return;
            }
            foreach (KeyValuePair<string, int> cost in costs) {
                if (cost.Value > 0) {
                    ResourceManager.ServerUpdate(cost.Key, cost.Value, true);
                }
            }
        }

        /// <summary>
        /// Example: a purchasable object costing 200 coins and 0 cash, whose build resource is
        /// coins with quantity 50, gives coins 250 and cash 0. If its build resource were wood 30,
        /// the result would be coins 200, cash 0, wood 30. An object that is neither purchasable
        /// nor buildable gives an empty map, which Pay accepts as free.
        /// </summary>
        private static Dictionary<string, int> GetPurchaseCosts(GridObjectVO coreData) {
            Dictionary<string, int> costs = new Dictionary<string, int>();
            PurchasableGridObjectVO purchasable = coreData as PurchasableGridObjectVO;
            if (purchasable != null) {
                // Both keys are always present for a purchasable object, even when zero. The
                // "cost" and "costCash" fields of the buy action read them from here.
                costs["coins"] = purchasable.CostCoinsEffective();
                costs["cash"] = purchasable.CostCashEffective();
            }
            BuildableGridObjectVO buildable = coreData as BuildableGridObjectVO;
            if (buildable != null && !string.IsNullOrEmpty(buildable.buildResource) && buildable.buildResourceQuantity > 0) {
                int amount = buildable.buildResourceQuantity;
                // A build resource that is also coins or cash is added to that entry instead of
                // replacing it.
                if (costs.ContainsKey(buildable.buildResource)) {
                    amount += costs[buildable.buildResource];
                }
                costs[buildable.buildResource] = amount;
            }
            return costs;
        }
        #endregion

        #region Joining maps
        /// <summary>
        /// Leaves the current map for another player's base: the room ids are kept here, and the
        /// map is asked for once SFS2XConnector has joined that room.
        /// </summary>
        public static void StartJoinOtherMap(string playerId, string mapId, bool isAlly, bool visitOnly) {
            // A campaign keeps its own map until it is finished.
            if (SingleplayerCampaign.IsLoaded()) {
                ScenarioManager.Finish();
            }

            // The room fields are set before the transition begins, so they are already in place
            // when the room join completes.
            roomPlayerId = playerId;
            roomMapId = mapId;
            roomVisiting = visitOnly;
            // Visit-only mode is applied to MapManager straight away, before the old map fades
            // out.
            MapManager.SetVisitOnly(visitOnly);

            // The join request goes out only from the transition-out callback, once the current
            // map has finished leaving.
            GameManager.TransitionOut(delegate {
                server.DoRequestJoinRoom(playerId, mapId);
            });
        }
        #endregion

        #region Buildings
        /// <summary>
        /// Buys the object being placed. The placed object stays on the map with a temporary id
        /// until the server's NewObjectVO gives it its own.
        /// </summary>
        public static bool DoRequestBuildNewObject(PlaceObjectInfo info) {
            // Returns false with nothing paid when there is no placement or no ghost.
            if (info == null || info.gridObject == null) {
                return false;
            }

            GridObject ghost = info.gridObject;
            GridObjectVO coreData = ghost.CoreData;

            // The cost is taken before anything is created. If Pay refuses, place mode stays open
            // with the ghost still in it.
            Dictionary<string, int> costs = GetPurchaseCosts(coreData);
            if (!Pay(costs)) {
                return false;
            }

            // The temporary id names the object until the server replies. For example, tempId "7"
            // gives the placeholder id "temp7".
            string tempId = info.tempId;
            int rotation = ghost.GetRotation();
            // The ghost's position is turned into a server position for its rotation, and then
            // into the column and row the server is sent.
            ColumnRow colRow = GameUtil.ToColRow(ghost.ToServerPosition(ghost.GetPos(false), rotation));

            NewObjectVO newObject = new NewObjectVO();
            newObject.type = coreData.type();
            newObject.tempId = tempId;
            newObject.id = "temp" + tempId;
            newObject.coreId = coreData.id;
            newObject.playerId = PlayerManager.GetLocalPlayerId();
            newObject.playerMapId = MapManager.GetThisUniqueId();
            newObject.timeStamp = GameManager.GetTime();
            newObject.readyToUse = true;
            newObject.rotation = rotation;
            newObject.col = colRow.column;
            newObject.row = colRow.row;
            newObject.level = 1;

            // The ghost is removed with place mode; a real object takes its place.
            GridObject placed = coreData.CreatePrefab();
            if (placed == null) {
                Refund(costs);
                return false;
            }
            placed.SetCoreData(coreData);
            // The fields of newObject are applied to the new object through
            // PlayerGridObjectVO.FromNewObject.
            PlayerGridObjectVO.FromNewObject(newObject, placed);
            // Costs are stored under the plain temp id, so a failure reply can refund exactly what
            // was taken. Training keys start with "train" so the two cannot collide.
            pendingPurchases[tempId] = costs;

            ActionVO vo = NewAction(coreData.type(), ServerAction.BUY_OBJECT, tempId);
            vo.AddValue("coreObjectId", coreData.id);
            vo.AddValue("colPosition", colRow.column);
            vo.AddValue("rowPosition", colRow.row);
            vo.AddValue("rotation", rotation);
            // The ContainsKey guards cover objects that are only buildable, whose costs have no
            // coins or cash entries; both fields are then sent as 0.
            vo.AddValue("cost", costs.ContainsKey("coins") ? costs["coins"] : 0);
            vo.AddValue("costCash", costs.ContainsKey("cash") ? costs["cash"] : 0);
            vo.logData = coreData.name;

            // Place mode is finished before info.gridObject is switched, so callers holding info
            // see the real object from here on.
            SelectionManager.FinishPlaceMode(false);
            info.gridObject = placed;

            placed.OnPurchased();

            // Only decorations are tracked, using the cash part of the cost (0 if there is none).
            DecorationVO decoration = coreData as DecorationVO;
            if (decoration != null) {
                GameManager.TrackBuyDecoration(costs.ContainsKey("cash") ? costs["cash"] : 0);
            }

            // Sent as processed because the object is already placed locally. Scenario events and
            // task checks follow the send.
            SendApplied(vo);

            EventManager.OnScenarioEvent(EventManager.GRID_OBJECT_PURCHASED, placed);
            ScenarioManager.LogicEvent("SequenceMakePurchase", EventManager.GRID_OBJECT_PURCHASED);
            TaskManager.CheckTasks(placed.GetTaskInfo("purchase"));
            return true;
        }

        /// <summary>
        /// Moves an object (or the original of a ghost copy) and tells the server. Returns true
        /// when the object was moved.
        /// </summary>
        public static bool DoRequestMoveObject(GridObject gridObject, Vector2 position, int rotation) {
            // For a ghost copy the original object is moved. An object with no parent copy is
            // moved itself.
            GridObject target = gridObject.GetParentCopy();
            if (target == null) {
                target = gridObject;
            }
            // The position is set before the column and row are read, so the action carries the
            // new tile.
            target.SetMapPosition(position, rotation);
            ColumnRow colRow = target.GetColRow(true);

            ActionVO vo = NewAction(target, ServerAction.MOVE);
            vo.AddValue("colPosition", colRow.column);
            vo.AddValue("rowPosition", colRow.row);
            vo.AddValue("rotation", target.GetRotation());
            SendApplied(vo);

            TaskManager.CheckTasks(target.GetTaskInfo("move"));
            // Always returns true; this method does no checks of its own.
            return true;
        }

        /// <summary>
        /// Sells an object (or a terrain tile) for its sell price and removes it from the map.
        /// </summary>
        public static void DoRequestSellObject(GridObject gridObject) {
            // Null or invalid objects are ignored and nothing is sent.
            if (gridObject == null || !gridObject.IsValid()) {
                return;
            }

            // The price is read before the object is removed, while it is still valid.
            int price = gridObject.GetSellPrice();
            ActionVO vo = NewAction(gridObject, ServerAction.SELL);
            vo.AddValue("sellPrice", price);

            // Coins are added only for a positive price.
            if (price > 0) {
                ResourceManager.AddCoins(price);
            }
            // Only objects owned by the local player call TakeShopCount.
            if (gridObject.IsLocalPlayers()) {
                gridObject.TakeShopCount();
            }
            // TerrainObject.OnRemoved puts the ground tile back.
            RemoveObject(gridObject);
            SendApplied(vo);
        }

        /// <summary>
        /// Removes a static decoration, paying its removal cost.
        /// </summary>
        public static void DoRequestRemoveStaticItem(DecorationObject decoration, bool payCash) {
            if (decoration == null) {
                return;
            }

            // With payCash, the removal cost is converted to cash with ResourcesToCash. Without
            // it, the removal resource and cost are used as they are; for example, 500 wood gives
            // Pay("wood", 500).
            string resource = payCash ? "cash" : decoration.GetRemovalResource();
            int cost = payCash ? ResourceManager.ResourcesToCash(decoration.GetRemovalResource(), decoration.GetRemovalCost()) : decoration.GetRemovalCost();
            if (!Pay(resource, cost)) {
                return;
            }

            // The action records the resource and amount that were actually charged.
            ActionVO vo = NewAction(decoration, ServerAction.REMOVE_STATIC_ITEM);
            vo.AddValue("resource", resource);
            vo.AddValue("cost", cost);
            // The decoration is removed locally before sending, which is why the action goes out
            // as processed.
            RemoveObject(decoration);
            SendApplied(vo);
        }

        /// <summary>
        /// Finishes a build. A cost of 0 is the build timer running out; a positive cost rushes it
        /// with cash.
        /// </summary>
        public static bool DoRequestCompleteBuild(BuildableObject building, int cost, bool showMoreResource = true) {
            // Only an object that is still building can be completed.
            if (building == null || !building.IsBuilding()) {
                return false;
            }
            // A cost of 0 passes Pay for free.
            if (!Pay("cash", cost, showMoreResource)) {
                return false;
            }

            ActionVO vo = NewAction(building, ServerAction.BUILD_COMPLETE);
            vo.AddValue("cost", cost);

            // Only a paid rush finishes the build locally and plays its effect. With cost 0
            // nothing changes here, though the action is still sent as processed.
            if (cost > 0) {
                GameManager.TrackBuildFast(cost);
                building.DoFinishNowFX();
                building.FinishBuild();
            }

            SendApplied(vo);
            // The scenario event and task check run for both the rushed and the timed-out path.
            ScenarioManager.LogicEvent("SequenceMakePurchase", "FinishBuilding");
            TaskManager.CheckTasks(building.GetTaskInfo("build"));
            return true;
        }

        /// <summary>
        /// Starts the next level of an upgradable object, paying its level cost.
        /// </summary>
        public static void DoRequestUpgradeBuilding(UpgradableObject building) {
            // An object already upgrading is ignored.
            if (building == null || building.IsUpgrading(true)) {
                return;
            }
            // The next level's data is loaded only on first use. If it is still null afterwards,
            // there is no next level and nothing happens.
            if (building.buildLevelVO == null) {
                building.SetNextBuildLevel();
            }
            BuildingLevelVO levelData = building.buildLevelVO;
            if (levelData == null) {
                return;
            }
            // The popup gets a callback that runs this method again. When it returns false, the
            // request stops here and that callback can retry later.
            if (!GameManager.UI.PopupFinishBuild(delegate { DoRequestUpgradeBuilding(building); })) {
                return;
            }

            // Three fixed keys are used, and any zero entry is skipped by Pay. For example, wood
            // 100, coins 0 and cash 0 takes only the 100 wood.
            Dictionary<string, int> costs = new Dictionary<string, int>();
            costs["wood"] = levelData.upgradeCostWood;
            costs["coins"] = levelData.upgradeCostCoins;
            costs["cash"] = levelData.upgradeCostCash;
            if (!Pay(costs)) {
                return;
            }

            ActionVO vo = NewAction(building, ServerAction.START_UPGRADE);
            vo.AddValue("level", levelData.level);
            vo.AddValue("costWood", levelData.upgradeCostWood);
            // "cost" carries the coins, while wood and cash go in their own fields.
            vo.AddValue("cost", levelData.upgradeCostCoins);
            vo.AddValue("costCash", levelData.upgradeCostCash);

            // The upgrade is started locally before sending, so the action goes out as processed.
            building.StartUpgrade();
            SendApplied(vo);

            ScenarioManager.LogicEvent("SequenceUpgradeObject", EventManager.START_UPGRADE);
            // This second event packs its data as "StartUpgrade;" followed by the unique id and
            // the core name, separated by semicolons.
            ScenarioManager.LogicEvent("SequenceUpgradeObject", "StartUpgrade;" + building.GetUniqueId() + ";" + building.GetCoreName(false));
            TaskManager.CheckTasks(building.GetTaskInfo("upgrade"));
        }

        /// <summary>
        /// Ends an upgrade. Without payNow this is the upgrade timer running out (the caller
        /// finishes the upgrade itself); with payNow the rest is rushed with cash and finished
        /// here. The new level arrives in the server's UpgradeVO.
        /// </summary>
        public static bool DoRequestUpgradeComplete(UpgradableObject building, bool payNow = false, bool showMoreResource = true) {
            if (building == null || !building.IsUpgrading(true)) {
                return false;
            }

            // The cash cost is computed only for payNow; otherwise it is 0, which Pay lets
            // through.
            int cost = payNow ? building.UpgradeCost() : 0;
            if (!Pay("cash", cost, showMoreResource)) {
                return false;
            }

            ActionVO vo = NewAction(building, ServerAction.FINISH_UPGRADE);
            vo.AddValue("cost", cost);

            // TrackBuildFast is given the cash amount that was paid. The effect and FinishUpgrade
            // run only on the rushed path.
            if (payNow) {
                GameManager.TrackBuildFast(cost);
                building.DoFinishNowFX();
                building.FinishUpgrade();
            }

            SendApplied(vo);
            return true;
        }

        /// <summary>
        /// Asks for the level after the current one; for example, an object at level 3 asks for
        /// level 4. It uses plain Send because nothing is applied locally.
        /// </summary>
        public static void DoRequestGetBuildingLevelData(UpgradableObject building) {
            ActionVO vo = NewAction(building, ServerAction.GET_BUILDING_LEVEL_DATA);
            vo.AddValue("level", building.GetUpgradeLevel() + 1);
            Send(vo);
        }

        /// <summary>
        /// Finishes a repair. With noCost the repair has run its time (or was already paid);
        /// otherwise its remaining cost is taken in cash.
        /// </summary>
        public static void DoRequestRepairNow(RepairableObject repairable, bool noCost = false) {
            // The guard stops any call made while REPAIR_NOW is set. Because SetAction and
            // ClearAction wrap FinishRepair below, a call back into this method during
            // FinishRepair returns here.
            if (repairable == null || repairable.IsDoingAction(ServerAction.REPAIR_NOW)) {
                return;
            }

            // noCost makes the cost 0, which Pay lets through.
            int cost = noCost ? 0 : repairable.RepairCost();
            if (!Pay("cash", cost)) {
                return;
            }

            ActionVO vo = NewAction(repairable, ServerAction.REPAIR_NOW);
            vo.AddValue("cost", cost);

            repairable.SetAction(ServerAction.REPAIR_NOW);
            repairable.FinishRepair();
            repairable.ClearAction(ServerAction.REPAIR_NOW);
            SendApplied(vo);
        }

        /// <summary>
        /// Repairs every object on the map at once for the repair-all cash cost.
        /// </summary>
        public static void DoRequestRepairAll() {
            int cost = GameManager.GetRepairAllCost();
            if (!Pay("cash", cost)) {
                return;
            }

            // The action targets the whole map: its type is "map" and its id is the current map's
            // unique id.
            ActionVO vo = NewAction("map", ServerAction.REPAIR_ALL, MapManager.GetThisUniqueId());
            vo.AddValue("cost", cost);

            // Repairs are started first: only a repair in progress can be finished.
            GameManager.RepairAllObjects(false);
            GameManager.RepairAllObjects(true);
            SendApplied(vo);
        }

        /// <summary>
        /// Collects what a factory has made. Returns false when there is nothing to collect.
        /// </summary>
        public static bool DoRequestFactoryCollect(FactoryObject factory) {
            // Only the local player's factory, when ready to collect, is collected. Anything else
            // returns false without sending.
            if (factory == null || !factory.IsLocalPlayers() || !factory.ReadyToCollect()) {
                return false;
            }

            // The time is read once, so the amount and the XP are both worked out for the same
            // moment.
            int time = GameManager.GetTime();
            string resource = factory.GetProduceType();
            int amount = factory.GetProduceAmount(time);
            int xp = factory.GetCollectXP(time);

            ActionVO vo = NewAction(factory, ServerAction.COLLECT);
            vo.AddValue("resource", resource);
            vo.AddValue("amount", amount);
            vo.AddValue("xp", xp);

            // The effect is shown with the produced resource and amount. The XP is added only when
            // positive.
            factory.DoCollectFX(resource, amount);
            if (xp > 0) {
                ResourceManager.AddXP(xp);
            }
            // Production is reset only after the amount and XP have been read from it.
            factory.ResetProduction();
            // Silo amounts are refreshed for the collected resource only.
            MapManager.UpdateSiloAmounts(resource);

            SendApplied(vo);
            TaskManager.CheckTasks(factory.GetTaskInfo("collect"));
            return true;
        }

        public static bool DoRequestBuyBuildSlot() {
            // At the slot limit, false is returned and nothing is paid.
            if (GameManager.BuildSlots >= GameManager.MaxBuildSlots) {
                return false;
            }
            int cost = GameManager.GetBuildSlotCost();
            if (!Pay("cash", cost)) {
                return false;
            }

            // The BuildSlotVO is created only to supply the action's type string; the id is the
            // local player's id.
            BuildSlotVO slot = new BuildSlotVO();
            ActionVO vo = NewAction(slot.type(), ServerAction.BUY_BUILD_SLOT, PlayerManager.GetLocalPlayerId());
            vo.AddValue("cost", cost);

            // The slot count goes up locally before sending, so the action is marked processed.
            GameManager.IncrementBuildSlots();
            SendApplied(vo);
            return true;
        }
        #endregion

        #region Store
        public static bool DoRequestBuyResourceKit(ResourceKitVO kit) {
            if (kit == null) {
                return false;
            }
            // Both cash and coins are checked and taken, but the action's "cost" field carries
            // only the cash.
            Dictionary<string, int> costs = new Dictionary<string, int>();
            costs["cash"] = kit.CostCashEffective();
            costs["coins"] = kit.CostCoinsEffective();
            if (!Pay(costs)) {
                return false;
            }

            ActionVO vo = NewAction(kit.type(), ServerAction.BUY_RESOURCE, kit.id);
            vo.AddValue("resource", kit.resource);
            vo.AddValue("amount", kit.resourceQuantity);
            vo.AddValue("cost", costs["cash"]);

            // ServerUpdate returns the amount actually added. The collect effect is shown only
            // when that is positive.
            int added = ResourceManager.ServerUpdate(kit.resource, kit.resourceQuantity);
            if (added > 0) {
                GameManager.UI.ResourceCollectEffect(Vector3.zero, kit.resource, added);
            }
            SendApplied(vo);
            return true;
        }

        public static bool DoRequestBuyShield(ShieldVO shield) {
            if (shield == null) {
                return false;
            }
            int cost = shield.CostCashEffective();
            if (!Pay("cash", cost)) {
                return false;
            }

            ActionVO vo = NewAction(shield.type(), ServerAction.BUY_SHIELD, shield.id);
            vo.AddValue("duration", shield.duration);
            vo.AddValue("cost", cost);

            // The shield ends at the current time plus its duration; for example, 1000 + 3600
            // gives 4600.
            int shieldTime = GameManager.GetTime() + shield.duration;
            // The end time is stored on the player's map record, and is also applied through
            // SetShieldTime while the local player's own map is shown.
            if (MapManager.PlayerMap != null) {
                MapManager.PlayerMap.shieldTime = shieldTime;
            }
            if (MapManager.IsLocalPlayersMap()) {
                MapManager.SetShieldTime(shieldTime);
            }
            SendApplied(vo);
            return true;
        }

        /// <summary>
        /// Buys the missing amount of a resource directly for cash.
        /// </summary>
        public static void BuyRequestBuyResourceDirect(string resource, int amount, int cashCost) {
            // The amount and the cash cost come from the caller; this method computes neither.
            if (!Pay("cash", cashCost)) {
                return;
            }

            // The action's id is the resource name, under the type "resource".
            ActionVO vo = NewAction("resource", ServerAction.BUY_RESOURCE_DIRECT, resource);
            vo.AddValue("resource", resource);
            vo.AddValue("amount", amount);
            vo.AddValue("cost", cashCost);

            ResourceManager.ServerUpdate(resource, amount);
            SendApplied(vo);
        }

        /// <summary>
        /// Sends a store purchase for the server to verify; the resources come in its
        /// VerifyPurchaseVO.
        /// </summary>
        public static void DoRequestVerifyTransaction(IAPTransaction transaction) {
            if (transaction == null) {
                return;
            }
            // The order id serves as the action id. Null transaction fields are sent as empty
            // strings.
            ActionVO vo = NewAction("purchase", ServerAction.VERIFY_TRANSACTION, transaction.orderId);
            vo.AddValue("productId", transaction.productId ?? string.Empty);
            vo.AddValue("orderId", transaction.orderId ?? string.Empty);
            vo.AddValue("receiptToken", transaction.receiptToken ?? string.Empty);
            vo.AddValue("success", transaction.success);
            vo.AddValue("platform", GameManager.GetPlatform());
            // Plain Send, not processed, because the resources arrive only in the server's reply.
            // It bypasses the local server.
            Send(vo, true);
        }

        public static void DoRequestVideoWatched() {
            // The ad reward is redeemed locally with the same type and amount that the action
            // reports. A null type is sent as an empty string.
            ActionVO vo = NewAction("advert", ServerAction.VIDEO_WATCHED, PlayerManager.GetLocalPlayerId());
            vo.AddValue("resource", GameManager.SetupData.adAwardType ?? string.Empty);
            vo.AddValue("amount", GameManager.SetupData.adAwardAmount);
            GameManager.RedeemAdReward(GameManager.SetupData.adAwardType, GameManager.SetupData.adAwardAmount);
            SendApplied(vo, true);
        }
        #endregion

        #region Units
        /// <summary>
        /// Buys a unit into the training queue. It waits in the queue until the server's
        /// NewObjectVO (column and row -1) gives it its id.
        /// </summary>
        public static bool DoRequestTrainNewUnit(UnitVO unit, bool trainNow) {
            if (unit == null) {
                return false;
            }
            // A limit of 0 or less means no limit. With a limit of 5 and 5 units already training,
            // false is returned.
            if (maxTrainingLimit > 0 && GameManager.GetTrainingCountTotal() >= maxTrainingLimit) {
                return false;
            }
            // The population check runs only when population tracking exists.
            if (GameManager.Population != null && !GameManager.Population.CanHave(unit.population)) {
                return false;
            }

            // The coin cost comes from the data for the unit's current level, falling back to
            // unit.costCoins when there is none.
            int level = GameManager.GetCurrentUnitLevel(unit.id);
            UnitLevelVO levelData = GameManager.GetUnitLevelVO(unit.id, level);
            int cost = (levelData == null) ? unit.costCoins : levelData.costCoins;
            if (!Pay("coins", cost)) {
                return false;
            }

            // The queue index returned here becomes the temp id. For example, index 3 gives tempId
            // "3" and the purchase key "train3".
            int index = GameManager.AddWaitingToTrain(unit);
            string tempId = index.ToString();
            Dictionary<string, int> costs = new Dictionary<string, int>();
            costs["coins"] = cost;
            pendingPurchases["train" + tempId] = costs;

            // Population is added only after payment succeeds, so a refused purchase never changes
            // it.
            if (GameManager.Population != null) {
                GameManager.Population.AddAmount(unit.population);
            }

            ActionVO vo = NewAction(unit.type(), ServerAction.BUY_OBJECT, tempId);
            vo.AddValue("coreObjectId", unit.id);
            vo.AddValue("colPosition", -1);
            vo.AddValue("rowPosition", -1);
            vo.AddValue("rotation", 0);
            vo.AddValue("level", level);
            vo.AddValue("cost", cost);
            // trainNow is only passed on to the server; nothing here changes because of it.
            vo.AddValue("trainNow", trainNow);
            vo.logData = unit.name;
            SendApplied(vo);

            ScenarioManager.LogicEvent("SequenceTrainUnits", "StartTrain_" + unit.id);
            return true;
        }

        /// <summary>
        /// Starts the training clock of the next unit in the queue.
        /// </summary>
        public static void DoRequestStartTrainUnit(PlayerUnitVO unit) {
            // A trainingStartTime above 0 means the clock has already started, so the call does
            // nothing.
            if (unit == null || unit.trainingStartTime > 0) {
                return;
            }
            // The start time is stamped before the action is built, so the local record and the
            // action carry the same value.
            unit.trainingStartTime = GameManager.GetTime();

            ActionVO vo = NewAction("unit", ServerAction.START_TRAIN, unit.id);
            vo.AddValue("trainingStartTime", unit.trainingStartTime);
            SendApplied(vo);

            GameManager.UpdateFinalTrainTime();
            EventManager.OnTrainingStarted(unit);
            EventManager.OnScenarioEvent(EventManager.TRAINING_START, unit);
        }

        /// <summary>
        /// A unit's training time has run out: it leaves the queue for the transporter.
        /// </summary>
        public static void DoRequestCompleteTrain(PlayerUnitVO unit) {
            if (unit == null) {
                return;
            }

            // The action is built before FinishTrainingUnit changes the unit.
            ActionVO vo = NewAction("unit", ServerAction.TRAIN_COMPLETE, unit.id);
            FinishTrainingUnit(unit);
            SendApplied(vo);

            // Once the unit leaves the queue, the next slot and the final train time are
            // refreshed.
            GameManager.DoUpdateNextUnitSlot();
            GameManager.UpdateFinalTrainTime();
        }

        /// <summary>
        /// Finishes every unit in training at once for their rush cost in cash.
        /// </summary>
        public static void DoRequestTrainAllUnits() {
            // The rush cost covers every training unit at once; a cost of 0 passes for free.
            int cost = GameManager.GetTotalTrainCost();
            if (!Pay("cash", cost)) {
                return;
            }

            ActionVO vo = NewAction("unit", ServerAction.TRAIN_ALL_UNITS, PlayerManager.GetLocalPlayerId());
            vo.AddValue("cost", cost);

            // The training units are copied first, so removals made by FinishTrainingUnit cannot
            // change the sequence being looped over.
            List<PlayerUnitVO> training = new List<PlayerUnitVO>(GameManager.GetTrainingUnits());
            foreach (PlayerUnitVO unit in training) {
                FinishTrainingUnit(unit);
            }
            SendApplied(vo);

            GameManager.TrackTrainAll(cost);
            GameManager.DoUpdateNextUnitSlot();
            GameManager.UpdateFinalTrainTime();
            EventManager.OnScenarioEvent(EventManager.TRAIN_ALL, null);
            ScenarioManager.LogicEvent("SequenceTrainUnits", EventManager.TRAIN_ALL);
        }

        /// <summary>
        /// Takes a unit out of the training queue and gives back what it cost.
        /// </summary>
        public static void DoRequestCancelTrain(PlayerUnitVO unit) {
            if (unit == null) {
                return;
            }

            UnitVO coreData = unit.GetCoreData();
            UnitLevelVO levelData = GameManager.GetUnitLevelVO(unit.unitId, unit.level);
            // The refund is the cost for the level the unit was bought at. If there is no level
            // data it falls back to the core data's coin cost, and to 0 if there is no core data
            // either.
            int refund = (levelData == null) ? (coreData != null ? coreData.costCoins : 0) : levelData.costCoins;

            // A cancel is sent as SELL for the unit's id, with the refund as the sell price.
            ActionVO vo = NewAction("unit", ServerAction.SELL, unit.id);
            vo.AddValue("sellPrice", refund);

            // Whether the unit had started is read before it is removed from training.
            bool wasStarted = unit.trainingStartTime > 0;
            GameManager.RemoveFromTraining(unit);
            if (coreData != null && GameManager.Population != null) {
                GameManager.Population.AddAmount(-coreData.population);
            }
            if (refund > 0) {
                ResourceManager.AddCoins(refund);
            }
            SendApplied(vo);

            // The next slot is refreshed only when the cancelled unit had started, meaning its
            // training clock was running.
            if (wasStarted) {
                GameManager.DoUpdateNextUnitSlot();
            }
            GameManager.UpdateFinalTrainTime();
        }

        /// <summary>
        /// The order is fixed: mark the unit finished, take it out of training, then add it to the
        /// transporter. Completing one unit and training all units both use this.
        /// </summary>
        private static void FinishTrainingUnit(PlayerUnitVO unit) {
            unit.FinishTraining();
            GameManager.RemoveFromTraining(unit);
            GameManager.AddToTransporter(unit);
        }

        /// <summary>
        /// Starts researching a unit's next level.
        /// </summary>
        public static void DoRequestStartResearch(UnitVO unit) {
            // Only one research can run at a time; any existing research data blocks a new one.
            if (unit == null || GameManager.GetResearchData() != null) {
                return;
            }
            // Research targets the next level, current + 1. A null result means there is no
            // further level.
            UnitLevelVO levelData = GameManager.GetUnitLevelVO(unit.id, GameManager.GetCurrentUnitLevel(unit.id) + 1);
            if (levelData == null) {
                return;
            }
            // An empty research resource or a zero cost counts as free.
            if (!Pay(levelData.researchCostResource, levelData.researchCost)) {
                return;
            }

            // The action id is the level data's id, while the unit id goes in its own field.
            ActionVO vo = NewAction("unit", ServerAction.START_UNIT_RESEARCH, levelData.id);
            vo.AddValue("unitId", unit.id);
            vo.AddValue("level", levelData.level);
            vo.AddValue("cost", levelData.researchCost);

            GameManager.StartResearch(levelData);
            SendApplied(vo);
        }

        /// <summary>
        /// Ends a unit's research: when its time is up, or (payNow) by paying the rest in cash.
        /// </summary>
        public static void DoRequestCompleteResearch(UnitVO unit, bool payNow = false) {
            if (unit == null) {
                return;
            }
            PlayerUnitLevelVO research = GameManager.GetResearchData(unit.id);
            if (research == null) {
                return;
            }

            // The cost is taken by GameManager.FinishResearch.
            int cost = payNow ? research.GetFinishCost() : 0;
            // Only a check is made here, so a shortfall refuses early and shows the more-resource
            // dialog.
            if (!CanPay("cash", cost)) {
                return;
            }

            ActionVO vo = NewAction("unit", ServerAction.COMPLETE_UNIT_RESEARCH, unit.id);
            vo.AddValue("level", research.level);
            vo.AddValue("cost", cost);

            GameManager.FinishResearch(unit.id, cost);
            SendApplied(vo);
        }

        /// <summary>
        /// Puts a unit from the transporter onto the map at the place it was dropped.
        /// </summary>
        public static void DoRequestDeployUnit(PlaceObjectInfo info) {
            if (info == null || info.gridObject == null) {
                return;
            }
            // Only placements whose player data is a PlayerUnitVO can be deployed.
            PlayerUnitVO unit = info.playerData as PlayerUnitVO;
            if (unit == null) {
                return;
            }
            // Deploys from a placement are always sent at once.
            DoRequestDeployUnit(unit, info.gridObject.GetPos(false), true);
        }

        /// <summary>
        /// Deploys an undeployed unit (or the avatar) at a map position. The unit appears when the
        /// server's DeployVO arrives. Requests made with sendNow false are gathered for a moment
        /// and sent together.
        /// </summary>
        public static void DoRequestDeployUnit(PlayerUnitVO unit, Vector2 location, bool sendNow = true) {
            if (unit == null) {
                return;
            }

            // The avatar uses its own type and action; every other unit is deployed as "unit".
            bool isAvatar = unit is PlayerAvatarVO;
            ColumnRow colRow = GameUtil.ToColRow(location);
            // The unit record takes the target tile and map, and is marked as waiting to deploy
            // and to teleport in, before any reply arrives.
            unit.colPosition = colRow.column;
            unit.rowPosition = colRow.row;
            unit.playerMapId = MapManager.GetThisUniqueId();
            unit.awaitingDeploy = true;
            unit.teleportIn = true;

            // The attacker info describes the local player invading the current map, with the
            // invasion start time set to now.
            PlayerAttackInfoVO attacker = new PlayerAttackInfoVO();
            attacker.playerId = PlayerManager.GetLocalPlayerId();
            attacker.targetId = MapManager.GetMapPlayerId();
            attacker.targetMapId = MapManager.GetThisUniqueId();
            attacker.name = PlayerManager.GetLocalName();
            attacker.allianceId = PlayerManager.GetLocalAllianceId();
            attacker.level = GameManager.GetPlayerLevel();
            attacker.lastInvasionStartTime = GameManager.GetTime();
            attacker.defensePopulationDeployed = GameManager.PlayerData.defensePopulation;

            ActionVO vo = NewAction(isAvatar ? "avatar" : "unit", isAvatar ? ServerAction.DEPLOY_AVATAR : ServerAction.DEPLOY, unit.id);
            vo.AddValue("unitData", unit);
            vo.AddValue("playerData", attacker);
            vo.AddValue("colPosition", colRow.column);
            vo.AddValue("rowPosition", colRow.row);
            // Kept by unit id until the DeployVO arrives. Deploying the same unit again replaces
            // the earlier record.
            pendingDeploys[unit.id] = unit;

            // Sent with plain Send because the unit appears only when the server's DeployVO
            // arrives.
            if (sendNow) {
                Send(vo);
                return;
            }

            // The first queued deploy creates the batch and the timer. Later ones within 0.25
            // seconds join it without restarting the timer, so all of them go out together.
            if (deployUnitRequest == null) {
                deployUnitRequest = new ActionRequestVO();
            }
            deployUnitRequest.AddAction(vo);
            if (deployUnitTimer == null) {
                deployUnitTimer = new Timer(0.25, 1, SendDeployRequests, TimerType.TIMESCALE_INDEPENDENT);
            }
        }

        private static void SendDeployRequests() {
            // The timer and the batch are both cleared before sending, so any deploy made
            // afterwards starts a new batch. An empty batch is dropped.
            deployUnitTimer = null;
            if (deployUnitRequest == null) {
                return;
            }
            ActionRequestVO request = deployUnitRequest;
            deployUnitRequest = null;
            if (request.actions.Count > 0) {
                server.SendActionRequest(request);
            }
        }

        /// <summary>
        /// Sends a unit back to the transporter. Returns false when the unit cannot withdraw yet.
        /// </summary>
        public static bool DoRequestWithdrawUnit(UnitObject unit) {
            // Refused when the unit cannot withdraw yet or the scenario forbids recall. Nothing is
            // sent in that case.
            if (unit == null || !unit.CanWithdraw() || !ScenarioManager.CanRecall(unit)) {
                return false;
            }

            ActionVO vo = NewAction(unit, ServerAction.RECALL);
            // The unit is set to withdraw and its teleport time is stamped locally, then the
            // action is sent with plain Send.
            unit.SetToWithdraw();
            unit.PlayerUnit.lastTeleportTime = GameManager.GetTime();
            Send(vo);
            return true;
        }

        public static void DoRequestRecallInactiveUnit(UnitObject unit) {
            // Any further call does nothing while the RECALL_INACTIVE_UNIT mark is set. This
            // method sets the mark but never clears it.
            if (unit == null || unit.IsDoingAction(ServerAction.RECALL_INACTIVE_UNIT) || !ScenarioManager.CanRecall(unit, true)) {
                return;
            }
            unit.SetAction(ServerAction.RECALL_INACTIVE_UNIT);
            unit.SetToWithdraw();
            Send(NewAction(unit, ServerAction.RECALL_INACTIVE_UNIT));
        }

        /// <summary>
        /// Asks the server to return every unit of the local player to the transporter; its
        /// RecallVO also takes the player to roomMapId when that map is not loaded.
        /// </summary>
        public static void DoRequestRecallAllUnits() {
            ActionVO vo = NewAction("unit", ServerAction.RECALL_ALL_UNITS, PlayerManager.GetLocalPlayerId());
            // A null roomMapId is sent as an empty string.
            vo.AddValue("playerMapId", roomMapId ?? string.Empty);
            Send(vo);
        }

        public static void DoRequestSetUnitMode(UnitObject unit, int mode) {
            if (unit == null) {
                return;
            }
            // The mode is applied locally through SetTerminator before the processed action is
            // sent.
            unit.SetTerminator(mode);
            ActionVO vo = NewAction(unit, ServerAction.UNIT_MODE);
            vo.AddValue("mode", mode);
            SendApplied(vo);
        }

        public static void DoRequestDetectUnit(UnitObject unit, bool detected) {
            if (unit == null) {
                return;
            }
            // Nothing is changed locally here; the detected flag only goes to the server.
            ActionVO vo = NewAction(unit, ServerAction.UNIT_DETECTED);
            vo.AddValue("detected", detected);
            SendApplied(vo);
        }

        /// <summary>
        /// Tells the server the health and ammo that a unit has on this client.
        /// </summary>
        public static void DoRequestLocalAdjust(UnitObject unit) {
            if (unit == null || unit.PlayerData == null) {
                return;
            }
            // Sends the unit's current health and ammo as this client sees them.
            ActionVO vo = NewAction(unit, ServerAction.LOCAL_ADJUST);
            vo.AddValue("health", unit.GetHealth());
            vo.AddValue("ammo", unit.GetAmmo());
            SendApplied(vo);
        }

        /// <summary>
        /// Resupplies every unit on the map for the resupply cost and boosts them for a while.
        /// </summary>
        public static void DoRequestResupplyAllUnits() {
            // While the cooldown is above 0, nothing is paid or sent.
            if (GameManager.GetBoostAllCooldown() > 0) {
                return;
            }
            LevelCostVO resupply = GameManager.GetResupplyData();
            if (resupply == null) {
                return;
            }
            int cost = GameManager.GetBoostAllCost();
            // An empty resource in the resupply data means the cost is paid in cash.
            string resource = string.IsNullOrEmpty(resupply.resource) ? "cash" : resupply.resource;
            if (!Pay(resource, cost)) {
                return;
            }

            ActionVO vo = NewAction("unit", ServerAction.RESUPPLY_ALL_UNITS, PlayerManager.GetLocalPlayerId());
            vo.AddValue("resource", resource);
            vo.AddValue("cost", cost);

            // The boost is flagged active and its time stamped before the units are refilled.
            GameManager.SetBoostAllActive();
            GameManager.SetLastBoostAllTime(GameManager.GetTime());
            string playerId = PlayerManager.GetLocalPlayerId();
            foreach (GridObject gridObject in MapManager.GetGridObjects()) {
                UnitObject unit = gridObject as UnitObject;
                // Skips anything that is not a unit, units that are dead, and units owned by other
                // players.
                if (unit == null || unit.IsDead() || !unit.IsPlayers(playerId)) {
                    continue;
                }
                unit.RefillAmmo();
                // Action points are refilled only when the setup data enables it; ammo and the
                // boost effect always apply.
                if (GameManager.SetupData.boostAllRestoresActionPoints) {
                    unit.RefillAP();
                }
                unit.CreateBoostEffect(GameManager.SetupData.boostAllDuration);
            }
            SendApplied(vo);
            EventManager.OnScenarioEvent(EventManager.BOOST_ALL_UNITS, null);
        }

        /// <summary>
        /// Brings the avatar back at the respawn module, paying the respawn cost when paidCash is
        /// set. Returns false when the cost cannot be paid.
        /// </summary>
        public static bool DoRequestRespawnAvatar(AvatarObject avatar, bool paidCash) {
            if (avatar == null) {
                return false;
            }
            // Without paidCash the cost is 0 and free, and the "paid" flag tells the server which
            // kind of respawn this was.
            int cost = paidCash ? avatar.RespawnCost() : 0;
            if (!Pay("cash", cost)) {
                return false;
            }

            ActionVO vo = NewAction(avatar, ServerAction.RESPAWN_AVATAR);
            vo.AddValue("paid", paidCash);
            vo.AddValue("cost", cost);
            SendApplied(vo);
            return true;
        }
        #endregion

        #region Movement
        /// <summary>
        /// Walks a traveller to a position. A traveller that is still walking gets the move when
        /// it stops (unless useQueue is off). With forceUpdateClient the walk starts here at once;
        /// otherwise it starts when the server's echo arrives.
        /// </summary>
        public static void DoRequestStartMove(TravellingObject traveller, Vector2 target, bool forceUpdateClient = false, PathData pathData = null, bool useQueue = true) {
            if (traveller == null || !traveller.IsValid()) {
                return;
            }
            // A traveller that is still moving gets the request queued with all its arguments. The
            // queued item keeps any path already worked out.
            if (useQueue && traveller.IsMoving()) {
                startMoveQueue.Enqueue(new MoveActionQueueItem(traveller, target, forceUpdateClient, pathData));
                return;
            }
            StartMove(traveller, target, forceUpdateClient, pathData);
        }

        private static void StartMove(TravellingObject traveller, Vector2 target, bool forceUpdateClient, PathData pathData) {
            // A path is computed when none is given. If there is no path, or it is empty, no
            // action is sent.
            if (pathData == null) {
                pathData = traveller.GetPathTo(target);
            }
            if (pathData == null || pathData.path == null || pathData.path.Count == 0) {
                return;
            }

            ColumnRow colRow = GameUtil.ToColRow(target);
            ActionVO vo = NewAction(traveller, ServerAction.START_MOVE);
            vo.AddValue("path", pathData.GetPathString());
            vo.AddValue("colPosition", colRow.column);
            vo.AddValue("rowPosition", colRow.row);
            // The path cost is rounded up; for example, a total cost of 4.2 is sent as 5.
            vo.AddValue("cost", Mathf.CeilToInt(pathData.totalCost));

            // With forceUpdateClient the action is processed on the client first. It is still sent
            // with plain Send, without the processed flag.
            if (forceUpdateClient) {
                server.ProcessClientSide(vo);
            }
            Send(vo);
        }

        /// <summary>
        /// A traveller has reached the end of its walk: the server gets its final tile.
        /// </summary>
        public static void DoRequestFinishMoveUnit(TravellingObject traveller) {
            if (traveller == null || traveller.PlayerData == null) {
                return;
            }

            ColumnRow colRow = traveller.GetColRow(true);
            ActionVO vo = NewAction(traveller, ServerAction.MOVE);
            vo.AddValue("colPosition", colRow.column);
            vo.AddValue("rowPosition", colRow.row);
            vo.AddValue("rotation", traveller.GetRotation());
            vo.AddValue("actionPoints", traveller.GetAP());

            // Only a traveller under this client's control reports its tile. The control point and
            // scenario steps below run for every traveller.
            if (traveller.IsUnderOurControl()) {
                SendApplied(vo);
            }

            Vector2 position = traveller.GetPos();
            UnitObject unit = traveller as UnitObject;
            // The position is truncated to whole numbers for the control point check; for example,
            // (3.7, 5.2) is checked as (3, 5). Only units can start control.
            if (unit != null && GameManager.TerritoryControl.IsControlPoint((int)position.x, (int)position.y)) {
                GameManager.TerritoryControl.StartControl(PlayerManager.FindAllianceId(unit.GetPlayerId()), unit);
            }

            // The scenario event receives, in this order, the traveller's unique id, its position
            // and its team.
            System.Collections.ArrayList moveData = new System.Collections.ArrayList();
            moveData.Add(traveller.GetUniqueId());
            moveData.Add(position);
            moveData.Add(GetTeam(traveller));
            ScenarioManager.LogicEvent("OnMoveTo", moveData, true);
        }
        #endregion

        #region Battle
        /// <summary>
        /// Asks the server to resolve an attack; the result comes back as an AttackVO. With
        /// isComputerControlled the scenario's attack rules are skipped (turrets, traps and
        /// scripted units); without useActionPoints no action points are spent.
        /// </summary>
        public static bool DoRequestAttackObject(GridObject attacker, GridObject target, bool isComputerControlled = false, bool useActionPoints = true) {
            if (attacker == null || target == null || !attacker.IsValid() || !target.IsValid()) {
                return false;
            }
            // Note that the target's death check passes true, unlike the attacker's.
            if (attacker.IsDead() || target.IsDead(true)) {
                return false;
            }
            // Each attacker can have one attack in flight. The ATTACK mark set below blocks
            // further calls until it is cleared.
            if (attacker.IsDoingAction(ServerAction.ATTACK)) {
                return false;
            }

            UnitObject unit = attacker as UnitObject;
            if (unit != null) {
                if (!isComputerControlled && !ScenarioManager.CanAttack(unit, target)) {
                    return false;
                }
                // Action points are spent before sending. For example, with 3 AP and an attack
                // cost of 2 the unit is left with 1; with 1 AP the attack is refused.
                if (useActionPoints && GameManager.SetupData.useActionPointsToAttack) {
                    int attackAP = unit.GetAttackAP();
                    if (unit.GetAP() < attackAP) {
                        return false;
                    }
                    unit.GiveAP(-attackAP);
                }
            }

            // Turrets also need the scenario's permission unless they are computer controlled.
            TurretObject turret = attacker as TurretObject;
            if (turret != null && !isComputerControlled && !ScenarioManager.CanAttack(turret, target)) {
                return false;
            }

            ActionVO vo = NewAction(attacker, ServerAction.ATTACK);
            vo.AddValue("attackerId", attacker.GetServerId());
            vo.AddValue("attackerType", attacker.GetCoreType());
            vo.AddValue("targetId", target.GetServerId());
            vo.AddValue("targetType", target.GetCoreType());

            // The mark is set before sending, so a second call returns false while this attack is
            // pending.
            attacker.SetAction(ServerAction.ATTACK);
            Send(vo);
            return true;
        }

        /// <summary>
        /// Uses a player ability at a map position; the server's UseAbilityVO names what it hit.
        /// With checkCooldown a cooling-down ability is refused.
        /// </summary>
        public static void DoRequestUsePlayerAbility(AbilityVO ability, Vector2 location, bool checkCooldown = true) {
            if (ability == null) {
                return;
            }

            PlayerAbilityVO playerAbility = GameManager.GetPlayerAbilityVO(ability.id);
            // The cooldown is checked only when the player has a record for this ability.
            if (checkCooldown && playerAbility != null && playerAbility.GetTimeLeft() > 0) {
                return;
            }
            // The use cost is taken before anything is sent; an empty resource or a zero cost is
            // free.
            if (!Pay(ability.useResource, ability.useResourceCost)) {
                return;
            }

            ColumnRow colRow = GameUtil.ToColRow(location);
            ActionVO vo = NewAction("ability", ServerAction.USE_PLAYER_ABILITY, ability.id);
            vo.AddValue("col", colRow.column);
            vo.AddValue("row", colRow.row);
            vo.AddValue("cost", ability.useResourceCost);

            // The last use time and the map are recorded locally. Plain Send is used because the
            // outcome comes from the server.
            if (playerAbility != null) {
                playerAbility.lastUseTime = GameManager.GetTime();
                playerAbility.lastUsedMapId = MapManager.GetThisUniqueId();
            }
            Send(vo);
        }

        public static void DoRequestSkipAbilityCooldown(PlayerAbilityVO playerAbility) {
            if (playerAbility == null) {
                return;
            }
            int cost = playerAbility.GetSkipCost();
            if (!Pay("cash", cost)) {
                return;
            }

            ActionVO vo = NewAction("ability", ServerAction.SKIP_ABILITY_COOLDOWN, playerAbility.abilityId);
            vo.AddValue("cost", cost);
            // Resetting lastUseTime to 0 clears the cooldown locally before the processed action
            // is sent.
            playerAbility.lastUseTime = 0;
            SendApplied(vo);
        }

        /// <summary>
        /// Ends the battle of playerId on the current map; the server answers with an
        /// EndInvasionVO.
        /// </summary>
        public static void DoRequestEndInvasion(string playerId, InvasionEndType endType) {
            ActionVO vo = NewAction("invasion", ServerAction.END_INVASION, MapManager.GetThisUniqueId());
            vo.AddValue("attackerId", playerId ?? string.Empty);
            vo.AddValue("endType", (int)endType);
            vo.AddValue("starsEarned", MapManager.GetStarsAwarded());
            // Each resource looted this session becomes its own field; for example, coins 300 is
            // sent as "coinsLooted" = 300.
            foreach (KeyValuePair<string, int> looted in ResourceManager.GetSessionData()) {
                vo.AddValue(looted.Key + "Looted", looted.Value);
            }
            Send(vo);
        }

        /// <summary>
        /// Starts the local player's invasion of the current map.
        /// </summary>
        public static void DoRequestStartInvasion() {
            // Needs a loaded map that is not the local player's own and that has no local invader
            // yet.
            if (MapManager.ThisMap == null || MapManager.IsLocalPlayersMap() || MapManager.ThisMap.HasLocalInvader()) {
                return;
            }
            ActionVO vo = NewAction("invasion", ServerAction.START_INVASION, MapManager.GetThisUniqueId());
            vo.AddValue("targetId", MapManager.GetMapPlayerId() ?? string.Empty);
            // The local player is added as an invader before the processed action is sent.
            MapManager.ThisMap.AddInvader(PlayerManager.GetLocalPlayerId());
            SendApplied(vo);
        }

        /// <summary>
        /// The scouting time is nearly over: the server is told the player has committed.
        /// </summary>
        public static void DoRequestCommittedScout() {
            if (MapManager.ThisMap == null) {
                return;
            }
            ActionVO vo = NewAction("invasion", ServerAction.COMMITTED_SCOUT, MapManager.GetThisUniqueId());
            vo.AddValue("targetId", MapManager.GetMapPlayerId() ?? string.Empty);
            Send(vo);
        }

        /// <summary>
        /// Clears the dead from the map and tells the server when anything was cleared.
        /// </summary>
        public static void DoRequestClearAllDead() {
            // DoClearGridObjects does the clearing and reports whether anything was cleared.
            // Nothing is sent when nothing was.
            if (!MapManager.DoClearGridObjects()) {
                return;
            }
            SendApplied(NewAction("unit", ServerAction.CLEAR_ALL_UNITS, MapManager.GetThisUniqueId()));
        }

        /// <summary>
        /// Asks for an AI encounter on the local map. Without force it is only asked for when one
        /// is due.
        /// </summary>
        public static void DoRequestStartEncounter(bool force) {
            // force skips both the readiness check and the pause check.
            if (!force && (!GameManager.IsNextEncounterReady() || GameManager.IsEncounterSystemPaused())) {
                return;
            }
            // Aimed at the local player's map id, not at the map currently shown.
            ActionVO vo = NewAction("encounter", ServerAction.START_ENCOUNTER, MapManager.GetLocalUniqueId());
            vo.AddValue("force", force);
            Send(vo);
        }

        /// <summary>
        /// The AI encounter on the local map is over.
        /// </summary>
        public static void DoRequestFinishEncounter() {
            ActionVO vo = NewAction("invasion", ServerAction.END_INVASION, MapManager.GetThisUniqueId());
            // Ends the invasion as a timeout with attacker id "0", with no stars or loot fields.
            vo.AddValue("attackerId", "0");
            vo.AddValue("endType", (int)InvasionEndType.Timeout);
            Send(vo);
        }

        public static void DoRequestDisableShield(OnActionReturn callback) {
            // The callback hook is registered before sending, so it is already in place when the
            // reply comes.
            AddResponseHook(ServerAction.DISABLE_SHIELD, callback);
            ActionVO vo = NewAction("shield", ServerAction.DISABLE_SHIELD, PlayerManager.GetLocalPlayerId());
            // The shield is cleared locally, on the map record and, on the player's own map,
            // through DisableShield.
            if (MapManager.PlayerMap != null) {
                MapManager.PlayerMap.shieldTime = 0;
            }
            if (MapManager.IsLocalPlayersMap()) {
                MapManager.DisableShield();
            }
            SendApplied(vo);
        }

        public static void DoRequestOpenCrate() {
            ActionVO vo = NewAction("crate", ServerAction.OPEN_CRATE, MapManager.GetThisUniqueId());
            Send(vo);
        }

        public static void DoRequestGetAttackTargets() {
            Send(NewAction("player", ServerAction.GET_ATTACK_TARGETS, PlayerManager.GetLocalPlayerId()));
        }
        #endregion

        #region Campaign
        /// <summary>
        /// Asks for the campaign map's session (the PlayerCampaignMapVO with what is left to loot).
        /// It goes to the game server even while the local server plays the map.
        /// </summary>
        public static void DoRequestStartSession(string mapId) {
            // Pending campaign resources are discarded, so totals from an earlier map do not carry
            // into this session.
            resourceList.Clear();
            Send(NewAction("campaign", ServerAction.START_CAMPAIGN_MAP, mapId), true);
        }

        public static void DoRequestGetPlayerUnits() {
            Send(NewAction("unit", ServerAction.GET_UNDEPLOYED_UNITS, PlayerManager.GetLocalPlayerId()), true);
        }

        public static void DoRequestCompleteCampaign(CampaignMapVO campaign, bool isComplete) {
            if (campaign == null) {
                return;
            }
            // Pending resource totals are flushed first, so they reach the server before this
            // update.
            DoUpdateResources();

            ActionVO vo = NewAction("campaign", ServerAction.UPDATE_CAMPAIGN_MAP, campaign.id);
            vo.AddValue("isComplete", isComplete);
            // The campaign id is added to the refresh data only once, on the first completion.
            if (isComplete && GameManager.RefreshData != null && !GameManager.IsCampaignMapComplete(campaign.id)) {
                GameManager.RefreshData.campaignIds = GameUtil.AddToArray(GameManager.RefreshData.campaignIds, campaign.id);
            }
            SendApplied(vo, true);
        }

        /// <summary>
        /// Buys more time on a single-player map. Returns false when the cost cannot be paid.
        /// </summary>
        public static bool DoRequestExtendSingleplayerTime() {
            // Both the cost and the extra time come from the setup data.
            int cost = GameManager.SetupData.singlePlayerExtendCost;
            if (!Pay("cash", cost)) {
                return false;
            }
            ActionVO vo = NewAction("campaign", ServerAction.EXTEND_SP_TIME, MapManager.GetThisUniqueId());
            vo.AddValue("cost", cost);
            vo.AddValue("time", GameManager.SetupData.singlePlayerExtendTime);

            // The extra time is added to the local invader's time and to the battle timer before
            // the processed action is sent.
            MapManager.ThisMap.AddInvaderTime(PlayerManager.GetLocalPlayerId(), GameManager.SetupData.singlePlayerExtendTime);
            GameManager.UI.BattleTimerAddTime(GameManager.SetupData.singlePlayerExtendTime);
            SendApplied(vo);
            return true;
        }

        /// <summary>
        /// Resources gained while the local server runs the map are added up here and sent to the
        /// game server every two seconds by DoUpdateResources.
        /// </summary>
        public static void DoUpdateServerResource(string type, int amount) {
            // Amounts of zero or less, and empty types, are ignored. Amounts add up per type; for
            // example, coins 10 then 15 gives coins 25.
            if (string.IsNullOrEmpty(type) || amount <= 0) {
                return;
            }
            if (resourceList.ContainsKey(type)) {
                resourceList[type] += amount;
            } else {
                resourceList[type] = amount;
            }
        }

        private static void DoUpdateResources() {
            // With nothing pending, nothing is sent.
            if (resourceList.Count == 0) {
                return;
            }
            SingleplayerCampaign campaign = SingleplayerCampaign.Get();
            // Without a loaded campaign or a server connection, the pending totals are dropped.
            if (campaign == null || server == null) {
                resourceList.Clear();
                return;
            }

            // All totals go as fields of one UPDATE_CAMPAIGN_MAP action and are cleared before it
            // is sent.
            ActionVO vo = NewAction("campaign", ServerAction.UPDATE_CAMPAIGN_MAP, campaign.MapId);
            foreach (KeyValuePair<string, int> resource in resourceList) {
                vo.AddValue(resource.Key, resource.Value);
            }
            resourceList.Clear();
            SendApplied(vo, true);
        }
        #endregion

        #region Player
        public static void DoRequestUpdateWalkthrough(string changesJson = null) {
            ActionVO vo = NewAction("player", ServerAction.WALKTHROUGH_PROGRESS, PlayerManager.GetLocalPlayerId());
            vo.AddValue("progress", GameManager.PlayerData.walkthroughProgress);
            vo.AddValue("complete", GameManager.PlayerData.walkthroughComplete);
            // The changes field is added only when some are given.
            if (!string.IsNullOrEmpty(changesJson)) {
                vo.AddValue("changes", changesJson);
            }
            SendApplied(vo, true);
        }

        public static void DoRequestSetAvatarName(string name) {
            if (string.IsNullOrEmpty(name)) {
                return;
            }
            ActionVO vo = NewAction("avatar", ServerAction.RENAME_AVATAR, PlayerManager.GetLocalPlayerId());
            vo.AddValue("name", name);
            // The new name is set in the GameManager, in the player data and on the local avatar,
            // if one is on the map.
            GameManager.SetAvatarName(name);
            GameManager.PlayerData.avatarName = name;
            AvatarObject avatar = MapManager.GetLocalAvatar();
            if (avatar != null) {
                avatar.PlayerAvatar.name = name;
            }
            SendApplied(vo);
        }

        public static void DoRequestChangeAvatar(int avatarId) {
            int cost = GameManager.GetChangeAvatarHeadCost();
            if (!Pay("cash", cost)) {
                return;
            }
            ActionVO vo = NewAction("avatar", ServerAction.CHANGE_AVATAR, avatarId.ToString());
            vo.AddValue("avatarId", avatarId);
            vo.AddValue("cost", cost);

            // The identity-changed flag and the avatar id in the refresh data are updated before
            // the avatar is redrawn.
            GameManager.PlayerData.hasChangedIdentity = true;
            GameManager.RefreshData.avatarCoreId = avatarId.ToString();
            AvatarObject avatar = MapManager.GetLocalAvatar();
            if (avatar != null) {
                avatar.SetAvatarId(avatarId);
                GameManager.UI.SetAvatar(avatar);
            }
            SendApplied(vo);
        }

        public static void DoRequestChangeAlliance(int allianceId) {
            int cost = GameManager.GetChangeAllianceCost();
            if (!Pay("cash", cost)) {
                return;
            }
            ActionVO vo = NewAction("player", ServerAction.CHANGE_ALLIANCE, allianceId.ToString());
            vo.AddValue("allianceId", allianceId);
            vo.AddValue("cost", cost);

            // The alliance-changed flag is set and the local player's alliance is switched before
            // sending.
            GameManager.PlayerData.hasChangedAlliance = true;
            PlayerManager.SetAlliance(PlayerManager.GetLocalPlayerId(), allianceId);
            SendApplied(vo);
        }

        public static void DoRequestBuyAvatarItem(AvatarItemVO item) {
            if (item == null) {
                return;
            }
            if (!Pay(item.costResource, item.cost)) {
                return;
            }
            ActionVO vo = NewAction(item.equipType, ServerAction.BUY_AVATAR_ITEM, item.id);
            vo.AddValue("equipType", item.equipType);
            vo.AddValue("resource", item.costResource ?? string.Empty);
            vo.AddValue("cost", item.cost);

            // The bought item is recorded as owned, equipped and shown in the UI, all before the
            // processed action is sent.
            PlayerAvatarItemVO owned = new PlayerAvatarItemVO();
            owned.avatarItemId = item.id;
            owned.equipType = item.equipType;
            owned.playerId = PlayerManager.GetLocalPlayerId();
            AddOwnedAvatarItem(owned);
            EquipAvatarItem(item);
            GameManager.UI.OnBuyAvatarItem(item);
            SendApplied(vo);
        }

        public static void DoRequestChangeAvatarItem(AvatarItemVO item) {
            if (item == null) {
                return;
            }
            if (!Pay(item.equipCostResource, item.equipCost)) {
                return;
            }
            ActionVO vo = NewAction(item.equipType, ServerAction.CHANGE_AVATAR_ITEM, item.id);
            vo.AddValue("equipType", item.equipType);
            vo.AddValue("cost", item.equipCost);
            EquipAvatarItem(item);
            SendApplied(vo);
        }

        private static void EquipAvatarItem(AvatarItemVO item) {
            AvatarObject avatar = MapManager.GetLocalAvatar();
            if (avatar != null) {
                avatar.EquipItem(item);
            }
            GameManager.UI.EquipAvatarItem(item);
        }

        private static void AddOwnedAvatarItem(PlayerAvatarItemVO owned) {
            RefreshDataVO refresh = GameManager.RefreshData;
            if (refresh == null) {
                return;
            }
            // An item with the same equip type and item id is not added twice. Without refresh
            // data nothing is recorded.
            foreach (PlayerAvatarItemVO existing in refresh.avatarItems) {
                if (existing.equipType == owned.equipType && existing.avatarItemId == owned.avatarItemId) {
                    return;
                }
            }
            refresh.avatarItems = GameUtil.AddToArray(refresh.avatarItems, owned, true);
        }

        /// <summary>
        /// Sends the device details once per session.
        /// </summary>
        public static void DoRequestUpdateDeviceInfo() {
            if (hasSentDeviceInfo) {
                return;
            }
            // The flag is set before sending, so any later call in the session returns at once.
            hasSentDeviceInfo = true;
            ActionVO vo = NewAction("player", ServerAction.SET_DEVICE_INFO, PlayerManager.GetLocalPlayerId());
            vo.AddValue("platform", GameManager.GetPlatform());
            vo.AddValue("deviceId", SystemInfo.deviceUniqueIdentifier ?? string.Empty);
            vo.AddValue("version", GameSettings.Read.versionCode);
            vo.AddValue("language", LangManager.Language ?? string.Empty);
            Send(vo, true);
        }

        public static void DoRequestUpdatePushData(string registrationId) {
            if (string.IsNullOrEmpty(registrationId)) {
                return;
            }
            ActionVO vo = NewAction("player", ServerAction.UPDATE_PUSH_DATA, PlayerManager.GetLocalPlayerId());
            vo.AddValue("pushId", registrationId);
            vo.AddValue("platform", GameManager.GetPlatform());
            Send(vo, true);
        }

        public static void DoRequestUpdateNotificationSettings(Dictionary<string, BoolSetting> settings) {
            ActionVO vo = NewAction("player", ServerAction.NOTIFICATION_SETTINGS, PlayerManager.GetLocalPlayerId());
            // Each setting is sent as its own field holding its current value. Null settings still
            // send a request with no fields.
            if (settings != null) {
                foreach (KeyValuePair<string, BoolSetting> setting in settings) {
                    vo.AddValue(setting.Key, setting.Value.currentValue);
                }
            }
            Send(vo, true);
        }

        /// <summary>
        /// The map load forces fresh shop counts; the store button asks for them (at most once a
        /// minute) and opens the store.
        /// </summary>
        public static void DoRequestGetShopData(bool force) {
            // Requests are limited to once a minute of real time, and force ignores that limit.
            // For example, after a request at 100 s, an unforced call at 130 s only opens the
            // store, while one at 160 s requests again.
            if (force || Time.realtimeSinceStartup >= nextGetShopData) {
                nextGetShopData = Time.realtimeSinceStartup + 60f;
                server.DoRequestGetShopData(PlayerManager.GetLocalPlayerId(), MapManager.GetThisUniqueId());
            }
            // Only unforced calls open the store screen.
            if (!force) {
                GameManager.UI.ShowShopScreen();
            }
        }

        public static void DoRequestGetLeaderboardData(string type, int page, int count) {
            ActionVO vo = NewAction("leaderboard", ServerAction.LEADERBOARD_DATA, type ?? string.Empty);
            vo.AddValue("dataType", type ?? string.Empty);
            vo.AddValue("page", page);
            vo.AddValue("count", count);
            Send(vo, true);
        }
        #endregion

        #region Territory control
        public static void DoRequestGetTerritoryList() {
            Send(NewAction("territory", ServerAction.GET_TERRITORY_LIST, PlayerManager.GetLocalPlayerId()), true);
        }

        public static void DoRequestGetTerritoryData(List<string> territoryIds) {
            // Uses the list action with a territoryIds field; a null list is sent as an empty
            // array.
            ActionVO vo = NewAction("territory", ServerAction.GET_TERRITORY_LIST, PlayerManager.GetLocalPlayerId());
            vo.AddValue("territoryIds", territoryIds == null ? new string[0] : territoryIds.ToArray());
            Send(vo, true);
        }

        public static void DoRequestGetTerritoryInfo(string territoryId) {
            Send(NewAction("territory", ServerAction.GET_TERRITORY_INFO, territoryId), true);
        }

        public static void DoRequestGetTerritoryMatch(bool defend) {
            server.DoRequestGetTerritoryMatch(defend);
        }

        public static void DoRequestEndTerritoryBattle(string mapId) {
            Send(NewAction("territory", ServerAction.END_TERRITORY_BATTLE, mapId), true);
        }
        #endregion

        #region Clans
        public static void DoRequestCreateClan(ClanVO details) {
            if (details == null) {
                return;
            }
            // The creation cost is taken before sending, and the creation time is stamped locally.
            // Plain Send is used because the clan comes from the server.
            if (!Pay(GameManager.SetupData.clanCreateCostResource, GameManager.SetupData.clanCreateCost)) {
                return;
            }
            ActionVO vo = NewAction("clan", ServerAction.CREATE_CLAN, PlayerManager.GetLocalPlayerId());
            AddClanDetails(vo, details);
            GameManager.PlayerData.clanCreateTime = GameManager.GetTime();
            Send(vo, true);
        }

        public static void DoRequestUpdateClan(ClanVO details) {
            if (details == null) {
                return;
            }
            ActionVO vo = NewAction("clan", ServerAction.UPDATE_CLAN, details.id);
            AddClanDetails(vo, details);
            // The local clan details are updated from the action itself before it is sent as
            // processed.
            GameManager.Clans.UpdateDetails(vo);
            SendApplied(vo, true);
        }

        private static void AddClanDetails(ActionVO vo, ClanVO details) {
            // Null strings are sent as empty. The alliance id comes from the local player, not
            // from the clan details.
            vo.AddValue("name", details.name ?? string.Empty);
            vo.AddValue("description", details.description ?? string.Empty);
            vo.AddValue("regionId", details.regionId ?? string.Empty);
            vo.AddValue("language", details.language ?? string.Empty);
            vo.AddValue("icon", details.icon);
            vo.AddValue("maxMembers", details.maxMembers);
            vo.AddValue("canJoin", details.canJoin);
            vo.AddValue("requestJoin", details.requestJoin);
            vo.AddValue("allianceId", PlayerManager.GetLocalAllianceId());
        }

        public static void DoRequestJoinClan(string clanId) {
            Send(NewAction("clan", ServerAction.JOIN_CLAN, clanId), true);
        }

        public static void DoRequestLeaveClan() {
            // The action is built before Leave runs, so it carries the clan id read beforehand.
            ActionVO vo = NewAction("clan", ServerAction.LEAVE_CLAN, GameManager.PlayerData.clanId);
            GameManager.Clans.Leave();
            SendApplied(vo, true);
        }

        public static void DoRequestRemoveClanMember(string playerId) {
            ActionVO vo = NewAction("clan", ServerAction.KICK_CLAN_MEMBER, GameManager.PlayerData.clanId);
            vo.AddValue("targetId", playerId);
            // The member is removed locally before the processed action is sent.
            GameManager.Clans.RemoveMember(playerId);
            SendApplied(vo, true);
        }

        public static void DoRequestChangeClanLeader(string playerId) {
            ActionVO vo = NewAction("clan", ServerAction.CHANGE_CLAN_LEADER, GameManager.PlayerData.clanId);
            vo.AddValue("targetId", playerId);
            // The leader is changed locally for the player's own clan before sending.
            GameManager.Clans.SetClanLeader(GameManager.PlayerData.clanId, playerId);
            SendApplied(vo, true);
        }

        public static void DoRequestGetClanInfo(string clanId) {
            Send(NewAction("clan", ServerAction.GET_CLAN_INFO, clanId), true);
        }

        public static void DoRequestGetClanJoinList() {
            Send(NewAction("clan", ServerAction.GET_CLAN_JOIN_LIST, PlayerManager.GetLocalPlayerId()), true);
        }

        public static void DoRequestGetClanLeaderboard(string type, int count) {
            ActionVO vo = NewAction("clan", ServerAction.GET_CLAN_LEADERBOARD, type ?? string.Empty);
            vo.AddValue("dataType", type ?? string.Empty);
            vo.AddValue("count", count);
            Send(vo, true);
        }
        #endregion
    }
}
