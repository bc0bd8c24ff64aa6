/*
 * Tracks whether a door is open and plays the matching sound. Subclasses move the doors through
 * the OnOpen and OnClose hooks.
 */
using UnityEngine;


using com.raldaRex.dv8;
using com.raldaRex.dv8.game;

public class DoorBehavior : CachedMB {

	public AudioClip openSound;
	public AudioClip closeSound;

	public GameObject[] doorList;

	protected bool isOpen;

	protected virtual void OnOpen() {}
	protected virtual void OnClose() {}

	public void Open() {
		// Repeated calls do nothing, so the sound and hook run once per state change.
		if (isOpen) {
			return;
		}
		if (openSound != null) {
			AudioManager.Play (openSound, transform.position, SoundType.Effects);
		}
		OnOpen();
		isOpen = true;
	}

	public void Close() {
		if (!isOpen) {
			return;
		}
		if (closeSound != null) {
			AudioManager.Play (closeSound, transform.position, SoundType.Effects);
		}
		OnClose ();
		isOpen = false;
	}

	public bool IsOpen() {
		return isOpen;
	}

}
