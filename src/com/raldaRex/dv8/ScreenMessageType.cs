/*
 * Enum of nineteen screen message kinds numbered from zero, so GENERIC is the default.
 */
namespace com.raldaRex.dv8
{
	public enum ScreenMessageType
	{
		GENERIC,
		SERVER,
		NEWS,
		SHIELD,
		LEVEL_UP,
		LOOT,
		TASK,
		TASK_COMPLETE,
		CRATE,
		CRATE_COLLECTABLE,
		SCOUT,
		ATTACK,
		ENCOUNTER,
		BUILD,
		UPGRADE,
		UNIT_UPGRADE,
		TRAIN,
		RESPAWN,
		TERRITORY_CONTROL
	}

}
