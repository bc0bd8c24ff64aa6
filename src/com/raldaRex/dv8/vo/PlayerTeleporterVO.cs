/*
 * Teleporter placed on a player's map. On creation, teleporterId comes from the core id and
 * capacityMax from the TeleporterVO data, and lastTeleportTime is reset to 0. GetCoreData looks
 * the core data up again by teleporterId.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.game;
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerTeleporterVO : PlayerUpgradableBuildingVO, IVOIn {
		
		public string				teleporterId;
		public int					lastTeleportTime;
		public int					capacityMax;
		
		public PlayerTeleporterVO( NewObjectVO vo, GridObjectVO coreData ):base(vo,coreData){
			TeleporterVO data = coreData as TeleporterVO;
			lastTeleportTime = 0;
			teleporterId = vo.coreId;
			capacityMax = data.maxCapacity;
		}

		public PlayerTeleporterVO() { }
		
		public TeleporterVO GetCoreData(){
			return GameManager.GetTeleporterCoreData( teleporterId );	
		}
	}
}
