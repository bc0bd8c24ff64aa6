/*
 * Terrain tile on a player's map that records its core terrain id when created from core data.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerTerrainVO : PlayerGridObjectVO, IVOIn {
			
		public string			terrainId;
		
		public PlayerTerrainVO( NewObjectVO vo, GridObjectVO coreData ):base(vo,coreData){
			terrainId 	= vo.coreId;
		}
		
		public PlayerTerrainVO() { }
		
	}
}
