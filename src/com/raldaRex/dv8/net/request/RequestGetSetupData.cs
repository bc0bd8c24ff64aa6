/*
 * Builds a "transmit" request for DV8.getSetupData whose arguments array holds only the social id
 * string, with no keys or other fields.
 */
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using System.Runtime.Serialization.Formatters;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetSetupData : Request
	{		
		public RequestGetSetupData(string socialId)
		{
		    ISFSObject sendObj = new SFSObject();
		    SFSArray args = new SFSArray();
			
			sendObj.PutUtfString("command", "DV8.getSetupData");
			args.AddUtfString( socialId );
			sendObj.PutSFSArray("arguments", args);	

		    // Now send the request
		    request = new ExtensionRequest("transmit", sendObj);
		}
	}
}
