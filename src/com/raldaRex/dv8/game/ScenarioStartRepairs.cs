/*
 * Repairs all objects through GameManager on each input and then outputs at once. Loading only
 * defers to the base class.
 */
using UnityEngine;
using System.Collections.Generic;

using com.raldaRex.dv8.vo;



namespace com.raldaRex.dv8.game
{
    public class ScenarioStartRepairs: ScenarioLogic
	{
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData) {
			base.LoadData(data, mapData);
		}
		
		public override void OnInput(object data, bool passOutput) {
			GameManager.RepairAllObjects();
			OnOutput(null);
		}
    }
}
