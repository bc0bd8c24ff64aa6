/*
 * Plays a sound when the object wakes, either straight away or after delay seconds through a
 * Timer. It uses the assigned AudioSource with a random pitch, or else plays the clip at this
 * object's position. Setting playNow replays the sound on the next frame.
 */
using UnityEngine;

using com.raldaRex.dv8;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.util;

public class PlayOnAwake : CachedMB
{
    public AudioSource source;
    public SoundType soundType;
    public AudioClip clip;

    public float delay = 0.0f;
	public bool playNow = false;

    // Randomizes pitch between these two values
    public float pitchMin = 1.0f;
    public float pitchMax = 1.0f;

    public void Awake()
    {
        if (delay > 0)
        {
            // The positive delay is handed to a one-shot Timer that calls PlaySound later, so
            // Awake returns without playing anything.
            new Timer(delay, 1, PlaySound, TimerType.FIXED);
        }
        else
        {
            PlaySound();
        }

        // Clearing the flag means each time playNow is set, the sound is triggered exactly once.
        playNow = false;
    }

	public void Update()
	{
		if (playNow)
		{
			Awake();
		}
	}

    public void PlaySound()
    {
        if (source != null)
        {
            // The pitch is chosen each time the sound plays. The defaults of 1 and 1 leave the
            // pitch unchanged.
            source.pitch = GameUtil.GetRandom(pitchMin, pitchMax);
            AudioManager.Play(source, soundType);
        }
        else
        {
            // Without an AudioSource, a clip is required; otherwise an error is logged and nothing
            // plays.
            if (clip == null)
            {
                DBG.Error(L.Log("PlayOnAwake::PlaySound", "Clip is null, please specify an AudioClip"));
                return;
            }
            AudioManager.Play(clip, transform.position, soundType);
        }
    }
}
