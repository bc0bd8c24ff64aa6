/*
 * Shows a text panel that starts hidden and is opened and closed by other code, optionally
 * animated through AnimationControl components that Awake builds from the animator and the state
 * names.
 */
using UnityEngine;
using UnityEngine.UI;

public class Advisor : MonoBehaviour
{
	[Header("Animations")]
	public Animator animator;
	public string openAnimation;
	public string openIdle;
	public string closeAnimation;
	public string closeIdle;

	[Header("Components")]
	public Image image;
	public Text displayText;

	private AnimationControl _openAnimation;
	private AnimationControl _closeAnimation;

	// Use this for initialization
	void Awake ()
	{
		// Hide on start, make Open externally called
		gameObject.SetActive (false);

		// Animation controls are built only when an animator is assigned; without one, Open and
		// Close just show or hide the object.
		if (animator != null) {
			if (openAnimation != null) {
				_openAnimation = gameObject.AddComponent<AnimationControl> ();
				_openAnimation.animator = animator;
				_openAnimation.playState = openAnimation;
				_openAnimation.idleState = openIdle;
			}

			if (closeAnimation != null) {
				_closeAnimation = gameObject.AddComponent<AnimationControl> ();
				_closeAnimation.animator = animator;
				_closeAnimation.playState = closeAnimation;
				_closeAnimation.idleState = closeIdle;
			}
		}

	}

	private void SetText(string text)
	{
		displayText.text = text;
	}

	public void Open(string text)
	{
		gameObject.SetActive (true);
		SetText (text);


		// Play Animation
		if (_openAnimation != null) _openAnimation.Play(null);
	}

	public void Close(bool instant)
	{
		// With instant set, or with no close control, the object hides at once; otherwise Hide is
		// passed to the close control as its callback.
		if (instant || _closeAnimation == null) {
			Hide ();
		} else if(_closeAnimation != null) {
			// Play closing animation
			_closeAnimation.Play(Hide);
		}
	}

	// Close it up
	private void Hide()
	{
		gameObject.SetActive (false);
	}
}
