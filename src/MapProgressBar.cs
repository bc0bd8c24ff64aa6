using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map bar that also shows a text, the time left of the progress it tracks.
/// </summary>
public class MapProgressBar : MapBarDisplay {
	[Header("Text References")]
	public Text text;

	public void SetText(string value) {
		text.text = value;
	}

	protected override void SkinMainText(Text skin) {
		ApplyTextSkin(text, skin);
	}
}
