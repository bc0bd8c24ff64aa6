/*
 * Spins an object about its Z axis at currentSpeed degrees per second. When changeInterval is
 * positive, it re-rolls the speed and interval each time the interval elapses and can also flip
 * the direction.
 */
using UnityEngine;

public class ImageRotator : MonoBehaviour {
    public float rotationSpeed = 1f;
    public float changeInterval;
    public bool alternateDirection;

    public bool randomSpeedChanges;
    public bool randomIntervalChanges;

    public float ratioSpeedChange = 0.5f;
    public float ratioIntervalChange = 0.5f;

    float currentSpeed;
    float currentInterval;

    float changeTimer;

    void Start()
    {
        currentSpeed = rotationSpeed;
        currentInterval = changeInterval;
    }

    // gameobject rotation method, always used
    void Update()
    {
        transform.Rotate(Vector3.forward, currentSpeed * Time.deltaTime);

        if (changeInterval > 0f)
        {
            changeTimer += Time.deltaTime;

            if (changeTimer > currentInterval)
            {
                currentInterval = changeInterval;

                if (alternateDirection)
                    rotationSpeed = -rotationSpeed;

                currentSpeed = rotationSpeed;

                if (randomSpeedChanges)
                    currentSpeed = Random.Range(rotationSpeed * ratioSpeedChange, rotationSpeed);

                if (randomIntervalChanges)
                    currentInterval = Random.Range(changeInterval * ratioIntervalChange, changeInterval);

                changeTimer = 0f;
            }
        }
    }
}
