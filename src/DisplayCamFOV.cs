using UnityEngine;
using UnityEngine.UI;

// How to display the Field of View of a camera in Text
public class DisplayCamFOV : MonoBehaviour
{
	public Camera cam; //The camera
	public Text displayText; //The text we'll display it in
	public string prefix = "FVa"; //Prefix before the number

	/// <summary>
	/// Rounds to one decimal place: 60.27 becomes 602.7, rounds to 603, then shows 60.3.
	/// </summary>
	void Update()
	{
		//If you don't want it rounded, remove the * 10f and the /10f 
		displayText.text = prefix + (Mathf.Round(cam.fieldOfView * 10f) / 10f);
	}
}
