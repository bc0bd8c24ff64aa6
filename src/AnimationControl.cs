/*
 * Plays a named Animator state either at once or after a real-time delay, then watches each frame
 * for the animator to settle back in the idle state. When that happens it calls Stop and fires the
 * idle callback once. A delayed Play only records a due time, and Update starts the animation when
 * that time has passed.
 */
using UnityEngine;

public class AnimationControl : CachedMB {
	[Header("References")]
	public Animator animator;

	[Header("States")]
	public string playState;
	public string idleState;

	public bool IsPlaying {get; protected set;}	
	private OnIdleCallback _idleCallback;
	private float _delayedPlayTime;

	public delegate void OnIdleCallback();

	/// <summary>
	/// The due time uses realtimeSinceStartup, so Time.timeScale does not stretch the delay.
	/// forcePlayAgain clears IsPlaying so that Update's pending branch can start a clip that is
	/// already running.
	/// </summary>
	public void Play(float delay, OnIdleCallback idleCallback = null, bool forcePlayAgain = false) {
		_delayedPlayTime = Time.realtimeSinceStartup + delay;
		_idleCallback = idleCallback;
		
		if (forcePlayAgain) {
			IsPlaying = false;
		}
	}

	public void Play(OnIdleCallback idleCallback = null) {
		_idleCallback = idleCallback;

		animator.Play(playState, 0, 0f);
		OnPlay();
		IsPlaying = true;
		// Zeroing the due time keeps Update's `0 < _delayedPlayTime` check from replaying the
		// clip.
		_delayedPlayTime = 0.0f;
	}

	public void Stop() {
		animator.Play(idleState);
		IsPlaying = false;
		OnStop();
	}

	void Update() {

		if (!IsPlaying) {
			if (0 < _delayedPlayTime && _delayedPlayTime <= Time.realtimeSinceStartup) {
				Play(_idleCallback);
			}

			return;
		}

		// The transition check means a blend into idle only counts once it has fully finished.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName(idleState) && !animator.IsInTransition(0)) {
			Stop();

			if (_idleCallback != null) {
				// Cleared before the call so it runs once per play.
				OnIdleCallback callback = _idleCallback;
				_idleCallback = null;
				callback();
			}
		}		

	}

	protected void OnPlay() {

	}

	protected void OnStop() {

	}
}
