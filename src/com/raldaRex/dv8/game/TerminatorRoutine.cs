/*
 * Drives a unit's automatic combat. Each pass builds an attack-priority table once and snapshots
 * the unit's state. It then picks the lowest-scoring attackable target and the nearest usable
 * cover slot, and either requests an attack or sets a final move target. ProcessGridObjects must
 * run before OnPerform's decisions, because it fills the target, cover, radius, mode and auto-lock
 * fields those decisions read. The two checker objects are reused across passes and reset before
 * each search, and attack pacing lives in nextAutoAttack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.game {

	public class TerminatorRoutine : BaseRoutine {

		/// <summary>
		/// Holds the best target candidate during one search. Reset restores the empty state, with
		/// priority back at 100, so each pass starts fresh.
		/// </summary>
		public class TerminatorTargetChecker {
			public GridObject targetObject;
			public int sortOrder;
			public int distance;
			public int priority = 100;
		
			public TerminatorTargetChecker() {
			}
	
			public void Reset() {
				targetObject = null;
				sortOrder = 0;
				priority = 100;
				distance = 0;
			}
		}

		/// <summary>
		/// Holds the best cover candidate during one search. Reset leaves slotPos untouched, which
		/// is fine because slotPos is only read when coverObject is set.
		/// </summary>
		public class TerminatorCoverChecker {
			public GridObject coverObject;
			public Vector2 slotPos;
			public int distance;

			public TerminatorCoverChecker() {
			}
	
			public void Reset() {
				coverObject = null;
				distance = 0;
			}
		}

		private float autoMoveScalar = 1f;
		private float attackSpeedScalar = 1f;

		private float finishDefendTime;
		private int attackRadius = 1;

		/// <summary>
		/// These fields are snapshots taken in PreProcessObjects at the start of each pass, so
		/// every check within one pass sees the same values.
		/// </summary>
		private bool doesUnitHaveAutoLock;
		private int terminatorMode;
		private GridObject autoLockTarget;
		private bool aquiredNewTarget;

		private TerminatorTargetChecker targetChecker;
		private TerminatorCoverChecker coverChecker;

		private Vector2 unitPosition;

		private List<GridObject> gridObjectList;
		/// <summary>
		/// Built once per routine by BuildPriorityList. Lower values are preferred, because a
		/// priority multiplies distance in the target sort score.
		/// </summary>
		private Dictionary<string, int> priorityLookup;

		private Vector2 activeCoverSlot;
		private GridObject activeTargetObject;
		private GridObject activeCoverObject;

		private Vector2 randomMapPosition;

		private float nextAutoMoveTime;
		private float nextAutoAttack;
		private bool isSentryMode;

		public TerminatorRoutine() {
			targetChecker = new TerminatorTargetChecker();
			coverChecker = new TerminatorCoverChecker();
		}
	
		/// <summary>
		/// With attackSpeedScalar 1 the next attack waits 0.25 seconds; with a scalar of 2 it waits
		/// 0.5.
		/// </summary>
		private void SetNextAutoAttackTime() {
			nextAutoAttack = Time.time + 0.25f * attackSpeedScalar;
		}

		public void ResetAutoAttackTime() {
			nextAutoAttack = 0;
		}

		/// <summary>
		/// Clears the attack delay first, so this forced pass is not held back by the pacing from
		/// an earlier attack.
		/// </summary>
		public void PerformNow() {
			ResetAutoAttackTime();
			ResetTime();
			Perform();
		}

		public void Encounter(string msg) {
			if (unitObject.IsLocalPlayers()) {
				DBG.Log( "[TerminatorRoutine::Unit] " + unitObject.GetIdentityString() + " " + msg );
			}
		}
		/// <summary>
		/// nextRunTime comes from BaseRoutine; setting it and the attack timer to now makes both a
		/// pass and an attack due immediately.
		/// </summary>
		public void SetCanAutoAttackNow()
		{
		    nextAutoAttack = Time.time;
		    nextRunTime = Time.time;
		}

		/// <summary>
		/// A type missing from the table gets 99, ranking it behind listed types. When
		/// attackPrefsOnly is set it gets -1 instead, which makes ProcessFindTarget skip that
		/// object entirely.
		/// </summary>
		private int GetPriority(Dictionary<string, int> priority, string type) {
			if (priority.ContainsKey(type)) {
				return priority[type];
			} else {
				if (GameSettings.Terminator.attackPrefsOnly)
					return -1;
				return 99;
			}
		}

		/// <summary>
		/// Scratch results of GetBlockingObject, kept as fields and overwritten on each call.
		/// </summary>
		private Vector2? blockingClosestSlot;
		private Vector2? blockingFreeSlot;
		private float blockingClosestDistance;

		/// <summary>
		/// Returns the first slot, in the order GetFreeSlots gives, that lies within attackRadius
		/// of the current target and from which the unit can see the target past this cover.
		/// Returns null when there is no target or no slot qualifies.
		/// </summary>
		private Vector2? GetFreeCoverSlot(GridObject cover) {
			if (activeTargetObject == null)
				return null;

			List<Vector2> list = cover.GetFreeSlots(unitObject, 1);
			foreach (Vector2 pos in list) {
				if (activeTargetObject.Distance(pos) < attackRadius) {
					if (unitObject.CanSeeTarget(pos, activeTargetObject, cover)) {
						return pos;
					}
				}
			}

			return null;
		}

		public void SetAutoMoveScalar(float scalar) {
			autoMoveScalar = scalar;
		}

		public float GetAutoMoveScalar() {
			return autoMoveScalar;
		}

		public void SetAttackSpeedScalar(float scalar) {
			attackSpeedScalar = scalar;
		}
		
		/////BaseRoutine
		public override void OnInitialize() { }

		/// <summary>
		/// Any failed check vetoes the pass. Non-local units act only in alert mode. The routine
		/// also waits while the unit is moving, busy, or has attacks in flight, and while scenario
		/// logic is paused or the attack summary is open.
		/// </summary>
		public override bool IsReady() {

			if (!unitObject.IsLocalUnit() && !GameManager.IsAlertMode())
				return false;

			if (unitObject.IsMoving() || unitObject.MustReachFinalTarget())
				return false;

			bool hasAutolock = unitObject.HasAutoLock() && !unitObject.IsAutoLockPending();
			if (unitObject.GetTerminatorMode() == TerminatorMode.NONE && !hasAutolock)
				return false;
			if (unitObject.IsDoingAction("") == true || !unitObject.IsUnderOurControl())
				return false;
			if (unitObject.GetOutgoingAttackCount() > 0)
				return false;
			
			bool is_sp = SingleplayerCampaign.IsLoaded();
		    if (is_sp && ScenarioManager.IsLogicPaused())
		        return false;
			
			if (GameManager.UI.IsAttackSummaryOpen())
				return false;
			
			return base.IsReady();
		}

		/// <summary>
		/// Returns zero, adding no interval of its own between passes.
		/// </summary>
		public override float OnGetNextTime() {
			return 0;
		}

		/// <summary>
		/// Order matters here. Priorities must exist before targets are scored, PreProcessObjects
		/// supplies the radius and mode both searches read, and the cover search needs the newly
		/// chosen target to test its slots.
		/// </summary>
		public virtual void ProcessGridObjects() {
			gridObjectList = MapManager.GetGridObjects();
			aquiredNewTarget = false;
			GridObject prevTarget = activeTargetObject;

			BuildPriorityList();
			PreProcessObjects();
			DoFindTargetProcess();
			DoFindCoverProcess();
			if (activeTargetObject != prevTarget)
				aquiredNewTarget = true;
		}

		public virtual void DoFindTargetProcess() {
			targetChecker.Reset();
			// With auto-lock the scan is skipped, and PostProcessTarget then uses the lock target,
			// or the reset checker's null if there is none.
			if (!doesUnitHaveAutoLock) {
				for (int i = 0; i < gridObjectList.Count; i++) {
					ProcessFindTarget(gridObjectList[i]);
				}
			}
			PostProcessTarget();
		}

		public virtual void DoFindCoverProcess() {
			// Keeps the current cover while its slot is still within range of the target and the
			// target is visible from it, avoiding a full rescan.
			if (activeCoverObject != null) {
				if (activeTargetObject != null) {
					if (activeTargetObject.Distance(activeCoverSlot) < attackRadius) {
						if (unitObject.CanSeeTarget(activeCoverSlot, activeTargetObject, activeCoverObject)) {
							return;
						}
					}
				}
			}

			coverChecker.Reset();
			foreach (GridObject obj in gridObjectList) {
				ProcessFindCover(obj);
			}
			PostProcessCover();
		}

		public virtual void PreProcessObjects() {
			attackRadius = unitObject.GetAttackRadius();
			isSentryMode = unitObject.GetTerminatorMode() == TerminatorMode.SENTRY;
			unitPosition = unitObject.GetPos();
			doesUnitHaveAutoLock = unitObject.HasAutoLock();
			terminatorMode = unitObject.GetTerminatorMode();
			autoLockTarget = unitObject.GetAutoLockTarget();
		}

		public virtual void PostProcessTarget() {
			if (autoLockTarget != null) {
				activeTargetObject = autoLockTarget;
			} else {
				activeTargetObject = targetChecker.targetObject;
			}
		}

		public virtual void PostProcessCover() {
			if (coverChecker.coverObject != null) {
				activeCoverObject = coverChecker.coverObject;
				activeCoverSlot = coverChecker.slotPos;
			} else activeCoverObject = null;
		}

		/// <summary>
		/// Ignores units, turrets and the target itself. Among the remaining cover it keeps the one
		/// whose free slot is nearest the unit, with distance rounded up and the first one found
		/// winning ties.
		/// </summary>
		public virtual void ProcessFindCover(GridObject gridObject) {
			if (!gridObject.IsCoverFor(unitObject))
				return;

			if (gridObject is UnitObject || gridObject is TurretObject)
				return;

			if (activeTargetObject == gridObject)
				return;

			Vector2? slot = GetFreeCoverSlot(gridObject);
			if (slot == null)
				return;

			int distToCover = Mathf.CeilToInt(GameUtil.Distance(slot.Value, unitPosition));

			if (coverChecker.coverObject == null || distToCover < coverChecker.distance) {
				coverChecker.coverObject = gridObject;
				coverChecker.distance = distToCover;
				coverChecker.slotPos = slot.Value;
			}
		}

		/// <summary>
		/// The score is the nearest tile distance times priority, and the lowest score wins. For
		/// example, a priority-1 object at distance 6 scores 6 and beats a priority-5 object at
		/// distance 2, which scores 10. OnPickableByAI is only asked when a candidate would take
		/// the lead, so a refusal keeps the previous best.
		/// </summary>
		public virtual void ProcessFindTarget(GridObject gridObject) {
			TravellingObject go = gridObject as TravellingObject;
			RepairableObject ro = gridObject as RepairableObject;
			if (go == null && ro == null)
				return;

			if (!unitObject.CanAttackTarget(gridObject))
				return;

			List<Vector2i> items = gridObject.GetTileList();
			int closestToUser = unitObject.Distance(gridObject.GetPos());

			foreach (Vector2i pos in items) {
				int d = unitObject.Distance(pos.ToFloat());
				if (d < closestToUser)
					closestToUser = d;
			}
			
			// Sentry units only consider targets already inside their attack radius.
			if (isSentryMode && closestToUser > attackRadius) {
				return;
			}

			string type = gridObject.GetCoreType();

			WallObject wallObj = gridObject as WallObject;
			// Every wall shares the "wall" key, whatever its core type.
			if (wallObj != null) type = "wall";

			int priority = GetPriority(priorityLookup, type);
			if (priority == -1)
				return;

			int sortOrder = (closestToUser*priority);
			if (targetChecker.targetObject == null || sortOrder < targetChecker.sortOrder) {
				if (!gridObject.OnPickableByAI(this.unitObject)) {
					return;
				}
				
				targetChecker.sortOrder = sortOrder;
				targetChecker.targetObject = gridObject;
				targetChecker.distance = closestToUser;
				targetChecker.priority = priority;
			}
		}

		/// <summary>
		/// Bare entries get 1, 2, 4, 7 and so on, as the step between them grows by one each time.
		/// An entry "x=30" gets max(1, 100-30) = 70. Avatars also receive avatar 1 and unit 5
		/// unless those keys are already listed. A repeated key makes Dictionary.Add throw, and so
		/// does a non-numeric value after "=" in Convert.ToInt32.
		/// </summary>
		public virtual void BuildPriorityList() {
			if (priorityLookup != null)
				return;
			priorityLookup = new Dictionary<string, int>();
			
			string preferenceString = unitObject.GetAttackPreference();
			List<string> preferencePriority = new List<string>();
			int start = 1;
			int inc = 1;

			if (!string.IsNullOrEmpty(preferenceString)) {
				foreach (string s in GameUtil.SafeCVS(preferenceString))
				{
					string[] s2 = s.Split('=');
					if (s2.Length <= 1) {
						preferencePriority.Add(s);
						priorityLookup.Add(s, start);
						start += inc;
						inc++;
					} else priorityLookup.Add(s2[0], Mathf.Max(1, 100 - Convert.ToInt32(s2[1]) ));
				}
			}
			if (unitObject is AvatarObject) {
				if (!priorityLookup.ContainsKey("avatar")) {
					priorityLookup.Add("avatar", 1);
				}

				if (!priorityLookup.ContainsKey("unit")) {
					priorityLookup.Add("unit", 5);
				}
			}
			
		}

		/// <summary>
		/// If any tile of the target is reachable, or the target has no tiles, the target itself is
		/// returned. Otherwise it takes the tile nearest the target's position and scans the
		/// objects between the unit and that tile. It returns the first living object the unit
		/// cannot walk on but can attack.
		/// </summary>
		public virtual GridObject GetBlockingObject(GridObject target)
		{

			blockingClosestSlot = null;
			blockingFreeSlot = null;

			foreach (Vector2i vec in target.GetTileList())
			{
				Vector2 v = vec.ToFloat();
				if (MapManager.CanReachTargetPoint(unitObject, v))
				{
					blockingFreeSlot = v;
				}

				int d = target.Distance(v);
				if (blockingClosestSlot == null || d < blockingClosestDistance)
				{
					blockingClosestDistance = d;
					blockingClosestSlot = v;
				}
			}

			if (blockingFreeSlot != null || blockingClosestSlot == null)
			{
				return target;
			}

			List<GridObject> walkObjects = MapManager.GetObjectsBetween(unitObject.GetPos(), blockingClosestSlot.Value);
			for (var i = 0; i < walkObjects.Count; i++) {
				GridObject go = walkObjects[i];
				if (go == unitObject || go == target || go.IsDead()){
					continue;
				}

				if (unitObject.CanWalkOn(go)){
					continue;
				}
				
				if (!unitObject.CanAttackTarget(go)) {
					continue;
				}
				return go;
			}

			return target;
		}

		private GridObject _lastAttackTarget;
		private GridObject targetToAttack;

		private bool hasLineOfSight;
		private bool canSeeTarget;
		private int distanceToTarget;
		private Vector2 closestPosition;

		/// <summary>
		/// hasLineOfSight requires actual sight, while canSeeTarget also accepts auto-lock.
		/// closestPosition is the target's tile nearest the unit; it keeps its old value when the
		/// target is null.
		/// </summary>
		private void UpdateTargetVisibility(GridObject target) {
			hasLineOfSight = target != null && unitObject.CanSeeTarget(target);
			canSeeTarget = target != null && (doesUnitHaveAutoLock || hasLineOfSight);

			distanceToTarget = 0;

			if (target != null) {
				List<Vector2i> items = target.GetTileList();
				
				int closestToUser = -1;
				foreach (Vector2i pos in items) {
					Vector2 v = pos.ToFloat();
					int d = unitObject.Distance(v);
					if (closestToUser == -1 || d < closestToUser) {
						closestToUser = d;
						closestPosition = v;
					}
				}                 
				
				distanceToTarget = closestToUser;
			}
		}

		/// <summary>
		/// Each pass refreshes the target and cover, possibly swaps the target for an object
		/// blocking the line of sight, then attacks if possible. Otherwise it moves toward cover,
		/// the target, or a random patrol point.
		/// </summary>
		public override bool OnPerform() {
			ProcessGridObjects();
			if (aquiredNewTarget)
				SetNextAutoAttackTime();
			
			PathData pathToEnemy = null;
			int distanceAllowed = unitObject.GetMaxAP();

			targetToAttack = activeTargetObject;
			UpdateTargetVisibility(targetToAttack);

			// When the target is out of sight, an attackable blocker in the way becomes the target
			// for this pass.
			if (targetToAttack != null && !hasLineOfSight) {
				targetToAttack = GetBlockingObject(targetToAttack);
				UpdateTargetVisibility(targetToAttack);
			}
			
			if (targetToAttack != null && _lastAttackTarget != targetToAttack) {
				unitObject.RotateToFace(targetToAttack.GetWorldPos(), 0.3f);
			}

			_lastAttackTarget = targetToAttack;
			
			if (canSeeTarget) {
	            if (targetToAttack.IsDead()) {
	                return false;
	            }

	            //attack closest object in range.
				bool hasAP = unitObject.GetAP() >= unitObject.GetAttackAP();
				// The timer is pushed back only when the attack request is accepted, but the
				// auto-lock target is cleared either way unless the unit has full auto-lock.
				if (hasLineOfSight && hasAP && Time.time >= nextAutoAttack && distanceToTarget <= attackRadius) {
					if (ActionManager.DoRequestAttackObject(unitObject, targetToAttack))
						SetNextAutoAttackTime();

					if (!unitObject.IsFullAutoLock())
						unitObject.ResetAutoLockTarget();
					return true;
				} else if (hasLineOfSight && distanceToTarget <= attackRadius) {//Close enough player can hit it, but cant attack... stay put.
					unitObject.ClearFinalMoveTarget();
					return false;
				} else if (hasLineOfSight) {
					// Example: at distance 5 with radius 2 the movement budget becomes 3; in every
					// other case it stays at the unit's max AP.
					distanceAllowed = distanceToTarget - attackRadius;
				}
			}

			bool hasCoverObject = false;
			bool terminatorIsDangerous = (doesUnitHaveAutoLock || terminatorMode == TerminatorMode.FULL);

			//only move towards target if we're...
				//TERMINATOR_MODE_NEAR_MOVE_AND_ATTACK_ALL, 2
				//AUTO ATTACK
			if (terminatorIsDangerous && targetToAttack != null) {
				// Tries a path to the target's closest free slot first, falling back to a path to
				// the target itself when that path is missing or has zero cost.
				PathData pathToTarget = unitObject.GetPathTo(targetToAttack.GetClosestFreeSlot(unitObject));
				if (pathToTarget == null || pathToTarget.totalCost <= 0) {
					pathToTarget = unitObject.GetPathTo(targetToAttack);					
				}
				
				// Cover is used only when its path costs no more than the path to the target. A
				// unit already within 0.5 of the slot leaves pathToEnemy null, so the pass ends
				// below.
				if (activeCoverObject != null) {
					if (unitObject.Distance(activeCoverSlot) > 0.5f) {
						pathToEnemy = unitObject.GetPathTo(activeCoverSlot);
						if (pathToEnemy != null && pathToEnemy.totalCost > 0 && (pathToTarget == null || pathToEnemy.totalCost <= pathToTarget.totalCost)) {
							hasCoverObject = true;
						} else {
							pathToEnemy = pathToTarget;
						}
					}
				} else {
					pathToEnemy = pathToTarget;
				}
				
			} else if (terminatorMode == TerminatorMode.PATROL) {
				// Patrol picks a fresh random map point on every pass.
				randomMapPosition.x = GameUtil.GetRandom(0, GameSettings.Read.mapSizeX);
				randomMapPosition.y = GameUtil.GetRandom(0, GameSettings.Read.mapSizeY);
				pathToEnemy = unitObject.GetPathTo(randomMapPosition);
			}
			
			//find move target
			if ((distanceAllowed <= 0 && !hasCoverObject) || pathToEnemy == null || pathToEnemy.totalCost == 0) {
				return true;
			}

			// The default goal is the path's end. Without cover, the path is scanned from its
			// start for the first walkable tile that sees the target and lies closer than
			// attackRadius to closestPosition, so the unit stops at the earliest firing spot.
			int searchIndex = pathToEnemy.path.Count - 1;
			Vector2 searchPosition = pathToEnemy.path[searchIndex].WorldToXY();
			if (!hasCoverObject && targetToAttack != null) {
				for (int i = 0; i <= searchIndex; i++) {
					Vector2 temp = pathToEnemy.path[i].WorldToXY();
					GridObject go = MapManager.GetObjectAtPos<GridObject>((int)temp.x, (int)temp.y);
					
					if (go == null || unitObject.CanWalkOn(go)) {
						if (go != null) Encounter(go.GetIdentityString());
						
						if (unitObject.CanSeeTarget(temp, targetToAttack, null) && GameUtil.Distance(temp, closestPosition) < attackRadius) {
							searchPosition = temp;
							break;
						}
					}
				}
			}

			unitObject.SetFinalMoveTarget(searchPosition);
			
			return true;
		}

	}

}
