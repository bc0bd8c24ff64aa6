/*
 * Stores a pool name and reports its own destruction to SimplePool.HardDestroy.
 */
using UnityEngine;
using com.raldaRex.dv8.util;

public class SimplePoolData : CachedMB 
{
	public string poolName;

	public void OnDestroy()
	{
		SimplePool.HardDestroy( gameObject, this );
	}
}
