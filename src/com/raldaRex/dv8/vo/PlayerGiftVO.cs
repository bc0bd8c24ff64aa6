using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	/// <summary>
	/// Represents a gift of a PlayerResource that was received by a given player
	/// </summary>
	public class PlayerGiftVO : VOBase, IVOIn
	{
		/// <summary>
		/// This holds a gift record. The sender and receiver are kept both by game id and by social
		/// id, along with what was given and whether it was accepted.
		/// </summary>
		public string id;
		public string giftId;
		public string socialRequestId;

		public string playerId;
		public string playerSocialId;
		public string senderId;
		public string senderSocialId;
		public string senderName;
		
		public string objectType;
		public string objectId;
		public string objectPlayerId;
		public int objectQuantity;
		public bool accepted;

		public string imgUrl;

		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
