/*
 * Serves as the base component for objects placed on a tile grid. It holds a shared definition
 * record (CoreData) and a per-player record (PlayerData), and converts between the world
 * transform, grid column/row and a server position. It works out occupied tiles, distances and
 * line of sight by querying MapManager. Combat is tracked in two lists: each attacker keeps
 * outgoing AttackData records, and each target keeps incoming AttackInfo entries whose health
 * change has already been applied but whose presentation waits until the attacker clears them, the
 * object dies or is removed, or a 4-second OnUpdate timeout passes. Awake creates the collections,
 * SetCoreData must come before anything that reads CoreData, and SetPlayerData positions the
 * object and runs OnInitialise once. Health changes fire the OnDamaged, OnHealed, OnKilled and
 * OnRevive hooks, which subclasses override along with the many other virtual On... methods.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;

public class GridObject : CachedMB
{
	/// <summary>
	/// Unity layers of map objects; walls share the structure layer.
	/// </summary>
	public enum Layer
	{
		WALLS = GridLayers.STRUCTURE
	}

	/// <summary>
	/// Shared by all instances. StartThinking and StopThinking keep membership in step with each
	/// object's isThinking flag, and RemoveFromScene calls StopThinking so a removed object leaves
	/// the set.
	/// </summary>
	public static HashSet<GridObject> thinkers = new HashSet<GridObject>();
	/// <summary>
	/// Written by SetLoot and returned by GetLootAmount. OnTakeAttackInfo resets it to 0 after
	/// processing a killing attack, so the loot is granted at most once per SetLoot.
	/// </summary>
	protected int overrideLootAmount = 0;
    /// <summary>
    /// A value of 0 means no timeout is pending. ResetIncomingAttackUpdate sets it to Time.time +
    /// 4, and OnUpdate flushes attacksIncoming once that time passes, then sets it back to 0.
    /// </summary>
    protected float nextIncomingAttackUpdate = 0f;
    protected string overrideLootType = string.Empty;
	/// <summary>
	/// Attacks whose damage has already been applied through TakeAttackInfo(isQueued: true) but
	/// whose OnTakeAttackInfo presentation is still waiting for delivery.
	/// </summary>
	protected List<AttackInfo> attacksIncoming;
	/// <summary>
	/// AttackData records this object has sent. FlushOutgoingAttacks forces delivery of their
	/// queued targets when this object dies or is removed.
	/// </summary>
	protected List<AttackData> attacksOutgoing;
    /// <summary>
    /// One FIFO queue per category name. It is created in Awake, and a category's queue is created
    /// the first time PushAction uses that category.
    /// </summary>
    protected Dictionary<string, Queue<ActionVO>> actionQueue;
	protected int fingerIndex = -1;
	protected PlayerGridObjectVO playerData;
	protected GridObjectVO coreData;
	protected GameObject easyTouchPicker;
	/// <summary>
	/// Read through GetUnitAbove, which reports null while the stored unit is dead. SetMapPosition
	/// asks this unit to reset its object-beneath link after every move.
	/// </summary>
	protected TravellingObject unitAbove;
	/// <summary>
	/// Set only on the copy made by Duplicate, where it points back to the object that was copied.
	/// </summary>
	protected GridObject parentCopy;
	/// <summary>
	/// Cached result of GetTileList(GetTileMapPos()). It stays empty from Awake until
	/// UpdateTileList runs with PlayerData set, and DistFloat and the sight checks iterate it.
	/// </summary>
	protected List<Vector2i> tileList;
	protected GameObject prefab;
	/// <summary>
	/// Created lazily by CreatePivotObject and then reused; it is never recreated while the
	/// reference is non-null.
	/// </summary>
	protected GameObject pivot;
	/// <summary>
	/// Compared against Time.realtimeSinceStartup, so attack cooldowns ignore Time.timeScale.
	/// </summary>
	protected float nextAttackTime;
    /// <summary>
    /// Name of the pending action. Null or empty means none, and OnUpdate clears it once
    /// nextClearActionTime passes without a ClearAction call.
    /// </summary>
    protected string actionName;
	protected bool initialised = false;
	protected bool isThinking = false;
    protected bool isHidden = false;
	/// <summary>
	/// Holds the GameObjects tagged Recolourable under this object. It is set to null when none
	/// exist, so SetRecolourMaterials can return early.
	/// </summary>
	protected ArrayList recolorObjects;
    /// <summary>
    /// Rotation step used by GetRotation when there is no PlayerData, for example on a Duplicate
    /// copy. SetRotation updates it on every call.
    /// </summary>
    protected int tempRotation;
    private SimpleDict sessionData;
	protected List<GameObject> splatEffectList;

	[Header("Base Settings")]
	public AudioClip[] selectionSound;
	public Transform FXPoint = null;
	public GameObject shadowObject = null;
	public GameObject selectObject = null;
	public GameObject deselectObject = null;
	public Animation animObject;
    /// <summary>
    /// Read from the attacker, not the target: GetAttackDestination aims at the target's FX point
    /// without adding attackDestinationOffset when this flag is set.
    /// </summary>
    public bool ignoreAttackDestination;

	// Inspector Settings
	public float healthBarOffset = 1f;
	public float attackDestinationOffset = 0.5f;

	// only assigned to these for viewing purposes in the inspector.
	[Header("Core Data")]
	public PlayerGridObjectVO playerInspect;
	public GridObjectVO coreInspect;
	/// <summary>
	/// Created on the first AddDamageString outside release mode. It stays null otherwise, which
	/// PrintDamageStrings tolerates.
	/// </summary>
	private List<string> _damageStrings;

	public SimpleDict SessionData
	{
		get
		{
			return sessionData;
		}
	}

	/// <summary>
	/// Rebuilds the list from scratch on each call, so objects that lost the tag drop out. An empty
	/// result is stored as null, and the method returns whether any object was found.
	/// </summary>
	public bool FindRecolourArray(GameObject gameObject)
	{		
		recolorObjects = new ArrayList();
		FindRecolourObjects(gameObject);

		if (recolorObjects.Count > 0)
		{
			return true;
		}
		else
		{
			recolorObjects = null;
			return false;
		}
	}

	public void AddDamageString(string dmgString)
	{
		// In release mode the string is neither logged nor stored.
		if (GameSettings.Read.releaseMode)
		{
			return;
		}

		DBG.Log(dmgString);
		if (_damageStrings == null)
		{
			_damageStrings = new List<string>();
		}

		_damageStrings.Add(dmgString);
	}

	public void PrintDamageStrings()
	{
		if (_damageStrings != null)
		{
			foreach (string str in _damageStrings)
			{
				DBG.Log("=> " + str);
			}
		}
	}

	/// <summary>
	/// Depth-first walk that tests the root itself before its children. Results reach the caller
	/// only through recolorObjects, which must already exist; FindRecolourArray creates it before
	/// calling. The return value is always null.
	/// </summary>
	public GameObject FindRecolourObjects(GameObject searchObject)
	{
		if (searchObject.CompareTag("Recolourable"))
		{
			recolorObjects.Add(searchObject);
		}
		
		if (searchObject.transform.childCount > 0)
		{
			foreach (Transform child in searchObject.transform)
			{
				FindRecolourObjects(child.gameObject);
			}
		}
		
		return null;
	}

	/// <summary>
	/// Maps rotation steps 0, 1, 2 and 3 to +Z, +X, -Z and -X. Any other value, such as -1, leaves
	/// the delta at Vector3.zero.
	/// </summary>
	public Vector3 DirectionDelta()
	{
        Vector3 delta = Vector3.zero;
        int rot = GetRotation();
		
		if (rot == 0)
		{
			delta.z += 1;
		}
		
		if (rot == 1)
		{
			delta.x += 1;
		}
		
		if (rot == 2)
		{
			delta.z -= 1;
		}
		
		if (rot == 3)
		{
			delta.x -= 1;
		}
		
		return delta;
	}

    public void SetRecolourMaterials(Material newMat)
    {
		// if there is nothing to recolor...then dont' run...
		if (recolorObjects == null)
		{
			return;
		}

		foreach (GameObject go in recolorObjects)
        {
            // Assumes every collected object has a Renderer. Assigning sharedMaterial changes the
            // material asset reference, not a per-instance copy.
            go.GetComponent<Renderer>().sharedMaterial = newMat;
        }
    }

	public Material FindRecolourMaterial(GameObject gameObject)
	{
		GameObject obj = FindRecolourObject(gameObject);
        if (obj != null)
        {
            return obj.GetComponent<Renderer>().sharedMaterial;
        }

		return null;
	}

	/// <summary>
	/// Returns the first tagged object in depth-first pre-order, checking the root before its
	/// children, or null if none is tagged. FindRecolourMaterial uses it to read that object's
	/// shared material.
	/// </summary>
	public GameObject FindRecolourObject(GameObject gameObject)
	{
		GameObject returnObject;

		if (gameObject.CompareTag("Recolourable"))
		{
			return gameObject;
		}
		
		if (gameObject.transform.childCount > 0)
		{
			foreach (Transform child in gameObject.transform)
			{
				returnObject = FindRecolourObject(child.gameObject);
				
				if (returnObject != null)
				{
					return returnObject;
				}
			}
		}
		
		return null;
	}

	public void SetFingerIndex(int index)
	{
		fingerIndex = index;
	}
	
	public int GetFingerIndex()
	{
		return fingerIndex;
	}

	/// <summary>
	/// Calling it again while already thinking does nothing, so the set never holds duplicates and
	/// the flag always matches membership.
	/// </summary>
	public void StartThinking()
    {
        if (!isThinking)
        {
            thinkers.Add(this);
            isThinking = true;
        }
    }

    public void StopThinking()
    {
        if (isThinking)
        {
            thinkers.Remove(this);
            isThinking = false;
        }
    }

    /// <summary>
    /// Hiding deactivates the whole GameObject, so its own Update-driven behaviour stops too.
    /// OnChangeHidden runs after the active state has changed.
    /// </summary>
    public void SetHidden(bool bHidden)
    {
        isHidden = bHidden;
        SetActive (!bHidden);
        OnChangeHidden();
    }

    public bool IsHidden()
    {
        return isHidden;
    }

    public bool IsThinking()
    {
        return isThinking;
    }
	
	public void PlaySelectionSound()
	{
		if (selectionSound != null && selectionSound.Length > 0)
		{
			// Picks one clip at random from the array on each call.
			AudioClip clip = selectionSound[GameUtil.GetRandom(0, selectionSound.Length - 1)];

			AudioManager.Play(clip, SoundType.Effects);
		}
    }
	
	public GridObject GetParentCopy()
	{
		return parentCopy;
	}

	/// <summary>
	/// The copy shares the same CoreData reference. OnDuplicate runs before the rotation is copied,
	/// and SetRotation stores the step in the copy's tempRotation, plus its PlayerData if
	/// OnDuplicate gave it one.
	/// </summary>
	public GridObject Duplicate()
	{
		GridObject copy = CoreData.CreatePrefab();
		copy.SetCoreData(CoreData);

		OnDuplicate(copy);
        copy.SetRotation(GetRotation());
        copy.parentCopy = this;
		
		return copy;
	}

	public bool IsTerrainTile()
	{
		return this is TerrainObject;
	}

	/// <summary>
	/// Compares the two objects' rotated footprints, so any overlap of multi-tile rects counts as
	/// sharing a tile.
	/// </summary>
	public bool IsOnSameTile(GridObject gridObject)
	{
		return GameUtil.DoRectsOverlap(GetRotatedRect(), gridObject.GetRotatedRect());
	}

	/// <summary>
	/// Refreshes the cached footprint from the tile-map position and the current rotation. Callers
	/// are SetMapPosition and SetRotation.
	/// </summary>
	public void UpdateTileList()
	{
		// NOTE: PlayerData can be null for TerrainObjects as they're created 
		// on initialisation
		if (PlayerData == null)
		{
			return;
		}

		tileList = GetTileList(GetTileMapPos());
	}

	/// <summary>
	/// rect.x/y are rounded to the nearest whole tile, so a rotated rect with fractional origin like
	/// -0.0001 maps to tile 0. Width and height are truncated.
	/// </summary>
	public List<Vector2i> GetTileList(Vector2 position, int rotation = -1)
	{
		List<Vector2i> list = new List<Vector2i>();

		// A single-tile object ignores rotation and simply converts the position.
		if (IsSingleTile())
		{
			list.Add(Vector2i.From(position));

			return list;
		}

		// Example: a 2-column, 3-row rect at (4, 5) adds tiles column by column: (4,5), (4,6),
		// (4,7), (5,5), (5,6), (5,7).
		Rect rect = GetTileMapRect(position, rotation);
		int cols = (int)rect.width;
		int rows = (int)rect.height;
		int posX = Mathf.RoundToInt(rect.x);
		int posY = Mathf.RoundToInt(rect.y);

		for (int i = 0; i < cols; i++)
		{
			for (int k = 0; k < rows; k++)
			{
				list.Add(new Vector2i(posX + i, posY + k));
			}
		}

		return list;
	}

	/// <summary>
	/// Parents a child named "Pivot" at local (0, healthBarOffset, 0). The local position set last
	/// overrides the world position assigned just before it.
	/// </summary>
	public GameObject CreatePivotObject()
	{
		if (pivot != null)
		{
			return pivot;
		}
		
		pivot = new GameObject("Pivot");
		pivot.transform.parent = transform;
		pivot.transform.position = transform.position;
		pivot.transform.localPosition = new Vector3(0f, healthBarOffset, 0f);

		return pivot;
	}

	public List<Vector2i> GetTileList()
	{
		return tileList;
	}

	/// <summary>
	/// Adds 1 to the shop count for this object's type and id; TakeShopCount passes -1 to undo it.
	/// OnPurchased calls this for the local player's objects.
	/// </summary>
	public void AddShopCount()
	{
		com.raldaRex.dv8.game.GameManager.UpdateShopCount(GetCoreType(), GetCoreId(), 1);
	}

	public void TakeShopCount()
	{
		com.raldaRex.dv8.game.GameManager.UpdateShopCount(GetCoreType(), GetCoreId(), -1);
	}

	public void ShowTooltip()
	{
		if (OnCanShowTooltip())
		{
			GameManager.UI.ShowToolTip(this);
		}
	}

	public void HideTooltip()
	{
		GameManager.UI.RemoveToolTip(this);
	}

	/// <summary>
	/// Converts a rotation step to a Unity Y angle: step 1 gives -90, step 3 gives -270.
	/// </summary>
	public float ToUnityRotation(int rotation)
	{
		return rotation * -90f;
	}

	/// <summary>
	/// Grows the rotated footprint by the subclass spacing on every side. Example: rect (2, 3, 2,
	/// 2) with spacing 1 becomes (1, 2, 4, 4).
	/// </summary>
	public Rect GetSpacingRect(GridObject mover = null, int rotation = -1)
	{
		float spacing = OnGetTileSpacing(mover);
		Rect rect = GetRotatedRect(rotation);
        float spacings = spacing * 2f;

		rect.x -= spacing;
		rect.y -= spacing;
		rect.width += spacings;
		rect.height += spacings;

		return rect;
	}

	/// <summary>
	/// Does nothing when the record is not in the list. Otherwise OnClearOutgoingAttack receives
	/// the record's first AttackInfo.
	/// </summary>
	public void ClearOutgoingAttack(AttackData attackData)
	{
		if (attacksOutgoing.Contains(attackData))
		{
			attacksOutgoing.Remove(attackData);
			OnClearOutgoingAttack(attackData.GetFirst());
		}
	}

	public void ClearOutgoingAttack(AttackInfo attackInfo)
	{
		// Only the first AttackData that contains the info is changed. The break also leaves the
		// foreach before the modified attacksOutgoing list could throw on its next MoveNext.
		foreach (AttackData attackData in attacksOutgoing)
		{
			if (attackData.targets.Contains(attackInfo))
			{
				DBG.Warning("GridObject::ClearOutgoingAttack", GetIdentityString() + " is clearing attack to " + attackInfo.target.GetIdentityString() + " (" + attackInfo.damage + " damage)");
				attackData.targets.Remove(attackInfo);

				// The list of attacks was cleared, but the AttackData tracker wasn't
				// so we'll clear it from the attacksOutgoing list
				if (attackData.targets.Count == 0)
				{
					attacksOutgoing.Remove(attackData);
				}
				
				OnClearOutgoingAttack(attackInfo);
				
				break;
			}
		}
	}

	public Rect GetRotatedRect(int rotation = -1)
	{
		return GetRotatedRect(GetPos(), rotation);
	}

	/// <summary>
	/// A 1x1 object skips rotation and returns the unrotated unit rect at the position.
	/// </summary>
	public Rect GetRotatedRect(Vector2 position, int rotation = -1)
	{
		Vector2 size = GetSize();
		float cols = size.x;
		float rows = size.y;
        
        if (cols == 1 && rows == 1)
        {
            return new Rect(position.x, position.y, cols, rows);
        }
        
        // A rotation of -1 means the angle is taken from PlayerData.rotation or, without
        // PlayerData, from the transform's yaw negated. Any other value is treated as a rotation
        // step.
        float rot = transform.rotation.eulerAngles.y;
        
		// NOTE: THIS IS NOT FOOL PROOF!!
        if (rotation == -1)
        {
            if (PlayerData != null)
            {
				// Negating ToUnityRotation gives positive degrees: step 1 becomes 90.
				rot = -ToUnityRotation(PlayerData.rotation);
            }
            else
            {
                rot = -rot;
            }
        }
        else
        {
            rot = -ToUnityRotation(rotation);
        }

        // Rotates around the centre of the origin tile, so the origin tile stays in place and the
        // rest of the footprint swings around it.
        Vector2 pivot = position + new Vector2(0.5f, 0.5f);
        return GameUtil.GetRotatedRect(position, pivot, cols, rows, rot);
	}
		
	/// <summary>
	/// The order matters: the data is stored before OnSetPlayerData and positioning read it, and
	/// OnInitialise runs only on the first call, after the object has been placed.
	/// </summary>
	public void SetPlayerData(PlayerGridObjectVO vo)
	{
		playerData = vo;
		playerInspect = vo;
		
		OnSetPlayerData();
		// The upward position is 0, and the tile map is not refreshed here because
		// SetPositionFromVO passes bUpdateTileMap as false.
		SetPositionFromVO(0f, vo.rotation, vo.rowPosition, vo.colPosition);
		
		if (!initialised)
		{
			initialised = true;
			OnInitialise();
		}
	}

	/// <summary>
	/// Must run before anything that reads CoreData, such as GetSize, GetMaxHealth or GetNumRows.
	/// </summary>
	public void SetCoreData(GridObjectVO vo)
	{
		coreData = vo;
		coreInspect = vo;
		
		OnSetCoreData();

		// Subclasses that return true from ActLikeBorderTile get a BorderMarker component added to
		// their GameObject.
		if (ActLikeBorderTile())
		{
			gameObject.AddComponent<BorderMarker>();
		}
	}

	/// <summary>
	/// Destroys the shadow permanently. HideShadow and ShowShadow only toggle it and need it to
	/// still exist.
	/// </summary>
	public void RemoveShadow()
	{
		if (shadowObject != null)
		{
			Destroy(shadowObject);
			shadowObject = null;
		}
	}
    
    public void HideShadow()
    {
        if (shadowObject != null)
        {
            shadowObject.SetActive(false);
        }
    }

	/// <summary>
	/// When the "highSpec" setting is true the shadow object is hidden; otherwise it is shown.
	/// Start calls this once.
	/// </summary>
	public void UpdateShadowVisible()
	{
		if (SettingsManager.GetBool("highSpec"))
		{
			HideShadow();
		}
		else
		{
			ShowShadow();
		}
	}
	
	public void ShowShadow()
	{
		if (shadowObject != null)
		{
			shadowObject.SetActive(true);
		}
	}

	/// <summary>
	/// Moves the object to column/row (-1, -1), the value IsSpawned treats as off the map. This
	/// goes through SetMapPosition, so the tile map and PlayerData are updated as well.
	/// </summary>
	public void Despawn()
    {
        ColumnRow cr = new ColumnRow(-1, -1);
        SetMapPosition(cr.ToVec2());
    }

	/// <summary>
	/// Objects without PlayerData, such as terrain tiles, fall back to the Unity instance ID, which
	/// is only unique within the current session.
	/// </summary>
	public string GetUniqueId()
	{
		if (PlayerData == null)
		{
			return gameObject.GetInstanceID().ToString();
		}
		else
		{
			return PlayerData.uniqueId;
		}
	}

	public bool IsSpawned()
	{
		ColumnRow colRow = GetColRow();

		return colRow.column != -1 && colRow.row != -1;
	}
	
	public void SetPrefab(GameObject prefab)
    {
        this.prefab = prefab;
    }
    
    public GameObject GetPrefab()
    {
        return prefab;
    }
    
    /// <summary>
    /// A losMod of -1 means no per-player override. The result feeds OnGetDoesObstruct (0
    /// obstructs) and OnGetIsCoverFor (above 0 gives cover).
    /// </summary>
    public int GetLineOfSight()
    {
        if (PlayerData != null && PlayerData.losMod != -1)
        {
            return PlayerData.losMod;
        }
        
        return (int)CoreData.lineOfSightMod;
    }
    
    private void OnDestroy()
    {
    }
	
	// ---------------- GETTERS & SETTERS ----------------
	public GridObjectVO CoreData
	{
		get
		{
			return this.coreData;
		}
	}
	
	public PlayerGridObjectVO PlayerData
	{
		get
		{
			return this.playerData;
		}
	}

	/// <summary>
	/// Remembers the last lift state so DoMoveModeFX only starts a height tween when that state
	/// changes.
	/// </summary>
	private bool wasLiftedFromGround = false;

	/// <summary>
	/// Column and row come from the transform, not from PlayerData, so they follow SetWorldPos and
	/// tweens immediately.
	/// </summary>
	public int GetCol()
	{
		return GameUtil.ToColRow(transform.position).column;
	}
	
	public int GetRow()
	{
		return GameUtil.ToColRow(transform.position).row;
	}

	public int GetNumRows()
	{
		return CoreData.numRows;
	}

	public int GetNumCols()
	{
		return CoreData.numCols;
	}
	
	/// <summary>
	/// Objects without CoreData are treated as occupying a single tile.
	/// </summary>
	public bool IsSingleTile()
	{
		if (CoreData == null)
		{
			return true;
		}

		return CoreData.numRows == 1 && CoreData.numCols == 1;
	}

	public bool IsSelected(bool alsoMultiSelect = false)
	{
		if (alsoMultiSelect && SelectionManager.IsMultiSelected(this))
		{
			return true;
		}
		
		return SelectionManager.Selected == this;
	}

	public void Select()
	{
		SelectionManager.Selected = this;
	}
	
	/// <summary>
	/// Clears the selection only when this object is the primary selection; a multi-selected object
	/// that is not primary is left alone.
	/// </summary>
	public void Deselect(bool forceDeselect = false)
	{
		if (IsSelected())
		{
			SelectionManager.ClearSelection(forceDeselect);
		}
	}
	
	public void ShowBottomBar()
	{
		GameManager.UI.ShowBottomBar(this);
		GameManager.UI.SetAttackBufferOpen(false, false);
	}
	
	/// <summary>
	/// With bIsToServer set, the client position is turned into the server position using the
	/// current rotation before the column and row are taken.
	/// </summary>
	public virtual ColumnRow GetColRow(bool bIsToServer = false)
	{
		if (bIsToServer)
		{
			return GameUtil.ToColRow(ToServerPosition(GetPos(), GetRotation()));
		}
		else
		{
            return GameUtil.ToColRow(transform.position);
		}
	}

	public void RotateColumnRow(ref ColumnRow colRow, int rotation)
	{
	}

	/// <summary>
	/// With bFromColRow set, the world position is rounded through GetColRow; otherwise the raw
	/// world X/Z comes back as a Vector2.
	/// </summary>
	public Vector2 GetPos(bool bFromColRow = false)
	{
		if (bFromColRow)
		{
			return GetColRow().ToVec2();
		}
		else
		{
			if (transform == null)
			{
				return Vector2.zero;
			}
			else
			{
				return GameUtil.WorldToXY(transform.position);
			}
		}
	}

	public Vector3 GetWorldPos()
	{
		return transform.position;
	}

	public Vector3 GetPositionFX()
	{
		if (FXPoint != null)
		{
			return FXPoint.position;
		}
		else
		{
			return GetWorldPos();
		}
	}

	public void ScenarioEvent(string id)
	{
		EventManager.OnScenarioEvent(id, this);
	}

	public void SetWorldPos(Vector3 position)
	{
		// NOTE: DOESN'T SET POSITION CORRECTLY. DOESN'T ROUND TO NEAREST CELL.
		transform.position = position;
    }

	/// <summary>
	/// Walks the line-of-sight path toward the other object and measures to the first path tile
	/// occupied by that object, so a large target is measured at its near edge. If no path tile
	/// holds it, its origin position is used instead.
	/// </summary>
	public float DistFloat(GridObject other, bool sqrValue = false)
	{
		Vector2 otherPos = other.GetPos();
		List<Vector2i> lineOfSightPath = MapManager.CalculateLineOfSight(GetPos(), otherPos);

		foreach (Vector2i pathPos in lineOfSightPath)
		{
			GridObject obj = MapManager.GetObjectAtPos<GridObject>(pathPos.x, pathPos.y);

			if (obj == other)
			{
				return DistFloat(pathPos.ToFloat(), sqrValue);
			}
		}

		return DistFloat(otherPos, sqrValue);
	}

	/// <summary>
	/// Rounds down: a distance of 2.9 becomes 2. The Vector2 overload of Distance rounds up
	/// instead.
	/// </summary>
	public int Distance(GridObject other, bool sqrValue = false)
	{
		return Mathf.FloorToInt(DistFloat(other, sqrValue));
	}

	/// <summary>
	/// Returns the smallest distance from any tile in this object's cached tile list to the point,
	/// stopping early at an exact 0. With an empty tile list the result is NaN.
	/// </summary>
	public float DistFloat(Vector2 other, bool sqrValue = false)
	{
		List<Vector2i> tiles = GetTileList();
		float best = float.NaN;
		
		foreach (Vector2i targetPos in tiles)
		{
			Vector2 delta = targetPos.ToFloat() - other;
			float dist = sqrValue ? delta.sqrMagnitude : delta.magnitude;
			
			if (dist == 0)
			{
				return 0;
			}
			
			if (float.IsNaN(best) || dist < best)
			{
				best = dist;
			}
		}
		
		return best;
	}

    /// <summary>
    /// Rounds up: 2.1 becomes 3, so a diagonal neighbour at about 1.41 reports 2.
    /// </summary>
    public int Distance(Vector2 other, bool sqrValue = false)
	{
		return Mathf.CeilToInt(DistFloat (other, sqrValue));
	}

	/// <summary>
	/// The name and type are filled first and then overwritten for some action types.
	/// "resourceCollected" requires this object to be a FactoryObject and "upgradeToLevel" an
	/// UpgradableObject; otherwise the `as` cast yields null and the next line throws.
	/// </summary>
	public TaskInfo GetTaskInfo(string actionType = "", GridObject altObject = null)
	{
		TaskInfo ti = new TaskInfo();
		ti.targetName = GetCoreName();
		ti.targetType = GetCoreType();
		ti.actionType = actionType;

		if (altObject != null)
		{
			ti.altTargetType = altObject.GetCoreType();
			ti.altTargetName = altObject.GetCoreName();
		}
		
		if (actionType == "resourceCollected")
		{
			FactoryObject factory = this as FactoryObject;
			ti.targetName = factory.GetProduceType();
			ti.targetType = factory.GetProduceAmount().ToString();
		}
		else if (actionType == "upgradeToLevel")
		{
			UpgradableObject obj = this as UpgradableObject;
			ti.targetType = obj.GetUpgradeLevel().ToString();
		}
		else if (actionType == "moveToLocation")
		{
			ColumnRow cr = GetColRow();
			ti.targetType = cr.column + "," + cr.row;
		}
		else if (actionType == "loot")
		{
			ti.targetName = GetLootType();
			ti.targetType = GetLootAmount().ToString();
		}

		return ti;
	}

    /// <summary>
    /// Creates the category's queue on first use and adds the action to the back.
    /// </summary>
    public void PushAction(string category, ActionVO vo)
    {
        if (!actionQueue.ContainsKey(category))
        {
            actionQueue[category] = new Queue<ActionVO>();
        }
        
        actionQueue[category].Enqueue(vo);
    }
    
    public int QueueCount(string category)
    {
        if (!actionQueue.ContainsKey(category))
        {
            return 0;
        }
        
        return actionQueue[category].Count;
    }
    
    /// <summary>
    /// Processes only the oldest action in the category. A missing or empty queue does nothing, and
    /// a null entry is removed without being processed.
    /// </summary>
    public void PopAction(string category)
    {
        if (!actionQueue.ContainsKey(category))
        {
            return;
        }
        
        Queue<ActionVO> actionList = actionQueue[category];
        
        if (actionList.Count == 0)
        {
            return;
        }
        
        ActionVO vo = actionList.Dequeue();
        
        if (vo != null)
        {
			ActionManager.ProcessActionVO(vo);
        }
    }

	/// <summary>
	/// A dead unit is reported as null but stays stored until SetUnitAbove replaces it.
	/// </summary>
	public TravellingObject GetUnitAbove()
	{
        if (unitAbove != null && unitAbove.IsDead())
        {
			return null;
        }
        
		return unitAbove;
	}

	public void SetUnitAbove(TravellingObject traveller)
	{
		unitAbove = traveller;
	}
    
    /// <summary>
    /// The loop runs backwards by index so it stays valid when ClearOutgoingAttack removes the
    /// current record. When the attacker is this object, the record leaves the list before its
    /// targets are delivered, so the ClearOutgoingAttack(AttackInfo) call inside
    /// DoQueuedIncomingAttack no longer finds it and the targets list being enumerated is not
    /// changed.
    /// </summary>
    public void FlushOutgoingAttacks()
    {
        int count = attacksOutgoing.Count;
        
        while (count-- > 0)
        {
            AttackData attackData = attacksOutgoing[count];
            
            if (attackData.targets.Count > 0)
            {
                GridObject attacker = attackData.GetAttacker();

                if (attacker != null)
                {
                    attacker.ClearOutgoingAttack(attackData);
                }

                foreach (AttackInfo attInfo in attackData.targets)
                {
                    attInfo.target.DoQueuedIncomingAttack(attInfo);
                }
            }
        }
        
        // Also drops records whose targets list was already empty, which the loop skipped.
        attacksOutgoing.Clear() ;
    }
    
    /// <summary>
    /// Each DoQueuedIncomingAttack call removes its entry and may run CheckDeathQueue, so a queued
    /// death can fire during the loop. The backwards index keeps the loop valid while entries are
    /// removed.
    /// </summary>
    public void FlushIncomingAttacks()
    {
        for (int i = attacksIncoming.Count - 1; i >= 0; i--)
        {
            AttackInfo attackInfo = attacksIncoming[i];
            
            DoQueuedIncomingAttack(attackInfo);
        }
        
        attacksIncoming.Clear();
    }

    /// <summary>
    /// Spawns placement dust scaled to the footprint, then tweens the height up or down when the
    /// lift state changes.
    /// </summary>
    public void DoMoveModeFX(bool liftFromGround, bool placementFX = true)
	{
		// Particle burst for placement/movement in bottom corner of object		
		GameObject fx = GameSettings.Prefabs.placementDust;

		if (placementFX && fx != null)
		{
			GameObject obj = Instantiate(fx, GetPositionFX(), Quaternion.identity) as GameObject;

			Vector2 size = GetSize();
			float max = 1f;
			
			// Example: a 3x2 footprint scales the dust to (3, 1, 3), caps particles at ceil(3*2*8)
			// = 48 and multiplies start size by min(3,2)/2 = 1.
			if (size.x > size.y)
			{
				max = size.x;
			}
			else
			{
				max = size.y;
			}

			obj.transform.localScale = new Vector3(max, 1f, max);

			// Move the emission rate up according to size of the object
			ParticleSystem ps = obj.GetComponentInChildren<ParticleSystem>();

			if (ps != null)
			{
        		ps.maxParticles = Mathf.CeilToInt(size.x * size.y * 8);
				ps.startSize *= (Mathf.Min(size.x, size.y)/2);
			}
        
			// Pins the dust's world height at 0.2, whatever the FX point's height was.
			obj.transform.position = GameUtil.SetAxis(obj.transform.position, Axis.Y, 0.2f);
		}

		// Returning here skips the tween when the lift state is unchanged, so repeated calls do
		// not stack tweens.
		if (liftFromGround == wasLiftedFromGround)
		{
			return;
		}
		
		Vector3 localStart = transform.localPosition;
		float scale = GetGhostY();
		float startY = localStart.y;
		float finishY = localStart.y;
		
		// Lifts to GetGhostY (0.025 by default) or lowers to 0 on the local Y axis; the X and Z
		// position are kept.
		if (liftFromGround)
		{
			finishY = scale;
		}
		else
		{
			finishY = 0f;
		}
		
		SimpleTween liftTween = new SimpleTween ();
		liftTween.gameObject = gameObject;
		liftTween.easeType = LeanTweenType.easeInOutSine;
		
		// The tween runs for 0.25 seconds. The flag below is updated at once, so a call made
		// during the tween compares against the target state.
		liftTween.Run(0.25f, startY, finishY, (float val) =>
		              {
			Transform trans = transform;
			Vector3 position = trans.localPosition;
			position.y = val;
			trans.localPosition = position;
		});

		wasLiftedFromGround = liftFromGround;
	}

	/// <summary>
	/// The value is cached after the first call. PlayerData and CoreData must exist then, and
	/// forceUpdate rebuilds it after the id has changed.
	/// </summary>
	public string GetClientId(bool forceUpdate = false)
	{
		if (_clientId == null || forceUpdate)
		{
			_clientId = CoreData.type() + PlayerData.id;
		}
		
		return _clientId;
	}
	
	public string GetServerId()
	{
		return PlayerData.id;
	}

	private string _clientId;

    private int prevLayer;
    /// <summary>
    /// Applies the layer to the whole hierarchy. Only a temporary change saves the previous layer,
    /// for ResetLayer to restore.
    /// </summary>
    public void SetLayer(int layer, bool bTemp = false)
    {
		if (bTemp)
		{
	        prevLayer = gameObject.layer;
		}
		
		GameUtil.SetLayerRecursive(gameObject, layer);
	}
    
    public void ResetLayer()
    {
        // A saved layer of 0 cannot be told apart from nothing being saved, so ResetLayer does
        // nothing in that case.
        if (prevLayer == 0)
            return;
        
		GameUtil.SetLayerRecursive(gameObject, prevLayer);
        prevLayer = 0;
    }

    public int GetLayer()
    {
        return gameObject.layer;
    }

	private float nextClearActionTime;
    public void SetAction(string action, bool hideSyncBar = false)
    {
        // make sure we don't use callbacks from actions
        // that are no longer possible.
        if (IsDead())
        {
            return;
        }

        // Sets the deadline after which OnUpdate logs a missing response and clears the action. It
        // uses real time, so it ignores Time.timeScale.
        nextClearActionTime = Time.realtimeSinceStartup + GameSettings.Read.actionValidationTime;
		actionName = action;
    }

    public void ClearAction(string action = "")
    {
        // With no name, or an empty one, any pending action is cleared; with a name, only a
        // matching pending action is cleared.
        if (actionName == action || String.IsNullOrEmpty(action))
		{
			actionName = string.Empty;
		}
    }

    public bool IsDoingAction(string action = "")
    {
        // With no name given, this reports whether any action is pending at all.
        if (string.IsNullOrEmpty(action))
        {
            return !string.IsNullOrEmpty(actionName);
        }
		
		return actionName == action;
    }

    public string GetActionName()
    {
        return actionName;
    }

    public bool CheckActionState()
    {
        return IsDoingAction();
    }

	/// <summary>
	/// After Destroy, Unity's overloaded == makes gameObject compare equal to null, which this
	/// check relies on.
	/// </summary>
	public bool IsValid()
	{
		if (didRemoveFromScene)
		{
			return false;
		}
		
        if (gameObject == null)
        {
            return false;
        }

		return true;
	}

	public string GetCoreType()
	{
		if (CoreData != null)
		{
			return CoreData.type();
		}
		else
		{
			return string.Empty;
		}
	}
    
    public string GetPlayerName()
    {
        string name = PlayerManager.GetName(PlayerData.playerId);
        
        // Names over 10 characters are cut: a 14-character name becomes its first 10 characters
        // followed by "...".
        if (!String.IsNullOrEmpty(name) && name.Length > 10)
        {
			name = name.Substring(0, 10) + "...";
        }

        return name;
    }

	public string GetCoreName(bool bTranslate = false)
	{
		if (CoreData == null)
		{
			return string.Empty;
		}
		
		if (bTranslate)
		{
			return CoreData.GetName();
		}
		else
		{
			return CoreData.name;
		}
	}

	public string GetCoreId()
	{
		if (CoreData != null)
		{
			return CoreData.id;
		}
		else
		{
			return String.Empty;
		}
	}

	public void SetMapPosition(Vector2 position, int rotation = -1, float upPos = -1f, bool bUpdateTileMap = true)
	{
        // An upPos of -1 keeps the current world height.
        if (upPos == -1f)
        {
            upPos = transform.position.y;
        }

		// The old position and rotation are read before the move so OnMoveTile can compare them
		// with the new ones.
		Vector2 oldPosition = GameUtil.WorldToXY(transform.position);
        int oldRotation = GetRotation();

		transform.position = GameUtil.XYToWorld(position, upPos);
        
        // SetRotation refreshes the tile list itself. Without a new rotation the refresh happens
        // explicitly, so both paths leave tileList matching the new position.
        if (rotation != -1)
        {
            SetRotation(rotation);
        }
        else
        {
            UpdateTileList();
        }

        // if we're moving a terrain tile, then do not update tileMap!
		if (bUpdateTileMap)
		{
	        MapManager.UpdateTileMap(false);
		}

        // The unit standing on this object is told to find its object beneath again after the
        // move.
        if (unitAbove != null)
        {
            unitAbove.ResetObjectBeneath();
        }

        OnMoveTile(oldPosition, position, oldRotation, GetRotation());
		
		// PlayerData is written last, and only when it is set; terrain tiles have none.
		ColumnRow c = GameUtil.ToColRow(position);
		if (PlayerData != null)
		{
			PlayerData.colPosition = c.column;
			PlayerData.rowPosition = c.row;
		}
	}

	/// <summary>
	/// Scales the sell price by the health fraction. Example: sellPrice 100, maxHealth 200, health
	/// 50 gives floor(100 / 200 * 50) = 25. A zero maximum or health above the maximum returns the
	/// full price, and a negative price counts as 0. PlayerData is required whenever the core data
	/// is purchasable.
	/// </summary>
	public int GetSellPrice()
	{
		PurchasableGridObjectVO vo = CoreData as PurchasableGridObjectVO;

		if (vo == null)
		{
			return 0;
		}

		float val = Mathf.Max(vo.sellPrice, 0f);
		float maxHealth = GetMaxHealth();
		float health = PlayerData.health;

		if (maxHealth == 0 || health > maxHealth)
		{
			return GameUtil.FloorToInt(val);
		}

		return GameUtil.FloorToInt(val / maxHealth * health);
	}

	public void SetNextAttackTime(float delay)
	{
        nextAttackTime = Time.realtimeSinceStartup + delay;
	}
	
	public bool CanAttackYet()
	{
		return Time.realtimeSinceStartup >= nextAttackTime;
	}

	public bool IsActive()
	{
		return gameObject.activeSelf;
	}

	public void SetActive(bool bActive)
	{
		gameObject.SetActive(bActive);
	}

	/// <summary>
	/// X is the column count and Y the row count from CoreData, before any rotation.
	/// </summary>
	public Vector2 GetSize()
	{
		ColumnRow colRow = new ColumnRow(CoreData.numCols, CoreData.numRows);
		return colRow.ToVec2();
	}
	
	public int GetWidth()
	{
		return (int)GetSize().x;
	}
	
	public int GetHeight()
	{
		return (int)GetSize().y;
	}

    public int GetRotation()
    {
        if (PlayerData != null)
        {
            return PlayerData.rotation;
        }
		
		return tempRotation;
    }

	/// <summary>
	/// Resetting to identity first makes the rotation absolute instead of adding to the current
	/// angle. PlayerData is written before UpdateTileList, because GetRotatedRect reads the new
	/// rotation from it.
	/// </summary>
	public void SetRotation(int rotation)
	{
        //Rotate back to original
		transform.rotation = Quaternion.identity;

        //Rotate to new rotation
        transform.RotateAround(transform.position, Vector3.up, ToUnityRotation(rotation));

        //Save
        if (PlayerData != null)
        {
            PlayerData.rotation = rotation;
        }

		UpdateTileList();

		tempRotation = rotation;
	}

	/// <summary>
	/// ClientServerDelta depends only on size and rotation, so ToServerPosition and
	/// ToClientPosition undo each other exactly.
	/// </summary>
	public Vector2 ToServerPosition(Vector2 position, int rotation)
	{
		return position - ClientServerDelta(position, rotation);
	}

    public bool IsSquareObject()
    {
        Vector2 size = GetSize();
        return size.x == size.y;
    }

	/// <summary>
	/// Returns the offset added when turning a server column/row into a client position, and
	/// subtracted for the reverse. Example for 3 columns by 2 rows: rotation 1 gives (1, 0),
	/// rotation 2 gives (2, 1), rotation 3 gives (0, 2) and rotation 0 gives (0, 0). A square 2x2
	/// gives (1, 0) at rotation 1.
	/// </summary>
	public Vector2 ClientServerDelta(Vector2 position, int rotation)
	{
		Vector2 size = GetSize();		
		float cols = size.x;
		float rows = size.y;

		bool isTallerThanWide = rows > cols;
		bool isWiderThanTall = cols > rows;
		Vector3 newPosition = Vector3.zero;

		// A 1x1 object needs no offset at any rotation.
		if (cols == 1 && rows == 1)
		{
			return newPosition;
		}

		if (isTallerThanWide)
		{
			DBG.Error("GridObject::ClientServerDelta", "" + GetCoreName() + " is wider than it is long..");
		}

		if (rotation == 1)
		{
			if (isTallerThanWide)
			{
				newPosition.x = rows - 1;
			}
			else if (isWiderThanTall)
			{
				newPosition.x = rows - 1;
			}
			else
			{
				newPosition.x = cols - 1;
			}
		}

		if (rotation == 2)
		{
			if (isTallerThanWide)
			{
				newPosition.y = rows - 1;
			}
			else if (isWiderThanTall)
			{
				newPosition.x = cols - 1;
				newPosition.y = rows - 1;
			}
			else
			{
				newPosition.x = cols - 1;
				newPosition.y = rows - 1;
			}
		}

		if (rotation == 3)
		{
			if (isTallerThanWide)
			{

			}
			else
			{
				newPosition.y = cols - 1;
			}
		}

		// The Vector3 converts implicitly to a Vector2 on return, keeping X and Y and dropping Z.
		return newPosition;
	}

	public Vector2 ToClientPosition(Vector2 position, int rotation)
	{
		return position + ClientServerDelta(position, rotation);
	}

	public void SetPositionFromVO(float upPos, int rotation, int rowPos, int colPos)
	{
		// Zeroing the transform first means SetMapPosition reports the world origin as the old
		// position to OnMoveTile.
		transform.position = Vector3.zero;
		ColumnRow cr = new ColumnRow(colPos, rowPos);
		
		// The VO holds the server column and row; the rotation-dependent delta turns them into the
		// client position.
		Vector2 newPos = ToClientPosition(cr.ToVec2(), rotation);

		SetMapPosition(newPos, rotation, upPos, false);
	}

	public bool IsTouchValid(Gesture gesture)
	{
		// Every touch is rejected until SetPlayerData has initialised the object.
		if (!initialised)
		{
			return false;
		}

		// A pick on easyTouchPicker, when one is set, also counts as touching this object.
		if (gesture.pickObject == gameObject || (easyTouchPicker != null && gesture.pickObject == easyTouchPicker))
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true only when this hit brings health to 0. An object without PlayerData or already
	/// dead is not changed and returns false. The splat effect plays only on hits that do not kill.
	/// </summary>
	protected bool TakeDamageFrom(GridObject attacker, int damage)
	{
		if (PlayerData == null || IsDead())
		{
			return false;
		}

		// AddHealth may already run OnKilled and OnDamaged before the damaged and killed events
		// below are raised.
		AddHealth(-damage);

		EventManager.OnObjectDamaged(attacker, this, damage);
		
		if (PlayerData.health == 0)
		{
			EventManager.OnObjectKilled(attacker, this);
			return true;
		}

		GetSplatted(attacker, damage);
		return false;
	}

	/// <summary>
	/// Splatter plays only when the attacker is a TravellingObject whose weapon splats and the
	/// damage is positive. The effects are colored with the weapon's splat color and kept in
	/// splatEffectList.
	/// </summary>
	public virtual void GetSplatted(GridObject attacker, int damage = 0)
	{
		TravellingObject projectile = attacker as TravellingObject;

		if (projectile == null)
		{
			return;
		}
		
		if (!projectile.ShouldWeaponSplat() || damage <= 0)
		{
			return;
		}
		
		if (splatEffectList == null)
		{
			splatEffectList = new List<GameObject>();
		}
		
		// Blood 1
		GameObject prefab = PrefabManager.GetGameLogic("Effects/BloodMystSphere");
		
		if (prefab != null)
		{
			prefab = Instantiate (prefab, transform.position, transform.rotation) as GameObject;

            GameUtil.SetParticleColor(prefab, projectile.weaponSplatColor);
			
			splatEffectList.Add(prefab);
		}

		// Blood 2
		prefab = PrefabManager.GetGameLogic("Effects/BloodObject");
		
		if (prefab != null)
		{
			prefab = Instantiate (prefab, transform.position, transform.rotation) as GameObject;

			GameUtil.SetParticleColor(prefab, projectile.weaponSplatColor);

            // We don't want the blood to be on the plane, shifting it down below the plane
            Transform child = prefab.transform.FindChild("Object");
            if (child != null)
            {
                Transform plane = child.transform.FindChild("Object_Plane");
                if (plane != null)
                {
                    // Places the plane at a height of 0.025.
                    plane.transform.position = new Vector3(plane.transform.position.x, 0.025f, plane.transform.position.z);
                }
            }

			splatEffectList.Add(prefab);
		}
	}

	public int GetIncomingAttackCount()
	{
		return attacksIncoming.Count;
	}
	
	public int GetOutgoingAttackCount()
	{
		return attacksOutgoing.Count;
	}
	
    /// <summary>
    /// Uses Time.time, so unlike the action timeout this 4-second window follows Time.timeScale.
    /// </summary>
    public void ResetIncomingAttackUpdate()
    {
        nextIncomingAttackUpdate = Time.time + 4f;
    }

    /// <summary>
    /// Builds a self-inflicted attack. Example: health 30 and damage 50 give newHealth 0, so
    /// TakeAttackInfo applies 30.
    /// </summary>
    public void TakeWorldDamage(int damage)
    {
		AttackInfo attInfo = new AttackInfo ();
		attInfo.damage = damage;
		attInfo.target = this;
		attInfo.attacker = this;
		attInfo.newHealth = System.Math.Max(GetHealth() - damage, 0);
		attInfo.position = GetWorldPos();
        
		TakeAttackInfo(attInfo);
    }

    /// <summary>
    /// Health is applied immediately, but with isQueued set the floating text, loot and event from
    /// OnTakeAttackInfo wait until the queued entry is delivered.
    /// </summary>
    public void TakeAttackInfo(AttackInfo attackInfo, bool isQueued = false)
    {
		// The damage comes from current health minus newHealth, not from attackInfo.damage.
		// Example: health 80 and newHealth 55 apply 25; a newHealth above current health applies
		// 0.
		int damage = System.Math.Max(GetHealth() - attackInfo.newHealth, 0);
		attackInfo.didKill = TakeDamageFrom(attackInfo.attacker, damage);

		if (isQueued)
		{            
			attacksIncoming.Add(attackInfo);
			DBG.Warning("GridObject::TakeAttackInfo", GetIdentityString() + " adding attack from " + attackInfo.attacker.GetIdentityString() + " to queue (" + attackInfo.damage + " damage)");
		}
		else
		{
			OnTakeAttackInfo(attackInfo);
		}
        
		ResetIncomingAttackUpdate();
    }

    public void DoQueuedIncomingAttack(AttackInfo attackInfo)
    {
        // The attacker's outgoing record is cleared first in every case. The presentation below
        // runs only while the entry is still queued, so delivering it twice shows it once.
        attackInfo.attacker.ClearOutgoingAttack(attackInfo);

        if (attacksIncoming.Contains(attackInfo))
        {
            DBG.Warning("GridObject::DoQueuedIncomingAttack", GetIdentityString() + " is receiving attack from " + attackInfo.attacker.GetIdentityString() + " (" + attackInfo.damage + " damage)");

            ResetIncomingAttackUpdate();
			attacksIncoming.Remove(attackInfo);
            OnTakeAttackInfo(attackInfo);

			// Once this was the last queued hit, a death deferred by QueueDeath fires now.
			CheckDeathQueue();
        }
    }

	public void CheckDeathQueue()
	{
   		if (attacksIncoming.Count == 0 && isDeathQueued)
   		{
			InvokeOnKilled();
   		}
	}

    /// <summary>
    /// The list is stored by reference, so later changes through ClearOutgoingAttack also change
    /// the caller's list.
    /// </summary>
    public AttackData AddOutgoingAttack(AttackInfo initialTarget, List<AttackInfo> attackInfoList)
    {
		AttackData attackData = new AttackData();
		attackData.target = initialTarget;
		attackData.targets = attackInfoList;
		attacksOutgoing.Add(attackData);
        return attackData;
    }

    public bool IsLocalPlayers(bool bOrTutorialObject = false)
    {
		// With bOrTutorialObject set, tutorial objects count as the local player's before any id
		// comparison.
		if (bOrTutorialObject && IsTutorialObject())
		{
			return true;
		}
		
		string locPlayerId = PlayerManager.GetLocalPlayerId();

        if (PlayerData != null && locPlayerId != null)
        {
            return PlayerData.playerId == locPlayerId;
		}

        return false;
    }
	
	/// <summary>
	/// Requires PlayerData; unlike the alliance checks, there is no null guard here.
	/// </summary>
	public bool IsOnHomeMap()
	{
		return PlayerData.playerId == MapManager.GetMapPlayerId();
	}
    
    public bool IsTutorialObject()
    {
        if (PlayerData != null)
        {
            // Player id "0", or the VO's tutorial flag, marks a tutorial object.
            return PlayerData.playerId == "0" || PlayerData.isTutorialObject;
        }
        
        return false;
    }

	public int GetAllianceId()
	{
		if (PlayerData == null)
		{
			return 0;
		}
			
		return PlayerManager.FindAllianceId(PlayerData.playerId);
	}

	/// <summary>
	/// A zero maximum or a maximum below the minimum is logged and yields no bonus.
	/// </summary>
	public int GetRandomTimeBonus()
	{
		if (coreData.timeBonusMax == 0 || coreData.timeBonusMax < coreData.timeBonusMin)
		{
			DBG.Log("GridObject::GetRandomTimeBonus", GetIdentityString() + " has odd time bonus values (min: " + coreData.timeBonusMin + ", max: " + coreData.timeBonusMax + ")");
			return 0;
		}

		return GameUtil.GetRandom(coreData.timeBonusMin, coreData.timeBonusMax);
	}

	public bool IsInLocalAlliance()
	{
		if (PlayerData == null)
		{
			return false;
		}

		return PlayerManager.IsInLocalAlliance(PlayerData.playerId);
	}

	public bool IsInMapAlliance()
	{
		if (PlayerData == null)
		{
			return false;
		}
		
		return PlayerManager.IsInMapAlliance(PlayerData.playerId);
	}

	public bool IsSameAlliance(GridObject gridObject)
	{
		if (PlayerData == null || gridObject.PlayerData == null)
		{
			return false;
		}

		return PlayerManager.IsSameAlliance(GetPlayerId(), gridObject.GetPlayerId());
	}

	public string GetPlayerId()
	{
		if (PlayerData == null)
		{
			return string.Empty;
		}
		
		return PlayerData.playerId;
	}

	public int GetKillXP()
	{
		return CoreData.xpAmount;
	}

	public bool IsPlayers(string playerId)
	{
		if (PlayerData != null)
		{
			return PlayerData.playerId == playerId;
		}

		return false;
	}

	/// <summary>
	/// Uses the translated core name, followed by the server id when PlayerData exists.
	/// </summary>
	public string GetIdentityString()
	{
		if (PlayerData != null)
		{
			return GetCoreName(true) + " " + PlayerData.id;
		}
		
		return GetCoreName(true);
	}
	
	/// <summary>
	/// Passes target minus current as the delta: health 80, target 60 gives -20, which lowers
	/// health to 60.
	/// </summary>
	public void ApplyHealth(int health)
	{
		int delta = health - GetHealth();
		AddHealth (delta);
	}

	/// <summary>
	/// Writes health directly: no clamping, and no OnDamaged, OnHealed or OnKilled. Only a change
	/// from dead to positive health runs OnRevive.
	/// </summary>
	public void SetHealth(int health)
	{
		if (PlayerData == null)
		{
			return;
		}
		
		bool isDead = IsDead();
		PlayerData.health = health;
		
		if (isDead && health > 0)
		{
			OnRevive();
		}
	}

	public int GetScorePoints()
	{
		return CoreData.scorePoints;
	}
    
	public int GetCoreLootAmount()
	{
		return CoreData.lootAmount;
	}
    
	public string GetCoreLootType()
	{
		return CoreData.lootType;
	}

    public void SetLoot(string lootType, int lootAmount)
    {
        overrideLootType = lootType;
        overrideLootAmount = lootAmount;
    }

	public int GetLootAmount()
	{
        return overrideLootAmount;
	}
    
    public string GetLootType()
    {
        return overrideLootType;
    }

	public bool HasInitialised()
	{
		return initialised;
	}
	
	public void AddFloatText(string text, Color color, float duration = 2f)
	{
		if (!IsValid())
		{
			return;
		}

		GameManager.UI.AddFloatingText(GetPositionFX(), text, color);
	}

	/// <summary>
	/// Checks from an arbitrary position, one target tile at a time. Given a blocker, a clear line
	/// counts only if that blocker lies on it without obstructing; a blocker that obstructs sets
	/// blockerFound like any other object.
	/// </summary>
	public bool CanSeeTarget(Vector2 position, GridObject target, GridObject blocker = null)
	{		
		if (!ShouldDoLineOfSight(target))
		{
			return true;
		}

		foreach (Vector2i toPos in target.GetTileList())
		{
			List<GridObject> objects = MapManager.GetObjectsBetween(position, toPos.ToFloat());
			
			bool blockerFound = false;
			bool desiredBlocker = false;
			
			foreach (GridObject obj in objects)
			{
				if (obj == blocker)
				{
					desiredBlocker = true;
				}
				
				// The viewer, the target and dead objects never block sight.
				if (obj == this || obj == target || obj.IsDead())
				{
					continue;
				}
				
				if (obj.DoesObstruct(this))
				{
					blockerFound = true;
					break;
				}
			}
			
			if (!blockerFound)
			{
				// If there was no blocker, or we were just checking for a non-desired blocker
				if (blocker == null || desiredBlocker)
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Objects on the line are tested, but the object standing on the destination tile itself is
	/// skipped and never blocks.
	/// </summary>
	public bool CanSeePosition(Vector2 position)
	{		
		List<GridObject> objects = MapManager.GetObjectsBetween(GetPos(), position);
		GridObject target = MapManager.GetObjectAtPos<GridObject>((int)position.x, (int)position.y);
		
		foreach (GridObject obj in objects)
		{
			if (obj == this || obj.IsDead())
			{
				continue;
			}

			if (obj == target)
			{
				continue;
			}

			if (obj.DoesObstruct(this))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// This method checks if any blockers exist from the perspective of the current GridObject, to the target provided.
	/// It will happily check all GridObjects, including dead ones.
	/// </summary>
	/// <returns>NULL, or the closest GridObject that blocks sight from the calling object to the target.</returns>
	/// <param name="target">Target.</param>
	public GridObject GetBlocker(GridObject target)
	{
		GridObject returnValue = null;
		float blockerDist = 0f;
		Vector2 fromPos = GetPos();
		bool unblockedTile = false;
		
		foreach (Vector2i toPos in target.GetTileList())
		{
			List<GridObject> objects = MapManager.GetObjectsBetween(fromPos, toPos.ToFloat());

			bool blockerFoundOnTile = false;
			
			foreach (GridObject obj in objects)
			{
				if (obj == this || obj == target || obj.IsDead())
				{
					continue;
				}
				
				if (obj.DoesObstruct(this))
				{
					// The distance is to the target tile whose line holds the blocker, not to the
					// blocker. Blockers on one line therefore tie, and the strict < keeps the
					// first one found.
					int dist = Distance(toPos.ToFloat());
					if (returnValue == null || dist < blockerDist)
					{
						returnValue = obj;
						blockerDist = dist;
					}

					blockerFoundOnTile = true;
				}
			}

			if (!blockerFoundOnTile)
			{
				unblockedTile = true;
			}
		}

		// One clear line to any target tile means there is no blocker at all.
		if (unblockedTile)
		{
			return null;
		}
		
		return returnValue;
	}
	
	/// <summary>
	/// The target is visible if any one of its tiles has an unobstructed line from this object's
	/// position.
	/// </summary>
	public bool CanSeeTarget(GridObject target)
	{		
		if (!ShouldDoLineOfSight(target))
		{
			return true;
		}

		Vector2 fromPos = GetPos();

		foreach (Vector2i toPos in target.GetTileList())
		{
			List<GridObject> objects = MapManager.GetObjectsBetween(fromPos, toPos.ToFloat());
			
			bool blockerFound = false;
			
			foreach (GridObject obj in objects)
			{
				if (obj == this || obj == target || obj.IsDead())
				{
					continue;
				}
				
				if (obj.DoesObstruct(this))
				{
					blockerFound = true;
					break;
				}
			}
			
			if (!blockerFound)
			{
				return true;
			}
		}
		
		return false;
	}

	public void RotateToFace(GridObject target)
	{
		Quaternion newDir = GameUtil.GetUpAngleBetween(this.transform, target.GetWorldPos());
		
		Vector3 direction = transform.eulerAngles;
		Vector3 angleTo = newDir.eulerAngles;

		// DeltaAngle chooses the shorter turn. Example: a current yaw of 350 and a target yaw of
		// 10 give 350 + 20 = 370 instead of turning back 340 degrees.
		Vector3 newRot = new Vector3(0f, direction.y + Mathf.DeltaAngle(direction.y, angleTo.y), 0f);

		transform.eulerAngles = newRot;
	}
	
	private SimpleTween _rotateTweener;
	public void RotateToFace(Vector3 position, float speed = 0.3f)
	{
		Quaternion newDir = GameUtil.GetUpAngleBetween(this.transform, position);
		Vector3 direction = transform.eulerAngles;
		Vector3 angleTo = newDir.eulerAngles;
		Vector3 newRot = new Vector3(0f, direction.y + Mathf.DeltaAngle(direction.y, angleTo.y), 0f);

		// Any running turn tween is destroyed first, so only the newest turn drives eulerAngles.
		if (_rotateTweener != null)
		{
			_rotateTweener.Destroy(false);
			_rotateTweener = null;
		}

		_rotateTweener = new SimpleTween ();
		_rotateTweener.gameObject = gameObject;
		_rotateTweener.easeType = LeanTweenType.easeInOutSine;
		_rotateTweener.delay = 0.05f;
		_rotateTweener.Run(speed, transform.eulerAngles, newRot, (Vector3 val) =>
		{
			transform.eulerAngles = val;
		});
	}

	public void RotateToFace(float angle)
	{
		Vector3 rot = transform.eulerAngles;
		rot.y = angle;
		transform.eulerAngles = rot;
	}
	
    /// <summary>
    /// Only structure, decoration and passable layers can lie under another object.
    /// </summary>
    private bool CanBeBeneath(GridObject gridObject)
    {
        int layer = gridObject.GetLayer();
        
        if (layer == GridLayers.STRUCTURE || layer == GridLayers.DECORATION || layer == GridLayers.PASSABLE)
        {
            return true;
        }
        
        return false;
    }
    
	/// <summary>
	/// Looks only at the origin tile and returns the first object there, in MapManager's list
	/// order, that can lie beneath.
	/// </summary>
	public GridObject GetObjectBeneath()
	{
        Vector2i pos = Vector2i.From(GetPos());
        List<GridObject> objects = MapManager.GetObjectsAtPos(pos.x, pos.y);
        
        if (objects != null)
        {
            foreach (GridObject obj in objects)
            {
                if (CanBeBeneath(obj))
                {
                    return obj;
                }
            }
        }
        
        return null;
	}

	public void RestoreHealth(bool wasDead = false)
	{
		if (PlayerData == null)
		{
			return;
		}

		// Dead status is read before SetHealth, which may already call OnRevive; OnRevive below
		// runs only when SetHealth did not.
		bool isDead = IsDead();
		wasDead = wasDead || isDead;

		int maxHealth = GetMaxHealth();
		// Example: health 40 of 100 gives a delta of 60 and OnHealed(60). At or above the maximum
		// the delta is not positive and OnHealed is skipped.
		int delta = maxHealth - PlayerData.health;

		SetHealth(maxHealth);

		if (delta > 0)
		{
			OnHealed(delta);
		}

		if (wasDead && !(isDead && maxHealth > 0))
		{
			OnRevive();
		}
	}

	private bool isDeathQueued = false;
	/// <summary>
	/// Sets health to 0 directly without running any hook. InvokeOnKilled runs later from
	/// CheckDeathQueue once no incoming attacks remain. Requires PlayerData.
	/// </summary>
	public void QueueDeath()
	{
		isDeathQueued = true;
		PlayerData.health = 0;
		DBG.Warning("GridObject::QueueDeath", GetIdentityString() + " death has been queued, waiting for incoming attacks to clear...");
	}

	public int GetHealth()
	{
		if (PlayerData == null)
		{
			return 0;
		}
		
		return PlayerData.health;
	}

	/// <summary>
	/// Does nothing without PlayerData, when damaging an object already at 0, or when healing at or
	/// above the maximum.
	/// </summary>
	public void AddHealth(int health)
	{
		if (PlayerData == null || (PlayerData.health == 0 && health < 0))
		{
			return;
		}

		int maxHealth = GetMaxHealth();
		
		if (PlayerData.health >= maxHealth && health > 0)
		{
			return;
		}
		
		bool isDead = IsDead();

		if (health > 0)
		{
			// Healing is clamped to the maximum, but OnHealed receives the requested amount.
			// Example: health 90 of 100 plus 25 becomes 100 while OnHealed gets 25.
			PlayerData.health = Mathf.Clamp(PlayerData.health + health, 0, maxHealth);
		}
		else
		{
			PlayerData.health = Mathf.Max(PlayerData.health + health, 0);
		}

		if (health > 0)
		{
			OnHealed(health);
		}
		else
		{
			// A change of 0 takes this branch and calls OnDamaged(0).
			OnDamaged(-health);
		}
		
		// OnKilled fires only on the change into death, so further damage at 0 does not repeat it.
		if (!isDead && PlayerData.health == 0)
		{
			OnKilled();
		}

		if (isDead && health > 0)
		{
			OnRevive();
		}
	}
	
	public bool IsMaxHealth()
	{
		return GetHealth() >= GetMaxHealth();
	}

	public bool DoesObstruct(GridObject other)
	{
		return OnGetDoesObstruct(other);
	}

	public bool IsCoverFor(GridObject other)
	{
		return OnGetIsCoverFor(other);
	}

	/// <summary>
	/// An object never attacks itself or the same player id. Two objects without PlayerData both
	/// report an empty id and are rejected here.
	/// </summary>
	public bool CanAttackTarget(GridObject target, bool ignoreRange = true)
	{
		if (target == this || GetPlayerId() == target.GetPlayerId())
		{
			return false;
		}

		// Both sides must agree: this object's OnCanAttackTarget and then the target's
		// OnCanBeAttacked.
		if (IsSameAlliance(target) || target.IsDead(true) || !OnCanAttackTarget(target, ignoreRange))
		{
			return false;
		}

		if (!target.OnCanBeAttacked(this))
		{
			return false;
		}

		return true;
	}
	
	public bool HasCoreData()
	{
		return CoreData != null;
	}

	/// <summary>
	/// Returns true only when a new bar is made. Nothing is created when a bar already exists, or
	/// when the object has no PlayerData, no maximum health, zero health, is dead, or is at full
	/// health.
	/// </summary>
	public bool CreateHealthBar()
	{
        int maxHealth = GetMaxHealth();
        bool isValid = GameManager.UI.IsHealthBarValid(this);

		if (isValid || PlayerData == null || maxHealth == 0)
		{
			return false;
		}

		if (GetHealth() == 0 || IsDead())
		{
			return false;
		}

		if (IsMaxHealth())
		{
			return false;
		}
		
		GameManager.UI.CreateHealthBar(this);
		UpdateHealthBar();

		return true;
	}

	public void ShowHealthBar(bool shouldShow, bool isForced = false)
	{
		GameManager.UI.ShowHealthBar(this, shouldShow, isForced);
	}

	public void UpdateHealthBar()
	{
		bool isValid = GameManager.UI.IsHealthBarValid(this);

        if (!isValid)
		{
			if (!CreateHealthBar())
			{
				return;
			}
		}
		
		// Passes health as a fraction of the maximum. Example: 30 of 120 gives 0.25.
		GameManager.UI.UpdateHealthBar(this, (1f / GetMaxHealth()) * PlayerData.health);
		
		// The bar goes away once the object is dead or fully healed.
		if (IsDead() || IsMaxHealth())
		{
			RemoveHealthBar();
		}
	}

	public virtual bool ShouldShowLevelIcon()
	{
		return false;
	}
    
    public GridObjectVO GetUnlockObject()
    {
        return GameManager.GetDependencyObject(GetCoreType());
    }
	
	/// <summary>
	/// Returns the objects on tiles within spacing of the footprint, excluding tiles inside it. A
	/// spacing of 0 returns an empty list.
	/// </summary>
	public List<T> GetObjectsAround<T>(float spacing = 1f, bool cutCorners = false) where T : GridObject
	{
		List<T> items = new List<T>();
		
		if (spacing == 0)
		{
			return items;
		}

		Rect rect = GetRotatedRect();
		Rect objectRect = rect;
		rect.x -= spacing;
		rect.y -= spacing;
		rect.width += spacing * 2f;
		rect.height += spacing * 2f;
		
		List<Vector2> tiles = GameUtil.TileRectToVec2s(rect, cutCorners);

		foreach (Vector2 v in tiles)
		{
			if (objectRect.Contains(v))
			{
				continue;
			}

			// Distance rounds up, so with spacing 1 a diagonal tile about 1.41 away counts as 2
			// and is excluded.
			if (Distance(v) > spacing)
			{
				continue;
			}

			int col = (int)v.x;
			int row = (int)v.y;

			// Only one object per tile is read, and it is kept only if it is of type T.
			GridObject obj = MapManager.GetObjectAtPos<GridObject>(col, row);
			
			if (obj != null && obj is T)
			{
				items.Add(obj as T);
			}
		}

		return items;
	}
	
	/// <summary>
	/// Returns the free slot nearest to the traveller. With no free slots this object's own
	/// position comes back.
	/// </summary>
	public Vector2 GetClosestFreeSlot(TravellingObject traveller, int radius = 1)
	{
		List<Vector2> vals = GetFreeSlots(traveller, radius);

		Vector2? closestPos = null;
		float minDist = 1000;
		Vector2 testDist = traveller.GetPos();

		foreach (Vector2 v in vals)
		{
			float dist = GameUtil.Distance(v, testDist);

			if (closestPos == null || dist < minDist)
			{
				closestPos = v;
				minDist = dist;
			}
		}

		if (closestPos.HasValue)
		{
			return closestPos.Value;
		}

		return GetPos();
	}

	/// <summary>
	/// Lists tiles around the footprint on which the traveller can walk over every object present.
	/// With a null traveller every tile outside the footprint is returned. Example: a 2x2 rect at
	/// (4, 4) with radius 1 grows to (3, 3, 4, 4).
	/// </summary>
	public List<Vector2> GetFreeSlots(TravellingObject traveller, int radius = 1)
	{
		Rect rect = GetRotatedRect();
		Rect objectRect = rect;
		List<Vector2> items = new List<Vector2>();
		
		rect.x -= radius;
		rect.y -= radius;
		rect.width += radius + 1f;
		rect.height += radius + 1f;

		List<Vector2> tiles = GameUtil.TileRectToVec2s(rect);
		
		foreach (Vector2 v in tiles)
		{
			if (objectRect.Contains(v))
			{
				continue;
			}
			
			int col = (int)v.x;
			int row = (int)v.y;
			
			List<GridObject> objs = MapManager.GetObjectsAtPos(col, row);
            
			bool canUseTile = true;
			
			if (objs != null)
			{
				foreach (GridObject obj in objs)
				{
					if (traveller != null && !traveller.CanWalkOn(obj))
					{
						canUseTile = false;
						break;
					}
				}
			}
			
			if (canUseTile)
			{
				items.Add(v);
			}
		}

		return items;
	}

	/// <summary>
	/// Types with no dependency object are always unlockable. Otherwise the dependency's level must
	/// reach GetUnlockLevel.
	/// </summary>
	public bool IsUnlockable()
	{
        GridObjectVO vo = GetUnlockObject();
        
        if (vo == null)
        {
            return true;
        }
        
        int level = GameManager.GetDependencyLevel(vo.type(), vo.id);
        
        return level >= GetUnlockLevel();
	}

	public void RemoveHealthBar()
	{
        GameManager.UI.RemoveHealthBar(this);
	}
	
	private bool didRemoveFromScene = false;
	public void RemoveFromScene(bool bClearingMap = false)
	{
		// The flag makes repeated calls return at once, so events and hooks fire only once.
		if (didRemoveFromScene)
		{
			return;
		}

		EventManager.OnObjectRemoved(this);

		OnRemoved(bClearingMap);
		StopThinking();
		
		if (gameObject != null)
		{
			// Unity's Destroy completes at the end of the frame, so GetComponent still works on
			// the next lines.
			Destroy(gameObject);
			Destroy (this);

			if (GetComponent<Rigidbody>())
			{
				Destroy(GetComponent<Rigidbody>());
			}
		}

		didRemoveFromScene = true;
	}
	
	public virtual void OnProjectileFire(AttackData attackInfo, Projectile projectile)
	{
	}

	public virtual void TurnToFaceTarget(GridObject target, float time = 1f)
	{
	}

	public virtual void OnAnimObjectChanged()
	{
	}

    public virtual Vector3 GetAttackDestination(GridObject attacker = null)
    {
        // An attacker with ignoreAttackDestination set aims at the FX point; every other caller
        // gets the point raised by attackDestinationOffset.
        if (attacker != null && attacker.ignoreAttackDestination)
        {
            return GetPositionFX();
        }

        return GetPositionFX() + new Vector3(0f, attackDestinationOffset, 0f);
    }

	public virtual bool IsOnSameTile(Vector2 tilePos)
	{
		return GetRotatedRect().Contains(tilePos);
	}

	public virtual bool ActLikeBorderTile()
	{
		return false;
	}

	public virtual bool ShouldSkipSlowmoEffect()
	{
		return false;
	}

	public virtual void OnClearOutgoingAttack(AttackInfo attackInfo)
	{
	}

	public virtual bool DoesCauseSlowmo()
	{
		return false;
	}

	public virtual bool IsDead(bool isAttackTest = false)
	{
		if (PlayerData == null)
		{
			return false;
		}

		// An object counts as dead by its isDead flag, or by zero health when its maximum is
		// positive. Objects with maximum health 0 are never dead by health alone.
		return PlayerData.isDead || PlayerData.health == 0 && GetMaxHealth() > 0;
	}

	public virtual void OnStartSlowmo()
	{
	}
	
	public virtual void OnSlowmoComplete(object data)
	{
	}

	public virtual bool OnGetDoesObstruct(GridObject other)
	{
		// A line-of-sight value of 0 makes the object block sight for every viewer in the base
		// class.
		return GetLineOfSight() == 0;
	}
	
	public virtual bool ShouldDoLineOfSight(GridObject target)
	{
		return true;
	}

	public virtual bool ShouldDoCoverChecks(GridObject target)
	{
		return true;
	}

	public virtual bool OnGetIsCoverFor(GridObject other)
	{
		return GetLineOfSight() > 0;
	}
	
	/// <summary>
	/// Shows critical text and grants any time bonus to the attacker. On a non-killing hit it only
	/// raises the event and keeps the loot override. On a kill it awards stars, and for a local
	/// attacker also XP and loot, then raises the event and clears the loot override.
	/// </summary>
	public virtual void OnTakeAttackInfo(AttackInfo attackInfo)
	{
		if (attackInfo.vo.isCritical)
		{
			GameManager.UI.AddFloatingText(GetPositionFX(), "CRITICAL", Color.yellow);
		}

		if (attackInfo.timeBonus > 0)
		{
			MapManager.ThisMap.AddInvaderTime(attackInfo.attacker.GetPlayerId(), attackInfo.timeBonus);
			GameManager.UI.BattleTimerAddTime(attackInfo.timeBonus, this);
		}

		if (!attackInfo.didKill)
		{
			EventManager.OnTakeAttackInfo(this, attackInfo);
			return;
		}
		
		if (attackInfo.vo.starTypeAchieved > 0)
		{
			MapManager.AddStarType(attackInfo.vo.starTypeAchieved, GetPositionFX());
		}

		bool isLocalPlayers = attackInfo.attacker.IsLocalPlayers();

		if (isLocalPlayers)
		{
            int extraXP = 0;
			
			if (attackInfo.attacker is AvatarObject)
			{
				// Only AvatarObject attackers earn kill XP. AddXP's return value decides whether
				// the XP effect and text show.
				extraXP = ResourceManager.AddXP(GetKillXP());
			}
			
			if (extraXP > 0)
			{
				GameManager.UI.ResourceCollectEffect(GetPositionFX() , "xp", extraXP);
				GameManager.UI.AddFloatingText(GetPositionFX(), "xp", extraXP);
			}

            // When the attack carries its own dictionary, that same dictionary is used, so the
            // basic loot is added into the attack's data.
            Dictionary<string, int> additionalLoot = attackInfo.additionalLoot == null ? new Dictionary<string, int>() : attackInfo.additionalLoot;

            // Create our basic loot, and add it to the additionalLoot pot
            string lootType = GetLootType();
            int lootAmount = GetLootAmount();
            if (lootAmount > 0 && !string.IsNullOrEmpty(lootType))
            {
                if (additionalLoot.ContainsKey(lootType))
                {
                    additionalLoot[lootType] += lootAmount;
                }
                else
                {
                    additionalLoot[lootType] = lootAmount;
                }
            }

            bool effectAndText = false;
            // Passed to MapManager.AddLootAvailable as a flag when the killed object's core type
            // is "silo".
            bool removeFromLootAvailable = coreData.type() == "silo";

            foreach (KeyValuePair<string, int> lootItem in additionalLoot)
            {
                lootType = lootItem.Key;
                lootAmount = lootItem.Value;

                // Only the first entry, in dictionary enumeration order, gets the collect effect
                // and floating text. Every entry is added to resources and subtracted from the
                // map's available loot.
                if (!effectAndText)
                {
                    effectAndText = true;
                    DoLootEffect(lootType, lootAmount);
                    GameManager.UI.AddFloatingText(GetPositionFX(), lootType, lootAmount);
                }

				ResourceManager.AddToSession(lootType, ResourceManager.AddResource(lootType, lootAmount));
				MapManager.AddLootAvailable(lootType, -lootAmount, removeFromLootAvailable);
            }
		}

		EventManager.OnTakeAttackInfo(this, attackInfo);

		overrideLootAmount = 0;
		overrideLootType = string.Empty;
	}

    protected virtual void DoLootEffect(string resource, int amount)
    {
		GameManager.UI.ResourceCollectEffect(GetPositionFX(), resource, amount);
    }

	// Used by TileMapManager to check for a customised starting pos
	public virtual Vector2 GetTileMapPos()
	{
		return GetPos();
	}

	// Used by TileMapManager to know what size the tilemap block should be (plus some other stuff)
	public virtual Rect GetTileMapRect(Vector2 position, int rotation = -1)
	{
		return GetRotatedRect(position, rotation);
	}
    
	public virtual bool IsFloorTile()
	{
		return this is TerrainObject;
	}
    
    public virtual int CalculateDamage(GridObject target, float distanceModifier)
    {
        return 0;
    }
    
    public virtual bool OnPickableByAI(UnitObject unit)
    {
		// A target in attack range and visible is pickable at once; otherwise the answer depends
		// on whether the unit can reach the target's position.
		if (IsDead(true))
		{
			return false;
		}

		if (unit.Distance(GetPos(), false) <= unit.GetAttackRadius())
		{
			if (unit.CanSeeTarget(this))
			{
				return true;
			}
		}

		return MapManager.CanReachTargetPoint (unit, GetPos());
    }

	public virtual bool OnShouldIgnoreSpacing()
	{
		return true;
	}

	public virtual bool OnShouldIgnoreTouch()
	{
		return false;
	}

	public virtual bool OnCanPlaceHere(GridObject gridObject)
	{
		return false;
	}

	public virtual bool ShowPositionMarker(TravellingObject traveller)
	{
		return true;
	}

	public virtual bool OnCanWalkHere(TravellingObject traveller = null, bool isWalkingThrough = true)
	{
		return false;
	}

	public virtual int GetUnlockLevel()
	{
		return 1;
	}

	public virtual bool OnAddTileMap(bool bMovementGrid)
	{
        return true;
	}

	public virtual void OnStartPlaceMode()
	{

	}

    public virtual void OnStartMoveMode()
    {
		// Lifts the object when move mode starts, without placement dust.
		DoMoveModeFX(true, false);
    }
    
    public virtual void OnFinishMoveMode()
    {
    }

	public virtual void OnUnitLeave(TravellingObject traveller)
	{
	}

	public virtual void OnUnitEnter(TravellingObject traveller)
	{
	}

	public virtual void OnDebugText(GUIStyle dbgStyle)
	{
	}

	public virtual bool OnShouldClear()
    {
        return false;
    }
    
    public virtual void OnClearFromMap()
    {
    }
    
    public virtual bool OnCanSelect()
    {
        return IsLocalPlayers();
    }

	public virtual bool OnPreSelect()
	{
		return true;
	}
    
    public virtual GridObject GetSelectObject()
    {
        return this;
    }
    
    public virtual void OnPurchased()
    {
        if (IsLocalPlayers())
		{
			AddShopCount();
		}
    }
    
	public virtual void OnSelected()
	{
		if (selectObject != null)
		{
			selectObject.SetActive(true);
		}
		
		if (deselectObject != null)
		{
			deselectObject.SetActive(false);
		}
	}

	public virtual void OnDeselected()
	{
		if (selectObject != null)
		{
			selectObject.SetActive(false);
		}

		if (deselectObject != null)
		{
			deselectObject.SetActive(true);
		}
	}
    
	public virtual bool OnCustomMoveBehavior()
	{
		return true;
	}
	
	public virtual bool UseCustomMoveBehavior()
	{
		return false;
	}
    
    public virtual float OnGetTileSpacing(GridObject mover = null)
    {
        return 0f;
    }

    public virtual void OnGhostMove(Vector3 oldPos, Vector3 newPos, int oldRotation, int newRotation)
    {
        // The click plays only when the ghost position changes, not on rotation alone.
        if (oldPos != newPos)
        {
            AudioManager.Play("FX/MoveClick", SoundType.Effects);
        }
    }
    
    public virtual bool DoesAutoPlace()
    {
        return false;
    }

	public virtual int GetMaxHealth()
	{
		return CoreData.maxHealth;
	}

	public virtual float GetMarkerY()
	{
		return 0f;
	}

	public virtual float GetPickLayer()
	{
		return 0f;
    }

    public virtual string GetPortraitName()
    {
        return string.Empty;
    }
    
    public virtual string GetLargePortrait()
    {
        return string.Empty;
    }
    
    public virtual string GetPortraitAtlas()
    {
        return string.Empty;
    }

	public virtual float GetGhostY()
	{
		return 0.025f;
	}

	/// <summary>
	/// Runs the deferred death from QueueDeath: clears the flag, forces health to 0, then runs the
	/// kill hook and removes the action and level icon.
	/// </summary>
	public virtual void InvokeOnKilled()
	{
		isDeathQueued = false;
		PlayerData.health = 0;
		OnKilled();
		ClearAction();
		GameManager.UI.RemoveLevelIcon(this);
	}

    public virtual void OnUpdate ()
	{
        // Action timeout: when the deadline set by SetAction passes with an action still pending,
        // the action is logged and cleared.
        if (!String.IsNullOrEmpty(actionName) && Time.realtimeSinceStartup >= nextClearActionTime)
		{
			DBG.Error("GridObject::OnUpdate", GetIdentityString() + " received no response for " + actionName);
			ClearAction();
		}

		// A value of 0 means no window is open. Queued attacks are delivered only once the
		// 4-second window has passed.
		if (nextIncomingAttackUpdate == 0f || Time.time < nextIncomingAttackUpdate)
		{
			return;
		}

		bool deathQueue = false;

		// Check for the current list of attacks. We know if there were attacks and
		// then the next update has no attacks, that all attacks must have arrived
		if (attacksIncoming.Count > 0)
		{
			deathQueue = true;
		}

		// Delivers each remaining queued hit's presentation; health was already applied in
		// TakeAttackInfo. The loop runs backwards so Remove does not skip entries.
		for (int i = attacksIncoming.Count - 1; i >= 0; i--)
		{
            AttackInfo attackInfo = attacksIncoming[i];
            
            GridObject attacker = attackInfo.attacker;
            GridObject target = attackInfo.target;

            DBG.Error("GridObject::OnUpdate", "Running attack from queue (" + attacker.GetIdentityString() + " => " + target.GetIdentityString());
            
            attacker.ClearOutgoingAttack(attackInfo);
            attacksIncoming.Remove(attackInfo);
            OnTakeAttackInfo(attackInfo);
        }

        nextIncomingAttackUpdate = 0f;
        attacksIncoming.Clear();

		// The death queue is checked only if there were attacks to flush.
		if (deathQueue)
		{
			CheckDeathQueue();
		}
	}

	protected virtual bool OnCanShowTooltip()
	{
		return !IsDead () && ! GameManager.UI.IsToolTipValid (this);
	}

    protected virtual void OnChangeHidden()
    {

    }

	protected virtual bool OnShowSyncBar(string action)
	{
		return true;
	}

	protected virtual void OnHealed(int amount)
	{
	}

	protected virtual void OnRevive()
	{
	}
	
	protected virtual void OnKilled()
	{
		// A dying object forces delivery of all its pending outgoing hits, so targets are not left
		// waiting for an attacker that no longer exists.
		if (attacksOutgoing.Count > 0)
		{
			DBG.Log("GridObject::OnKilled", GetIdentityString() + " was killed, clearing OUTGOING attacks!");
		}

		FlushOutgoingAttacks();

		isDeathQueued = false;
		// Marks the death in this session's data.
		SessionData["Died"] = true;
        ClearAction();
		Deselect();
	}

	protected virtual void OnCreated()
	{
	}

	/// <summary>
	/// Outgoing attacks are flushed before incoming ones, so both lists are empty before the
	/// tooltip, health bar, action and level icon are cleaned up.
	/// </summary>
	protected virtual void OnRemoved(bool bClearingMap)
	{
		if (attacksOutgoing.Count > 0)
		{
			DBG.Log("GridObject::OnRemoved", GetIdentityString() + " was removed, clearing OUTGOING attacks!");
		}

		FlushOutgoingAttacks();

        if (attacksIncoming.Count > 0)
		{
			DBG.Log("GridObject::OnRemoved", GetIdentityString() + " was removed, clearing INCOMING attacks!");
		}
        
		FlushIncomingAttacks();
		HideTooltip();
		RemoveHealthBar();
        ClearAction();
        GameManager.UI.RemoveLevelIcon(this);
	}

	protected virtual void OnDamaged(int damage)
	{
	}
	
    protected virtual void OnMoveTile(Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
    {
        // NOTE: Since OnMoveTile fires even if there is no movement on the tile change,
		// we need to do a check for true movement which we can treat the object as having "Moved".
        if (!Vector2i.Same(oldPos, newPos) || oldRotation != newRotation)
        {
            OnMoveTileDifferent(oldPos, newPos, oldRotation, newRotation);
        }
        
        EventManager.OnObjectMoved(this, oldPos, newPos);
    }
	
    protected virtual void OnDuplicate(GridObject duplicate)
    {
    }

	protected virtual void OnSetPlayerData()
	{
	}

	protected virtual void OnSetCoreData()
	{
	}

	protected virtual void OnInitialise()
	{
	}

    protected virtual void OnSetDefaultLayer()
    {
        
    }
    
    protected virtual void OnMoveTileDifferent(Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
    {
    }

	protected virtual bool OnAutoRemoveColliders()
	{
		return false;
	}
    
    protected virtual bool OnCanBeAttacked(GridObject attacker)
    {
        return true;
    }

    protected virtual bool OnCanAttackTarget(GridObject target, bool ignoreMelee)
    {
        return true;
    }

	protected virtual void Awake()
	{
		// Colliders, including inactive ones, are gathered before any setup, for removal when
		// OnAutoRemoveColliders returns true.
		Collider[] colliders = GetComponentsInChildren<Collider>(true);

		// These collections exist only from Awake on; the attack, action-queue and tile methods
		// throw if called before it runs.
		attacksOutgoing = new List<AttackData>();
		attacksIncoming = new List<AttackInfo>();
        sessionData = new SimpleDict();
        actionQueue = new Dictionary<string, Queue<ActionVO>>();
		tileList = new List<Vector2i>();

		// Destroys any audio component on this GameObject; sounds go through AudioManager instead.
		if (audio != null)
		{
			Destroy(audio);
		}

		if (OnAutoRemoveColliders())
		{
			foreach (Collider collider in colliders)
			{
				Destroy(collider);
			}
		}
        
        // Only objects still on layer 0 get the subclass's default layer.
        if (gameObject.layer == 0)
        {
            OnSetDefaultLayer();
        }

		// Starts in the deselected look: the deselect indicator on, the select indicator off.
		if (deselectObject != null)
		{
			deselectObject.SetActive(true);
		}

		if (selectObject != null)
		{
			selectObject.SetActive(false);
		}

        // basically there is no recolor array, so set it to null
        // we can check for this before running recolor stuff
		FindRecolourArray(gameObject);

		if (animObject == null && animation != null)
		{
			SetAnimObject(animObject);
		}

		// Falls back to the first Animation found in the children. SetAnimObject ignores null.
		if (animObject == null)
		{
			SetAnimObject(GetComponentInChildren<Animation>());
		}

		OnCreated();
	}

	protected virtual void Start()
	{
		UpdateShadowVisible();
	}

	/// <summary>
	/// OnAnimObjectChanged fires only when a different, non-null Animation is set.
	/// </summary>
	public void SetAnimObject(Animation newObject)
	{
		if (newObject == null || animObject == newObject)
		{
			return;
		}

		animObject = newObject;
		OnAnimObjectChanged();
	}

	/// <summary>
	/// Groups one attack's hits: target is the initial AttackInfo and targets holds every hit still
	/// pending. GetFirstTarget and GetAttacker read through the initial entry and return null when
	/// it is null.
	/// </summary>
	public class AttackData
	{
        public AttackInfo target;
        public List<AttackInfo> targets;
		
		public AttackData()
		{
		}

		public AttackInfo GetFirst()
		{
			return target;
		}

		public GridObject GetFirstTarget()
		{
			AttackInfo attackInfo = GetFirst();

			if (attackInfo == null)
			{
				return null;
			}

			return attackInfo.target;
		}

		public GridObject GetAttacker()
		{
			AttackInfo attackInfo = GetFirst();
			
			if (attackInfo == null)
			{
				return null;
			}

			return attackInfo.attacker;
		}
	}
}
