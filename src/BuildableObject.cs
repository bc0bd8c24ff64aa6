/*
 * Adds a timed build phase to an upgradable grid object. StartBuild stamps buildStartTime and
 * increments the global building count. While the stamp is nonzero the object counts as building
 * and cannot upgrade, and BuildableThink, run each update, keeps a time-progress bar current. When
 * the build time runs out, it requests completion and calls FinishBuild. CancelBuild and
 * FinishBuild clear the stamp; CancelBuild always decrements the count, and FinishBuild does so
 * only for the local player.
 */
using System;
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.vo;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.net;
using com.raldaRex.dv8.util;

public class BuildableObject : UpgradableObject {
    [Header("Buildable Settings")]
	public StateStruct buildState;

	public PlayerBuildableGridObjectVO PlayerBuild {
		get { return PlayerData as PlayerBuildableGridObjectVO; }
	}

	public BuildableGridObjectVO CoreBuild {
		get { return CoreData as BuildableGridObjectVO; }
	}

	public void ShowBuildState() {
		switch(buildingState) {
			case BuildingState.Completed:
				completedState.Show(this);
				break;
		}
	}

	/// <summary>
	/// Null or non-buildable objects count as not building.
	/// </summary>
	public static bool IsObjectBuilding(GridObject gridObject) {
		BuildableObject buildGO = gridObject as BuildableObject;
		return buildGO != null && buildGO.IsBuilding();
	}

	protected override bool OnCanUpgrade() {
		if (IsBuilding()) {
			return false;
		}
		return base.OnCanUpgrade();
	}

	/// <summary>
	/// A new purchase starts at the core full health.
	/// </summary>
	public override void OnPurchased() {
		PlayerBuild.health = CoreBuild.maxHealth;
	    base.OnPurchased();
	}

	public override void OnShowState(BuildingState state) {
		switch(state) {
			case BuildingState.Completed:
				completedState.Show(this);
				break;
		}
		base.OnShowState(state);
	}

	/// <summary>
	/// A build still in progress at load is added to the global building count.
	/// </summary>
	protected override void OnInitialise() {
		if(IsBuilding()) {
			GameManager.AddBuildingCount(1);
		}
		base.OnInitialise();
	}

	public override void OnUpdate() {
		BuildableThink();
		base.OnUpdate();
	}

	public string GetResourceType() {
		return CoreBuild.buildResource;
	}

	public int GetResourceAmount() {
		return CoreBuild.buildResourceQuantity;
	}

	public void StartBuild() {
		if(PlayerBuild.buildStartTime == 0) { //We don't want to overwrite the start time if it was already building
			if(!CanBuild()) {
				return; //Conditions not met to start
			}
			PlayerBuild.buildStartTime = GameManager.GetTime();
			GameManager.AddBuildingCount(1);
			ShowHealthBar(false, false);
			ScenarioEvent("StartBuild");
		}
	}

	/// <summary>
	/// Instant-finish price from GameUtil.ScaleCost, using the build-now rate, start time and total
	/// build time.
	/// </summary>
	public int BuildCost() {
		return GameUtil.ScaleCost(CoreBuild.buildNowRate, PlayerBuild.buildStartTime, MaxBuildTime());
	}

	public void CancelBuild() {
		GameManager.AddBuildingCount(-1);
		PlayerBuild.buildStartTime = 0;
		AddFloatText(L.S("buildCancelled"), Color.red, 2f);
		RemoveTimeProgress();
		ShowHealthBar(true, false);
	}

	public void FinishBuild() {
		if(!IsBuilding()) { return; }
		PlayerBuild.buildStartTime = 0;
		PlayerBuild.isBuilt = true;
		OnBuildComplete();
		SetConstructCompletion(0);
				
		if(IsLocalPlayers()) {
			AddFloatText(L.S("buildComplete"), Color.green, 2f);
			GameManager.UpdateDependencyLevel(this);
			GameManager.AddBuildingCount(-1);
			ShowHealthBar(true, false);
            RemoveTimeProgress();
			ScenarioEvent("FinishBuild");
			if(IsSelected()) {
				ShowBottomBar();
			}
		}
	}

	public bool CanBuild() {
		// Building is allowed whenever the structure is not already under construction.
		return !IsBuilding();
	}

	/// <summary>
	/// Always false until initialised, whatever buildStartTime holds.
	/// </summary>
	public bool IsBuilding() {
		return initialised && PlayerBuild.buildStartTime > 0;
	}

	/// <summary>
	/// Time left, clamped at zero: a start at 500 with build time 120 finishes at 620, so at time
	/// 600 this returns 20.
	/// </summary>
	public int BuildTime() {
		int buildFinishTimestamp = PlayerBuild.buildStartTime + MaxBuildTime();
		var time = Math.Max(buildFinishTimestamp - GameManager.GetTime(), 0);
		return time;
	}

	public int MaxBuildTime() {
		return CoreBuild.buildTime;
	}

	protected virtual void OnBuildComplete() {
		SetState(BuildingState.Completed);
	}

	/// <summary>
	/// Once time runs out, completion is requested from ActionManager and applied locally straight
	/// away.
	/// </summary>
	protected void BuildableThink() {
		if(CoreData == null) { return; }

		if(IsBuilding()) {
			int timeToBuild = CoreBuild.buildTime;
			int buildStartTime = PlayerBuild.buildStartTime;
			int time = GameManager.GetTime();		
			int finishTimeLeft = buildStartTime + timeToBuild - time;

			if(!GameManager.UI.IsTimeProgressValid(this)) {
				CreateTimeProgress(TimeProgressType.BUILD);
			}

			if(finishTimeLeft > 0) {
				SetTimeProgress(timeToBuild, finishTimeLeft);
			} else {
				ActionManager.DoRequestCompleteBuild(this, 0, false);
				FinishBuild();
			}
		}
	}
}
