/*
 * Base for objects that move across a map. On creation, it copies the name and full action points
 * from TravellingObjectVO core data and zeroes the death, supply and action point timestamps.
 * OnLoadTile reads an optional "Teleport" tile flag into teleportIn before handing the data to the
 * base class.
 */
namespace com.raldaRex.dv8.vo{
	using System;
	using System.Collections.Generic;
	using com.raldaRex.dv8.util;
	using Sfs2X.Entities.Data;
	using com.raldaRex.dv8.game;
	
	public class PlayerTravellingObjectVO : PlayerGridObjectVO, IVOIn {
		
		public string				name;
		public bool					teleportIn;
		public bool					localUnit;
		public int					lastDeathTime;
		public int					actionPoints;
		public int					lastActionPointTime;
		public bool					isEncounterUnit;
		public int					lastSupplyTime;

		public PlayerTravellingObjectVO( NewObjectVO vo, GridObjectVO coreData ):base(vo, coreData){
			TravellingObjectVO core 	= coreData as TravellingObjectVO;
			name						= coreData.name;
			actionPoints				= core.maxActionPoints;
			lastDeathTime				= 0;
			lastSupplyTime				= 0;
			lastActionPointTime			= 0;
		}
		
		public PlayerTravellingObjectVO() { }
		
		public override void OnLoadTile( Dictionary<string,object> data, string name = null){
			if(data.ContainsKey("Teleport"))
				teleportIn = Convert.ToBoolean(data["Teleport"]);
			base.OnLoadTile( data, name );
		}
		
	}
}
