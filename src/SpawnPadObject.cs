/*
 * Runs a spawn pad on the grid. Units can walk across it: the pad lifts a unit standing on it to
 * unitElevation and lowers it when the unit leaves. It also adds its capacity to the local
 * player's maximum defense population. The spawn type in the pad's core data marks it as a respawn
 * module, locked or not available. None of these three can be attacked, and a pad that is not
 * available also acts like a border tile. Buying the pad adds its capacity; a level change swaps
 * the old capacity for the new one and raises a population-updated event.
 */
using UnityEngine;

//------------------------------------------------------------------------------
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using DG.Tweening;

//------------------------------------------------------------------------------
[AddComponentMenu("RaldaRex/Grid Objects/Decoration")]
public class SpawnPadObject : UpgradableObject
{
    public MeshRenderer skinnableObject;
    public GameObject allianceEffect;
    /// <summary>
    /// Height given to units standing on the pad; GetMarkerY also derives the marker height from
    /// it.
    /// </summary>
    public float unitElevation = 0.08f;

    //----------------------------------------------------------------------
    protected override void OnSetPlayerData()
    {
        gameObject.layer = GridLayers.PASSABLE;
        base.OnSetPlayerData();
    }

    //----------------------------------------------------------------------
    public override bool OnGetIsCoverFor(GridObject other)
    {
        return false;
    }

    //----------------------------------------------------------------------
    public override bool CanEnterMoveMode()
    {
        // A respawn module cannot be moved while the avatar is respawning.
        if (IsRespawnModule())
        {
            AvatarObject avatar = MapManager.GetAvatar();
            if (avatar != null && avatar.IsRespawning())
                return false;
        }

        return base.CanEnterMoveMode();
    }//CanEnterMoveMode

    //----------------------------------------------------------------------
    public override bool OnCanSelect()
    {
        // this pad belongs to local players so we can select it
        if (IsLocalPlayers())
            return true;

        // if we're viewing a fellow player base then opening their spawn pads is ok, because they can do nothing
        if (MapManager.IsTerritoryMap)
            return IsInLocalAlliance();

        // Outside territory maps, other players' pads can never be selected.
        return false;
    }//OnCanSelect

    //----------------------------------------------------------------------
    public override bool ActLikeBorderTile()
    {
        return CoreSpawnPad.spawnType == SpawnType.NOT_AVAILABLE;
    }//ActLikeBorderTile

    //----------------------------------------------------------------------
    protected override void FromBuildingLevelVO(BuildingLevelVO vo)
    {
        // The old capacity is read before it is overwritten so the difference can be applied;
        // going from 10 to 15 takes 10 off the defense cap and adds 15, a net gain of 5.
        int previousCapacityMax = PlayerSpawnPad.capacityMax;
        PlayerSpawnPad.capacityMax = vo.spawnPadCapacity;

        // Only the local player's totals change.
        if (IsLocalPlayers())
        {
            GameManager.PlayerData.defenseMaxPopulation -= previousCapacityMax;
            GameManager.PlayerData.defenseMaxPopulation += PlayerSpawnPad.capacityMax;
            EventManager.OnScenarioEvent(EventManager.POPULATION_UPDATED, null);
        }

        base.FromBuildingLevelVO(vo);
    }//FromBuildingLevelVO

    //----------------------------------------------------------------------
    public override void OnUnitEnter(TravellingObject traveller)
    {
        Vector3 pos = traveller.GetWorldPos();
        // Only the height changes; the unit's x and z stay as they were.
        pos.y = unitElevation;
        traveller.SetWorldPos(pos);
    }//OnUnitEnter

    //----------------------------------------------------------------------
    public override void OnUnitLeave(TravellingObject traveller)
    {
        Vector3 pos = traveller.GetWorldPos();
        // Leaving sets the height to a fixed 0.05 rather than restoring the height the unit had
        // before.
        pos.y = 0.05f;
        traveller.SetWorldPos(pos);
    }//OnUnitLeave

    //----------------------------------------------------------------------
    protected override bool OnCanBeAttacked(GridObject attacker)
    {
        // Respawn modules, locked pads and unavailable pads can never be attacked.
        if (IsRespawnModule() || IsLockedPad() || ActLikeBorderTile())
            return false;

        return base.OnCanBeAttacked(attacker);
    }

    //----------------------------------------------------------------------
    public override float GetPickLayer()
    {
        return 1f;
    }//GetPickLayer

    //----------------------------------------------------------------------
    public override int GetMaxHealth()
    {
        // A health maximum of 0 means the pad has none of its own, so the base value is used.
        if (PlayerSpawnPad.healthMax == 0)
            return base.GetMaxHealth();
        else
            return PlayerSpawnPad.healthMax;
    }//GetMaxHealth

    //----------------------------------------------------------------------
    public override float GetMarkerY()
    {
        // The marker sits just below the units' height.
        return unitElevation - 0.005f;
    }//GetMarkerY

    //----------------------------------------------------------------------
    public override string GetPortraitName()
    {
        return CoreSpawnPad.GetPortraitName();
    }

    //----------------------------------------------------------------------
    public override string GetLargePortrait()
    {
        return CoreSpawnPad.GetLargePortrait();
    }

    //----------------------------------------------------------------------
    public override string GetPortraitAtlas()
    {
        return "ConstructionPortrait";
    }

    //----------------------------------------------------------------------
    public override bool ShowPositionMarker(TravellingObject traveller)
    {
        return false;
    }

    //----------------------------------------------------------------------
    public override bool OnCanWalkHere(TravellingObject traveller = null, bool isWalkingThrough = true)
    {
        // Units may pass over the pad when walking through, but the pad does not accept them as a
        // place to stop.
        return isWalkingThrough;
    }

    //----------------------------------------------------------------------
    public override void OnPurchased()
    {
        if (IsLocalPlayers())
        {
            // Buying the pad adds its full capacity; later level changes adjust only by the
            // difference.
            GameManager.PlayerData.defenseMaxPopulation += PlayerSpawnPad.capacityMax;
            EventManager.OnScenarioEvent(EventManager.POPULATION_UPDATED, null);
        }

        base.OnPurchased();
    }//OnPurchased

    //----------------------------------------------------------------------
    protected override void OnSetDefaultLayer()
    {
        // The default layer is DECORATION, while OnSetPlayerData puts the object on PASSABLE; the
        // layer it ends up on depends on which call runs last.
        gameObject.layer = GridLayers.DECORATION;
    }//OnSetDefaultLayer

    //----------------------------------------------------------------------
    public override bool OnPickableByAI(UnitObject unit)
    {
        // pads cannot be pickable by ai
        return false;
    }

    //----------------------------------------------------------------------
    public bool IsLockedPad()
    {
        return CoreSpawnPad.spawnType == SpawnType.LOCKED;
    }//IsLockedPad

    //----------------------------------------------------------------------
    public bool IsRespawnModule()
    {
        return CoreSpawnPad.spawnType == SpawnType.RESPAWN_MODULE;
    }//IsRespawnModule

    //----------------------------------------------------------------------
    public PlayerSpawnPadVO PlayerSpawnPad
    {
        get
        {
            return PlayerData as PlayerSpawnPadVO;
        }
    }//PlayerSpawnPad

    //----------------------------------------------------------------------
    public SpawnPadVO CoreSpawnPad
    {
        get
        {
            return CoreData as SpawnPadVO;
        }
    }//CoreSpawnPad

}//SpawnPadObject
