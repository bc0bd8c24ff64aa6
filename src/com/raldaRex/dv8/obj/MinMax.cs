using UnityEngine;

namespace com.raldaRex.dv8.obj
{
	/// <summary>
	/// A range set in the inspector.
	/// </summary>
	[System.Serializable]
	public class MinMax
	{
		public float min;
		public float max;

		public float Clamp(float value)
		{
			return Mathf.Clamp(value, min, max);
		}
	}
}
