/*
 * State of one territory on the alliance map: owner, score, position, battle timers and neighbour
 * ids. IsConnectedTo answers adjacency from a list cached on first use. Clone makes a shallow copy
 * that shares that cache and the neighbour array with the original.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace com.raldaRex.dv8.vo {

public class TerritoryDataVO : VOBase, IVOIn {

	public string				id;
	public string				name;
	public int					allianceId;
	public int 					scorePoints;
	public string[]				connectedTerritories;
	public float 				xPosition;
	public float 				yPosition;
	public string				iconName;
	public bool					isBase;
	public bool					active;
	public bool					alertMode;
	public int					battleEndTime;
	public int					nextBattleTime;
	
	/// <summary>
	/// Private, so VOBase neither fills nor serializes it.
	/// </summary>
	private List<string> 		_connections;
	
	/// <summary>
	/// The cache is built once, so later changes to connectedTerritories go unseen. Example: with
	/// ["t1","t2"], IsConnectedTo("t2") is true and IsConnectedTo("t3") false.
	/// </summary>
	public bool IsConnectedTo(string id) {
		if(_connections == null) {
			_connections = new List<string>();
			foreach(string tID in connectedTerritories) _connections.Add(tID);
		}
		return _connections.Contains(id);
	}
	
	public TerritoryDataVO Clone() {
		TerritoryDataVO clone = new TerritoryDataVO();
		
		clone.id = id;
		clone.name = name;
		clone.allianceId = allianceId;
		clone.scorePoints = scorePoints;
		clone.alertMode = alertMode;
		clone.battleEndTime = battleEndTime;
		clone.nextBattleTime = nextBattleTime;
		clone.alertMode = alertMode;
		clone.isBase = isBase;
		clone.active = active;
		clone.xPosition = xPosition;
		clone.yPosition = yPosition;
		clone.connectedTerritories = connectedTerritories;
		clone._connections = _connections;
		
		return clone;
	}


	void IVOIn.PopulateFromSFObject( Sfs2X.Entities.Data.ISFSObject data ) {
		PopulateFromSFObject( data );
	}

}
}
