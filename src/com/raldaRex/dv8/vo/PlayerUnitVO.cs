/*
 * Represents one player-owned unit: its training state, ammo, health, level and the combat tuning
 * scalars. A unit is built either from a new-object record plus its core UnitVO, or from tile data
 * through OnLoadTile. FinishTraining marks training complete and reports it to tasks, scenario
 * events and achievements. Core data is fetched by unitId through GameManager, so unitId and level
 * must be set before training or cost methods run. The scalar fields start at 1.0, angle at -1 and
 * canMiss at true, and they keep those values unless tile data overrides them.
 */
using System.Collections.Generic;

using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using UnityEngine;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

namespace com.raldaRex.dv8.vo
{
public class PlayerUnitVO : PlayerTravellingObjectVO, IVOIn
{
	public int lastTeleportTime;
	public int terminatorMode;

	public string paletteColor;
	public int trainingLevel;
	public int trainingStartTime;
	public int readyToUse;
	public bool ignoreCover;
	public bool onPatrol;

	public string unitId;
	public int level;
	public int ammo;

	public int mode;
	public string unitLevelId;

	public float damageScale = 1.0f;
	public float autoMoveScalar = 1.0f;
	public float findTargetScalar = 1.0f;
	public float calculationTimeScalar = 1.0f;
	public float attackSpeedScalar = 1.0f;
	public float angle = -1.0f;
	public bool  canMiss = true;
	public bool  awaitingDeploy;

	/// <summary>
	/// A unit created ready to use starts at trainingLevel 1, otherwise at 0. Ammo starts at the
	/// core unit's level quantity. Health comes from the matching unit level and is left unchanged
	/// when no level record exists.
	/// </summary>
	public PlayerUnitVO(NewObjectVO vo, GridObjectVO coreData)
		: base(vo, coreData)
	{
		UnitVO uvo = coreData as UnitVO;
		trainingStartTime = 0;
		trainingLevel = vo.readyToUse ? 1 : 0;
		paletteColor = "30,0,0";
		onPatrol = false;

		unitId = vo.coreId;
		level = vo.level;
		ammo = uvo.LevelData.ammoQuantity; // start with full ammo

		UnitLevelVO lvo = GameManager.GetUnitLevelVO(unitId, level);
		if (lvo != null)
		{
			health = lvo.maxHealth;
		}
	}

	public PlayerUnitVO()
	{}

	/// <summary>
	/// Returns early, changing nothing, when the unit's core data cannot be found.
	/// </summary>
	public void FinishTraining()
	{
		UnitVO unitVO = GameManager.GetUnitCoreData(unitId);
		if (unitVO == null)
		{
			return;
		}

		// Task progress is checked first. After that the training fields are reset, then health is
		// set, then the scenario event and the achievement fire, in that order.
		TaskManager.CheckTasks(new TaskInfo
        {
            targetName = unitVO.name, targetType = unitVO.type(), actionType = "trainComplete"
        });

		trainingStartTime = 0;
		trainingLevel = 1;
		// Prefers the per-level max health and falls back to the core unit's max health when no
		// level record matches.
		UnitLevelVO unitLevelVO = GameManager.GetUnitLevelVO(unitId, level);
		if (unitLevelVO != null)
		{
			health = unitLevelVO.maxHealth;
		}
		else
		{
			health = unitVO.maxHealth;
		}
		EventManager.OnScenarioEvent(EventManager.UNIT_TRAINED, this);
		TaskManager.CheckAchievement("trainunit", 1, "unit", unitId);
	}

	/// <summary>
	/// Scales the core level's train-now cost by how far training has run, using trainingStartTime
	/// and the level's trainingTime.
	/// </summary>
	public int RushTrainCost()
	{
		UnitVO vo	 = GetCoreData();
		UnitVO level = vo.LevelData;
		return GameUtil.ScaleCost(level.trainNowCost, trainingStartTime, level.trainingTime);
	}

	public virtual UnitVO GetCoreData()
	{
		return GameManager.GetUnitCoreData(unitId);
	}

	public virtual string GetCoreId()
	{
		return unitId;
	}

	/// <summary>
	/// Two units match only when playerId, unitId and id are all equal.
	/// </summary>
	public bool SameAs(PlayerUnitVO other)
	{
		if (playerId == other.playerId && unitId == other.unitId && id == other.id)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Reads optional tile keys into this unit before the base class loads the rest. A missing Mode
	/// falls back to sentry, and the other missing keys keep the values already on the field.
	/// </summary>
	public override void OnLoadTile(Dictionary<string, object> data, string name = null)
	{
		if(data.ContainsKey("Mode"))
			terminatorMode = System.Convert.ToInt32(data["Mode"]);
		else
			terminatorMode = TerminatorMode.SENTRY;

		if(data.ContainsKey("MoveDelay"))
			autoMoveScalar = System.Convert.ToSingle(data["MoveDelay"]);

		if(data.ContainsKey("Angle"))
		{
			string strAng = data["Angle"].ToString();
			// An Angle of "30,90" picks a random angle between 30 and 90. A single value such as
			// "45" is used as is.
			string[] angs = strAng.Split(new char[]{','});

			if(angs.Length > 1)
			{
				// randomise the angle!
				float a = System.Convert.ToSingle(angs[0]);
				float b = System.Convert.ToSingle(angs[1]);

				angle = GameUtil.GetRandom(a, b);
			}
			else
			{
				angle = System.Convert.ToSingle(angs[0]);
			}

		}

		if(data.ContainsKey("TargetDelay"))
			findTargetScalar = System.Convert.ToSingle(data["TargetDelay"]);

		if(data.ContainsKey("AttackDelay"))
			attackSpeedScalar = System.Convert.ToSingle(data["AttackDelay"]);

		if(data.ContainsKey("CalculateDelay"))
			calculationTimeScalar = System.Convert.ToSingle(data["CalculateDelay"]);

		// An explicit UnitLevel always wins. Without one, a level of 0 is raised to 1, and any
		// other existing level is kept.
		if(data.ContainsKey("UnitLevel"))
			level = System.Convert.ToInt32(data["UnitLevel"]);
		else if(level == 0)
			level = 1; // always a minimum of one

		if (data.ContainsKey("DamageScale"))
			damageScale = System.Convert.ToSingle(data["DamageScale"]);

		// localUnit is assigned after the base call, so it is true whatever the base load did.
		base.OnLoadTile(data, name);
		localUnit = true;

		if(data.ContainsKey("IgnoreCover"))
			ignoreCover = System.Convert.ToBoolean(data["IgnoreCover"]);

		// With no CanMiss key, the unit can miss unless the game is in the walkthrough and the
		// unit belongs to the local player.
		if(data.ContainsKey("CanMiss"))
			canMiss = System.Convert.ToBoolean(data["CanMiss"]);
		else
			canMiss = !GameManager.IsInWalkthrough() || !PlayerManager.IsLocalPlayer(playerId);
	}
}
}
