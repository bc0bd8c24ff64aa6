/*
 * Holds one player message: the text, the player and sender ids with their social ids, the sender
 * name, read date, image url and a deleted flag. It is filled through the PopulateFromSFObject
 * inherited from VOBase.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerMessageVO : VOBase, IVOIn
	{
		public string		id;
		public string		socialRequestId;
		public string		message;
		public string		playerId;
		public string		playerSocialId;
		public string		senderId;
		public string		senderName;
		public string		senderSocialId;
		public int			readDate;
		public string		imgUrl;
		public bool			deleted;
		
		public PlayerMessageVO()
		{
		
		}
		
		void IVOIn.PopulateFromSFObject(ISFSObject data)
		{
		    this.PopulateFromSFObject( data );
		}
		
	}
}
