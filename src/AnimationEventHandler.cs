/*
 * Base component whose protected methods send a given clip or audio source to AudioManager as an
 * effects sound.
 */
using UnityEngine;
using com.raldaRex.dv8;
using com.raldaRex.dv8.game;

public class AnimationEventHandler : MonoBehaviour
{
	protected void PlaySoundEffect(AudioClip sound)
	{
		AudioManager.Play(sound, SoundType.Effects);
	}
	
	protected void PlaySoundEffect(AudioSource sound)
	{
		AudioManager.Play(sound, SoundType.Effects);
	}
}
