/*
 * Spawns one prefab, chosen by index from a list, at an offset from this object, optionally
 * replacing the previous spawn and parenting it here. SetNext and SetPrevious move the index
 * within the list bounds, and GetInstance hands the latest spawn to other components.
 */
using UnityEngine;


[System.Serializable]
public class InstantiateFromList : MonoBehaviour
{
    public GameObject[] prefab;
    public int index;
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
        if (this.prefab.Length > 0)
        {
            if (this.replace)
            {
                Object.Destroy(this.instance);
            }
            Quaternion quaternion = Quaternion.Euler(this.rotation);
            this.instance = (GameObject)Object.Instantiate(this.prefab[this.index], base.transform.position + this.location, quaternion);
            if (this.parent)
            {
                // Composes the spawn rotation with this object's rotation, then parents, so the
                // new child keeps that combined world pose.
                this.instance.transform.rotation = this.instance.transform.rotation * base.transform.rotation;
                this.instance.transform.parent = base.transform;
            }
        }
        else
        {
            Debug.Log("No prefabs defined!");
        }
    }

    public virtual GameObject GetInstance()
    {
        return this.instance;
    }

    public virtual string GetIndexName()
    {
        return this.prefab[this.index].name;
    }

    public virtual void SetNext()
    {
        this.index++;
        // Clamps rather than wraps: with three prefabs, index 2 stays 2.
        if (this.index > (this.prefab.Length - 1))
        {
            this.index = this.prefab.Length - 1;
        }
    }

    public virtual void SetPrevious()
    {
        this.index--;
        if (this.index < 0)
        {
            this.index = 0;
        }
    }
}
