/*
 * Moves the object through the waypoints in order and loops from the last one back to the first.
 * It interpolates between the current and next point while progress rises from 0 to 1 at
 * travelSpeed per second.
 */
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class WaypointMovement : MonoBehaviour
{
    public Transform[] points;
    public float travelSpeed = 1;

    private int currentID = 0, nextID = 1;
    private float progress = 0;


    // Use this for initialization
    void Start()
    {
        transform.position = points[0].position;
        
        foreach(Transform point in points)
        {
            if(point == null)
            {
                DBG.Error("Warning! Waypoint script missing waypoint transform!");
                DBG.Error("## THIS GAMEOBJECT WILL NOW SELF-DESTRUCT ##");
                Destroy(gameObject);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Progress can pass 1 by one frame's step, and Lerp clamps it, so the object rests on the
        // next point for that frame before the next leg starts.
        if(progress >= 1d)
        {
            progress = 0;
            currentID = nextID;
            nextID++;
            // With three points the legs run 0 to 1, 1 to 2, 2 to 0, then 0 to 1 again.
            if(nextID > points.Length-1)
            {
                nextID = 0;
            }
                
        }   
        else            
        {
            progress += Time.deltaTime * travelSpeed;
        }

        transform.position = Vector3.Lerp(points[currentID].position, points[nextID].position, progress);
    }
}
