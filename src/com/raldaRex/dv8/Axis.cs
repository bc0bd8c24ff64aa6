/*
 * Enum of three axes plus None; default is X, not None.
 */
namespace com.raldaRex.dv8 {
	public enum Axis {
		X,
		Y,
		Z,
		None
	}

}
