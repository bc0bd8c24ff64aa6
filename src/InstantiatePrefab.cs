/*
 * Spawns a single prefab at an offset from this object with a fixed Euler rotation, optionally
 * replacing the previous spawn and parenting it here; Awake can do this at once. With no prefab
 * set, Create does nothing.
 */
using UnityEngine;


[System.Serializable]
public class InstantiatePrefab : MonoBehaviour
{
    public GameObject prefab;
    public Vector3 location;
    public Vector3 rotation;
    public bool parent;
    public bool replace;
    public bool createOnAwake;

    private GameObject instance;

    // Methods
    public virtual void Awake()
    {
        if (this.createOnAwake)
        {
            this.Create();
        }
    }

    public virtual void Create()
    {
        if (this.prefab)
        {
            if (this.replace)
            {
                Object.Destroy(this.instance);
            }
            Quaternion quaternion = Quaternion.Euler(this.rotation);
            this.instance = (GameObject)Object.Instantiate(this.prefab, base.transform.position + this.location, quaternion);
            if (this.parent)
            {
                // Combines with this object's rotation before parenting, so the child keeps the
                // composed world orientation.
                this.instance.transform.rotation = this.instance.transform.rotation * base.transform.rotation;
                this.instance.transform.parent = base.transform;
            }
        }
    }

    public virtual GameObject GetInstance()
    {
        return this.instance;
    }
}
