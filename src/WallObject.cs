/*
 * Manages a wall tile whose visible model is a separate section object parented under it.
 * SetSection swaps the section in, merges its state models into this object's states, picks up its
 * door and upgrades, and reapplies the state. The ovr fields hold copies of the wall's own models
 * taken in OnCreated, which serve as fallbacks. Moving, hiding, removing and buying all call
 * WallManager.UpdateTiles so neighbouring pieces re-join. A door opens on unit enter, closes on
 * leave, and decides who may walk through.
 */
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8;

public class WallObject : DecorationObject
{
	/// <summary>
	/// Copied in OnCreated from the wall's own states, so later model swaps do not overwrite them.
	/// </summary>
	private StateStruct ovrCompleted;
	private StateStruct ovrRepairing;
	private StateStruct ovrDestroyed;
	
	private GameObject objSection;
	public DoorBehavior doorBehavior;

	private string wallset;
	private string special;
	public bool fussyWallset;

	public GameObject GetPrefab()
	{
		return objSection;
	}

	public bool CanJoinTo(WallObject other)
	{
		// Walls join freely unless either is fussy, in which case their wallsets must match; a
		// fussy "x" and a plain "y" do not join.
		if (!other.IsFussy() && !IsFussy())
			return true;

		return other.GetWallset() == GetWallset();
	}

	public bool IsFussy()
	{
		return fussyWallset;
	}

	public string GetWallset()
	{
		return wallset;
	}

	public void SetSpecial(string prefabName)
	{
		special = prefabName;
	}

	public void OpenDoor()
	{
		if (doorBehavior != null)
		{
			doorBehavior.Open();
		}
	}

	public void CloseDoor()
	{
		if (doorBehavior != null)
		{
			doorBehavior.Close();
		}
	}

	public bool IsDoor()
	{
		return doorBehavior != null;
	}

	public string GetSpecial()
	{
		return special;
	}

	public void SetWallset(string family)
	{
		wallset = family;
	}

	public void SetSection(GameObject section, bool setRotation = false)
	{
		// Destroys the previous section before replacing it; the new one is placed on the WALLS
		// layer and used for touch picking.
		if (objSection)
		{
			Destroy(objSection);
		}
	
		objSection = section;
		this.objSection.layer = (int) GridObject.Layer.WALLS;
		objSection.transform.position = transform.position;
		easyTouchPicker = this.objSection;

		var wall = this.objSection.GetComponent<WallPiece>();
		// For each model, the section's model is used if present; otherwise the one captured at
		// creation is restored, so a previous section's model does not linger.
		SetOverrideModels(completedState, wall.completedState, ovrCompleted);
		SetOverrideModels(destroyedState, wall.destroyedState, ovrDestroyed);
		SetOverrideModels(repairingState, wall.repairingState, ovrRepairing);
		
		var door = objSection.GetComponent<DoorBehavior>();
		if (door != null)
			doorBehavior = door;
		else doorBehavior = null;
		
		// The upgrade parts come from the section, and UpdateUpgrades at the end enables those for
		// the current level.
		upgrades = wall.upgrades;

		if (HasStateInitialized())
			SetState(buildingState);
		else OnSetDefaultState();

		objSection.transform.parent = transform;

		if (setRotation)
			objSection.transform.rotation = transform.rotation;

		UpdateUpgrades();
	}

	protected void SetOverrideModels(StateStruct active, StateStruct section, StateStruct original)
	{
		if (active == null)
		{
			active = section;
		}
		else
		{
			if (section.HasDamaged())
				active.damageModel = section.damageModel;
			else if (original != null)
				active.damageModel = original.damageModel;

			if (section.HasNormal())
				active.normalModel = section.normalModel;
			else if (original != null)
				active.normalModel = original.normalModel;
		}
	}

	protected override void OnMoveTileDifferent(Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
	{
		base.OnMoveTileDifferent(oldPos, newPos, oldRotation, newRotation);
		// Both the old and new tiles are updated so the walls on each side re-join.
		WallManager.UpdateTiles((int) oldPos.x, (int) oldPos.y, true);
		WallManager.UpdateTiles((int) newPos.x, (int) newPos.y, true);
	}

	protected override bool OnAutoRemoveColliders()
	{
		return false;
	}

	public override void OnUnitEnter(TravellingObject traveller)
	{
		base.OnUnitEnter(traveller);
		OpenDoor();
	}

	public override void OnUnitLeave(TravellingObject traveller)
	{
		base.OnUnitLeave(traveller);
		CloseDoor();
	}

	public override void OnStartPlaceMode()
	{
		// Loads the special piece if one is set, otherwise "wall_a" from the wallset.
		if (!string.IsNullOrEmpty(special))
			SetSection(PrefabManager.LoadWallPiece(wallset, special));
		else
			SetSection(PrefabManager.LoadWallPiece(wallset, "wall_a"));

		base.OnStartPlaceMode();
	}

	protected override void OnChangeHidden()
	{
		var tile = GetPos();
		WallManager.UpdateTiles((int) tile.x, (int) tile.y, true);
	}

	public override bool DoesAutoPlace()
	{
		return true;
	}

	protected override void OnRemoved(bool bClearingMap)
	{
		// When the whole map is being cleared, the neighbour update is skipped.
		if (!bClearingMap)
		{
			var tile = GetPos();
			WallManager.UpdateTiles((int) tile.x, (int) tile.y, true);
		}

		base.OnRemoved(bClearingMap);
	}

	protected override void OnDuplicate(GridObject duplicate)
	{
		var that = duplicate as WallObject;
		// The duplicate gets its own clone of the section, because SetSection reparents and may
		// destroy the section it receives.
		that.SetSection(Object.Instantiate(objSection));
	}

	protected override void OnSetDefaultLayer()
	{
		this.gameObject.layer = (int)GridObject.Layer.WALLS;
		MeshRenderer[] meshRenderers = this.GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer meshRender in meshRenderers)
		{
			meshRender.gameObject.layer = (int)GridObject.Layer.WALLS;
		}
	}

	public override bool OnCanWalkHere(TravellingObject traveller = null, bool isWalkingThrough = true)
	{
		// Destroyed walls are always passable. A door with no traveller uses the move-grid
		// observer, and with neither is passable only within the local alliance. A traveller must
		// be in the map alliance and be able to use doors.
		if (IsDead(false))
		{
			return true;
		}

		if (IsDoor())
		{
			if (traveller == null)
				traveller = GameManager.GetMoveGridObserver();
			
			if (traveller == null && !IsInLocalAlliance())
				return false;
			
			if (traveller != null)
			{
				if (!traveller.IsInMapAlliance() || !traveller.CanUseDoors())
					return false;
			}
			
			return true;
		}

		return base.OnCanWalkHere(traveller);
	}

	public override bool ShowPositionMarker(TravellingObject traveller)
	{
		// Position markers are shown only over destroyed walls.
		return IsDead(false);
	}

	public override void OnSetDefaultState()
	{
		if (IsDead(false))
		{
			SetState(BuildingState.Destroyed);
		}
		else
		{
			SetState(BuildingState.Completed);
		}
	}

	public override void OnPurchased()
	{
		OnChangeHidden();

		base.OnPurchased();
	}

	protected override void OnCreated()
	{
		if (ovrCompleted == null)
			ovrCompleted = CopyModels(completedState);

		if (ovrRepairing == null)
			ovrRepairing = CopyModels(repairingState);

		if (ovrDestroyed == null)
			ovrDestroyed = CopyModels(destroyedState);

		base.OnCreated();
	}

	private static StateStruct CopyModels(StateStruct state)
	{
		// Copies only the two model references into a new StateStruct, so later writes to the
		// active state leave the saved copies unchanged.
		if (state == null)
			return null;

		var copy = new StateStruct();
		copy.damageModel = state.damageModel;
		copy.normalModel = state.normalModel;
		return copy;
	}
}
