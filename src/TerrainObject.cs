/*
 * Keeps the map manager's terrain and ground-tile records matched to where this terrain piece
 * sits. Moving the piece removes ground under the new spot, restores ground at the old spot, moves
 * the terrain record, and refreshes the ground tiles before the base move runs. Alpha tiles leave
 * the ground under them in place. The mesh UVs are shifted by an amount derived from the grid
 * position and textureWrapSize.
 */
using UnityEngine;

//------------------------------------------------------------------------------
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.vo;

//------------------------------------------------------------------------------
[AddComponentMenu("RaldaRex/Grid Objects/Terrain")]
public class TerrainObject : MovableObject
{
    public bool isAlphaTile;
    public float textureWrapSize = 5f;

    //----------------------------------------------------------------------
    public override bool DoesAutoPlace()
    {
        return true;
    }//DoesAutoPlace

    //----------------------------------------------------------------------
    public override float GetGhostY()
    {
        return 0.075f;
    }//GetGhostY

    //----------------------------------------------------------------------
    protected override void OnMoveTile(Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
    {
        // When neither position nor rotation changes, the map records are left alone and only the
        // base move runs.
        if (Vector2i.Same(oldPos, newPos) && oldRotation == newRotation)
        {
            base.OnMoveTile(oldPos, newPos, oldRotation, newRotation);
            return;
        }

        // The UV offset is worked out again for the new placement before the tile records change.
        UpdateOffset();
        // remove ground tiles below the new terrain tile
        if (!isAlphaTile)
            MapManager.RemoveGroundTile(newPos);

        // HACK - we don't want ground tiles under terrain objects when they are removed
        if (!Vector2i.Same(oldPos, Vector2.zero))
        {
            // add ground tiles below the old terrain tile
            if (!isAlphaTile)
                MapManager.AddGroundTile(oldPos, true);

            // remove terrain tile from map manager
            MapManager.RemoveTerrainTile(oldPos);
        }

        // add terrain tile to map manager
        MapManager.AddTerrainTile(newPos, this);
        // A single refresh follows all the adds and removes, so the ground tiles are rebuilt once.
        MapManager.RefreshGroundTiles();

        // must be last
        base.OnMoveTile(oldPos, newPos, oldRotation, newRotation);
    }//OnMoveTile

    //----------------------------------------------------------------------
    public override bool OnCanWalkHere(TravellingObject traveller = null, bool isWalkingThrough = true)
    {
        return true;
    }//OnCanWalkHere

    //----------------------------------------------------------------------
    public override bool IsFloorTile()
    {
        return true;
    }

    //----------------------------------------------------------------------
    protected override void OnChangeHidden()
    {
        // add ground tiles below hidden tiles
        // but not alpha tiles 
        if (isHidden)
            MapManager.AddGroundTile(GetPos(false), true);
        else
        {
            // Hiding the piece adds ground whatever isAlphaTile says; showing it again removes
            // that ground only for tiles that are not alpha tiles.
            if (!isAlphaTile)
                MapManager.RemoveGroundTile(GetPos(false));
        }
    }//OnChangeHidden

    //----------------------------------------------------------------------
    protected override void OnSetDefaultLayer()
    {
        gameObject.layer = GridLayers.PASSABLE;
    }//OnSetDefaultLayer
    
    //----------------------------------------------------------------------
    protected override void OnRemoved(bool bClearingMap)
    {
        // Ground is restored only for pieces that have both core and player data, and never while
        // the whole map is being cleared.
        bool bCoreBasedObject = HasCoreData() && PlayerData != null;
        if (bCoreBasedObject && !bClearingMap)
        {
            Vector2 tilePos = GetPos(false);
            // HACK - If we're deleting a terrain piece we want to spawn back ground tiles underneath
            MapManager.RemoveTerrainTile(tilePos);
            MapManager.AddGroundTile(tilePos, true);
            MapManager.RefreshGroundTiles();
        }
    }//OnRemoved

    //----------------------------------------------------------------------
    void UpdateOffset()
    {
        Vector2 pos = GetPos(false);
        // The offsets come from GameUtil.Wrap applied to each grid coordinate with
        // textureWrapSize.
        float ox = GameUtil.Wrap(pos.x, 1, textureWrapSize);
        float oy = GameUtil.Wrap(pos.y, 1, textureWrapSize);
        MeshFilter filter = GetComponentInChildren<MeshFilter>();
        // In Unity, reading MeshFilter.mesh gives this object its own mesh instance, so other
        // pieces that share the asset keep their UVs.
        Mesh mesh = filter.mesh;
        // Unity's mesh.uv returns a copy, so the shifted array has to be assigned back at the end.
        Vector2[] coords = mesh.uv;
        for (int i = 0; i < coords.Length; i++)
        {
            Vector2 curr = coords[i];
            curr.x -= ox;
            curr.y -= oy;
            coords[i] = curr;
        }

        mesh.uv = coords;
    }

    //----------------------------------------------------------------------
    public PlayerTerrainVO PlayerTerrain { get { return PlayerData as PlayerTerrainVO; } }
    public TerrainVO CoreTerrain { get { return CoreData as TerrainVO; } }

}//TerrainObject
