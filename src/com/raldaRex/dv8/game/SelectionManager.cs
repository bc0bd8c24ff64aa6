/*
 * Turns EasyTouch gestures into game commands: selecting and deselecting grid objects, squad
 * selection with a long-press radius, move and attack orders, a two-step attack confirmation,
 * moving or placing objects through a ghost in move mode, and border taps that open the attack
 * buffer. All state is static and shared, so the touch handlers bound in the static constructor,
 * Update, and callers from other managers all read the same flags and selection fields. A tap runs
 * On_TouchStart → GridObjectPress, then On_TouchUp → DoTouchFinishedEvent → WorldPositionRelease
 * or InternalPostTouchFinish → GridObjectRelease. Update must run every frame for marker
 * animation, radius tracking and clearing hasPanned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.net;

namespace com.raldaRex.dv8.game
{
	/**
	 * Handles gesture input and selecting GridObject's.
	 */
	public static class SelectionManager
	{
		/// <summary>
		/// Squad selection from a radius long-press; while it has members, taps issue squad move or
		/// attack orders instead of single-unit ones.
		/// </summary>
		private static HashSet<TravellingObject> selectedUnits;
		/// <summary>
		/// The single selected object, normally written only through the Selected property so that
		/// its select hooks and events fire.
		/// </summary>
		private static GridObject selectedObject;

		/// <summary>
		/// Target awaiting a second tap to fire; it is non-null exactly while the confirm marker
		/// and line-of-sight line exist, as both are cleared together in DestroyConfirmMarker.
		/// </summary>
		private static GridObject confirmObject;
		private static GameObject confirmMarker;

		/// <summary>
		/// One-shot target request set by FindTarget; a matching tap calls it and clears it.
		/// </summary>
		private static PassGridObject findTargetCallback;
		private static string findTargetType;

		private static UnitAttackLOS unitAttackLOS;
		/// <summary>
		/// Cover visual shown on the target during attack confirmation, removed on confirm or
		/// cancel.
		/// </summary>
		private static CoverObject enemyCover;

		/// <summary>
		/// startPosition and startRotation hold the object's pose when move mode began, so
		/// MoveToStart can restore it on cancel or after a move request.
		/// </summary>
		private static Vector2 lastFingerPosition, startPosition;
		private static int startRotation;
		private static int fingerCount;

		private static bool cancelDisabled, isSellingFloor = false,
			isMoveMode, isDisabled, isDragging = false, hasPanned, isBlocked;

		/// <summary>
		/// Maps finger index to an expiry time 0.25s after its latest touch-down report;
		/// GetFingerCount counts unexpired entries.
		/// </summary>
		private static Dictionary<int,float> fingers = new Dictionary<int, float>();
		private static float nextResetPanned = 0f;

		/** Thanks multi-touch */
		public static int fingerIndex;

		/** If selecting something we will report the tile position */
		public static bool debugPos;

		/// <summary>
		/// Running only during the double-tap window in WorldPositionRelease; a second tap inside
		/// it issues the move order.
		/// </summary>
		private static Timer deselectTimer;
		private static System.Action<Vector2> _findLocationCallback;
		private static GameObject _borderSelector;
		private static Timer _removeSelectorTimer;
		private static float nextAlertNotify = 0f;
		private static List<GameObject> multiSelectMarkers;
		/// <summary>
		/// Realtime before which GridObjectRelease ignores new selections; set by
		/// SetNextSelectDelay.
		/// </summary>
		private static float _nextCanSelectTime = 0f;
		
		/// <summary>
		/// Runs once before the class is first used, so the gesture and game event handlers are
		/// bound exactly once for the whole session.
		/// </summary>
		static SelectionManager() {
			selectedUnits = new HashSet<TravellingObject>();
			multiSelectMarkers = new List<GameObject>();
			
			// - bind events -
			EasyTouch.On_TouchUp += On_TouchUp;
			EasyTouch.On_TouchDown += On_TouchDown;
			EasyTouch.On_TouchStart += On_TouchStart;
			
			EasyTouch.On_LongTapStart += On_LongTapStart;
			EasyTouch.On_LongTapEnd += On_LongTapEnd;

			EventManager.event_Initialise += OnInitialise;
            EventManager.event_ObjectKilled += OnObjectKilled;
		}

		private static GameObject selectRadius;
		private static bool isSelectingByRadius = false;

		/// <summary>
		/// True when either the game settings or the user's saved setting asks for tile selection.
		/// </summary>
		public static bool SelectByTile {
			get {
				if(GameSettings.Read.selectByTile)
					return true;

				if(SettingsManager.GetBool("SelectByTile"))
					return true;

				return false;
			}
		}

		/// <summary>
		/// Starts the two-step attack: the marker is parented to the target so it follows it, and
		/// it sits 0.05 above the FX point if there is one. A line-of-sight line is drawn only when
		/// something is selected, and walk positions stay hidden until DestroyConfirmMarker.
		/// Confirming happens by tapping the same target again or the marker itself.
		/// </summary>
		public static void CreateConfirmMarker(GridObject gridObject, GridObject obstruction = null) {
			// Removes any earlier marker first, so only one confirmation is ever pending.
			DestroyConfirmMarker();

			Vector3 targetPosition = gridObject.transform.position;

			if(gridObject.FXPoint != null)
				targetPosition = gridObject.FXPoint.position;

			confirmMarker = PrefabManager.LoadGameLogic("Markers/Confirm");
			
			confirmMarker.transform.parent = gridObject.transform;
			confirmMarker.transform.position = targetPosition + new Vector3(0, 0.05f, 0);

			if(Selected != null) {
				GameObject losObject = PrefabManager.LoadGameLogic("HUD/LoSLine");
				unitAttackLOS = losObject.GetComponent<UnitAttackLOS>();

				unitAttackLOS.Setup(Selected as UnitObject, gridObject, obstruction);
				Selected.RotateToFace(targetPosition, 0.3f);
			}

			MapManager.HideWalkPositions = true;
			confirmObject = gridObject;
		}

		/// <summary>
		/// Safe to call with no confirmation pending; it always re-shows walk positions and clears
		/// confirmObject.
		/// </summary>
		public static void DestroyConfirmMarker() {
			if(confirmMarker != null)
				Object.Destroy(confirmMarker);

			if(unitAttackLOS != null)
				Object.Destroy(unitAttackLOS.gameObject);

			MapManager.HideWalkPositions = false;
			unitAttackLOS = null;

			confirmObject = null;
		}

		/// <summary>
		/// Sends the attack request for the selected object against the pending target and then
		/// removes the confirmation visuals.
		/// </summary>
		private static void DoAttackConfirmation() {
			ActionManager.DoRequestAttackObject(selectedObject, confirmObject);

			if(enemyCover != null)
				enemyCover.RemoveFromScene();

			DestroyConfirmMarker();
		}

        /// <summary>
        /// Drops a pending confirmation when its target dies, so the marker does not remain on a
        /// dead object.
        /// </summary>
        private static void OnObjectKilled(GridObject attacker, GridObject target)
        {
            if (confirmObject == target)
                DestroyConfirmMarker();
        }

		/// <summary>
		/// Installed as the camera pan handler while dragging: a finger within 10% of a screen edge
		/// pans at 24 units per second toward that edge. For example, on a 1000-pixel-wide screen,
		/// x = 50 is below 100, so speedX = -24 and the pan this frame is -24 * dt; the y speeds
		/// are negated because screen y grows upward.
		/// </summary>
		private static void DragPanHandler(CameraController camera, Gesture gesture, float dt) {
			float mx = gesture.position.x;
			float my = gesture.position.y;
			float speedX = 0;
			float speedY = 0;
			float screenX = Screen.width;
			float screenY = Screen.height;

			if(mx < screenX * 0.1) {
				speedX = -24;
			} else if(mx > screenX * 0.9) {
				speedX = 24;
			}

			if(my < screenY * 0.1) {
				speedY = 24;
			} else if(my > screenY * 0.9) {
				speedY = -24;
			}

			camera.PanBy(speedX * dt, speedY * dt);
		}

		private static void CreateTouchNotify(int fingerIndex, Vector2 position) {
		}

		public static void GridObjectLongRelease(GridObject gridObject, int fingerIndex) {
				
		}

		public static void GridObjectLongPress(GridObject gridObject, int fingerIndex) {
			// A long press on one of the player's movable objects picks up a copy of it, which
			// the finger drags; the next tap beside it moves the object to where the copy stands.
			MovableObject movable = gridObject as MovableObject;

			// Only the local player's objects that allow move mode, and that the scenario allows
			// to be long-pressed, can be picked up.
			if(movable == null || !movable.IsLocalPlayers() || !movable.CanEnterMoveMode() || !ScenarioManager.CanLongPress(movable))
				return;

			GridObject copy = movable.Duplicate();
			copy.transform.position = movable.transform.position;
			SetMoveModeEnabled(copy, fingerIndex);
		}

		public static void CancelMoveMode() {
			isMoveMode = false;
		}

		/// <summary>
		/// Turns gridObject into the ghost being moved. An earlier move is cancelled first unless a
		/// new placement is in progress, because cancelling would drop that placement. The start
		/// pose is recorded before the ghost is raised to its ghost height, so a cancel can put it
		/// back.
		/// </summary>
		public static void SetMoveModeEnabled(GridObject gridObject, int fingerIndex = -1) {
			if(isMoveMode && !GameManager.IsPlacingObject()) // don't cancel a new placement
				CancelMovement();

			gridObject.SetFingerIndex(fingerIndex);
			GameManager.SetGhostObject(gridObject);
			SetDraggingObject(true);

			MapManager.AddBlockedPositions(gridObject);
			MapManager.RemoveSelectorBox();
			
			// Keeps the selection only if the moved object is the one already selected.
			if(!gridObject.IsSelected(false))
				ClearSelection();

			startPosition = gridObject.GetPos(false);
			startRotation = gridObject.GetRotation();

			isMoveMode = true;
			gridObject.transform.position = new Vector3(startPosition.x, gridObject.GetGhostY(), startPosition.y);
			gridObject.OnStartMoveMode();

			// Every new move mode starts cancellable; DisableCancel must be called afterwards to
			// lock it.
			cancelDisabled = false;
		}

		public static void DisableCancel() {
			cancelDisabled = true;
		}

		/// <summary>
		/// Handles a finished tap on a grid object. The order of the checks sets priority: move
		/// mode, deselecting the current object, walking onto own traps, selecting, location and
		/// target requests, then attack orders. Multi-finger touches, taps over UI panels and taps
		/// right after a pan are ignored.
		/// </summary>
		public static void GridObjectRelease(GridObject gridObject, int fingerIndex) {

			if(GetFingerCount() > 1 || isBlocked || hasPanned)
				return;

			if(isMoveMode) {
				// Tapping the ghost itself ends move mode by confirming, or by cancelling if
				// confirming fails.
				if(gridObject == GetMoveObject())
					if(TryConfirmOrCancel())
						ClearSelection();

				return;
			}
		
			// Tapping the selected object again deselects it, and on another player's map that is
			// not visit-only it reopens the attack buffer.
			if(gridObject == selectedObject || isDisabled) {

				// reopen OWD
				if(!MapManager.IsVisitOnly() && !MapManager.IsLocalPlayersMap())
					GameManager.UI.SetAttackBufferOpen(true);

				ClearSelection();
				return;
			}

			// squad walk on traps
			TrapObject trap = gridObject as TrapObject;
			TravellingObject selTraveller = Selected as TravellingObject;

			// A selected traveller tapping one of the player's own armed traps gets a move order
			// onto the trap's tile instead of selecting the trap.
			if(selTraveller != null && trap != null)
				if(gridObject.IsLocalPlayers()) {
					if(trap.CanAttack()) {
						WorldPositionRelease(gridObject.GetPos());
						// probably better code structure if this returned gracefully
						return;
					} // don't worry if this failed, if the trap has been disarmed, we don't want to select it anymore
				}

			SelectionManager.fingerIndex = fingerIndex;

			if(gridObject.OnCanSelect()) {
				if(!ScenarioManager.CanSelect (gridObject))
					return;

				// Was attempting to fix an annoying error where you could select the next
				// base during end of day parade.
				if(Time.realtimeSinceStartup < _nextCanSelectTime)
					return;
					
				// With a traveller selected, tapping a selectable terrain tile only clears the
				// selection rather than selecting the tile.
				if((selectedObject is TravellingObject)
					&& gridObject.IsTerrainTile()) {
					ClearSelection();
					return;
				}
				
				Selected = gridObject;
				
				if(Selected != null)
					Selected.PlaySelectionSound();
			} else if(IsFindingLocation() && !isDragging) {
				_findLocationCallback(gridObject.GetPos());
				_findLocationCallback = null;
			} else if(IsFindingTarget()) {
				
				
				// An empty type accepts any object; a non-matching type clears the selection and
				// leaves the request pending.
				if(string.IsNullOrEmpty(findTargetType) || gridObject.GetCoreType() == findTargetType) {
					findTargetCallback(gridObject);

					findTargetCallback = null;
					findTargetType = string.Empty;
				} else
					ClearSelection();
				
			} else {
				// Spawn pads are never targets, so taps on them are ignored.
				if(gridObject.GetCoreType() == "spawnpad") {
					return;
				}
				
				TravellingObject travelTarget = gridObject as TravellingObject;
				RepairableObject structTarget = gridObject as RepairableObject;
				UnitObject targetUnit = gridObject as UnitObject;
				
				if((travelTarget != null || structTarget != null) && !gridObject.IsDead()) {
					// Without a squad or a selected unit or turret, tapping a unit shows its
					// tooltip and anything else clears the selection.
					if(!HasMultiSelection() &&
						(!(selectedObject is UnitObject)) &&
						(!(selectedObject is TurretObject))) {
						if(targetUnit != null && ScenarioManager.CanSelect(gridObject)) {
							targetUnit.ShowTooltip();
						} // else just open the selected object menu if possible
						else {
							ClearSelection();
						}
						return;
					}
					
					UnitObject su = selectedObject as UnitObject;
					TurretObject st = selectedObject as TurretObject;
					
					if(su != null && !ScenarioManager.CanAttack(su, gridObject))
						return;
					
					if(st != null && !ScenarioManager.CanAttack(st, gridObject))
						return;
					
					// A second tap on the target awaiting confirmation fires the attack.
					if(confirmObject == gridObject) {
						DoAttackConfirmation();
					} else {
						if(gridObject.IsTerrainTile()) {
							ClearSelection();
							return;
						}
						
						// For a squad, every member able to attack auto-locks onto the target; the
						// marker is shown only for the first such member, and the squad is then
						// released.
						if(HasMultiSelection()) {
							bool missileAttack = true;
							
							foreach(TravellingObject traveller in selectedUnits) {
								UnitObject u = traveller as UnitObject;
								
								if(u != null && u.CanAttackTarget(gridObject)) {
									u.SetAutoLockTarget(gridObject, true);
									
									// only show the missile target marker for first squad member
									if(missileAttack)
										MapManager.CreateAutoLockMarker(u, gridObject);
									
									missileAttack = false;
								}
							}
							
							ScenarioManager.LogicEvent("OnSquadAttackOrder", gridObject.GetUniqueId());
							ClearMultiSelect();
							return;
						}
						
						// if we are doing action attack object we have probably been called
						// with an attack preempt so don't do double attack events.
						if(selectedObject.IsDoingAction("attackobject"))
							return;
						
						if(selectedObject.CanAttackTarget(gridObject)) {
							// Turrets given a travelling target only get a manual target, with no
							// confirmation step.
							if(st != null && gridObject is TravellingObject) {
								// TurretObject's only attack manual targets
								st.SetManualTarget(gridObject);
								return;
							}
							
							// With auto-lock enabled the unit locks at once and, unless it opts
							// out or the scenario forbids it, is deselected so the next tap starts
							// fresh.
							if(GameSettings.Read.unitAutoLock != AutoLockType.NoAutoLock) {
								su.SetAutoLockTarget(gridObject);

								if(!su.ShouldNotDeselect()) {
									if(ScenarioManager.CanDeselect(su)) {
										su.Deselect();

										if(!MapManager.IsVisitOnly() && !MapManager.IsLocalPlayersMap()) {
											GameManager.UI.SetAttackBufferOpen(true);
										}
									}
								}

								ScenarioManager.LogicEvent("OnAttackOrder", gridObject.GetUniqueId());
								
								ArrayList attackOrderParams = new ArrayList();
								attackOrderParams.Add(su);
								attackOrderParams.Add(gridObject);
								
								EventManager.OnScenarioEvent(EventManager.START_ATTACK_ORDER, attackOrderParams);
							} else {
								// we only allow confirm on normal unit attacks - Turret ones are instant-fire
								if(su.GetAP() < su.GetAttackAP()) {
									su.AddFloatText(L.S("notEnoughEnergy"), Color.gray, 2f);
									GameAdvisor.RightAdvisor("LowEnergy");
									
									return;
								}
								
								// OK something we can attack and it is within range of the unit
								// also check there is a hit chance - is so, then create the confirm marker
								Vector3 lowerTarget = gridObject.GetWorldPos();
								
								int accuracy = su.GetAccuracy(gridObject.GetPos());
								
								// Zero accuracy means no hit chance, so no confirmation is
								// offered.
								if (accuracy == 0)
									return;

								GridObject obstruction = null;

								List<GridObject> between = MapManager.GetObjectsBetween(selectedObject, gridObject);

								int betweenCount = between.Count;
								

								// When the target is the last object along the line and something
								// sits in front of it, the object just before it gives the cover
								// shown at the target.
								if(betweenCount > 1 && between[betweenCount - 1] == gridObject) { // if we have something between this, it will be covered
									enemyCover = CoverObject.Create(lowerTarget, between[betweenCount - 2]);
								}
								
								// don't need to show if we can't actually see them
								if(selectedObject.ShouldDoLineOfSight(gridObject)) {
									// The obstruction is the first living object in between, other
									// than the attacker and the target, that blocks this unit; it
									// is passed on to the line-of-sight line.
									foreach(GridObject bo in between) {
										if(bo == su)
											continue;
										
										if(bo == gridObject)
											continue;
										
										if(bo.IsDead())
											continue;
										
										if(bo.DoesObstruct(su)) {
											obstruction = bo;
											break;
										}
									}
								}

								CreateConfirmMarker(gridObject, obstruction);
							}
						} else if(su && su.IsIdle() && su.IsSameAlliance(gridObject)) {
							gridObject.AddFloatText(L.S("sameAlliance"), Color.cyan, 1f);
						}
					}
				} else
					ClearSelection();
			}
		}

		/// <summary>
		/// Runs on touch start over an object. In move mode, pressing the ghost resumes dragging if
		/// the scenario allows it; pressing anything else pauses the ghost and stops dragging.
		/// Placement in progress and taps over UI panels are ignored.
		/// </summary>
		public static void GridObjectPress(GridObject gridObject, int fingerIndex) {
			if(GameManager.IsPlacingObject() || isBlocked)
				return;

			if(isMoveMode && gridObject == GetMoveObject()) {
				gridObject.SetFingerIndex(fingerIndex);
				
				if(ScenarioManager.CanDrag(gridObject)) {
					GameManager.PlayGhostObject();
					SetDraggingObject(true);
					return;
				}
			}

			if(isMoveMode) {
				GameManager.PauseGhostObject();
				SetDraggingObject(false);
			}
		}
		
		/// <summary>
		/// Handles a tap on a world position: a pending location request takes it first, then a
		/// pending attack confirmation is cancelled, then squad or single-unit move orders are
		/// issued. Taps outside the map, with several fingers, after a pan, in move mode or over UI
		/// are ignored.
		/// </summary>
		public static void WorldPositionRelease(Vector2 position) {
			if(GameUtil.IsOutOfRange(position))
				return;

			if(GetFingerCount() > 1 || isDisabled)
				return;

			if(hasPanned || isMoveMode || isBlocked)
				return;

			Vector2i localSpace = Vector2i.From(position);

			if(!ScenarioManager.CanSelect(localSpace))
				return;
	
			if(IsFindingLocation() && !isDragging) {
				_findLocationCallback(position);
				_findLocationCallback = null;
				
				return;
			}

			if(confirmObject != null) {
				DestroyConfirmMarker();

				if(enemyCover != null)
					enemyCover.RemoveFromScene();

				return;
			}
			
			if(HasMultiSelection()) {
				// Each squad member takes the next closest free position in turn; members beyond
				// the number of positions get no new order.
				List<Vector2> positions = MapManager.GetClosestPositions(position);
					
				int num = positions.Count;
				
				foreach(TravellingObject a in GetMultiSelection()) {
					bool overridePosition = false;
					Vector2 newPosition = position;
					
					if(num > 0) {
						overridePosition = true;
						newPosition = positions[0];
						positions.RemoveAt(0);
						num--;
					}
					
					if(overridePosition) {
						UnitObject u = a as UnitObject;
						
						if(u != null)
							u.ResetAutoLockTarget();
						
						a.ClearFinalMoveTarget();
						// and then restart it
						a.SetFinalMoveTarget(newPosition, true, true);
						a.ShowMoveMarker(newPosition);
					}
				}

				// The logged position is formatted as "x|y".
				ScenarioManager.LogicEvent("OnSquadMoveOrder", position.x + "|" + position.y);
				ClearMultiSelect();
			} else {
				GridObject currentlySelected = selectedObject;
				TravellingObject selectedTraveller = currentlySelected as TravellingObject;

				if(selectedTraveller != null && selectedTraveller.IsLocalPlayers()) {
					if(!ScenarioManager.CanMove(selectedTraveller, position)) {
						DBG.Warning("Selection::WorldPositionRelease", "Unit (" + selectedTraveller.GetIdentityString() + ") is prohibited from moving at this time!");
						return;
					}

					UnitObject u = selectedTraveller as UnitObject;

					// A second tap while the double-tap timer runs sends the move order and stops
					// the pending deselect.
					if(deselectTimer != null && deselectTimer.IsRunning()) {
						if(u != null)
							u.ResetAutoLockTarget();

						selectedTraveller.ClearFinalMoveTarget();
						selectedTraveller.SetFinalMoveTarget(position, true, true);
						selectedTraveller.ShowMoveMarker(position);

						deselectTimer.Remove();
						deselectTimer = null;
					} else {
						// With double-tap queueing, a first tap issues no move; it starts a 0.25s
						// timer that deselects the unit if no second tap arrives in time.
						if(GameSettings.Read.unitDoubleTapQueue) {
							deselectTimer = new Timer(0.25, 1, delegate() {
								if(currentlySelected != null && currentlySelected.IsValid() && ScenarioManager.CanDeselect(currentlySelected)) { 
									currentlySelected.Deselect();
								
									if(!MapManager.IsVisitOnly() && !MapManager.IsLocalPlayersMap()) {
										GameManager.UI.SetAttackBufferOpen(true);
									}
								}
							}, TimerType.SMOOTH);
						} else {
							if(u != null)
								u.ResetAutoLockTarget();

							selectedTraveller.ClearFinalMoveTarget();
							selectedTraveller.SetFinalMoveTarget(position, true, true);
							selectedTraveller.ShowMoveMarker(position);
						}
					}

					ScenarioManager.LogicEvent("OnMoveOrder", selectedTraveller.GetUniqueId());
				}
			}

			// Cover visuals and walk positions are cleared after every handled order that reaches
			// here.
			CoverObject.Remove();
			MapManager.ClearWalkPositions();
		}

		/// <summary>
		/// Sets a one-shot callback that the next qualifying world tap receives instead of being
		/// treated as a normal tap; it is cleared after one use.
		/// </summary>
		public static void FindLocation(System.Action<Vector2> callback) {
			_findLocationCallback = callback;
		}

		public static void CancelFindLocation() {
			_findLocationCallback = null;
		}

		public static bool IsFindingLocation() {
			return _findLocationCallback != null;
		}

		public delegate void PassGridObject(GridObject gridObject);

		/// <summary>
		/// The type is compared with GetCoreType of the tapped object; an empty type matches any
		/// object.
		/// </summary>
		public static void FindTarget(string type, PassGridObject callback) {
			if(callback == null) {
				DBG.Error("Selection::FindTarget", "Called but no callback specified");
				return;
			}

			findTargetCallback = callback;
			findTargetType = type;
		}

		public static bool IsFindingTarget() {
			return findTargetCallback != null;
		}

		/// <summary>
		/// Also removes any confirmation marker when a target request was pending.
		/// </summary>
		public static void CancelFindTarget() {
			if(findTargetCallback != null) {
				DestroyConfirmMarker();
			}

			findTargetCallback = null;
			findTargetType = string.Empty;
		}

		public static bool IsConfirmingAttack() {
			return confirmObject != null;
		}

		public static GridObject GetConfirmObject() {
			return confirmObject;
		}
		
		/// <summary>
		/// Does nothing if the state is unchanged; enabling installs DragPanHandler so the camera
		/// pans at the screen edges while dragging, and disabling removes it.
		/// </summary>
		public static void SetDraggingObject(bool isEnabled) {
			if(isDragging == isEnabled)
				return;

			if(isEnabled) {
				isDragging = true;
				GameManager.Camera.SetPanHandler(DragPanHandler);
			} else {
				isDragging = false;
				GameManager.Camera.SetPanHandler(null);
			}
		}

		/// <summary>
		/// Replaces any existing selector at once, cancelling its pending removal timer.
		/// </summary>
		public static void DoCreateSelectorMarker(Vector3 position) {
			DoRemoveSelectorObject(true);
			_borderSelector = PrefabManager.LoadGameLogic("HUD/ColorSelector");
			_borderSelector.transform.position = position;
		}
		
		/// <summary>
		/// rightNow destroys the selector immediately; otherwise it is destroyed one second later
		/// by a timer.
		/// </summary>
		public static void DoRemoveSelectorObject(bool rightNow = false) {
			if(rightNow) {
				if(_removeSelectorTimer != null) {
					_removeSelectorTimer.Remove();
					_removeSelectorTimer = null;
				}
				
				if(_borderSelector != null) {
					Object.Destroy(_borderSelector);
					_borderSelector = null;
				}
			} else if(_borderSelector != null) {
				// time to remove the selector - first check no changes have been made
				_removeSelectorTimer = new Timer(1, 1, () => {
					Object.Destroy(_borderSelector);
					_removeSelectorTimer = null;
					_borderSelector = null;
				}, TimerType.FIXED);
			}
		}
		
		/// <summary>
		/// Shows the border selector where a border touch starts, except on shielded, alliance or
		/// visit-only maps, where the scenario forbids it, or over UI.
		/// </summary>
		public static void DoBorderStartTouch(Vector2 position, bool isBlocked) {
			if(MapManager.HasShield() || MapManager.IsAllianceMap()) {
				return;
			}

			if(MapManager.IsVisitOnly())
				return;

			if(!ScenarioManager.CanSelectBorder(position))
				return;

			if(!isBlocked) {
				DoCreateSelectorMarker(new Vector3(position.x, 0, position.y));
			}
		}
		
		/// <summary>
		/// On release, acts on the border only if the touch was not over UI and no pan happened in
		/// between.
		/// </summary>
		public static void DoBorderFinishTouch(Vector2 position, bool isBlocked) {
			if(!ScenarioManager.CanSelectBorder(position))
				return;
			
			// can't do border stuff on alliance
			if(MapManager.IsAllianceMap())
				return;
			
			Vector2i localSpace = Vector2i.From(position);
			
			if(!ScenarioManager.CanSelect(localSpace))
				return;
			
			if(!isBlocked && !HasPanned()) {
				MapBorderRelease(new Vector3(position.x, 0, position.y));
			}
		}
		
		/// <summary>
		/// Returns true only when the tap opened the attack buffer or picked a position in it. It
		/// refuses during move mode, pans or multi-finger touches, cancels a pending confirmation,
		/// reports shielded bases, and in alert mode refuses on alliance or visit-only maps.
		/// </summary>
		private static bool MapBorderRelease(Vector3 borderPosition) {
			if(GetFingerCount() > 1 || isDisabled)
				return false;
			
			if(hasPanned || isMoveMode || isBlocked)
				return false;
			
			if(IsConfirmingAttack()) {
				DestroyConfirmMarker();
				return false;
			}
			
			if(!MapManager.IsLocalPlayersMap() &&
				MapManager.HasShield()) {
				GameManager.UI.PopupBaseShielded();
				return false;
			}

			if(!MapManager.IsTerritoryMap && GameManager.IsAlertMode()) {
				// In alert mode, border taps need the local server loaded or a local invader
				// present.
				if(!LocalServer.IsLoaded() && !MapManager.ThisMap.HasLocalInvader())
					return false;

				if(MapManager.IsAllianceMap()) {
					if(Time.realtimeSinceStartup >= nextAlertNotify) {
						GameManager.UI.AddFloatingText(borderPosition, L.S("underAttack"), Color.red);
						// Limits the under-attack text to once per second.
						nextAlertNotify = Time.realtimeSinceStartup + 1;
					}
					
					ClearSelection();
					return false;
				} else if(MapManager.IsVisitOnly()) {
					ClearSelection();
					return false;
				}
			}

			Vector2 conv = GameUtil.WorldToXY(borderPosition);

			// A tap on a tile held by a living traveller is not a border action.
			foreach(GridObject gridObject in MapManager.GetGridObjects()) {
				if(!(gridObject is TravellingObject))
					continue;

				if(gridObject.IsDead())
					continue;

				// this traveller is occupying the grid object
				if(gridObject.IsOnSameTile(conv))
					return false;
			}

			TravellingObject traveller = Selected as TravellingObject;

			if(traveller != null) {
				// if the distance is too great then we will 
				// cancel the move target and move to where we have clicked.
				if(!MapManager.IsWithinMovementGrid(conv))
					ClearSelection();
				else
					return false;
			}


			if(GameManager.UI.IsAttackBufferOpen()) {
				GameManager.UI.SelectAttackBufferPos(conv);
				return true;
			} else if(GameManager.IsPlacingObject() || !ScenarioManager.CanOpenAttackBuffer())
				return false;
			
			// Selection is cleared before opening the buffer so no selected object remains while
			// choosing a border position.
			ClearSelection();
			GameManager.UI.SetAttackBufferOpen(true);

			return true;
		}

		public static bool IsDraggingObject() {
			return isDragging;
		}

		public static void SetHasPanned(bool bPanned) {
			hasPanned = bPanned;
		}

		public static bool HasPanned() {
			return hasPanned;
		}

		/// <summary>
		/// Assigning is ignored while disabled. A different earlier selection is cleared first, and
		/// if the scenario forbids that the assignment is dropped. The value is redirected through
		/// GetSelectObject; re-selecting the same object or a refused OnPreSelect clears the
		/// selection instead. Every assignment also stops a pending double-tap deselect timer.
		/// </summary>
		public static GridObject Selected {
			get { return selectedObject; }
			set {
				if(isDisabled)
					return;
				
				if(selectedObject != null && selectedObject != value) {
					if(!ClearSelection())
						return;
				}

				value = value.GetSelectObject();

				if(selectedObject != value && value.OnPreSelect()) {
					ClearMultiSelect();
					selectedObject = value;
					selectedObject.OnSelected();

					EventManager.OnObjectSelected(value);
				}
				else {
					ClearSelection();
				}

				if(deselectTimer != null) {
					deselectTimer.Remove();
					deselectTimer = null;
				}
			}
		}

		/// <summary>
		/// Gathers living, selectable travellers whose distance from position is at most radius /
		/// 2, up to maxUnitSquadSize. For example, with radius 6 a unit 3.0 away is included and
		/// one 3.1 away is not. One match is selected as a single unit; several become a squad with
		/// markers and the attack buffer closed. Returns whether anything was found.
		/// </summary>
		private static bool SelectInRadius(Vector2 position, int radius) {
			int found = 0;
			int max = GameSettings.Read.maxUnitSquadSize;

			List<GridObject> objects = MapManager.GetGridObjects();

			List<TravellingObject> temps = new List<TravellingObject>();

			foreach(GridObject gridObject in objects) {
				TravellingObject t = gridObject as TravellingObject;
				
				if(t == null)
					continue;
				
				if(t.IsDead())
					continue;
				
				if(!t.OnCanSelect())
					continue;
				
				if(t.Distance(position) <= radius/2.0) {
					if(!ScenarioManager.CanSelect(t, true))
						continue;

					temps.Add(t);
					found++;
					
					if(found >= max)
						break;
				}
			}
			
			if(temps.Count > 0) {
				// Forced clear, so scenario rules cannot block replacing the old selection with
				// the new group.
				ClearSelection(true);
				
				if(temps.Count == 1) {
					TravellingObject t = temps[0];
					
					// don't want builders showing a confirm marker
					t.Select();
				} else {
					GameManager.UI.SetAttackBufferOpen(false);
					
					foreach(TravellingObject t in temps) {
						AddMultiSelectMarker(t);
						selectedUnits.Add(t);
						t.OnMultiSelect();
					}
				}
				
				EventManager.OnScenarioEvent(EventManager.SQUAD_SELECT, null);
				ScenarioManager.LogicEvent("OnSquadSelect", temps.Count, false);
				
				return true;
			}
			
			return false;
		}

		/// <summary>
		/// Takes a pooled marker, hides the unit's own indicator, and parents the marker to the
		/// unit so it follows it; ClearMultiSelect reverses both.
		/// </summary>
		private static void AddMultiSelectMarker(TravellingObject parent) {
			GameObject go = SimplePool.Spawn("SelectionMarker", null);
			
			parent.ToggleIndicator(false);
			go.transform.position = parent.GetWorldPos() + new Vector3(0, 0.1f, 0);
			go.transform.parent = parent.transform;
			
			multiSelectMarkers.Add(go);
		}

		public static void ClearMultiSelect() {
			foreach(TravellingObject t in selectedUnits) {
				t.OnMultiDeselect();
				t.ToggleIndicator(true);
			}
			
			foreach(GameObject go in multiSelectMarkers) {
				SimplePool.Despawn(go);
			}
			
			multiSelectMarkers.Clear();
			selectedUnits.Clear();
		}
		
		/// <summary>
		/// Adds a traveller to the squad only if its OnPreSelect accepts, firing the same select
		/// hooks and event as a single selection.
		/// </summary>
		private static bool AddSelectedUnit(TravellingObject traveller) {
			if(traveller.OnPreSelect()) {
				selectedUnits.Add(traveller);
				traveller.OnSelected();
				EventManager.OnObjectSelected(traveller);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns false only when an object is selected and the scenario forbids deselecting it
		/// without force; then nothing changes. With nothing selected it returns true and still
		/// runs the UI cleanup.
		/// </summary>
		private static bool DoDeselectObject(bool bForceClear = false) {
			bool can = true;
			bool cleared = false;
			GridObject go = selectedObject;
			
			if(go != null) {
				if(!bForceClear && !ScenarioManager.CanDeselect(go)) {
					can = false;
				} else {
					cleared = true;
				}
			}
			
			if(cleared) {
				go.OnDeselected();
				selectedObject = null;
				EventManager.OnObjectDeselected(go);
			}
			
			if(can) {
				GameManager.UI.SetDefendBufferOpen(false);
				DestroyConfirmMarker();
				MapManager.ClearWalkPositions();
				GameManager.UI.HideMoveMode();
				GameManager.UI.CloseBottomBar();
				CoverObject.Remove();
			}
			
			return can;
		}

		/// <summary>
		/// The squad is always cleared; the result reflects only whether the single selection could
		/// be cleared.
		/// </summary>
		public static bool ClearSelection(bool bForceClear = false) {
			ClearMultiSelect();

			return DoDeselectObject(bForceClear);
		}

		public static Vector2 GetLastFingerPos() {
			return lastFingerPosition;
		}

		/// <summary>
		/// Converts the last finger's screen pixels to a world position.
		/// </summary>
		public static Vector3 GetLastFingerWorldPos() {
			return UIManager.PixelsToWorld(lastFingerPosition.x, lastFingerPosition.y);
		}

		public static bool IsMultiSelected(GridObject gridObject) {
			TravellingObject t = gridObject as TravellingObject;

			if(t != null)
				return selectedUnits.Contains(t);

			return false;
		}

		public static bool HasMultiSelection() {
			return selectedUnits.Count > 0;
		}

		public static HashSet<TravellingObject> GetMultiSelection() {
			return selectedUnits;
		}

		/// <summary>
		/// For example, a delay of 2 at realtime 100 makes GridObjectRelease ignore selections
		/// until realtime 102.
		/// </summary>
		public static void SetNextSelectDelay(float delay) {
            _nextCanSelectTime = Time.realtimeSinceStartup + delay;
		}

		/// <summary>
		/// Removes the ghost object and move selector from the scene.
		/// </summary>
		public static void FinishPlaceMode(bool removeRequest = true) {
			if(!GameManager.IsPlacingObject())
				return;

			GameManager.ClearPlaceObjectInfo(removeRequest);
			GameManager.UI.HideMoveMode();

			ClearGhostObject();
			
			isMoveMode = false;
		}

		/// <summary>
		/// Ends move mode by committing the ghost. Objects with custom move behaviour decide on
		/// their own. Otherwise the ghost's position must be legal and the scenario must allow
		/// deselecting it. A move sends a request only if the position or rotation changed; a
		/// placement must be accepted by the build request before move mode ends.
		/// </summary>
		public static bool ConfirmMovement() {
			GridObject g = GameManager.GetGhostObject();
			GridObject s = g;

			if(s == null || !isMoveMode)
				return false;

			if(s.UseCustomMoveBehavior()) {
				if(s.OnCustomMoveBehavior()){
					ClearGhostObject();
					isMoveMode = false;
					return true;
				} else {
					return false;
				}
			}

			if(!MapManager.CanMoveToPosition(g, g.GetPos()))
				return false;

			if(s.IsSelected(false) && !ScenarioManager.CanDeselect(s))
				return false;

			Vector3 currPos = g.transform.position;
			int currRot = g.GetRotation();

			if(!GameManager.IsPlacingObject()) {
				Vector2 pos2d = GameUtil.WorldToXY(currPos);
				bool failed = false;
				
				if(!Vector2i.Same(pos2d, startPosition) || currRot != startRotation) {
					failed = ActionManager.DoRequestMoveObject(s, pos2d, currRot);
				}
				
				ClearGhostObject();
				
				isMoveMode = false;
				
				// If the request call returns true the object keeps its dropped position;
				// otherwise MoveToStart returns it to the recorded start pose and fires the return
				// event.
				if(failed)
					g.transform.position = currPos;
				else
					MoveToStart(g, true);
				
				EventManager.OnScenarioEvent(EventManager.OBJECT_MOVE_CONFIRM, s);
			} else {
				PlaceObjectInfo info = GameManager.GetPlaceObjectInfo();
				
				// make sure we had a success first
				if(!ActionManager.DoRequestBuildNewObject(info)) {
					return false;
				}

				SetDraggingObject(false);
				EventManager.OnScenarioEvent(EventManager.OBJECT_PLACE_CONFIRM, s);
			}

			return true;
		}

		/// <summary>
		/// Restores the pose recorded by SetMoveModeEnabled and tells the object the ghost moved
		/// from its current pose to the start; the return event and finish hook fire only when
		/// asked.
		/// </summary>
		public static void MoveToStart(GridObject gridObject, bool callReturnEvent = false) {
			Vector2 pos2d = gridObject.GetPos(false);
			int currRot = gridObject.GetRotation();
			gridObject.transform.position = GameUtil.XYToWorld(startPosition);
			gridObject.SetRotation(startRotation);
			
			gridObject.OnGhostMove(pos2d, startPosition, currRot, startRotation);
			
			if(callReturnEvent) {
				EventManager.OnMoveModeReturn(gridObject);
				gridObject.OnFinishMoveMode();
			}
		}
		
		/// <summary>
		/// Releases the starting object selected during MapSelection.
		/// </summary>
		public static void LiterallyDropAllOfTheObjects(){
			// Forced teardown of ghost, placement, move selector, move mode and selection,
			// ignoring both cancel locks and scenario deselect rules.
			GameManager.ClearGhostObject();
			GameManager.ClearPlaceObjectInfo();
			EventManager.RemoveMoveSelector();
			CancelMoveMode();
			CancelMovement(true);
			ClearSelection(true);
		}

		/// <summary>
		/// Returns false without change when cancelling is locked or a walkthrough runs, unless
		/// forced, or when no ghost is in move mode. A move that is cancelled returns the object to
		/// its start pose; a placement that is cancelled drops the placement info. Either way it
		/// sends the matching cancel event.
		/// </summary>
		public static bool CancelMovement(bool forceCancel = false) {
			if(cancelDisabled || GameManager.IsInWalkthrough()) {
				if(!forceCancel)
					return false;
			}
			
			GridObject go = GameManager.GetGhostObject();
			bool isMovement = false;
			string evt = EventManager.OBJECT_PLACE_CANCEL;
			
			if(!isMoveMode || go == null)
				return false;
			
			if(!GameManager.IsPlacingObject()) {
				if(go.IsSelected(false) && !ScenarioManager.CanDeselect(go))
					return false;

				isMovement = true;
				evt = EventManager.OBJECT_MOVE_CANCEL;
			} else
				GameManager.ClearPlaceObjectInfo();
			
			EventManager.OnScenarioEvent(evt, go);
			isMoveMode = false;
			ClearGhostObject();
			
			ClearSelection();

			if(isMovement)
				MoveToStart(go, true);
			
			go.DoMoveModeFX(false);
			return true;
		}

		/// <summary>
		/// Rotates the ghost by direction through the four steps 0 to 3, wrapping, e.g. 3 + 1 gives
		/// 0. The ghost is shifted so its rotated bounds keep the same center, then rounded up with
		/// Ceil on x and z to land on whole tiles.
		/// </summary>
		public static void RotateObject(int direction) {
			GridObject g = GameManager.GetGhostObject();
			int prevRot = g.GetRotation();
			int nextRot = prevRot + direction;
			Vector2 lastPos = g.GetPos(false);

			if(nextRot > 3)
				nextRot = 0;
			else if(nextRot < 0)
				nextRot = 3;
			
			Rect prevBounds = g.GetRotatedRect();
			Vector3 prevCenter = new Vector3(prevBounds.center.x, 0, prevBounds.center.y);
			Vector3 initialCenter = prevCenter;
			
			g.SetRotation(nextRot);
			
			Rect newBounds = g.GetRotatedRect();
			Vector3 newCenter = new Vector3(newBounds.center.x, 0, newBounds.center.y);
			
			Vector3 translate = initialCenter - newCenter;
			
			g.transform.position += translate;
			
			float tx = Mathf.Ceil(g.transform.position.x);
			float tz = Mathf.Ceil(g.transform.position.z);
			
			g.transform.position = new Vector3(tx, g.transform.position.y, tz);
			
			g.OnGhostMove(lastPos, new Vector2(tx, tz), prevRot, nextRot);
		}

		public static bool IsMoveMode() {
			return isMoveMode;
		}

		public static GridObject GetMoveObject() {
			if(isMoveMode)
				return GameManager.GetGhostObject();

			return null;
		}

		public static bool IsBlocked() {
			return isBlocked;
		}

		public static void ClearGhostObject() {
			MapManager.ClearBlockedPositions();
			GameManager.ClearGhostObject();
			SetDraggingObject(false);
		}

		/// <summary>
		/// Records the finger, marks the touch as blocked when a UI panel is under it, and offers
		/// border selection only when nothing is selected. The ghost wins over other objects at the
		/// touched tile, so a press on it always resumes dragging.
		/// </summary>
		public static void On_TouchStart(Gesture gesture) {
			lastFingerPosition = gesture.position;
			fingerCount++;
			isBlocked = UIManager.IsPanelAt(gesture.position);

			if(!isBlocked && GameManager.UI.IsDefendBufferOpen())
				GameManager.UI.SetDefendBufferOpen(false);
			
			EventManager.OnTouchStart(gesture, isBlocked);
			
			GameManager.Server.ResetNextKickTime();
			
			Vector2 screenPos = GameUtil.ScreenPointToWorldXY(gesture.position);
			Vector2i pos2d = Vector2i.From(screenPos);

			BorderMarker bordy = MapManager.GetBorderMarker(screenPos);
			TravellingObject selTraveller = selectedObject as TravellingObject;

			if(selTraveller == null && !HasMultiSelection()) {
				if(bordy != null || GameUtil.IsPositionInBorder(screenPos))
					DoBorderStartTouch(screenPos, isBlocked);
			}

			List<GridObject> gridObjects = MapManager.GetObjectsAtPos(pos2d.x, pos2d.y, true);
			GridObject ho = GameUtil.GetPickableObject(gridObjects, gesture);
			GridObject moveGO = GetMoveObject();

			if(gridObjects != null && gridObjects.Contains(moveGO))
				ho = moveGO;
			
			if(ho != null) {
				GridObjectPress(ho, gesture.fingerIndex);
			} else if(!isBlocked && isMoveMode && !GameManager.IsPlacingObject()) {
				GameManager.PauseGhostObject();
				SetDraggingObject(false);
			}
		}

		public static void On_LongTapEnd(Gesture gesture) {
			
		}
		
		/// <summary>
		/// A long press starts radius squad selection: a circle appears at the finger, its scale
		/// tweens up to maxSelectRadius, and Update keeps it under the finger until On_TouchUp
		/// selects inside it. A long press on an object or terrain tile also tries to start move
		/// mode for it.
		/// </summary>
		public static void On_LongTapStart(Gesture gesture) {
			DoRemoveSelectorObject(false);

			if(IsMoveMode() || isBlocked || isDisabled)
				return;

			if(GameManager.IsInWalkthrough() && !ScenarioManager.CanSquadSelect())
				return;

			Vector2 screenPos = GameUtil.ScreenPointToWorldXY(gesture.position);

			if(ScenarioManager.CustomSelectionBehaviour(screenPos))
				screenPos = ScenarioManager.GetCustomSelectionPoint(screenPos);
			
			Vector2i pos2d = Vector2i.From(screenPos);

			if(!ScenarioManager.CanSelect(pos2d))
				return;

			GridObject ho = GameUtil.GetPickableObject(screenPos, true, gesture);

			GameObject radiusPrefab = GameSettings.Prefabs.selectRadius;

			if(radiusPrefab == null) {
				DBG.Error("Selection::On_LongTapStart", "No GameSettings.Prefabs.selectRadius has been defined!");
				return;
			}

			isSelectingByRadius = true;

			if(selectRadius != null) {
				// Any earlier circle is removed with its tweens before the new one is made.
				Go.killAllTweensWithTarget(selectRadius.transform);

				Object.Destroy(selectRadius);

				selectRadius = null;
			}

			selectRadius = GameObject.Instantiate(radiusPrefab) as GameObject;
			
			selectRadius.transform.position = new Vector3(screenPos.x, 0.05f, screenPos.y);
			
			selectRadius.transform.scaleTo(1, GameSettings.Read.maxSelectRadius, false);
			
			GameManager.UI.TogglePointerVisibility(false);
			// The camera is fixed so dragging the circle does not pan the map.
			GameManager.Camera.SetFixed(true);
			
			AudioManager.PlayUI("GroupCircleGrow");
			
			if(ho != null) {
				GridObjectLongPress(ho, gesture.fingerIndex);
				return;
			} else {
				GridObject terrainTile = MapManager.FindTerrainTile(screenPos);
				
				if(terrainTile != null) {
					GridObjectLongPress(terrainTile, gesture.fingerIndex);
					return;
				}
			}
		}
		
		/// <summary>
		/// Each report moves this finger's expiry to 0.25s ahead, so a finger counts as down in
		/// GetFingerCount only while its reports keep arriving.
		/// </summary>
		public static void On_TouchDown(Gesture gesture) {
			fingers[gesture.fingerIndex] = Time.realtimeSinceStartup + 0.25f;
			lastFingerPosition = gesture.position;
		}
		
		/// <summary>
		/// Confirming is tried first; a cancel is tried only when the confirm fails.
		/// </summary>
		public static bool TryConfirmOrCancel() {
			if(ConfirmMovement() || CancelMovement()){
				GameManager.UI.HideMoveMode();
				return true;
			}

			return false;
		}

		/// <summary>
		/// Finishes a touch: a pending debug query takes the whole touch, then a radius selection
		/// is resolved, then move mode is confirmed or cancelled if no drag or pan happened, and
		/// then the normal tap handling runs.
		/// </summary>
		public static void On_TouchUp(Gesture gesture) {
			DoRemoveSelectorObject();
			GameManager.UI.TogglePointerVisibility(true);
			
			Vector2 screenXY = GameUtil.ScreenPointToWorldXY(gesture.position);

			if(ScenarioManager.CustomSelectionBehaviour(screenXY))
				screenXY = ScenarioManager.GetCustomSelectionPoint(screenXY);

			// One-shot: reports the objects and walk state of the tapped tile to the console, then
			// switches itself off.
			if(debugPos) {
				debugPos = false;
				int x = (int)screenXY.x;
				int z = (int)screenXY.y;

				var objs = MapManager.GetObjectsAtPos(x, z, false);

				if(objs == null || objs.Count==0) {
                    GameManager.UI.ConsoleLog(ConsoleLogType.LOG, string.Format("No grid objects at {0}", screenXY));
				} else {
                    GameManager.UI.ConsoleLog(ConsoleLogType.LOG, string.Format("Found {0} grid objects at {1}:", objs.Count, screenXY));
					//- output
					foreach(var o in objs) {
                        GameManager.UI.ConsoleLog(ConsoleLogType.LOG, string.Format(" > {0}: walkable? {1}", o.GetCoreName(true), o.OnCanWalkHere(null, true)));
					}
				}

                GameManager.UI.ConsoleLog(ConsoleLogType.LOG, "Position blocked? " + MapManager.IsTileOccupied(x, z));
                GameManager.UI.ConsoleAddLog("debugpos switched off", Color.grey);
				return;
			}

			if(isSelectingByRadius) {
				bool didSelect = true;

				if(selectRadius != null) {
					// The circle fades out over 0.25s and is destroyed when the fade completes;
					// its position and scale are read below before that.
					selectRadius.GetComponent<Renderer>().material.colorTo(0.25f, new Color(1, 1, 1, 0), "_Color").setOnCompleteHandler(delegate(AbstractGoTween tween) {
						if(selectRadius != null) {
							Go.killAllTweensWithTarget(selectRadius.transform);

							GameObject.Destroy(selectRadius);
							selectRadius = null;
						}
					});

					screenXY = GameUtil.WorldToXY(selectRadius.transform.position);
					Vector2i localSpace = Vector2i.From(screenXY);

					if(ScenarioManager.CanSelect(localSpace)) {
						// The circle's x scale, rounded, is used as the radius.
						bool selectedUnits = SelectInRadius(screenXY, Mathf.RoundToInt(selectRadius.transform.localScale.x));
					
						if(selectedUnits)
							AudioManager.PlayUI("GroupSelected");
						else
							didSelect = false;
					}
				}

				// If the radius found nothing to select on another player's map that is not
				// visit-only, the attack buffer opens.
				if(selectedObject == null && !HasMultiSelection() && !MapManager.IsVisitOnly() && !MapManager.IsLocalPlayersMap()) {
					GameManager.UI.SetAttackBufferOpen(true);
				}
				
				GameManager.Camera.SetFixed(false);
				isSelectingByRadius = false;

				// A successful radius selection consumes the touch; otherwise normal tap handling
				// continues.
				if(didSelect)
					return;
			}

			if(isMoveMode && !isDragging && !hasPanned) {
				TryConfirmOrCancel();
			}

			DoTouchFinishedEvent(gesture);
			
			lastFingerPosition = gesture.position;
			fingerCount--;
		}

		/// <summary>
		/// Routes a finished tap. Outside release mode, three or more fingers open the console.
		/// Tapping the confirm marker fires the attack. Border taps go to border handling when
		/// nothing is selected, and in sell-floor mode taps only sell the floor tile. With a
		/// selected traveller and queued movement, taps on position markers, walkable objects or
		/// bare terrain become move orders, as do squad taps on walkable ground; everything else
		/// goes to InternalPostTouchFinish.
		/// </summary>
		private static void DoTouchFinishedEvent(Gesture gesture) {
			if(!GameSettings.Read.releaseMode && GetFingerCount() >= 3) {
				GameManager.UI.ShowConsoleWindow(true);
				return;
			}

			EventManager.OnTouchFinish(gesture, isBlocked);

			if(GetFingerCount() > 1 || isDisabled || hasPanned || isBlocked)
				return;

			// Attack confirmation fire button
			if(confirmMarker != null && gesture.pickObject == confirmMarker) {
				DoAttackConfirmation();
				return;
			}
			
			EventManager.OnScenarioEvent("WorldTouchFinish", gesture);
			
			Vector2 screenXY = GameUtil.ScreenPointToWorldXY(gesture.position);

			if(ScenarioManager.CustomSelectionBehaviour(screenXY))
				screenXY = ScenarioManager.GetCustomSelectionPoint(screenXY);

			//returns 'empty grass square' if selecting out of map bounds
			GridObject terrainTile = MapManager.FindTerrainTile(screenXY);

			TravellingObject selTraveller = Selected as TravellingObject;

			BorderMarker bordy = MapManager.GetBorderMarker(screenXY);
			
			if(bordy != null || GameUtil.IsPositionInBorder(screenXY)) {
				if(selTraveller == null && !HasMultiSelection()) {
					DoBorderFinishTouch(screenXY, isBlocked);
				}
			}
			
			//We are in sell floor mode so just sell floor
			if(isSellingFloor) {
				if(terrainTile != null) {
					ActionManager.DoRequestSellObject(terrainTile);
				}

				return;
			}

			// find grid objects that are pickable ones
			GridObject pickedObject = GameUtil.GetPickableObject(screenXY, true, gesture);

			if(pickedObject != null) {
				// Floor tiles and objects on tiles the scenario blocks do not count as picked, so
				// taps there read as ground.
				if(pickedObject.IsFloorTile()) {
					pickedObject = null;
				} else {
					Vector2i localSpace = Vector2i.From(pickedObject.GetPos(false));

					if(!ScenarioManager.CanSelect(localSpace)) {
						pickedObject = null;
					}
				}
			}

			// first test if this is a unit movement order or redeploy
			if(selTraveller != null && GameSettings.Read.unitsQueueMovement) {
				if(gesture.pickObject != null) {
					PositionMarker posM = gesture.pickObject.GetComponent<PositionMarker>();

					if(posM != null) {
						WorldPositionRelease(screenXY);
						return;
					}
				}

				if(
					pickedObject == null
					|| pickedObject.OnCanWalkHere(selTraveller, false)
					) {
					WorldPositionRelease(screenXY);
					return;
				}

				// test if it's an attack on defense for menu
				// okay, what we need to first test is if the object above
				// the ground tile is null then, we should call world pos release
				// as that is where the user has clicked.
				
				if(terrainTile != null) {
					if(pickedObject == null || terrainTile == pickedObject) {
						WorldPositionRelease(screenXY);
						return;
					}
				}
			} else if(HasMultiSelection()) {
				if(CanMultiUnitWalkOn(pickedObject)) {
					WorldPositionRelease(screenXY);
					return;
				}
			}

			InternalPostTouchFinish(gesture);
		}

		/// <summary>
		/// A missing or dead target counts as walkable; otherwise every squad member must be able
		/// to walk onto it.
		/// </summary>
		public static bool CanMultiUnitWalkOn(GridObject target) {
			if(target == null || target.IsDead())
				return true;

			foreach(TravellingObject t in selectedUnits) {
				if(!target.OnCanWalkHere(t, false)) {
					return false;
				}
			}

			return true;
		}

		// this is to split code in to easier to read chunks, and remove nesting.
		private static void InternalPostTouchFinish(Gesture gesture) {
			Vector2 screenXY = GameUtil.ScreenPointToWorldXY(gesture.position);

			if(ScenarioManager.CustomSelectionBehaviour(screenXY))
				screenXY = ScenarioManager.GetCustomSelectionPoint(screenXY);

			// Local objects are pickable only if the scenario lets them be selected; other
			// players' objects are pickable unless they are floor tiles.
			GridObject pickedObject = GameUtil.GetPickableObject(screenXY, true, gesture, go => {
				if(go.IsLocalPlayers()) {
					return ScenarioManager.CanSelect(go);
				} else
					return !go.IsFloorTile();
			});

			if(pickedObject != null) {
				Vector2i localSpace = Vector2i.From(pickedObject.GetPos(false));

				// Objects acting as border tiles fall through to ground handling.
				if(ScenarioManager.CanSelect(localSpace) && !pickedObject.ActLikeBorderTile()) {
					GridObjectRelease(pickedObject, gesture.fingerIndex);
					return;
				}
			}

			Vector2i localPos = Vector2i.From(screenXY);

			if(!ScenarioManager.CanSelect(localPos))
				return;

			// if we couldn't select and grid object find the location of this click and call back to our callback in GridObjectRelease
			if(IsFindingLocation() && !isDragging) {
				_findLocationCallback(screenXY);
				_findLocationCallback = null;
				
				return;
			}
			
			if(GameManager.IsPlacingObject())
				return;
			
			// With no object picked, the terrain tile itself is released as a grid object; a tap
			// on a border marker does nothing; anything else clears the selection.
			GridObject terrainTile = MapManager.FindTerrainTile(screenXY);
			
			if(terrainTile != null) {
				GridObjectRelease(terrainTile, gesture.fingerIndex);
				return;
			}
			
			BorderMarker bordy = MapManager.GetBorderMarker(screenXY);
			
			if(bordy != null) {
				return;
			}
			
			ClearSelection();
		}

		/// <summary>
		/// Sets up the object pools used for markers and makes a long tap trigger after 0.25s.
		/// </summary>
		public static void OnInitialise() {
			SimplePool.Setup("SelectionMarker", PrefabManager.GetGameLogic("Markers/Selection"));
			SimplePool.Setup("BuildingSelector", PrefabManager.GetGameLogic("HUD/BuildingSelector"));
			
			EasyTouch.instance.longTapTime = 0.25f;
		}

		/// <summary>
		/// Counts fingers whose last report is under 0.25s old. For example, finger 0 reported at
		/// 10.0 expires at 10.25, so at 10.1 it counts and at 10.3 it does not.
		/// </summary>
		public static int GetFingerCount() {
            float now = Time.realtimeSinceStartup;
			int downCount = 0;

			foreach(KeyValuePair<int,float> f in fingers) {
				if(now < f.Value)
					downCount++;
			}

			return downCount;
		}

		public static void SetSellFloor(bool enabled) {
			isSellingFloor = enabled;
		}

		public static bool IsSellingFloor() {
			return isSellingFloor;
		}

		/// <summary>
		/// Spins the confirm marker at 30 degrees per second and keeps the selection circle under
		/// the finger, except during walkthroughs. hasPanned is cleared 0.5s after the first frame
		/// that sees it set; for example, set at 20.0 it clears on the first frame at or after
		/// 20.5.
		/// </summary>
		public static void Update() {
			if(confirmMarker != null)
				confirmMarker.transform.Rotate(Vector3.up, 30 * Time.deltaTime);

			if(selectRadius != null && !GameManager.IsInWalkthrough()) {
				Vector2 screenXY = GameUtil.ScreenPointToWorldXY(GetLastFingerPos());
				selectRadius.transform.position = new Vector3(screenXY.x, 0.05f, screenXY.y);
			}

			if(!hasPanned)
				return;

			if(nextResetPanned == 0)
				nextResetPanned = Time.realtimeSinceStartup + 0.5f;

			if(Time.realtimeSinceStartup >= nextResetPanned) {
				nextResetPanned = 0;
				hasPanned = false;
			}
		}

		/// <summary>
		/// While disabled, the Selected setter and tap handlers ignore input; the selection is
		/// force-cleared only as far as the scenario allows, and the ghost is removed.
		/// </summary>
		public static void Disable() {
			isDisabled = true;
			ClearSelection();
			ClearGhostObject();
		}

		public static void Enable() {
			isDisabled = false;
		}
	}
}
