using Sfs2X.Requests;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetMatchId : Request
	{		
		/// <summary>
		/// Same payload as RequestGetMapData, but it calls "DV8.getMapDataId" and so returns the id
		/// rather than the map.
		/// </summary>
		public RequestGetMatchId(string playerId, string mapId, int reason = 0)
		{    
		    ISFSObject sendObj = new SFSObject();
		    sendObj.PutUtfString("command", "DV8.getMapDataId");
		     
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
