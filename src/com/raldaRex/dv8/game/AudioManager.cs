using System.Collections.Generic;
using UnityEngine;

namespace com.raldaRex.dv8.game {
	/// <summary>
	/// Plays sounds at the volume of their channel (the Effects and Music settings, scaled by the
	/// music config's maximums) and picks the music. While muted every channel is at 0. Sources
	/// registered with AddSource follow the effects volume.
	/// </summary>
	public static class AudioManager {
		private static bool isMuted;
		private static List<AudioSource> sources;
		private static MusicTrack currentTrack;
		private static bool isAttackMusic;

		static AudioManager() {
			sources = new List<AudioSource>();
			EventManager.event_SettingChanged += OnSettingChanged;
			EventManager.event_ScenarioEvent += OnScenarioEvent;
		}

		/// <summary>
		/// The volume of a channel: 0 while muted, else its setting times the config's maximum.
		/// </summary>
		public static float GetVolume(SoundType type) {
			if (isMuted) {
				return 0f;
			}
			if (type == SoundType.Music) {
				return SettingsManager.GetFloat(SettingsManager.SOUND_MUSIC) * GameSettings.Music.maxMusicVolume;
			}
			return SettingsManager.GetFloat(SettingsManager.SOUND_EFFECTS) * GameSettings.Music.maxEffectVolume;
		}

		public static void Play(AudioSource source, SoundType type) {
			source.volume = GetVolume(type);
			source.Play();
		}

		/// <summary>
		/// Plays the clip where the main camera is, so it is heard at full level.
		/// </summary>
		public static void Play(AudioClip clip, SoundType type) {
			if (clip == null || GetVolume(type) <= 0f) {
				return;
			}
			Play(clip, Camera.main.transform.position, type);
		}

		public static void Play(AudioClip clip, Vector3 position, SoundType type) {
			float volume = GetVolume(type);
			if (clip == null || volume <= 0f) {
				return;
			}
			AudioSource.PlayClipAtPoint(clip, position, volume);
		}

		/// <summary>
		/// Plays the clip at a Resources path.
		/// </summary>
		public static void Play(string path, SoundType type) {
			Play(Resources.Load(path, typeof(AudioClip)) as AudioClip, type);
		}

		/// <summary>
		/// Plays an interface sound by its SoundController name; nothing before the controller has
		/// loaded its sounds.
		/// </summary>
		public static void PlayUI(string name) {
			if (SoundController.myDictionary == null) {
				return;
			}
			Play(SoundController.GetSound(name), SoundType.Effects);
		}

		public static void Stop(AudioSource source) {
			source.Stop();
		}

		public static void Pause(AudioSource source) {
			source.Pause();
		}

		/// <summary>
		/// Registers a source whose volume follows the effects channel.
		/// </summary>
		public static void AddSource(AudioSource source) {
			if (!sources.Contains(source)) {
				sources.Add(source);
			}
			source.volume = GetVolume(SoundType.Effects);
		}

		public static void RemoveSource(AudioSource source) {
			sources.Remove(source);
		}

		/// <summary>
		/// Silences every channel; the music fades out by itself.
		/// </summary>
		public static void Mute() {
			isMuted = true;
			UpdateSources();
		}

		/// <summary>
		/// Restores the volumes and starts the music that fits the map.
		/// </summary>
		public static void Unmute() {
			isMuted = false;
			UpdateSources();
			PlayAppropriate();
		}

		/// <summary>
		/// Switches to a given track (e.g. win or lose): the current one fades out at stopSpeed and
		/// the new one in at playSpeed.
		/// </summary>
		public static void ForceMusic(MusicTrack track, float stopSpeed, float playSpeed) {
			if (currentTrack != null && currentTrack != track) {
				currentTrack.Stop(stopSpeed);
			}
			currentTrack = track;
			if (track != null) {
				track.Play(playSpeed);
			}
		}

		/// <summary>
		/// Plays an attack track during an alert or on another player's map, else a build track.
		/// With keepCurrent, music already of that kind keeps playing; otherwise a new track is
		/// picked.
		/// </summary>
		public static void PlayAppropriate(float speed = 1f, bool keepCurrent = true) {
			bool attack = GameManager.IsAlertMode() || !MapManager.IsLocalPlayersMap();
			MusicConfig music = GameSettings.Music;

			if (keepCurrent && currentTrack != null && attack == isAttackMusic && IsInList(currentTrack, attack ? music.attackTracks : music.buildTracks)) {
				return;
			}

			isAttackMusic = attack;
			ForceMusic(attack ? music.GetAttackTrack() : music.GetBuildTrack(), speed, speed);
		}

		private static bool IsInList(MusicTrack track, MusicTrack[] list) {
			foreach (MusicTrack item in list) {
				if (item == track) {
					return true;
				}
			}
			return false;
		}

		private static void UpdateSources() {
			float volume = GetVolume(SoundType.Effects);
			foreach (AudioSource source in sources) {
				if (source != null) {
					source.volume = volume;
				}
			}
		}

		private static void OnSettingChanged(string setting) {
			if (setting == SettingsManager.SOUND_EFFECTS) {
				UpdateSources();
			}
		}

		/// <summary>
		/// An alert starting or ending changes the kind of music.
		/// </summary>
		private static void OnScenarioEvent(string id, object data) {
			if (id == EventManager.ALERT_MODE_CHANGED && !isMuted) {
				PlayAppropriate();
			}
		}
	}
}
