/*
 * Scenario logic node that makes one grid object attack another, both given by unique id, and
 * adjusts that next shot. OnInput resolves both ids through MapManager and requires the attacker
 * to be a UnitObject. It then asks ActionManager for the attack and, when the request is accepted,
 * sets the attacker's next damage scale and whether the shot may miss.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using com.raldaRex.dv8.manager;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	public class ScenarioAttackUnit : ScenarioLogic
	{
		public string attackerUniqueId;
		public string targetUniqueId;
        public float damageScale = 1;
        public bool canShotMiss = true;

		public ScenarioAttackUnit (){}

		/// <summary>
		/// Its own keys are read before base.LoadData; damageScale defaults to 1 and canShotMiss to
		/// true when the keys are absent.
		/// </summary>
		public override void LoadData(Dictionary<string,object> data, PlayerMapDataVO mapData){
			if(data.ContainsKey("AttackerUniqueId")){
				attackerUniqueId= data["AttackerUniqueId"].ToString();
			}
			if(data.ContainsKey("TargetUniqueId")){
				targetUniqueId = data["TargetUniqueId"].ToString();
			}
            if (data.ContainsKey("DamageScale")) {
                damageScale = Convert.ToSingle(data["DamageScale"]);
            }
            if (data.ContainsKey("CanShotMiss")) {
                canShotMiss = Convert.ToBoolean(data["CanShotMiss"]);
            }

			base.LoadData(data, mapData);
		}
		
		public override void OnInput(object data, bool passOutput){
			
			GridObject attacker = MapManager.GetGridObjectByUniqueId(attackerUniqueId);
			GridObject target = MapManager.GetGridObjectByUniqueId(targetUniqueId);
            
			// A missing attacker, a missing target or a non-unit attacker returns without
			// OnOutput, so nothing downstream fires. A refused attack still outputs null.
			if(attacker == null || target == null){
				return;
			}
            
            UnitObject attackerU = attacker as UnitObject;
            if (attackerU == null) return;


            if (ActionManager.DoRequestAttackObject(attacker, target, true, false)) {
                
                attackerU.SetNextDamageScale(damageScale);
                attackerU.SetNextShotCanMiss(canShotMiss);
            }

			OnOutput(null);
		}

		
	}
}
