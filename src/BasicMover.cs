using UnityEngine;

//Moves an object with a set movement over time
public class BasicMover : MonoBehaviour
{
	public Vector3 moveVector; //Amount of movement per second
	public bool moveLocally = true; //Movement based on local or world space

	/// <summary>
	/// Scaling by deltaTime makes moveVector a per-second rate, independent of frame rate.
	/// </summary>
	void Update ()
	{
		//Move away
		if (moveLocally)
		{
			transform.localPosition += moveVector * Time.deltaTime;
		}
		else
		{
			transform.position += moveVector * Time.deltaTime;
		}
	}
}
