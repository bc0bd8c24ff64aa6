/// <summary>
/// The bottom bars, one per kind of selected object.
/// </summary>
public enum BottomBarType {
	AVATAR,
	BARRACKS,
	BUILDING,
	HEADQUARTERS,
	REMOVABLE,
	REPAIR,
	RESEARCH,
	SELLABLE,
	UNIT_ATTACK,
	UNIT_DEFENSE
}
