using UnityEngine;

/// <summary>
/// One running camera shake: it lasts duration seconds until finishTime; magnitude is multiplied by
/// decay every frame and active holds this frame's offset.
/// </summary>
public class CameraShakeData {
	public float duration;
	public float finishTime;
	public float decay;
	public Vector3 magnitude;
	public Vector3 active;
}
