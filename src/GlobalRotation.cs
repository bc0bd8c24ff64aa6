/*
 * Periodically turns the object so that its world Y angle returns to setY, keeping X and Z. Every
 * refreshTime seconds, updateRotation is switched on. While it is on, the rotation either eases
 * toward the target or snaps to it, and it switches itself off once the target is reached.
 */
using UnityEngine;

public class GlobalRotation : MonoBehaviour {

    public float setY = 60.0f;
    public float refreshTime = 1.0f;
    public bool updateRotation = true;

    public bool slerpRotation = true;
    public float rotateTime = 0.5f;

    float refreshTimer;
    Vector3 targetRotation;
    float deltaValue;

	
	// Update is called once per frame
	void Update () {
	
        refreshTimer += Time.deltaTime;

        if (refreshTimer > refreshTime)
        {
            refreshTimer = 0.0f;

            updateRotation = true;


        }

        if (updateRotation)
        {
            if (slerpRotation)
            {
                targetRotation = new Vector3(transform.eulerAngles.x, setY, transform.eulerAngles.z);
                // rotateTime acts as a rate, not a duration: at 0.5 and 60 fps, each frame covers
                // about 0.8% of the remaining angle, so the turn slows as it closes. The clamp
                // keeps a long frame from overshooting.
                deltaValue = (rotateTime * Time.deltaTime);

                if (deltaValue > 1.0f)
                {
                    deltaValue = 1.0f;
                }

                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(targetRotation), deltaValue);

                // Stops once within one degree, because the slerp alone only approaches the
                // target.
                if (Quaternion.Angle(transform.rotation, Quaternion.Euler(targetRotation)) < 1)
                {
                    updateRotation = false;

                }
            }
            else
            {
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, setY, transform.eulerAngles.z);

                updateRotation = false;
            }

        }
	
	}
}
