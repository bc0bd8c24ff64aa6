/*
 * Adds the local player as an invader of the current map, then outputs at once.
 */
using UnityEngine;

namespace com.raldaRex.dv8.game
{
    public class ScenarioStartBattle: ScenarioLogic
	{
		public override void OnInput(object data, bool passOutput) {
			MapManager.ThisMap.AddInvader(PlayerManager.GetLocalPlayerId());
			OnOutput(null);
		}
    }
}
