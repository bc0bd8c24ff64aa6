/*
 * Encounter state from a SmartFox object: the ids of removed units and the times until the
 * encounter starts and ends.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	public class PlayerEncounterVO : VOBase, IVOIn
	{
		public string[] unitsRemoved;
		public int timeTillStart;
		public int timeTillEnd;

		void IVOIn.PopulateFromSFObject(ISFSObject data) 
		{
			this.PopulateFromSFObject(data);
		}
	}
}
