/*
 * Spins this object by rotation every frame. When usePhysics is on and a Rigidbody exists, it
 * applies rotation as a local torque; otherwise it rotates by that many degrees per second.
 */
using UnityEngine;


[System.Serializable]
public class Rotator : MonoBehaviour
{
    public Vector3 rotation;
    public bool usePhysics;


    // Methods
    public virtual void Update()
    {
        if (this.usePhysics && base.GetComponent<Rigidbody>())
        {
            base.GetComponent<Rigidbody>().AddRelativeTorque(this.rotation);
        }
        else
        {
            base.transform.Rotate(this.rotation * Time.deltaTime);
        }
    }
}
