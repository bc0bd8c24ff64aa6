/*
 * Serializable BaseConfig with four integer stage thresholds, editable per field.
 */
namespace com.raldaRex.dv8 {
	[System.Serializable]
	public class LatencyConfig : BaseConfig
	{
		public int stageFour = 650;
		public int stageThree = 500;
		public int stageTwo = 101;
		public int stageOne = 41;
	}
}
