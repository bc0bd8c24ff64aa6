/*
 * Each frame, places this plane just beyond the main camera's near clip plane, turns it to face
 * the camera and scales it to fill the view.
 */
using UnityEngine;

public class PlaneFillScreen : CachedMB
{
	void Update ()
	{
	    Camera cam = Camera.main;

        float zPosition = (cam.nearClipPlane + 0.01f);

        transform.position = cam.transform.position + cam.transform.forward * zPosition;
        transform.LookAt(cam.transform);
        transform.Rotate(90, 0, 0);
        // The view height at distance d is 2·d·tan(fov/2), divided by 10 because Unity's default
        // plane mesh is 10 units wide.
        float basePlaneSize = ((Mathf.Tan(cam.fieldOfView * Mathf.Deg2Rad * 0.5f) * zPosition * 2.0f) / 10.0f);
        transform.localScale = new Vector3(basePlaneSize * cam.aspect, 1.0f, basePlaneSize);

	}
}
