/*
 * Enum of four invasion end types; the zero default is Timeout.
 */
namespace com.raldaRex.dv8 {
	public enum InvasionEndType
	{
		Timeout,
		Disconnected,
		MissionComplete,
		Recall
	}
}
