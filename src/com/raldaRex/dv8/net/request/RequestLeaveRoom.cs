/*
 * Builds a "base.leave" extension request with an empty parameter object; it needs no input.
 */
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using System.Runtime.Serialization.Formatters;

namespace com.raldaRex.dv8.net.request
{
	public class RequestLeaveRoom : Request
	{		
		public RequestLeaveRoom()
		{
		    ISFSObject sendObj = new SFSObject();
		    
		    request = new ExtensionRequest("base.leave", sendObj);
		}
	}
}
