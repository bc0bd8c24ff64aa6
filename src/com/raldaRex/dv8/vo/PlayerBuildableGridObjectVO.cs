/*
 * Repairable grid object with build state; a new one starts unbuilt, and buildStartTime is taken
 * from the new-object timestamp.
 */
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.vo
{
	public class PlayerBuildableGridObjectVO : PlayerRepairableGridObjectVO, IVOIn
	{
		public int buildStartTime;
		public bool isBuilt;

		public PlayerBuildableGridObjectVO(NewObjectVO vo, GridObjectVO coreData) : base(vo, coreData) 
		{
			this.buildStartTime = vo.timeStamp;
			this.isBuilt = false;
		}
		
		public PlayerBuildableGridObjectVO() 
		{}
	}
}
