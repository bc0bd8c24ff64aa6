/*
 * Shows a territory map and an alliance score table and keeps them current from map data replies.
 * The first reply builds every territory, links neighbours and fills the table. Later replies
 * update, add or remove territories, move score and counts when an owner changes, and write
 * attack, defence and capture lines to a log. While the section is open, one timer requests
 * territories whose refresh time has passed. Another timer periodically asks for the full list or
 * only the interactive territories. Pinch gestures scale the map within set limits.
 */
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using UnityEngine;
using UnityEngine.UI;

namespace modernwar.ui.dialog.battle
{

    public class TerritoryControlSection : BattleMenuSection
    {
        [Header("Settings")]
        public bool showCooldownTime;
        /// <summary>
        /// Seconds between updater ticks; 0 or less makes no timer, so only the single tick run by
        /// StartUpdater happens.
        /// </summary>
        public float updateInterval;

        [Header("Update Settings")]
        public bool updateOnOpen;
        /// <summary>
        /// Whether the request on open asks for the whole list instead of only interactive
        /// territories.
        /// </summary>
        public bool fullUpdateOnOpen;
        /// <summary>
        /// Whether each timed refresh asks for the whole list instead of only interactive
        /// territories.
        /// </summary>
        public bool fullUpdateOnInterval;
        /// <summary>
        /// Seconds between timed refreshes; 0 or less makes StartUpdater run a single refresh
        /// without a timer.
        /// </summary>
        public float refreshInterval;

        [Header("Zoom Settings")]
        public RectTransform zoomContainer;
        /// <summary>
        /// Scale change per pinch event; the result is always clamped to minZoom and maxZoom.
        /// </summary>
        public float zoomStep;
        public float startZoom;
        public float minZoom;
        public float maxZoom;

        [Header("Prefabs")]
        public Territory prefabTerritory;
        public TerritoryAllianceDetails prefabAlliance;

        [Header("Info Bar")]
        public Text allianceScore;
        public Text allianceName;
        public Image allianceImage;
        [Space(5)]
        public Button allianceChangeButton;

        [Header("Best Match")]
        public Button attackButton;
        public Text attackButtonText;
        public Button defendButton;
        public Text defendButtonText;

        [Header("Map")]
        public GameObject territoryContainer;
        public ScrollRect scrollPanel;

        [Header("Summary")]
        public LayoutGroup summaryContainer;
        public Text summaryTitle;
        public Text updateLogText;

        private Dictionary<string, Territory> _territoryLookup;
        private Dictionary<int, TerritoryAllianceDetails> _allianceLookup;
        /// <summary>
        /// Set by the first map data reply; until then any reply is treated as the initial full
        /// map.
        /// </summary>
        private bool _initialised;

        /// <summary>
        /// Counts created territories; a full refresh expects a reply of this many items.
        /// </summary>
        private int _numTerritories;
        /// <summary>
        /// Local alliance at the last activation; starts at 0, so the first activation with another
        /// id counts as a change.
        /// </summary>
        private int _lastAllianceId;

        private Timer _updater;
        private Timer _refreshTimer;
        /// <summary>
        /// Game time when the last complete reply arrived; StartUpdater uses it to time the first
        /// refresh.
        /// </summary>
        private int _lastRefreshTime;
        /// <summary>
        /// Number of territories the current refresh asked for; a reply at least this long ends the
        /// refresh.
        /// </summary>
        private int _refreshCount;
        /// <summary>
        /// True from a timed refresh until a long enough reply arrives; shorter replies in that
        /// time are dropped.
        /// </summary>
        private bool _refreshInProgrogress;
        /// <summary>
        /// Territories with a pending refresh time; OnTimerUpdate requests each one once its time
        /// has passed.
        /// </summary>
        private List<Territory> _refreshList;

        /// <summary>
        /// Current map scale, always within minZoom and maxZoom.
        /// </summary>
        private float _zoom;


        public TerritoryControlSection()
        {
        }

        public override void Initialise(DialogBattleMenu parent)
        {
            base.Initialise(parent);

            _territoryLookup = new Dictionary<string, Territory>();
            _allianceLookup = new Dictionary<int, TerritoryAllianceDetails>();
            _refreshList = new List<Territory>();

            // The update log starts empty on every initialise.
            Langify(updateLogText, string.Empty, true);

            Langify(attackButtonText, "uiBestMatchAttack", false);
            Langify(defendButtonText, "uiBestMatchDefend", false);

            UpdateZoom(startZoom);

            // Alliances are built on SETUP_DATA and territories on the first map data reply, so
            // the two can arrive in either order.
            EventManager.event_ScenarioEvent += OnSetupData;
            GameManager.TerritoryControl.event_MapDataReceived += OnUpdateMap;

            // Each button is optional; a missing one simply gets no handler.
            if (attackButton != null)
            {
                UIManager.SetOnClick("TerritoryControlAttack", attackButton, atk => OnBestMatch(false));
            }

            if (defendButton != null)
            {
                UIManager.SetOnClick("TerritoryControlDefend", defendButton, def => OnBestMatch(true));
            }

            if (allianceChangeButton != null)
            {
                UIManager.SetOnClick("TerritoryChangeAlliance", allianceChangeButton, chg => OnAllianceChange());
            }
        }

        protected override void OnActivated()
        {
            SetDialogTitle("uiTerritoryControl");
            // Scrolling starts on; OnZoomEnabled turns it off while two or more fingers touch.
            scrollPanel.enabled = true;

            // These four handlers are attached only while the section is active; OnDeactivated
            // removes the same four.
            EasyTouch.On_TouchStart += OnZoomEnabled;
            EasyTouch.On_TouchUp += OnZoomEnabled;
            EasyTouch.On_PinchIn += OnZoomOut;
            EasyTouch.On_PinchOut += OnZoomIn;

            if (updateOnOpen)
            {
                RefreshList(fullUpdateOnOpen);
            }

            // When data was just requested on open, the refresh timer waits a full interval;
            // otherwise it waits what is left since the last refresh.
            StartUpdater(!updateOnOpen);

            //Update local info

            int localAllianceId = PlayerManager.GetLocalAllianceId();
            AllianceInfo localInfo = InterfaceController.GetAllainceData(localAllianceId);

            Langify(allianceName, localInfo.Name, true);
            allianceImage.sprite = localInfo.smallImage;

            SetScoreText();

            // Territory states are rebuilt only when the local alliance differs from last time,
            // the map exists, and no refresh reply is pending.
            if (_lastAllianceId != localAllianceId)
            {
                _lastAllianceId = localAllianceId;

                if (_initialised && !_refreshInProgrogress)
                {
                    foreach (Territory territory in _territoryLookup.Values)
                    {
                        territory.UpdateState();
                    }
                }
            }
        }

        protected override void OnDeactivated()
        {
            EasyTouch.On_TouchStart -= OnZoomEnabled;
            EasyTouch.On_TouchUp -= OnZoomEnabled;
            EasyTouch.On_PinchIn -= OnZoomOut;
            EasyTouch.On_PinchOut -= OnZoomIn;

            // Stops both timers so nothing is requested while closed; the next activation creates
            // new ones.
            ClearUpdater();
        }

        private void OnSetupData(string id, object data)
        {
            if (id == EventManager.SETUP_DATA)
            {
                // Unsubscribes at once, so alliances are created only for the first SETUP_DATA
                // event.
                EventManager.event_ScenarioEvent -= OnSetupData;

                //Create alliances
                foreach (AllianceInfo info in InterfaceController.AllianceData)
                {
                    CreateAlliance(info);
                }
            }
        }

        private TerritoryAllianceDetails CreateAlliance(AllianceInfo data)
        {
            // Alliances not shown in territory control give null; callers then skip count, score
            // and click setup.
            if (!data.showInTerritoryControl)
            {
                return null;
            }

            //Create new alliance summary item
            TerritoryAllianceDetails alliance = Instantiate(prefabAlliance);
            alliance.Create(data);
            _allianceLookup[data.id] = alliance;

            //Add to alliance container
            alliance.transform.SetParent(summaryContainer.transform, false);

            return alliance;
        }

        private Territory CreateTerritory(TerritoryDataVO data)
        {
            Territory territory;
            TerritoryAllianceDetails allianceDetails;

            //Inactive territory. Remove and pass nulls
            if (!data.active)
            {
                if (_territoryLookup.ContainsKey(data.id))
                {
                    territory = _territoryLookup[data.id];
                    _territoryLookup.Remove(data.id);
                    
                    if (_allianceLookup.ContainsKey(data.allianceId))
                    {
                        allianceDetails = _allianceLookup[data.allianceId];
                        // The score taken off uses the incoming data's alliance and points.
                        allianceDetails.AdjustScore(-data.scorePoints, true);
                    }
                    
                    Destroy(territory.gameObject);
                    return territory;
                }

                return null;
            }
            
            //Create new temrritory graphics
            territory = Instantiate(prefabTerritory);
            territory.Create(data);
            
            territory.transform.SetParent(territoryContainer.transform, false);

            int allianceId = data.allianceId;

            // Each created territory adds one; RefreshList uses the total as the expected size of
            // a full reply.
            _numTerritories++;
            _territoryLookup[data.id] = territory;
            
            // An alliance seen first on a territory gets its table entry created here on demand.
            if (_allianceLookup.ContainsKey(allianceId))
            {
                allianceDetails = _allianceLookup[allianceId];
            }
            else
            {
                AllianceInfo allianceInfo = InterfaceController.GetAllainceData(allianceId);
                allianceDetails = CreateAlliance(allianceInfo);
            }
            
            // Territories of hidden alliances add no count or score and get no click handler.
            if (allianceDetails != null)
            {
                allianceDetails.AdjustCount(1, true);
                allianceDetails.AdjustScore(data.scorePoints, true);
                UIManager.SetOnClick("Territory" + data.id, territory.Clickable, btn => OnTerriotryClick(territory));
            }

            return territory;
        }

        private void OnAllianceChange()
        {
            Close();
            GameManager.UI.OpenAllianceChange();
        }

        private void OnBestMatch(bool defend)
        {
            Close();
            ActionManager.DoRequestGetTerritoryMatch(defend);
        }

        private void OnTerriotryClick(Territory t)
        {
            ShowTerritoryInfo(t);
        }

        private void ShowTerritoryInfo(Territory t)
        {
            InterfaceController.TerritoryInfo.Open(t);
            // The info panel opens at once and the detailed data is requested afterwards.
            ActionManager.DoRequestGetTerritoryInfo(t.metaData.id);
        }

        private void OnZoomEnabled(Gesture gesture)
        {
            // Two or more touches turn scrolling off so a pinch scales instead of panning; one
            // touch turns it back on.
            bool enabled = gesture.touchCount < 2;
            scrollPanel.enabled = enabled;
        }

        private void OnZoomOut(Gesture gesture)
        {
            // Example: with _zoom 1.0 and zoomStep 0.1, a pinch in sets 0.9, unless that is below
            // minZoom.
            UpdateZoom(_zoom - zoomStep);
        }
        
        private void OnZoomIn(Gesture gesture)
        {
            UpdateZoom(_zoom + zoomStep);
        }

        private void UpdateZoom(float value)
        {
            // Example: with minZoom 0.5 and maxZoom 2, a value of 2.3 becomes 2 and 0.4 becomes
            // 0.5.
            float zoomValue = Mathf.Clamp(value, minZoom, maxZoom);
            _zoom = zoomValue;
            zoomContainer.localScale = new Vector2(zoomValue, zoomValue);
        }

        private void OnUpdateMap(TerritoryControlVO vo)
        {
            //Map data received
            if (_initialised)
            {
                //Reset refresh state if all requested data has come back

                if (vo.data.Length >= _refreshCount)
                {
                    _lastRefreshTime = GameManager.GetTime();
                    _refreshInProgrogress = false;
                }
                else if (_refreshInProgrogress)
                {
                    return;
                }

                //Update single territory map in process
                bool updateConnections = vo.data.Length == 1;

                foreach (TerritoryDataVO td in vo.data)
                {
                    UpdateTerritory(td, updateConnections);
                }
                
                PostScoreUpdate();
            }
            else
            {
                //Initalise and create map
                _initialised = true;
                _numTerritories = 0;
                foreach (TerritoryDataVO td in vo.data)
                {
                    CreateTerritory(td);
                }

                // Links are made only after every territory exists, so each Connect can find all
                // neighbours by id.
                Dictionary<string, Territory>.ValueCollection allTerritories = _territoryLookup.Values;

                //Adjacent territories linked via guid only, Match guids to set up links
                foreach (Territory t in allTerritories)
                {
                    t.Connect(allTerritories);
                }

                int time = GameManager.GetTime();

                foreach (Territory t in allTerritories)
                {
                    // OnAllConnected runs only once every territory has been connected.
                    t.OnAllConnected();

                    // Territories whose refresh time is still ahead are queued for OnTimerUpdate.
                    if (time < t.NextRefreshTime)
                    {
                        _refreshList.Add(t);
                    }
                }
                
                PostScoreUpdate();
            }
        }

        private void UpdateTerritory(TerritoryDataVO vo, bool updateConnections = false)
        {
            Territory territory = null;

            //Inactive territory. Remove it from the map if it is there
            if (!vo.active)
            {
                // CreateTerritory handles the removal of inactive territories, including the score
                // change.
                CreateTerritory(vo);
                return;
            }

            if (_territoryLookup.ContainsKey(vo.id))
            {
                territory = _territoryLookup[vo.id];
                // Owner and alert mode are read before UpdateState, so they hold the old values
                // for the comparisons below.
                int previousAlliance = territory.metaData.allianceId;
                bool stateChanged = !(territory.metaData.alertMode == vo.alertMode);

                //update state of territory and localised variables that have changed
                territory.UpdateState(vo);

                if (updateConnections)
                {
                    territory.UpdateConnected();
                }

                int newAllianceId = vo.allianceId;
                bool ownerChanged = !(previousAlliance == newAllianceId);

                if (ownerChanged)
                {
                    // Alliances missing from the alliance lookup are skipped. Score is moved
                    // using the territory's updated scorePoints.
                    TerritoryAllianceDetails previousOwner;
                    TerritoryAllianceDetails newOwner;

                    int score = territory.metaData.scorePoints;
                    if (_allianceLookup.TryGetValue(previousAlliance, out previousOwner))
                    {
                        previousOwner.AdjustScore(-score, true);
                        previousOwner.AdjustCount(-1, true);
                    }

                    if (_allianceLookup.TryGetValue(newAllianceId, out newOwner))
                    {
                        newOwner.AdjustScore(score, true);
                        newOwner.AdjustCount(1, true);
                    }
                }

                // A log line is added when the owner or the alert mode changed.
                if (ownerChanged || stateChanged)
                {
                    AddUpdateLog(territory, previousAlliance);
                }
            }
            else
            {
                // Only an active unknown territory reaches this branch, so CreateTerritory builds
                // it and it is linked against every territory already in the lookup.
                territory = CreateTerritory(vo);

                if (territory != null)
                {
                    //IsConnected will be null because the territories on this branch are all new
                    //So we go over it normally
                    territory.Connect(_territoryLookup.Values);
                    territory.OnAllConnected();
                }
            }

            if (territory != null)
            {
                //Add to refresh list if territory has a refresh timer
                int time = GameManager.GetTime();
                // Queued only when its refresh time is still in the future.
                if (time < territory.NextRefreshTime)
                {
                    _refreshList.Add(territory);
                }
            }
        }

        private void StartUpdater(bool checkForUpdate)
        {
            //Display updater loop
            if (_updater == null)
            {
                // With an interval of 0 or less no timer is made, but the tick below still runs
                // once.
                if (updateInterval > 0)
                {
                    _updater = new Timer(updateInterval, -1, OnTimerUpdate, TimerType.FIXED);
                }

                // Runs one tick immediately whenever a new updater is started.
                OnTimerUpdate();
            }
            
            //Map refresh loop
            if (_refreshTimer == null)
            {
                if (refreshInterval > 0)
                {
                    float time = refreshInterval;

                    if (checkForUpdate)
                    {
                        // For example, with refreshInterval 60 and the last refresh 20s ago, diff
                        // is 20 and the first tick fires after the remaining 40s, then every 60s.
                        // When diff is 60 or more, a refresh runs immediately.
                        float diff = GameManager.GetTime() - _lastRefreshTime;

                        //Check if a timer has expired
                        if (diff < refreshInterval)
                        {
                            time = refreshInterval - diff;
                        }
                        else
                        {
                            OnRefreshTimer();
                        }
                    }
                    
                    // The repeating period is always refreshInterval; only the first wait is
                    // changed by Delay.
                    _refreshTimer = new Timer(refreshInterval, -1, OnRefreshTimer, TimerType.FIXED);
                    _refreshTimer.Delay(time);
                }
                else
                {
                    //If no timer is set then just do initial update
                    OnRefreshTimer();
                }
            }
        }

        private void ClearUpdater()
        {
            if (_updater != null)
            {
                _updater.Remove();
                _updater = null;
            }
            
            if (_refreshTimer != null)
            {
                _refreshTimer.Remove();
                _refreshTimer = null;
            }
        }

        private void OnTimerUpdate()
        {
            //Update times
            if (showCooldownTime)
            {
                foreach (Territory t in _territoryLookup.Values)
                {
                    t.UpdateName();
                }
            }

            //Do not bother updating if cooldown has not elapsed on a specific territory
            //Update any territory that is available regardless of its current state
            //Send request to update list
            int time = GameManager.GetTime();
            int i = _refreshList.Count;

            Territory territory;
            var updateList = new List<string>();

            // Walks backwards so RemoveAt does not shift entries not yet visited.
            while (i-- > 0)
            {
                territory = _refreshList[i];

                // Due only when its refresh time is strictly earlier than now.
                if (territory.NextRefreshTime < time)
                {
                    _refreshList.RemoveAt(i);
                    updateList.Add(territory.metaData.id);
                }
            }

            if (updateList.Count > 0)
            {
                // A request is sent only when at least one territory is due.
                ActionManager.DoRequestGetTerritoryData(updateList);
            }
        }

        private void OnRefreshTimer()
        {
            // Pending single refreshes are dropped, since the refresh started below asks for them
            // again.
            _refreshList.Clear(); //Always remove pending list if fresh timer is active
            _refreshInProgrogress = true;
            RefreshList(fullUpdateOnInterval);
        }

        private void PostScoreUpdate()
        {
            List<TerritoryAllianceDetails> list = new List<TerritoryAllianceDetails>(_allianceLookup.Values);

            //Sort into order
            list.Sort((a, b) => a.Score.CompareTo(b.Score) * -1);

            var changed = false;
            int i = 0;
            foreach (TerritoryAllianceDetails tad in list)
            {
                // A sibling index is set only when it differs, and only then is the layout marked
                // as changed.
                if (tad.transform.GetSiblingIndex() != i)
                {
                    tad.transform.SetSiblingIndex(i);
                    changed = true;
                }
                i++;
            }

            if (changed)
            {
                // Switching the layout group off and on makes it lay its children out again in the
                // new sibling order.
                summaryContainer.enabled = false;
                summaryContainer.enabled = true; //I hate unity...
            }

            SetScoreText();
        }

        private void SetScoreText()
        {
            //Update score totals
            int allianceId = PlayerManager.GetLocalAllianceId();
            // The score text is blank when the local alliance has no entry in the table.
            if (_allianceLookup.ContainsKey(allianceId))
            {
                TerritoryAllianceDetails details = _allianceLookup[allianceId];
                Langify(allianceScore, details.Score.ToString(), true);
            }
            else
            {
                Langify(allianceScore, string.Empty, true);
            }
        }

        private void RefreshList(bool fullUpdate)
        {
            // Before the first map data any refresh is full, and a full one expects every created
            // territory back.
            if (!_initialised || fullUpdate)
            {
                _refreshCount = _numTerritories;
                ActionManager.DoRequestGetTerritoryList();
            }
            else
            {
                //Reload only territories which are interactive
                var list = new List<string>();
                
                // A partial refresh asks only for territories that are attackable, defendable or
                // cooling down.
                foreach (Territory territory in _territoryLookup.Values)
                {
                    if (territory.IsAttackable || territory.IsDefendable || territory.IsCoolingDown)
                    {
                        list.Add(territory.metaData.id);
                    }
                }

                // An empty list gives a count of 0, so any reply ends the refresh.
                _refreshCount = list.Count;
                ActionManager.DoRequestGetTerritoryData(list);
            }
        }

        private void AddUpdateLog(Territory t, int previousOwner)
        {
            if (updateLogText == null)
            {
                return;
            }

            AllianceInfo previousOwnerInfo = InterfaceController.GetAllainceData(previousOwner);

            // Alert mode decides first: an attacked territory logs an attack whatever its owner;
            // otherwise the same owner means defended and a new owner means captured.
            if (t.metaData.alertMode)
            {
                //Attacked territories
                AddAttackLog(t.name, previousOwnerInfo);
            }
            else if (t.metaData.allianceId == previousOwner)
            {
                //Defended
                AddDefendLog(t.name, previousOwnerInfo);
            }
            else
            {
                //Victory
                AllianceInfo newOwnerInfo = InterfaceController.GetAllainceData(t.metaData.allianceId);
                AddVictoryLog(t.name, newOwnerInfo, previousOwnerInfo);
            }
        }

        private void AddUpdateLog(string text)
        {
            // Each entry goes on its own line and starts with "> "; for example a log "> A" plus
            // "B" becomes "> A" and "> B" on two lines.
            string s = updateLogText.text;

            if (!string.IsNullOrEmpty(s))
            {
                s += "\n";
            }

            updateLogText.text = s + "> " + text;
        }
        
        private void AddAttackLog(string name, AllianceInfo owner)
        {
            // %t becomes the territory object's name and %c the owner's hex colour.
            string s = L.S("territoryAttacked");
            s = s.Replace("%t", name);
            s = s.Replace("%c", GetHexColour(owner.colour));

            AddUpdateLog(s);
        }

        private void AddVictoryLog(string name, AllianceInfo winners, AllianceInfo losers)
        {
            // %a and %c1 take the winners' name and colour; %b and %c2 take the losers'.
            string s = L.S("territoryLost");
            s = s.Replace("%t", name).Replace("%a", winners.Name).Replace("%b", losers.Name);
            s = s.Replace("%c1", GetHexColour(winners.colour)).Replace("%c2", GetHexColour(losers.colour));

            AddUpdateLog(s);
        }
        
        private void AddDefendLog(string name, AllianceInfo winners)
        {
            // %a and %c take the defending owner's name and colour.
            string s = L.S("territoryDefended");
            s = s.Replace("%t", name).Replace("%a", winners.Name);
            s = s.Replace("%c", GetHexColour(winners.colour));

            AddUpdateLog(s);
        }

        /// <summary>
        /// Example: colour (1, 0.5, 0) gives 255, 127 and 0, returned as "FF7F00" with no leading
        /// hash.
        /// </summary>
        private string GetHexColour(Color colour)
        {
            int r = Mathf.FloorToInt(colour.r * 255);
            int g = Mathf.FloorToInt(colour.g * 255);
            int b = Mathf.FloorToInt(colour.b * 255);

            string rh = r.ToString("X2");
            string gh = g.ToString("X2");
            string bh = b.ToString("X2");

            return rh + gh + bh;
        }
    }
}
