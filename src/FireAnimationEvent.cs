/*
 * Forwards animation events to the parent GridObject's projectile handlers.
 */
using UnityEngine;

public class FireAnimationEvent : CachedMB
{	
	public enum FireAnimationType {
		PROJECTILE_SHOT,
		PROJECTILE_FINISH
	}
	
	public GridObject gridObject;
	
	public void SendAnimationEvent(FireAnimationType type) {
		if (gridObject == null) {
			// The parent is looked up only when none was assigned, and the result is kept.
			gridObject = gameObject.GetComponentInParent<GridObject>();
		}
		
		if (gridObject != null) {
			if (type == FireAnimationType.PROJECTILE_SHOT) {
				// Invoke with zero delay calls the named method by string.
				gridObject.Invoke("OnProjectileShot", 0);
			} else if(type == FireAnimationType.PROJECTILE_FINISH) {
				gridObject.Invoke("OnProjectileFinish", 0);
			}
		}
	}
}
