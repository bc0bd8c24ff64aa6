using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An alliance's line in the territory control summary: how many territories it holds and their
/// total score.
/// </summary>
public class TerritoryAllianceDetails : MonoBehaviour {
	[Header("References")]
	public Image icon;
	public Text nameText;
	public Text scoreText;
	public Text countText;

	public int Score { get; private set; }
	public int Count { get; private set; }

	public void Create(AllianceInfo info) {
		name = info.Name;

		icon.sprite = info.smallImage;
		nameText.text = info.Name;
		nameText.color = info.colour;

		Score = 0;
		Count = 0;
		UpdateText();
	}

	/// <summary>
	/// Without updateText the shown numbers wait for a later update.
	/// </summary>
	public void AdjustScore(int by, bool updateText) {
		Score += by;

		if (updateText) {
			UpdateText();
		}
	}

	public void AdjustCount(int by, bool updateText) {
		Count += by;

		if (updateText) {
			UpdateText();
		}
	}

	private void UpdateText() {
		scoreText.text = Score.ToString();
		countText.text = Count.ToString();
	}
}
