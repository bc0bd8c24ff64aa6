using UnityEngine;

/// <summary>
/// The model parts shown at one upgrade level.
/// </summary>
[System.Serializable]
public class UpgradeStruct {
	public GameObject[] part;
}
