/*
 * Progress of one sub-task: its sub-task id, required quantity and completed value, filled through
 * the inherited PopulateFromSFObject.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerSubTaskVO : VOBase, IVOIn
	{
		
		public string			subTaskId;
		public int				quantity;
		public int				completed;
		
		public string			id;
		
		public PlayerSubTaskVO()
		{
		
		}
		
		void IVOIn.PopulateFromSFObject(ISFSObject data)
		{
		    this.PopulateFromSFObject( data );
		}
		
	}
}
