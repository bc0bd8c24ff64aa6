/*
 * Builds a "transmit" request for DV8.getNewsStories, tagged with the current language.
 */
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using System.Runtime.Serialization.Formatters;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetNewsStories : Request
	{		
		public RequestGetNewsStories()
		{
		    //Build the array of arguments
		    SFSArray args = new SFSArray();
		    // Unlike most requests here, the arguments array holds a bare string, not a keyed
		    // object.
		    args.AddUtfString( game.LangManager.Language );

		    ISFSObject sendObj = new SFSObject();
		    sendObj.PutUtfString("command", "DV8.getNewsStories");
		    sendObj.PutSFSArray("arguments", args);
		    
		   	request = new ExtensionRequest("transmit", sendObj);
		}
	}
}
