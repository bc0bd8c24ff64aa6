/*
 * Keeps a CanvasGroup-based UI element alive for lifeTime seconds after Show, or after Awake
 * unless hideOnAwake is set, then optionally fades its alpha over fadeTime before dying. Dying
 * calls onDeath and then destroys or deactivates the object; Hide dies at once without fading.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class UILifeTime : MonoBehaviour 
{
	[Header("Destroy Settings")]
	public bool 					destroyOnDeath;


	[Header("Display Settings")]
	public float					lifeTime;
	public bool 					hideOnAwake;

	[Header("Fade Settings")]
	public bool						fadeBeforeDeath;
	public float					fadeTime; 

	[HideInInspector]
	public System.Action onDeath;

	private CanvasGroup _target;
	private float 		_timeToDie;

	private bool 		_fading;

	public void Show ()
	{
		gameObject.SetActive(true);
		Live();
	}

	public void Hide ()
	{
		Die();
	}

	private void Awake()
	{
		_target = GetComponent<CanvasGroup>();

		if(!hideOnAwake)
			Live();
	}

	/// <summary>
	/// Restores full alpha only when fading is used; the immediate Update call lets a lifeTime of 0
	/// start fading or die at once.
	/// </summary>
	private void Live ()
	{
		if(fadeBeforeDeath)
		{
			_fading		 		= false;
			_target.alpha 		= 1;
		}

		ExtendLife(lifeTime);
		Update();
	}
	
	private void ExtendLife (float by)
	{
		_timeToDie = Time.time + by;
	}

	private void Die ()
	{
		if(onDeath != null)
			onDeath();

		if(destroyOnDeath)
			Destroy(gameObject);
		else
			gameObject.SetActive(false);
	}

	void Update () 
	{	
		if(_fading)
			_target.alpha -= (Time.deltaTime / fadeTime);

		// With fading, the first expiry starts the fade and extends life by fadeTime; the second
		// expiry dies.
		if(_timeToDie <= Time.time)
		{
			if(!_fading && fadeBeforeDeath)
			{
				_fading = true;
				ExtendLife(fadeTime);
			}
			else
			{
				Die();
			}
		}
	}
} 
