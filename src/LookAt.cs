using UnityEngine;

//Orients object towards another object's position
public class LookAt : MonoBehaviour {
	
	public Transform lookAtTarget; //What we'll look at
	
	void Update()
	{
		// Re-aims every frame, turning this object's forward axis toward the target.
		transform.LookAt(lookAtTarget);
	}
}
