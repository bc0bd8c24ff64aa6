/*
 * Instantiates a dialog prefab and places its RectTransform either at a random screen point or
 * offset from the previously spawned dialog, then optionally parents it. Spawn can be called
 * repeatedly, and lastPosition carries over between calls.
 */
using UnityEngine;

public class CreateDialog : MonoBehaviour {

    public GameObject dialogPrefab;
    public bool randomPosition;
    public Vector2 repeatOffset = new Vector2(4, 4);
    public bool parentToThis = true;
    public bool parentToParent;

    Vector2 lastPosition;

    public void Spawn () {

        Vector3 position = transform.position;

        GameObject dialogObject = Instantiate(dialogPrefab, position, Quaternion.identity) as GameObject;

        RectTransform rectTransform = dialogObject.GetComponent<RectTransform>();

        if (rectTransform == null)
        {
            Debug.LogError("Cannot find rect transform!");
        }
        else if (randomPosition)
        {
            rectTransform.position = new Vector2(Random.Range(0, Screen.width), Random.Range(0, Screen.height));
        }
        else
        {
            // lastPosition starts at (0,0), so with the default offset of (4,4) the dialogs land
            // at (4,4), (8,8), (12,12) and so on.
            rectTransform.position = lastPosition + repeatOffset;
            lastPosition = rectTransform.position;
        }


        // parentToThis takes precedence when both flags are set, and with neither set the dialog
        // stays at the scene root.
        if (parentToThis)
        {
            dialogObject.transform.SetParent(transform);
        }
        else if (parentToParent)
        {
            dialogObject.transform.SetParent(transform.parent);
        }
    }    
}
