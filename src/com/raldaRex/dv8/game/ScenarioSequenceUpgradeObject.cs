/*
 * Guides upgrading a map object: select it, open the upgrade dialog, start the upgrade, and
 * optionally finish it. The steps are built from Item and MustFinish rather than "Inputs". A named
 * item turns into "Selected_", "StartUpgrade_" and "FinishUpgrade_" names. These match the
 * prefixed tokens that ScenarioSequence.OnInput builds from semicolon data. When RestrictActions
 * is set, each step change resets the active scenario's restrictions and arrow, then allows only
 * that step's controls. Arrows on UI buttons wait until the button is visible.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.util;
using com.raldaRex.dv8.vo;



namespace com.raldaRex.dv8.game
{
    public class ScenarioSequenceUpgradeObject: ScenarioSequence
	{
		public string itemName;
		public bool restrictActions;
		public string itemAction;
		public string startUpgrade;
		public string finishUpgrade;
		public string image;
		
		public ScenarioArrow arrow;
			
		
		
		private ScenarioArrow CreateArrow(string target) {
			ScenarioArrow arrow = new ScenarioArrow();
			arrow.target = target;
			arrow.scale = 1f;
			return arrow;
		}		
	
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
			base.LoadData(data, mapData);
			
			bool mustFinish = false;
			
			if (data.ContainsKey("Item")) {
				itemName = data["Item"].ToString();
			}
			
			if (data.ContainsKey("MustFinish")) {
				mustFinish = Convert.ToBoolean(data["MustFinish"]);
			}
			
			if (data.ContainsKey("RestrictActions")) {
				restrictActions = Convert.ToBoolean(data["RestrictActions"]);
			}
			
			// An absent, empty or "Any" Item uses the generic selection and upgrade events. For
			// example, Item "Forge" gives "Selected_Forge", "StartUpgrade_Forge" and
			// "FinishUpgrade_Forge".
			if (InputIsAny(itemName)) {
				itemAction = "SelectedObject";
				startUpgrade = EventManager.START_UPGRADE;
				finishUpgrade = EventManager.UPGRADE_COMPLETE;
			}
			else {
				itemAction = "Selected_" + itemName;
				startUpgrade = "StartUpgrade_" + itemName;
				finishUpgrade = "FinishUpgrade_" + itemName;
			}

			// There are three steps, or four when MustFinish is set, in this fixed order.
			AddInput(itemAction);
			AddInput("OpenUpgradeDialog");
			AddInput(startUpgrade);
			if (mustFinish) {
				AddInput(finishUpgrade);
			}

			OnSequenceCreated();
		}

		protected override void ProcessInputs(string[] data) {
		}
		
		protected override void OnTargetChanged(string oldTarget, string newTarget) {
			BaseScenario scenario = ScenarioManager.GetActive();
			if (scenario == null) { return; }
			
			if (restrictActions) {
				scenario.RemoveRestrictions();

				if (arrow != null) {
					arrow.OnRemove();
					arrow = null;
					GameManager.UI.RemoveAllPointers();
				}
				
				bool arrowTargetsUI = false;
				if (newTarget == itemAction) {
					scenario.AllowAction(ScenarioAction.CAMERA_PAN);
					scenario.AllowAction(ScenarioAction.CAMERA_ROTATE);
					scenario.AllowAction(ScenarioAction.CAMERA_ZOOM);
					scenario.AllowAction(ScenarioAction.DESELECT_OBJECT);
					// Selection is open to any object when no specific item is named. Otherwise it
					// is limited to that item.
					if (InputIsAny(itemName)) {
						scenario.AllowAction(ScenarioAction.SINGLE_SELECT);
					}
					else {
						scenario.AllowAction(ScenarioAction.SINGLE_SELECT, itemName);
					}
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "none");
					scenario.AllowAction(ScenarioAction.SHOW_BOTTOM_BAR, itemName);
					// The first arrow targets the map object and is shown at once. The later
					// arrows target UI buttons.
					arrow = CreateArrow(itemName);
					arrow.image = "SelectPointer";
				}
				else if (newTarget == "OpenUpgradeDialog") {
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "BottomBarUpgrade");
					arrow = CreateArrow("BottomBarUpgrade");
					arrow.rotation = 180f;
					arrow.offsetY = 40f;
					arrowTargetsUI = true;
				}
				else if (newTarget == startUpgrade) {
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "UpgradeButton");
					arrow = CreateArrow("UpgradeButton");
					arrow.rotation = 180f;
					arrow.offsetY = 10f;
					arrowTargetsUI = true;
				}
				else if (newTarget == finishUpgrade) {
					scenario.AllowAction(ScenarioAction.INTERACT_WITH, "BottomBarFinishNow");
					arrow = CreateArrow("BottomBarFinishNow");
					arrow.rotation = 180f;
					arrow.offsetY = 40f;
					arrowTargetsUI = true;
				}

				if (arrow != null) {
					if (arrowTargetsUI) {
						// The callback is declared before it is assigned so it can call itself. It
						// checks visibility of the arrow's target every 0.01 seconds through a
						// Timer. It shows the arrow once the target is visible, and stops if the
						// arrow has been cleared or the map has no data.
						ReturnVoid callback = null;
						callback = delegate() {
							if (arrow != null && MapManager.HasMapData()) {
								if (arrowTargetsUI) {
									if (UIManager.IsVisible(arrow.target)) {
										arrow.OnInput(null, false);
									}
									else {
										new Timer(0.01f, 1, delegate() {
											callback();
										});
									}
								}
							}
						};
						callback();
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
			}
		}
    }
}
