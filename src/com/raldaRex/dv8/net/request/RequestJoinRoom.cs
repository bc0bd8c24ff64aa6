/*
 * Builds a "base.join" request that holds only playerMapId, as an int. Convert.ToInt32 throws on
 * non-numeric text such as "12a" and turns null into 0.
 */
using System;
using Sfs2X.Requests;
using Sfs2X.Entities.Data;
using System.Runtime.Serialization.Formatters;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.net.request 
{
	public class RequestJoinRoom : Request
	{		
		public RequestJoinRoom(string playerId, string playerMapId)
		{
		    ISFSObject sendObj = new SFSObject();
		    sendObj.PutInt("playerMapId", Convert.ToInt32(playerMapId));

		    request = new ExtensionRequest("base.join", sendObj);
		}
	}
}
