/// <summary>
/// Store categories, each a tab listing one kind of purchasable item.
/// </summary>
public enum StoreCategoryType {
	NONE,
	RESOURCES,
	SHIELDS,
	ALLIANCES,
	AVATARS,
	AVATAR_ARMOURS,
	AVATAR_ITEMS,
	AVATAR_WEAPONS,
	BUILDINGS
}
