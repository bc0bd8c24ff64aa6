using UnityEngine;

/// <summary>
/// Colours the engine's Color does not name.
/// </summary>
public static class ExtraColors {
	public static readonly Color LightGray = new Color(0.83f, 0.83f, 0.83f);
	public static readonly Color LightGreen = new Color(0.56f, 0.93f, 0.56f);
}
