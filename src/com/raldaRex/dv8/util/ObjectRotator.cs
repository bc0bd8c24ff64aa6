using UnityEngine;

using com.raldaRex.dv8.util;

// Rotates an object at a specified rate in X, Y, and Z axis

namespace com.raldaRex.dv8.util
{
	public class ObjectRotator : CachedMB 
	{
		public float speedX = 0.0f;
		public float speedY = 0.0f;
		public float speedZ = 0.0f;
		
		void Update ()
		{
            float dt = Time.deltaTime;
			// Speeds are in degrees per second on each axis, scaled by frame time so the rotation
			// rate does not depend on frame rate.
			transform.Rotate(speedX * dt, speedY * dt, speedZ * dt);
		}
	}
}
