using UnityEngine;

//Destroys an object after a set amount of time
public class Lifespan : MonoBehaviour
{
	public float lifeSpan = 5.0f; 
	float lifeTime;
	
	void Update()
	{
		lifeTime += Time.deltaTime;
		// The check is strictly greater, so a lifeSpan of zero or less removes the object on its
		// first frame.
		if (lifeTime > lifeSpan)
		{
			Destroy(gameObject); //Goodnight!
		}
	}
}
