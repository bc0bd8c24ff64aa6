/*
 * Keeps a teleporter's capacity in line with its building level and supplies its layer and
 * portrait details. FromBuildingLevelVO copies the level's teleporter capacity into the player
 * record through PlayerTeleporter, then lets the base class apply the rest. Portrait names come
 * from the core teleporter record; the atlas name is fixed.
 */
using UnityEngine;

//------------------------------------------------------------------------------
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.vo;

//------------------------------------------------------------------------------
[AddComponentMenu("RaldaRex/Grid Objects/Teleporter")]
public class Teleporter : BuildableObject
{
    //----------------------------------------------------------------------
    protected override void FromBuildingLevelVO(BuildingLevelVO vo)
    {
        // Capacity is stored before the base class applies the rest of the level data.
        PlayerTeleporter.capacityMax = vo.teleporterCapacity;
        base.FromBuildingLevelVO(vo);
    }

    //----------------------------------------------------------------------
    protected override void OnSetDefaultLayer()
    {
        // Only the root object's layer is set; child objects keep whatever layers they already
        // have.
        gameObject.layer = GridLayers.STRUCTURE;
    }
    
    //----------------------------------------------------------------------
    public override string GetPortraitName()
    {
        return CoreTeleporter.GetPortraitName();
    }

    //----------------------------------------------------------------------
    public override string GetLargePortrait()
    {
        return CoreTeleporter.GetLargePortrait();
    }

    //----------------------------------------------------------------------
    public override string GetPortraitAtlas()
    {
        return "TeleporterPortrait";
    }

    //----------------------------------------------------------------------
    public PlayerTeleporterVO PlayerTeleporter { get { return PlayerData as PlayerTeleporterVO; } }
    /// <summary>
    /// Both typed views use as, so each returns null rather than throwing when the stored data is
    /// of another type.
    /// </summary>
    public TeleporterVO CoreTeleporter { get { return CoreData as TeleporterVO; } }
}//Teleporter
