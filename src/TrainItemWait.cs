using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A unit type waiting in the training queue: its portrait, how many are queued, the progress of
/// the one in training and a cancel button. coreId is the queued unit type, empty when idle.
/// </summary>
public class TrainItemWait : MonoBehaviour {
	[Header("References")]
	public Image unitImage;
	public Text amountText;
	public Text timeLeft;
	public Image progressBar;
	public Button cancelBtn;

	[HideInInspector]
	public string coreId;

	/// <summary>
	/// The percent is a 0..1 fill.
	/// </summary>
	public void SetBarPercent(float percent) {
		progressBar.fillAmount = Mathf.Clamp01(percent);
	}
}
