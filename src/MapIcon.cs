using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Icon over a map object.
/// </summary>
public class MapIcon : MapObjectUI {
	[Header("References")]
	public Image icon;

	public void SetSprite(Sprite sprite) {
		icon.sprite = sprite;
	}
}
