/*
 * Opens and closes doors by tweening each door's local position and rotation between the
 * inspector's opened pose and a closed pose.
 */
using UnityEngine;

using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class DoorTweener : DoorBehavior {

	public Vector3 			openedPosition;
	public Vector3 			openedRotation;
	public float 			timeToOpen;
	public float 			timeToClose;
	public LeanTweenType 	easingType = LeanTweenType.easeInOutSine;

	private Vector3 closedRotation;
	private Vector3 closedPosition;

	protected override void OnOpen() {
		foreach(GameObject obj in doorList) {
			TweenTo(obj, openedPosition, openedRotation, timeToOpen);
		}
	}

	protected override void OnClose() {
		foreach(GameObject obj in doorList) {
			// Every door returns to the closed pose captured from the first door.
			TweenTo(obj, this.closedPosition, this.closedRotation, this.timeToClose);
		}
	}

	private void TweenTo(GameObject go, Vector3 position, Vector3 rotation, float timeToTake) {
		// Rotation and position run as two parallel tweens over the same duration and easing.
		new SimpleTween() {whileAlive = go, easeType = easingType}.Run(timeToTake, go.transform.localEulerAngles, rotation, (Vector3 val) => {
			go.transform.localEulerAngles = val;
		});

		new SimpleTween() {whileAlive = go, easeType = easingType}.Run(timeToTake, go.transform.localPosition, position, (Vector3 val) => {
			go.transform.localPosition = val;
		});
	}

	public void Awake() {
		if (doorList.Length == 0) {
			return;
		}
		// The closed pose is read once in Awake from doorList[0] only; with an empty list it stays
		// zero.
		Transform trans = doorList[0].transform;
		this.closedRotation = trans.localEulerAngles;
		this.closedPosition = trans.localPosition;
	}
}
