using UnityEngine;

public class PositionMarker : CachedMB
{
	void Start ()
	{
		// Puts the marker on layer 8 so it can be filtered by layer masks.
		gameObject.layer = 8;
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
