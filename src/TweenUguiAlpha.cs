using UnityEngine;
using UnityEngine.UI;

//This component will request a transition to a target alpha value on an Image component
public class TweenUguiAlpha : MonoBehaviour
{
	/// <summary>
	/// Both alphas are applied through CrossFadeAlpha, which tweens the rendered alpha without
	/// changing the Image's colour.
	/// </summary>
	public float startingAlpha;
	public float targetAlpha;
	public float transitionTime;
	public bool dontUseTimescale;

	Image thisGraphic;

	void Awake()
	{
		thisGraphic = gameObject.GetComponent<Image>();
		if (thisGraphic == null)
		{
			Debug.LogError("Can't find an Image!");
			// The component removes itself, since every fade needs the Image.
			Destroy(this);
			return;
		}

		// A zero duration applies the starting alpha at once, so the image begins at startingAlpha
		// before any fade is requested.
		thisGraphic.CrossFadeAlpha(startingAlpha, 0, dontUseTimescale); 
	}
	
	//Request a transition to the target alpha
	public void FadeTo()
	{
		thisGraphic.CrossFadeAlpha(targetAlpha, transitionTime, dontUseTimescale);
	}
	
	//Request a transition to the starting alpha
	public void FadeBack()
	{
		thisGraphic.CrossFadeAlpha(startingAlpha, transitionTime, dontUseTimescale);
	}
}
