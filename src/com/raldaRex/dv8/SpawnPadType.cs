/*
 * Values start at 1, so a zeroed SpawnPadType matches no named member.
 */
namespace com.raldaRex.dv8 {
	public enum SpawnPadType {
		WALKABLE 		= 1,
		AVATAR 			= 2,
		NON_WALKABLE 	= 3,
		BORDER_TILE		= 4
	}
}
