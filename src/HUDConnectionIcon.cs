using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Connection quality icon: the latency in seconds picks the good, medium or bad sprite against the
/// two thresholds.
/// </summary>
public class HUDConnectionIcon : MonoBehaviour {
	[Header("References")]
	public Image icon;

	[Header("Sprites")]
	public Sprite goodSprite;
	public Sprite mediumSprite;
	public Sprite badSprite;

	[Header("Thresholds (seconds)")]
	public float mediumLatency = 0.2f;
	public float badLatency = 0.5f;

	public void SetIcon(float latency) {
		if (latency >= badLatency) {
			icon.sprite = badSprite;
		} else if (latency >= mediumLatency) {
			icon.sprite = mediumSprite;
		} else {
			icon.sprite = goodSprite;
		}
	}
}
