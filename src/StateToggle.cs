using UnityEngine;

/// <summary>
/// Shows one of two objects: onState when toggled on, offState when off.
/// </summary>
public class StateToggle : MonoBehaviour {
	public GameObject onState;
	public GameObject offState;

	public bool IsActive { get; private set; }

	public void Toggle(bool on) {
		IsActive = on;

		onState.SetActive(on);
		offState.SetActive(!on);
	}
}
