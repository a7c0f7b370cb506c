/*
 * Plays sound effects and looped sounds, and keeps a mute flag and a global volume in PlayerPrefs.
 * GetSound turns a SoundType into a clip by scanning the configs. PlaySound(type) throttles
 * repeats per type, then hands off to a static PlaySound that throttles repeats of the same clip,
 * scales by soundVolume and plays one-shots on the active AudioListener's object. Each looped
 * sound gets its own AudioSource on this object, with its requested volume kept beside it. Setting
 * SoundMute or calling Init rescales every looped source.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Garravel;
using UnityEngine;

  public class SoundManager : MonoSingleton<SoundManager>
  {
		public const string eventName = "toggleSound";
		
		private const string MUTE_PREFERENCES_KEY = "sound_manager_mute";

		private const float lockDelay = 0.05f;
		/// <summary>
		/// A repeat arriving no more than this long before the type's lock ends is deferred rather
		/// than dropped.
		/// </summary>
		private const float lockDelayThreshold = 0.0125f;
				
		public SoundConfig[] configs;

		private Dictionary<SoundType, float> firedSounds = new Dictionary<SoundType, float>();
		/// <summary>
		/// Value o2 holds the requested volume before scaling, so toggling mute can restore it.
		/// </summary>
		private Dictionary<SoundType, Set<AudioSource, float>> loopedAudioSources = new Dictionary<SoundType, Set<AudioSource, float>>();
		private bool _soundMute;

		public bool SoundMute {
			get {
				return _soundMute;
			}
			set {
				_soundMute = value;

				PlayerPrefs.SetInt (MUTE_PREFERENCES_KEY, _soundMute ? 1 : 0);
				SetProperMuteAndVolume ();
			}
		}

		private void SetProperMuteAndVolume() {
			// This goes through the soundVolume setter, so mute also overwrites the stored "Sound"
			// volume with 0 or 1.
			soundVolume = _soundMute ? 0f : 1f;

			foreach (var source in loopedAudioSources) {
				// For example, a loop requested at 0.5 plays at 0.5 unmuted and at 0 muted.
				source.Value.o1.volume = source.Value.o2 * soundVolume;
			}
		}

		public override void Init ()	
		{
			_soundMute = PlayerPrefs.GetInt (MUTE_PREFERENCES_KEY, 0) != 0;
			SetProperMuteAndVolume ();
		}


		public void PlayLoopedSound(SoundType type, float volume = 1f, float pitch = 1f) {
			// Only one loop runs per type, so a second call is ignored even with a different
			// volume or pitch.
			if (loopedAudioSources.ContainsKey (type)) {
				return;
			}

			var clip = GetSound (type);

			if (clip != null) {
				var source = gameObject.AddComponent<AudioSource> ();

				source.loop = true;
				source.volume = volume * soundVolume;
				source.pitch = pitch;
				source.clip = clip;
				source.Play ();

				loopedAudioSources [type] = new Set<AudioSource, float> (source, volume);
			}
		}

		public void StopLoopedSound(SoundType type) {
			Set<AudioSource, float> value;

			if (loopedAudioSources.TryGetValue (type, out value)) {
				value.o1.Stop ();
				loopedAudioSources.Remove (type);
				Destroy (value.o1);
			}
		}
		
		public AudioClip GetSound(SoundType type) {
			if (configs == null) {
				return null;
			}

			foreach(var config in configs) {
				var i = 0;

				// Here soundTypes and soundClips are matched by index, and the first config that
				// lists the type wins.
				foreach(var st in config.soundTypes) {
					if (st == type) {
						return config.soundClips[i];
					}

					i++;
				}

				i = 0;

				foreach(var mst in config.multiSoundTypes) {
					if (mst == type) {
						// The integer Random.Range excludes its upper bound, so any clip from 0 to
						// Count-1 can be picked.
						return config.multiSoundClips[i].soundClips [UnityEngine.Random.Range (0, config.multiSoundClips [i].soundClips.Count)];
					}

					i++;
				}
			}

			return null;		
		}

    public void PlaySound(SoundType type, float volume = 1f, float pitch = 1f)
    {
		var clip = GetSound (type);

		if (clip != null) {
			// For example, if the type last fired at 10.00 and is called again at 10.03, the delay
			// is 0.02, above 0.0125, and the call is dropped. A call at 10.04 gives a delay of
			// 0.01, which is deferred.
			if (!firedSounds.ContainsKey (type) || Time.realtimeSinceStartup - firedSounds [type] >= lockDelay) {
				PlaySound (clip, volume, pitch);

				if (firedSounds.ContainsKey (type)) {
					firedSounds [type] = Time.realtimeSinceStartup;
				} else {
					firedSounds.Add (type, Time.realtimeSinceStartup);
				}
			} else {
				var delay = firedSounds[type] + lockDelay - Time.realtimeSinceStartup;

				if (delay > 0f && delay <= lockDelayThreshold) {
					if (firedSounds.ContainsKey (type)) {
						// Pushing the timestamp forward reserves the slot, so later calls see a
						// delay above the threshold and are dropped.
						firedSounds [type] = firedSounds [type] + lockDelay;
					} else {
						firedSounds.Add (type, firedSounds [type] + lockDelay);
					}

					Delayed.Call (delay, delegate() {
						// Unity's null check skips the call if the manager was destroyed while
						// waiting.
						if (this != null) {
							PlaySound (clip, volume, pitch);
						}
					});
				}
			}
		}
    }

    public void PlaySoundAfterDelay(float delay, SoundType type, float volume = 1f, float pitch = 1f)
    {
      Delayed.Call(delay, delegate () {
        if (this)
          PlaySound(type, volume, pitch);
      });
    }

	/// <summary>
	/// Sound effects volume.
	/// </summary>

	static public float soundVolume
	{
		get
		{
			// The volume is loaded lazily from the "Sound" preference, defaulting to 1.
			if (!mLoaded)
			{
				mLoaded = true;
				mGlobalVolume = PlayerPrefs.GetFloat("Sound", 1f);
			}
			return mGlobalVolume;
		}
		set
		{
			// PlayerPrefs is written only when the value actually changes.
			if (mGlobalVolume != value)
			{
				mLoaded = true;
				mGlobalVolume = value;
				PlayerPrefs.SetFloat("Sound", value);
			}
		}
	}

	private static AudioSource PlaySound (AudioClip clip)
	{
		return PlaySound(clip, 1f, 1f);
	}

	private static AudioSource PlaySound (AudioClip clip, float volume)
	{
		return PlaySound(clip, volume, 1f);
	}

	/// <summary>
	/// Play the specified audio clip with the specified volume and pitch.
	/// </summary>

	static AudioSource PlaySound (AudioClip clip, float volume, float pitch)
	{
		float time = Time.unscaledTime;
		
		// If the sound has already been played within the minimum allowed time, exit.
		if (mLastClip == clip && mLastTimestamp + lockDelay > time)
			return null;
			
		// The timestamp is updated even when the clip then fails to play. Only the most recent
		// clip is throttled, so alternating clips are never blocked.
		mLastClip = clip;
		mLastTimestamp = time;

		// Adjust the volume
		volume *= soundVolume;
		
		// If the clip is valid and the sound is allowed to play, let's proceed
		if (clip && volume > 0.01f)
		{
			// Retrieve the active audio listener
			if (mListener == null || !mListener.gameObject.activeInHierarchy)
			{
				// A cached listener that has gone inactive is replaced by the first active one
				// found. If none is found, one is added to the main camera or to any camera.
				var listeners = FindObjectsOfType(typeof(AudioListener)) as AudioListener[];

				if (listeners != null)
				{
					for (int i = 0; i < listeners.Length; ++i)
					{
						if (listeners[i].gameObject.activeInHierarchy)
						{
							mListener = listeners[i];
							break;
						}
					}
				}
				
				if (mListener == null)
				{
					Camera cam = Camera.main;
					if (cam == null) cam = FindObjectOfType(typeof(Camera)) as Camera;

					if (cam != null)
						mListener = cam.gameObject.AddComponent<AudioListener>();
				}
			}

			// If we now have a listener, play the sound
			if (mListener != null && mListener.enabled && mListener.gameObject.activeInHierarchy)
			{				
				// All one-shots share one AudioSource on the listener's object, and its priority
				// and pitch are reset on each call.
				AudioSource source = mListener.GetComponent<AudioSource>();
				if (source == null) source = mListener.gameObject.AddComponent<AudioSource>();
				
				source.priority = 50;
				source.pitch = pitch;
				source.PlayOneShot(clip, volume);
				return source;
			}
		}

		return null;
	}

	static float mLastTimestamp = 0f;
	static AudioClip mLastClip = null;

	static float mGlobalVolume = 1f;

	static AudioListener mListener;
	static bool mLoaded = false;

  }
