/*
 * Runs the staged tutorial as a BaseScenario driven by a WalkthroughVO. The constructor registers
 * the single static _instance, takes the current stage from the VO and, after the first stage,
 * restores tracked player resources; the static members forward to that instance. UpdateProgress
 * advances a progress counter. Crossing a stage boundary saves tracked changes and then either
 * swaps logic on the current map or loads the next stage's map. Reaching the end sends the tracked
 * changes to GameManager.FinishTutorial. The nested ChangeTracker listens to EventManager and
 * keeps the local player's objects and resources in PlayerPrefs across map reloads.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;


namespace com.raldaRex.dv8.game
{
	public class Walkthrough
		: BaseScenario
	{
        private WalkthroughVO _walkthroughData;
        private WalkthroughStageVO _currentStage;
        /// <summary>
        /// The first logic of type "OnMapLoad" found by LoadMap; it is run again when a logic-only
        /// stage replaces logic without reloading the map.
        /// </summary>
        private ScenarioLogic _onMapLoad;
        /// <summary>
        /// Set to null once the walkthrough completes; the early return in UpdateProgressInternal
        /// keeps later calls away from it.
        /// </summary>
        private Walkthrough.ChangeTracker _changeTracker;
        private static Walkthrough _instance;

        // OVERRIDES

        #region BaseScenario Overrides

        public Walkthrough(WalkthroughVO data) {
            // _instance is set first so the static accessors work from here on. SetCurrentStage
            // must run before CheckMapData and before index is read, since both use _currentStage.
            _instance = this;
            data.Process();
            _walkthroughData = data;

            SetCurrentStage();
            CheckMapData(_currentStage);

            _changeTracker = new Walkthrough.ChangeTracker();

            // Stage 0 is a fresh start with nothing to restore; later stages reload the tracked
            // changes saved by TransitionToNextStage.
            if (_currentStage.index == 0) {
                if (GameSettings.Read.showIntro) {
                    GameManager.ShowIntro();
                }
            }
            else {
                // if it's going to reload in the intro making sure tracker stuff has loaded by when this sequence completes
                _changeTracker.Load();

                // load player changes if they exist
                var playerChanges = _changeTracker.GetData(ChangeTracker.PLAYER);
                // Only keys present in the saved player entry are applied; "wood" feeds
                // SetHardware and "veg" feeds SetPower.
                if (playerChanges != null) {
                    if (playerChanges.ContainsKey("coins")) {
                        var amount = Convert.ToInt32(playerChanges["coins"]);
                        ResourceManager.SetCoins(amount);                        
                    }
                    if (playerChanges.ContainsKey("cash")) {
                        var amount = Convert.ToInt32(playerChanges["cash"]);
                        ResourceManager.SetCash(amount);
                    }
                    if (playerChanges.ContainsKey("wood")) {
                        var amount = Convert.ToInt32(playerChanges["wood"]);
                        ResourceManager.SetHardware(amount);
                    }
                    if (playerChanges.ContainsKey("veg")) {
                        var amount = Convert.ToInt32(playerChanges["veg"]);
                        ResourceManager.SetPower(amount);
                    }
                    if (playerChanges.ContainsKey("XP")) {
                        var amount = Convert.ToInt32(playerChanges["XP"]);
                        ResourceManager.SetXP(amount);
                    }
                    if (playerChanges.ContainsKey("level")) {
                        var level = Convert.ToInt32(playerChanges["level"]);
                        GameManager.PlayerData.level = level;
                    }

                    // cause local player to re-read the amount
                    GameManager.UI.UpdateMainscreenResources();
                }
            }
        }

        /// <summary>
        /// Requires a constructed Walkthrough, since a null _instance throws
        /// NullReferenceException. The ProgressWalkthrough button callback calls this without
        /// arguments.
        /// </summary>
        public static void UpdateProgress(string logicOutput = null) {
            _instance.UpdateProgressInternal(logicOutput);
        }

        public static int LastStage {
            get { return _instance.LastStageInternal; }
        }

        /// <summary>
        /// Without an instance, this falls back to the walkthroughComplete flag in
        /// GameManager.RefreshData, or false when RefreshData is null.
        /// </summary>
        public static bool IsComplete {
            get {
                if (_instance == null) {
                    if (GameManager.RefreshData == null) return false;
                    return GameManager.RefreshData.playerData.walkthroughComplete;
                }
                return _instance.IsCompleteInternal;
            }
        }
        #endregion

        #region Static Methods

        public static bool IsWalkthroughBaseAvailable {
            get {
                // True only while the current stage ends before the overall maxProgress; for
                // example, stage max 12 against maxProgress 20 gives true, and 20 against 20 gives
                // false.
                if (_instance == null || _instance.IsCompleteInternal) return false;
                return _instance.IsWalkthroughBaseAvailableInternal;
            }
        }

        #endregion

        private bool IsWalkthroughBaseAvailableInternal {
            get {
                // always check
                return _currentStage.relativeMaxProgress < _walkthroughData.maxProgress;
            }
        }

		#region Overridden Methods

        protected override void LoadMap(bool useSavedCopy = true) {
            MapName = _currentStage.name;

            // Don't use the save copy when loading this section
            useSavedCopy = _currentStage.relativeMinProgress != _walkthroughData.currentProgress;

            base.LoadMap(false);

            // Stores the first "OnMapLoad" logic of the loaded map; if the map has none, the
            // previous value is kept.
            foreach (ScenarioLogic logic in mapData.logicList.Values) {
                if (logic.type == "OnMapLoad") {
                    _onMapLoad = logic;
                    break;
                }
            }
        }

        protected override string GetMapId() {
            return "walkthroughMap_" + _currentStage.mapLookupId;
        }

        /// <summary>
        /// fileHashString combines the map id and the stage version, so mapLookupId 2 at version 3
        /// gives "walkthroughMap_2_3". The returned JSON is the stage's own data, already merged by
        /// CheckMapData for logic-only stages.
        /// </summary>
        protected override string GetJSON(PlayerMapDataVO mapData) {
            if (string.IsNullOrEmpty(MapId)) MapId = GetMapId();
            mapData.fileHashString = MapId + "_" + _currentStage.version;
            return _currentStage.walkthroughData;
        }

        private int LastStageInternal {
            get {
                return _walkthroughData.maxProgress;
            }
        }

        private bool IsCompleteInternal {
            get {
                return _walkthroughData.IsComplete;
            }
        }

        private void UpdateProgressInternal(string logicOutput) {
            
            // Nothing happens once the walkthrough is complete.
            if (_walkthroughData == null || _walkthroughData.IsComplete) return;

            // Pre-increment, so progress holds the new value used by the checks below.
            var progress = ++_walkthroughData.currentProgress;

            if (_walkthroughData.IsComplete) {
                // tutorial is over, so now's the time to write it 
                // for server to have the player's tutorial data anyway

                var data = new Dictionary<string, object>();
                var allChanges = _changeTracker.GetAll();

                // Tracked entries are renamed for the payload: purchasedOilWell becomes "factory"
                // and purchasedOilRefinery becomes "silo".
                if (allChanges.ContainsKey("purchasedOilWell")) {
                    data["factory"] = allChanges["purchasedOilWell"] as Dictionary<string, object>;
                }
                if (allChanges.ContainsKey("purchasedOilRefinery")) {
                    data["silo"] = allChanges["purchasedOilRefinery"] as Dictionary<string, object>;
                }
                if (allChanges.ContainsKey("player")) {
                    data["player"] = allChanges["player"] as Dictionary<string, object>;
                }
                else {
                    // always provide something, remains the score of player
                    data["player"] = new Dictionary<string, object>();
                }
                // When a player entry exists, this dictionary is the tracker's own entry, so the
                // score and name are added to it directly before serialising.
                var playerData = data["player"] as Dictionary<string, object>;
                playerData["totalScorePoints"] = ResourceManager.GetResource("infamy");
                playerData["name"] = PlayerManager.GetLocalName();

                var writtenData = MiniJSON.Json.Serialize(data);
                // Destroy unsubscribes from the events and deletes the PlayerPrefs copy, so
                // nothing from this run is restored on a later start.
                _changeTracker.Destroy();
                _changeTracker = null;

                GameManager.FinishTutorial(writtenData);
            }
            else {
                // update what we know the stage number is
                GameManager.SetWalkthroughStage(progress);

                // Only the stage's own completion check triggers a transition; intermediate steps
                // just report the stage number to GameManager.
                if (_currentStage.IsComplete(progress)) {
                    TransitionToNextStage();
                }
            }
        }

        // Stage ends midway through while having multiple Walkthrough Map files
        // so to keep obstacles intact for other stages and allow the code in 
        // other places still use its previous way of handling the stage being complete
        // this one-off special call used.
        private void TransitionToNextStage() {
            // ssave local changes, as once we change map they'll be gone
            _changeTracker.Save();

            // clear the logic of the finished stage
            ScenarioManager.ClearLogic();

            // Runs after the tracker is saved and the old logic is cleared. Phase numbers are
            // 1-based, so stage index 0 reports "tutorial_phase1_complete".
            GameManager.TrackAdjustName("tutorial_phase" + (_currentStage.index + 1) + "_complete");

            // previousStage keeps the old map id for the same-map comparison after SetCurrentStage
            // moves on.
            var previousStage = _currentStage;
            SetCurrentStage();

            // assume default behaviors when a new stage has start
            bool needsToLoad = true;

            // only reset map if we must
            if (_currentStage.isLogicOnly) {
                // The new logic is merged into its map's JSON before that JSON is read, here or
                // by the reload below.
                CheckMapData(_currentStage);

                // A logic-only stage on the same map keeps the loaded map: its logicList is
                // replaced with the one from CreateMapDataVO, and the stored _onMapLoad is run
                // with no data. Every other case reloads through TransitionOut and LoadMap.
                if (_currentStage.mapLookupId == previousStage.mapLookupId) {
                    needsToLoad = false;
                    // swap map data's logic out
                    var newMapData = CreateMapDataVO();

                    MapManager.ThisMap.logicList = newMapData.logicList;

                    // run new OnMapLoad
                    _onMapLoad.OnInput(null, false);
                }
            }

            if (needsToLoad) {
                GameManager.TransitionOut(() => LoadMap());
            }
        }

        #endregion

        // UTILITY

        private void SetCurrentStage() {
            // currentProgress is reset to the stage's relativeMinProgress; for example, a stage
            // starting at 5 sets progress to 5 whatever it was before.
            var stage = _walkthroughData.GetCurrentStage();
            _currentStage = stage;
            _walkthroughData.currentProgress = stage.relativeMinProgress;
        }

        private void CheckMapData(WalkthroughStageVO stage) {
            // Only logic-only stages are merged into a map here; other stages return at once.
            if (!stage.isLogicOnly) return;

            var logic = MiniJSON.Json.Deserialize(stage.walkthroughData) as Dictionary<string, object>;

            // The base map JSON is looked up by the stage's mapLookupId, so stages that share a
            // map share these layers.
            var mapData = _walkthroughData.GetMapData(stage.mapLookupId);
            var map = MiniJSON.Json.Deserialize(mapData) as Dictionary<string, object>;
            var layers = map["layers"] as List<object>;

            Dictionary<string, object> layer;
            var index = layers.Count;
            bool foundNewLogic = true;

            // Walks the layers from last to first and replaces the first "MapLogic" layer found,
            // skipping layers that are not dictionaries. If no such layer exists, the logic is
            // appended.
            while (index-- > 0) {
                layer = layers[index] as Dictionary<string, object>;
                if (layer == null) continue;

                if (layer["name"].ToString() == "MapLogic") {
                    foundNewLogic = false;
                    layers[index] = logic;
                    break;
                }
            }

            if (foundNewLogic) {
                layers.Add(logic);
            }

            // The merged map replaces the stage's logic text, which GetJSON later returns.
            stage.walkthroughData = MiniJSON.Json.Serialize(map);
        }


        // LOCALIZATION

        protected override string GetAdvisorMessage(ScenarioAdvisor logic, object data) {

            // Walkthrough text is looked up by the advisor node's uniqueId; an empty or missing
            // entry falls back to the base message.
            var message = _walkthroughData.GetLang(logic.uniqueId);
            if (string.IsNullOrEmpty(message)) return base.GetAdvisorMessage(logic, data);

            return message;
        }
        // CHANGE TRACKER CLASS
        #region ChangeTracker Class

        private class ChangeTracker {

            /// <summary>
            /// Records the local player's objects and resources as dictionaries keyed by unique id,
            /// with PLAYER as the key for player values; each entry also stores its key under
            /// "tiledId". Listening starts in the constructor and stops in Destroy. Save and Load
            /// round-trip everything through the "wtChanges" PlayerPrefs string.
            /// </summary>
            public const string PLAYER = "player";

            private const string ID = "tiledId";
            private const string COL = "colPosition";
            private const string ROW = "rowPosition";
            private const string ROTATION = "rotation";
            private const string HEALTH = "health";
            private const string DEAD = "isDead";
            private const string LEVEL = "upgradeLevel";
            private const string TIME = "timestamp";


            private Dictionary<string, Dictionary<string, object>> _changes;

            public ChangeTracker() {
                _changes = new Dictionary<string, Dictionary<string, object>>();

                EventManager.event_ObjectAdded += OnObjectAdded;
                EventManager.event_ObjectMoved += OnObjectMoved;
                EventManager.event_ScenarioEvent += OnScenarioEvent;
                EventManager.event_ResourceUpdated += OnResourceUpdated;
            }

            public void Save() {
                // either create or set key
                var data = MiniJSON.Json.Serialize(_changes);
                // Overwrites any earlier snapshot stored under the same key.
                PlayerPrefs.SetString("wtChanges", data);
                PlayerPrefs.Save();
            }

            public void Load() {
                if (PlayerPrefs.HasKey("wtChanges")) {

                    var data = PlayerPrefs.GetString("wtChanges");
                    var map = MiniJSON.Json.Deserialize(data) as Dictionary<string, object>;
                    // Saved data that cannot be parsed is deleted instead of restored; entries
                    // whose value is not a dictionary load as null.
                    if (map == null) {
                        Delete();
                        return;
                    }

                    Dictionary<string, object> change;
                    foreach (var kvp in map) {
                        change = kvp.Value as Dictionary<string, object>;
                        _changes[kvp.Key] = change;
                    }
                }
            }

            private void Delete() {
                PlayerPrefs.DeleteKey("wtChanges");
                PlayerPrefs.Save();
            }

            /// <summary>
            /// Creates the entry if needed and records position, rotation, time, health and the
            /// dead flag, plus upgrade level for upgradable objects or units. Objects without a
            /// unique id are ignored.
            /// </summary>
            private void AddObject(GridObject obj) {
                var name = obj.GetUniqueId();
                var data = Get(name);
                if (data == null) return;

                data[COL] = obj.GetCol();
                data[ROW] = obj.GetRow();
                data[ROTATION] = obj.GetRotation();
                data[TIME] = GameManager.GetTime();
                data[HEALTH] = obj.GetHealth();
                data[DEAD] = obj.IsDead(false);
                if (obj is UpgradableObject) {
                    data[LEVEL] = (obj as UpgradableObject).GetUpgradeLevel();
                }
                else if (obj is UnitObject) {
                    data[LEVEL] = (obj as UnitObject).GetUpgradeLevel();
                }
            }

            /// <summary>
            /// An untracked object gets a full snapshot; a tracked one only has its position and
            /// rotation refreshed.
            /// </summary>
            private void MoveObject(GridObject obj) {
                var name = obj.GetUniqueId();
                var data = Get(name, false);
                if (data == null) {
                    AddObject(obj);
                }
                else { 
                    data[COL] = obj.GetCol();
                    data[ROW] = obj.GetRow();
                    data[ROTATION] = obj.GetRotation();
                }
            }

            private void UpgradeObject(UpgradableObject obj) {
                var name = obj.GetUniqueId();
                var data = Get(name, false);

                if (data == null) {
                    AddObject(obj);
                }
                else {
                    data[LEVEL] = obj.GetUpgradeLevel();
                }
            }

            /// <summary>
            /// Creates the player entry on first use.
            /// </summary>
            private void SetPlayerValue(string key, int value) {
                // reading it as player resource
                var data = GetPlayer();
                data[key] = value;
            }
            private Dictionary<string, object> GetPlayer() {
                return Get(PLAYER);
            }

            public Dictionary<string, Dictionary<string, object>> GetAll() {
                return _changes;
            }

            public Dictionary<string, object> GetData(string name) {
                return Get(name, false);
            }

            /// <summary>
            /// Empty names return null; with create false, unknown names also return null instead
            /// of adding an entry.
            /// </summary>
            private Dictionary<string, object> Get(string name, bool create = true) {

                if (string.IsNullOrEmpty(name)) return null;

                if (_changes.ContainsKey(name)) {
                    return _changes[name];
                }

                if (create) {
                    var obj = new Dictionary<string, object>();
                    _changes[name] = obj;

                    obj[ID] = name;
                    return obj;
                }
                return null;
            }
            private void Set(string target, string field, object data) {
                var obj = Get(target);
                obj[field] = data;
            }

            /// <summary>
            /// Only objects accepted by IsLocalPlayers(false) are tracked, which creates the
            /// entries that later events update.
            /// </summary>
            private void OnObjectAdded(GridObject newObject) {
                if (newObject.IsLocalPlayers(false))
                    AddObject(newObject);
            }

            private void OnObjectMoved(GridObject gridObject, Vector2 oldPos, Vector2 newPos) {
                var name = gridObject.GetUniqueId();
                // Moves of untracked objects are ignored, so MoveObject here always takes its
                // update branch.
                var data = Get(name, false);
                
                if (data != null) {
                    MoveObject(gridObject);
                }
            }

            private void OnScenarioEvent(string id, object data = null) {
                // When an upgrade completes, this also records the upgrade or research dependency
                // level on the player entry if GameManager marks the object as such a dependency.
                if (id == EventManager.UPGRADE_COMPLETE) {
                    var obj = data as UpgradableObject;
                    UpgradeObject(obj);

                    if (GameManager.IsUpgradeDependency(obj)) {
                        SetPlayerValue("upgradeDependencyLevel", obj.PlayerUpgrade.upgradeLevel);
                    }
                    if (GameManager.IsResearchDependency(obj)) {
                        SetPlayerValue("researchDependencyLevel", obj.PlayerUpgrade.upgradeLevel);
                    }
                }
            }

            /// <summary>
            /// Stores the current total from ResourceManager rather than the event's amount.
            /// </summary>
            private void OnResourceUpdated(string type, int amount) {
                SetPlayerValue(type, ResourceManager.GetResource(type));
            }

            /// <summary>
            /// Stops listening to all four events and also removes the saved snapshot.
            /// </summary>
            public void Destroy() {
                EventManager.event_ObjectAdded -= OnObjectAdded;
                EventManager.event_ObjectMoved -= OnObjectMoved;
                EventManager.event_ScenarioEvent -= OnScenarioEvent;
                EventManager.event_ResourceUpdated -= OnResourceUpdated;
                Delete();
            }
        }
		#endregion

	}

}
