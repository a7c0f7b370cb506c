/*
 * Switches the dimming shadow behind popups on and off. Initialize stores the shadow and resets it
 * to alpha 0 and inactive, and Cleanup does the same again. Initialize must run first, because
 * every other method uses the stored shadow.
 */
using System;
using UnityEngine;
using DG.Tweening;
using Garravel;

public class FadeInOutPopupShadowTween : IPopupShadowTweenProvider
{
	private const float SHADOW_FADE_IN_OUT_DURATION = 0.2f;
	
	private GameObject shadow;
	
	public void Initialize(GameObject shadow)
	{
		this.shadow = shadow;
		
		NGUIUtils.SetUIAlpha (shadow, 0f);
		shadow.SetActive (false);
	}
	
	public void Cleanup()
	{
		NGUIUtils.SetUIAlpha (shadow, 0f);
		shadow.SetActive (false);
	}
	
	public void Show(Action onComplete)
	{
		shadow.SetActive (true);
		
		if (onComplete != null) 
			onComplete();
	}
	
	public void Hide(Action onComplete = null)
	{
		// The callback runs before deactivation, so the shadow is still active while the callback
		// executes.
		if (onComplete != null)
			onComplete();
		
		shadow.SetActive (false);
	}
	
	public void HideInstantly()
	{
		shadow.SetActive (false);
	}
}
