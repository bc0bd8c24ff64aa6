using UnityEngine;

/// <summary>
/// A vector by name, set in the inspector.
/// </summary>
[System.Serializable]
public class StringVector3 {
	public string name;
	public Vector3 vector;
}
