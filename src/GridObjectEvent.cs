/*
 * Forwards named events to an assigned GridObject by calling the method of that name.
 */
using UnityEngine;

public class GridObjectEvent : CachedMB
{	
	public GridObject gridObject;
	public string eventName;
	
	public void FireEvent() {
		if (gridObject != null) {
			gridObject.Invoke(eventName, 0);
		}
	}
	
	public void FireCustomEvent(string customName) {
		if (gridObject != null) {
			gridObject.Invoke(customName, 0);
		}
	}
}
