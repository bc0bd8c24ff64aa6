/*
 * Music playback with fades. MusicTrack lazily creates a persistent AudioSource, plays an optional
 * intro clip before looping the loop clip, and moves the source volume toward a target in
 * OnUpdate, the callback handed to its timer. MusicConfig groups the tracks and picks a random
 * attack or build track.
 */
using UnityEngine;

namespace com.raldaRex.dv8 {
	[System.Serializable]
	public class MusicTrack
	{
		public AudioClip introClip;
		public AudioClip loopClip;

		[Header("Volume")]
		public bool overrideVolume;
		[Range(0, 1f)]
		public float volume;
		
		private float fadeSpeed = 1f;

		private AudioSource audioSource;

		private bool isFadingOut;
		private bool switchToLoop;

		private util.Timer updater;

		public void CreateSource()
		{
			if(audioSource != null)
				return;

			GameObject go = new GameObject("MusicTrack");
			audioSource = go.AddComponent<AudioSource>();

			updater = new util.Timer(0, 0, OnUpdate, util.TimerType.FIXED);
			GameObject.DontDestroyOnLoad(go);
		}

		private float GetVolume()
		{
			float vol = game.AudioManager.GetVolume(SoundType.Music);

			// A zero global music volume wins over the override, so muting also silences tracks
			// that have their own volume.
			if(vol == 0 || !overrideVolume)
				return vol;

			return volume;
		}

		private void OnUpdate()
		{
			if(audioSource == null)
				return;

			if(!audioSource.isPlaying)
			{
				// When the intro ends, the loop clip takes over; while nothing plays and no switch
				// is pending, the volume is left alone.
				if(switchToLoop)
				{
					audioSource.clip = loopClip;
					audioSource.loop = true;
					audioSource.Play();
					switchToLoop = false;
				}
				else
				{
					return;
				}
			}

			float vol = GetVolume();
			// E.g. with a deltaTime of 0.02 and a fadeSpeed of 1, diff is 0.01 per call.
			float diff = 0.5f * Time.deltaTime * fadeSpeed;

			// Fade towards silence when fading out.
			if(isFadingOut)
				vol = 0;

			// Approach the current volume level
			audioSource.volume = util.GameUtil.Approach(audioSource.volume, vol, diff);

			// Stop the audio source once it has faded out
			if(isFadingOut && Mathf.Approximately(audioSource.volume, vol))
			{
				isFadingOut = false;
				audioSource.Stop();
			}
		}

		public void Play(float speed = 1)
		{
			CreateSource();

			// Starts at zero so that OnUpdate fades the track in toward GetVolume.
			audioSource.volume = 0;
			audioSource.clip = introClip != null ? introClip : loopClip;
			audioSource.loop = audioSource.clip == loopClip;
			audioSource.Play();

			switchToLoop = loopClip != null && audioSource.clip == introClip;
			isFadingOut = false;
			fadeSpeed = speed;
		}

		public void Stop(float speed = 1)
		{
			// Stop does not halt playback; it flags a fade to zero, after which OnUpdate stops the
			// source.
			CreateSource();

			switchToLoop = false;
			isFadingOut = true;
			fadeSpeed = speed;
		}
	}

	[System.Serializable]
	public class MusicConfig : BaseConfig
	{
		public MusicTrack[] attackTracks;
		public MusicTrack[] buildTracks;
		public MusicTrack winTrack;
		public MusicTrack loseTrack;

		[Range(0, 1f)]
		public float maxEffectVolume = 1f;

		[Range(0, 1f)]
		public float maxMusicVolume = 1f;
		
		private MusicTrack GetRandomTrack(MusicTrack[] list)
		{
			// Returns null for an empty array.
			if(list.Length == 0)
				return null;

			return list[util.GameUtil.GetRandom(0, list.Length - 1)];
		}

		public MusicTrack GetAttackTrack()
		{
			return GetRandomTrack(attackTracks);
		}

		public MusicTrack GetBuildTrack()
		{
			return GetRandomTrack(buildTracks);
		}

		public MusicTrack GetLoseTrack()
		{
			return loseTrack;
		}

		public MusicTrack GetWinTrack()
		{
			return winTrack;
		}
	}
}
