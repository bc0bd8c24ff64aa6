/*
 * Enum of eight building states; an unset value defaults to Building.
 */
namespace com.raldaRex.dv8
{
	public enum BuildingState
	{
		Building,
		Completed,
		Destroyed,
		Repairing,
		Working,
		Hidden,
		Expired,
		IconReady

	}
}
