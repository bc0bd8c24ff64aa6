using UnityEngine;

using com.raldaRex.dv8.vo;

/// <summary>
/// A new object being placed: its ghost object and data, the finger dragging it (-1 for none), the
/// time before a touch may place it, and the temporary id its build request is known by.
/// </summary>
public class PlaceObjectInfo {
	public GridObject gridObject;
	public PlayerGridObjectVO playerData;
	public int fingerIndex;
	public float touchDelay;
	public Vector2 position;
	public string buildName;
	public string buildId;
	public string tempId;
}
