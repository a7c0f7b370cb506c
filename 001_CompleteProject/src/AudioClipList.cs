/*
 * A ScriptableObject asset holding a serialized list of audio clips kept together as one group.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioClipList : ScriptableObject {
    [SerializeField]
    public List<AudioClip> soundClips = new List<AudioClip>();
}
