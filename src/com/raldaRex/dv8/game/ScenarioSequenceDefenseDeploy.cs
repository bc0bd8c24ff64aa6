/*
 * Guides the player through opening the defend buffer and then deploying a unit. It builds a fixed
 * two-step ScenarioSequence and ignores any "Inputs" data. On each step change, when
 * RestrictActions is set, it resets the active scenario's restrictions and pointer arrow. It then
 * allows only the actions for that step, optionally tied to a specific spawnpad or unit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;



namespace com.raldaRex.dv8.game
{
    public class ScenarioSequenceDefenseDeploy: ScenarioSequence
	{
		public string spawnpad;
		public string unit;
		public bool restrictActions;
		
		public ScenarioArrow arrow;
			
		
		
		private ScenarioArrow CreateArrow(string target) {
			ScenarioArrow arrow = new ScenarioArrow();
			arrow.target = target;
			arrow.scale = 1f;
			return arrow;
		}
		
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
			base.LoadData(data, mapData);
			
			if (data.ContainsKey("Spawnpad")) {
				string input = data["Spawnpad"].ToString();
				// Spawnpad and unit collapse null, empty or "Any" values to ANY, so later
				// InputIsAny checks treat them as unrestricted.
				spawnpad = InputIsAny(input) ? ANY : input;
			}

			if (data.ContainsKey("Unit")) {
				string input = data["Unit"].ToString();
				unit = InputIsAny(input) ? ANY : input;
			}

			if (data.ContainsKey("RestrictActions")) {
				restrictActions = Convert.ToBoolean(data["RestrictActions"]);
			}
			
			// The two steps are always in this order. OnSequenceCreated is called again here so
			// endPosition counts them, which gives 2.
			AddInput("DefendBufferOpened");
			AddInput(EventManager.UNIT_DEPLOYED);

			OnSequenceCreated();
		}

		protected override void ProcessInputs(string[] data) {
		}
		
		protected override void OnTargetChanged(string oldTarget, string newTarget) {
			BaseScenario scenario = ScenarioManager.GetActive();
			if (scenario == null) { return; }
			
			// Restrictions are rebuilt only when the target actually changes. Each rebuild starts
			// from no restrictions, all positions allowed, and no arrow.
			if (restrictActions && oldTarget != newTarget) {
				scenario.RemoveRestrictions();
				scenario.AllowAllPositions();
				if (arrow != null) {
					arrow.OnRemove();
					arrow = null;
					GameManager.UI.RemoveAllPointers();
				}

				if (newTarget == "DefendBufferOpened") {
					// Deselect is allowed just for ClearSelection and then restricted again. The
					// player must select rather than deselect at this step.
					scenario.AllowAction(ScenarioAction.DESELECT_OBJECT);
					SelectionManager.ClearSelection(true);
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "none");
					scenario.AllowAction(ScenarioAction.OPEN_DEFEND_BUFFER);
					scenario.RestrictAction(ScenarioAction.DESELECT_OBJECT);
					
					if (InputIsAny(spawnpad)) {
						scenario.AllowAction(ScenarioAction.SINGLE_SELECT);
					}
					else {
						// A specific spawnpad limits selection and map positions to that object
						// and points a select-style arrow at it.
						scenario.AllowAction(ScenarioAction.SINGLE_SELECT, spawnpad);
						GridObject go = MapManager.GetGridObjectByUniqueId(spawnpad);
						scenario.AllowPosition(go.GetRow(), go.GetCol());
						arrow = CreateArrow(spawnpad);
						arrow.image = "SelectPointer";
					}
				}
				else if (newTarget == EventManager.UNIT_DEPLOYED) {
					scenario.AllowAction(ScenarioAction.DESELECT_OBJECT);

					if (!InputIsAny(unit)) {
						// The deploy button is named "DefendBuffer" plus the unit id. For example,
						// the unit "Tank" gives "DefendBufferTank".
						string target = "DefendBuffer" + unit;
						scenario.AllowAction(ScenarioAction.INTERACT_WITH, target);
						arrow = CreateArrow(target);
						arrow.rotation = 180f;
						arrow.offsetY = 40f;
					}
				}

				if (arrow != null) {
					// The arrow is shown from a Timer callback rather than immediately.
					new Timer(0.001f, 1, delegate() {
						arrow.OnInput(null, false);
					});
				}
			}
		}
		
		public override void OnRemove() {
			base.OnRemove();
			if (arrow != null) {
				arrow.Remove();
			}
			// The defend buffer UI is closed whenever this sequence is removed.
			GameManager.UI.SetDefendBufferOpen(false);
		}
    }
}
