/*
 * Repeatedly returns the object to where it started, optionally with a random offset, a random
 * heading and a random set of visible sub-parts. Start records the start position and performs a
 * first reset. Update then counts time and triggers another reset whenever the randomised wait
 * elapses.
 */
using UnityEngine;

public class PositionReset : MonoBehaviour {

    /// <summary>
    /// Ticking testResetNow in the inspector forces a reset on the next update, and the flag clears
    /// itself.
    /// </summary>
    public bool testResetNow;
    public float waitBeforeReset = 30.0f;
    public float waitRandomDeviation = 0.0f;
    public bool randomiseDirection;
    public Vector3 positionDeviation;
    public GameObject[] subParts;
    public bool showRandomSubParts;

    Vector3 startPosition;

    float nextWaitTime;
    float waitTimer;

    // Use this for initialization
    void Start () {

        // The start position must be captured before the first ResetPosition call, which moves the
        // object.
        startPosition = transform.position;
        SetupNextWait();
        ResetPosition();

	}
	
	// Update is called once per frame
	void Update () {

        waitTimer += Time.deltaTime;

        if (testResetNow)
        {
            testResetNow = false;
            waitTimer = nextWaitTime;
        }

        if (waitTimer >= nextWaitTime)
        {
            waitTimer = 0.0f;

            ResetPosition();
            SetupNextWait();
        }
	
	}

    void ResetPosition()
    {
        transform.position = startPosition;

        if (positionDeviation.magnitude > 0.0f)
        {
            // Translate moves in local space, so the offset follows the heading the object has at
            // this moment, which is the previous one because the heading is randomised afterwards.
            // A deviation of (2,0,1) gives x in [-2,2] and z in [-1,1].
            transform.Translate(new Vector3 (Random.Range(-positionDeviation.x, positionDeviation.x),
                                             Random.Range(-positionDeviation.y, positionDeviation.y),
                                             Random.Range(-positionDeviation.z, positionDeviation.z)));

        }

        if (randomiseDirection)
        {
            transform.eulerAngles = new Vector3(transform.eulerAngles.x, Random.value * 360.0f, transform.eulerAngles.z);            
        }

        if (showRandomSubParts)
        {
            foreach (GameObject subPart in subParts)
            {

                // Each sub-part is shown or hidden independently, with roughly even odds.
                if (Random.value > 0.5f)
                {
                    subPart.SetActive(true);
                }
                else
                {
                    subPart.SetActive(false);
                }

            }


        }
    }

    void SetupNextWait() {

        if (waitRandomDeviation > 0.0f)
        {
            // With 30 and a deviation of 5, the wait falls between 25 and 35 seconds. A deviation
            // larger than the base can give a wait at or below zero, which resets on the next
            // update.
            nextWaitTime = (waitBeforeReset + Random.Range(-waitRandomDeviation, waitRandomDeviation));
        }
        else
        {
            nextWaitTime = waitBeforeReset;
        }
    }
}
