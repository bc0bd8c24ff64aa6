using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notification bubble over a map object with a title and a text.
/// </summary>
public class MapNotification : MapUISkinnable {
	[Header("References")]
	public Image background;
	public Image icon;
	public Text titleText;
	public Text messageText;

	/// <summary>
	/// Prefabs without a title keep no title.
	/// </summary>
	public void SetTitle(string title) {
		if (titleText != null) {
			titleText.text = title;
		}
	}

	public void SetText(string text) {
		if (messageText != null) {
			messageText.text = text;
		}
	}

	protected override void SkinBackground(Image skin) {
		ApplyImageSkin(background, skin);
	}

	protected override void SkinMainImage(Image skin) {
		ApplyImageSkin(icon, skin);
	}

	protected override void SkinMainText(Text skin) {
		ApplyTextSkin(messageText, skin);
	}

	protected override void SkinStaticText(Text skin) {
		ApplyTextSkin(titleText, skin);
	}
}
