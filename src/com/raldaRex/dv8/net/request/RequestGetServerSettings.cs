/*
 * Builds a "transmit" request for DV8.getServerSettings. Its arguments array carries the single
 * integer 1 instead of a keyed object.
 */
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using System.Runtime.Serialization.Formatters;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetServerSettings : Request
	{		
		public RequestGetServerSettings()
		{
		    ISFSObject sendObj = new SFSObject();
		    SFSArray args = new SFSArray();
			args.AddInt( 1 );
			
			sendObj.PutUtfString("command", "DV8.getServerSettings");
			sendObj.PutSFSArray("arguments", args);	

		    // Now send the request
		    request = new ExtensionRequest("transmit", sendObj);
		}
	}
}
