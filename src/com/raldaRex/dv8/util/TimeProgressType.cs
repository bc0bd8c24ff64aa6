/*
 * Enum of seven timed-progress kinds numbered from zero, with UPGRADE first.
 */
namespace com.raldaRex.dv8.util {
	public enum TimeProgressType
	{
		UPGRADE,
		REPAIR,
		BUILD,
		AVATAR,
		CONTRIBUTOR,
		TRAIN,
		RESEARCH
		
	}

}
