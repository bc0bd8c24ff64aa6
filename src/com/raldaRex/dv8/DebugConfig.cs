/*
 * Serializable BaseConfig subclass holding two boolean debug switches.
 */
namespace com.raldaRex.dv8 {
	[System.Serializable]
	public class DebugConfig : BaseConfig
	{
		public bool flashInterfaceTest;
		public bool abilityPositions;
	}
}
