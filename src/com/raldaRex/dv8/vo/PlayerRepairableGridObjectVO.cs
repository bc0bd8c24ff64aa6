/*
 * Grid object base that adds repair state. The core-data constructor starts the object intact with
 * a zero repair start time, while the empty constructor leaves field defaults.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.game;
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerRepairableGridObjectVO : PlayerGridObjectVO, IVOIn {
		
		public int				repairStartTime;
		public bool				isDestroyed;
		
		public PlayerRepairableGridObjectVO( NewObjectVO vo, GridObjectVO coreData ):base(vo, coreData){
			repairStartTime = 0;
			isDestroyed = false;
		}
		
		public PlayerRepairableGridObjectVO() { }
		
	}
}
