/*
 * Placeable map decoration. Floor decorations are walkable: units standing on one are raised to
 * unitElevation and set back to 0.05 when they leave, and the position marker sits just under
 * them. Decorations that interact with walls refresh wall tiles at both the old and new cell when
 * moved. Static, floor and spawn decorations can never be picked by AI units, and removing a
 * static decoration refreshes the map's static objects unless the whole map is being cleared.
 */
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

[AddComponentMenu("RaldaRex/Grid Objects/Decoration")]
public class DecorationObject : UpgradableObject
{
	
	public bool interactsWithWalls = false;
	
	public float unitElevation = 0.08f;
	
	public bool pickableByTerminator = true;
	
	protected override void OnSetPlayerData ()
	{
		// A decoration with line of sight or a walkable floor goes on the passable layer rather
		// than the decoration layer.
		if(GetLineOfSight()>0 || IsWalkable())
		{
			this.gameObject.layer = GridLayers.PASSABLE;
		}
		base.OnSetPlayerData ();
	}
	
	protected override void FromBuildingLevelVO(BuildingLevelVO vo)
	{
		base.FromBuildingLevelVO(vo);
	}
	
	public override void OnPurchased ()
	{
		if(IsLocalPlayers() && !CoreDecoration.IsConstruction())
		{
			GameManager.TrackBuyDecoration(GetCostCash());
		}
		base.OnPurchased ();
	}
	
	public override void OnUnitEnter(TravellingObject traveller)
	{
		Vector3 pos = traveller.GetWorldPos();
		pos.y = unitElevation;
		traveller.SetWorldPos(pos);
	}
	
	public override void OnUnitLeave (TravellingObject traveller)
	{
		Vector3 pos = traveller.GetWorldPos();
		pos.y = 0.05f;
		traveller.SetWorldPos(pos);
	}
	
	protected override bool OnCanBeAttacked (GridObject attacker)
	{
		if(ActLikeBorderTile()) return false;
		
		return base.OnCanBeAttacked (attacker);
	}
	
	public override float GetPickLayer ()
	{
		return 1;
	}
	
	/// <summary>
	/// A player health value of zero means unset, so the base maximum is used instead.
	/// </summary>
	public override int GetMaxHealth ()
	{
		if(PlayerDecoration.healthMax == 0) return base.GetMaxHealth ();
		return PlayerDecoration.healthMax;
	}

	/// <summary>
	/// With the default unitElevation of 0.08, the marker sits at 0.075.
	/// </summary>
	public override float GetMarkerY ()
	{
		if(IsWalkable())
		{
			return unitElevation - 0.005f;
			//leave it below the unit so they can click on it
		}
		
		return base.GetMarkerY ();
	}
	
	public override string GetPortraitName()
	{
		return CoreDecoration.GetPortraitName();
	}
	
	public override string GetLargePortrait()
	{
		return CoreDecoration.GetLargePortrait();
	}
	
	public override string GetPortraitAtlas()
	{
		return "ConstructionPortrait";
	}

	/// <summary>
	/// Both cells are refreshed so that wall pieces next to the old spot and the new spot update
	/// their shape.
	/// </summary>
	protected override void OnMoveTileDifferent (Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
	{
		base.OnMoveTileDifferent (oldPos, newPos, oldRotation, newRotation);

		if(InteractsWithWalls()) 
		{
			WallManager.UpdateTiles((int)oldPos.x, (int)oldPos.y, true);
			WallManager.UpdateTiles((int)newPos.x, (int)newPos.y, true);
		}
	}
	
	public override bool ShowPositionMarker(TravellingObject traveller)
	{
		return OnCanWalkHere(traveller, false);
	}
	
	public override bool OnCanWalkHere (TravellingObject traveller = null, bool isWalkingThrough = true)
	{
		if(IsWalkable()) 
		{
			return true;
		}
		
		return base.OnCanWalkHere (traveller, isWalkingThrough);
	}
	
	protected override void OnSetDefaultLayer()
	{
		gameObject.layer = GridLayers.DECORATION;
	}
	
	public override bool OnPickableByAI(UnitObject unit)
	{
		if(CoreDecoration.isStatic || CoreDecoration.isFloor || CoreDecoration.spawnTile > 0) 
		{
			return false;
		}
		
		if(!pickableByTerminator) return false;
		
		return base.OnPickableByAI(unit);
	}
	
	/// <summary>
	/// The static-object refresh is skipped during a full map clear, when every object is being
	/// removed anyway.
	/// </summary>
	protected override void OnRemoved (bool bClearingMap)
	{
		bool hasCore = HasCoreData();

		if(hasCore && IsStatic() && !bClearingMap) 
		{
			MapManager.RefreshStaticObjects();
		}
	}

	public bool InteractsWithWalls()
	{
		return interactsWithWalls;
	}

	public bool IsStatic()
	{
		return CoreDecoration.isStatic;
	}
	
	public int GetRemovalCost()
	{
		return PlayerDecoration.removalCost;
	}
	
	public string GetRemovalResource()
	{
		return PlayerDecoration.removalCostResource;
	}
	
	public bool IsWalkable()
	{
		return CoreDecoration.isFloor;
	}

	public override bool IsFloorTile ()
	{
		return CoreDecoration.isFloor;
	}

	public PlayerDecorationVO PlayerDecoration { get { return PlayerData as PlayerDecorationVO; } }
	public DecorationVO CoreDecoration { get { return CoreData as DecorationVO; } }

}
