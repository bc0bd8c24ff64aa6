/*
 * Repairable trap whose useState starts at the TrapVO's numUses on creation, with trapId taken
 * from the core id. GetCoreData looks the core data up by trapId.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.game;
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerTrapVO : PlayerRepairableGridObjectVO, IVOIn {
		
		public string				trapId;
		public int					useState;
		
		public PlayerTrapVO( NewObjectVO vo, GridObjectVO coreData ):base(vo,coreData){
			TrapVO data = coreData as TrapVO;
			useState 	= data.numUses;
			trapId 		= vo.coreId;
		}
		
		public PlayerTrapVO() { }
		
		public TrapVO GetCoreData(){
			return GameManager.GetTrapCoreData( trapId );	
		}
	}
}
