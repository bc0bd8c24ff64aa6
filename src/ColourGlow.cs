/*
 * Ping-pongs a colour between startColour and endColour, one leg per transitionTime seconds, and
 * sends each frame's value to the callback given to Init. Enable restarts at startColour heading
 * towards endColour; Disable stops updating and sends startColour once.
 */
using UnityEngine;

public class ColourGlow : MonoBehaviour
{
	[HideInInspector]public Color startColour;
	[HideInInspector]public Color endColour;
	public float transitionTime;

	private System.Action<Color> _callback;
	private float _tracker;
	private bool _fadeDown;

	public void Init (System.Action<Color> updateCallback)
	{
		_callback = updateCallback;
	}

	public void Enable ()
	{
		this.enabled = true;
		_fadeDown = false;
		_tracker = 0;
	}

	public void Disable ()
	{
		this.enabled = false;
		InvokeCallback(startColour);
	}

	void Update ()
	{
		_tracker += Time.deltaTime / transitionTime;

		Color update;

		if(_fadeDown)
		{
			update = Color.Lerp(endColour, startColour, _tracker);
		}
		else
		{
			update = Color.Lerp(startColour, endColour, _tracker);
		}

		// Reaching 1 flips the direction and restarts the leg at 0.
		if(_tracker >= 1)
		{
			_fadeDown = !_fadeDown;
			_tracker = 0;
		}

		InvokeCallback (update);
	}

	private void InvokeCallback (Color update)
	{
		if(_callback != null)
			_callback(update);
	}
}
