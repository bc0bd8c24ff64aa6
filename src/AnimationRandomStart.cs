using UnityEngine;

//Randomizes the start point of a looping animation
public class AnimationRandomStart : MonoBehaviour
{
	public string animName; //Sets the time of this animation on start

	/// <summary>
	/// animName must name a clip on this object's Animation; its time is randomised within the clip
	/// length before Play is called.
	/// </summary>
	void Start()
	{
		//Play it at a random time
		GetComponent<Animation>()[animName].time = Random.Range(0f, GetComponent<Animation>()[animName].length);
		GetComponent<Animation>().Play(animName);
	}
}
