/*
 * Passes eye, skin and hair colour changes to every CustomColors in its list, collected from child
 * objects when none were set.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomColorsController : MonoBehaviour
{
	public List<CustomColors> ColorizableObjects = new List<CustomColors>();

	void Start ()
	{
		// Only an empty list is filled, so a list assigned in the inspector is kept as is.
		if (ColorizableObjects.Count == 0)
		{
			ColorizableObjects.AddRange(GetComponentsInChildren<CustomColors>());
		}
	}

	public void SetEyeColor(float r, float g, float b)
	{
        foreach (CustomColors co in ColorizableObjects)
        {
            co.SetEyeColor(r, g, b);
        }
    }

	public void SetSkinColor(float r, float g, float b)
	{
		foreach (CustomColors co in ColorizableObjects)
        {
			co.SetSkinColor(r, g, b);
		}
	}

	public void SetHairColor(float r, float g, float b)
	{
		foreach (CustomColors co in ColorizableObjects)
        {
			co.SetHairColor(r, g, b);
		}
	}
}
