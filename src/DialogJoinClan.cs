/*
 * Clan dialog with two tabs: a list of joinable clans and a clan creation form. Showing the join
 * tab can request the joinable list. When GameManager.Clans reports the list, the rows are rebuilt
 * from it, and a time stamp limits how often the list is requested again. Selecting a row opens
 * the clan info dialog. The dialog closes itself when info arrives for a clan whose player id is
 * the local player's.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class DialogJoinClan : DialogBaseUI
{
    [Header("General")]
    public int listRequestInterval;

    [Space(5)]
    public Text titleText;
    public Button closeButton;

    [Header("Tabs")] 
    public GameObject tabContainer;

    public ButtonToggle joinTab;
    public Text joinTabText;

    public ButtonToggle createTab;
    public Text createTabText;

    [Header("Section Containers")] 
    public GameObject joinContainer;
    public GameObject createContainer;

    [Header("Creation Content")]
    public ClanEditUI creationUI;

    [Header("Join Content")]
    public LayoutGroup joinListGrid;
    public ClanJoinItem joinListItem;

    private List<ClanJoinItem> _joinItems;

    /// <summary>
    /// Starts at 0, so the first visit to the join tab requests a list. It is -1 while a request is
    /// pending, and otherwise holds the earliest time another request is allowed.
    /// </summary>
    private int _nextJoinListTime;

#region " Unity Code "
    
    private void Awake()
    {
        gameObject.SetActive(false);

        _joinItems = new List<ClanJoinItem>();

        creationUI.SetCreateState();
        creationUI.OnShowIconScreen += OnShowIconScreen;
        creationUI.OnHideIconScreen += OnHideIconScreen;

        Langify(joinTabText, "uiClanJoinTitle");
        Langify(createTabText, "uiClanCreateTitle");

        UIManager.SetOnClick(createTab.offState, (btn) => OnSelectTabCreate());
        UIManager.SetOnClick(joinTab.offState, (btn) => OnSelectTabJoin());
        UIManager.SetOnClick(closeButton, (btn) => Close());

        // Subscribed in Awake rather than Open, so list and info reports are handled even while
        // the dialog is closed.
        GameManager.Clans.OnJoinableListRecieved += OnJoinListReceived;
        GameManager.Clans.OnInfoReceived += OnInfoReceived;
    }

    #endregion

    /// <summary>
    /// Destroys each row's game object and empties the list so the next list can be built from
    /// scratch.
    /// </summary>
    private void ClearJoinItems()
    {
        foreach (ClanJoinItem clanItem in _joinItems)
        {
            Destroy(clanItem.gameObject);
        }

        _joinItems.Clear();
    }

    private void CreateJoinItem(ClanVO vo)
    {
        // Each row is created from the joinListItem prefab inside joinListGrid and tracked so
        // ClearJoinItems can destroy it.
        ClanJoinItem item = this.GetGridComponent<ClanJoinItem>(joinListItem, joinListGrid);
        _joinItems.Add(item);

        item.clanIcon.sprite = InterfaceController.GetClanImage(vo.icon);
        Langify(item.nameText, vo.name, true);
        Langify(item.scoreText, vo.pointsTotal.ToString(), true);
        Langify(item.membersText, vo.numMembers + "/" + vo.maxMembers, true);
        // The creation UI sets the join label from the clan's canJoin and requestJoin flags.
        creationUI.SetJoinText(item.joinText, vo.canJoin, vo.requestJoin);

        if (item.interactiveArea != null)
        {
            UIManager.SetOnClick(item.interactiveArea, 
                                 (btn) =>
                                 {
                                     OnJoinSelected(vo);
                                 });
        }

    }

    private void OnSelectTabCreate()
    {
        tabContainer.SetActive(true);

        joinTab.Toggle(false);
        joinContainer.SetActive(false);

        createTab.Toggle(true);
        createContainer.SetActive(true);

        // The icon selector is toggled off so the create tab always opens on the form rather than
        // the icon picker.
        creationUI.iconSelectToggle.Toggle(false);
    }

    private void OnSelectTabJoin()
    {
        tabContainer.SetActive(true);

        joinTab.Toggle(true);
        joinContainer.SetActive(true);

        createTab.Toggle(false);
        createContainer.SetActive(false);

        // Example: with an interval of 60 and a list received at time 1000, the next allowed time
        // is 1060. Revisiting the tab at 1050 keeps the rows; revisiting at 1061 clears them and
        // requests again. While the value is -1 no further request is sent.
        if (-1 < _nextJoinListTime && _nextJoinListTime < GameManager.GetTime())
        {
            _nextJoinListTime = -1;
            ClearJoinItems();
            ActionManager.DoRequestGetClanJoinList();
        }
    }

    private void OnShowIconScreen()
    {
        // The tab bar is hidden while the icon picker is up and restored when it closes.
        tabContainer.SetActive(false);
    }

    private void OnHideIconScreen()
    {
        tabContainer.SetActive(true);
    }

    private void OnJoinListReceived(ClanVO[] list)
    {
        // The throttle window starts when a list arrives, not when it is requested.
        _nextJoinListTime = GameManager.GetTime() + listRequestInterval;

        ClearJoinItems();
        foreach (ClanVO vo in list)
        {
            CreateJoinItem(vo);
        }
    }

    private void OnJoinSelected(ClanVO vo)
    {
        GameManager.UI.OpenClanInfoDialog(vo);
    }

    private void OnInfoReceived(ClanVO vo)
    {
        // Info whose player id is the local player's closes the dialog; info about any other clan
        // leaves it open.
        if (PlayerManager.IsLocalPlayer(vo.playerId))
        {
            Close();
        }        
    }

#region " Base Code "
    
    public override void Open()
    {
        // Opens on the join tab, which may send a list request, and refreshes the creation form's
        // state before the base Open.
        OnSelectTabJoin();
        creationUI.UpdateCreateState();

        base.Open();
    }

#endregion
}
