/*
 * Builds a "transmit" request for DV8.getTimeData that wraps the TimeSyncVO's sent value and the
 * credentials in one command object. vo must not be null, because both vo.sent and vo.GetType are
 * read.
 */
using Sfs2X.Requests;
using Sfs2X.Entities.Data;

namespace com.raldaRex.dv8.net.request
{
	public class RequestGetTimeData : Request
	{		
		public RequestGetTimeData( com.raldaRex.dv8.vo.TimeSyncVO vo, string playerId, string userId, string accessToken, string mapId = null)
		{
			ISFSObject sendObj = new SFSObject();
			sendObj.PutUtfString("command", "DV8.getTimeData");

			SFSArray commands = new SFSArray();

			//And here is the command they are sending
			ISFSObject command = new SFSObject();
			ISFSObject argument = new SFSObject();
			argument.PutInt( "sent", vo.sent );
			argument.PutUtfString( "playerId", playerId );
			argument.PutUtfString( "userId", userId );
			argument.PutUtfString( "accessToken", accessToken );

			if( !string.IsNullOrEmpty( mapId ) )
			{
				argument.PutUtfString( "mapId", mapId );
			}

			// The argument object sits under an empty-string key. Next to it, "type" holds the
			// VO's runtime type name, for example "com.raldaRex.dv8.vo.TimeSyncVO", or a
			// subclass's full name.
			command.PutSFSObject( string.Empty, argument );
			command.PutUtfString( "type", vo.GetType().ToString() );
			commands.AddSFSObject( command );

			sendObj.PutSFSArray("arguments", commands);

			request = new ExtensionRequest("transmit", sendObj);
		}
	}
}
