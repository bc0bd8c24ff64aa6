/*
 * Pairs a player id with the time its setup data was last updated.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	public class PlayerIdVO : VOBase, IVOIn
	{
		public string playerId;
		public int setupDataLastUpdate;
		
		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
