/*
 * Makes a UI Image pulse by driving its size and anchored position from one sine wave of the time
 * since level load. The size and position captured in Start serve as the full size and the centre.
 * Height and width follow the absolute sine, so they swing between zero and full size, while the
 * position swings by up to fluxVector on either side of where it started.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageSinFlux : MonoBehaviour {
    Image thisImage;

    public float sinSpeed = 1f;

    public bool fluxHeight = true;
    public bool fluxWidth;

    public Vector2 fluxVector;
    public bool randomStartPoint = true;

    float maxHeight;
    float maxWidth;

    float sourceX;
    float sourceY;

    float offset;
    float newRectHeight;
    float newRectWidth;
    float newRectY;
    float newRectX;

    void Start () {
        thisImage = gameObject.GetComponent<Image>();

        if (thisImage == null)
        {
            Debug.LogError("Script requires image component, self destructing");
            Destroy(gameObject);
        }

        maxHeight = thisImage.rectTransform.rect.height;
        maxWidth = thisImage.rectTransform.rect.width;

        sourceX = thisImage.rectTransform.anchoredPosition.x;
        sourceY = thisImage.rectTransform.anchoredPosition.y;

        if (randomStartPoint)
        {
            // A random phase between 0 and 1 radian keeps several copies from pulsing in step.
            offset = Random.value;
        }
    }
	
	void Update () {
        if (fluxHeight)
            newRectHeight = maxHeight * Mathf.Abs(Mathf.Sin(offset + Time.timeSinceLevelLoad * sinSpeed));
        else
            newRectHeight = maxHeight;

        if (fluxWidth)
            newRectWidth = maxWidth * Mathf.Abs(Mathf.Sin(offset + Time.timeSinceLevelLoad * sinSpeed));
        else
            newRectWidth = maxWidth;

        if (fluxVector.magnitude > 0)
        {
            newRectX = sourceX + fluxVector.x * Mathf.Sin(offset + Time.timeSinceLevelLoad * sinSpeed);
            newRectY = sourceY + fluxVector.y * Mathf.Sin(offset + Time.timeSinceLevelLoad * sinSpeed);
        }
        else
        {
            newRectX = sourceX;
            newRectY = sourceY;
        }

       thisImage.rectTransform.anchoredPosition = new Vector2(newRectX, newRectY);       
       thisImage.rectTransform.sizeDelta = new Vector2(newRectWidth, newRectHeight);
       
    }
}
