using UnityEngine;
using com.raldaRex.dv8.util;
using com.raldaRex.dv8.game;

/// <summary>
/// Full-screen overlay: TransitionOut plays the close animation, TransitionIn reopens it. Each
/// callback runs once the animator settles in its target state.
/// </summary>
public class DialogTransition : DialogBaseUI
{
	[Header("References")]
	public Animator animator;

	//this variable gets set when we want to transition to the out animation
	bool _transitioningOut;
	// the callback to call when we're done with the animation
	ReturnVoid _activeCallback;
	// the animation state we want to see before we're done
	string _targetState;
	
	public bool IsTransitioning()
	{
		return !string.IsNullOrEmpty(_targetState);
	}
	
	public void TransitionOut(ReturnVoid callback = null)
	{
		// A second TransitionOut while one is pending is not queued; its callback runs at once.
		if (_transitioningOut)
		{
			DBG.Warning(L.Log("DialogTransition::DoTransitionOut", "A transition is already active.. calling callback now!"));
			
			if (callback != null)
				callback();
			
			return;
		}
		
		gameObject.SetActive(true);
		
		animator.SetBool("MapLoaded",false);
		_transitioningOut = true;
		_activeCallback = callback;
		_targetState = "MapClosed";
	}
	
	public void TransitionIn(ReturnVoid callback = null)
	{
		// TransitionIn is valid only after TransitionOut; otherwise its callback runs immediately.
		if (_transitioningOut)
		{
			animator.SetBool("MapLoaded",true);
			_transitioningOut = false;
			_activeCallback = callback;
			_targetState = "MapOpen";
		}
		else
		{
			DBG.Warning(L.Log("DialogTransition::DoTransitionIn", "A transition is not active.. calling callback now!"));
			
			if (callback != null)
				callback();
		}
	}
	
	void Update()
	{
		if (!string.IsNullOrEmpty(_targetState))
		{
			// The state must be reached and no blend may still be running, or the callback would
			// fire mid-animation.
			if (animator.GetCurrentAnimatorStateInfo(0).IsName(_targetState) && !animator.IsInTransition(0))
			{
				// hide this thing so it doesn't block stuff
				if (!_transitioningOut)
					gameObject.SetActive(false);
				
				_targetState = null;

				if (_activeCallback != null)
				{
					_activeCallback();
				}
			}
		}
	}
}
