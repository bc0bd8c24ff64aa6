/*
 * Keeps a UI element over a world object. Each frame it converts the target's position to screen
 * pixels through the chosen camera, or Camera.main if none is set, and writes that position plus
 * offsetPosition to the anchored position. If the target or the RectTransform is missing, the
 * component removes itself.
 */
using UnityEngine;

public class Track3DObject : MonoBehaviour {

    public Transform targetToTrack;

    public Vector2 offsetPosition;

    public Camera cameraToUse;

    Vector3 screenPos;
    RectTransform rectTransform;
	// Use this for initialization
	void Start () {
        rectTransform = gameObject.GetComponent<RectTransform>();

        if (targetToTrack == null)
        {
            Debug.LogError("Cannot track target! No target specified.");
            Destroy(this);
        }
        else if(rectTransform == null)
        {
            Debug.LogError("This script must be attached to a uGUI object with RectTransform.");
            Destroy(this);
        }

        if (cameraToUse == null)
        {
            cameraToUse = Camera.main;
        }
	}
	
	// Update is called once per frame
	void Update () {
        screenPos = cameraToUse.WorldToScreenPoint(targetToTrack.position);
        rectTransform.anchoredPosition = new Vector2(screenPos.x + offsetPosition.x, screenPos.y + offsetPosition.y);
	}
}
