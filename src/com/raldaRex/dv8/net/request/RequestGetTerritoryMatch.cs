using Sfs2X.Requests;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetTerritoryMatch : Request
	{		
		public RequestGetTerritoryMatch(string playerId, bool isDefending)
		{
			ISFSObject sendObj = new SFSObject();
			sendObj.PutUtfString("command", "DV8.getMatchedTerritory");
			
			//Build the parameters array
			SFSArray arguments = new SFSArray();
			ISFSObject argument = new SFSObject();
			argument.PutUtfString("playerId", playerId);
			// The flag is sent as int 1 or 0, not as a bool.
			argument.PutInt("isDefending", isDefending ? 1 : 0);
			
			arguments.AddSFSObject( argument );
			
			sendObj.PutSFSArray("arguments", arguments );
			
			// Now send the request
			request = new ExtensionRequest("transmit", sendObj);
			// The 2nd param would be "true" for UDP
		}
	}
}
