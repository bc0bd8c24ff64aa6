using UnityEngine;

//Rotates an object by a set amount of degrees per second
public class BasicRotator : MonoBehaviour
{
	public Vector3 rotateBy;
	public bool localRotation = true;

	/// <summary>
	/// Degrees per second; deltaTime keeps the spin rate independent of frame rate.
	/// </summary>
	void Update ()
	{
		if (localRotation)
		{
			transform.localEulerAngles += rotateBy * Time.deltaTime;
		}
		else
		{
			transform.eulerAngles += rotateBy * Time.deltaTime;
		}
	}
}
