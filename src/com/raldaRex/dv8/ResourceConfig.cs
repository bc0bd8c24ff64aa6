/*
 * Serializable resource display settings: a color per resource, a label color, and lerping
 * switches with a duration.
 */
using UnityEngine;

namespace com.raldaRex.dv8
{
	[System.Serializable]
	public class ResourceConfig : BaseConfig
	{
		public bool negativeLerping;
		public bool showInDialogs;
		public Color cashColor = Color.cyan;
		public Color coinsColor = Color.yellow;
		/// <summary>
		/// HexToColor is evaluated each time a ResourceConfig is constructed, giving the default
		/// colors.
		/// </summary>
		public Color xpColor = util.GameUtil.HexToColor("6EF082");
		public Color infamyColor = util.GameUtil.HexToColor("FFC05C");
		public Color hardwareColor = util.GameUtil.HexToColor("E3E3E3");
		public Color powerColor = util.GameUtil.HexToColor("7BF76D");
		public Color ammoColor = util.GameUtil.HexToColor("E0A34C");

		public Color infamyLabelColor = Color.yellow;

		public bool enableLerping = true;
		public float lerpDuration = 1.5f;
		public bool lootLerping = true;
	}
}
