/*
 * Subclass constructors build the protected ExtensionRequest, and GetRequest returns it; on a bare
 * Request it returns null.
 */
using Sfs2X.Requests;

namespace com.raldaRex.dv8.net.request 
{
	//instantiable base request class
	public class Request 
	{
		protected ExtensionRequest request;
		
		public Request() 
		{
		
		}
		
		public ExtensionRequest GetRequest()
		{
			return request;
		}		
	}
}
