using UnityEngine;

/// <summary>
/// An object by name, set in the inspector.
/// </summary>
[System.Serializable]
public class StringGameObject {
	public string name;
	public GameObject gameObject;
}
