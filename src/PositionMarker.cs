/*
 * Moves its object onto the MAP_AREA layer at Start. Its other message handlers are empty.
 */
using UnityEngine;
using com.raldaRex.dv8;

public class PositionMarker : CachedMB
{
	void Start ()
	{
		gameObject.layer = GridLayers.MAP_AREA;
	}
	
	void OnDestroy ()
	{
		
	}
	
	void OnSpawned ()
	{
		
	}
	
	void OnDespawned ()
	{
	
	}
}
