/*
 * Silo placed on a player's map. On creation, its capacity and silo id come from SiloVO core data,
 * and GetCoreData later looks that core data up again by siloId. OnLoadTile reads an optional loot
 * amount and loot type from the tile data before passing the dictionary to the base class.
 */
namespace com.raldaRex.dv8.vo{
	
	using System;
	using com.raldaRex.dv8.game;
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	using System.Collections.Generic;
	
	public class PlayerSiloVO : PlayerUpgradableBuildingVO, IVOIn {
		
		public int				siloLootAmount;
		public string			siloLootType = string.Empty;
		public string			siloId;
		public int				capacityMax;
		
		public PlayerSiloVO( NewObjectVO vo, GridObjectVO coreData ):base(vo,coreData){
			SiloVO data = coreData as SiloVO;
			capacityMax = data.capacity;
			siloId 		= vo.coreId;
		}
		
		public PlayerSiloVO() { }
		
		public SiloVO GetCoreData(){
			return GameManager.GetSiloCoreData( siloId );	
		}
		
		public override void OnLoadTile( Dictionary<string,object> data, string name = null)
		{
			if( data.ContainsKey("LootAmount") )
				siloLootAmount = Convert.ToInt32( data["LootAmount"] );
			if( data.ContainsKey("LootType") )
				siloLootType = data["LootType"].ToString();
			
			base.OnLoadTile( data, name );
		}

	}
}
