/*
 * Shows the result of a territory battle. It sets a victory or defeat header and music and adds a
 * line on who won or defended. A points line is added when ownership changed, and a rewards entry
 * when the record has a player id and rewards. The public Open decides victory by comparing the
 * winning alliance with the local one; the private overload builds the entries and then opens.
 * Every entry goes through CreateInfo into _info so Close can destroy them all. In test mode,
 * enabling the object builds a battle record from serialized test data and opens it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8;

public class DialogTerritorySummary : DialogBaseUI
{
    [Header("General")]
    public Button closeButton;

    [Header("Victory/Defeat")]
    public StateToggle header;
    public StateToggle headerAdditional;

    [Header("Conditional Info")]
    public LayoutGroup infoGrid;
    
    public TerritoryPlayerInfo playerInfoPrefab;
    public ResourceDisplay allianceWonPrefab;
    public ResourceDisplay pointsGainedPrefab;

    [Header("Test Mode")]
    public bool testMode;
    [SerializeField]
    TerritorySummaryTest _testData;

    [System.Serializable]
    class TerritorySummaryTest
    {
        [Header("Alliance Details")]
        public int winningAllianceId;
        public int losingAllianceId;
        public bool showVictory;

        [Header("Player Details")]
        public string playerName;
        public string resourceName;
        public int resourceAmount;
    }

    /// <summary>
    /// Entries added to infoGrid while the dialog is open. Close destroys and clears them so a
    /// reopen starts empty.
    /// </summary>
    List<ResourceDisplay> _info;

    void Awake()
    {
        // Hide on load just in case
        gameObject.SetActive(false);

        _info = new List<ResourceDisplay>();

        UIManager.SetOnClick("TerritorySummaryHome", closeButton, (Button button) =>
        {
            OnHomeClick();
        });
    }

    /// <summary>
    /// On the local player's own map the dialog just closes and may prompt for repairs. Elsewhere
    /// it leaves territory control first and closes in that call's callback.
    /// </summary>
    void OnHomeClick()
    {
        if (MapManager.IsLocalPlayersMap())
        {
            Close();

            // Show repair prompt
            if (GameManager.DoObjectsNeedRepair(true))
            {
                GameManager.ShowRepairDialog(-1, true);
            }
        }
        else
        {
            GameManager.TerritoryControl.Leave(true, () =>
            {
                Close();
            });
        }
    }

    /// <summary>
    /// Victory means the battle's winning alliance is the local player's alliance, which also
    /// covers a successful defence by it.
    /// </summary>
    public void Open(TerritoryBattleVO data)
    {
        // Work out if local alliance won
        bool won = data.allianceId == PlayerManager.GetLocalAllianceId();

        Open(data, won);
    }

    void Open(TerritoryBattleVO data, bool showVictory)
    {
        // Check alliance info
        AllianceInfo winAlliance = InterfaceController.GetAllainceData(data.allianceId);
        AllianceInfo oldAlliance = InterfaceController.GetAllainceData(data.oldAllianceId);

        // Check meta data for points
        TerritoryDataVO territoryData = GameManager.TerritoryControl.GetTerritory(data.territoryId);

        // Title images & music
        if (showVictory)
        {
            // Both header toggles take the same state, true for victory and false for defeat.
            header.Toggle(true);
            headerAdditional.Toggle(true);

            AudioManager.ForceMusic(GameSettings.Music.GetWinTrack(), 1f, 1f);
        }
        else
        {
            header.Toggle(false);
            headerAdditional.Toggle(false);

            AudioManager.ForceMusic(GameSettings.Music.GetLoseTrack(), 1f, 1f);
        }

        // Add info about who one
        ResourceDisplay extra = CreateInfo<ResourceDisplay>(allianceWonPrefab);
        extra.resourceIcon.sprite = winAlliance.largeIcon;

        // Establish what message to show
        if (data.allianceId == data.oldAllianceId)
        {
            // Successful defence
            string msg = L.S("territoryDefended");
            msg = msg.Replace("%t", territoryData.name).Replace("%a", winAlliance.Name);
            msg = msg.Replace("%c", GetHexColour(winAlliance.colour));

            extra.SetDescription(msg, false);
        }
        else
        {
            // Updated ownership
            string msg = L.S("territoryLost");
            msg = msg.Replace("%t", territoryData.name).Replace("%a", winAlliance.Name).Replace("%b", oldAlliance.Name);
            msg = msg.Replace("%c1", GetHexColour(winAlliance.colour)).Replace("%c2", GetHexColour(oldAlliance.colour));

            extra.SetDescription(msg, false);
            
            // Add point additional alliance info
            msg = L.S("territoryPointsGained");
            msg = msg.Replace("%a", winAlliance.Name);
            msg = msg.Replace("%p", territoryData.scorePoints.ToString());
            msg = msg.Replace("%c", GetHexColour(winAlliance.colour));

            // The points line is added only when ownership changed.
            ResourceDisplay points = CreateInfo<ResourceDisplay>(pointsGainedPrefab);
            points.SetDescription(msg, false);
        }

        // Add info about rewards
        if (!string.IsNullOrEmpty(data.playerId) && data.rewards != null)
        {
            // The rewards entry needs both a non-empty player id and a rewards array.
            TerritoryPlayerInfo player = CreateInfo<TerritoryPlayerInfo>(playerInfoPrefab);
            player.Populate(data);
        }

        // Show dialog
        bool tempMode = testMode;
        testMode = false; // Turn off else we'll loop

        Open();
        // Restored afterwards so the next enable of the dialog runs the test again.
        testMode = tempMode;
    }

    /// <summary>
    /// Spawns the prefab into infoGrid and records it for Close. The constraint means any T passed
    /// here, TerritoryPlayerInfo included, derives from ResourceDisplay.
    /// </summary>
    T CreateInfo<T>(T prefab) where T : ResourceDisplay
    {
        T content = GetGridComponent<T>(prefab, infoGrid);
        _info.Add(content);

        return content;
    }

    /// <summary>
    /// Same conversion as the map dialog: each channel is floored from channel times 255 to two
    /// uppercase hex digits, and alpha is dropped.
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

    public override void Close()
    {
        // The base close runs first, then every entry added since Open is destroyed.
        base.Close();

        // Remove all info
        foreach (ResourceDisplay rd in _info)
        {
            Destroy(rd.gameObject);
        }

        _info.Clear();
    }

    // Testing stuff
    void OnEnable()
    {
        // Runs only in test mode with test data assigned. The record uses fixed player, avatar and
        // territory ids and a single reward built from the test fields.
        if (!testMode || _testData == null)
        {
            return;
        }

        TerritoryBattleVO vo = new TerritoryBattleVO();
        vo.allianceId = _testData.winningAllianceId;
        vo.oldAllianceId = _testData.losingAllianceId;
        vo.playerId = "0";
        vo.playerAvatarId = "17";
        vo.playerName = _testData.playerName;
        vo.territoryId = "4";

        // Add fake rewards
        ResourceVO reward = new ResourceVO();
        reward.resourceType = _testData.resourceName;
        reward.amount = _testData.resourceAmount;
        vo.rewards = new ResourceVO[] { reward };

        // Launch
        Open(vo, _testData.showVictory);
    }
}
