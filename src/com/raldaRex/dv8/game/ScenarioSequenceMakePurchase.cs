/*
 * Guides a store purchase as a ScenarioSequence whose steps are built from data rather than from
 * "Inputs". The steps are the store button, a shop category, a shop item, and optionally placing
 * the object and finishing its build. Each step change can push a preset unique id for the next
 * created object. When RestrictActions is set, it also clears the active scenario's restrictions
 * and arrow, then allows only that step's UI targets. The category step additionally activates a
 * placement highlight and a position restriction around the sequence's x and y. OnRemove tears
 * down the arrow and highlight.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;



namespace com.raldaRex.dv8.game
{
    public class ScenarioSequenceMakePurchase: ScenarioSequence
	{
		public string newObjectId;
		public string buttonToken;
		public string category;
		public string itemName;
		public string item;
		public bool restrictActions;
		
		public ScenarioArrow arrow;
		public ScenarioHighlight area;
		public ScenarioRestrictPosition restrictPos;
		
		
		
		private ScenarioArrow CreateArrow(string target) {
			ScenarioArrow arrow = new ScenarioArrow();
			arrow.target = target;
			arrow.scale = 1f;
			return arrow;
		}
		
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
			base.LoadData(data, mapData);
			
			bool requiresPlacement = false;
			bool mustFinish = false;
			restrictActions = false;
			
			if (data.ContainsKey("Button")) {
				buttonToken = data["Button"].ToString();
			}
			else {
				// The first step defaults to "StoreButton" when no Button is given.
				buttonToken = "StoreButton";
			}

			if (data.ContainsKey("Category")) {
				string input = data["Category"].ToString();
				// Category and item get UI prefixes unless they mean "any". For example, Category
				// "Towers" gives the step "ShopCategory_Towers". If a key is absent, the field
				// stays null, and that step accepts any input.
				category = InputIsAny(input) ? ANY : "ShopCategory_" + input;
			}

			if (data.ContainsKey("UniqueId")) {
				newObjectId = data["UniqueId"].ToString();
			}
			
			if (data.ContainsKey("Item")) {
				string input = data["Item"].ToString();
				// itemName keeps the raw value for the drag and bottom-bar permissions, while item
				// holds the prefixed UI name.
				itemName = input;
				item = InputIsAny(input) ? ANY : "ShopItem_" + input;
			}

			if (data.ContainsKey("RequiresPlacement")) {
				requiresPlacement = Convert.ToBoolean(data["RequiresPlacement"]);
			}
			
			if (data.ContainsKey("MustFinish")) {
				mustFinish = Convert.ToBoolean(data["MustFinish"]);
			}
			
			if (data.ContainsKey("RestrictActions")) {
				restrictActions = Convert.ToBoolean(data["RestrictActions"]);
			}
			
			if (data.ContainsKey("PlacementArea")) {
				area = new ScenarioHighlight();
				area.x = x;
				area.y = y;
				int placementArea = Convert.ToInt32(data["PlacementArea"]);
				// For example, PlacementArea 2 gives a highlight scale of 3 and a radius or size
				// of 2. A value of 0 or less leaves the highlight's scale as created.
				if (placementArea > 0) {
					area.scale = placementArea + 1;
				}
				
				restrictPos = new ScenarioRestrictPosition();
				// Positions are written row first, as "y|x".
				restrictPos.allowedPositions = y + "|" + x;
				bool placementSquare = true;
				if (data.ContainsKey("PlacementSquare")) {
					placementSquare = !Convert.ToBoolean(data["PlacementSquare"]);
				}
				// With PlacementSquare absent or false, the area is set as a radius. With
				// PlacementSquare true, it is set as a size.
				if   (placementSquare) {	restrictPos.radius	= placementArea;	}
				else				   {	restrictPos.size	= placementArea;	}
			}
			AddInput(buttonToken);
			AddInput(category);
			AddInput(item);
			// The placement step is added only when RequiresPlacement is set, and FinishBuilding
			// only when MustFinish is also set. Otherwise the sequence ends at the item step.
			if (requiresPlacement) {
				AddInput(EventManager.GRID_OBJECT_PURCHASED);
				if (mustFinish) {
					AddInput("FinishBuilding");
				}
			}

			// Re-run after the steps are added so endPosition covers them. The count is 3 to 5.
			OnSequenceCreated();
		}

		protected override void ProcessInputs(string[] data) {
		}
		
		protected override void OnTargetChanged(string oldTarget, string newTarget) {
			BaseScenario scenario = ScenarioManager.GetActive();
			if (scenario == null) { return; }
			
			if (!string.IsNullOrEmpty(newObjectId)) {
				// Applied on every target change, including the end, so the object created during
				// the purchase gets the configured id.
				MapManager.nextUniqueId = newObjectId;
			}
			
			// Unlike the defense deploy sequence, restrictions are rebuilt on every call, even if
			// the target is unchanged.
			if (restrictActions) {				
				scenario.RemoveRestrictions();
				if (arrow != null) {
					arrow.OnRemove();
					arrow = null;
					GameManager.UI.RemoveAllPointers();
				}
				
				bool timedInput = false;
				if (newTarget == buttonToken) {
					scenario.AllowAction(ScenarioAction.CAMERA_PAN);
					scenario.AllowAction(ScenarioAction.CAMERA_ROTATE);
					scenario.AllowAction(ScenarioAction.CAMERA_ZOOM);
					scenario.AllowAction(ScenarioAction.DESELECT_OBJECT);
					// At the first step the player may move the camera and deselect. Selection is
					// allowed only for "__PLACE_MODE__".
					scenario.AllowAction(ScenarioAction.SINGLE_SELECT, "__PLACE_MODE__");
					
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, buttonToken);
					SelectionManager.ClearSelection(true);
					arrow = CreateArrow(buttonToken);
					arrow.rotation = -90f;
					arrow.offsetX = -40f;
				}
				else if (newTarget == category) {
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, category);
					arrow = CreateArrow(category);
					arrow.rotation = 180f;
					arrow.offsetY = 80f;
					arrow.offsetX = 10f;
					// The placement highlight and position restriction start when the category
					// step begins. They are therefore active through item choice and placement.
					if (area != null) {
						area.OnInput(null, false);
						restrictPos.OnInput(null, false);
					}
					timedInput = true;
				}
				else if (newTarget == item) {
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, item);
					arrow = CreateArrow(item);
					arrow.rotation = 180f;
					arrow.offsetY = 20f;
					timedInput = true;
				}
				else if (newTarget == EventManager.GRID_OBJECT_PURCHASED) {
					scenario.AllowAction(ScenarioAction.DRAG_OBJECT, itemName);
					scenario.AllowAction(ScenarioAction.SHOW_BOTTOM_BAR, itemName);
					// While placing, only the confirm and two rotate controls can be used. The
					// arrow points at the confirm control.
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "MoveModeOkay", "MoveModeRR", "MoveModeRL");
					arrow = CreateArrow("MoveModeOkay");
					arrow.rotation = 180f;
					arrow.offsetY = 20f;
					timedInput = true;
				}
				else if (newTarget == "FinishBuilding") {
					if (area != null) {
						area.OnRemove();
					}
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "BottomBarFinishNow");
					arrow = CreateArrow("BottomBarFinishNow");
					arrow.rotation = 180f;
					arrow.offsetY = 40f;
					timedInput = true;
				}

				if (arrow != null) {
					// Only the store button arrow is shown immediately. The arrows for later steps
					// are shown from a Timer callback.
					if (timedInput) {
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
			base.OnRemove();
			if (arrow != null) {
				arrow.OnRemove();
				arrow = null;
			}
			if (area != null) {
				area.OnRemove();
				area = null;
			}
		}
    }
}
