using UnityEngine;

public class example : MonoBehaviour
{
	/// <summary>
	/// Gives this renderer's material a red colour on Awake.
	/// </summary>
	void Awake()
	{
		GetComponent<Renderer>().material.color = Color.red;
	}
}
