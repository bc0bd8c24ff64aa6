/*
 * Bobs the object around its starting local position along moveVector, using the sine of time
 * divided by period.
 */
using UnityEngine;

public class MoveSin : CachedMB 
{
	public Vector3 moveVector;
	public float period = 1.0f;
	public bool useGlobalSin;

	private float sinRate;
	private Vector3 startPos;
	private float localTimer;
	
	private void Start()
	{
		startPos = transform.localPosition;
	}
	
	private void Update()
	{
        if (useGlobalSin)
        {
            // Global mode uses the time since the level loaded, so instances with the same period
            // stay in phase. A period of 1 gives a full cycle of about 6.28 seconds.
            sinRate = Time.timeSinceLevelLoad / (period);
        }
        else
        {
            localTimer += Time.deltaTime;

            sinRate = localTimer / (period);
        }

		Vector3 pos = new Vector3(Mathf.Sin(sinRate) * moveVector.x,
			Mathf.Sin(sinRate) * moveVector.y, Mathf.Sin(sinRate) * moveVector.z);
		
		this.transform.localPosition = startPos + pos;
	}
}
