/*
 * After fadeWait seconds, fades the material's alpha to zero over fadeDuration.
 */
using UnityEngine;

public class FadeController : CachedMB
{
	public float fadeWait = 1.0f;
	public float fadeDuration = 1.0f;
	private float timeCounter;
	
	private float currentAlpha = 1.0f;
	
	public void Update() {
		if(timeCounter > fadeWait && currentAlpha > 0) {
			// Alpha drops by 1/fadeDuration per second; for example, a duration of 2 removes 0.5
			// each second.
			currentAlpha -= Time.deltaTime * (1.0f/fadeDuration);
			renderer.material.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);
		}
		
		timeCounter += Time.deltaTime;
	}
}
