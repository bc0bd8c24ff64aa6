/// <summary>
/// Values of a player unit's mode: NONE is a unit under the player's orders, BACKDOOR a unit left
/// on sentry.
/// </summary>
public class SentryMode {
	public const int NONE = 0;
	public const int BACKDOOR = 1;
}
