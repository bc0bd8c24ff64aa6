using UnityEngine;

/// <summary>
/// Values handed to a spawned effect about where it hits and where the shot started.
/// </summary>
public class EffectParameters : CachedMB {

	[HideInInspector]
	public Vector3 position;				// used for snowballs MUZZLE where the hit happens

	[HideInInspector]
	public Vector3 origin;					// the avatar.muzzle where the bullet starts, might not be the same as the position of the projectile!

	[HideInInspector]
	public object data;

}
