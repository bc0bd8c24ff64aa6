using Sfs2X.Requests;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetMapData : Request
	{		
		/// <summary>
		/// Requests map data. The server reads the map id under the key "playerMapId".
		/// </summary>
		public RequestGetMapData(string playerId, string mapId, int reason = 0) 
		{
		    ISFSObject sendObj = new SFSObject();
		    sendObj.PutUtfString("command", "DV8.getMapData");
		     
		    //Build the parameters array
		    SFSArray arguments = new SFSArray();     
			ISFSObject argument = new SFSObject();
			argument.PutInt("reason", reason);
		    argument.PutUtfString("playerId", playerId);
		    argument.PutUtfString("playerMapId", mapId);
		    arguments.AddSFSObject(argument);
	     
		    sendObj.PutSFSArray("arguments", arguments);
	     
		    // Now send the request
		    request = new ExtensionRequest("transmit", sendObj);
		    // The 2nd param would be "true" for UDP
		}
	}
}
