/*
 * Drives the battle screen: a singleplayer campaign map, browsed zone by zone and mission by
 * mission, next to a list of multiplayer targets. Open takes either the walkthrough path or the
 * normal path. The normal path runs UpdateAreaLocks, which locks or unlocks each marker in the
 * active zone, sets _previousZoneCompleted and selects a mission through SetActiveMap.
 * SetActiveMap and the mission buttons read _activeZoneIndex and _activeMapIndex, so SetActiveZone
 * must set the zone before a mission is chosen. The target list is rebuilt by Refresh when the
 * scenario event reports an updated attack list, and a timer created in Open and removed in Close
 * keeps requesting targets while the dialog is open.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;

using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

using L = com.raldaRex.dv8.game.L;

public class DialogBattle : DialogBaseUI
{

    [Header("Prefabs")]
    public BattleListItem prefabListItem;
    public BattleMissionMarker prefabMissionMarker;

    [Header("References")]
    public BattleZoneHolder[] zoneHolders;
    public ZoneIdController zoneController;
    public GameObject walkthroughBase;
    public LayoutGroup battleTargetGrid;
    public Text missionTitle;
    public Text missionDesc;
    public Text xpText;
    public Text cashText;
    public Text coinsText;
    public Text hardwareText;
    public Button missionStart;
    public Button missionNext;
    public Button missionPrev;
    public Button zoneNext;
    public Button zonePrev;
    public Text zoneTitle;
    public Text battleMatchCost;

    [Header("Territory Control")]
    public Text tcButtonText;
    public Button tcButton;

    /// <summary>
    /// Time.time before which zone switching is ignored. Both zone buttons share it, so one switch
    /// blocks either direction for one second.
    /// </summary>
    private float _nextCanSwitchZone;
    /// <summary>
    /// Rows currently in the target grid. Refresh destroys and replaces all of them, so no row
    /// outlives a refresh.
    /// </summary>
    private List<BattleListItem> _battleTargets;
    /// <summary>
    /// Created in Awake only when walkthroughBase is assigned, and null otherwise.
    /// </summary>
    private BattleMissionMarker _walkthroughMarker;
    /// <summary>
    /// Marker selected by the last SetActiveMap call; it is deselected at the start of the next
    /// call.
    /// </summary>
    private BattleMissionMarker _currentMarker;
    private CampaignMapVO _activeMap;
    private CampaignZoneVO _activeZone;
    /// <summary>
    /// Set by UpdateAreaLocks. While it is false, SetActiveMap leaves the mission panel unchanged.
    /// </summary>
    private bool _previousZoneCompleted;
    private int _activeMapIndex;
    /// <summary>
    /// Index of the mission that UpdateAreaLocks picked, or -1 when it found none.
    /// </summary>
    private int _latestUnlockedMapIndex;
    private int _activeZoneIndex;
    private Timer _updater;
    private Timer zoneShowTimer;

    /// <summary>
    /// Shows the mission's title, description and rewards and selects its marker in the active
    /// zone; index is the mission's position in that zone's areaList. The old marker is deselected
    /// before the _previousZoneCompleted check, so when the check fails no marker stays selected.
    /// </summary>
    public void SetActiveMap(int index, CampaignMapVO vo)
    {
        if (_currentMarker != null)
        {
            _currentMarker.SetSelected(false);
        }

        if (!_previousZoneCompleted)
        {
            DBG.Log("DialogBattle::SetActiveMap", "Previous zone was not completed, not setting active map for this zone.");
            return;
        }

        // Set mission data
        string point = Regex.Unescape(L.S("bulletPoint"));
        // Description markup is expanded in this order: [br] becomes a line break, [bp] a bullet,
        // [*] a new bulleted line, and [StartList]...[EndList] a bulleted run after a blank line,
        // wrapped in a rich-text color tag. For example, "Win[*]Fast" becomes "Win", a line break,
        // then the bullet, a space and "Fast".
        string txt = L.S(vo.fileName + "_desc");
        txt = txt.Replace("[br]", "\n");
        txt = txt.Replace("[bp]", point);
        txt = txt.Replace("[*]", "\n" + point + " ");
        txt = txt.Replace("[StartList]", "\n\n<color=#ffc963>" + point + " ");
        txt = txt.Replace("[EndList]", "</color>");
        missionTitle.text = L.S(vo.fileName + "_title");
        missionDesc.text = txt;
        xpText.text = vo.rewardXp.ToString();
        cashText.text = vo.rewardCash.ToString();
        coinsText.text = vo.rewardCoins.ToString();
        hardwareText.text = "N/A";

        // Update the marker
        _activeMap = vo;
        // _activeZoneIndex picks the holder, so the zone must already be set.
        _currentMarker = zoneHolders[_activeZoneIndex].areaList[index].GetMarker();
        _currentMarker.SetSelected(true);
    }

    /// <summary>
    /// Returns the holder after the active one, or null when the active zone is the last entry in
    /// zoneHolders.
    /// </summary>
    public BattleZoneHolder GetNextZone()
    {
        // Get current mission data
        int next = _activeZoneIndex + 1;
        if (next > zoneHolders.Length - 1)
        {
            // No more data
            return null;
        }
        return zoneHolders[next];
    }

    /// <summary>
    /// Returns the holder before the active one, or null when the active zone is the first.
    /// </summary>
    public BattleZoneHolder GetPrevZone()
    {
        // Get current mission data
        int prev = _activeZoneIndex - 1;
        if (prev < 0)
        {
            // No more data
            return null;
        }
        return zoneHolders[prev];
    }

    public void SetZoneIndex(int index)
    {
        zoneHolders[index].SetFirstActive();
    }

    /// <summary>
    /// Makes the zone at index the only visible holder and shows the previous and next zone buttons
    /// except at the first zone or the last counted zone. It then recomputes locks and the selected
    /// mission for that zone.
    /// </summary>
    public void SetActiveZone(int index, CampaignZoneVO vo)
    {
        // Set zone data
        zoneTitle.text = L.S(vo.name + "_name");

        // Update the markers in this zone
        _activeZone = vo;
        _activeZoneIndex = index;
        foreach (var holders in zoneHolders)
        {
            holders.gameObject.SetActive(false);
        }
        zoneHolders[index].gameObject.SetActive(true);

        // Hide prev button if this is the first zone
        if (index == 0)
        {
            zonePrev.gameObject.SetActive(false);
        }
        else
        {
            zonePrev.gameObject.SetActive(true);
        }

        // Hide next button if this is the last zone
        if (index == GameSettings.Read.singleplayerZones - 1)
        {
            zoneNext.gameObject.SetActive(false);
        }
        else
        {
            zoneNext.gameObject.SetActive(true);
        }

        UpdateAreaLocks();
    }

    /// <summary>
    /// Rebuilds the target grid from vo.targets, with online players first and then by
    /// totalScorePoints from highest to lowest. For example, an online player with 50 points comes
    /// before an offline one with 900, and between two online players, 300 points comes before 100.
    /// </summary>
    public void Refresh(AttackListVO vo)
    {
        // Kill all old entries
        foreach (var oldItem in _battleTargets)
        {
            Destroy(oldItem.gameObject);
        }
        _battleTargets.Clear();

        // Sorting this copy leaves the order of vo.targets itself untouched.
        var sortedTargets = new List<AttackListPlayerInfoVO>();
        foreach (var target in vo.targets)
        {
            sortedTargets.Add(target);
        }

        sortedTargets.Sort((a, b) =>
        {
            if (a.isOnline && !b.isOnline)
            {
                // online
                return -1;
            }
            else if (!a.isOnline && b.isOnline)
            {
                // online
                return 1;
            }
            else
            {
                // score
                if (a.totalScorePoints == b.totalScorePoints)
                {
                    // Equal scores return 0, and List.Sort is not stable, so entries with equal
                    // scores may come out in any order.
                    return 0;
                }
                else if (a.totalScorePoints < b.totalScorePoints)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
        });

        // Setup the new ones
        var t = battleTargetGrid.transform;
        foreach (var target in sortedTargets)
        {
            var listed = Instantiate(prefabListItem);
            listed.SetData(target);
            // Passing false keeps the prefab's local layout rather than its world position, so the
            // grid can place the row.
            listed.transform.SetParent(t, false);
            _battleTargets.Add(listed);
        }
    }

    /// <summary>
    /// Hooks up the buttons and localized labels, hides the dialog until Open, and subscribes to
    /// scenario events for the life of the object.
    /// </summary>
    public void Awake()
    {
        _battleTargets = new List<BattleListItem>();

        var closeButton = this.Find<Button>("bg/topbar/closeButton");
        UIManager.SetOnClick("closeBattleButton", closeButton, (Button button) =>
        {
            Close();
        });

        var findMatchButton = this.Find<Button>("bg/ScreenHalves/MultiplayerTargets/findAMatchPanel/findMatchButton");

        Langify("bg/topbar/displayTxt", "uiBattleText");
        Langify("bg/ScreenHalves/MultiplayerTargets/realtimeBattleTitle/displayTxt", "uiBattleRealTimeTargets");
        Langify("bg/ScreenHalves/Singleplayer/title/displayTxt", "uiBattleSingleplayer");

        gameObject.SetActive(false);

        EventManager.event_ScenarioEvent += OnScenarioEvent;

        UIManager.SetOnClick(zoneNext, OnNextZone);
        UIManager.SetOnClick(zonePrev, OnPrevZone);
        UIManager.SetOnClick(missionNext, OnNextMission);
        UIManager.SetOnClick(missionPrev, OnPrevMission);
        UIManager.SetOnClick("StartSingleplayerMission", missionStart, OnStartMission);
        UIManager.SetOnClick("bestMatchButton", findMatchButton, OnBestMatch);

        // tcButton is optional. Without it, the territory control handler is never attached.
        if (tcButton != null)
        {
            UIManager.SetOnClick("TCBattleButton", tcButton, OnOpenTerritoryControl);
        }

        // All MapSelect holders should be closed
        SetCloseDetector();

        // Show this object on the map or not
        if (walkthroughBase != null)
        {
            // The walkthrough marker opens the start-mission dialog with a map built here rather
            // than taken from campaign data; the map carries only a file name and an XP reward.
            _walkthroughMarker = Instantiate(prefabMissionMarker);
            _walkthroughMarker.transform.SetParent(walkthroughBase.transform, false);
            _walkthroughMarker.SetName("SCARAB'S BASE");
            _walkthroughMarker.SetOnClick(() =>
            {
                DialogStartMission.Show(new CampaignMapVO()
                {
                    fileName = "walkthroughBase",
                    rewardXp = 1000,
                });
            }, "WalkthroughBase");
        }
    }

    /// <summary>
    /// Timer callback started in Open; it requests the attack targets again.
    /// </summary>
    private void OnUpdate()
    {
        ActionManager.DoRequestGetAttackTargets();
    }

    /// <summary>
    /// Moves to the next mission in the active zone only when that map exists and is unlocked. A
    /// missing or locked map leaves the index as it is.
    /// </summary>
    private void OnNextMission(Button button)
    {
        BattleZoneHolder holder = zoneHolders[_activeZoneIndex];
        CampaignMapVO map = holder.GetMap(_activeMapIndex + 1);
        if (map != null&&GameManager.IsCampaignMapUnlocked(map.id))
        {
            _activeMapIndex++;
            SetActiveMap(_activeMapIndex, map);
        }
    }

    private void OnPrevMission(Button button)
    {
        BattleZoneHolder holder = zoneHolders[_activeZoneIndex];
        CampaignMapVO map = holder.GetMap(_activeMapIndex - 1);
        if (map != null&&GameManager.IsCampaignMapUnlocked(map.id))
        {
            _activeMapIndex--;
            SetActiveMap(_activeMapIndex, map);
        }
    }

    /// <summary>
    /// Loads the mission's campaign map by file name, then closes this dialog.
    /// </summary>
    public void DoStartMission(CampaignMapVO mission)
    {
        MapManager.LoadCampaignMap(mission.fileName);
        Close();
    }

    private void OnStartMission(Button button)
    {
        DialogStartMission.Show(_activeMap);
    }

    /// <summary>
    /// When ShouldDisableShield returns true, the dialog closes. The callback handed to it
    /// re-enters OnBestMatch when called. Otherwise the best-match request is sent and the next
    /// match id is set to 1.
    /// </summary>
    private void OnBestMatch(Button button)
    {
        // Simple path
        if (GameManager.ShouldDisableShield((success, vo) => {
            OnBestMatch(button);
        }))
        {
            Close();
            return;
        }

        GameManager.Server.DoRequestGetBestMatch();
        GameManager.Schema.SetNextMatchId(1);
    }

    private void OnOpenTerritoryControl(Button button)
    {
        GameManager.UI.ShowTerritoryControl(true);
    }

    /// <summary>
    /// Ignored during the one-second cooldown, and also when there is no next zone or that zone has
    /// no available map. The switch itself is left to zoneController.
    /// </summary>
    private void OnNextZone(Button button)
    {
        if (Time.time < _nextCanSwitchZone)
        {
            return;
        }

        var next = GetNextZone();
        if (next != null && next.HasAvailableMap())
        {
            _nextCanSwitchZone = Time.time + 1;
            zoneController.NextZone();
        }
    }

    private void OnPrevZone(Button button)
    {
        if (Time.time < _nextCanSwitchZone)
        {
            return;
        }

        var prev = GetPrevZone();
        if (prev != null&& prev.HasAvailableMap())
        {
            _nextCanSwitchZone = Time.time + 1;
            zoneController.PrevZone();
        }
    }

    /// <summary>
    /// An updated attack list rebuilds the target grid. A data refresh updates each holder with its
    /// own index and then has zone 0 set its first entry active.
    /// </summary>
    private void OnScenarioEvent(string id, object data = null)
    {
        if (id == EventManager.ATTACK_LIST_UPDATED)
        {
            Refresh(GameManager.GetAttackList());
        }

        if (id == EventManager.FINISH_MAP_TRANSITION)
        {
        }

        if (id == EventManager.REFRESH_DATA)
        {
            for (int i = 0; i < zoneHolders.Length; i++)
            {
                zoneHolders[i].UpdateStatus(i);
            }
            zoneHolders[0].SetFirstActive();
        }
    }

    /// <summary>
    /// Walkthrough path of Open: every mission marker in the active zone is deselected and locked,
    /// the mission panel is blanked, and only the walkthrough marker is unlocked and selected.
    /// </summary>
    private void DoWalkthroughOpen()
    {
        var holder = zoneHolders[_activeZoneIndex];

        // All normal mission markers are locked and deactivated
        foreach (var area in holder.areaList)
        {
            var marker = area.GetMarker();
            marker.SetSelected(false);
            marker.Lock();
        }

        // Hide UI text and such
        missionTitle.text = L.S("");
        missionDesc.text = L.S("");
        xpText.text = "0";
        cashText.text = "0";
        coinsText.text = "0";
        hardwareText.text = "N/A";

        _walkthroughMarker.Unlock();
        _walkthroughMarker.SetSelected(true);
    }

    /// <summary>
    /// Recomputes the active zone's markers. If the last area of the previous zone holds an
    /// incomplete map, every map in this zone is locked and no mission is selected. Otherwise
    /// unlocked maps are unlocked, the rest are locked, and the selected mission is the
    /// highest-indexed unlocked map that is not yet complete.
    /// </summary>
    private void UpdateAreaLocks()
    {
        var holder = zoneHolders[_activeZoneIndex];

        // Use these so we can set the active mission to be the first one that isn't yet completed
        _latestUnlockedMapIndex = -1;
        // Starts true so the first zone, which has no predecessor, is never blocked.
        _previousZoneCompleted = true;

        // If this is NOT the first zone, we must check if we should alter our completed/unlock statuses
        if (_activeZoneIndex > 0)
        {
            var prevZone = zoneHolders[_activeZoneIndex - 1];

            // Get the last area in the previous zone
            if (prevZone.areaList.Length > 0)
            {
                var area = prevZone.areaList[prevZone.areaList.Length - 1];
                if (!GameManager.IsCampaignMapComplete(area.GetMap().id))
                {
                    _previousZoneCompleted = false;
                }
            }
        }

        // Update all areas to display their marker locked/completed/full
        for (int i = 0; i < holder.areaList.Length; i++)
        {
            var area = holder.areaList[i];

            // We only care about areas that have a map assigned to it
            // Non-active areas will simply be hidden
            var vo = area.GetMap();
            if (vo == null)
            {
                continue;
            }

            // Set this marker up, first check if the map has been un'locked', this is set by the battle screen update
            string mapId = vo.id;

            if (!_previousZoneCompleted)
            {
                // Previous zone is NOT complete, we must lock this one too
                area.GetMarker().Lock();
                continue;
            }

            // Previous zone IS complete, check this specific map
            if (GameManager.IsCampaignMapUnlocked(mapId))
            {
                if (!GameManager.IsCampaignMapComplete(mapId))
                {
                    // Later matches overwrite earlier ones. For example, if map 0 is complete, map
                    // 1 is unlocked but incomplete and map 2 is locked, the result is 1. If map 2
                    // were also unlocked and incomplete, the result would be 2.
                    _latestUnlockedMapIndex = i;
                }

                area.GetMarker().Unlock();
                continue;
            }

            area.GetMarker().Lock();
        }

        if (!_previousZoneCompleted)
        {
            DBG.Log("DialogBattle::UpdateAreaLocks", "All missions in this zone are locked (previous zone is not completed!");
            return;
        }

        // -1 here means every unlocked map is complete, so the current selection is kept.
        if (_latestUnlockedMapIndex == -1)
        {
            DBG.Log("DialogBattle::UpdateAreaLocks", "All maps in this zone have been completed!");
            return;
        }

        // The active one will be the first in the list that has NOT been completed yet
        var latest = holder.GetMap(_latestUnlockedMapIndex);
        if (latest != null)
        {
            _activeMapIndex = _latestUnlockedMapIndex;
            SetActiveMap(_activeMapIndex, latest);
        } else
        {
            DBG.Error("DialogBattle::UpdateAreaLocks", "Unable to find an available singleplayer map to set as active!");
        }
    }

    /// <summary>
    /// True when every area that has a map has that map both unlocked and complete. Areas without a
    /// map are skipped, so a holder with no maps counts as completed.
    /// </summary>
    private bool HasCompletedZone(BattleZoneHolder holder)
    {
        // All areas must be unlocked and complete
        for (int i = 0; i < holder.areaList.Length; i++)
        {
            var area = holder.areaList[i];
            var vo = area.GetMap();

            // We only care about areas that have a map assigned to it
            // Non-active areas will simply be hidden
            if (vo == null)
            {
                continue;
            }

            var mapId = vo.id;

            // Not unlocked + not complete = not, the zone is not complete
            if (!GameManager.IsCampaignMapUnlocked(mapId) || !GameManager.IsCampaignMapComplete(mapId))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Returns the first zone that is not completed, clamped to singleplayerZones - 1. For example,
    /// with five holders, singleplayerZones 3 and zones 0 to 3 completed, the first incomplete zone
    /// is 4 and the result is 2. When every zone is complete, the last holder's index is used,
    /// clamped the same way.
    /// </summary>
    private int GetLatestZoneIndex()
    {
        for (int zoneIndex = 0; zoneIndex < zoneHolders.Length; zoneIndex++)
        {
            // Not beaten this zone
            if (!HasCompletedZone(zoneHolders[zoneIndex]))
            {
                return Mathf.Min(zoneIndex, GameSettings.Read.singleplayerZones - 1);
            }
        }

        // All zones completed, use last
        return Mathf.Min(zoneHolders.Length - 1, GameSettings.Read.singleplayerZones - 1);
    }

    /// <summary>
    /// Normal path of Open: disables the walkthrough marker, moves to the latest zone once a zone
    /// has been set, recomputes locks, and resets the target grid's vertical offset.
    /// </summary>
    private void DoNormalOpen()
    {
        if (_walkthroughMarker != null)
        {
            _walkthroughMarker.Disable();
        }

        // _activeZone stays null until SetActiveZone has run, so on the first open the zone is not
        // moved here.
        if (_activeZone != null)
        {
            zoneController.SetZone(GetLatestZoneIndex() + 1);
        }

        UpdateAreaLocks();

        RectTransform rect = battleTargetGrid.GetComponent<RectTransform>();
        Vector2 pos = rect.anchoredPosition;
        pos.y = 0f;
        rect.anchoredPosition = pos;
    }

    /// <summary>
    /// Announces the opening, warns on high latency, requests attack targets, fills the
    /// singleplayer side by the walkthrough or normal path, and then shows the dialog. base.Open
    /// runs last so everything is set before the dialog appears.
    /// </summary>
    public override void Open()
    {
        EventManager.OnScenarioEvent(EventManager.DIALOG_BATTLE_OPENED);

        GameAdvisor.RightAdvisor("TargetHint");
        if (GameManager.Latency > GameSettings.Latency.stageThree)
        {
            GameManager.UI.PopupLowPing();
        }

        ActionManager.DoRequestGetAttackTargets();

        if (Walkthrough.IsWalkthroughBaseAvailable)
        {
            DoWalkthroughOpen();
        }
        else
        {
            DoNormalOpen();
        }

        battleMatchCost.text = GameManager.GetBattleCost().amount.ToString();

        GameManager.HideCamera();

        if (tcButton != null)
        {
            tcButton.interactable = GameManager.TerritoryControl.IsAvaialble;
        }

        // Keeps a second Open without a Close from creating a second timer.
        if (_updater == null)
        {
            _updater = new Timer(10, 0, OnUpdate);
        }

        base.Open();
    }

    /// <summary>
    /// Removes the update timer and nulls it, so no target requests run while the dialog is closed
    /// and the next Open creates a fresh timer.
    /// </summary>
    public override void Close()
    {
        if (_updater != null)
        {
            _updater.Remove();
            _updater = null;
        }

        base.Close();
    }
}
