/*
 * Values are explicit: default is Daily (0), not EMPTY (-1); Clan is 99.
 */
namespace com.raldaRex.dv8 {
	public enum LeaderboardType
	{
		EMPTY		= -1,
		Daily		= 0,
		Weekly 		= 1,
		All			= 2,
		Clan		= 99
	}
}
