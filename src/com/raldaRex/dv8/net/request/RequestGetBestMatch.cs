/*
 * Builds a "transmit" request for DV8.getMatchedMapIdMobile. It sends one argument object with the
 * player id and, when set, the alliance and defend-ally options.
 */
using Sfs2X.Requests;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetBestMatch : Request
	{		
		public RequestGetBestMatch (string playerId, int allianceId = 0, bool defendAlly = false)
		{
			ISFSObject sendObj = new SFSObject();
			sendObj.PutUtfString("command", "DV8.getMatchedMapIdMobile");

			//Build the parameters array
			SFSArray arguments = new SFSArray();
			ISFSObject argument = new SFSObject();
			argument.PutUtfString("playerId", playerId);
			// Zero means no alliance, so the key is left out. A nonzero id is sent as a string,
			// not an int.
			if (allianceId != 0)
			{
				argument.PutUtfString("allianceId", allianceId.ToString());
			}

			// The flag is sent only when true, so the server never receives an explicit false.
			if (defendAlly)
			{
				argument.PutBool("defendAlly", defendAlly);
			}

			arguments.AddSFSObject( argument );

			sendObj.PutSFSArray("arguments", arguments );

			// Now send the request
			request = new ExtensionRequest("transmit", sendObj);
			// The 2nd param would be "true" for UDP
		}
	}
}
