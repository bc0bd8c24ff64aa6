/*
 * Builds a training tutorial as a step list and, when RestrictActions is set, narrows the allowed
 * actions and points an arrow at the right control for each step. LoadData adds its own steps
 * after the base load, then calls OnSequenceCreated so endPosition counts them. Each position
 * change in the base class calls OnTargetChanged, which clears the previous restrictions and arrow
 * before setting up the next target.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;



namespace com.raldaRex.dv8.game
{
    /// <summary>
    /// Guides training: optionally select the barracks, open training, start Count trainings,
    /// optionally finish all, then close.
    /// </summary>
    public class ScenarioSequenceTrainUnits: ScenarioSequence
	{
		/// <summary>
		/// Step token matched once per training; an Item of Any or empty makes it Any, so those
		/// steps accept every input and get no arrow.
		/// </summary>
		public string itemTarget;
		/// <summary>
		/// Id used for the arrow and the allowed interaction during item steps, so Item Archer
		/// gives StartTrain_Archer and TrainingBuy_Archer.
		/// </summary>
		public string itemToken;
		public bool restrictActions;
		public bool selectBarracks;
		
		public ScenarioArrow arrow;
		
		
		
		private static string BARRACKS_ID = "Barracks";
		
		/// <summary>
		/// Builds an arrow at unit scale aimed at the named target; callers then set its image,
		/// rotation or offsets and pass it input.
		/// </summary>
		private ScenarioArrow CreateArrow(string target) {
			ScenarioArrow arrow = new ScenarioArrow();
			arrow.target = target;
			arrow.scale = 1f;
			return arrow;
		}
		
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
			base.LoadData(data, mapData);
			
			string item = null;
			int count = 0;
			bool mustFinish = false;
			
			if (data.ContainsKey("Item")) {
				string input = data["Item"].ToString();
				item = InputIsAny(input) ? ANY : input;
			}

			if (data.ContainsKey("Count")) {
				count = Convert.ToInt32(data["Count"]);
			}

			if (data.ContainsKey("SelectBarracks")) {
				selectBarracks = Convert.ToBoolean(data["SelectBarracks"]);
			}
			
			if (data.ContainsKey("MustFinish")) {
				mustFinish = Convert.ToBoolean(data["MustFinish"]);
			}
			
			if (data.ContainsKey("RestrictActions")) {
				restrictActions = Convert.ToBoolean(data["RestrictActions"]);
			}
			
			// With SelectBarracks, Count 2 and MustFinish, the steps are Selected_Barracks,
			// TRAINING_OPENED, two itemTarget steps, TRAIN_ALL and TRAINING_CLOSED, so endPosition
			// becomes 6.
			if (selectBarracks) {
				AddInput("Selected_Barracks");
			}
			
			AddInput(EventManager.TRAINING_OPENED);
			itemTarget = (item == ANY) ? ANY : "StartTrain_" + item;
			itemToken  = "TrainingBuy_" + item;
			// One step per unit, so Count 3 adds three identical StartTrain steps; Count 0 or less
			// adds none.
			while (count-- > 0) {
				AddInput(itemTarget);
			}
			
			if (mustFinish) {
				AddInput(EventManager.TRAIN_ALL);
			}

			AddInput(EventManager.TRAINING_CLOSED);
			
			// Needed because the base only counts steps when Inputs is present; otherwise
			// endPosition stays 0 and activation never sets a first target.
			OnSequenceCreated();
		}

		/// <summary>
		/// Left empty so an Inputs entry in the data adds no steps; the step list comes only from
		/// the keys read in LoadData.
		/// </summary>
		protected override void ProcessInputs(string[] data) {
		}
		
		protected override void OnTargetChanged(string oldTarget, string newTarget) {
			BaseScenario scenario = ScenarioManager.GetActive();
			if (scenario == null) { return; }
			
			if (restrictActions) {
				// Each target change starts with no restrictions and no arrow; the null target at
				// the end adds no new allowance or arrow.
				scenario.RemoveRestrictions();

				if (arrow != null) {
					arrow.OnRemove();
					arrow = null;
					GameManager.UI.RemoveAllPointers();
				}
				
				bool timedInput = false;
				if (newTarget == "Selected_Barracks") {
					scenario.AllowAction(ScenarioAction.CAMERA_PAN);
					scenario.AllowAction(ScenarioAction.CAMERA_ROTATE);
					scenario.AllowAction(ScenarioAction.CAMERA_ZOOM);
					scenario.AllowAction(ScenarioAction.DESELECT_OBJECT);
					scenario.AllowAction(ScenarioAction.SINGLE_SELECT);
					scenario.AllowAction(ScenarioAction.SHOW_BOTTOM_BAR, BARRACKS_ID);
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "none");
					arrow = CreateArrow(BARRACKS_ID);
					arrow.image = "SelectPointer";
				}
				else if (newTarget == EventManager.TRAINING_OPENED) {
					// If the barracks is already selected, the bottom-bar training button is
					// pointed at instead of the main training button.
					bool isBarracksSelected = SelectionManager.Selected != null && SelectionManager.Selected.GetUniqueId() == BARRACKS_ID;
					// With selectBarracks, the step before this one was Selected_Barracks, so both
					// cases point at BottomBarTraining.
					if (selectBarracks || isBarracksSelected) {
						scenario.AllowAction(ScenarioAction.INTERACT_WITH, "BottomBarTraining");
						arrow = CreateArrow("BottomBarTraining");
						arrow.rotation = 180f;
						arrow.offsetY = 40f;
						timedInput = true;
					}
					else {
						scenario.AllowAction(ScenarioAction.INTERACT_WITH, "TrainingButton");	
						arrow = CreateArrow("TrainingButton");	
						arrow.rotation = 90f;
						arrow.offsetX = 40f;
					}
				}
				else if (newTarget == itemTarget && newTarget != ANY) {
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, itemToken);
					arrow = CreateArrow(itemToken);
					arrow.offsetY = -30f;
					timedInput = true;
				}
				else if (newTarget == EventManager.TRAIN_ALL) {
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "FinishTrainButton");
					arrow = CreateArrow("FinishTrainButton");
					arrow.offsetY = 10f;
				}
				else if (newTarget == EventManager.TRAINING_CLOSED) {
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "CloseTrainButton");
					arrow = CreateArrow("CloseTrainButton");
					arrow.offsetY = -30f;
				}				

				if (arrow != null) {
					if (timedInput) {
						// For the bottom-bar and item targets, the arrow's input runs from a Timer
						// callback rather than straight away.
						new Timer(0.001f, 1, delegate() {
							arrow.OnInput(null, false);
						});
					}
					else {
						arrow.OnInput(null, false);
					}
				}
			}
		}
		
		public override void OnRemove() {
			// The base unsubscribes from scenario events first, so an advisor removal can no
			// longer unpause and create a new arrow.
			base.OnRemove();
			if (arrow != null) {
				arrow.OnRemove();
			}
		}

		public override void OnPause() {
			// The arrow is hidden while the advisor shows; the unpaused step change creates a new
			// one.
			base.OnPause();
			if (arrow != null) {
				arrow.OnRemove();
			}
		}
    }
}
