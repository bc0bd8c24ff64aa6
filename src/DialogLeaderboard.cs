/*
 * Leaderboard popup with a player tab and a clan tab. Switching tabs resets the page, toggles the
 * tab visuals and details panels, clears the old rows and sends a request: player data goes
 * through ActionManager, clan data through GameManager.Clans. Results arrive through events
 * subscribed in Open and removed in Close. Each result creates rows in the grid and fills a
 * separate row showing the user's own ranking. Player rows other than the local player's can visit
 * that player's map, and clan rows open clan info.
 */
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using System.Collections.Generic;

public class DialogLeaderboard : DialogBaseUI
{
    [Header("Data")]
    public int numPlayersPerPage;
    public int numClansPerPage;

    public float refreshInterval;

    [Header("Dialog Components")]
    public Text titleText;
    public Button closeButton;
    public Button googlePlayButton;
    public LayoutGroup itemGrid;

    [Header("Prefabs")] 
    public PlayerLeaderboardItem prefabPlayerItem;
    public ClanLeaderboardItem prefabClanItem;

    [Header("Ranking Colours")]
    public Color firstPlaceColour;
    public Color secondPlaceColour;
    public Color thirdPlaceColour;

    [Header("Tabs / Details")] 
    public ButtonToggle playerTab;
    public GameObject playerDetails;
    public PlayerLeaderboardItem userRanking;

    [Space(5)] 
    public ButtonToggle clanTab;
    public GameObject clanDetails;
    public ClanLeaderboardItem clanRanking;

    private int _currentPage;
    /// <summary>
    /// The Time.time value after which SetStartingPage refreshes without being forced.
    /// </summary>
    private float _nextUpdateTime;

    private LeaderboardType _currentTab;
    /// <summary>
    /// Rows for the current results. GetLeaderboardData replaces the list with a new one on each
    /// request.
    /// </summary>
    private List<LeaderboardItemBase> _items;

    #region " Unity Code "
    
    public void Awake()
    {
        gameObject.SetActive(false);
        Langify(titleText, "uiLeaderboardDialog");

        // Set to EMPTY so the first SetLeaderboardTab call is never skipped as a repeat of the
        // current tab.
        _currentTab = LeaderboardType.EMPTY;
        SetButtons();

        SetCloseDetector();
    }

    private void SetButtons()
    {
        if(closeButton != null) 
        {
            UIManager.SetOnClick(closeButton, (cls) =>
                                              {
                                                  Close();
                                              });
        }

        if (googlePlayButton != null)
        {
            UIManager.SetOnClick(googlePlayButton, 
                                 (obj) =>
                                 {
                                     GameManager.Google.ShowLeaderboard();
                                 });
        }

        if(playerTab != null) 
        {
            UIManager.SetOnClick(playerTab.offState, 
                                 (obj) =>
                                 {
                                     SetLeaderboardTab(LeaderboardType.All);
                                 });
        }

        if(clanTab != null)
        {
            UIManager.SetOnClick(clanTab.offState, 
                                 (obj) =>
                                 {
                                     SetLeaderboardTab(LeaderboardType.Clan);
                                 });
        }
    }
    #endregion

    private void SetLeaderboardTab(LeaderboardType type)
    { 
        // Selecting the active tab again does nothing and sends no request.
        if (_currentTab == type)
        {
            return;
        }

        _currentTab = type;
        _currentPage = 0;

        switch (type)
        { 
            case LeaderboardType.All:
                if(playerTab != null) { playerTab.Toggle(true); }
                if(playerDetails != null) { playerDetails.SetActive(true); }

                if(clanTab != null) { clanTab.Toggle(false); }
                if(clanDetails != null) { clanDetails.SetActive(false); }
                break;
            case LeaderboardType.Clan:  
                if(playerTab != null) { playerTab.Toggle(false); }
                if(playerDetails != null) { playerDetails.SetActive(false); }
                     
                if(clanTab != null) { clanTab.Toggle(true); }
                if(clanDetails != null) { clanDetails.SetActive(true); }
                break;     
        }

        // Forced, so switching tabs always requests data regardless of refreshInterval.
        SetStartingPage(true);
    }

    private void SetStartingPage(bool forceChange = false)
    {
        // Example: with refreshInterval at 30 and a request at 100 seconds, unforced calls before
        // 130 seconds do nothing.
        if (forceChange || _nextUpdateTime < Time.time)
        {
            _nextUpdateTime = Time.time + refreshInterval;

            GetLeaderboardData(0);
        }
    }

    private void GetLeaderboardData(int pageChange)
    {
        RemoveItems();
        _items = new List<LeaderboardItemBase>();

        // Negative changes are clamped at page 0, so page 1 with -3 requests page 0; positive
        // changes are added unchanged. The clan request uses only numClansPerPage and ignores
        // pageRequested.
        int pageRequested = ((pageChange < 0) ? Mathf.Max(0, _currentPage + pageChange) : _currentPage + pageChange);

        if (_currentTab == LeaderboardType.Clan)
        {
            GameManager.Clans.GetLeaderboardData(string.Empty, numClansPerPage);
        }
        else
        {
            string leaderboardType;

            // Tabs other than Weekly and All send an empty type string.
            if (_currentTab == LeaderboardType.Weekly) { leaderboardType = "weekly"; }
            else if (_currentTab == LeaderboardType.All) { leaderboardType = "daily"; }
            else { leaderboardType = string.Empty; }

            ActionManager.DoRequestGetLeaderboardData(leaderboardType, pageRequested, numPlayersPerPage);
        }
    }

    private void RemoveItems()
    {
        userRanking.gameObject.SetActive(false);
        clanRanking.gameObject.SetActive(false);

        // The list is null before the first request. It is not cleared here because
        // GetLeaderboardData assigns a new list right after this call.
        if (_items == null) { return; }
        foreach (LeaderboardItemBase item in _items)
        {
            Destroy(item.gameObject);
        }
    }

    private void CreateLeaderboardItem(PlayerAttackInfoVO data)
    {
        PlayerLeaderboardItem item = this.GetGridComponent<PlayerLeaderboardItem>(prefabPlayerItem, itemGrid);
        _items.Add(item);

        // The local player's own row gets no visit button.
        if (PlayerManager.IsLocalPlayer(data.targetId))
        {
            item.interactiveArea.gameObject.SetActive(false);
        }
        else
        {
            UIManager.SetOnClick(item.interactiveArea, 
                                 (btn) =>
                                 {
                                     OnVisitButton(data);
                                 });
        }

        PopulateItem(item, data);
    }

    private void CreateLeaderboardItem(ClanVO data)
    {
        ClanLeaderboardItem item = this.GetGridComponent<ClanLeaderboardItem>(prefabClanItem, itemGrid);
        _items.Add(item);

        PopulateItem(item, data);
    }

    private void PopulateItem(PlayerLeaderboardItem item, PlayerAttackInfoVO data)
    {
        if (item == null) 
        { 
            return;
        }

        SetRankText(item, data.rank);

        Sprite allyImg = InterfaceController.GetSmallAllianceImage(data.allianceId);
        item.allianceIcon.sprite = allyImg;

        Langify(item.buttonText, "uiLeaderboardButtonVisit");
        Langify(item.scoreText, data.totalScorePoints.ToString(), true);

        string nameString = data.name; 
        // A player in the local alliance who is not the local player gets the localized ally
        // suffix.
        if (PlayerManager.GetLocalAllianceId() == data.allianceId &&
            PlayerManager.GetLocalPlayerId() != data.targetId)
        {
            nameString += " " + L.S("uiAppendAlly");
        }

        Langify(item.nameText, nameString, true);
    }

    private void PopulateItem(ClanLeaderboardItem item, ClanVO data)
    {
        if (item == null)
        {
            return;
        }

        if (item.interactiveArea != null)
        {
            UIManager.SetOnClick(item.interactiveArea, 
                                 (btn) =>
                                 {
                                     OnClanSelected(data);
                                 });
        }

        SetRankText(item, data.rank);

        Sprite allyImg = InterfaceController.GetSmallAllianceImage(data.allianceId);
        item.allianceIcon.sprite = allyImg;

        Sprite clanImg = InterfaceController.GetClanImage(data.icon);
        item.clanIcon.sprite = clanImg;

        Langify(item.nameText, data.name, true);
        Langify(item.scoreText, data.pointsTotal.ToString(), true);
        Langify(item.membersText, data.numMembers + "/" + data.maxMembers, true);
    }

    private void SetRankText(LeaderboardItemBase item, int rank)
    {
        item.rankText.text = rank.ToString();

        // Ranks 1 to 3 get the podium colours; any other rank leaves the text colour unchanged.
        switch (rank)
        {
            case 1:
                item.rankText.color = firstPlaceColour;
                break;

            case 2:
                item.rankText.color = secondPlaceColour;
                break;

            case 3:
                item.rankText.color = thirdPlaceColour;
                break;
        }
    }

    private void OnGetLeaderboardData(LeaderboardDataVO vo)
    {
        // The user's ranking row is reused rather than created, and is shown again after
        // RemoveItems hid it.
        userRanking.gameObject.SetActive(true);

        PopulateItem(userRanking, vo.rankingData);

        foreach (PlayerAttackInfoVO attackData in vo.data)
        {
            CreateLeaderboardItem(attackData);
        }
    }

    private void OnVisitButton(PlayerAttackInfoVO data)
    {
        // Rows without a target id do nothing. Otherwise the dialog closes, the next match id
        // resets to 0, and the target's map is joined.
        if (string.IsNullOrEmpty(data.targetId)) { return; }

        Close();

        GameManager.Schema.SetNextMatchId(0);
        ActionManager.StartJoinOtherMap(data.targetId, data.targetMapId, false, true);
    }

    private void OnGetClanLeaderboard(ClanVO[] list, int rank)
    {
        ClanVO userClan = GameManager.Clans.Current;
        // A missing current clan or a rank of 0 hides the user clan row. Otherwise the rank from
        // the response is written onto the current clan before the row is filled.
        if (userClan == null || rank == 0)
        {
            clanRanking.gameObject.SetActive(false);
        }
        else
        {
            clanRanking.gameObject.SetActive(true);
            userClan.rank = rank;

            PopulateItem(clanRanking, userClan);
        }

        foreach (ClanVO clan in list)
        {
            CreateLeaderboardItem(clan);
        }
    }

    private void OnClanSelected(ClanVO vo)
    {
        // Info is looked up again by id through GameManager.Clans, instead of using the row's data
        // as it is.
        vo = GameManager.Clans.GetClanInfo(vo.id);
        GameManager.UI.OpenClanInfoDialog(vo);
    }

    public override void Open()
    {
        base.Open();

        // Subscribed after base.Open and before the first tab request, so the request's results
        // are received.
        EventManager.event_GetLeaderboardData += OnGetLeaderboardData;
        GameManager.Clans.OnLeaderboardDataRecieved += OnGetClanLeaderboard;

        // Reset so that reopening on the All tab is not skipped by the same-tab check; each Open
        // therefore sends a fresh request.
        _currentTab = LeaderboardType.EMPTY;
        SetLeaderboardTab(LeaderboardType.All);
    }

    public override void Close()
    {
        // Unsubscribing here stops late responses from creating rows in a closed dialog.
        EventManager.event_GetLeaderboardData -= OnGetLeaderboardData;
        GameManager.Clans.OnLeaderboardDataRecieved -= OnGetClanLeaderboard;

        base.Close();
    }
}
