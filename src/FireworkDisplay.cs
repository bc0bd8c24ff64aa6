using UnityEngine;

//Spawns a number of random firework prefabs at random spots around this object, with a random delay between each
public class FireworkDisplay : MonoBehaviour
{
	public int booms = 3; //Total fireworks to activate

	public GameObject[] boomPrefab;
	int boomCount;

	public float startDelay = 0.5f; //Wait before doing anything

	//Time between each firework
	public float minDelay = 0.1f;
	public float maxDelay = 0.6f;

	float boomTimer;

	//Dimensions of area the fireworks can pop
	public Vector3 boomArea = new Vector3(2, 2, 0);
	Vector3 boomSpot;

	void Start()
	{
		//Start the entertainment
		boomTimer = startDelay;
	}

	void Update()
	{
		if (boomCount < booms)
		{
			if (boomTimer <= 0)
			{
				// Offsets span plus or minus boomArea around this object on each axis; the default
				// z of 0 keeps bursts in a flat plane.
				boomSpot = new Vector3(Random.Range(-boomArea.x, boomArea.x), Random.Range(-boomArea.y, boomArea.y), Random.Range(-boomArea.z, boomArea.z));
			
				// Integer Range excludes its maximum, so the index stays inside boomPrefab.
				int prefabToSpawn = Random.Range(0, boomPrefab.Length);
				Instantiate(boomPrefab[prefabToSpawn], boomSpot + transform.position, Quaternion.identity);

				// A delay is drawn after each burst, so the first burst waits only for startDelay.
				boomTimer = Random.Range(minDelay, maxDelay);
				boomCount++;
			}
			else
			{
				boomTimer -= Time.deltaTime;
			}
		}
	}
}
