using UnityEngine;

//Independent, random position wobbling and spinning, mostly for helicopter style models (or just funny ones)
public class HoverWobble : MonoBehaviour
{
	public bool holdPosition = true; //Should the wobble be relative to the start point on each axis, or relative to the last wobble
	public Vector3 posWobble = Vector3.one; //The strength of random position change per second
	public float posWobbleSpeed = 1f; //How quickly we interpolate between positions, slower = more robotic, faster = more jerky
	public bool localSpace = true; //Should position wobble be applied in local space or world space
	public Vector3 rotWobble = Vector3.one; //Vector containing the strength of rotation change per second
	public Vector3 rotLimits = new Vector3(5, 5, 5); //Maximum amount of rotation change from original rotation

	Vector3 startPoint; //Original position
	float lerpPosProgress; //The lerp position of the transition between two positions
	Vector3 lerpPosTarget; //The target position for the current wobble

	float startRotX; //Rotation before wobbling
	float startRotY;
	float startRotZ;
	 
	float thisRotX; //Current rotation
	float thisRotY;
	float thisRotZ;

	float deltaRotX; //Current rotation change per second
	float deltaRotY;
	float deltaRotZ;

	Vector3 lastLerpTarget; //The previous target position

	/// <summary>
	/// The start point is read in whichever space localSpace selects, and positions are later
	/// written in that same space.
	/// </summary>
	void Awake()
	{
		if (localSpace)
		{
			startPoint = transform.localPosition;
		}
		else
		{
			startPoint = transform.position;
		}
		lastLerpTarget = startPoint;

		// Rotation always works in local Euler angles, whatever localSpace says.
		startRotX = transform.localEulerAngles.x;
		startRotY = transform.localEulerAngles.y;
		startRotZ = transform.localEulerAngles.z;

		thisRotX = transform.localEulerAngles.x;
		thisRotY = transform.localEulerAngles.y;
		thisRotZ = transform.localEulerAngles.z;
	}
	
	void Update ()
	{
		//New target position
		if (lerpPosProgress <= 0)
		{
			// Each axis offset lies within plus or minus posWobble; for example, posWobble.x = 1
			// gives x between -1 and 1.
			lerpPosTarget = new Vector3(Random.Range(-posWobble.x, posWobble.x), Random.Range(-posWobble.y, posWobble.y), Random.Range(-posWobble.z, posWobble.z));
		
			if (holdPosition) //Are we wobbling relative to the start point?
			{
				lerpPosTarget += startPoint;
			}
			else //Wobbling relative to the last target
			{
				// Unheld wobble chains from target to target, so the object can drift away from
				// its start.
				lerpPosTarget += lastLerpTarget;
			}

			// Progress is nudged above zero so the next frame lerps instead of picking another
			// target; this first step ignores posWobbleSpeed.
			lerpPosProgress += Time.deltaTime;
		}
		else if (lerpPosProgress >= 1f) //Reached target position, make a new one from the last position
		{
			if (localSpace) //World VS Local spaces
			{
				// Snaps to the finished target before it becomes the new origin; progress resets
				// to zero, which picks a fresh target next frame.
				transform.localPosition = Vector3.Lerp(lastLerpTarget, lerpPosTarget, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, lerpPosProgress)));
			}
			else
			{
				transform.position = Vector3.Lerp(lastLerpTarget, lerpPosTarget, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, lerpPosProgress)));
			}

			lastLerpTarget = lerpPosTarget;
			lerpPosProgress = 0;
		}
		else //Lerp between two points
		{
			if (localSpace)
			{
				// SmoothStep applied twice flattens both ends: at progress 0.25 one pass gives
				// 0.156, two give about 0.066.
				transform.localPosition = Vector3.Lerp(lastLerpTarget, lerpPosTarget, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, lerpPosProgress)));
			}
			else
			{
				transform.position = Vector3.Lerp(lastLerpTarget, lerpPosTarget, Mathf.SmoothStep(0, 1, Mathf.SmoothStep(0, 1, lerpPosProgress)));
			}
			// One wobble lasts about 1 / posWobbleSpeed seconds, so a speed of 2 gives half a
			// second.
			lerpPosProgress += Time.deltaTime * posWobbleSpeed;
		}

		// Rotation is velocity based: each frame a random push changes the per-second rate, so the
		// angle carries momentum.
		if (rotWobble.magnitude > 0) //Are we rotating at all?
		{
			//X axis rotating
			if (CompareAngle(thisRotX, startRotX + rotLimits.x, true)) //Is this time past the limit?
			{
				// Past the upper limit only negative pushes are added; the rate is never reset, so
				// the angle can overshoot before turning back.
				deltaRotX += Random.Range(-rotWobble.x, 0); //Yes, this time lets snap back a bit
			}
			else if (CompareAngle(thisRotX, startRotX - rotLimits.x, false)) //Are we below to limit?
			{
				deltaRotX += Random.Range(0, rotWobble.x); //Yes, this time lets snap forward a bit
			}
			else //Nope, random change either way
			{
				deltaRotX += Random.Range(-rotWobble.x, rotWobble.x);
			}
			thisRotX += deltaRotX * Time.deltaTime; //We store our angles as floats with no limit

			//Y axis rotating
			if (CompareAngle(thisRotY, startRotY + rotLimits.y, true)) //etc.
			{
				deltaRotY += Random.Range(-rotWobble.y, 0);
			}
			else if (CompareAngle(thisRotY, startRotY - rotLimits.y, false))
			{
				deltaRotY += Random.Range(0, rotWobble.y);
			}
			else
			{
				deltaRotY += Random.Range(-rotWobble.y, rotWobble.y);
			}
			thisRotY += deltaRotY * Time.deltaTime;

			//Z axis rotating
			if (CompareAngle(thisRotZ, startRotZ + rotLimits.z, true)) //etc.
			{
				deltaRotZ += Random.Range(-rotWobble.z, 0);
			}
			else if (CompareAngle(thisRotZ, startRotZ - rotLimits.z, false))
			{
				deltaRotZ += Random.Range(0, rotWobble.z);
			}
			else
			{
				deltaRotZ += Random.Range(-rotWobble.z, rotWobble.z);
			}
			thisRotZ += deltaRotZ * Time.deltaTime;
			transform.localEulerAngles = new Vector3(thisRotX, thisRotY, thisRotZ);
		}
	}

	//Helps with checking rotations, by fixing the float rotation past 360
	bool CompareAngle(float a, float b, bool checkGreater)
	{
		//If angle is above 180, make it negative by subtracting 360
		if (a > 180)
		{
			// Only one 360 wrap is applied: 350 becomes -10, but 600 becomes 240.
			a -= 360;
		}
		else if (a < -180)
		{
			a += 360;
		}

		if (b > 180)
		{
			b -= 360;
		}
		else if (b < -180)
		{
			b += 360;
		}

		// Comparisons are strict, so an angle exactly at the limit counts as inside it.
		if (checkGreater)
		{
			if (a > b)
			{
				return true;
			}
		}
		else
		{
			if (a < b)
			{
				return true;
			}
		}

		return false;
	}
}
