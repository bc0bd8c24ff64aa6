/*
 * Scenario logic node that passes a signal only when the input's text equals compareTo exactly,
 * case-sensitively; null input never matches.
 */
using System.Collections.Generic;

using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	public class ScenarioEvaluate : ScenarioLogic
	{
		public string compareTo = string.Empty;
		
		public ScenarioEvaluate ()
		{
		}
		
		public override void LoadData(Dictionary<string, object> data, PlayerMapDataVO mapData){
			base.LoadData(data, mapData);
			if(data.ContainsKey("CompareTo")){
				compareTo = data["CompareTo"].ToString();
			}
		}
		
		public override void OnInput (object data, bool passOutput)
		{
			if(data != null && data.ToString() == compareTo.ToString()){
				OnOutput(null);
			}
		}
	}
}
