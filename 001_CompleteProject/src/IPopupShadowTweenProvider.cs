using System;
using UnityEngine;

/// <summary>
/// Shows and hides the shadow behind the popups.
/// </summary>
public interface IPopupShadowTweenProvider
{
    void Initialize(GameObject shadow);

    void Show(Action onComplete);

    void Hide(Action onComplete = null);

    void HideInstantly();
}
