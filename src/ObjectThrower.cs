/*
 * Spawns a copy of ammunitionObject at this object's pose each time space is pressed. It shifts
 * the copy by offsetVector in the copy's own axes and pushes it with throwVector as a local-space
 * force when it has a Rigidbody.
 */
using UnityEngine;


[System.Serializable]
public class ObjectThrower : MonoBehaviour
{
    public GameObject ammunitionObject;
    public Vector3 throwVector;
    public Vector3 offsetVector;

    // Methods
    public virtual void Update()
    {
        if (Input.GetKeyDown("space"))
        {
            this.Shoot();
        }
    }

    public virtual void Shoot()
    {
        if (this.ammunitionObject)
        {
            GameObject thrown = (GameObject)Object.Instantiate(this.ammunitionObject, base.transform.position, base.transform.rotation);
            thrown.transform.Translate(this.offsetVector);
            if (thrown.GetComponent<Rigidbody>())
            {
                thrown.GetComponent<Rigidbody>().AddRelativeForce(this.throwVector);
            }
        }
    }
}
