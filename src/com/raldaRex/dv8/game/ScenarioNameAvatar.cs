using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.game
{
	// Maps passed the skirmish stage, trigger the name avatar dialog to appear prior to the map starting
	public class ScenarioNameAvatar : ScenarioEventLogic
	{
		public override void OnInput(object data, bool passOutput)
		{
			GameManager.UI.OpenNameAvatarDialog();

			// passOutput decides whether the incoming data is forwarded or dropped.
			if(passOutput)
			{
				OnOutput(data);
			}
			else
			{
				OnOutput(null);
			}
		}
	}
}
