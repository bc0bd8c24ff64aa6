/*
 * Game-specific schema for the shared game framework: it answers framework hooks for loading
 * walkthroughs, unit arrival, alliance data and video ads, and overrides one variable lookup. The
 * constructor subscribes OnGetVariable to EventManager.event_GetVariable, so that override takes
 * effect as soon as a schema is built.
 */
using UnityEngine;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class ModernWarsSchema : BaseGameSchema
{
    public ModernWarsSchema() {
        EventManager.event_GetVariable += OnGetVariable;
    }



    /// <summary>
    /// Hands the scenario to ScenarioManager and always returns false.
    /// </summary>
    public override bool LoadWalkthrough(BaseScenario scenario)
    {
        ScenarioManager.Load(scenario);
        return false;
    }
    

    public override void SetNextMatchId(int id)
    {
        
    
    }

    /// <summary>
    /// Units that carry a UnitParachute parachute in, and other units get nothing here. The method
    /// returns false in both cases.
    /// </summary>
    public override bool UnitTeleportIn(TravellingObject traveller)
    {
        UnitParachute parachute = traveller.GetComponent<UnitParachute>();

        if (parachute != null)
        {
            parachute.Deploy(traveller);
        }


        return false;
    }

   


    public override string GetMiddleBit()
    {
        return "LICENSE_KEY_MIDDLE_PLACEHOLDER";
    }

    public override string GetStartBit()
    {
        return "LICENSE_KEY_START_PLACEHOLDER";
    }

    public override string GetEndBit()
    {
        return "LICENSE_KEY_END_PLACEHOLDER";
    }


    public override AllianceInfo GetAllianceInfo(int allianceId)
    {
        return InterfaceController.GetAllainceData(allianceId);
    }

    bool ActiveCondition()
    {
        return MapManager.IsLocalPlayersMap();
    }

    /// <summary>
    /// Acts only on the GetPortraitAtlas key for decorations that are not constructions, setting
    /// the value to "FlagPortrait" and leaving every other request untouched.
    /// </summary>
    void OnGetVariable(string key, VarContainer variable)
    {
        DecorationVO decoData = variable.instance as DecorationVO;

        if (decoData != null && key == "GetPortraitAtlas" && !decoData.IsConstruction())
        {
            variable.value = "FlagPortrait";
        }
    }


    public override void ShowVideoAd()
    {
        SupersonicAdController.ShowVideo();
        
    }
}
