/*
 * ScriptableObject asset of sound settings, holding sound types with single clips and sound types
 * with AudioClipList groups.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable()]
public class SoundConfig : ScriptableObject {
    [SerializeField]
    public List<SoundType> soundTypes = new List<SoundType>();
    [SerializeField]    
    public List<AudioClip> soundClips = new List<AudioClip>();
    [SerializeField]
    public List<SoundType> multiSoundTypes = new List<SoundType>();
    [SerializeField]
    public List<AudioClipList> multiSoundClips = new List<AudioClipList>();
}
