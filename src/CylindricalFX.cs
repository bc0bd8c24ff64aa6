using UnityEngine;

//An FX with a cylindrical shape, can be used as part of a shockwave, explosion etc. Will update periodically during runtime
[ExecuteInEditMode]
public class CylindricalFX : MonoBehaviour
{
	public Transform topHandle; //The transform that can adjust the height and radius of the top of the cylinder
	public Transform bottomHandle;
	public GameObject sprite; //The renderer that we'll alter the alpha of if we have behaviours

	float radius1 = 1;
	float radius2 = 1;
	float height = 2;
	float alpha = 1;

	public bool looping; //Should we loop back to the start?
	public CYL_STATE startState; //The state the cylindrical FX should start with
	public CYL_STATE[] behaviour; //List of transformations we will run through in the game

	public int currentBehaviour; //Which transformation we're on now
	float timeOnThisBehaviour; //How long we've doing this part of the behaviour

	float behaviourProgress; //How far through this behaviour's interpolation we are

	Color alphaColour;

	void Start()
	{
		SetToState(startState);
	}

	/// <summary>
	/// Runs in edit mode too, so the handles mirror the stored radii and height in the editor;
	/// behaviours advance only while playing.
	/// </summary>
	void Update()
	{
		//Handle adjusting the height and radii via our debug handles for editing and making sure they match when the object is run in-game
		if (topHandle)
		{
			topHandle.localScale = new Vector3(radius1, radius1, radius1);
			// Only the top handle moves with height; the bottom handle's position is left
			// untouched.
			topHandle.localPosition = new Vector3(0, height, 0);
		}
		if (bottomHandle)
		{
			bottomHandle.localScale = new Vector3(radius2, radius2, radius2);
		}

		//Playing, active in the scene? Do the behaviours if so
		if (Application.isPlaying)
		{
			if (sprite)
			{
				alphaColour = new Color(1f, 1f, 1f, alpha);
				// Reading .material gives this renderer its own material copy, so the tint does
				// not reach other objects sharing the material.
				sprite.GetComponent<Renderer>().material.SetColor("_TintColor", alphaColour);
			}

			if (behaviour.Length > currentBehaviour) //If all the behaviours have been done, stop now
			{
				// Each behaviour spends timeTaken interpolating, then waits a further wait seconds
				// before snapping exactly to its values.
				if (timeOnThisBehaviour > behaviour[currentBehaviour].timeTaken) //Has the interpolation been done?
				{
					//Yes, finished! Wait a bit before moving on to the next behaviour
					if (timeOnThisBehaviour > (behaviour[currentBehaviour].timeTaken + behaviour[currentBehaviour].wait))
					{
						//Wait over
						SetToState(behaviour[currentBehaviour]);
						currentBehaviour++;
						timeOnThisBehaviour = 0;
					}
					else
					{
						timeOnThisBehaviour += Time.deltaTime; //Waiting!
					}
				}
				else
				{
					//Interpolate towards this behaviour
					LerpToBehaviour(currentBehaviour);
					timeOnThisBehaviour += Time.deltaTime;
				}
			}
			else //We've reached the end of our behaviour list, set back to start or leave this script
			{
				if (looping)
				{
					// Looping snaps to startState without easing, and the next frame lerps from
					// startState toward behaviour 0.
					SetToState(startState);
					currentBehaviour = 0;
				}
			}
		}
	}

	//Set this behaviour to the state speciified
	void SetToState(CYL_STATE state)
	{
		radius1 = state.radius1;
		radius2 = state.radius2;
		height = state.height;
		alpha = state.alpha;
	}

	//Lerp from the previous behaviour to the one at this index
	void LerpToBehaviour(int idx)
	{
		CYL_STATE lastState = new CYL_STATE();

		if (idx == 0) //Got to go back to the start of the chain of behaviours?
		{
			// Behaviour 0 eases from startState; later ones ease from the previous entry's values,
			// not from the cylinder's current shape.
			lastState = startState;
		}
		else //Get the last behaviour we did
		{
			lastState = behaviour[idx-1];
		}
		// Progress runs from 0 to 1 over timeTaken: 0.5 s into a 2 s behaviour gives 0.25.
		// Mathf.Lerp clamps, so a late frame cannot overshoot.
		behaviourProgress = timeOnThisBehaviour / behaviour[idx].timeTaken;

		//Use Lerp with the last behaviour and this one
		radius1 = Mathf.Lerp(lastState.radius1, behaviour[idx].radius1, behaviourProgress);
		radius2 = Mathf.Lerp(lastState.radius2, behaviour[idx].radius2, behaviourProgress);
		height = Mathf.Lerp(lastState.height, behaviour[idx].height, behaviourProgress);
		alpha = Mathf.Lerp(lastState.alpha, behaviour[idx].alpha, behaviourProgress);
	}

	/// <summary>
	/// Serializable so arrays of states can be edited in the inspector.
	/// </summary>
	[System.Serializable]
	public class CYL_STATE
	{
		//A state the cylinder can be in, with a rate of change to the state
		public float wait; //How long to wait before starting this transformation
		public float timeTaken = 1; //How long to transform over
		public float radius1 = 1;
		public float radius2 = 1;
		public float height = 2;
		public float alpha = 1;
	}
}
