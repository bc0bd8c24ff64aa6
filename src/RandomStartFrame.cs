using UnityEngine;

//Causes an animation to start at a random point
public class RandomStartFrame : MonoBehaviour
{
	Animation anim;

	void Start()
	{
		//Get all the animations on this GO
		anim = GetComponent<Animation>();
	
		//Seek through them all, setting each animation state to a random time
		foreach (AnimationState animState in anim)
		{
			// Each state gets its own random time between zero and its clip length.
			animState.time = Random.Range(0f, animState.length);
		}
	}
}
