using UnityEngine;
using UnityEngine.UI;

using com.raldaRex.dv8.game;

/// <summary>
/// An info row with an icon and a description.
/// </summary>
public class ResourceDisplay : MonoBehaviour {
	[Header("References")]
	public Image resourceIcon;
	public Text descriptionText;

	/// <summary>
	/// With isLangKey the text is a language key and is looked up; otherwise it is shown as given.
	/// </summary>
	public void SetDescription(string text, bool isLangKey) {
		descriptionText.text = isLangKey ? L.S(text) : text;
	}
}
