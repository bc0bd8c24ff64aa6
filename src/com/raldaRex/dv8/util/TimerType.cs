/*
 * Enum of four timer modes; FIXED is zero and therefore the default.
 */
namespace com.raldaRex.dv8.util {
	public enum TimerType {
		FIXED,
		SMOOTH,
		SYNCED,
		TIMESCALE_INDEPENDENT
	}
}
