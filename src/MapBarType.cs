/// <summary>
/// Kinds of map bars; ANY stands for whichever bar the object has.
/// </summary>
public enum MapBarType {
	ANY,
	HEALTH,
	BUILD,
	REPAIR,
	UPGRADE,
	RESEARCH,
	TRAIN,
	RESPAWN,
	DISABLED
}
