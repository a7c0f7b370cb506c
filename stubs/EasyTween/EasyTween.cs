// Stand-in for the EasyTween UI animation plug-in: OpenCloseObjectAnimation flips the state between
// CLOSE and OPEN and slides the rectTransform to the open or closed position over a short time of
// game time on the frame loop, then invokes onAnimationFinished (the end event that the Unity
// inspector wires; a scene wires it with AddListener). It deactivates nothing by itself.
using System;
using UnityEngine;
using UnityEngine.Events;

namespace UITween
{
    [Serializable]
    public class AnimationParts
    {
        public enum State { OPEN, CLOSE }

        [SerializeField] State objectState = State.CLOSE;

        public State ObjectState { get { return objectState; } set { objectState = value; } }
    }
}

public class EasyTween : MonoBehaviour
{
    public RectTransform rectTransform;
    public UITween.AnimationParts animationParts = new UITween.AnimationParts();
    public UnityEvent onAnimationFinished = new UnityEvent();

    [SerializeField] Vector2 openPosition = Vector2.zero;
    [SerializeField] Vector2 closedPosition = new Vector2(0, 800);
    [SerializeField] float duration = 0.3f;

    RectTransform moving;
    Vector2 from, to;
    float elapsed;

    /// <summary>
    /// Opens a closed object or closes an open one. A move still running is finished at once,
    /// without its end event, so only the latest call fires onAnimationFinished.
    /// </summary>
    public void OpenCloseObjectAnimation()
    {
        if (moving != null) moving.anchoredPosition = to;
        bool opening = animationParts.ObjectState == UITween.AnimationParts.State.CLOSE;
        animationParts.ObjectState = opening ? UITween.AnimationParts.State.OPEN : UITween.AnimationParts.State.CLOSE;
        moving = rectTransform;
        if (moving == null) return;
        from = moving.anchoredPosition;
        to = opening ? openPosition : closedPosition;
        elapsed = 0;
    }

    void Update()
    {
        if (moving == null) return;
        elapsed += Time.deltaTime;
        float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
        moving.anchoredPosition = Vector2.Lerp(from, to, t * (2 - t));
        if (t < 1) return;
        moving = null;
        onAnimationFinished.Invoke();
    }
}
