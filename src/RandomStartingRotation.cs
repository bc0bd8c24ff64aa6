using UnityEngine;

/// <summary>
/// At Start, gives each chosen Euler axis a random angle and keeps the other axes at their starting
/// values.
/// </summary>
public class RandomStartingRotation : CachedMB 
{
    public bool xAxis = false;
    public bool yAxis = false;
    public bool zAxis = false;
    
    private Vector3 startRot;
    private float rotX;
    private float rotY;
    private float rotZ;
    
    void Start ()
    {
        startRot = transform.eulerAngles;
        
        if (xAxis)
        {
            // Both arguments are integers, so the integer overload runs with an exclusive maximum,
            // giving whole degrees from 0 to 359.
            rotX = Random.Range (0, 360);
        }
        else
        {
            rotX = startRot.x;
        }
        
        if (yAxis)
        {
            rotY = Random.Range (0, 360);
        }
        else
        {
            rotY = startRot.y;
        }
        
        if (zAxis)
        {
            rotZ = Random.Range (0, 360);
        }
        else
        {
            rotZ = startRot.z;
        }
        
        // The angles are applied in world space, matching the eulerAngles read at the start.
        transform.eulerAngles = new Vector3(rotX, rotY, rotZ);
        
    }
}
