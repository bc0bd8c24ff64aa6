/*
 * A component that holds only one public string, stackData, and has no behaviour.
 */
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.util;

public class TweenDebugInfo : CachedMB 
{
	public string stackData;
}
