/*
 * Builds a "transmit" request for DV8.getPlayerIdFromUserId. The login details go into a single
 * object in the arguments array, together with the current LangManager language.
 */
using Sfs2X.Requests;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestGetPlayerId : Request
	{
		/// <summary>
		/// Sends only socialId plus language.
		/// </summary>
		public RequestGetPlayerId( string socialId )
		{
			ISFSObject sendObj = new SFSObject();
			sendObj.PutUtfString("command", "DV8.getPlayerIdFromUserId");

			SFSArray args = new SFSArray();
			sendObj.PutSFSArray("arguments", args);
			
			//these are the facebook Id's currently
			SFSObject loginDetail = new SFSObject();
			args.AddSFSObject( loginDetail );
			loginDetail.PutUtfString("socialId", socialId);
			loginDetail.PutUtfString("language", com.raldaRex.dv8.game.LangManager.Language);

			request = new ExtensionRequest("transmit", sendObj);
		}
		
		/// <summary>
		/// Sends userId and accessToken instead of socialId. The command is the same, so each call
		/// carries one set of login keys or the other, never both.
		/// </summary>
		public RequestGetPlayerId( string userId, string accessToken)
		{
			ISFSObject sendObj = new SFSObject();
			sendObj.PutUtfString("command", "DV8.getPlayerIdFromUserId");

			SFSArray args = new SFSArray();
			sendObj.PutSFSArray("arguments", args);
			
			SFSObject loginDetail = new SFSObject();
			args.AddSFSObject( loginDetail );
			loginDetail.PutUtfString("userId", userId);
			loginDetail.PutUtfString("accessToken", accessToken);
			loginDetail.PutUtfString("language", com.raldaRex.dv8.game.LangManager.Language);

			request = new ExtensionRequest("transmit", sendObj);
		}
	}
}
