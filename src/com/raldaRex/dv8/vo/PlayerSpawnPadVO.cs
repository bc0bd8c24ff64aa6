/*
 * Spawn pad placed on a player's map. On creation, spawnpadId takes the core id and capacityMax
 * the SpawnPadVO maximum, while the spawn unit, active state, spawn type and deploy flag keep
 * their defaults.
 */
namespace com.raldaRex.dv8.vo{
	using com.raldaRex.dv8.game;
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	
	public class PlayerSpawnPadVO : PlayerUpgradableBuildingVO, IVOIn {
		
		public string				spawnpadId;
		public string				spawnUnitId;	
		public bool					isActive;
		public int					spawnType;
		public int					capacityMax;
		public bool					awaitingDeploy;	
		
		public PlayerSpawnPadVO( NewObjectVO vo, GridObjectVO coreData ):base(vo,coreData){
			spawnpadId = vo.coreId;
			capacityMax = (coreData as SpawnPadVO).maxCapacity;
		}
		
		public PlayerSpawnPadVO() { }

	}
}
