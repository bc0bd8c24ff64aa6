/*
 * Runs a trap on the grid. It stays hidden from everyone but its owner until spotted, and it
 * attacks local-player units that step onto it. The number of uses left is kept in the player data
 * and drives the trap's state: at zero it turns Expired, stops attacking and reports through
 * OnShouldClear that it can be removed. While Hidden the trap ignores touch, cannot be attacked
 * and does not move, and when hideGroundTiles is set the ground under it is made visible. Units in
 * range are kept in a list that callers add to and remove from.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

//------------------------------------------------------------------------------
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.vo;

//------------------------------------------------------------------------------
[AddComponentMenu("RaldaRex/Grid Objects/Trap")]
public class TrapObject : RepairableObject
{
    public StateStruct expiredState;
    public GameObject attackFX;

    /// <summary>
    /// AddRange skips units already in the list, so each unit appears at most once.
    /// </summary>
    protected IList<UnitObject> inRange = new List<UnitObject>();

    //----------------------------------------------------------------------
    public override bool OnShouldClear()
    {
        // With no player record, GetUsesLeft reports 1, so only a real record that has reached 0
        // uses lets the trap be cleared.
        return GetUsesLeft() == 0;
    }// OnShouldClear

    //----------------------------------------------------------------------
    public override void OnClearFromMap()
    {
        MapManager.RemoveFromScene(this, true);
    }//OnClearFromMap

    //----------------------------------------------------------------------
    protected override void OnSetDefaultLayer()
    {
        gameObject.layer = GridLayers.PASSABLE;
    }//OnSetDefaultLayer

    //----------------------------------------------------------------------
    public override void OnUnitEnter(TravellingObject traveller)
    {
        // The trap only fires when it is armed and alive, belongs to another player, and the unit
        // stepping on it belongs to the local player.
        if (IsActive() && !IsDead() && traveller.IsLocalPlayers() && !IsLocalPlayers())
        {
            ActionManager.DoRequestAttackObject(this, traveller, false, false);
        }
    }//OnUnitEnter

    //----------------------------------------------------------------------
    public override bool OnShouldIgnoreTouch()
    {
        if (buildingState == BuildingState.Hidden)
            return true;

        return base.OnShouldIgnoreTouch();
    }

    //----------------------------------------------------------------------
    protected override bool OnCanBeAttacked(GridObject attacker)
    {
        if (buildingState == BuildingState.Hidden)
            return false;

        return base.OnCanBeAttacked(attacker);
    }

    //----------------------------------------------------------------------
    public override int CalculateDamage(GridObject target, float distanceModifier)
    {
        // Damage is rounded up; an attack of 30 with a modifier of 1.5 against a damageMod of 0.9
        // gives ceil(40.5) = 41.
        return Mathf.CeilToInt(CoreTrap.attack * CoreTrap.GetDamageModifier(target.CoreData) * target.PlayerData.damageMod);
    }//CalculateDamage

    //----------------------------------------------------------------------
    public override bool OnPickableByAI(UnitObject unit)
    {
        if (GetUsesLeft() == 0)
            return false;

        return base.OnPickableByAI(unit);
    }

    //----------------------------------------------------------------------
    protected override void OnInitialise()
    {
        // Other players' traps start hidden and your own start completed. ToggleGroundTiles is
        // called directly here because OnShowState skips it until the trap is initialised.
        if (!IsLocalPlayers())
            SetState(BuildingState.Hidden);
        else 
            SetState(BuildingState.Completed);
        
        
        ToggleGroundTiles();
    }//OnInitialise

    //----------------------------------------------------------------------
    public override BuildingState ModifyState(BuildingState state)
    {
        // A completed trap with no uses left is shown as Expired, but only if expiredState has a
        // normal look.
        if (state == BuildingState.Completed && !IsActive() && expiredState.HasNormal())
            return BuildingState.Expired;

        return base.ModifyState(state);
    }

    //----------------------------------------------------------------------
    public override float GetPickLayer()
    {
        return 1f;
    }

    //----------------------------------------------------------------------
    public override void OnShowState(BuildingState state)
    {
        switch(state)
        {
            case BuildingState.Expired:
                expiredState.Show(this);
                break;
        }

        base.OnShowState(state);

        // wait till initialise
        if (initialised)
            ToggleGroundTiles();

        // The health bar is hidden while the trap is hidden and shown in every other state.
        if (state == BuildingState.Hidden)
            ShowHealthBar(false, false);
        else
            ShowHealthBar(true, false);
    }

    //----------------------------------------------------------------------
    protected override void OnMoveTile(Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
    {
        // A hidden trap does not move.
        if (buildingState != BuildingState.Hidden)
            base.OnMoveTile(oldPos, newPos, oldRotation, newRotation);
    }
    
    //----------------------------------------------------------------------
    public override bool OnCanWalkHere(TravellingObject traveller = null, bool isWalkingThrough = true)
    {
        // Units can walk over their own traps and over traps that cannot attack; an armed, living
        // enemy trap blocks the path.
        if (IsLocalPlayers() || !CanAttack() || IsDead())
            return true;

        return false;
    }//OnCanWalkHere

    //----------------------------------------------------------------------
    public virtual void OnSpotted(UnitObject spotter)
    {
        // HasBeenSpotted is checked before SetState changes the state, so the text and the logic
        // event fire only when the trap leaves Hidden while map data is loaded.
        if (HasBeenSpotted())
        {
            AddFloatText(L.S("trapSpotted"), Color.green, 2f);
            ScenarioManager.LogicEvent("OnTrapSpotted", GetUniqueId(), true);
        }//if HasBeenSpotted

        SetState(BuildingState.Completed);
    }//OnSpotted

    //----------------------------------------------------------------------
    public virtual void OnHidden()
    {
        SetState(BuildingState.Hidden);
    }//OnHidden

    //----------------------------------------------------------------------
    public int GetBlastRadius()
    {
        return CoreTrap.blastRadius;
    }//GetBlastRadius

    //----------------------------------------------------------------------
    public bool HasBeenSpotted()
    {
        return IsState(BuildingState.Hidden) && MapManager.HasMapData();
    }//HasBeenSpotted

    //----------------------------------------------------------------------
    public void ToggleGroundTiles()
    {
        // When hideGroundTiles is off, the ground is never touched.
        if (!hideGroundTiles)
            return;

        if (buildingState == BuildingState.Hidden)
            SetGroundVisible(GetTileList(), true);
        else
            SetGroundVisible(GetTileList(), false);

        MapManager.RefreshGroundTiles();
    }//ToggleGroundTiles

    //----------------------------------------------------------------------
    public void AttackObject(AttackInfo initialTarget, List<AttackInfo> targets)
    {
        // One use is spent before damage is dealt; spending the last one sets the Expired state,
        // and the targets are still hit.
        ReduceUses();
        DoAttackFX();
        AddOutgoingAttack(initialTarget, targets);

        foreach (var info in targets)
        {
            // Each target in the list gets a floating label and takes its own attack info.
            info.target.AddFloatText(L.S("unitTrapped"), Color.white, 1f);
            info.target.TakeAttackInfo(info, true);
        }//foreach
    }//AttackObject

    //----------------------------------------------------------------------
    public void AddRange(UnitObject unit)
    {
        // A unit already in the list is not added again.
        if (inRange.Contains(unit))
            return;

        inRange.Add(unit);
    }//AddRange

    //----------------------------------------------------------------------
    public bool CanAttack()
    {
        // The trap can attack only while it has uses left, is in the Completed state and is not
        // dead.
        return IsActive() && buildingState == BuildingState.Completed && !IsDead();
    }//CanAttack

    //----------------------------------------------------------------------
    public void DoAttackFX()
    {
        // Nothing is spawned unless both an effect prefab and an effect point are set.
        if (attackFX == null || FXPoint == null)
            return;

        GameObject.Instantiate(attackFX, FXPoint.transform.position, FXPoint.transform.rotation);
    }//DoAttackFX

    //----------------------------------------------------------------------
    public void RemoveRange(UnitObject unit)
    {
        inRange.Remove(unit);
    }//RemoveRange

    //----------------------------------------------------------------------
    public IList<UnitObject> GetRange()
    {
        return inRange;
    }//GetRange

    //----------------------------------------------------------------------
    public bool IsActive()
    {
        return GetUsesLeft() > 0;
    }//IsActive

    //----------------------------------------------------------------------
    public void ResetUses()
    {
        // Refills the uses to the core maximum and resets the visibility by ownership, as
        // OnInitialise does.
        PlayerTrap.useState = CoreTrap.numUses;

        if (IsLocalPlayers())
            SetState(BuildingState.Completed);
        else
            SetState(BuildingState.Hidden);
    }//ResetUses

    //----------------------------------------------------------------------
    public void ReduceUses()
    {
        // The count never drops below 0; a missing record or a count already at 0 returns at once.
        if (PlayerTrap == null || GetUsesLeft() == 0)
            return;

        PlayerTrap.useState--;
        if (PlayerTrap.useState == 0)
            SetState(BuildingState.Expired);
    }//ReduceUses

    //----------------------------------------------------------------------
    public int GetUsesLeft()
    {
        // Without player data the trap counts as having one use, so IsActive is true.
        if (PlayerTrap == null)
            return 1;

        return PlayerTrap.useState;
    }//GetUsesLeft

    //----------------------------------------------------------------------
    public int GetMaxUses()
    {
        // Without core data the maximum is reported as 0.
        if (CoreTrap == null)
            return 0;

        return CoreTrap.numUses;
    }//GetMaxUses

    //----------------------------------------------------------------------
    public PlayerTrapVO PlayerTrap { get { return PlayerData as PlayerTrapVO; } }
    public TrapVO CoreTrap { get { return CoreData as TrapVO; } }
}//TrapObject
