using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	/// <summary>
	/// Represents the display characteristics of a player: their avatar, name, alliance, and colour.
	/// </summary>
	public class PlayerIdentityVO : VOBase, IVOIn
	{
		/// <summary>
		/// alliance is a nested record. avatarItems holds the equipped item identifiers as the
		/// server sends them.
		/// </summary>
		public string playerId;
		public string avatarId;
		public string avatarName;
		public string kingdomName;
		public AllianceDataVO alliance;
		public string colour;
		public string[] avatarItems;

		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
