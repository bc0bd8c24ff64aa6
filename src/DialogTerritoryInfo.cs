using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;

/// <summary>
/// Details for one territory; opens with a loader that stays up until the server info reply
/// arrives.
/// </summary>
public class DialogTerritoryInfo : DialogBaseUI
{
    [Header("Settings")]
    public bool alwaysShowTime;

    [Header("Buttons")]
    public Button closeButton;
    public Button visitButton;

    [Header("Loading")]
    public StateToggle loadingState;
    public Text loadingText;

    [Header("Info")]
    public TimerDisplay battleTimer;
    public Image ownerAlliance;
    public Image winningAlliance;
    public Text playerCountText;
    public Text nameText;

    Territory _territory;
    bool _isUnderAttack;

    void Awake()
    {
        // Hide on load just in case
        gameObject.SetActive(false);

        UIManager.SetOnClick("CloseTerriotryInfo", closeButton, (Button btn) =>
        {
            Close();
        });

        UIManager.SetOnClick("VisitTerriotryButton", visitButton, OnVisitClick);

        Langify(loadingText, "loading", false);

        battleTimer.Initialise();

        if (loadingState != null)
        {
            loadingState.Toggle(true);
        }

        // Subscribed once in Awake and never removed, so replies arriving while hidden still
        // update the fields.
        GameManager.TerritoryControl.event_InfoReceived += OnDataReceived;
    }

    void OnDataReceived(TerritoryInfoVO vo)
    {
        // In case we don't already have up to date data - just a fail safe
        visitButton.interactable = _territory.IsAttackable;

        ownerAlliance.sprite = InterfaceController.GetAllianceImage(vo.allianceId);
        winningAlliance.sprite = InterfaceController.GetAllianceImage(vo.controlAllianceId);

        playerCountText.text = vo.playerCount.ToString();

        // A start time above zero means a battle is running; the timer counts to start time plus
        // the configured battle length.
        _isUnderAttack = vo.battleStartTime > 0;

        if (_isUnderAttack)
        {
            battleTimer.SetTime(vo.battleStartTime + GameManager.SetupData.territoryBattleTime);
        }
        else if (alwaysShowTime)
        {
            // Initially show the battle time in the timer text even though
            // it's not under attack so you know what the time setting is
            string t = GameUtil.GetTimeLeftText(GameManager.SetupData.territoryBattleTime, false);
            battleTimer.SetTimeText(t);
        }
        else
        {
            // Must be empty placeholder text sans time
            battleTimer.SetTimeText("--");
        }

        if (loadingState != null)
        {
            loadingState.Toggle(false);
        }
    }

    void OnVisitClick(Button button)
    {
        GameManager.TransitionOut(() =>
        {
            Close();
            GameManager.UI.ShowTerritoryControl(false);
            GameManager.TerritoryControl.Leave(false, null);
            GameManager.Server.DoRequestGetTerritoryId(_territory.metaData.id);
        });
    }
    /// <summary>
    /// Sets the territory before opening because OnDataReceived reads it; the caller requests the
    /// info after this.
    /// </summary>
    public void Open(Territory territory)
    {
        _territory = territory;

        // Set strings
        nameText.text = territory.metaData.name;

        Open();
    }

    public override void Close()
    {
        // Restores the loader so a quick reopen does not show the previous territory's data before
        // the new reply.
        base.Close();

        // Reset stuff incase we reopen too quickly for the service response
        if (loadingState != null)
        {
            loadingState.Toggle(true);
        }
    }

    void Update()
    {
        if (_isUnderAttack)
        {
            battleTimer.UpdateTime(GameManager.GetTime(), false);
        }
    }
}
