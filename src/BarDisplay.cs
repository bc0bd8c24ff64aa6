using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A value shown as a filled bar with its number in a text; the bar fills by value over maxValue.
/// </summary>
public class BarDisplay : MonoBehaviour {
	[Header("References")]
	public Image bar;
	public Text text;

	[HideInInspector]
	public int value;
	[HideInInspector]
	public int maxValue;

	/// <summary>
	/// Without updateText only the bar moves and the text keeps what it showed.
	/// </summary>
	public void SetBar(int value, int maxValue, bool updateText = true) {
		this.value = value;
		this.maxValue = maxValue;

		SetBarScale(bar, value, maxValue);

		if (updateText) {
			UpdateText();
		}
	}

	public void UpdateText() {
		text.text = value.ToString();
	}

	public void SetActive(bool active) {
		gameObject.SetActive(active);
	}

	/// <summary>
	/// The fill is value over max kept within 0..1, so 30 of 120 fills a quarter; a max of zero or
	/// less gives an empty bar.
	/// </summary>
	protected void SetBarScale(Image image, int value, int max) {
		float fill = max > 0 ? (float)value / (float)max : 0f;
		image.fillAmount = Mathf.Clamp01(fill);
	}
}
