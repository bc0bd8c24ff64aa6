using Sfs2X.Requests;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetTerritoryId : Request
	{		
		/// <summary>
		/// Resolves an alliance territory id to a map id.
		/// </summary>
		public RequestGetTerritoryId(
			string playerId,
			string allianceTerritoryId)
		{
		    ISFSObject sendObj = new SFSObject();
		    sendObj.PutUtfString("command", "DV8.getTerritoryMapId");
		     
		    //Build the parameters array
		    SFSArray arguments = new SFSArray();     
			ISFSObject argument = new SFSObject();
		    argument.PutUtfString("playerId", playerId);
		    argument.PutUtfString("allianceTerritoryId", allianceTerritoryId);
		    arguments.AddSFSObject(argument);
	     
		    sendObj.PutSFSArray("arguments", arguments);
	     
		    // Now send the request
		    request = new ExtensionRequest("transmit", sendObj);
		    // The 2nd param would be "true" for UDP
		}
	}
}
