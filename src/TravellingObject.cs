/*
 * Runs a grid unit that walks tile by tile, teleports in and out with scale tweens, drives its
 * animations, tracks cover and recharges action points (AP) over time. MoveToPath stores a path
 * and calls DoNextTween. DoNextTween starts a position tween for the first entry; the tween's
 * completion, HandleTweenComplete, reports the tile change and calls DoNextTween again until the
 * path is empty, and then the move is finished. Every animation change goes through the ActionType
 * setter, which records a finish time and a pending name that DoAnimationUpdate later turns into
 * OnAnimationComplete and OnAnimationChanged calls. OnUpdate runs idle waits, cover poses, AP
 * recharge and queued moves toward finalMoveTarget while the unit is alive. After SetAsDead it
 * instead waits removalDelay and then sinks or hides the unit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using com.raldaRex.dv8;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

/// <summary>
/// Per-unit AP and teleport flags live in PlayerTraveller, while stats such as speed, max AP and
/// recharge time come from CoreTraveller. Both are `as` casts, so they yield null when the
/// underlying data is of another type.
/// </summary>
public class TravellingObject : PurchasableObject {
	
	[Header("Traveller Settings")]	
	
	public Vector3 teleportedScale = new Vector3(0.01f, 1f, 0.01f);	
	/// <summary>
	/// Duration handed to both teleport scale tweens in TeleportFX.
	/// </summary>
	public float teleportScaleTime = 1f;	
	public float pitchDeviance = 0.01f;
	
	/// <summary>
	/// Lower bound of the random pause that PlayIdleWait adds between idle-wait animations.
	/// </summary>
	public float minIdleWait = 3f;
	/// <summary>
	/// Upper bound of the same random idle pause.
	/// </summary>
	public float maxIdleWait = 10f;
	/// <summary>
	/// Replaced in OnCreated when child UVScroller components exist; SetIsWalking sends each one
	/// StartScroll or StopScroll.
	/// </summary>
	public List<UVScroller> scrollerList;
	
	public GameObject TeleportInFX;
	public AudioClip teleportInSound;
	
	public GameObject TeleportOutFX;
	public AudioClip teleportOutSound;
	
	/// <summary>
	/// Spawned at the unit's position by DoRechargeFX and not parented to the unit.
	/// </summary>
	public GameObject rechargeFX;
	/// <summary>
	/// Prefab that CreateBoostEffect instantiates as a child of the unit.
	/// </summary>
	public GameObject boostEffect;
	
	public bool canUseDoors = true;
	public bool doesFaceAttacker = true;
	public bool doesProduceBlood = true;
	public bool doesWeaponProduceSplat = true;
	
	public Color bloodColor = Color.magenta;
	public Color weaponSplatColor = Color.magenta;
	public AudioClip moveSound;
	
	/// <summary>
	/// Applied in OnInitialise; arriving teleports tween to it and leaving teleports tween from it.
	/// </summary>
	public Vector3 normalScale = new Vector3(1f, 1f, 1f);
	/// <summary>
	/// Local scale given to the unit indicator in CreateUnitIndicator.
	/// </summary>
	public Vector3 indicatorScale = new Vector3(0.9f, 1f, 0.9f);
	/// <summary>
	/// World offset from the unit's position at which the indicator is placed.
	/// </summary>
	public Vector3 indicatorOffset = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// Added to the unit's position when blood and splat effects are spawned.
	/// </summary>
	public Vector3 hitFXOffset = new Vector3(0f, 1f, 0f);
	
	/// <summary>
	/// When empty, GetPantingAnim falls back to "Cover".
	/// </summary>
	public string pantingAnimation;
	/// <summary>
	/// When true, any animation whose name starts with "Die" triggers PlayDeathFX as it starts.
	/// </summary>
	public bool autoPlayDeathFX = false;
	
	[Header ("Death & Removal")]	
		
	public List<string> deathAnimations;	
	public AudioClip[] deathSound;	
	/// <summary>
	/// Used instead of TeleportOutFX for Remove teleports, and spawned when the unit disappears
	/// after death.
	/// </summary>
	public GameObject RemoveFX;
	public GameObject deathFX;
	
	/// <summary>
	/// Seconds after SetAsDead before DoPostDeathHandling sinks or hides the body.
	/// </summary>
	public float removalDelay = 5f;
	/// <summary>
	/// Length of the sink timer, and the delay before a Remove teleport is reported after a
	/// post-death disappearance.
	/// </summary>
	public float removalDuration = 3f;
	public bool sinkAfterDeath = true;	
	public bool disappearAfterDeath = false;
	
	/// <summary>
	/// Queue waypoint particle systems taken from the GameLogic pool by AddQueueWaypoint and handed
	/// back by RemoveQueueMarker.
	/// </summary>
	protected List<ParticleSystem> pooledWaypoints = null;
	/// <summary>
	/// Backing field for ActionType. Code that must skip the setter's checks, such as
	/// OnAnimObjectChanged, writes it directly.
	/// </summary>
	protected string actionType = string.Empty;
	/// <summary>
	/// Set by the ActionType setter and consumed on the next DoAnimationUpdate, so
	/// OnAnimationChanged runs on a later update rather than inside the setter.
	/// </summary>
	private string newAnimationName = string.Empty;
	
	/// <summary>
	/// The object that was last told this unit stands on it; ResetObjectBeneath swaps it for the
	/// current one.
	/// </summary>
	protected GridObject objectBeneath = null;
	
	protected LineRenderer moveQueueMarkerStart;
	protected LineRenderer moveQueueMarkerEnd;
	
	/// <summary>
	/// Queued destination that DoMoveQueueUpdate moves toward in AP-limited legs; OnMoveTile clears
	/// it once the unit reaches that tile.
	/// </summary>
	protected Vector2? finalMoveTarget = null;
	protected bool forceReachTarget = false;
	
	/// <summary>
	/// Read by HandleTeleportComplete for its event, and used by TeleportFX to choose RemoveFX.
	/// </summary>
	protected TeleportType lastTeleport = TeleportType.Clear;
	
	protected UnitIndicator unitIndicator = null;
	protected GridObject coverObject = null;
	/// <summary>
	/// World position at the start of the last MoveToPath; CancelWalking snaps the unit back to it.
	/// </summary>
	protected Vector3 startPos = Vector3.zero;
	
	protected List<GameObject> bloodEffectList = null;
	
	/// <summary>
	/// Tile of the step currently being walked; GetColRow and GetTileMapPos report it while
	/// isWalking is true.
	/// </summary>
	protected Vector2 walkingTo = new Vector2(0, 0);
	
	/// <summary>
	/// Guards the local or encounter unit counters so each unit adds at most once and removes only
	/// what it added.
	/// </summary>
	protected bool addedToUnitCount = false;
	protected bool isRecharging = false;
	protected bool isWalking = false;
	
	protected int moveTimeStamp = 0;
	/// <summary>
	/// Path length at MoveToPath; that many AP are charged there and refunded by CancelWalking.
	/// </summary>
	protected int walkDistance = 0;
	/// <summary>
	/// After UpdateInCover, holds 100 minus the lowest qualifying neighbour line-of-sight value, or
	/// 0 when there is no cover.
	/// </summary>
	protected int coverAmount = 0;
	
	/// <summary>
	/// Position tween of the step in progress; its completion chains to the next step.
	/// </summary>
	protected SimpleTween tween = null;
	/// <summary>
	/// Remaining steps. This is the caller's own list, and DoNextTween removes entries from its
	/// front.
	/// </summary>
	protected List<Vector4> path = null;
	
	protected bool isInCover = false;
	/// <summary>
	/// Tile recorded right after each step's tween is created, and passed to OnMoveTile as the old
	/// position when that step completes.
	/// </summary>
	protected Vector2 oldPos;
	/// <summary>
	/// Number of clips whose names start with "IdleWait". PlayIdleWait picks from 1 to this count.
	/// </summary>
	protected int idleCount = 0;
	
	protected bool isMoveQueuePaused = false;
	/// <summary>
	/// Time.time before which DoMoveQueueUpdate does nothing. It is pushed 0.5 ahead only after a
	/// full attempt, so early gate failures retry on the next frame.
	/// </summary>
	protected float nextMoveQueueUpdate = 0;
	
	protected Vector3 lastWaypointPos;
	
	/// <summary>
	/// Maps the suffix after the last underscore of a clip name to the full clip name, e.g. "Idle"
	/// to "Soldier_Idle".
	/// </summary>
	Dictionary <string, string> animLookup = null;
	
	/// <summary>
	/// realtimeSinceStartup at which the current clip counts as finished; 0 means nothing is
	/// pending.
	/// </summary>
	float nextAnimFinishTime = 0;
	GameObject moveToObject = null;
	
	bool dontDeselect = false;
	
	/// <summary>
	/// Time.time at which panting ends; 0 means no pant is running.
	/// </summary>
	float pantTimeEnd = 0;
	/// <summary>
	/// Set while the object is inactive, so the current clip is played again once it becomes
	/// active.
	/// </summary>
	protected bool wasInactive = false;
	
	Timer _boostEffectTimer = null;
	GameObject _boostEffect = null;
	
	SimpleTween _teleportTween = null;
	GameObject _teleportFX = null;
	
	/// <summary>
	/// Timer that ends the sink tween; it is replaced if SinkIntoGround runs again.
	/// </summary>
	Timer _postDeathFinishTimer = null;
	/// <summary>
	/// Time.time at which post-death handling fires; it is reset to 0 so that handling runs once.
	/// </summary>
	float _postDeathHandleTime = 0;
	
	/// <summary>
	/// Stays 0 until the first PlayIdleWait call only schedules a time instead of playing.
	/// </summary>
	float nextIdleWait = 0;
	/// <summary>
	/// True only inside ReplayAnimation, so the setter restarts the current action instead of
	/// ignoring it.
	/// </summary>
	bool allowAnimReplay = false;
	
	/// <summary>
	/// Set by OnStartPlayAnimation from the name of the clip that last started.
	/// </summary>
	bool _isIdle = false;
	bool _startAnimPlayed = false;
	/// <summary>
	/// Start animation held back until OnInitialise; SetStartAnimation overwrites it until then.
	/// </summary>
	string _startAnimation = "Idle";
	
	// Action Point Recharge
	int nextRefillAP = 0;
	/// <summary>
	/// GameManager.GetTimeFloat value at which the next single AP is granted; 0 means no recharge
	/// is scheduled.
	/// </summary>
	double nextAutoRecharge = 0;
	/// <summary>
	/// Set only by RestartActionPointRecharge; until then ActionPointThink does nothing.
	/// </summary>
	bool actionPointChargingEnabled = false;
	bool shouldRechargeAP = true; // Flag to indicate whether the unit should auto recharge
	
	public void SetDontDeselect(bool enabled)
	{
		dontDeselect = enabled;
	}
	
	public bool ShouldNotDeselect()
	{
		return dontDeselect;
	}
	
	/// <summary>
	/// Raises the start event and records the type before any effects. Deploy and Respawn play the
	/// arriving effect, while Clear, Escape, Withdraw and Remove play the leaving one.
	/// </summary>
	public void Teleport(TeleportType type, bool playSound = true)
	{
		EventManager.OnStartTeleport(this, type);
		
		lastTeleport = type;
		
		switch (type) {
		case TeleportType.Clear:
			TeleportFX(false, playSound);
			break;
		case TeleportType.Deploy:
			TeleportFX(true, playSound);
			break;
		case TeleportType.Escape:
			TeleportFX(false, playSound);
			break;
		case TeleportType.Respawn:
			TeleportFX(true, playSound);
			break;
		case TeleportType.Withdraw:
			TeleportFX(false, playSound);
			break;
		case TeleportType.Remove:
			TeleportFX(false, playSound);
			break;
		}
	}
	
	
	// The one-argument form that a message reaches (the unit viewer's), with its sound.
	public void TeleportFX(bool bArriving)
	{
		TeleportFX(bArriving, true);
	}
	
	/// <summary>
	/// Either direction ends with a scale tween over teleportScaleTime whose completion raises the
	/// teleported event through HandleTeleportComplete.
	/// </summary>
	public void TeleportFX(bool bArriving, bool playSound)
	{
		// Two-ton tessie hack to kill a teleport if a new teleport is happening.
		if (_teleportTween != null) {
			_teleportTween.Destroy(false);
			_teleportTween = null;
		}
		
		if (_teleportFX != null) {
			Destroy(_teleportFX);
			_teleportFX = null;
		}
		
		if (bArriving) {
			// When the schema refuses the teleport-in, no effect, sound or tween runs, and no
			// completion event follows.
			if (GameManager.Schema.UnitTeleportIn(this) == true) {
				
				if (TeleportInFX) {
					_teleportFX = Instantiate(TeleportInFX, transform.position, Quaternion.identity) as GameObject;
				}
				
				if (playSound && teleportInSound != null) {
					AudioManager.Play(teleportInSound, transform.position, SoundType.Effects);
				}
				
				_teleportTween = new SimpleTween();
				_teleportTween.whileAlive = gameObject;
				_teleportTween.onComplete = HandleTeleportComplete;
				_teleportTween.easeType = LeanTweenType.easeInOutSine;
				// Grows the unit from teleportedScale back to normalScale, one value per tween
				// update.
				_teleportTween.Run(teleportScaleTime, teleportedScale, normalScale, delegate(Vector3 value) {
					transform.localScale = value;
				});
			}			
			
		} else {

			GameObject teleportOut = TeleportOutFX;
			
			// A Remove teleport uses RemoveFX when it is set, and otherwise falls back to
			// TeleportOutFX.
			if (lastTeleport == TeleportType.Remove && RemoveFX != null) {
				teleportOut = RemoveFX;
			}
			
			// With no prefab, the method logs and returns before the tween, so the unit keeps its
			// scale and no teleported event is raised.
			if (teleportOut == null) {
				DBG.Error("[TravellingObject::TeleportFX] No Teleport Out FX has been set for unit: " + GetCoreName(false));
				return;
			}
			
			_teleportFX = Instantiate(teleportOut, transform.position, Quaternion.identity) as GameObject;
			
			if (playSound && teleportOutSound != null) {
				AudioManager.Play(teleportOutSound, transform.position, SoundType.Effects);
			}
			
			_teleportTween = new SimpleTween();
			_teleportTween.whileAlive = gameObject;
			_teleportTween.onComplete = HandleTeleportComplete;
			_teleportTween.easeType = LeanTweenType.easeInOutSine;			
			// Shrinks the unit from normalScale to teleportedScale.
			_teleportTween.Run(teleportScaleTime, normalScale, teleportedScale, delegate(Vector3 value) {
				transform.localScale = value;
			});
		}
	}
	
	/// <summary>
	/// Also the callback of the timer that DoPostDeathHandling starts after a post-death
	/// disappearance.
	/// </summary>
	public void HandleTeleportComplete()
	{
		EventManager.OnObjectTeleported(this, lastTeleport);
	}

	/// <summary>
	/// Does nothing for parts that are already gone. It is also the boost timer's callback, so the
	/// timer clears its own field when it fires.
	/// </summary>
	public void RemoveBoostEffect() {
		if (_boostEffect != null) {
			Destroy(_boostEffect);
			_boostEffect = null;
		}
		
		if (_boostEffectTimer != null) {
			_boostEffectTimer.Remove();
			_boostEffectTimer = null;
		}
	}
		
	/// <summary>
	/// Any earlier effect and timer are removed first, even when no boostEffect prefab is set.
	/// </summary>
	public void CreateBoostEffect(int duration)	{
		RemoveBoostEffect();
		
		if (boostEffect != null) {

			_boostEffect = Instantiate(boostEffect, transform.position, transform.rotation) as GameObject;
			_boostEffect.transform.parent = transform;

			// A Timer built from duration calls RemoveBoostEffect, which destroys the effect
			// later.
			_boostEffectTimer = new Timer(duration, 1, RemoveBoostEffect);
		}
	}
	
	public void ResetRecharging() {
		isRecharging = false;
	}

	public bool IsRecharging() {
		return isRecharging;
	}

	/// <summary>
	/// isRecharging stays true only if the unit is idle and the "Feed" animation is accepted.
	/// OnAnimationComplete clears it when Feed finishes.
	/// </summary>
	public void DoRechargeFX() {
		isRecharging = true;

		// Because of the short-circuit, SetAnimation is not called at all for a unit that is not
		// idle.
		if (!IsIdle() || !SetAnimation("Feed")) {
			isRecharging = false;
		}
		
		if (rechargeFX == null) {
			return;
		}

		// The effect is spawned even when the Feed animation was refused.
		Instantiate(rechargeFX, transform.position, Quaternion.identity);
	}
	
	public override ColumnRow GetColRow(bool bIsToServer)
	{
		// While a step is in progress the unit reports the tile it is walking to, not the tile it
		// left.
		if (isWalking) {
			return GameUtil.ToColRow(walkingTo);
		}
	
		return base.GetColRow(bIsToServer);
	}
	
	public bool IsMoving()
	{
		return isWalking;
	}
	
	public void WalkAlongPath(List<Vector4> pathList)
	{
		MapManager.WalkAlongPath(this, pathList);
	}

	/// <summary>
	/// Does nothing before initialisation. Every entry is charged as one AP up front, and GiveAP
	/// clamps the total at 0.
	/// </summary>
	public void MoveToPath(List<Vector4> pathToMove)
	{		
		if (initialised == false) {
			return;
		}
		
		// Stored before the path list starts being consumed, so CancelWalking can refund the full
		// amount later.
		walkDistance = pathToMove.Count;
		
		startPos = transform.position;
		
		// The list is kept by reference. DoNextTween removes entries from it, so the caller and
		// any event listener see it shrink.
		path = pathToMove;
		
		if (GameManager.SetupData.useActionPointsToMove) {
			// When AP was full, this negative grant also schedules the next auto recharge inside
			// GiveAP.
			GiveAP(-walkDistance);
		}
		
		UpdateTileList();
		
		EventManager.OnMoveToPath (this, pathToMove);
		
		DoNextTween();
	}
	
	/// <summary>
	/// Each call either starts the step for path[0] or, when no steps remain, ends the walk.
	/// HandleTweenComplete calls it again after every step.
	/// </summary>
	protected void DoNextTween()
	{
		bool walkEnd = false;
		
		if (path != null && path.Count > 0) {						
			Vector4 pathEntry = path[0];
			
			// The x and z components of a path entry are floored to give the tile column and row.
			WalkToPosition(pathEntry.x.FloorToInt(), pathEntry.z.FloorToInt());

			oldPos = GetPos(false);
			
			path.RemoveAt(0);						
		} else {			
			// At the end of the walk, a cover object is created at the final position, the unit
			// goes Idle, and any leftover tween is destroyed.
			CoverObject.Create(transform.position, null);
			
			ActionType = "Idle";

			if (tween != null) {
				tween.Destroy(false);
				tween = null;
			}
			
			walkEnd = true;
		}
		
		UpdateTileList();

		// The tile map is refreshed in both branches before the finish request, so the map shows
		// the final position when the move completes.
		MapManager.UpdateTileMap(false);

		if (walkEnd == true) {
			ActionManager.DoRequestFinishMoveUnit(this);
			OnFinishMoving();
		}
	}

	/// <summary>
	/// Turns the unit toward the tile over 0.25 and starts a linear, speed-based position tween
	/// toward the tile's world position at the current height.
	/// </summary>
	private void WalkToPosition(int x, int y)
	{
		Vector3 newTargetPos = GameUtil.XYToWorld(x, y, transform.position.y);
		
		// Rotate in the direction
		Quaternion targetAngle = GameUtil.GetUpAngleBetween(transform, newTargetPos);		

		Vector3 euler = transform.eulerAngles;
		Vector3 targetEuler = targetAngle.eulerAngles;
		// DeltaAngle gives the shortest turn. From 350 toward 10 the target yaw is 350 + 20 = 370,
		// not a 340-degree turn back.
		Vector3 newEuler = new Vector3(0f, euler.y + Mathf.DeltaAngle(euler.y, targetEuler.y), 0f);
		
		SimpleTween rotateTween = new SimpleTween();
		rotateTween.whileAlive = gameObject;
		rotateTween.easeType = LeanTweenType.easeInOutSine;
		rotateTween.Run(0.25f, transform.eulerAngles, newEuler, delegate(Vector3 val) {
			transform.eulerAngles = val; 
		});
		
		// Destroys an old tween if one is still running
		if (tween != null)
		{
			// Autokill stops the OnComplete from being called
			tween.Destroy(false);
		}
		
		// Speed is CoreTraveller.speed scaled by GetSpeedModifier, which can depend on current
		// health.
		float speedModifier = GetSpeedModifier();

		tween = new SimpleTween();
		tween.easeType = LeanTweenType.linear;
		tween.whileAlive = gameObject;
		
		tween.SpeedBased(CoreTraveller.speed * speedModifier, transform.position, newTargetPos, delegate(Vector3 val) { 
			transform.position = val;
		});
		
		// Completion runs HandleTweenComplete, which reports the tile change and starts the next
		// step.
		tween.onComplete = HandleTweenComplete;
		
		SetIsWalking(true);
		
		// Set after isWalking, so GetColRow reports this tile for as long as the step runs.
		walkingTo = new Vector2(x, y);
		
		ActionType = "Walk";
	}

	/// <summary>
	/// Example: a setup modifier of 1, a lowest speed of 0.5 and 30 of 60 health give a percent of
	/// 0.5. Lerp(0.5, 1, 0.5) is 0.75, so the unit moves at 0.75 speed.
	/// </summary>
	protected virtual float GetSpeedModifier()
	{
		float speedModifier = GameManager.SetupData.movementSpeedModifier;
		// A zero setup modifier counts as unset, so the global unit speed multiplier is used
		// instead.
		if (Mathf.Approximately(speedModifier, 0f))
		{
			speedModifier = GameSettings.Read.unitSpeedMultiplier;
		}
		
		if (GameSettings.Read.unitHealthAffectsSpeed)
		{
			int maxHealth = GetMaxHealth();
			int health = GetHealth();
			
			// The float cast keeps the ratio fractional. Mathf.Lerp clamps it to 0..1, so overheal
			// still gives full speed.
			float percent = (float)health / maxHealth;
			
			float percentSpeed = GameSettings.Read.unitLowestSpeed;
			speedModifier *= Mathf.Lerp(percentSpeed, 1f, percent);
		}
		
		return speedModifier;
	}

	public void SetMoveQueuePaused(bool isPaused)
	{
		isMoveQueuePaused = isPaused;
	}
	
	/// <summary>
	/// Moves the unit one AP-limited leg toward finalMoveTarget, but only once every gate passes: a
	/// target exists, the delay has elapsed, queuing is on and not paused, the unit is controlled
	/// and not panting, the hook allows it, and the unit is stationary and free.
	/// </summary>
	protected void DoMoveQueueUpdate()
	{
		if (finalMoveTarget == null) {
			return;
		}
		
		if (Time.time < nextMoveQueueUpdate) {
			return;
		}
		
		if (!GameSettings.Read.unitsQueueMovement || isMoveQueuePaused) {
			return;
		}
		
		if (!IsUnderOurControl() || IsPanting()) {
			return;
		}

		if (!OnCanUpdateMoveQueue()) {
			return;
		}

		if ((path != null && path.Count > 0) ||
			IsMoving() || IsDoingAction()) {
			return;
		}
		
		// With AP-based movement the unit waits for a full AP bar before each leg.
		if (GameManager.SetupData.useActionPointsToMove && GetAP() < GetMaxAP()) {
			return;
		}
		
		PathData walkPath = GetPathTo(finalMoveTarget.Value);
		
		// When no path exists the marker is hidden, but the target is kept and tried again later.
		if (walkPath == null) {
			RemoveQueueMarker();
		} else if (walkPath.totalCost > 0) {
			// Example: max AP 4 and a path of 10 entries give min(4, 9) = 4 steps for the leg.
			int maxSteps = Mathf.Min(GetMaxAP(), walkPath.path.Count - 1);

			Vector2? target = GameUtil.BackTrackFromPath(this, walkPath.path, maxSteps);
			
			if (target.HasValue) {
				// Local and encounter units force a client update with the move request.
				bool forceUpdateClient = IsLocalUnit() || IsEncounterUnit();

				ActionManager.DoRequestStartMove(this, target.Value, forceUpdateClient);	
			}
		}

		// After a full attempt, the next one happens at least 0.5 later.
		nextMoveQueueUpdate = Time.time + 0.5f;
	}
	
	public string GetActionType()
	{
		return ActionType;
	}
	
	/// <summary>
	/// Returns true when the setter accepted the name, and also when that action was already
	/// current, since the setter then returns early and leaves actionType equal.
	/// </summary>
	public bool SetAnimation(string animName)
	{
		ActionType = animName;
		return (ActionType == animName);
	}

	public string GetPantingAnim()
	{
		if (string.IsNullOrEmpty(pantingAnimation)) {
			return "Cover";
		}
		
		return pantingAnimation;
	}

	public void ActionPointThink()
	{	
		// Recharge needs initialised data, player data, auto recharge switched on, and
		// RestartActionPointRecharge to have been called.
		if (!initialised || PlayerTraveller == null || !shouldRechargeAP || !actionPointChargingEnabled) {
			return;
		}

		if (PlayerTraveller.actionPoints != GetMaxAP()) {
			// A zero time means nothing is scheduled, so no AP is granted even below max.
			if (nextAutoRecharge != 0) {
				double now = GameManager.GetTimeFloat();
				if (now >= nextAutoRecharge) {
					float timeToRecharge = GetActionPointTime();
					if (GameManager.IsBoostAllActive()) {
						timeToRecharge *= GameManager.SetupData.boostAllTimeModifier;
					}
					// The next grant is measured from now. Example: an interval of 60 with a boost
					// modifier of 0.5 grants the next AP 30 later.
					nextAutoRecharge = now + timeToRecharge;
					GiveAP(1, true);
				}
			}
		}
	}

	public bool IsInRange(TravellingObject traveller)
	{
		if (traveller == null) return false;
		// Range is the unit's maximum AP, not its current AP.
		return Distance(traveller.GetPos(false)) <= GetMaxAP();
	}

	public bool IsInRange(Vector2 position)
	{
		return Distance(position) <= GetMaxAP();
	}

	public void CheckDeadState(string idleAnimation = "Idle")
	{		
		// Exactly 0 health gives the resting "Dead" pose. Only "Die" is swapped for a random death
		// animation in SetAsDead.
		if (GetHealth() == 0) {
			SetAsDead("Dead");
			RemoveShadow();
		} else {
			ActionType = idleAnimation;
		}
	}
		
	public int GetHealCost()
	{
		return CoreTraveller.healCost;
	}	
	
	/// <summary>
	/// Moves the unit and its rendered children onto the unit layer. The shadow object and any
	/// object whose name contains "Indicator" keep their own layers.
	/// </summary>
	public void UpdateUnitLayers()
	{
		gameObject.layer = GridLayers.UNIT;
		
		MeshRenderer[] meshs = GetComponentsInChildren<MeshRenderer>();
		
		foreach (MeshRenderer ms in meshs) {
			if (ms.gameObject != shadowObject && !ms.gameObject.name.Contains("Indicator")) {
				ms.gameObject.layer = GridLayers.UNIT;
			}
		}
		
		SkinnedMeshRenderer[] sMeshs = GetComponentsInChildren<SkinnedMeshRenderer>();
		
		foreach (SkinnedMeshRenderer ms in sMeshs) {
			if (ms.gameObject != shadowObject && !ms.gameObject.name.Contains("Indicator")) {
				ms.gameObject.layer = GridLayers.UNIT;
			}
		}	
	}

	/// <summary>
	/// The old object is told the unit left before the new one is told it entered. If the same
	/// object is still beneath, it gets both calls.
	/// </summary>
	public void ResetObjectBeneath()
	{
		if (objectBeneath != null) {
			objectBeneath.OnUnitLeave(this);
			objectBeneath.SetUnitAbove(null);
		}
		
		objectBeneath = GetObjectBeneath();
				
		if (objectBeneath != null) {
			objectBeneath.OnUnitEnter(this);
			objectBeneath.SetUnitAbove(this);
		}
	}
	
	public bool HasCoverCheck()
	{
		return !CoreTraveller.isNoCoverCheck;
	}
	
	public bool HasLineOfSightCheck()
	{
		return !CoreTraveller.isNoLineOfSightCheck;
	}

	/// <summary>
	/// Reports where the unit will end up. That is the last queued entry while steps remain, the
	/// current step's tile on the final step, and the current position otherwise.
	/// </summary>
	public override Vector2 GetTileMapPos()
	{
		Vector2 returnPos = GetPos(false);
		
		if (path == null) {
			return returnPos;
		}
		
		if (path.Count == 0) {
			if (isWalking == true) {
				returnPos = walkingTo;
			}
			
			return returnPos;
		}
		
		return GameUtil.WorldToXY(path[path.Count - 1]);
	}
	
	public override void OnAnimObjectChanged()
	{
		RebuildAnimLookup();
		string currentAction = actionType;
		// Clearing the field first makes the setter see a change, so the same action is applied to
		// the new animation object.
		actionType = null;
		ActionType = currentAction;
	}

	public override bool OnCanWalkHere(TravellingObject traveller = null, bool isWalkingThrough = true)
	{
		// Allied units can be walked through but not stopped on; a non-passing check falls through
		// to the base rule.
		if (traveller != null && isWalkingThrough && traveller.IsSameAlliance(this)) {
			return true;
		}
		
		return base.OnCanWalkHere(traveller, isWalkingThrough);
	}

	public override bool IsOnSameTile(Vector2 tilePos)
	{
		// When moving units can be attacked, a tile within 1 of the unit's position also counts as
		// its tile.
		if (GameSettings.Read.canAttackMovingUnits && IsMoving()) {
			if (tilePos.Distance(GetPos(false)) <= 1f) {
				return true;
			}
		}
		
		return base.IsOnSameTile(tilePos);
	}

	public override bool OnShouldIgnoreTouch()
	{
		if (IsDead() || (!GameSettings.Read.canAttackMovingUnits && IsMoving())) {
			return true;
		}
		
		return base.OnShouldIgnoreTouch();
	}	

	public override void OnTakeAttackInfo(AttackInfo attackInfo)
	{
		// On a kill, the unit counter and indicator are dropped before anything else, even if the
		// attacker turns out to be null.
		if (attackInfo.didKill) {
			TakeFromUnitCount();
			DestroyIndicator();
		}
		
		if (attackInfo.attacker == null) 
		{
			DBG.Error("TravellingObject::OnTakeAttackInfo", GetIdentityString() + 
				" took AttackInfo but the attacker is NULL!");
			// Returning here skips the hit effects, the health bar update and the base handling.
			return;
		}
		
		GetShotBy(attackInfo.attacker, attackInfo.damage);
		GetSplatted(attackInfo.attacker, attackInfo.damage);
		
		DBG.Error("TravellingObject::OnTakeAttackInfo", GetIdentityString() + 
			" IsDead: " + IsDead() + " IsDeathAnimation: " + IsDeathAnimation());

		// SetAsDead runs only if a death animation is not already playing, so a second kill does
		// not restart it.
		if (attackInfo.didKill && IsDeathAnimation() == false) {
			SetAsDead("Die");
		}
		
		UpdateHealthBar();
		base.OnTakeAttackInfo(attackInfo);
	}
	
	public override float GetPickLayer()
	{
		return 3f;
	}
	
	public override void InvokeOnKilled()
	{
		// A forced kill is refused while attacks are still incoming, and nothing is changed.
		if (attacksIncoming.Count > 0) {
			DBG.Error("TravellingObject::InvokeOnKilled", 
				"Cannot set unit to dead while it still has attacks incoming!");
			return;
		}
		
		DBG.Warning("TravellingObject::InvokeOnKilled", 
			"A unit (" + GetIdentityString() + ") has been killed forcefully!");
				
		base.InvokeOnKilled();
		TakeFromUnitCount();

		DestroyIndicator();
		
		SetAsDead("Die");
		RemoveShadow();
	}
	
	protected override void OnInitialise()
	{
		base.OnInitialise();
		
		transform.localScale = normalScale;
		
		if (IsDead()) {
			// Dead units get a random yaw between 0 and 360 so bodies do not all face the same
			// way.
			transform.RotateAround(transform.position, Vector3.up, GameUtil.GetRandom(0f, 360f));
		} else {
			if (ShouldTeleportIn()) {
				
				// A unit flagged to teleport in is hidden, then shown again when the 0.25 Timer
				// fires and deployed with sound. The flag is then cleared so it does not teleport
				// in again.
				gameObject.SetActive(false);
				
				new Timer(0.25, 1, delegate() {
					gameObject.SetActive(true);
					
					Teleport(TeleportType.Deploy, true);
					
					SetTeleportIn(false);
				});				
			}			
		}
		
		// The start animation is applied once. Later SetStartAnimation calls play their animation
		// right away.
		if (_startAnimPlayed == false) {
			CheckDeadState(_startAnimation);
			_startAnimPlayed = true;
		}
	}

	bool ShouldTeleportIn()
	{
		return PlayerTraveller != null && PlayerTraveller.teleportIn == true;
	}

	void SetTeleportIn(bool teleportIn)
	{
		PlayerTraveller.teleportIn = teleportIn;
	}

	public override bool OnAddTileMap(bool bMovementGrid)
	{
		// Dead units are left out of the tile map.
		return IsDead(true) == false;
	}

	protected override void OnSetDefaultLayer()
	{
		UpdateUnitLayers();
	}

	protected override void OnSetPlayerData()
	{
		// Counting and the health bar wait for player data, because IsLocalPlayers and
		// IsEncounterUnit depend on it.
		AddToUnitCount ();
		
		CreateHealthBar();
		UpdateIndicator();
		
		base.OnSetPlayerData();
	}
	
	protected override void OnMoveTile(Vector2 oldPos, Vector2 newPos, int oldRotation, int newRotation)
	{
		if (SelectionManager.GetConfirmObject() == this) {
			SelectionManager.DestroyConfirmMarker();
		}
			
		Vector3 position = transform.position;
		// Pins the unit's height to 0.05 at each tile change.
		position.y = 0.05f;
		transform.position = position;
		
		// Reaching the queued target clears it, so DoMoveQueueUpdate stops issuing legs.
		if (finalMoveTarget != null && finalMoveTarget.Value.Same(newPos)) {
			ClearFinalMoveTarget();
		}
		
		ResetObjectBeneath();
		base.OnMoveTile(oldPos, newPos, oldRotation, newRotation);
		
		// Cover is recomputed after the base handling has recorded the new tile.
		UpdateInCover();
	}

	protected override void OnDamaged(int damage)
	{		
		base.OnDamaged(damage);
	}
	
	protected override void OnHealed(int amount)
	{
		AddFloatText("+" + amount + " HP", Color.green, 1.5f);
		UpdateHealthBar();
		
		base.OnHealed(amount);
	}
	
	public override void OnSelected()
	{
		// Selection creates a cover object at the unit's position and shows the walk positions.
		CoverObject.Create(transform.position, null);
		MapManager.ShowWalkPositions(true);
		
		base.OnSelected();
	}

	protected override void OnCreated()
	{
		UVScroller[] scrollers = this.gameObject.GetComponentsInChildren<UVScroller>();
		// The inspector list is kept when there are no child scrollers.
		if (scrollers.Length > 0)
		{
			this.scrollerList = new List<UVScroller>();
			foreach (UVScroller scroller in scrollers)
			{
				this.scrollerList.Add(scroller);
			}
		}
		
		CalculateIdleCount();
		CreateUnitIndicator();
		
		StartThinking();
		
		base.OnCreated();
	}
	
	public override void OnDeselected()
	{
		RemoveQueueMarker();	
		
		base.OnDeselected();
	}
	
	/// <summary>
	/// Tears down effects, counters, the indicator, blood, queue markers, the step tween and the
	/// teleport effect before the base removal.
	/// </summary>
	protected override void OnRemoved(bool bClearingMap)
	{
		RemoveBoostEffect();
		TakeFromUnitCount();

		DestroyIndicator();
		RemoveAllBloodObjects();
		
		RemoveQueueMarker();
		
		if (tween != null) {
			tween.Destroy(false);
		}
		
		if (_teleportFX != null) {
			Destroy(_teleportFX);
		}
		
		base.OnRemoved(bClearingMap);			
	}

	
	protected override void OnKilled()
	{
		base.OnKilled();
		
		ClearFinalMoveTarget();
		RemoveBoostEffect();
		RemoveQueueMarker();
	}
	
	protected override void OnRevive()
	{
		ActionType = "Idle";
	}
	
	/// <summary>
	/// Animation timing runs even for dead units, so death clips still complete. Dead units then
	/// only get post-death handling.
	/// </summary>
	public override void OnUpdate()
	{		
		if (gameObject == null) {
			return;
		}
		
		DoAnimationUpdate();

		base.OnUpdate ();
		
		if (IsDead()) {
			DoPostDeathHandling();
			return;
		}
		
		// nextIdleWait starts at 0, so the first update calls PlayIdleWait, which only schedules
		// the first wait.
		if (Time.time >= nextIdleWait) {
			PlayIdleWait();
		}
						
		CheckInCover();
		
		ActionPointThink();
		
		DoMoveQueueUpdate();
	}

	protected virtual void OnAnimationComplete (string animName)
	{
		// Feed finishing ends recharging, and any IdleWait clip returns the unit to Idle.
		if (animName == "Feed") {
			ResetRecharging();
			ActionType = "Idle";
		}
		
		if (animName.StartsWith("IdleWait")) {	
			ActionType = "Idle";
		}
	}
	
	protected virtual void OnFinishSink()
	{
	}
	
	public virtual float ModifyPantDuration(float duration)
	{
		return duration;
	}
	
	public virtual void OnClearFinalMoveTarget()
	{
	}
	
	public virtual void OnCancelOrder() {
		ClearFinalMoveTarget();
	}
	
	/// <summary>
	/// After a walk the unit turns over 0.3 toward its cover object, if it has one.
	/// </summary>
	public virtual void OnFinishMoving() {
		if (coverObject != null) {			
			RotateToFace(coverObject.GetWorldPos(), 0.3f);
		}
	}
	
	public virtual void OnMultiSelect()
	{
	}
	
	public virtual void OnMultiDeselect() 
	{
	}

	public virtual bool OnCanUpdateMoveQueue()
	{
		return true;
	}
	
	/// <summary>
	/// Runs one update after a change. Cover turns the unit toward its cover object over 0.3, and
	/// Idle may switch straight into Cover through CheckInCover.
	/// </summary>
	protected virtual void OnAnimationChanged(string animName)
	{
		if (animName == "Cover") {
			if (coverObject != null) {
				Vector3 coverForward = coverObject.transform.position;

				Quaternion targetAngle = GameUtil.GetUpAngleBetween(transform, coverForward);		

				Vector3 euler = transform.eulerAngles;
				Vector3 targetEuler = targetAngle.eulerAngles;
				Vector3 newEuler = new Vector3(0f, euler.y + Mathf.DeltaAngle(euler.y, targetEuler.y), 0f);

				SimpleTween rotateTween = new SimpleTween();
				rotateTween.easeType = LeanTweenType.easeInOutSine;
				rotateTween.gameObject = gameObject;
				rotateTween.Run(0.3f, transform.eulerAngles, newEuler, delegate(Vector3 val) {
					transform.eulerAngles = val; 
				});
			}
		}
		
		if (animName == "Idle") {
			CheckInCover();
		}
	}
	
	protected virtual void OnChangeAP(int oldAP, int newAP, bool auto)
	{
		if (SelectionManager.Selected == this) {
			MapManager.ShowWalkPositions(true);
		}
	}
	
	protected virtual bool OnCanChangeAnimation(string animName)
	{
		return true;
	}
	
	public override bool OnCanPlaceHere(GridObject gridObject) {
		if (IsDead()) return true;
		return base.OnCanPlaceHere(gridObject); 
	}
	
	protected virtual void OnStartPlayAnimation(string animName)
	{
		if (animName.StartsWith("Die") && autoPlayDeathFX) {
			PlayDeathFX();
		}
		
		// Cover and every name starting with "Idle", including the IdleWait clips, count as idle.
		// Any other animation does not.
		if (animName == "Cover" || animName.StartsWith("Idle")) {
			_isIdle = true;
		} else {
			_isIdle = false;
		}
	}

	public override bool ShouldDoLineOfSight(GridObject target)
	{

		// Targets of either type that opt out of line-of-sight checks are skipped before the base
		// rule is consulted.
		TravellingObject traveller = target as TravellingObject;
		ContributorObject contributor = target as ContributorObject;
		if (traveller != null) {
			if (traveller.HasLineOfSightCheck() == false) {
				return false;
			}
		}
		
		if (contributor != null) {
			if (contributor.HasLineOfSightCheck() == false) {
				return false;
			}
		}
		
		return base.ShouldDoLineOfSight(target);
	}
	
	public override bool ShouldDoCoverChecks(GridObject target)
	{
		TravellingObject traveller = target as TravellingObject;
		ContributorObject contributor = target as ContributorObject;
		
		// Cover checks follow the same opt-out rule for traveller and contributor targets.
		if (traveller != null) {
			if (traveller.HasCoverCheck() == false) {
				return false;
			}
		}
		
		if (contributor != null) {
			if (contributor.HasCoverCheck() == false) {
				return false;
			}	
		}
	
		return base.ShouldDoCoverChecks(target);
	}
	
	public virtual int GetSupplyResourceQuantity()
	{
		return CoreTraveller.supplyResourceQuantity;
	}
	
	public virtual int GetActionPointTime()
	{
		return CoreTraveller.actionPointTime;
	}
	
	public virtual int GetMaxAP()
	{
		return CoreTraveller.maxActionPoints;
	}
	
	public virtual bool IsAbleToTravel()
	{
		// A unit can travel while it is recharging, even though the Feed animation is not an idle
		// one.
		return isRecharging || IsIdle();
	}
	
	public bool IsEncounterUnit()
	{
		return PlayerTraveller.isEncounterUnit;
	}

	public bool IsUnderOurControl() {
		if (IsLocalPlayers(false) || IsTutorialObject()) {
			return true;
		}
		// Encounter units count as ours only on the local player's map.
		if (IsEncounterUnit() && MapManager.IsLocalPlayersMap()) {
			return true;
		}
		return false;
	}
	
	public bool IsDeathAnimation(string animName = null, bool onlyDying = false)
	{
		// An empty name tests the current action. onlyDying excludes "Dead" but still matches
		// "Die" and the names in deathAnimations.
		if (string.IsNullOrEmpty(animName)) {
			animName = actionType;
		}
		
		return (animName == "Die" || (!onlyDying && animName == "Dead") 
			|| (deathAnimations != null && deathAnimations.Contains(animName)));
	}
	
	protected void RemoveAllBloodObjects()
	{
		if (bloodEffectList != null) {
			foreach (GameObject bloodObject in bloodEffectList) {
				if (bloodObject != null) {
					Destroy(bloodObject);
				}
			}
			
			// The list is cleared after destroying, so a later hit starts from an empty list.
			bloodEffectList.Clear();
		}
	}
	
	public void CancelOrder() {
		OnCancelOrder();
	}

	public void LocalError(string type, string log)
	{
		// Only units of the local player log this error.
		if (IsLocalPlayers(false)) {
			DBG.Error(string.Format("TravellingObject::{0}", type), "[" + GetIdentityString() + "] " + log);	
		}
	}
	
	public bool CanWalkOn(GridObject other)
	{
		// Dead objects can always be stood on; otherwise the other object decides, as a stop
		// rather than a pass-through.
		return other.IsDead() || other.OnCanWalkHere(this, false);
	}
	
	protected void DoAnimationUpdate()
	{
		if (gameObject == null) return;

		// Active state changed
		if (gameObject.activeInHierarchy == false && animation != null) {
			// Animation plays are skipped while inactive. The flag makes the first active update
			// replay the current action's clip.
			wasInactive = true;
		
		} else if (wasInactive) {
			animation.Play(LookupAnimation(actionType));
			wasInactive = false;
		}
		
		// Uses realtimeSinceStartup, so the finish time is unaffected by Time.timeScale. The
		// completion is reported for the action that is current at that moment.
		if (nextAnimFinishTime > 0) {
			if (Time.realtimeSinceStartup >= nextAnimFinishTime) {
				OnAnimationComplete(actionType);
				nextAnimFinishTime = 0;
			}
		}
		
		// Delivers the change recorded by the ActionType setter once, then clears it.
		if (string.IsNullOrEmpty(newAnimationName) == false) {
			OnAnimationChanged(newAnimationName);
			newAnimationName = string.Empty;
		}
		

		// When a pant ends, an idle wait is scheduled or played right away.
		if (pantTimeEnd > 0) {
			if (Time.time >= pantTimeEnd) {
				PlayIdleWait();
				pantTimeEnd = 0;
			}
		}
	}
	
	protected void CalculateIdleCount()
	{
		// Counts only once. A later call after a count above zero does nothing.
		if (animation == null || idleCount > 0) {
			return;
		}
		
		foreach (AnimationState state in animation) {
			if (state.name.StartsWith("IdleWait")) {
				idleCount += 1;
			}
		}
	}
	
	protected void CheckInCover()
	{
		// Switches into the Cover pose only when a Cover clip exists, the unit is next to cover
		// and it is currently idle.
		if (animObject == null || ActionType == "Cover") {
			return;
		}
		
		AnimationClip coverClip = animObject.GetClip(LookupAnimation("Cover"));
		if (coverClip == null) {
			return;
		}
		
		if (isInCover == true && IsIdle() == true) {
			ActionType = "Cover";
		}
	}
	
	protected void PlayIdleWait()
	{
		// Idle waits can be barred during alert mode, and they never run while moving, panting or
		// attacking.
		if (GameSettings.Read.alertModeIdleAnims == false && GameManager.IsAlertMode()) {
			return;
		}
		
		if (IsMoving() || IsPanting() || GetOutgoingAttackCount() > 0) {
			return;
		}
		
		float waitTime = GameUtil.GetRandom(minIdleWait, maxIdleWait);
		
		// With no IdleWait clips, a non-Idle action, or on the very first call, only the next wait
		// time is set.
		if (idleCount == 0 || ActionType.StartsWith("Idle") == false || nextIdleWait == 0) {
			nextIdleWait = Time.time + waitTime;
			return;
		}

		// A random value from 1 to idleCount is rounded, so clips are named "IdleWait1",
		// "IdleWait2" and so on.
		int pickRandom = Mathf.RoundToInt(GameUtil.GetRandom(1f, idleCount));
		
		ActionType = "IdleWait" + pickRandom;
		
		AnimationClip newAnim = animObject.GetClip(ActionType);
		
		// Example: a 2 second clip and a random wait of 5 make the next idle wait come 7 later.
		nextIdleWait = Time.time + newAnim.length + waitTime;
	}
	
	private void DoPostDeathHandling()
	{
		if (_postDeathHandleTime > 0) {
			if (Time.time >= _postDeathHandleTime) {
				_postDeathHandleTime = 0;
		
				// Sinking and disappearing are independent flags, so both can happen.
				if (sinkAfterDeath) {
					SinkIntoGround();
				}
								
				if (disappearAfterDeath) {
					if (RemoveFX != null) {
						_teleportFX = Instantiate(RemoveFX, transform.position, Quaternion.identity) as GameObject;
					}
					
					gameObject.SetActive(false);

					// The disappearance is reported as a Remove teleport once removalDuration has
					// passed.
					lastTeleport = TeleportType.Remove;
					new Timer(removalDuration, 1, HandleTeleportComplete);
				}
			}
		}
	}
	
	private void SinkIntoGround()
	{
		if (_postDeathFinishTimer != null) {
			_postDeathFinishTimer.Remove();
			_postDeathFinishTimer = null;
		}
		// Moves the body 1.5 below its grid world position over 4 with GoKit.
		GoTween tween = transform.positionTo(4f, GetWorldPos() + new Vector3(0f, -1.5f, 0f), false);
		
		// When the timer fires, the sink tween is destroyed, so a removalDuration under 4 stops
		// the sink early. OnFinishSink then runs.
		_postDeathFinishTimer = new Timer(removalDuration, 1, new Timer.OnFinish(delegate() {
			if (tween != null) {
				tween.destroy();
			}
			
			OnFinishSink();
			
			_postDeathFinishTimer = null;
		}));
	}
	
	public void SetPantTime(float duration) {
		// Subclasses can rescale the pant through ModifyPantDuration before the end time is set
		// and the pant animation starts.
		duration = ModifyPantDuration(duration);
		pantTimeEnd = Time.time + duration;
		SetAnimation(GetPantingAnim());
	}
	
	public bool IsPanting() {
		return (pantTimeEnd > 0 && pantTimeEnd > Time.time);
	}
	
	public bool HasFinalMoveTarget()
	{
		// Both checks test the same nullable state.
		return finalMoveTarget != null && finalMoveTarget.HasValue;
	}
	
	// If update now is on, next Queue update will be right NOW
	public void SetFinalMoveTarget(Vector2 target, bool updateNow = false, bool forceReach = false)
	{
		if (updateNow) {
			// Setting the next update to the current time lets DoMoveQueueUpdate act on its next
			// run.
			nextMoveQueueUpdate = Time.time;
		}
		
		finalMoveTarget = target;
		forceReachTarget = forceReach;
	}

	public bool MustReachFinalTarget()
	{
		return HasFinalMoveTarget() && forceReachTarget;
	}
	
	public Vector2 GetFinalMoveTarget()
	{
		// With no queued target, the unit's own position is returned.
		return finalMoveTarget == null ? GetPos(false) : finalMoveTarget.Value;
	}
	
	public void ShowMoveMarker(Vector2 position)
	{
		// Only the local player's units show the marker and play the move sound.
		if (IsLocalPlayers(false)) {
			MapManager.SetUnitMoveMarkerPos(position.XYToWorld());
			
			PlayMoveSound();
		}
	}
	
	public void ClearFinalMoveTarget()
	{
		// The hook runs only when a target was actually cleared.
		if (finalMoveTarget != null) {
			finalMoveTarget = null;			
			OnClearFinalMoveTarget();
		}
	}
	
	public void RemoveQueueMarker()
	{
		if (moveQueueMarkerStart != null) {
			moveQueueMarkerStart.enabled = false;
			moveQueueMarkerStart.SetVertexCount(0);
			moveQueueMarkerEnd.enabled = false;
			moveQueueMarkerEnd.SetVertexCount(0);
		}
		
		if (pooledWaypoints != null) {
			foreach (ParticleSystem system in pooledWaypoints) {
				// Each waypoint goes back to the GameLogic pool rather than being destroyed
				// outright.
				PrefabManager.Destroy("GameLogic", system.gameObject);
			}
			pooledWaypoints.Clear();
		}
	}
	
	private GameObject MakeBasicParentable(string name)
	{
		// Creates an empty sibling of the unit, placed at the unit's position.
		GameObject obj = new GameObject(name);
		obj.transform.parent = transform.parent;
		obj.transform.position = transform.position;
		
		return obj;
	}
	
	private LineRenderer MakeBasicLineRenderer(GameObject parent)
	{
		LineRenderer renderer = parent.AddComponent<LineRenderer>();		

		// Each call creates its own additive particle material.
		renderer.material = new Material(Shader.Find("Mobile/Particles/Additive"));
		renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		renderer.receiveShadows = false;
		renderer.useWorldSpace = true;
		
		return renderer;
	}

	// Example usage for drawing a waypoint route
	// We are at path pos 5
	// Current Wp pos is 2
	// Final Target is 10
	// So we want to render particle systems three times
	// wp0 is path pos 5 (startPos) to path pos 2 (current wp endpos)
	// wp1 is path pos 2 (startPos) to path pos 10 (end wp endpos)
	// That leaves a cleared particle system that we can reuse to render this information
	
	// Call this on each WP change and on first run through
	protected void StartNewWaypoint(Vector3 start)
	{
		lastWaypointPos = start;
	}
	
	/// <summary>
	/// Draws one segment from lastWaypointPos to end and then moves lastWaypointPos to end, so
	/// chained calls draw a joined route.
	/// </summary>
	protected void AddQueueWaypoint(Vector3 end, Color color)
	{
		GameObject queueWaypoint = PrefabManager.PoolGameLogic(GameSettings.Prefabs.queueWaypoint);
		ParticleSystem system = queueWaypoint.GetComponent<ParticleSystem>();
		
		if (system != null) {
			pooledWaypoints.Add(system);
			
			system.startColor = color;
			// Speed equals the segment length and lifetime is 1, so particles cover about the
			// whole segment. Example: a distance of 3 at speed 3 for 1 second gives 3 units.
			system.startSpeed = GameUtil.Distance(lastWaypointPos, end);
			system.startLifetime = 1.0f;
			system.transform.position = lastWaypointPos;
			
			// Force update particles for location
			system.Clear();
			system.Simulate(0.25f);
			system.Play();
			
			Vector3 targetAngle = GameUtil.EulerAnglesBetween(lastWaypointPos, end);	
			float euler = transform.eulerAngles.y;
			// Only yaw is kept, picked as the shortest turn from the unit's own yaw.
			targetAngle.y = euler + Mathf.DeltaAngle(euler, targetAngle.y);
			targetAngle.x = 0;
			targetAngle.z = 0;
			
			system.transform.eulerAngles = targetAngle;
			
			// Set the next start pos after this wp
			lastWaypointPos = end;
		} else {
			// A prefab without a ParticleSystem goes straight back to the pool.
			PrefabManager.Destroy("GameLogic", queueWaypoint);
		}
	}

	public void PlayMoveSound()
	{
		// Without its own move sound, the unit plays the shared UI target sound.
		if (moveSound != null) {
			AudioManager.Play(moveSound, SoundType.Effects);
		} else {
			AudioManager.PlayUI("SelectUnitTarget");
		}	
	}

	public PathData GetPathTo(Vector2 position)
	{
		// Rebuilds the movement grid for this unit before path finding.
		MapManager.UpdateMovementGrid(this, -1, true);
			
		// Swap path locations, set where we want to go to moveable.
		Vector2 myPos = GetPos(false);
		
		Vector2 targetPos = position;
		// The (int) casts truncate the target position to tile indices.
		int x = (int) targetPos.x;
		int y = (int) targetPos.y;
		
		byte oldValue = MapManager.GetMoveGridValue(x, y);
		// The target is marked moveable for the search, so an occupied tile can still be reached.
		// Its old value is restored afterwards. Callers treat a null result as no route.
		MapManager.SetMoveGridValue(x, y, PathValue.Moveable);

		PathFinderUtil.SetMap(MapManager.MovementGrid);
		// Just find the path to makje sure the position is OK.
		Algorithms.PathFinderPoint a = new Algorithms.PathFinderPoint((int) myPos.x, (int) myPos.y);
		Algorithms.PathFinderPoint b = new Algorithms.PathFinderPoint(x, y);
		
		PathData path = PathFinderUtil.FindPath(a, b);
		MapManager.SetMoveGridValue(x, y, oldValue);

		return path;
	}

	public PathData GetPathTo(GridObject unitObject)
	{
		return GetPathTo(unitObject.GetPos(false));
	}
	
	/// <summary>
	/// Checks the four orthogonal neighbours of the floored world position. Only living,
	/// non-traveller objects with a line of sight from 1 to 50 give cover. Example: neighbours at
	/// 40 and 20 make the 20 object the coverObject and set coverAmount to 80.
	/// </summary>
	public void UpdateInCover()
	{
		int x = GameUtil.FloorToInt(transform.position.x);
		int y = GameUtil.FloorToInt(transform.position.z);

		coverObject = null;
		coverAmount = 100;
		isInCover = false;

		GridObject aboveObj = MapManager.GetObjectAtPos<GridObject>(x, y + 1, false);
		int aboveLOS = aboveObj != null ? aboveObj.GetLineOfSight() : 0;
		
		if (aboveLOS > 0 && aboveLOS <= 50 && aboveObj.IsDead(false) == false && (aboveObj is TravellingObject) == false) {
			// The strict less-than keeps the earlier match on ties, in the order above, below,
			// right, left.
			if (aboveLOS < coverAmount) {
				coverAmount = aboveLOS;
				coverObject = aboveObj;
			}
			isInCover = true;
		}
	
		GridObject belowObj = MapManager.GetObjectAtPos<GridObject>(x, y - 1, false);
		int belowLOS = belowObj != null ? belowObj.GetLineOfSight() : 0;
		
		if (belowLOS > 0 && belowLOS <= 50 && belowObj.IsDead(false) == false && (belowObj is TravellingObject) == false) {
			if (belowLOS < coverAmount) {
				coverAmount = belowLOS;
				coverObject = belowObj;
			}
			isInCover = true;
		}
		
		GridObject rightObj = MapManager.GetObjectAtPos<GridObject>(x + 1, y, false);
		int rightLOS = rightObj != null ? rightObj.GetLineOfSight() : 0;
		
		if (rightLOS > 0 && rightLOS <= 50 && rightObj.IsDead(false) == false && (rightObj is TravellingObject) == false) {
			if (rightLOS < coverAmount) {
				coverAmount = rightLOS;
				coverObject = rightObj;
			}
			isInCover = true;
		}
		
		GridObject leftObj = MapManager.GetObjectAtPos<GridObject>(x - 1, y, false);
		int leftLOS = leftObj != null ? leftObj.GetLineOfSight() : 0;
		
		if (leftLOS > 0 && leftLOS <= 50 && leftObj.IsDead(false) == false && (leftObj is TravellingObject) == false) {
			if (leftLOS < coverAmount) {
				coverAmount = leftLOS;
				coverObject = leftObj;
			}
			isInCover = true;
		}
		
		// With no qualifying neighbour this gives 100 - 100 = 0.
		coverAmount = 100 - coverAmount;
	}
	
	public void AddToUnitCount()
	{
		if (addedToUnitCount)
			return;
		
		// The flag is set only when the unit is actually counted, so neutral units can be counted
		// later.
		if (IsLocalPlayers(false)) {
			MapManager.UpdateLocalUnitCount(1);
			addedToUnitCount = true;
		} else if (IsEncounterUnit()) {
			MapManager.UpdateEncounterUnitCount(1);
			addedToUnitCount = true;
		}
	}
	
	public void TakeFromUnitCount()
	{
		// The unit is removed from whichever counter its current ownership selects, and only if it
		// was added.
		if (!addedToUnitCount) 
			return;
		
		if (IsLocalPlayers(false)) {
			MapManager.UpdateLocalUnitCount(-1);
			addedToUnitCount = false;
		} else if (IsEncounterUnit()) {
			MapManager.UpdateEncounterUnitCount(-1);
			addedToUnitCount = false;
		}
	}
	
	public bool IsInCover()
	{
		return isInCover;
	}
		
	public void ToggleIndicator(bool show)
	{
		if (unitIndicator != null) {
			unitIndicator.gameObject.SetActive(show);
		}
	}
	
	public void UpdateIndicator()
	{
		if (unitIndicator != null) {
			unitIndicator.UpdateSelf();
		}
	}
	
	public void DestroyIndicator()
	{
		if (unitIndicator != null)
		{
			Destroy(unitIndicator.gameObject);
			unitIndicator = null;
		}
	}

	public void CreateUnitIndicator()
	{
		if (unitIndicator != null || GameSettings.Prefabs.unitIndicator == null) {
			return;
		}
		
		// Created once per unit, parented to it, and skipped when no prefab is configured.
		unitIndicator = Instantiate<UnitIndicator>(GameSettings.Prefabs.unitIndicator);
		unitIndicator.SetOwner(this);
		unitIndicator.transform.SetParent(transform);
		unitIndicator.transform.position = transform.position + indicatorOffset;
		unitIndicator.transform.localScale = indicatorScale;
	}

	public void ReplayAnimation()
	{
		// Enabling replay lets the setter restart the current action instead of ignoring it as
		// unchanged.
		allowAnimReplay = true;
		ActionType = actionType;
		allowAnimReplay = false;
	}

	public string GetRandomDieAnim()
	{
		if (deathAnimations != null) {			
			// A result of 0 selects plain "Die", and a result k above 0 selects entry k-1 of the
			// list.
			int pickRandom = GameUtil.GetRandom(0, deathAnimations.Count);
			
			if (pickRandom > 0) {
				return deathAnimations[pickRandom - 1];
			}
		}
		
		return "Die";
	}

	public void SetAsDead(string animName = "")
	{
		// An empty name skips the animation, but the rest of the death setup still runs.
		if (string.IsNullOrEmpty(animName) == false) {		
			
			if (animName == "Die" && deathAnimations != null) {
				animName = GetRandomDieAnim();
			}
			
			// An animation already in a death pose is kept, so "Dead" never replaces a running
			// "Die".
			if (IsDeathAnimation() == false) {
				ActionType = animName;
			}
		}
		
		// Possible fix for OBOE games not ending. 
		if (MapManager.HasMapData()) {
			GameManager.UpdateAlertMode();
		}
		
		// Starts the removalDelay countdown that DoPostDeathHandling watches.
		_postDeathHandleTime = Time.time + removalDelay;
		
		Deselect(false);
		DestroyIndicator();
		RemoveHealthBar();
		GameManager.UI.RemoveLevelIcon(this);

		if (this.collider) {
			collider.enabled = false;
		}
		
		if (isWalking == true) {
			// Stops the walk without requesting a move finish from the action manager.
			StopWalking(false);
		}
	}
	
	public bool IsIdle()
	{
		return _isIdle;
	}
	
	public bool ShouldBleed()
	{
		if (GameSettings.Read.bloodModeEnabled && doesProduceBlood) {
			return true;
		}
		
		return false;
	}

	public bool ShouldWeaponSplat()
	{
		if (GameSettings.Read.splatModeEnabled && doesWeaponProduceSplat) {
			return true;
		}
		
		return false;
	}
	
	public void GetShotBy(GridObject attacker, int damage = 0)
	{
		// An idle unit turns over 0.3 to face whoever hit it, even when the hit does no damage.
		if (doesFaceAttacker && IsIdle()) {
			RotateToFace(attacker.transform.position, 0.3f);
		}
		
		// Blood appears only when blood mode is on for this unit and the hit did positive damage.
		if (!ShouldBleed() || damage <= 0) {
			return;
		}
		
		if (bloodEffectList == null) {
			bloodEffectList = new List<GameObject>();
		}

		GameObject bloodMist = PrefabManager.GetGameLogic("Effects/BloodMystSphere");
		
		if (bloodMist != null) {
			bloodMist = Instantiate(bloodMist, transform.position + hitFXOffset, transform.rotation) as GameObject;
			GameUtil.SetParticleColor(bloodMist, bloodColor);
			
			// Tracked so RemoveAllBloodObjects can destroy the effect when the unit is removed.
			bloodEffectList.Add(bloodMist);
		}
		
		GameObject bloodObject = PrefabManager.GetGameLogic("Effects/BloodObject");
		
		if (bloodObject != null) {
			bloodObject = Instantiate(bloodObject, transform.position + hitFXOffset, transform.rotation) as GameObject;
			GameUtil.SetParticleColor(bloodObject, bloodColor);
			
			Transform child = bloodObject.transform.FindChild("Object");
			
			if (child != null) {
				Transform childInner = child.transform.FindChild("Object_Plane");
				
				if (childInner != null) {		
					childInner.transform.position = new Vector3(0f, 0.025f, 0f);	
				}
			}
			
			bloodEffectList.Add(bloodObject);
		}
	}
	
	public override void GetSplatted(GridObject attacker, int damage = 0)
	{
		// Splats come only from traveller attackers, and use the attacker's weapon splat colour
		// rather than this unit's blood colour.
		if ((attacker is TravellingObject) == false) {
			return;
		}
		
		TravellingObject traveller = (TravellingObject) attacker;
		
		if (!traveller.ShouldWeaponSplat() || damage <= 0) {
			return;
		}

		if (splatEffectList == null) {
			splatEffectList = new List<GameObject>();
		}

		GameObject bloodMist = PrefabManager.GetGameLogic("Effects/BloodMystSphere");
		
		if (bloodMist != null) {
			bloodMist = Instantiate(bloodMist, transform.position + hitFXOffset, transform.rotation) as GameObject;
			GameUtil.SetParticleColor(bloodMist, traveller.weaponSplatColor);
			
			splatEffectList.Add(bloodMist);
		}
		
		GameObject bloodObject = PrefabManager.GetGameLogic("Effects/BloodObject");
		
		if (bloodObject != null) {
			bloodObject = Instantiate(bloodObject, transform.position + hitFXOffset, transform.rotation) as GameObject;
			GameUtil.SetParticleColor(bloodObject, traveller.weaponSplatColor);
			
			Transform child = bloodObject.transform.FindChild("Object");
			
			if (child != null) {
				Transform childInner = child.transform.FindChild("Object_Plane");
				
				if (childInner != null) {		
					childInner.transform.position = new Vector3(0f, 0.025f, 0f);	
				}
			}
			
			splatEffectList.Add(bloodObject);
		}
	}

	public void SetStartAnimation(string animName)
	{
		// Before OnInitialise the name is stored; after it, the animation plays right away.
		if (_startAnimPlayed == false) {
			_startAnimation = animName;
		} else {
			ActionType = animName;
		}
	}

	public void PlayDeathFX()
	{
		if (deathFX) {
			Instantiate(deathFX, transform.position, transform.rotation);
		}
		
		if (deathSound != null && deathSound.Length > 0)
		{
			// Picks a random entry from the death sound array.
			AudioManager.Play(deathSound[GameUtil.GetRandom(0, deathSound.Length - 1)], SoundType.Effects);
		}
		
		// Blood explosions respect the same blood setting as hits.
		if (ShouldBleed()) {
			GameObject explosion = PrefabManager.GetGameLogic("Effects/BloodExplosion");
		
			if (explosion != null) {
				explosion = Instantiate(explosion, transform.position, transform.rotation) as GameObject;
				GameUtil.SetParticleColor(explosion, bloodColor);
			}
		}
		
		RemoveShadow();
	}
		
	private void HandleTweenComplete()
	{
		int rotation = GetRotation();
		
		// The rotation is passed unchanged as both old and new. isWalking is still true here, so
		// GetColRow still reports the finished step's tile.
		OnMoveTile(oldPos, GetPos(false), rotation, rotation);
		
		gameObject.SendMessage("UnitStopMoving", this, SendMessageOptions.DontRequireReceiver);
		
		SetIsWalking(false);
		// Chains to the next step, or ends the walk when the path is empty.
		DoNextTween();
	}
	
	private void SetIsWalking(bool walking)
	{
		isWalking = walking;
	
		// Scrollers and receivers on the object hear start or stop messages, and missing receivers
		// are ignored.
		if (walking) {
			foreach (UVScroller scroller in scrollerList)
			{
				scroller.gameObject.SendMessage("StartScroll", SendMessageOptions.DontRequireReceiver);
			}
			
			gameObject.SendMessage("OnStartWalking", this, SendMessageOptions.DontRequireReceiver);
		} else {
			foreach (UVScroller scroller in scrollerList)
			{
				scroller.gameObject.SendMessage("StopScroll", SendMessageOptions.DontRequireReceiver);
			}
			
			gameObject.SendMessage("OnStopWalking", this, SendMessageOptions.DontRequireReceiver);

		}
	}
	
	public void RebuildAnimLookup()
	{
		if (animLookup == null) {
			animLookup = new Dictionary<string, string>();
		} else {
			animLookup.Clear();
		}
		
		// Names without an underscore are not added, so LookupAnimation returns them as given. A
		// later clip with the same suffix overwrites an earlier one.
		foreach (AnimationState state in animObject) {
			if (state.name.Contains("_")) {
				string[] parts = state.name.Split('_');
				animLookup[parts[parts.Length - 1]] = state.name;
			}
		}
	}
	
	public string LookupAnimation(string animName)
	{
		if (animLookup == null) {
			animLookup = new Dictionary<string, string>();
		}
		
		if (animLookup.ContainsKey(animName)) {
			return animLookup[animName];
		}
		
		return animName;
	}
	
	/// <summary>
	/// Gate for every animation change. A value is ignored when it is empty, unchanged (unless
	/// replaying), or when there is no animation object, the hook refuses it, there is no clip, or
	/// the clip is already playing. Otherwise the value is recorded and the clip is cross-faded.
	/// </summary>
	public string ActionType {
		get {
			return actionType;
		}
		
		set {
			if (string.IsNullOrEmpty(value) || 
				(value.Equals(actionType) && !allowAnimReplay) || 
				animObject == null) {
				return;
			}
			
			if (!OnCanChangeAnimation(value)) {
				return;
			}

			string clipName = LookupAnimation(value);

			AnimationClip clip = animObject.GetClip(clipName);
			
			if (clip == null) return;
			
			if (!allowAnimReplay && 
				animObject.clip == clip && 
				animObject.IsPlaying(clipName) && 
				!string.IsNullOrEmpty(actionType)) {
				return;
			}
			
			// We need the custom anim since "Die" isn't always "Die", do some math to figure out when it ends
			nextAnimFinishTime = Time.realtimeSinceStartup + Mathf.Max(clip.length, 0) + 0.2f;
			
			newAnimationName = value;		
			actionType = value;
			
			OnStartPlayAnimation(value);
			
			animObject.clip = clip;

			// Clips of 0.35 or longer use the Animation default fade of 0.3. Shorter clips fade
			// over half their length, so a 0.2 clip fades over 0.1.
			if (clip.length >= 0.35f) {
				animObject.CrossFade(clipName);
			} else {
				animObject.CrossFade(clipName, (clip.length * 0.5f));
			}				
		}
	}
	
	/// <summary>
	/// Aborts the walk and returns AP for the whole path, whatever number of steps were taken. With
	/// updatePosition the unit snaps back to startPos and the tile change is reported.
	/// </summary>
	public void CancelWalking(bool updatePosition = true)
	{
		if (tween != null) {
			tween.Destroy(false);
			tween = null;	
		}
		
		Vector2 pos = GetPos(false);
		int rotation = GetRotation();

		if (ActionType == "Walk") {
			ActionType = "Idle";
		}
		
		SetIsWalking(false);

		// Dropping the path means no further step starts even if a completion fires.
		path = null;
		
		if (updatePosition) {
			transform.position = startPos;
			OnMoveTile(pos, GetPos(false), rotation, rotation);
			UpdateTileList();
		}
		
		// Give back the AP used since the unit didn't move anywhere
		if (GameManager.SetupData.useActionPointsToMove) {
			GiveAP(walkDistance, true);
		}
		
		// Provide the tile map movements so OBs can update their display if AP has been spent
		MapManager.UpdateTileMap(false);
		
		// Removes the pending "Move" action.
		PopAction("Move");
	}
	
	// Finishes immediately
	public void StopWalking(bool bDoAction = true)
	{
		// Check isWalking to get true/false if we are walking to call DoMoveTile
		if (!isWalking) {
			return;
		}
		
		// Callers inside death handling pass false, so no move finish is requested. The unit stays
		// where the tween left it.
		if (bDoAction) {
			ActionManager.DoRequestFinishMoveUnit(this);
		}

		if (ActionType == "Walk") {
			ActionType = "Idle";
		}
		
		SetIsWalking(false);
		path = null;
		
		if (tween != null) {
			tween.Destroy(false);
			tween = null;
		}
		
		// Update the OB tile maps to show the unit isn't moving anymore
		UpdateTileList();
	}
	
	public bool IsLocalUnit() {
		return PlayerTraveller != null && PlayerTraveller.localUnit;
	}

	public int GetCostRechargeAP() {
		// Example: max 6, current 2 and a supply quantity of 5 cost (6 - 2) * 5 = 20.
		return (GetMaxAP() - GetAP()) * GetSupplyResourceQuantity();
	}

	public void StartActionPointCooldown() {
		// Until this time, CanRefillActionPoints refuses a refill.
		nextRefillAP = com.raldaRex.dv8.game.GameManager.GetTime() + CoreTraveller.supplyCooldown;
	}
	
	public bool CanRefillActionPoints() {
		// A full bar can never be refilled, whatever the cooldown.
		if (GetAP() == GetMaxAP()) {
			return false;
		}

		return com.raldaRex.dv8.game.GameManager.GetTime() >= nextRefillAP;	
	}
	
	public void RestartActionPointRecharge() {
		int startTime = PlayerTraveller.lastActionPointTime;
		int maxAP = GetMaxAP();
		int timePerAP = GetActionPointTime();
		// We have to support OB 6 way back. This line handles retroactive AP gifting.
		if (startTime != 0) {
			// Integer division grants whole intervals since the last AP time. Example: 250 elapsed
			// at 60 per AP gives 4 AP, clamped to max by GiveAP.
			GiveAP((GameManager.GetTime() - startTime) / GetActionPointTime(), true);
		}		
		
		// The next grant is timed a full interval from now, with boost applied.
		if (PlayerTraveller.actionPoints != maxAP) {
			double timeToRecharge = timePerAP;
			if (GameManager.IsBoostAllActive()) {
				timeToRecharge *= GameManager.SetupData.boostAllTimeModifier;
			}
			
			nextAutoRecharge = GameManager.GetTimeFloat() + timeToRecharge;
		}
		
		actionPointChargingEnabled = true;
	}

	public string GetNextRechargeString()
	{
		// Seconds are rounded up. Example: 124.2 becomes 125, shown as "02m 05s".
		int seconds = Mathf.CeilToInt((float)(nextAutoRecharge - GameManager.GetTimeFloat()));
		if (seconds <= 0 || !shouldRechargeAP) {
			return string.Empty;
		}
		System.TimeSpan t = System.TimeSpan.FromSeconds((double)seconds);
		return string.Format("{0:D2}m {1:D2}s", t.Minutes, t.Seconds);
	}
	
	/// <summary>
	/// Returns the fraction of the current interval already elapsed. Example: an interval of 60
	/// with 15 remaining gives 1 - 15/60 = 0.75.
	/// </summary>
	public float NextRechargeProgress()
	{
		double diff = nextAutoRecharge - GameManager.GetTimeFloat();
		if (diff <= 0 || !shouldRechargeAP) {
			return 1;
		}
		float timeToRecharge = GetRechargeTime();
		if (GameManager.IsBoostAllActive()) {
			timeToRecharge *= GameManager.SetupData.boostAllTimeModifier;
		}
		return 1 - 1f / timeToRecharge * (float) diff;
	}
	
	public bool ShouldRechargeAP() {
		return shouldRechargeAP;
	}
	
	public float GetRechargeTime()
	{
		return GetActionPointTime();
	}

	public int GetAP()
	{
		return PlayerTraveller.actionPoints;
	}
	
	public void DisableAutoAP() {
		shouldRechargeAP = false;
	}
	
	public bool CanUseDoors() {
		return canUseDoors;
	}
	
	public void EnableAutoAP() {
		shouldRechargeAP = true;
	}
	
	public void StartRechargeFrom(int time) {
		// The start time plus one interval, with no boost modifier applied.
		nextAutoRecharge = time + GetActionPointTime();
	}

	/// <summary>
	/// Changes AP by a signed amount, clamped from 0 to max. Example: max 5, current 5 and amount
	/// -3 schedule the next recharge and leave 2 AP.
	/// </summary>
	public void GiveAP(int amount, bool auto = false)
	{
		bool local = IsLocalPlayers(false);
		
		int max = GetMaxAP();
		int current = GetAP();	
		
		// Spending from a full bar starts the recharge clock, because it stops while full.
		if (amount < 0 && current == max) {
			float timeToRecharge = GetActionPointTime();
			if (GameManager.IsBoostAllActive()) {
				timeToRecharge *= GameManager.SetupData.boostAllTimeModifier;
			}
			nextAutoRecharge = GameManager.GetTimeFloat() + timeToRecharge;
		}
		
		PlayerTraveller.actionPoints = Mathf.Clamp(current + amount, 0, max);

		// Reaching max clears the schedule, so ActionPointThink stops granting AP.
		if (PlayerTraveller.actionPoints == max) {
			nextAutoRecharge = 0;
		}

		// Floating text shows only for manual, positive gains on the local player's units.
		if (!auto && local && amount > 0) {
			AddFloatText("+" + amount + " AP", Color.cyan, 1f);
		}
		
		int newAP = GetAP();
		
		// OnChangeAP fires only when the clamped value actually changed.
		if (current != newAP) {
			OnChangeAP(current, newAP, auto);
		}
	}

	public string GetResourceAP()
	{
		return CoreTraveller.supplyResource;
	}

	public void RefillAP()
	{
		int old = PlayerTraveller.actionPoints;
		PlayerTraveller.actionPoints = GetMaxAP();
		// A refill fills AP to max, starts the refill cooldown, and stops auto recharge.
		StartActionPointCooldown();
		
		nextAutoRecharge = 0;
		
		int newAP = PlayerTraveller.actionPoints;
		
		if (old != newAP) {
			OnChangeAP(old, newAP, false);
		}
	}
		
	public PlayerTravellingObjectVO PlayerTraveller {
		get {
			return PlayerData as PlayerTravellingObjectVO;
		}
	}
	
	public TravellingObjectVO CoreTraveller {
		get {
			return CoreData as TravellingObjectVO;
		}
	}

	protected override void Start ()
	{
		// Cover state is computed before the base Start runs.
		UpdateInCover();
		base.Start ();
	}
}
