/*
 * Shows and hides a popup with no animation. MoveIn activates the object and MoveOut deactivates
 * it, and each then calls the optional callback before returning, so callers see completion at
 * once. Initialize and Cleanup hold no state.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class BouncyScalePopupTween : IPopupTweenProvider
{
	private readonly Vector3 SCALE_HIDDEN = new Vector3(0.001f, 0.001f, 0.001f);
	private readonly Vector3 SCALE_VISIBLE = new Vector3(1f, 1f, 1f);
	
	private const float MOVE_IN_DURATION = 0.6f;
	private const float MOVE_OUT_DURATION = 0.2f;
	private const float SHADOW_FADE_IN_OUT_DURATION = 0.2f;
	
	public void Initialize()
	{
	}
	
	public void Cleanup()
	{
	
	}
	
	public void MoveIn(GameObject popupGameObject, Action onComplete)
	{
		popupGameObject.SetActive (true);
		if (onComplete != null) onComplete();
	}
	
	public void MoveOut(GameObject popupGameObject, Action onComplete)
	{
		popupGameObject.SetActive (false);
		if (onComplete != null) onComplete();
	}
}
