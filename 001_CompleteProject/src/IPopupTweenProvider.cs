using System;
using UnityEngine;

/// <summary>
/// Moves a popup in and out; onComplete runs when the move has ended.
/// </summary>
public interface IPopupTweenProvider
{
    void Initialize();

    void Cleanup();

    void MoveIn(GameObject popupGameObject, Action onComplete);

    void MoveOut(GameObject popupGameObject, Action onComplete);
}
