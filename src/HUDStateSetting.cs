/// <summary>
/// How a HUD state treats one element: NONE leaves it as it is, HIDDEN hides it, ENABLED and
/// DISABLED show it interactive or not, DISABLED_IF_SHOWN only makes it non-interactive.
/// </summary>
public enum HUDStateSetting {
	NONE,
	HIDDEN,
	ENABLED,
	DISABLED,
	DISABLED_IF_SHOWN
}
