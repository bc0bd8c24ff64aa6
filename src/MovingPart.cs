/*
 * Moves this object back and forth between its starting local pose and a target local pose, using
 * paired position and rotation tweens. Each trip has a randomised wait before it. Update counts
 * the wait down only while no trip is running, then starts both tweens, flips returnJourney and
 * schedules the next wait. The position tween's completion calls ReachedWaypoint, which clears
 * isMoving so the countdown resumes. Optional sounds play at the start and end of each trip, and a
 * looping audio source can run only while the object is moving.
 */
using UnityEngine;

using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class MovingPart : CachedMB 
{
	/// <summary>
	/// The target position and rotation are local-space values, compared against the local pose
	/// captured in Awake.
	/// </summary>
	public Vector3 targetPosition;
	public Vector3 targetRotation;
    protected SimpleTween positionTween;
    protected SimpleTween rotationTween;
	
	public float transitionTime;
	public float randomWaitOffset;
	public float waitBeforeMove;
	public float waitBeforeReturn;
	
	public AudioClip startMoveSound;
	public AudioClip endMoveSound;
	
	public bool onlyPlayAudioWhenMoving = false;
	
	
	private float waitToAct = 0;
	private Vector3 startPosition = new Vector3(0,0,0);
	private Vector3 startRotation = new Vector3(0,0,0);
	private bool isMoving = false;
	private bool returnJourney = false;
		
	public LeanTweenType easeIn = LeanTweenType.easeInOutSine;
    public LeanTweenType easeOut = LeanTweenType.easeInOutCubic;
	
	void Awake ()
	{
		startPosition = transform.localPosition;
		startRotation = transform.localEulerAngles;
		
		// For example, a waitBeforeMove of 2 with a randomWaitOffset of 0.5 gives a first wait of
		// 1.5 to 2.5 seconds.
		waitToAct = waitBeforeMove + Random.Range(-randomWaitOffset, randomWaitOffset);
		
	}
	
	void Update()
	{
		if (!isMoving)
		{
			if (waitToAct <= 0)
			{
                // Tweens from the previous trip are removed before new ones are created, so two
                // tweens never drive the same transform at once.
                if (positionTween != null)
                    positionTween.Destroy();
                if (rotationTween != null)
                    rotationTween.Destroy();


                // The callbacks capture the GameObject so that, once Unity has destroyed it, a
                // tween stops itself instead of writing to a dead transform.
                var thisObject = this.gameObject;

				if (!returnJourney)
				{
                    
					positionTween = new SimpleTween();
					positionTween.easeType = easeIn;
					positionTween.Run(transitionTime, transform.localPosition, targetPosition, delegate(Vector3 val)
                        {
                            if (thisObject == null)
                            {
                                positionTween.Destroy();
                                return;
                            }

                            thisObject.transform.localPosition = val;
                        });
                    // Only the position tween reports completion. The rotation tween runs for the
                    // same transitionTime and needs no callback of its own.
                    positionTween.onComplete = ReachedWaypoint;
                
                    rotationTween = new SimpleTween();
                    rotationTween.easeType = easeIn;
                    rotationTween.Run(transitionTime, transform.localEulerAngles, targetRotation, delegate(Vector3 val)
                    {
                        if (thisObject == null)
                        {
                            positionTween.Destroy();
                            return;
                        }
                        thisObject.transform.localEulerAngles = val;
                    });


					returnJourney = true;
					// The wait for the return trip is set now, but it only counts down after
					// ReachedWaypoint clears isMoving.
					waitToAct = waitBeforeReturn + Random.Range(-randomWaitOffset, randomWaitOffset);
	
				}
				else
				{
				    positionTween = new SimpleTween();
					positionTween.easeType = easeIn;
                    // The return trip starts from the current local pose, not the target, so it
                    // also works if the outbound trip was cut short.
                    positionTween.Run(transitionTime, transform.localPosition, startPosition, delegate(Vector3 val)
                        {
                            if (thisObject == null)
                            {
                                positionTween.Destroy();
                                return;
                            }

                            thisObject.transform.localPosition = val;
                        });
                    positionTween.onComplete = ReachedWaypoint;
                
                    rotationTween = new SimpleTween();
					rotationTween.easeType = easeIn;
                    rotationTween.Run(transitionTime, transform.localEulerAngles, startRotation, delegate(Vector3 val)
                    {
                        if (thisObject == null)
                        {
                            positionTween.Destroy();
                            return;
                        }
                        thisObject.transform.localEulerAngles = val;
                    });

					returnJourney = false;
					waitToAct = waitBeforeMove + Random.Range(-randomWaitOffset, randomWaitOffset);
				}
				
				isMoving = true;
				
				if (startMoveSound)
				{
					AudioManager.Play(startMoveSound, this.transform.position, SoundType.Effects);
				}
				
				// The built-in audio source is started here and paused in ReachedWaypoint, so it
				// is only heard during a trip.
				if (audio && onlyPlayAudioWhenMoving)
				{
					AudioManager.Play(audio, SoundType.Effects);
				}
			}
			else
			{
				waitToAct -= Time.deltaTime;
			}
		}
	}
	
	void ReachedWaypoint()
	{
        if (gameObject == null)
            return;

		isMoving = false;
		
		if (endMoveSound)
		{
			AudioManager.Play(endMoveSound, this.transform.position, SoundType.Effects);
		}
		
		if (audio && onlyPlayAudioWhenMoving)
		{
			AudioManager.Pause(audio);
		}
	}
}
