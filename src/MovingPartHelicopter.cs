using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using com.raldaRex.dv8;

//This object moves to a target, then to an end point, then back to the start, waiting between each move, and repeats
public class MovingPartHelicopter : CachedMB
{
	protected Tweener tween; //Tween we're using to interpolate between waypoints

	public Vector3 targetPosition; //Waypoints in local space
	public Vector3 targetRotation;
	public Vector3 endPosition;
	public Vector3 endRotation;

	public float transitionTime; //How long to interpolate between waypoints for
	public float randomWaitOffset; //How much to randomly vary the wait times between repeats

	public float waitBeforeMove; //Time to wait before starting to move again
	public float waitBeforeReturn;

	public AudioClip startMoveSound; //SFX to play when we start moving
	public AudioClip endMoveSound; //SFX to play when we stop moving
	public bool onlyPlayAudioWhenMoving; //Should the audio source only play while we are moving?

	float waitToAct; //How much time we're waiting before doing something

	Vector3 startPosition; //These two are the original transform props
	Vector3 startRotation;

	bool isMoving;

	//Since OnLand and Take off are different, can change these
	public EaseType easeIn = EaseType.EaseInOutSine;
	public EaseType easeOut = EaseType.EaseInOutCubic;

	public GameObject helicopter;
	/// <summary>
	/// The cycle runs 1 to target, 2 to end, and any other value back to start with the helicopter
	/// hidden.
	/// </summary>
	int returnState = 1;

	void Awake()
	{
		startPosition = transform.localPosition;
		startRotation = transform.localEulerAngles;

		// Waits vary by up to plus or minus randomWaitOffset, so 3 ± 1 gives 2 to 4 seconds; a
		// negative result acts on the next frame.
		waitToAct = waitBeforeMove + (Random.Range(-randomWaitOffset, randomWaitOffset));
		// Hidden until the first leg begins.
		helicopter.SetActive(false);
	}

	void Update()
	{
		if (!isMoving) //Are we waiting around?
		{
			//Just waiting
			if (waitToAct <= 0)
			{
				TweenParms parms = new TweenParms();
				if (returnState == 1)
				{
					helicopter.SetActive(true);
					parms.Prop("localPosition", targetPosition);
					parms.Prop("localRotation", targetRotation);
					parms.Ease(easeIn);

					returnState = 2;
					// This wait only counts down after the tween completes, since the countdown
					// runs only while not moving.
					waitToAct = waitBeforeReturn + (Random.Range(-randomWaitOffset, randomWaitOffset)); //Wait for a bit after it reaches its new destination
				}
				else if (returnState == 2)
				{
					helicopter.SetActive(true);
					parms.Prop("localPosition", endPosition);
					parms.Prop("localRotation", endRotation);
					parms.Ease(easeOut);

					returnState = 3;
					waitToAct = waitBeforeMove + (Random.Range(-randomWaitOffset, randomWaitOffset)); //Wait for a bit
				}
				else
				{
					// The helicopter is deactivated when the return leg starts, not when it ends.
					helicopter.SetActive(false);
					parms.Prop("localPosition", startPosition);
					parms.Prop("localRotation", startRotation);
					parms.Ease(easeOut);

					returnState = 1;
					waitToAct = waitBeforeMove + (Random.Range(-randomWaitOffset, randomWaitOffset));
				}


				parms.OnComplete(ReachedWaypoint); //Request a callback on the OnComplete delegate to switch targets
				// Every leg takes transitionTime seconds; ReachedWaypoint clears isMoving, and no
				// new leg starts before then.
				tween = HOTween.To(transform, transitionTime, parms); //Tell HOTween to pull the strings
				isMoving = true;

				//Play a starting move audio clip if we've got one
				if (startMoveSound)
				{
					com.raldaRex.dv8.game.AudioManager.Play(startMoveSound, transform.position, SoundType.Effects);
				}
				// This object's audio source starts with each leg and pauses on arrival, only when
				// onlyPlayAudioWhenMoving is set.
				if (audio)
				{
					if (onlyPlayAudioWhenMoving)
					{
						com.raldaRex.dv8.game.AudioManager.Play(audio, SoundType.Effects);
					}
				}


			}
			else //Not ready to exit the station yet, wait a bit
			{
				waitToAct -= Time.deltaTime;
			}
		}
	}

	//OnComplete delegate, switches target waypoints
	void ReachedWaypoint()
	{
		isMoving = false;

		//Play an end move audio clip if we've got one
		if (endMoveSound)
		{
			com.raldaRex.dv8.game.AudioManager.Play(endMoveSound, transform.position, SoundType.Effects);
		}

		if (audio)
		{
			if (onlyPlayAudioWhenMoving)
			{
				com.raldaRex.dv8.game.AudioManager.Pause(audio);
			}
		}
	}
}
