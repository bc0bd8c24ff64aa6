using UnityEngine;

using com.raldaRex.dv8.util;

// Flickers a Light between a given minimum / maximum range, at given intervals

namespace com.raldaRex.dv8.util 
{
	public class LightFlicker : CachedMB
	{
		protected Light lightSource;
		
		public float minimum = 0.0f;	//minimum light value
		public float maximum = 1.0f;	//maximum light value
		
		public float flickerRate = 0.1f;	//how much time in seconds to wait between flickering the light on/off
		private float flickerTimer;			//time to flicker when timer over rate value
		
		void Start ()
		{
			lightSource = gameObject.GetComponent("Light") as Light;
		}
		
		void Update ()
		{
			flickerTimer += Time.deltaTime;
			
			if (flickerTimer >= flickerRate)
			{
				flickerTimer = 0;
				// Random.Range on floats returns a value between minimum and maximum inclusive.
				lightSource.intensity = Random.Range (minimum, maximum);
			}
		}
	}
}
