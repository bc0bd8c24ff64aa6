/*
 * Places the flag at ground level and slides its moving part between two local positions by value
 * over the maximum.
 */
using UnityEngine;
using com.raldaRex.dv8;

public class TerritoryControlFlag : SkinnableObject
{
    [Header("Flag Properties")]
    public Transform movingPart;
    public Vector3 minPosition, maxPosition;

    private float _maxValue;

    public void Initialise(float x, float z, int maxValue)
    {
        _maxValue = maxValue;
        transform.position = new Vector3(x, 0, z);
    }

    public void SetValue(int value)
    {
        if (movingPart != null)
        {
            // Lerp clamps its factor, so with a maximum of 10 a value of 5 gives the midpoint and
            // 15 stays at maxPosition.
            movingPart.transform.localPosition = Vector3.Lerp(minPosition, maxPosition, value / _maxValue);
        }
    }
}
