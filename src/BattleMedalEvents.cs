using UnityEngine;

/// <summary>
/// One medal of the battle summary. Show plays the medal; its animation ends with the ShowNextMedal
/// event, which shows the medal linked after it, so the awarded medals play one after another.
/// </summary>
public class BattleMedalEvents : AnimationEventHandler {
	[Header("Sound")]
	public AudioClip showSound;

	[HideInInspector]
	public BattleMedalEvents nextMedal;

	public void Show() {
		gameObject.SetActive(true);

		if (showSound != null) {
			PlaySoundEffect(showSound);
		}
	}

	/// <summary>
	/// Called by the medal animation's last event.
	/// </summary>
	public void ShowNextMedal() {
		if (nextMedal != null) {
			nextMedal.Show();
		}
	}
}
