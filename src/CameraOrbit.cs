/*
 * Keeps this object on a target each frame, turns it from mouse motion built up while the right
 * button is held, and pulls it back along its own z axis by a smoothed, clamped zoom distance.
 * Update resets the position to the target before translating, so the pull-back does not pile up
 * across frames. Cap keeps the zoom offset inside the two extents.
 */
using UnityEngine;


[System.Serializable]
public class CameraOrbit : MonoBehaviour
{
    public Transform cameraTarget;
    public float cameraSpeed;
    public float cameraDistance;
    public float cameraSnappy;
    public bool invertMouse;
    public float zoomInExtent;
    public float zoomOutExtent;
    public float zoomSpeed;

    private float cameraX;
    private float cameraY;
    private float zoomAmount;
    private float currentCamZ;


    public CameraOrbit()
    {
        this.cameraSpeed = 500f;
        this.cameraDistance = 5f;
        this.cameraSnappy = 0.5f;
        this.zoomInExtent = 3f;
        this.zoomOutExtent = 40f;
        this.zoomSpeed = 500f;
    }

    // Methods
    public virtual void Update()
    {
        if (this.cameraTarget)
        {
            base.transform.position = this.cameraTarget.position;
            if (Input.GetMouseButton(1))
            {
                // cameraX and cameraY are absolute target angles in degrees, built up from raw
                // mouse deltas scaled by cameraSpeed.
                this.cameraX += Input.GetAxis("Mouse X") * this.cameraSpeed;
                if (this.invertMouse)
                {
                    this.cameraY += Input.GetAxis("Mouse Y") * this.cameraSpeed;
                }
                else
                {
                    this.cameraY -= Input.GetAxis("Mouse Y") * this.cameraSpeed;
                }
                // LerpAngle takes the shortest way round 360 degrees and closes the cameraSnappy
                // fraction of the remaining gap each frame; at 0.5, a 40 degree gap becomes 20.
                float num = Mathf.LerpAngle(base.transform.eulerAngles.y, this.cameraX, this.cameraSnappy);
                Vector3 eulerAngles = base.transform.eulerAngles;
                eulerAngles.y = num;
                base.transform.eulerAngles = eulerAngles;
                num = Mathf.LerpAngle(base.transform.eulerAngles.x, this.cameraY, this.cameraSnappy);
                Vector3 vector = base.transform.eulerAngles;
                vector.x = num;
                base.transform.eulerAngles = vector;
            }
            this.zoomAmount += -Input.GetAxis("Mouse ScrollWheel") * this.zoomSpeed;
            // Bounds the offset so the total distance stays within the extents: with the defaults
            // the offset runs from -2 to 35, giving 3 to 40 units.
            this.zoomAmount = this.Cap(this.zoomAmount, this.zoomInExtent - this.cameraDistance, this.zoomOutExtent - this.cameraDistance);
            this.currentCamZ = Mathf.Lerp(this.currentCamZ, this.cameraDistance + this.zoomAmount, this.cameraSnappy);
            base.transform.Translate(new Vector3(0f, 0f, -this.currentCamZ), Space.Self);
        }
    }




    public virtual float Cap(float val, float min, float max)
    {
        return ((val >= min) ? ((val <= max) ? val : max) : min);
    }
}
