/*
 * Drives a building's shown state (completed, destroyed, repairing, hidden) and its timed repair.
 * SetState runs ModifyState, StartStateChange, ShowBaseState and OnShowState in that order: the
 * new state is recorded, the previous model is hidden, the matching StateStruct is shown, and then
 * ground tiles and the damaged part are refreshed. The repair is held in
 * PlayerRepair.repairStartTime, where zero means idle. StartRepair sets it, RepairableThink adds
 * one health per repairTime on each update, and FinishRepair or CancelRepair set it back to zero.
 * With hideGroundTiles set, the terrain and ground tiles under the footprint stay hidden unless
 * the building is destroyed, and they are shown again when it moves away or is removed.
 */
using UnityEngine;
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;

public class RepairableObject : MovableObject {
	[Header("Repairable Settings")]
	public GameObject finishNowFX;
	public GameObject constructionMesh;
	public GameObject repairingMesh;
	public StateStruct destroyedState;
	public StateStruct completedState;
	public StateStruct repairingState;
	/// <summary>
	/// Not set in the inspector; it is created empty here and is what ShowBaseState shows for
	/// BuildingState.Hidden.
	/// </summary>
	protected StateStruct hiddenState = new StateStruct();
	public GameObject deathFX;
	public List<GameObject> alwaysVisible;
	public bool hideGroundTiles;
	public GameObject damagedPart;
	/// <summary>
	/// The full scale on the axes that do not grow; SetConstructCompletion multiplies it by
	/// progress on growAxis.
	/// </summary>
	public float normalScale = 1.0f;
	public bool translateRepairMesh = true;
	public Axis growAxis;
	[HideInInspector]
	public BuildingState buildingState;
	/// <summary>
	/// Set only through InternalState; while it is null, HideCurrentModel falls back to hiding
	/// every direct child.
	/// </summary>
	protected StateStruct currentState;
	/// <summary>
	/// When true, IsDamaged reports damage whatever the health is.
	/// </summary>
	protected bool forceDamageState;
	protected bool stateInitialized;
	/// <summary>
	/// Holds the pending deferred switch to Destroyed; TimedDestroy removes any earlier one before
	/// it makes a new one.
	/// </summary>
	Timer _destroyTimer;
	/// <summary>
	/// Marks that a repair was already seen, so the two-second start animation in RepairableThink
	/// runs once per repair.
	/// </summary>
	protected bool wasRepairing;

	/// <summary>
	/// The Time.time deadline that ends the repair-mesh start animation.
	/// </summary>
	float repairMeshTime;

	public bool ForceDamageState {
		get { return forceDamageState; }
		// Re-applies the current state so that visuals driven by IsDamaged update at once.
		set {
			forceDamageState = value;
			SetState(buildingState);
		}
	}

	/// <summary>
	/// Only factory and silo objects react. Any progress above zero shows the mesh, and when
	/// translation is on the mesh drops by progress units on local Y; for example, 0.25 gives y =
	/// -0.25.
	/// </summary>
	public void SetRepairCompletion(float progress)
	{
		if (repairingMesh == null)
			return;

		if (!(this is FactoryObject) && !(this is SiloObject))
			return;

		if (progress > 0f)
			repairingMesh.SetActive(true);
		else
			repairingMesh.SetActive(false);

		if (translateRepairMesh)
		{
			var eulerpos = repairingMesh.transform.localPosition;

			eulerpos.y = -progress;

			repairingMesh.transform.localPosition = eulerpos;
		}
	}

	/// <summary>
	/// Scales the construction mesh along growAxis only. For example, with normalScale 1 and
	/// progress 0.5 on Y the scale is (1, 0.5, 1); a progress of zero also hides the mesh.
	/// </summary>
	public void SetConstructCompletion(float progress)
	{
		if (constructionMesh == null)
			return;

		constructionMesh.SetActive(progress > 0f);

		switch (growAxis)
		{
			case Axis.X:
				constructionMesh.transform.localScale = new Vector3(progress * normalScale, normalScale, normalScale);
				break;
			case Axis.Y:
				constructionMesh.transform.localScale = new Vector3(normalScale, progress * normalScale, normalScale);
				break;
			case Axis.Z:
				constructionMesh.transform.localScale = new Vector3(normalScale, normalScale, progress * normalScale);
				break;
		}
	}

	/// <summary>
	/// Shown only when the object is not repairing, not destroyed, and at or below half of max
	/// health; with max 100, a health of 50 shows it and 51 hides it.
	/// </summary>
	public void UpdateDamagedPart()
	{
		if (damagedPart == null || !HasInitialised()) {
			return;
		}

		var destroyed = buildingState == BuildingState.Destroyed;

		if (!IsRepairing() && !destroyed && GetHealth() <= GetMaxHealth() / 2f)
		{
			damagedPart.SetActive(true);
		}
		else
		{
			damagedPart.SetActive(false);
		}
	}

	public void InternalState (StateStruct state)
	{
		currentState = state;
	}

	/// <summary>
	/// Spawns the effect at FXPoint with its prefab scale multiplied by newScale, then schedules
	/// the deferred Destroyed state.
	/// </summary>
	public void ShowDeathFX (float newScale = 1f)
	{
		if (FXPoint == null || deathFX == null) {
			return;
		}

		var fx = Instantiate (deathFX, FXPoint.position, Quaternion.identity) as GameObject;
		Vector3 fxScale = fx.transform.localScale;

		fx.transform.localScale = new Vector3 (fxScale.x * newScale, fxScale.y * newScale, fxScale.z * newScale);

		TimedDestroy ();
	}

	public void DoFinishNowFX()
	{
		if (finishNowFX == null || FXPoint == null) {
			return;
		}
		
		Instantiate(finishNowFX, FXPoint.position, Quaternion.identity);
	}

	/// <summary>
	/// Must run before ShowBaseState, because the hide step acts on the model that was shown
	/// before.
	/// </summary>
	public void StartStateChange(BuildingState state)
	{
		stateInitialized = true;
		buildingState = state;

		HideCurrentModel();
	}

	public bool HasStateInitialized()
	{
		return stateInitialized;
	}

	public void HideCurrentModel()
	{
		// With no recorded state, all children are switched off first and then alwaysVisible
		// entries are switched back on; the order matters, or those entries would stay hidden.
		if (currentState != null)
		{
			currentState.Hide();
		}
		else
		{
			foreach (Transform child in transform)
				child.gameObject.SetActive(false);

			foreach (var avis in alwaysVisible)
			{
				if (avis != null)
					avis.SetActive(true);
			}

			UpdateShadowVisible();
        }
	}

	/// <summary>
	/// Any other BuildingState value shows nothing.
	/// </summary>
	public void ShowBaseState()
	{
		switch (buildingState)
		{
			case BuildingState.Completed:
				completedState.Show(this);
				break;
			
			case BuildingState.Destroyed:
				destroyedState.Show(this);
				break;

			case BuildingState.Repairing:
				repairingState.Show(this);
				break;

			case BuildingState.Hidden:
				hiddenState.Show(this);
				break;
		}
	}

	/// <summary>
	/// ShowDeathFX already calls TimedDestroy, so the second call replaces that timer and leaves
	/// exactly one pending switch.
	/// </summary>
	public override void InvokeOnKilled ()
	{
		base.InvokeOnKilled ();
		
		UpdateHealthBar();
		
		ShowDeathFX();
		
		TimedDestroy();
	}

	void TimedDestroy ()
	{
		if (_destroyTimer != null)
		{
			_destroyTimer.Remove();
			_destroyTimer = null;
		}

		// The timer's delegate skips the switch to Destroyed if IsValid is false by then.
		_destroyTimer = new Timer(0.2f, 1, delegate { if (IsValid()) SetState(BuildingState.Destroyed); }, TimerType.SMOOTH);
	}
	
	public override void OnTakeAttackInfo (AttackInfo attackInfo)
	{
		// A killing hit shows only the death effect, which schedules the destroyed state; a
		// non-killing hit re-applies the current state so that damage visuals refresh.
		if (attackInfo.didKill)
		{
			ShowDeathFX();
		}
		else
		{
			SetState(buildingState);
		}

		UpdateHealthBar();
		UpdateDamagedPart();
		
		base.OnTakeAttackInfo (attackInfo);
	}
	
	public override float GetGhostY ()
	{
		return base.GetGhostY ();
	}
	
	/// <summary>
	/// A dead object does not register on the movement grid at all.
	/// </summary>
	public override bool OnAddTileMap (bool bMovementGrid)
	{
		if (bMovementGrid && IsDead(false))
			return false;

		return base.OnAddTileMap(bMovementGrid);
	}
	
	public override bool OnShouldIgnoreTouch ()
	{
		return base.OnShouldIgnoreTouch();
	}
	
	public override float GetPickLayer ()
	{
		return 2f;
	}
	
	/// <summary>
	/// The health bar is made before the base handler runs for non-terrain objects, and a default
	/// state is picked only when none has been shown yet.
	/// </summary>
	protected override void OnSetPlayerData ()
	{
		if (!IsTerrainTile())
		{
			CreateHealthBar();
		}
		base.OnSetPlayerData ();
		
		if (currentState == null)
		{
			OnSetDefaultState();
		}
	}
	
	protected override void OnMoveTileDifferent (Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
	{
		base.OnMoveTileDifferent(oldPos, newPos, oldRotation, newRotation);
		
		// The old footprint is revealed first and the new one is set afterwards, so tiles shared
		// by both end in the state the new position needs; a destroyed building leaves its ground
		// visible.
		if (hideGroundTiles)
		{
			List<Vector2i> oldTiles = GetTileList(oldPos, oldRotation);
			List<Vector2i> tiles = GetTileList();

			SetGroundVisible(oldTiles, true);

			if (buildingState == BuildingState.Destroyed)
				SetGroundVisible(tiles, true);
			else
				SetGroundVisible(tiles, false);

			MapManager.RefreshGroundTiles(false);
		}
	}
	
	public override void OnGhostMove(Vector3 oldPos, Vector3 newPos, int oldRotation, int newRotation)
	{
		base.OnGhostMove(oldPos, newPos, oldRotation, newRotation);
		
		if (hideGroundTiles)
		{
			// Same reveal-then-set order as for a real move, but using the ghost's positions.
			List<Vector2i> oldTiles = GetTileList(oldPos, oldRotation);
			List<Vector2i> tiles = GetTileList(newPos, newRotation);
			
			SetGroundVisible(oldTiles, true);

			if (buildingState == BuildingState.Destroyed)
				SetGroundVisible(tiles, true);
			else
				SetGroundVisible(tiles, false);
			
			MapManager.RefreshGroundTiles(true);
		}
	}
	
	public override void OnFinishMoveMode ()
	{
		if (hideGroundTiles)
		{
		}
		
		base.OnFinishMoveMode();
	}

	public override void OnStartMoveMode ()
	{
		base.OnStartMoveMode ();

		if (!hideGroundTiles)
			return;
    }
	
	/// <summary>
	/// Dead buildings can be walked through; otherwise the base check always runs with
	/// isWalkingThrough set to true.
	/// </summary>
	public override bool OnCanWalkHere(TravellingObject traveller = null, bool isWalkingThrough = true)
	{
		if (IsDead(false))
		{
			return true;
		}
		
		return base.OnCanWalkHere (traveller, true);
	}
	
	protected override void OnKilled ()
	{
		base.OnKilled ();
	}

	protected override void OnInitialise ()
	{
		base.OnInitialise ();

		// Applies ground visibility for the starting footprint from the state already stored.
		if (hideGroundTiles)
		{
			if (buildingState == BuildingState.Destroyed)
				SetGroundVisible(GetTileList(), true);
			else
				SetGroundVisible(GetTileList(), false);
		}

		UpdateDamagedPart();
	}
	
	protected override void OnCreated()
	{
		if (!IsTerrainTile())
		{
			StartThinking();
		}
		
		base.OnCreated();
	}
	
	protected override void OnRemoved (bool bClearingMap)
	{
		// Ground is restored only when this single object goes away, not when the whole map is
		// cleared; the time progress is removed in both cases.
		if (hideGroundTiles && !bClearingMap)
		{
			SetGroundVisible(GetTileList(GetPos(false), GetRotation()), true);
			
			MapManager.RefreshGroundTiles(false);
		}
		
		RemoveTimeProgress();
		
		base.OnRemoved(bClearingMap);
	}

	/// <summary>
	/// Repairing with a repairing model shows Repairing; otherwise the state becomes Completed once
	/// no longer damaged; in any other case the state is left as it is.
	/// </summary>
	protected override void OnHealed(int amount)
	{	
		if (IsRepairing() && HasRepairingState()) {
			SetState(BuildingState.Repairing);
		} else if (IsDamaged() == false) {
			SetState(BuildingState.Completed);
		}
		
		UpdateHealthBar();

		UpdateDamagedPart();
	}
	
	protected override void OnDamaged(int damage)
	{
        base.OnDamaged(damage);
	}

	public void SetTimeProgress(int maxTime, int timeLeft)
	{
		// Only updates a progress display that already exists; it never creates one.
		if (!GameManager.UI.IsTimeProgressValid(this))
		{
			return;
		}
		
		GameManager.UI.SetTimeProgressValues(this, maxTime, timeLeft);
	}
	
	public void SetGroundVisible(List<Vector2i> tileList, bool bVisible)
	{
		foreach (Vector2i pos in tileList)
		{
			RepairableObject repairableObject = MapManager.GetObjectAtPos<RepairableObject>(pos.x, pos.y, false);
			
			// Skips tiles held by another ground-hiding repairable object, so this object never
			// reveals ground that a neighbour hides.
			if (repairableObject != null && repairableObject != this && repairableObject.hideGroundTiles)
			{
				continue;
			}
			
			Vector2 loc = pos.ToFloat();
			
			GridObject terrainTile = MapManager.FindTerrainTile(loc);
			
			if (terrainTile != null)
			{
				terrainTile.SetActive(bVisible);
			}
			
			GroundTile groundTile = MapManager.FindGroundTile(loc);
			if (groundTile != null)
			{
				groundTile.SetActive(bVisible);
			}
		}
	}
	
	public void RemoveGroundTiles()
	{
		if (!hideGroundTiles)
		{
			return;	
		}
		
		SetGroundVisible(GetTileList(), false);
		MapManager.RefreshGroundTiles(false);
	}
	
	public void RemoveTimeProgress()
	{
		GameManager.UI.RemoveTimeProgress(this);
	}
	
	public void CreateTimeProgress(TimeProgressType type, bool evenOtherPlayers = false)
	{
		bool isActive = GameManager.UI.IsTimeProgressValid(this);
		
		// An existing display only gets its type changed; a new one is created only for the local
		// player's object, unless evenOtherPlayers is set.
		if (isActive)
		{
			GameManager.UI.SetTimeProgressType(this, type);
		}
		if (isActive || (!evenOtherPlayers && !IsLocalPlayers(false)))
		{
			return;
		}
		
		GameManager.UI.CreateTimeProgress(this, type);
	}
	
	public void HideTimeProgress()
	{
		GameManager.UI.ShowTimeProgress(this, false);
	}
	
	public void ShowTimeProgress()
	{
		GameManager.UI.ShowTimeProgress(this, true);
	}

	public bool IsDamaged ()
	{
		if (forceDamageState)
			return true;

		if (PlayerData == null)
		{
			return false;	
		}

		// For example, max 250 and damagedPercent 0.5 give a threshold of 125, so a health of 124
		// is damaged and 125 is not.
		int damageAmount = Mathf.FloorToInt(GetMaxHealth() * GameSettings.Read.damagedPercent);

		return (PlayerData.health < damageAmount);
	}

	public PlayerRepairableGridObjectVO PlayerRepair { get { return PlayerData as PlayerRepairableGridObjectVO; } }
	public RepairableGridObjectVO CoreRepair { get { return CoreData as RepairableGridObjectVO; } }

	/// <summary>
	/// Each Has...State check needs the struct to be present and HasNormal to be true.
	/// </summary>
	public bool HasDestroyedState()
	{
		return destroyedState != null && destroyedState.HasNormal();
	}

	public bool HasRepairingState()
	{
		return repairingState != null && repairingState.HasNormal();
	}

	public bool HasCompletedState()
	{
		return completedState != null && completedState.HasNormal();
	}

	/// <summary>
	/// Lets subclasses redirect a requested state before it is applied; here it returns the state
	/// unchanged.
	/// </summary>
	public virtual BuildingState ModifyState(BuildingState state)
	{
		return state;
	}

	public virtual void OnSetDefaultState()
	{
		// Priority is repairing, then destroyed, then completed; if no model fits, no state is
		// set.
		if (IsRepairing() && HasRepairingState()) {
			SetState(BuildingState.Repairing);
		} else if (IsDead(false) && HasDestroyedState()) {
			SetState(BuildingState.Destroyed);
		} else if (HasCompletedState()) {
			SetState(BuildingState.Completed);
		}
	}

	public override void OnStartPlaceMode()
	{
		if (HasCompletedState())
		{
			SetState(BuildingState.Completed);
		}

		if (hideGroundTiles)
		{
			Vector3 pos = GetPos(false);
			int rot = GetRotation();

			// Passing the same position as old and new reveals and then re-hides the object's own
			// footprint, so ground visibility is applied before placing starts.
			OnGhostMove (pos, pos, rot, rot);
		}
		
		base.OnStartPlaceMode();
	}

	public virtual void OnShowState(BuildingState state)
	{
		if (hideGroundTiles)
		{
			if (state == BuildingState.Destroyed)
				SetGroundVisible(GetTileList(), true);
			else
				SetGroundVisible(GetTileList(), false);
		}
		
		UpdateDamagedPart();
	}

	protected virtual void OnRepairFinished()
	{

	}

	public override void OnSelected()
	{
		if (!IsRepairing())
		{
			base.OnSelected ();
			return;
		}

		if (!GameManager.UI.IsTimeProgressValid(this))
			CreateTimeProgress(TimeProgressType.REPAIR);
		else
			ShowTimeProgress();

		ShowHealthBar(false);
		base.OnSelected ();
	}

	public override bool IsDead (bool isAttackTest = false)
	{
		// A repairing building never counts as dead; the base check is always queried with false.
		if (IsRepairing())
		{
			return false;	
		}

		return base.IsDead (false);
	}

	public override void OnDeselected()
	{
		if (IsRepairing() && GameManager.UI.IsTimeProgressValid(this))
		{
			HideTimeProgress();
			ShowHealthBar(true);
		}
		
		base.OnDeselected();
	}
	
	public override void OnUpdate ()
	{
		RepairableThink();
		
		base.OnUpdate ();
	}
	
	public void SetState(BuildingState state)
	{
		state = ModifyState(state);

		StartStateChange(state);

		ShowBaseState();

		OnShowState(state);
	}

	public bool IsState(BuildingState state)
	{
		return buildingState == state;
	}

	public void EjectUnits()
	{
		// Avatars on the footprint go back to the avatar module and living units are withdrawn by
		// teleport; other objects are left in place.
		foreach (Vector2i pos in GetTileList())
		{
			List<GridObject> objects = MapManager.GetObjectsAtPos(pos.x, pos.y, false);

			if (objects != null)
			{
				for (int i = objects.Count - 1; i >= 0; i--)
				{
					GridObject obj = objects[i];

					var avatarObject = obj as AvatarObject;
					var unitObject = obj as UnitObject;

					if (avatarObject != null)
						avatarObject.SendToAvatarModule();
					else if (unitObject != null && !unitObject.IsDead(false))
						unitObject.Teleport (TeleportType.Withdraw);
				}
			}
		}
	}

	public void StartRepair()
	{
		// Does nothing at full health.
		if (PlayerData.health >= GetMaxHealth())
			return;
		
		// The clock, the scenario event and the ejection happen only when no repair is running
		// yet; re-entry only refreshes the visual and the icon.
		if (PlayerRepair.repairStartTime == 0)
		{
			PlayerRepair.repairStartTime = GameManager.GetTime();
			
			ScenarioEvent("StartRepair");
			
			EjectUnits();
		}
		if (HasRepairingState()) {
			SetState(BuildingState.Repairing);
		}
		if (GameManager.UI.HasRepairIcon(this) == false)
		{
			GameManager.UI.ShowRepairIcon(this);
		}
	}

	/// <summary>
	/// Clears the repair clock, resets both meshes, removes the timer, restores health and then
	/// lets subclasses react through OnRepairFinished.
	/// </summary>
	public void FinishRepair()
	{
		if (!IsRepairing())
		{
			return;
		}
		
		PlayerRepair.repairStartTime = 0;
		
		if (MapManager.IsLocalPlayersMap())
		{
			AddFloatText(L.S("repairFinished"), Color.green, 2f);
		}
		
		SetRepairCompletion (0f);
		SetConstructCompletion(0f);
		RemoveTimeProgress();
		RestoreHealth(false);
		
		OnRepairFinished();
		
		ScenarioEvent("FinishRepair");
		
		if (IsSelected ()) {
			ShowBottomBar ();
		}
		
		GameManager.UI.HideRepairIcon(this);
	}
	
	public void ResumeRepair()
	{
		// Check to see if we've arrived at max health during the 1 second wait
		if (PlayerData.health == GetMaxHealth())
		{
			// Reached once a health tick lands on max health; it requests the immediate
			// completion.
			ActionManager.DoRequestRepairNow(this, true);
		}
	}

	public void CancelRepair()
	{
		GameManager.UI.HideRepairIcon(this);

		PlayerRepair.repairStartTime = 0;

		SetRepairCompletion(0f);
		SetConstructCompletion(0f);
		AddFloatText(L.S("repairCancelled"), Color.red, 2f);
		RemoveTimeProgress();
	}
	
	public bool CanRepair()
	{
		return !IsRepairing() && PlayerData.health < GetMaxHealth();
	}
	
	public bool IsRepairing()
	{
		// A start time of zero or below means idle; an uninitialised object never counts as
		// repairing.
		return initialised && PlayerRepair.repairStartTime > 0;
	}
	
	public int RepairTime()
	{
		// Remaining time is repairTime × missing health − elapsed, floored at 0; with repairTime
		// 3, max 100, health 90 and 5 elapsed it is 30 − 5 = 25.
		int elapsed = GameManager.GetTime() - PlayerRepair.repairStartTime;
		
		return System.Math.Max(RepairComplete() - elapsed, 0);
	}
	
	public int RepairComplete()
	{
		return CoreRepair.repairTime * (GetMaxHealth() - PlayerData.health);
	}
	
	public int MaxRepairTime()
	{
		return CoreRepair.repairTime * GetMaxHealth();
	}
	
	public int RepairCost()
	{
		// Universal mode prices the remaining repair time with the shared rate table; otherwise
		// the cost is the remaining fraction of the full repair times repairNowRate, rounded up,
		// so 25 of 300 at rate 60 gives 5.
		if (GameManager.SetupData.useUniversalTimeCost)
		{
			int maxHealth = GetMaxHealth();
			int missingHealth = maxHealth - GetHealth();
			int repairTimeElapsed = Mathf.Max(0, GameManager.GetTime() - PlayerRepair.repairStartTime);
			int fullRepairTime = CoreRepair.repairTime * missingHealth;
			int remaining = fullRepairTime == 0 ? 0 : fullRepairTime - repairTimeElapsed;

			return GameUtil.GetBoundedCost(GameManager.SetupData.timeCostRates, Mathf.CeilToInt(remaining));
		}
		
		float progress = (float) RepairTime() / MaxRepairTime();
		float repairNowTime = progress * CoreRepair.repairNowRate;
		
		return Mathf.CeilToInt(repairNowTime);
	}

	protected void RepairableThink()
	{
		if (CoreData == null)
		{
			wasRepairing = false;
		}
		else if (IsRepairing())
		{
			// A start time of exactly 1 triggers a repair-now request, unless that action is
			// already in progress.
			if (PlayerRepair.repairStartTime == 1)
			{
				if (IsDoingAction("repairnow") == false)
				{
					ActionManager.DoRequestRepairNow(this, true);
				}
			}
			else
			{
				// On the first frame of a repair the mesh is reset and a two-second animation
				// window opens.
				if (!wasRepairing) {
					SetRepairCompletion(0f);
					repairMeshTime = Time.time + 2.0f;
					wasRepairing = true;
				}

				var damaged = IsDamaged();
				var time = GameManager.GetTime();

				// During the window, t falls from 2 to 0, so the amount falls from 1 to 0; the
				// early return skips the progress and health ticks for that frame.
				if (Time.time < repairMeshTime && damaged)
				{
					float t = repairMeshTime - Time.time;
					float amount = (0.5f * t);

					SetRepairCompletion(amount);
					return;
				}

				int maxTime = MaxRepairTime();

				if (!damaged)
				{			
					int repairTime = RepairTime();
					// For example, max 300 with 30 remaining gives 0.9 completion.
					float time2 = (1f / maxTime) * repairTime;
					
					SetRepairCompletion(1f - time2);
				}

				SetTimeProgress(maxTime, RepairTime());

				// Each time repairTime has passed since the stored start, one health is added and
				// the start moves to now, so a long gap still yields only one point per frame.
				if (PlayerRepair.repairStartTime + CoreRepair.repairTime <= time)
				{
					PlayerRepair.repairStartTime = time;
					AddHealth(1);
					ResumeRepair();
				}
			}
		}
		else
		{
			wasRepairing = false;
		}
	}
}
