/*
 * Shows the territory control map: it builds territory and alliance entries from server data,
 * keeps each alliance's territory count and score in step as owners change, and orders the
 * alliance summary by score. UpdateMap is the entry point for territory batches. Its first call
 * creates and connects every territory, and later calls update records in place through
 * UpdateTerritory. Open hooks pinch and touch gestures and starts two timers, one redrawing
 * territory names and one asking the server for fresh data; Close unhooks the gestures and stops
 * both timers. Territories whose NextRefreshTime lies ahead are held in _refreshList, and Update
 * requests their data once that time has passed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8;

public class DialogTerritoryControl : DialogBaseUI
{
    [Header("Settings")]
    public bool showCooldownTime;
    /// <summary>
    /// Interval of the client-side name redraw timer. At zero or below no repeating timer is made,
    /// so names are redrawn only once per Open.
    /// </summary>
    public float updateInterval;

    [Header("Update Settings")]
    public bool updateOnOpen;
    /// <summary>
    /// When true, the refresh run on Open requests the whole territory list. Otherwise it requests
    /// only territories that are attackable, defendable or cooling down.
    /// </summary>
    public bool fullUpdateOnOpen;
    /// <summary>
    /// Same choice as fullUpdateOnOpen, applied each time the refresh timer fires.
    /// </summary>
    public bool fullUpdateOnInterval;
    /// <summary>
    /// Interval of the server refresh timer. At zero or below, StartUpdater runs one refresh
    /// immediately instead of keeping a timer.
    /// </summary>
    public float refreshInterval;

    [Header("Zoom Settings")]
    public RectTransform zoomContainer;
    /// <summary>
    /// Scale added or removed per pinch gesture. UpdateZoom clamps the result into
    /// minZoom..maxZoom.
    /// </summary>
    public float zoomStep;
    public float startZoom;
    public float minZoom;
    public float maxZoom;

    [Header("Prefabs")]
    public Territory prefabTerritory;
    public TerritoryAllianceDetails prefabAlliance;

    [Header("Generic")]
    public Button closeButton;
    public Text titleText;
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

    /// <summary>
    /// Territories keyed by their data id. CreateTerritory adds entries and removes an entry when
    /// its record arrives inactive.
    /// </summary>
    Dictionary<string, Territory> _territoryLookup;
    /// <summary>
    /// Summary entries keyed by alliance id. Alliances with showInTerritoryControl false never get
    /// an entry, so every read of this table has to tolerate a missing key.
    /// </summary>
    Dictionary<int, TerritoryAllianceDetails> _allianceLookup;

    /// <summary>
    /// False until the first UpdateMap call; that call builds the map, and later calls update it
    /// instead.
    /// </summary>
    bool _initialised;
    /// <summary>
    /// Number of territories created. RefreshList copies it into _refreshCount when it asks for the
    /// full list.
    /// </summary>
    int _numTerritories;
    /// <summary>
    /// Local alliance id seen at the last Open. A different id on the next Open makes every
    /// territory recompute its state.
    /// </summary>
    int _lastAllianceId;

    Timer _updater;
    Timer _refreshTimer;
    /// <summary>
    /// Game time of the last batch large enough to answer a refresh request. StartUpdater measures
    /// from it to resume the refresh cycle.
    /// </summary>
    int _lastRefreshTime;
    /// <summary>
    /// Number of territories the last refresh request covered. UpdateMap treats a batch with at
    /// least this many records as the reply.
    /// </summary>
    int _refreshCount;
    /// <summary>
    /// Set when the refresh timer fires and cleared by a large enough batch. While it is set,
    /// UpdateMap drops smaller batches.
    /// </summary>
    bool _refreshInProgrogress;
    /// <summary>
    /// Territories whose NextRefreshTime is still ahead; Update polls this list every frame.
    /// </summary>
    List<Territory> _refreshList;

    float _zoom;

    /// <summary>
    /// Builds the lookup tables, wires the buttons and applies the start zoom. Alliance entries
    /// wait for setup data, which arrives through OnSetupData.
    /// </summary>
    void Awake()
    {
        // Hide on load just in case
        gameObject.SetActive(false);

        // Generate tables
        _territoryLookup = new Dictionary<string, Territory>();
        _allianceLookup = new Dictionary<int, TerritoryAllianceDetails>();
        _refreshList = new List<Territory>();

        Langify(updateLogText, string.Empty, true);
        Langify(attackButtonText, "uiBestMatchAttack", false);
        Langify(defendButtonText, "uiBestMatchDefend", false);

        UIManager.SetOnClick("TerritoryControlClose", closeButton, (Button btn) =>
        {
            Close();
        });

        UpdateZoom(startZoom);

        // Stays subscribed only until the SETUP_DATA event arrives.
        EventManager.event_ScenarioEvent += OnSetupData;

        // Each optional button is wired only when it is assigned in the inspector.
        if (attackButton != null)
        {
            UIManager.SetOnClick("TerritoryControlAttack", attackButton, (Button atk) =>
            {
                OnBestMatch(false);
            });
        }

        if (defendButton != null)
        {
            UIManager.SetOnClick("TerritoryControlDefend", defendButton, (Button def) =>
            {
                OnBestMatch(true);
            });
        }

        if (allianceChangeButton != null)
        {
            UIManager.SetOnClick("TerritoryChangeAlliance", allianceChangeButton, (Button chg) =>
            {
                OnAllianceChange();
            });
        }
    }

    void OnSetupData(string id, object data)
    {
        if (id == EventManager.SETUP_DATA)
        {
            // Unsubscribing before the loop means a repeated SETUP_DATA event cannot instantiate a
            // second set of alliance entries.
            EventManager.event_ScenarioEvent -= OnSetupData;

            foreach (AllianceInfo info in InterfaceController.AllianceData)
            {
                CreateAlliance(info);
            }
        }
    }

    /// <summary>
    /// Instantiates a summary entry under summaryContainer and registers it by alliance id. Returns
    /// null for alliances hidden from territory control, so callers must check the result.
    /// </summary>
    TerritoryAllianceDetails CreateAlliance(AllianceInfo data)
    {
        if (!data.showInTerritoryControl)
        {
            return null;
        }

        // Create
        TerritoryAllianceDetails alliance = Instantiate(prefabAlliance);
        alliance.Create(data);

        // Add to lookup
        _allianceLookup[data.id] = alliance;

        // Position
        alliance.transform.SetParent(summaryContainer.transform, false);

        return alliance;
    }

    /// <summary>
    /// Handles both arrival and removal. An inactive record destroys a known territory, takes its
    /// points off the alliance named in that record, and returns the destroyed instance; for an
    /// unknown id it returns null. An active record always instantiates a new territory and credits
    /// its alliance with one territory and its points.
    /// </summary>
    Territory CreateTerritory(TerritoryDataVO data)
    {
        if (data.active == false)
        {
            // Territory no longer exists
            // Destroy without posting event as it's determined entirely by the server state
            if (_territoryLookup.ContainsKey(data.id))
            {
                Territory t = _territoryLookup[data.id];
                _territoryLookup.Remove(data.id); // Can't add to lookup till created so do here instead

                if (_allianceLookup.ContainsKey(data.allianceId))
                {
                    TerritoryAllianceDetails owner = _allianceLookup[data.allianceId];

                    // Update alliance total score
                    owner.AdjustScore(-data.scorePoints, true);
                }

                Destroy(t.gameObject);
                return t;
            }

            return null;
        }

        // Create
        Territory territory = Instantiate(prefabTerritory);
        territory.Create(data);

        // Position
        territory.transform.SetParent(territoryContainer.transform, false);

        // Add to lookup
        int allianceId = data.allianceId;

        _numTerritories++;

        // Indexed assignment replaces any existing entry for the same id instead of throwing.
        _territoryLookup[data.id] = territory;

        // Update alliance stuff
        TerritoryAllianceDetails alliance;

        if (_allianceLookup.ContainsKey(allianceId))
        {
            alliance = _allianceLookup[allianceId];
        }
        else
        {
            // Try to find in info list
            AllianceInfo info = InterfaceController.GetAllainceData(allianceId);
            alliance = CreateAlliance(info);
        }

        // Territories of hidden alliances get no click handler and add nothing to any summary
        // entry.
        if (alliance != null)
        {
            alliance.AdjustCount(1, true);
            alliance.AdjustScore(data.scorePoints, true);

            UIManager.SetOnClick("Territory" + data.id, territory.Clickable, (Button btn) =>
            {
                OnTerriotryClick(territory);
            });
        }

        return territory;
    }
    
    /// <summary>
    /// Closes this dialog before opening the alliance change screen.
    /// </summary>
    void OnAllianceChange()
    {
        Close();

        GameManager.UI.OpenAllianceChange();
    }

    /// <summary>
    /// defend chooses whether the best-match request is for defending or attacking; the dialog
    /// closes first.
    /// </summary>
    void OnBestMatch(bool defend)
    {
        Close();

        ActionManager.DoRequestGetTerritoryMatch(defend);
    }

    void OnTerriotryClick(Territory t)
    {
        ShowTerritoryInfo(t);
    }

    void ShowTerritoryInfo(Territory t)
    {
        // Open first to show loader
        InterfaceController.TerritoryInfo.Open(t);

        ActionManager.DoRequestGetTerritoryInfo(t.metaData.id);
    }

    #region Zooming and scrolling

    /// <summary>
    /// Runs on every touch start and touch up. Scrolling is switched off while two or more fingers
    /// are down, so a pinch zooms instead of dragging the map.
    /// </summary>
    void OnZoomEnabled(Gesture gesture)
    {
        bool enableScroll = gesture.touchCount < 2;
        scrollPanel.enabled = enableScroll;
    }

    /// <summary>
    /// Pinching in shrinks the map and pinching out enlarges it, one zoomStep per gesture event.
    /// </summary>
    void OnZoomOut(Gesture gesture)
    {
        UpdateZoom(_zoom - zoomStep);
    }

    void OnZoomIn(Gesture gesture)
    {
        UpdateZoom(_zoom + zoomStep);
    }

    /// <summary>
    /// Clamps before storing, so _zoom never leaves minZoom..maxZoom. For example, with maxZoom 2,
    /// _zoom 1.9 and zoomStep 0.25, a pinch out gives 2.15, which is stored and applied as 2.
    /// </summary>
    void UpdateZoom(float value)
    {
        float clampValue = Mathf.Clamp(value, minZoom, maxZoom);

        _zoom = clampValue;

        zoomContainer.localScale = new Vector2(clampValue, clampValue);
    }
    #endregion

    public void UpdateMap(TerritoryControlVO vo)
    {
        if (_initialised)
        {
            // Update territory list
            if (vo.data.Length >= _refreshCount)
            {
                _lastRefreshTime = GameManager.GetTime();
                _refreshInProgrogress = false;
            }
            else if (_refreshInProgrogress)
            {
                // We're already fetching data - return here else the refresh logic gets messed up
                return;
            }

            // This is needed to eliminate the need to adjust alliance counts
            bool updateSingle = vo.data.Length == 1;

            foreach (TerritoryDataVO territoryVO in vo.data)
            {
                UpdateTerritory(territoryVO, updateSingle);
            }

            // Re-sorts the summary after every batch so the count and score changes made above
            // show in the order.
            PostScoreUpdate();
        }
        else // Create data
        {
            _initialised = true;
            _numTerritories = 0;

            // The first pass only instantiates territories. Connect needs the full lookup, so
            // connecting waits for the second pass.
            foreach (TerritoryDataVO territoryVO in vo.data)
            {
                CreateTerritory(territoryVO);
            }

            ICollection<Territory> terrColl = _territoryLookup.Values;

            // Second pass to add all connected to each other
            foreach (Territory t in terrColl)
            {
                t.Connect(terrColl);
            }

            // Third pass for territories with all connections
            int time = GameManager.GetTime();

            foreach (Territory t in terrColl)
            {
                t.OnAllConnected();

                // Add to refresh list
                if (time < t.NextRefreshTime)
                {
                    // Only territories with a future refresh time are tracked; Update requests
                    // each one once that time has passed.
                    _refreshList.Add(t);
                }
            }

            // Update scores
            PostScoreUpdate();
        }
    }

    /// <summary>
    /// Applies one record. A known, active id is updated in place, and on an ownership change its
    /// territory count and points move from the old alliance to the new one. Unknown ids and
    /// inactive records go to CreateTerritory. UpdateMap sets updateConnections only for one-record
    /// batches.
    /// </summary>
    void UpdateTerritory(TerritoryDataVO vo, bool updateConnections = false)
    {
        Territory territory = null;

        // Update data
        if (_territoryLookup.ContainsKey(vo.id) && vo.active)
        {
            territory = _territoryLookup[vo.id];
        
            // Store changes before updating
            int oldAllianceId = territory.metaData.allianceId;

            // Captured before UpdateState overwrites the metadata, like the old alliance id above;
            // both decide whether a log line is written.
            bool alertChange = territory.metaData.alertMode != vo.alertMode;

            // Update
            territory.UpdateState(vo);

            // This need only happen the territory can see a change in another territory - because territories are connected both
            // ways the TVO will update everything as normal, but with all other territories being unchanged there's no point in
            // going through the process - this is a massive performance saving for single alliance changes
            if (updateConnections)
            {
                territory.UpdateConnected();
            }

            // Calculate changes
            int newAllianceId = vo.allianceId;
            bool allianceChange = oldAllianceId != newAllianceId;

            // Update alliance stuff
            if (allianceChange)
            {
                // Alliances hidden from territory control have no entry in the alliance lookup
                // and are skipped.
                TerritoryAllianceDetails oldAlliance;
                TerritoryAllianceDetails newAlliance;
                _allianceLookup.TryGetValue(oldAllianceId, out oldAlliance);
                _allianceLookup.TryGetValue(newAllianceId, out newAlliance);

                // Example: a 5-point territory moving from alliance 1 to alliance 2 takes 5 points
                // and one territory from 1 and gives them to 2. A side with no summary entry is
                // skipped.
                int scorePoints = territory.metaData.scorePoints;

                if (oldAlliance != null)
                {
                    oldAlliance.AdjustScore(-scorePoints, true);
                    oldAlliance.AdjustCount(-1, true);
                }

                if (newAlliance != null)
                {
                    newAlliance.AdjustScore(scorePoints, true);
                    newAlliance.AdjustCount(1, true);
                }
            }

            // Update logs
            if (allianceChange || alertChange)
            {
                // A line is logged when the owner changes or alert mode flips. AddUpdateLog picks
                // the message from the new state.
                AddUpdateLog(territory, oldAllianceId);
            }
        }
        else
        {
            // Reached for new ids and for every inactive record; an inactive record removes the
            // territory if it is known.
            territory = CreateTerritory(vo);

            // Inactive records are excluded here because CreateTerritory returns the already
            // destroyed territory for them.
            if (territory != null && vo.active)
            {
                // Connect to other territories - as new territory we won't need to update existing ones
                // due to the nature of the action that causes new territories to appear
                territory.Connect(_territoryLookup.Values);
                territory.OnAllConnected();
            }
        }

        // Update refresh
        if (territory != null && vo.active && GameManager.GetTime() < territory.NextRefreshTime)
        {
            // Newly created or updated territories with a future NextRefreshTime join the poll
            // list.
            _refreshList.Add(territory);
        }
    }

    /// <summary>
    /// checkForUpdate is true when Open did not just refresh. In that case the refresh timer
    /// resumes relative to _lastRefreshTime instead of waiting a full interval.
    /// </summary>
    void StartUpdater(bool checkForUpdate)
    {
        // Start player count updater - this is a cheap client side only update
        if (_updater == null)
        {
            // Names are redrawn once immediately, even when no repeating timer is started.
            if (updateInterval > 0)
            {
                _updater = new Timer(updateInterval, -1, OnTimerUpdate, TimerType.FIXED);
            }

            OnTimerUpdate();
        }

        // Start service refresh timer
        if (_refreshTimer == null)
        {
            if (refreshInterval > 0)
            {
                float timerInterval = refreshInterval;

                // Example: with refreshInterval 60 and the last refresh 45 ago, the timer is
                // delayed by 15 before repeating every 60. If 60 or more have passed, a refresh
                // runs now and the delay is a full interval.
                if (checkForUpdate)
                {
                    // Calculate nearest point of old timer interval
                    float timeSince = GameManager.GetTime() - _lastRefreshTime;

                    if (timeSince < refreshInterval)
                    {
                        timerInterval = refreshInterval - timeSince;
                    }
                    else
                    {
                        OnRefreshTimer();
                    }
                }

                _refreshTimer = new Timer(refreshInterval, -1, OnRefreshTimer, TimerType.FIXED);
                _refreshTimer.Delay(timerInterval);
            }
            else
            {
                // With no interval, one refresh runs immediately and _refreshTimer stays null, so
                // this branch runs again on the next Open.
                OnRefreshTimer();
            }
        }
    }

    /// <summary>
    /// Called from Close. Nulling both timers lets StartUpdater create fresh ones on the next Open.
    /// </summary>
    void ClearUpdater()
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

    void OnTimerUpdate()
    {
        if (showCooldownTime)
        {
            foreach (Territory t in _territoryLookup.Values)
            {
                t.UpdateName();
            }
        }
    }

    /// <summary>
    /// Clears the poll list and marks a refresh as outstanding before requesting. UpdateMap then
    /// drops smaller batches until the reply arrives, and the reply refills the list.
    /// </summary>
    void OnRefreshTimer()
    {
        _refreshList.Clear();
        _refreshInProgrogress = true;

        RefreshList(fullUpdateOnInterval);
    }

    /// <summary>
    /// Sorts entries by descending score and moves only those whose sibling index differs.
    /// List.Sort is unstable, so alliances with equal scores have no fixed order.
    /// </summary>
    void PostScoreUpdate()
    {
        // Reorder summary
        List<TerritoryAllianceDetails> sorter = new List<TerritoryAllianceDetails>(_allianceLookup.Values);
        
        sorter.Sort((a, b) =>
        {
            // Negating the comparison makes the sort descending, so the highest score gets sibling
            // index 0.
            return a.Score.CompareTo(b.Score) * -1;
        });

        bool posChange = false;
        int index = 0;

        foreach (TerritoryAllianceDetails alliance in sorter)
        {
            if (alliance.transform.GetSiblingIndex() != index)
            {
                alliance.transform.SetSiblingIndex(index);
                posChange = true;
            }

            ++index;
        }

        // Force layout update if necessary
        if (posChange)
        {
            // Turning the layout group off and on makes it lay out the reordered children again.
            summaryContainer.enabled = false;
            summaryContainer.enabled = true;
        }

        // Update local text
        SetScoreText();
    }

    /// <summary>
    /// Shows the local alliance's score, or empty text when that alliance has no summary entry.
    /// </summary>
    void SetScoreText()
    {
        // Update local text
        int localId = PlayerManager.GetLocalAllianceId();

        if (_allianceLookup.ContainsKey(localId))
        {
            TerritoryAllianceDetails alliance = _allianceLookup[localId];
            Langify(allianceScore, alliance.Score.ToString(), true);
        }
        else
        {
            Langify(allianceScore, string.Empty, true);
        }
    }

    /// <summary>
    /// Walks _refreshList backwards each frame so RemoveAt does not skip entries. Every territory
    /// whose NextRefreshTime has passed goes into one batched request.
    /// </summary>
    void Update()
    {
        // Check refresh list
        int time = GameManager.GetTime();
        int i = _refreshList.Count;

        Territory t;
        List<string> refreshIds = new List<string>();

        while (i-- > 0)
        {
            t = _refreshList[i];

            if (t.NextRefreshTime < time)
            {
                _refreshList.RemoveAt(i);
                refreshIds.Add(t.metaData.id);
            }
        }

        if (refreshIds.Count > 0)
        {
            // No request is sent on frames where nothing is due.
            ActionManager.DoRequestGetTerritoryData(refreshIds);
        }
    }

    /// <summary>
    /// Picks the message from the state after the update. Alert mode gives an attack line, an
    /// unchanged owner gives a defend line, and anything else gives a victory line naming the new
    /// and old owners.
    /// </summary>
    void AddUpdateLog(Territory t, int previousOwner)
    {
        if (updateLogText == null)
        {
            return;
        }

        AllianceInfo oldOwner = InterfaceController.GetAllainceData(previousOwner);

        // Alert
        if (t.metaData.alertMode)
        {
            AddAttackLog(t.name, oldOwner);
        }
        else if (t.metaData.allianceId == previousOwner)
        {
            AddDefendLog(t.name, oldOwner);
        }
        else
        {
            AllianceInfo winAlliance = InterfaceController.GetAllainceData(t.metaData.allianceId);
            AddVictoryLog(t.name, winAlliance, oldOwner);
        }
    }

    /// <summary>
    /// Appends one line prefixed with "&gt; ", separated by a newline from any existing text. Lines
    /// are only ever added.
    /// </summary>
    void AddUpdateLog(string text)
    {
        string content = updateLogText.text;

        if (!string.IsNullOrEmpty(content))
        {
            content += "\n";
        }

        updateLogText.text = content + "> " + text;
    }

    /// <summary>
    /// Fills %t with the territory name and %c with the owner's colour as hex digits.
    /// </summary>
    void AddAttackLog(string name, AllianceInfo owner)
    {
        string str = L.S("territoryAttacked");
        str = str.Replace("%t", name);
        str = str.Replace("%c", GetHexColour(owner.colour));

        AddUpdateLog(str);
    }

    /// <summary>
    /// %t, %a and %b take the territory, winner and loser names; %c1 and %c2 take the winner's and
    /// loser's hex colours.
    /// </summary>
    void AddVictoryLog(string name, AllianceInfo winners, AllianceInfo losers)
    {
        string str = L.S("territoryLost");
        str = str.Replace("%t", name).Replace("%a", winners.Name).Replace("%b", losers.Name);
        str = str.Replace("%c1", GetHexColour(winners.colour)).Replace("%c2", GetHexColour(losers.colour));

        AddUpdateLog(str);
    }

    void AddDefendLog(string name, AllianceInfo winners)
    {
        string str = L.S("territoryDefended");
        str = str.Replace("%t", name).Replace("%a", winners.Name);
        str = str.Replace("%c", GetHexColour(winners.colour));

        AddUpdateLog(str);
    }

    /// <summary>
    /// Floors each channel times 255 and writes it as two uppercase hex digits, ignoring alpha. For
    /// example, (1, 0.5, 0) gives 255, 127, 0, which becomes FF7F00.
    /// </summary>
    string GetHexColour(Color colour)
    {
        int r = Mathf.FloorToInt(colour.r * 255);
        int g = Mathf.FloorToInt(colour.g * 255);
        int b = Mathf.FloorToInt(colour.b * 255);

        string hexR = r.ToString("X2");
        string hexG = g.ToString("X2");
        string hexB = b.ToString("X2");

        string hexCol = hexR + hexG + hexB;

        return hexCol;
    }

    /// <summary>
    /// Hooks the gestures, optionally refreshes, starts the timers, then fills the header for the
    /// local alliance.
    /// </summary>
    public override void Open()
    {
        base.Open();

        scrollPanel.enabled = true;

        // Hook into gestures
        EasyTouch.On_TouchStart += OnZoomEnabled;
        EasyTouch.On_TouchUp += OnZoomEnabled;

        EasyTouch.On_PinchIn += OnZoomOut;
        EasyTouch.On_PinchOut += OnZoomIn;

        if (updateOnOpen)
        {
            RefreshList(fullUpdateOnOpen);
        }

        // When Open has just refreshed, the refresh timer starts with a full interval; otherwise
        // it picks up from the last refresh time.
        StartUpdater(!updateOnOpen);

        // Set header strings
        int allianceId = PlayerManager.GetLocalAllianceId();
        AllianceInfo info = InterfaceController.GetAllainceData(allianceId);
        Langify(allianceName, info.Name, true);
        allianceImage.sprite = info.smallImage;

        SetScoreText();

        // Update local alliance
        if (_lastAllianceId != allianceId)
        {
            _lastAllianceId = allianceId;

            // Territory states are recomputed only once the map exists and no refresh is
            // outstanding.
            if (_initialised && !_refreshInProgrogress)
            {
                foreach (Territory t in _territoryLookup.Values)
                {
                    t.UpdateState();
                }
            }
        }
    }

    /// <summary>
    /// Unhooks the same handlers Open added and stops both timers before the base class closes.
    /// </summary>
    public override void Close()
    {
        // Unhook gestures
        EasyTouch.On_TouchStart -= OnZoomEnabled;
        EasyTouch.On_TouchUp -= OnZoomEnabled;

        EasyTouch.On_PinchIn -= OnZoomOut;
        EasyTouch.On_PinchOut -= OnZoomIn;

        ClearUpdater();

        base.Close();
    }

    /// <summary>
    /// A full update, or any request made before the map exists, asks for the whole list and
    /// expects _numTerritories records. Otherwise only territories that are attackable, defendable
    /// or cooling down are requested, and their count becomes _refreshCount.
    /// </summary>
    void RefreshList(bool fullUpdate)
    {
        if (!_initialised || fullUpdate)
        {
            _refreshCount = _numTerritories;
            ActionManager.DoRequestGetTerritoryList();
        }
        else
        {
            // Update player counts for on-screen territories
            List<string> refreshIds = new List<string>();

            foreach (Territory t in _territoryLookup.Values)
            {
                if (t.IsAttackable || t.IsDefendable || t.IsCoolingDown)
                {
                    refreshIds.Add(t.metaData.id);
                }
            }

            // If no territory qualifies, _refreshCount is 0, so the next batch of any size ends
            // the refresh.
            _refreshCount = refreshIds.Count;
            ActionManager.DoRequestGetTerritoryData(refreshIds);
        }
    }
}
