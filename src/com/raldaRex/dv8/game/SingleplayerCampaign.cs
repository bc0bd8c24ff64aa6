/*
 * Runs a single-player campaign map as a scenario. SetCampaign picks the map by file name, and
 * GetJSON reads the map text from local files and stores its MD5 hash, so saved progress resumes
 * only for an unchanged file. After the base load, the class wipes progress on every other
 * campaign map, requests the player's units and starts a server session. Static helpers find the
 * active campaign through ScenarioManager to show the extend-time dialog or to finish the
 * campaign. A handler for the "InvaderTimeUp" variable shows that dialog when the local invader's
 * time runs out.
 */
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine;

namespace com.raldaRex.dv8.game
{
    public class SingleplayerCampaign : BaseScenario {

        // static
        public static List<string> CampaignIds = new List<string>();

        // non-static
        public bool hasShownExtendTime;

        public override void OnStart() {

            // Subscribed before base.OnStart so variable queries raised during loading are already
            // handled.
            EventManager.event_GetVariable += this.OnGetVariable;
            base.OnStart();
        }

        public override void OnFinish() {
            EventManager.event_GetVariable -= this.OnGetVariable;

            base.OnFinish();
        }

        public override void OnScenarioEvent(string id, object data) {

            if (id == EventManager.BATTLE_END) {
                // Deleting the save at battle end makes the next start of this map begin fresh.
                this.ClearMap();
            }
        }

        public override bool OnLoadMap(string playerId, string mapId) {

            ScenarioManager.Finish();
            return false;
        }

        public override bool OnReconnectLoadMap() {
            GameManager.UI.ShowLoadingScreen(false);

            // stop default load map
            return false;
        }

        public override bool OnReconnectClearMap() {
            return false;
        }
            
        public void SetCampaign(string name) {
            this.MapName = name;
        }

        /// <summary>
        /// Falls back in order: the campaign id mapped from the file name, then the id stored in
        /// map data (possibly from the resumed save), then a random number as text.
        /// </summary>
        protected override string GetMapId() {
            string id = GameManager.CampaignFileToId(MapName);
            if (string.IsNullOrEmpty(id))
                id = this.mapData.mapId;
            if (string.IsNullOrEmpty(id))
                id = GameUtil.GetRandom(0, 1000).ToString();

            return id;
        }

        protected override void LoadMap(bool useSavedCopy = true) {

            base.LoadMap(useSavedCopy);

            // reset the player's progress on all other campaign maps
            this.RestartMapProgress();

            // request the equipment the player will start with
            ActionManager.DoRequestGetPlayerUnits();

            // request the map json from the server
            ActionManager.DoRequestStartSession(this.MapId);
        }

        /// <summary>
        /// The hash is written onto the freshly created data so that LoadMap can compare it with
        /// the saved copy's hash. A missing file yields an empty hash.
        /// </summary>
        protected override string GetJSON(PlayerMapDataVO mapData) {

            // get it from local files
            string json = PrefabManager.LoadTextFile("Maps/" + this.MapName);

            if (string.IsNullOrEmpty(json))
                mapData.fileHashString = string.Empty;
            else
                mapData.fileHashString = GameUtil.MD5Hash(json, true);

            return json;
        }

        public CampaignMapVO GetData() {
            return GameManager.GetCampaignMapData(this.MapId);
        }

        public void RestartMapProgress() {

            foreach (CampaignMapVO map in GameManager.SetupData.campaignMaps) {

                if(map.fileName != this.MapName)
                    this.mapData.Clear(map.fileName + SAVE_NAME);
            }
        }

        public static bool IsCompleted() {

            SingleplayerCampaign campaign = Get();

            if (campaign != null && campaign.IsComplete())
                return true;

            return false;
        }

        public static bool IsLoaded() {
            return ScenarioManager.GetActive() is SingleplayerCampaign;
        }

        /// <summary>
        /// Keeps only asset names that parse to a positive integer: "12" is kept, while a
        /// non-numeric name leaves 0 from TryParse and "-3" is negative, so both are skipped.
        /// </summary>
        public static void PopulateCampaigns() {

            // to get a map, first we need a campaign... try to populate it from another scene
            UnityEngine.Object[] maps = Resources.LoadAll("Text/Maps/", typeof(TextAsset));

            foreach (UnityEngine.Object mMap in maps) {

                // ignore non-campaign maps
                int mapId = 0;
                int.TryParse(mMap.name, out mapId);
                if (mapId <= 0)
                    continue;

                CampaignIds.Add(mMap.name);
            }
        }

        public static SingleplayerCampaign Get() {
            return ScenarioManager.GetActive() as SingleplayerCampaign;
        }

        public static bool ShowExtendTime() {

            SingleplayerCampaign activeCampaign = Get();
            if (activeCampaign == null)
                return false;

            // The first callback only clears the flag. The second, for time running out, also
            // removes the local player as invader with a Timeout ending. The flag is set after the
            // dialog is requested and stays true until one callback runs.
            GameManager.UI.ShowExtendTimeDialog(
                delegate() {
                    activeCampaign.hasShownExtendTime = false;
                },

                // time's up!
                delegate() {
                    activeCampaign.hasShownExtendTime = false;
                    MapManager.ThisMap.RemoveInvader(PlayerManager.GetLocalPlayerId(), 
                                                     InvasionEndType.Timeout, 
                                                     transitionOut:true);
                });
            activeCampaign.hasShownExtendTime = true;

            return true;
        }

        /// <summary>
        /// Without CampaignMapVO data it logs an error, but it still clears scenario logic, saves
        /// the map as complete and shows the win screen. Saving with the complete flag makes
        /// LoadMap ignore this save next time.
        /// </summary>
        public static void Complete() {
            
            // are we an active campaign?
            SingleplayerCampaign activeCampaign = Get();
            if(activeCampaign == null)
                return;

            // update data
            CampaignMapVO campaign = activeCampaign.GetData();

            if (campaign != null) {

                // tracking
                string trackId = "singleplayer_" + campaign.id;
                GameManager.TrackAdjustName(trackId);

                // complete campaign
                ActionManager.DoRequestCompleteCampaign(campaign, true);

            } else {
                DBG.Error("SingleplayerCampaign::Complete", "Bad attempt to 'complete' campaign with no CampaignMapVO data");
            }

            // stop other behaviour
            ScenarioManager.ClearLogic();

            // save data
            activeCampaign.SaveMap(true);
            activeCampaign.PauseSaving();

            // show UI to user
            GameManager.UI.ShowCampaignWin();
        }

        public bool IsComplete() {
            return this.mapData.isComplete;
        }

        public void PauseSaving() {
            
        }

        private void OnGetVariable(string key, VarContainer variable) {

            // Reacts only to the invader time-up query, and only while a campaign is the active
            // scenario.
            if (key != "InvaderTimeUp" || !IsLoaded())
                return;

            // yeah... don't question this, it's an extended time feature that works only
            // because of a patch. Date: 151117... I don't even...
            if (MapManager.ThisMap.timeUpWin)
                return;

            // For the local invader the answer is overwritten with false, and the extend-time
            // dialog is shown once. Other invaders' values are left alone.
            string invaderId = (string)variable.instance;
            if (PlayerManager.IsLocalPlayer(invaderId)) {

                if (!this.hasShownExtendTime)
                    ShowExtendTime();

                variable.value = false;
            }

        }
    }
}
