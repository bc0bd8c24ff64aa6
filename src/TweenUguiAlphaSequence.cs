using UnityEngine;
using UnityEngine.UI;

//This component will tween through a series of alpha changes over a set period on an Image component
public class TweenUguiAlphaSequence : MonoBehaviour
{
	public float[] alphaValues; //Target alpha for each step
	public float[] interimDelays; //The delay after the previous step, before the next one happens
	public float[] transitionTimes; //How long this step will take
	public bool dontUseTimescale;

	Image thisGraphic;

	int step; //Which step in the sequence we're at
	int stepsCompleted; //How many steps have we done
	float stepTimer; //Timer for waiting between steps

	void Awake()
	{
		thisGraphic = gameObject.GetComponent<Image>();
		if (thisGraphic == null)
		{
			Debug.LogError("Can't find an Image!");
			Destroy(this);
		}
	}

	void Start()
	{
		if (alphaValues.Length > 0) //Any alpha values at all?
		{
			// Each step indexes the delay and transition arrays, so both must be at least as long
			// as alphaValues; longer arrays are accepted.
			if (interimDelays.Length < alphaValues.Length)
			{
				Debug.LogError("Delays should match number of alpha changes");
				Destroy(this);
				return;
			}
			else if (transitionTimes.Length < alphaValues.Length)
			{
				Debug.LogError("Transition times should match number of alpha changes");
				Destroy(this);
				return;
			}
			//Do we need to wait between steps? If not, we can just request the first transition right away
			if (interimDelays[0] <= 0)
			{
				thisGraphic.CrossFadeAlpha(alphaValues[step], transitionTimes[step], dontUseTimescale);
				step++;
			}
		}
		else
		{
			Debug.LogError("No alpha values to tween");
			thisGraphic.CrossFadeAlpha(0, 0, true);
			Destroy(this);
		}
	}

	void Update()
	{
		if (step < alphaValues.Length) //Are there more changes to do?
		{
			stepTimer += Time.deltaTime; //How long have we been waiting for
			// Each delay counts from the previous step's request, not from the end of its
			// transition, and the timer resets after every step.
			if (stepTimer > interimDelays[step])
			{
				thisGraphic.CrossFadeAlpha(alphaValues[step], transitionTimes[step], dontUseTimescale); //Wait over, do a transition
				Debug.Log("Fading Alpha");
				stepTimer = 0;
				step++;
			}
		}
	}
}
