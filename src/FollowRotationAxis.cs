/*
 * Copies the rotation of a target transform onto this one axis by axis, scaling each axis by its
 * own factor, using either world or local Euler angles. ExecuteInEditMode lets it run in the
 * editor when applyInEditMode is set. A factor of zero keeps this object's own angle on that axis.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FollowRotationAxis : MonoBehaviour {

    public Transform targetTransform;

    /// <summary>
    /// Each factor multiplies the target's angle on that axis. By default only Y follows, at full
    /// strength.
    /// </summary>
    public float followX;
    public float followY = 1.0f;
    public float followZ;

    /// <summary>
    /// When true, world eulerAngles are read and written on both objects; when false,
    /// localEulerAngles are used.
    /// </summary>
    public bool useGlobalAngle = false;
    public bool applyInEditMode;

    /// <summary>
    /// Working values that are recomputed on every update.
    /// </summary>
    float targetX;
    float targetY;
    float targetZ;

    // Update is called once per frame
    void Update()
    {
        // This runs whenever the game is playing, and in edit mode only when applyInEditMode is
        // set.
        if (applyInEditMode || Application.isPlaying)
        {

            if (useGlobalAngle)
            {

                if (followX == 0)
                {
                    targetX = transform.eulerAngles.x;
                }
                else
                {
                    // This is a plain product of the Euler reading: a target at 90 degrees with a
                    // factor of 0.5 gives 45, and a target at 350 gives 175 rather than -5.
                    targetX = (targetTransform.eulerAngles.x * followX);
                }

                if (followY == 0)
                {
                    targetY = transform.eulerAngles.y;
                }
                else
                {
                    targetY = (targetTransform.eulerAngles.y * followY);
                }

                if (followZ == 0)
                {
                    targetZ = transform.eulerAngles.z;
                }
                else
                {
                    targetZ = (targetTransform.eulerAngles.z * followZ);
                }

                // All three axes are written together, and any axis that does not follow is
                // written back with its current value.
                transform.eulerAngles = new Vector3(targetX, targetY, targetZ);

            }
            else
            {


                if (followX == 0)
                {
                    targetX = transform.localEulerAngles.x;
                }
                else
                {
                    targetX = (targetTransform.localEulerAngles.x * followX);
                }

                if (followY == 0)
                {
                    targetY = transform.localEulerAngles.y;
                }
                else
                {
                    targetY = (targetTransform.localEulerAngles.y * followY);
                }

                if (followZ == 0)
                {
                    targetZ = transform.localEulerAngles.z;
                }
                else
                {
                    targetZ = (targetTransform.localEulerAngles.z * followZ);
                }

                transform.localEulerAngles = new Vector3(targetX, targetY, targetZ);

            }

        }
    }


   
   

}
