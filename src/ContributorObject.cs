/*
 * Gives a defensive grid structure its combat stats, its range display and a timed disabled state.
 * Each stat getter prefers the player-level value and falls back to the core definition when that
 * value is zero. When the local player selects or moves it, it shows a range ring and vision tiles
 * that stop at obstructing objects. DisableFor records an end time in the player data, and
 * ContributorThink runs on each update to count that time down and re-enable the structure once it
 * has passed.
 */
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using UnityEngine;

[AddComponentMenu("RaldaRex/Grid Objects/Contributor")]
public class ContributorObject : BuildableObject
{
	GameObject activeNeutralizeFX;

	/// <summary>
	/// Pooled range ring; it is created on the first ShowRenderRange and kept until
	/// HideRenderRange.
	/// </summary>
	RenderRange renderRange;

	/// <summary>
	/// Pooled tile markers placed by the last ShowRenderRange; RemoveVisionTiles returns them to
	/// the pool.
	/// </summary>
	List<GameObject> visionTiles;

	/// <summary>
	/// Set while a disable is in effect, so ContributorThink calls OnEnabled exactly once after the
	/// end time passes.
	/// </summary>
	bool wasDisabled = false;

	int disableDuration;

	public GameObject neutralizeFX;

	/// <summary>
	/// Per-map grid of tiles that already hold a marker, so tiles reached by several sight lines
	/// get only one.
	/// </summary>
	bool[,] visionTileLookup;

	/// <summary>
	/// The new level's stats go into the player record, where the getters below use them in place
	/// of core values as long as they are non-zero.
	/// </summary>
	protected override void FromBuildingLevelVO (BuildingLevelVO vo)
	{
		PlayerContributor.attack = vo.contributorAttack;

		PlayerContributor.attackRadius = vo.contributorRadius;

		PlayerContributor.accuracy = vo.contributorAccuracy;

		PlayerContributor.attackCooldown = vo.contributorAttackCooldown;

		PlayerContributor.blastRadius = vo.contributorBlastRadius;

		base.FromBuildingLevelVO (vo);
	}

	protected override void OnSetDefaultLayer()
	{
		gameObject.layer = GridLayers.STRUCTURE;

		MeshRenderer[] meshes = GetComponentsInChildren<MeshRenderer>();
		foreach(MeshRenderer m in meshes)
		{
			m.gameObject.layer = GridLayers.STRUCTURE;
		}
	}

	/// <summary>
	/// The check is skipped if this contributor ignores line of sight, or if the target is a
	/// traveller or contributor that opts out of it; otherwise the base class decides.
	/// </summary>
	public override bool ShouldDoLineOfSight(GridObject target)
	{
		if(DoesIgnoreLineOfSight()) return false;

		TravellingObject to = target as TravellingObject;
		ContributorObject co = target as ContributorObject;
		
		if(to != null && !to.HasLineOfSightCheck()) return false;

		if(co != null && !co.HasLineOfSightCheck()) return false;

		return base.ShouldDoLineOfSight(target);
	}

	/// <summary>
	/// Applies the same opt-out rules as ShouldDoLineOfSight, but to cover checks.
	/// </summary>
	public override bool ShouldDoCoverChecks(GridObject target)
	{
		if(DoesIgnoreCover()) return false;

		TravellingObject to = target as TravellingObject;
		ContributorObject co = target as ContributorObject;
		
		if(to != null && !to.HasCoverCheck()) return false;

		if(co != null && !co.HasCoverCheck()) return false;

		return base.ShouldDoCoverChecks(target);
	}

	protected override void OnMoveTile (Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
	{
		if(IsLocalPlayers() && IsSelected()) 
		{
			ShowRenderRange();
		}

		base.OnMoveTile (oldPos, newPos, oldRotation, newRotation);
	}

	public override int GetMaxHealth ()
	{
		return PlayerContributor.healthMax;
	}

	public override void OnSelected ()
	{
		ShowRenderRange();

		
		base.OnSelected ();
	}

	public override void OnUpdate()
	{	
		if(playerData!=null)
		{
			ContributorThink();
		}

		base.OnUpdate();
	}

	public override string GetPortraitName()
	{
		return CoreContributor.GetPortraitName();
	}

	public override string GetLargePortrait()
	{
		return CoreContributor.GetLargePortrait();
	}

	public override string GetPortraitAtlas()
	{
		return "DefencePortrait";
	}

	public override void OnDeselected ()
	{
		HideRenderRange();
		
		
		base.OnDeselected ();
	}

	public override void OnFinishMoveMode ()
	{
		if(IsLocalPlayers() && IsSelected())
		{
			ShowRenderRange();
		}
		
		base.OnFinishMoveMode ();
	}

	public override void OnGhostMove (Vector3 oldPos, Vector3 newPos, int oldRotation, int newRotation)
	{
		if(IsSelected() && IsLocalPlayers()) ShowRenderRange();

		base.OnGhostMove (oldPos, newPos, oldRotation, newRotation);
	}

	/// <summary>
	/// Restores a disable that is already stored in the player data: it shows the effect without
	/// setting a new end time and sets wasDisabled so it will be re-enabled later.
	/// </summary>
	protected override void OnSetPlayerData ()
	{
		if(IsDisabled())
		{
			OnDisabled(false);
			wasDisabled = true;
		}
		
		base.OnSetPlayerData ();
	}

	/// <summary>
	/// Deselecting first returns the range ring and vision tiles to the pool before the object goes
	/// away.
	/// </summary>
	protected override void OnKilled ()
	{
		OnDeselected();
		
		base.OnKilled ();
	}

	protected override void OnRemoved (bool bClearingMap)
	{
		OnDeselected();

		base.OnRemoved (bClearingMap);
	}

	protected virtual void OnDisabled(bool isNewDisable)
	{
		ShowNeutralizeEffect();
		CreateTimeProgress(TimeProgressType.CONTRIBUTOR, true);
	}

	protected virtual void OnEnabled()
	{
		HideNeutralizeEffect();
		RemoveTimeProgress();
	}

	public int GetBlastRadius()
	{
		if(PlayerContributor.blastRadius == 0) return CoreContributor.blastRadius;

		return PlayerContributor.blastRadius;
	}

	public bool HasCoverCheck()
	{
		return !CoreContributor.isNoCoverCheck;
	}

	public bool HasLineOfSightCheck()
	{
		return !CoreContributor.isNoLineOfSightCheck;
	}

	public bool DoesIgnoreCover()
	{
		return CoreContributor.isIgnoreCover;
	}

	public bool DoesIgnoreLineOfSight()
	{
		return CoreContributor.isIgnoreLineOfSight;
	}

	/// <summary>
	/// The end time is absolute game time: if time is 100 and duration is 30, disabledUntil becomes
	/// 130 and IsDisabled is true until time reaches 130. Calls made while already disabled do not
	/// extend it.
	/// </summary>
	public void DisableFor(int duration)
	{
		if(IsDisabled()) 
		{
			DBG.Log("ContributorObject::DisableFor", "Contributor is already disabled..");
			return;
		}

		PlayerContributor.disabledUntil = GameManager.GetTime() + duration;
		OnDisabled(true);

		disableDuration = duration;
		wasDisabled = true;
	}

	public bool IsDisabled()
	{
		return PlayerContributor.disabledUntil > GameManager.GetTime();
	}

	public bool DetectsStealth()
	{
		return CoreContributor.detectStealthUnits;
	}


	/// <summary>
	/// While disabled, it feeds the progress bar the remaining time, clamped at 0 (at time 115 with
	/// end 130 and duration 30, that is 15 of 30). When the end passes, it re-enables once and
	/// clears the flag.
	/// </summary>
	public void ContributorThink()
	{
		bool disabled = IsDisabled();

		if(disabled)
		{
			int end = PlayerContributor.disabledUntil;
			int current = GameManager.GetTime();
			int diff = Mathf.Max(end-current, 0);
			
			SetTimeProgress(disableDuration, diff);
		}

		if(wasDisabled && !disabled)
		{
			DBG.Log("ContributorObject::ContributorThink", "Contributor is no longer disabled");
			OnEnabled();
			wasDisabled = false;
		}
	}
	
	
	/// <summary>
	/// Creates at most one effect, placed at FXPoint if there is one, and parents it so it moves
	/// with the structure.
	/// </summary>
	public void ShowNeutralizeEffect()
	{
		if(activeNeutralizeFX!=null || neutralizeFX==null) return;

		Vector3 pos = transform.position;
		Quaternion rot = transform.rotation;

		if(FXPoint!=null)
		{
			pos = FXPoint.transform.position;
			rot = FXPoint.transform.rotation;
		}
		activeNeutralizeFX = Instantiate(neutralizeFX, pos, rot) as GameObject;

		activeNeutralizeFX.transform.parent = transform;
	}

	public void HideNeutralizeEffect()
	{
		if(activeNeutralizeFX!=null)
		{
			Destroy(activeNeutralizeFX);
			activeNeutralizeFX = null;
		}
	}

	/// <summary>
	/// Creates the list on first use so the later Add calls in AddVisionTile have a list to fill.
	/// </summary>
	public void RemoveVisionTiles()
	{
		if(visionTiles==null) visionTiles = new List<GameObject>();

		foreach(GameObject o in visionTiles)
		{
			PrefabManager.Destroy("GameLogic", o);
		}

		visionTiles.Clear();
	}

	/// <summary>
	/// The ring is reused, but vision tiles are rebuilt on every call, so moving the ghost
	/// refreshes them.
	/// </summary>
	public void ShowRenderRange()
	{
		if(renderRange==null)
		{
			GameObject go = PrefabManager.PoolGameLogic("HUD/RangeIndicator");
			renderRange = go.GetComponent<RenderRange>();	

			if(FXPoint!=null) renderRange.SetParent(FXPoint);
			else renderRange.SetParent(transform, new Vector3(0, 0.25f, 0));

			// The radius is read only when the indicator is created, so a
			// later radius change shows only after it is hidden and shown again.
			renderRange.SetRange(GetAttackRadius());
		}

		GameObject visionPrefab = GameSettings.Prefabs.turretVisionTile;

		if(visionPrefab == null)
		{
			return;
		}

		RemoveVisionTiles();
		
		visionTileLookup = new bool[GameSettings.Read.mapSizeX, GameSettings.Read.mapSizeY];

		if(!DoesIgnoreLineOfSight())
		{
			// Walks a sight line from this position to each point in the attack circle and places
			// markers along it until AddVisionTile reports an obstruction.
			List<Vector2> tiles = MapManager.GetPointsInCircle((int)GetPos().x, (int)GetPos().y, GetAttackRadius(), true);
			
			foreach(Vector2 tile in tiles)
			{
				if(!DoesIgnoreLineOfSight())
				{
					List<Vector2i> lineTiles = MapManager.CalculateLineOfSight(GetPos(), tile);

					foreach(Vector2i cTile in lineTiles)
					{
						if(AddVisionTile(cTile)) break;
					}
				}
			}
		}
		else
		{
			List<Vector2> tiles = MapManager.GetPointsInCircle((int)GetPos().x, (int)GetPos().y, GetAttackRadius(), false);

			foreach(Vector2 tile in tiles)
			{
				AddVisionTile(Vector2i.From(tile));
			}
		}
	}

	/// <summary>
	/// Returns true only when an obstructing object stands on the tile, which ends the current
	/// sight line; that tile gets no marker. This object's own tile, out-of-map tiles and tiles
	/// already marked return false, so the walk goes on.
	/// </summary>
	bool AddVisionTile(Vector2i tile)
	{
		GridObject go = MapManager.GetObjectAtPos<GridObject>(tile.x, tile.y);
		if(go == this) return false;

		if(go!=null && go.DoesObstruct(this))
		{
			return true;
		}

		if(GameUtil.IsOutOfRange(tile.x, tile.y)) return false;

		if(visionTileLookup[tile.x, tile.y]) return false;

		GameObject visionPrefab = GameSettings.Prefabs.turretVisionTile;
		GameObject visionTile = PrefabManager.PoolGameLogic(visionPrefab);
		visionTile.transform.position = new Vector3(tile.x, 0.05f, tile.y);
		
		visionTiles.Add(visionTile);

		visionTileLookup[tile.x, tile.y] = true;

		return false;
	}

	/// <summary>
	/// Zero counts as unset: with player cooldown 0 and core cooldown 5, the result is 5. The same
	/// rule applies to the three getters below.
	/// </summary>
	public int GetAttackCooldown()
	{
		if(PlayerContributor == null || PlayerContributor.attackCooldown == 0) return CoreContributor.attackCooldown;

		return PlayerContributor.attackCooldown;
	}

	public int GetAccuracy()
	{
		if (PlayerContributor == null || PlayerContributor.accuracy == 0)
			return CoreContributor.accuracy;

		return PlayerContributor.accuracy;
	}

	public int GetAttackRadius()
	{
		if (PlayerContributor == null || PlayerContributor.attackRadius == 0)
			return CoreContributor.attackRadius;

		return PlayerContributor.attackRadius;
	}

	public int GetAttackAmount()
	{
		if (PlayerContributor == null || PlayerContributor.attack == 0)
			return CoreContributor.attack;

		return PlayerContributor.attack;
	}

	public bool UsesAmmo()
	{
		return CoreContributor.attackAmmoCost > 0;
	}

	public string GetAttackResource()
	{
		return GameManager.SetupData.contributorAmmoResource;
	}

	public int GetAttackAmmo()
	{
		return CoreContributor.attackAmmoCost;
	}

	/// <summary>
	/// Also returns the vision tiles, so OnDeselected, OnKilled and OnRemoved all leave no markers
	/// behind.
	/// </summary>
	public void HideRenderRange()
	{
		if(renderRange!=null)
		{
			PrefabManager.Destroy("GameLogic", renderRange.gameObject);
			renderRange = null;
		}
		
		RemoveVisionTiles();
	}

	/// <summary>
	/// The as-casts give null when the data is of another type.
	/// </summary>
	public PlayerContributorVO PlayerContributor { get { return PlayerData as PlayerContributorVO; } }
	public ContributorVO CoreContributor { get { return CoreData as ContributorVO; } }

}
