using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text shown at a world position, such as collected loot; the colours per resource are set in the
/// prefab. How long it stays is up to the prefab (a UILifeTime).
/// </summary>
public class MapFloatingText : MapBaseUI {
	[Header("References")]
	public Text text;

	[Header("Colours")]
	public Color cash = Color.white;
	public Color coins = Color.white;
	public Color hardware = Color.white;
	public Color supplies = Color.white;
	public Color xp = Color.white;
	public Color medalGained = Color.white;
	public Color timeGained = Color.white;

	public void Set(string value, Color colour) {
		text.text = value;
		text.color = colour;
	}
}
