using Sfs2X.Requests;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetRefreshData : Request
	{
		/// <summary>
		/// All three credentials go in a single argument object.
		/// </summary>
		public RequestGetRefreshData( string playerId, string userId, string accessToken )
		{
		    ISFSObject sendObj = new SFSObject();
		    sendObj.PutUtfString("command", "DV8.getRefreshData");
		    
			//Build the arguments array
		    SFSArray arguments = new SFSArray();
			ISFSObject argument = new SFSObject();
		    argument.PutUtfString("playerId", playerId);
			argument.PutUtfString("userId", userId);
			argument.PutUtfString("accessToken", accessToken);
		    arguments.AddSFSObject(argument);

		    sendObj.PutSFSArray("arguments", arguments);
		    
		    // Now send the request
		    request = new ExtensionRequest("transmit", sendObj);  
			// The 2nd param would be "true" for UDP	
		}
	}
}
