// Stand-in for Unity's audio components: a source keeps its clip, volume, pitch and playing state;
// there is no sound device, so what plays is written to StandIn.Audio.Played (clip name and volume).
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioListener : Behaviour { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public int priority = 128;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = clip != null;
            if (isPlaying) StandIn.Audio.Played.Add(new KeyValuePair<string, float>(clip.name, volume));
        }

        public void Stop() { isPlaying = false; }

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot != null) StandIn.Audio.Played.Add(new KeyValuePair<string, float>(oneShot.name, volume * volumeScale));
        }
    }
}

namespace UnityEngine.StandIn
{
    public static class Audio
    {
        /// <summary>Every clip started, in order, with the volume it started at.</summary>
        public static readonly List<KeyValuePair<string, float>> Played = new List<KeyValuePair<string, float>>();
    }
}
