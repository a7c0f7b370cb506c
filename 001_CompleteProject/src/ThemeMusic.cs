/*
 * Plays one looping background track, chosen by clip name from the musics array, on the object's
 * AudioSource, keeps that object across scene loads, and fades between tracks. The volume field
 * holds the intended level and audioVolume applies it, writing 0 while muted. Fades therefore run
 * on while muted, and unmuting restores the current level. The mute choice is stored in
 * PlayerPrefs and read back in Init.
 */
using UnityEngine;
using System.Collections.Generic;
using Garravel;
using UnityHelpers;
using System;

[RequireComponent(typeof(AudioSource))]
public class ThemeMusic : MonoSingleton<ThemeMusic>
{
	public float defaultMusicVolume = 0.8f;
	public float fadeInDuration = 0.5f;
	public float fadeOutDuration = 0.5f;

	const string MUTE_PREFERENCES_KEY = "theme_music_mute";
	public string playOnAwake;
	public AudioClip[] musics;

	float volume;
	Dictionary<string, AudioClip> audioClips = new Dictionary<string, AudioClip>();
	bool mute;
	string currentMusicName;
	AudioSource audioSource;
	ActionHolder tween;

	float audioVolume
	{
		get
		{
			if (audioSource != null)
				return audioSource.volume;
			else
				return 0;
		}
		set
		{
			if (audioSource != null)
				audioSource.volume = mute ? 0 : value;
		}
	}

	public bool Mute {
		get {
			return mute;
		}
		set {
			if (mute != value) {
				mute = value;
				audioVolume = volume;

				PlayerPrefs.SetInt (MUTE_PREFERENCES_KEY, mute ? 1 : 0);
			}
		}
	}

	void Toggle()
	{
	}

	void Start()
	{
		volume = 0;
		audioSource = GetComponent<AudioSource> ();
		DontDestroyOnLoad (this.gameObject);

		foreach (var clip in musics)
		{
			// Clip names are dictionary keys, so two clips with the same name make Add throw.
			audioClips.Add (clip.name, clip);
		}

		PlayMusic (playOnAwake);
	}

	public override void Init()
	{
		Mute = PlayerPrefs.GetInt (MUTE_PREFERENCES_KEY, 0) == 0 ? false : true;
	}

	void OnEnable()
	{
		audioVolume = volume;
	}

	void OnDisable()
	{
	}
	

	void OnDestroy()
	{
	}

	public void FadeMusic(float to, Action onFinishFade, float fadeTime)
	{
		tween.CancelAction ();

		tween.StartAction (Sequence.Get (
			UpdateValue.Get (volume, to, fadeTime, (float newVolume) => {
				volume = newVolume;
				audioVolume = volume;
			}),
			Garravel.Call.Get (()=>{
				if (onFinishFade != null)
					onFinishFade();
			})
			
		),gameObject);
	}
		
	public void PlayMusic(string musicName)
	{
		// If the track is the same, the music just fades back up. If nothing is playing yet, it
		// switches at once and fades in from 0. Otherwise it fades out, then switches and fades
		// in; if musicName has no clip, SwitchCurrentClip changes nothing and the old track fades
		// back in.
		if (musicName == currentMusicName) {
			FadeMusic (defaultMusicVolume, null, fadeInDuration);
		} else
		if (string.IsNullOrEmpty (currentMusicName)) {
			volume = 0;
			SwitchCurrentClip (musicName);
			FadeMusic (defaultMusicVolume, null, fadeInDuration);
		} else {
			FadeMusic (0, () => {
				SwitchCurrentClip (musicName);
				FadeMusic (defaultMusicVolume, null, fadeInDuration);
			}, fadeOutDuration);
		}
	}

	void SwitchCurrentClip(string musicName)
	{
		AudioClip audioclip;
		if (audioClips.TryGetValue (musicName, out audioclip)) {
			audioSource.clip = audioclip;
			audioSource.Play ();
			audioSource.loop = true;
			currentMusicName = musicName;
		}
	}
}
