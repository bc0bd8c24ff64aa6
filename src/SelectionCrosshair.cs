/*
 * A component whose Start is empty, so it adds no behaviour beyond its CachedMB base.
 */
using UnityEngine;

using com.raldaRex.dv8.util;


public class SelectionCrosshair : CachedMB
{
	void Start ()
	{
		
	}

}
