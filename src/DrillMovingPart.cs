/*
 * Moves a part back and forth between its starting local position and targetPosition with HOTween
 * tweens, waiting a random time at each end and spinning the part while it travels. Update counts
 * the wait down only while no tween runs and starts the next leg when the wait reaches zero.
 * ReachedWaypoint, called when the tween completes, clears isMoving so the next wait begins.
 */
using UnityEngine;
using Holoville.HOTween;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;

public class DrillMovingPart : CachedMB {

	protected Tweener tween;
	
	public Vector3 targetPosition;
	public float transitionTime;
	public EaseType easeIn = EaseType.EaseInOutSine;
	public EaseType easeOut = EaseType.EaseInOutCubic;

	public float randomWaitOffset;
	public float waitBeforeMove;
	public float waitBeforeReturn;

	private float waitToAct;

	public AudioClip startMoveSound;
	public AudioClip endMoveSound;
	public bool onlyPlayAudioWhenMoving;

	private Vector3 startPosition;

	private bool isMoving;
	private bool returnJourney;

	private void Awake()
	{
		// Record starting position.
		startPosition = transform.localPosition;
		// The wait is the base delay plus a uniform offset; with waitBeforeMove 2 and
		// randomWaitOffset 0.5 it falls between 1.5 and 2.5 seconds.
		waitToAct = waitBeforeMove + Random.Range(-randomWaitOffset, randomWaitOffset);
	}
	
	void Update ()
	{
		if (!isMoving) 
		{
				if (waitToAct <= 0f) 
				{	
						TweenParms parm = new TweenParms();

						if (!returnJourney) {
								parm.Prop ("localPosition", targetPosition);
								parm.Ease (easeIn);
								returnJourney = true;
								// The wait for the following leg is set here, but it only counts
								// down after ReachedWaypoint clears isMoving.
								waitToAct = waitBeforeReturn + Random.Range(-randomWaitOffset, randomWaitOffset);
						} else {
								parm.Prop ("localPosition", startPosition);
								parm.Ease (easeOut);
								returnJourney = false;
								waitToAct = waitBeforeMove + Random.Range(-randomWaitOffset, randomWaitOffset);
						}
			
						parm.OnComplete (ReachedWaypoint);
						tween = HOTween.To (transform, transitionTime, parm);
						isMoving = true;

						if (startMoveSound) 
							AudioManager.Play(startMoveSound, transform.position, SoundType.Effects);

						if (audio && onlyPlayAudioWhenMoving) {
							AudioManager.Play(audio, SoundType.Effects);
						}
					
		        } 
				else 
				{
						waitToAct -= Time.deltaTime;
				}
		}

		// Adds 400 degrees per second of yaw, so a one-second leg turns the part 400 degrees.
		if(isMoving)
			transform.eulerAngles += new Vector3(0f, 400f, 0f) * Time.deltaTime;
    }
	
	private void ReachedWaypoint() 
	{
		isMoving = false;

		if (endMoveSound) 
			AudioManager.Play(endMoveSound, transform.position, SoundType.Effects);

		if (audio && onlyPlayAudioWhenMoving) {
			AudioManager.Pause(audio);
		}
	}
}
