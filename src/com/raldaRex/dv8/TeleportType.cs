/*
 * Enum of six teleport kinds; Withdraw is zero and therefore the default.
 */
namespace com.raldaRex.dv8 {
	public enum TeleportType {
		
		Withdraw,
		Respawn,
		Deploy,
		Escape,
		Clear,
		Remove
	}
}
