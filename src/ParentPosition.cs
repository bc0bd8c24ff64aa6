using UnityEngine;

public class ParentPosition : CachedMB 
{
    public bool keepRotation = false;

	public Transform parent;
	public Vector3 offset = new Vector3(0,0,0);
	
	public void Update()
	{
        SetNow();
	}	
	
	public void SetParent (GameObject parent, Vector3 offset)
	{
		this.parent = parent.transform;
		this.offset = offset;
	}

    public void SetNow()
    {
        if (parent == null)
            return;

        // The offset is in the parent's local directions, so it turns with the parent; scale is
        // not applied.
        transform.position = parent.position + parent.TransformDirection(offset);

        // keepRotation leaves this object's own rotation alone and follows position only.
        if (!keepRotation)
            transform.rotation = parent.rotation;
    }


    /// <summary>
    /// Convenience function to add one of these to the specified gameobject, and set the
    /// parent and optionally the offset
    /// </summary>
    public static void Add(GameObject target, GameObject parent, Vector3? offset = null)
    {
        // An existing component is reused, so repeated calls never stack followers.
        ParentPosition pp = target.GetComponent<ParentPosition>();
        if (pp == null)
        {
            pp = target.AddComponent<ParentPosition>();
        }

        pp.parent = parent.transform;

        // Without an offset, the previous offset on the component is kept.
        if (offset != null)
            pp.offset = (Vector3)offset;
    }

    /// <summary>
    /// Makes the newly deceased target object forget about its parent - it no longer follows its parent object around
    /// </summary>
    public static void Null(GameObject target)
    {
        ParentPosition pp = target.GetComponent<ParentPosition>();
        if (pp != null)
        {
            pp.parent = null;
        }
    }
}
