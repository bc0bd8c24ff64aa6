/*
 * Serializable on/off switches for four services; only populationService defaults to on.
 */
namespace com.raldaRex.dv8 {
	[System.Serializable]
	public class ServiceConfig : BaseConfig
	{
		public bool abilityService = false;
		public bool territoryControlService = false;
		public bool clanService = false;
		public bool populationService = true;
	}
}
