/*
 * Pairs a player id with a palette colour, filled from a SmartFox object.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	public class PlayerColourVO : VOBase, IVOIn 
	{
		public string playerId;
		public string paletteColor;
		
		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
