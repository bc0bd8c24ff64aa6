/*
 * A player's task: its array of PlayerSubTaskVO progress records, reward-collected and new flags,
 * and a completed value. It is filled through the inherited PopulateFromSFObject.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerTaskVO : VOBase, IVOIn {
		
		public PlayerSubTaskVO[]		subTasks;
		public bool						collectedReward;
		public string					playerId;
		public string					taskId;
		public bool						newTask;
		public int						completed;
		
		public string					id;
		
		public PlayerTaskVO() {
			
		}
		
		void IVOIn.PopulateFromSFObject(ISFSObject data) {
			this.PopulateFromSFObject( data );
		}
		
	}
}
