/*
 * Starts a camera shake whenever shakeNow is set.
 */
using UnityEngine;
using com.raldaRex.dv8.game;

namespace com.raldaRex.dv8.util
{
	public class CameraShaker : CachedMB
	{
		public Vector3 magnitude;
		public float duration;
		public float decay = 1f;
		public bool shakeNow;
		
		void Update ()
		{
			if(shakeNow) {				
				GameManager.Camera.Shake(duration, magnitude, decay);
				// Clearing the flag makes each request shake once.
				shakeNow = false;
			} 
		}
	}
}
