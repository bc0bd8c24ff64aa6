using UnityEngine;

/// <summary>
/// An extra model shown with a building state; hideDamaged hides it while the building is damaged.
/// </summary>
[System.Serializable]
public class AccessoryStruct {
	public GameObject model;
	public bool hideDamaged;
}
