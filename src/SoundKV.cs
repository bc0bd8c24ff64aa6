using UnityEngine;

/// <summary>
/// A sound by name, set in the inspector.
/// </summary>
[System.Serializable]
public class SoundKV {
	public string name;
	public AudioClip audioClip;
}
