/*
 * Plays audio clips by name: Start copies the inspector list of name/clip pairs into a static
 * dictionary shared by all callers, and the static play methods look clips up there and play them
 * at a point or at the main camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundController : CachedMB {

    public List<SoundKV> sounds = new List<SoundKV>();
    public static Dictionary<string, AudioClip> myDictionary;

    /// <summary>
    /// Dictionary.Add throws on a repeated name, and a later SoundController's Start replaces the
    /// shared dictionary.
    /// </summary>
    private void Start()
    {
        myDictionary = new Dictionary<string, AudioClip>();
        foreach (SoundKV sound in sounds)
        {
            myDictionary.Add(sound.name, sound.audioClip);
        }
    }

    /// <summary>
    /// Unknown names return null, so the play methods silently skip them; myDictionary stays null
    /// until a Start has run.
    /// </summary>
    public static AudioClip GetSound(string name)
    {
        if(myDictionary.ContainsKey(name))
            return myDictionary[name];
        return null;
    }

	public static void PlaySound3D(string name, Vector3 position, float volume = 1f) {
		AudioClip clip = GetSound(name);

		if (clip != null) {
			AudioSource.PlayClipAtPoint(clip, position, volume);
		}
	}

	public static void PlaySound2D(string name, float volume = 1f) {
        AudioClip clip = GetSound(name);

        if(clip != null) {
            AudioSource.PlayClipAtPoint(clip, Camera.main.transform.position, volume);
        }
    }
}
