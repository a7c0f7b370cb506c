/*
 * Plays configured sounds through the SoundManager singleton, skipping NONE and a missing manager.
 */
using UnityEngine;

public class SoundSource : MonoBehaviour {
	
	public SoundType playOnEnable = SoundType.NONE;
	public SoundType onClick = SoundType.NONE;
	
	/// <summary>
	/// Runs in Awake, so the sound plays once when the component starts up, not on each re-enable.
	/// </summary>
	void Awake()
	{
		if(playOnEnable != SoundType.NONE)
		{
			PlaySound(playOnEnable);
		}
	}
	
	void OnClick()
	{
		if(onClick != SoundType.NONE)
		{
			PlaySound(onClick);
		}
	}
	
	public void PlaySound(SoundType type)
	{
		SoundManager soundManager = Garravel.MonoSingleton<SoundManager>.instance;
		
		if(soundManager != null)
		{
			soundManager.PlaySound(type);
		}
	}
}
