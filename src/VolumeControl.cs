/*
 * Registers its AudioSource with AudioManager only once. Registration happens in Awake, or in
 * Start if the source was assigned after Awake, and OnDestroy unregisters it only if it was
 * registered.
 */
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;
using UnityEngine;

public class VolumeControl : CachedMB 
{
	public AudioSource source;
	private bool addedSource = false;

	private void AddSource()
	{
		if(source != null && !addedSource)
		{
            AudioManager.AddSource(source);
			addedSource = true;
		}
	} 

	void Awake() 
	{
        AddSource();
	}

	void Start()
	{
        AddSource();
	}

	void OnDestroy()
	{
		if(addedSource)
		{
            AudioManager.RemoveSource(source);
		}
	}
}
