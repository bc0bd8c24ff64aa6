/*
 * Shows the post-battle summary of the session resources gained and the units used, then takes the
 * player home. Open fills the texts and the unit grid, records the room ids, and answers the
 * "RoomId" variable until Close. The close button goes through the cash dialog when a victory
 * earned session cash. GoHome is reached only after that dialog; it resets the session and either
 * closes in place on the local map or transitions there first.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

public class DialogBattleSummary : DialogBaseUI
{
    [Header("Resources")]
    public Text rewardTitleText;
    public Text infamyText;
    public Text coinsText;
    public Text hardwareText;
    public Text suppliesText;

    [Header("Units")]
    public GameObject prefabLostUnit;
    public Text unitTitleText;
    public LayoutGroup unitContainer;

    [Header("Buttons")]
    public Button closeButton;
    public Text buttonText;

    /// <summary>
    /// Unit rows from the last Open; null before the first one.
    /// </summary>
    private List<GameObject> _unitImages;
    private bool _openCashDialog;
    private bool _shouldShowMedals;

    private void Awake()
    {
        gameObject.SetActive(false);

        UIManager.SetOnClick("AttackSummaryHome", closeButton, (Button button) =>
        {
            OnHomeClick();
        });

        rewardTitleText.text = L.S("uiGains");
        unitTitleText.text = L.S("uiTroopsUsed");
        buttonText.text = L.S("uiReturnButton");
    }

    public bool ShouldShowMedals()
    {
        return _shouldShowMedals;
    }

    /// <summary>
    /// Adds one grid row showing the unit's portrait and "x" plus the count, and records the row so
    /// ClearUnits can remove it on the next Open.
    /// </summary>
    private void AddUnitType(UnitVO unit, int count)
    {
        BattleSummaryUnit comp = GetGridComponent<BattleSummaryUnit>(prefabLostUnit, unitContainer);
        Sprite icon = InterfaceController.GetPortrait(unit.GetPortraitName());
        comp.image.sprite = icon;
        comp.countText.text = "x" + count.ToString();
        _unitImages.Add(comp.gameObject);
    }

    private void ClearUnits()
    {
        if (_unitImages==null) { return; }
        foreach (var obj in _unitImages)
        {
            Destroy(obj);
        }
    }

    /// <summary>
    /// The cash dialog reads session cash when it opens, so GoHome, which resets the session, runs
    /// only from that dialog's callback.
    /// </summary>
    private void OnHomeClick()
    {
        if (_openCashDialog)
        {
            InterfaceController.BattleSummaryCash.Open(() =>
            {
                GoHome();
            });
        }
        else
        {
            GoHome();
        }
    }

    private void GoHome()
    {
        ResourceManager.ResetSession();
        // Only transition in between local and global map
        if (MapManager.IsLocalPlayersMap())
        {
            Close();
            InterfaceController.BattleSummaryCash.Close();
            // On the local map, the repair dialog is offered when objects need repair. Elsewhere
            // the transition ends on the local map instead.
            if (GameManager.DoObjectsNeedRepair(true))
            {
                GameManager.ShowRepairDialog(-1, true);
            }
        }
        else
        {
            GameManager.TransitionOut(() =>
            {
                Close();
                InterfaceController.BattleSummaryCash.Close();
                GameManager.GoToLocalMap();
            });
        }
    }

    private void OnGetVariable(string key, VarContainer variable)
    {
        if (key == "RoomId")
        {
            variable.value = MapManager.GetLocalUniqueId();
        }
    }

    /// <summary>
    /// Refuses a second open, so the variable handler is never subscribed twice. Medals show only
    /// on a victory, and the cash dialog follows only on a victory with session cash above zero.
    /// </summary>
    public void Open(bool isVictory, bool showMedals)
    {
        if (IsOpen())
        {
            DBG.Warning("DialogBattleSummary::Open", "Tried to open BattleSummary when it is already open!");
            return;
        }

        _shouldShowMedals = isVictory && showMedals;
        _openCashDialog = isVictory && ResourceManager.GetSessionData("cash") > 0;

        // Setup resource quantities
        infamyText.text = ResourceManager.GetSessionString("infamy");
        coinsText.text = ResourceManager.GetSessionString("coins");
        hardwareText.text = ResourceManager.GetSessionString("wood");
        suppliesText.text = ResourceManager.GetSessionString("veg");

        // Setup lost units
        ClearUnits();
        _unitImages = new List<GameObject>();
        var sessionUnits = MapManager.GetSessionUnits();

        foreach (KeyValuePair<string, int> pair in sessionUnits)
        {
            UnitVO unit = GameManager.GetUnitCoreData(pair.Key);
            AddUnitType(unit, pair.Value);
        }

        // Session units are cleared only on the local player's map.
        if (MapManager.IsLocalPlayersMap())
        {
            MapManager.ClearSessionUnits();
        }

        base.Open();

        ActionManager.roomMapId = MapManager.GetLocalUniqueId();
        ActionManager.roomPlayerId = PlayerManager.GetLocalPlayerId();
        EventManager.OnScenarioEvent("AttackSummaryOpened");
        EventManager.event_GetVariable += OnGetVariable;
    }

    /// <summary>
    /// Unsubscribes the variable handler added in Open before announcing the close.
    /// </summary>
    public override void Close()
    {
        EventManager.event_GetVariable -= OnGetVariable;
        EventManager.OnScenarioEvent("AttackSummaryClosed");

        AudioManager.PlayAppropriate();

        base.Close();
    }
}
