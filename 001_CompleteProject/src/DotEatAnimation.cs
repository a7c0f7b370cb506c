/*
 * Eat starts three Garravel actions on this dot at once. The first is a sequence that arcs the dot
 * up to a point beside the other dot and back down, calling ShowEatAnim at the top and PlayEatAnim
 * at the end; the others are a spin and a scale pass. Eat returns the longest of their durations
 * so the caller knows how long to wait. ShowEatAnim and PlayEatAnim swap the real prey for the
 * copy inside the animation. Clean, also run on destroy, cancels the actions and drops the
 * references.
 */
using UnityEngine;
using System.Collections.Generic;
using Garravel;
using DG.Tweening;

/// <summary>
/// Plays the jump-and-swallow when this dot eats another, driven by Garravel actions kept in a
/// list so Clean can cancel them.
/// </summary>
public class DotEatAnimation : MonoBehaviour
{
	public Animation anim;
    public AnimationClip eatClip;
    public GameObject dot_2_in_animation;
    public RectTransform dot_2_transform_in_animation;
	public ParticleSystem eatParticles;

    private GameObject dot_2;

    private List<Garravel.ActionHolder> actions = new List<Garravel.ActionHolder>();

	void Awake()
	{
		var pr = eatParticles.GetComponent<Renderer>();
		// Both the shared and the instance material get render queue 10000, so the particles draw
		// late. Changing the shared material affects every renderer that uses it.
		pr.sharedMaterial.renderQueue = 10000;
		pr.material.renderQueue = 10000;
	}

    public float Eat(DotController other)
	{
        dot_2 = other.gameObject;

		RectTransform dot_0RT = this.GetComponent<RectTransform>();
		RectTransform dot_1RT = other.GetComponent<RectTransform>();

        // isRight is true when the prey lies to the right. The eater is then mirrored on x and
        // lands one width to the prey's left; otherwise it lands one width to the prey's right.
        bool isRight = dot_0RT.position.x < dot_1RT.position.x;
        float dotHeight = dot_0RT.rect.height;
		float width = dot_0RT.rect.width;

		float moveLocalToDur = 0.3f;
        float moveBackDur = 0.4f;

        // Moving one sibling index up and adding an override-sorting Canvas with order 1 puts the
        // eater in front of the prey during the jump.
        dot_0RT.SetSiblingIndex(dot_0RT.GetSiblingIndex() + 1);

        var cv = this.gameObject.AddComponent<Canvas>();
        cv.overrideSorting = true;
        cv.sortingOrder = 1;

        if (isRight)
        {
            var currentScale = dot_0RT.localScale;
            currentScale.Scale(new Vector3(-1, 1, 1));

            dot_0RT.localScale = currentScale;
        }

        float jumpHeight = dotHeight * 1.5f;
        Vector3 finalPos = dot_1RT.localPosition + (isRight ? Vector3.left : Vector3.right) * width;
        // The apex is the midpoint between start and landing, raised by 1.5 dot heights; for a
        // height of 100 it sits 150 above that midpoint.
        Vector3 parabolaPos = Vector3.Lerp(dot_0RT.localPosition, finalPos, 0.5f) + Vector3.up * jumpHeight;


        Garravel.Sequence seq = Garravel.Sequence.Get(new Garravel.FiniteTimeAction[]
        {
            EaseSine01Convex.Get(MoveLocalTo.Get(parabolaPos, moveLocalToDur)),
            Garravel.Call.Get(ShowEatAnim),
            EaseSine01Concave.Get(MoveLocalTo.Get(finalPos, moveBackDur)),
            Garravel.Call.Get(PlayEatAnim)
        });

        float eatAnimationDur =  moveLocalToDur + moveBackDur;

        float currentRotation = Mathf.Abs(dot_0RT.rotation.eulerAngles.z);
        float dirRotationCount = 1f;
        // The spin turns by 360 plus the current absolute z angle. A dot tilted 30 degrees turns
        // 390 and ends at 0.
        var rotate = EaseSineInOut.Get(RotateBy.Get(-Vector3.forward * (360f * dirRotationCount + currentRotation), eatAnimationDur));

        // With both factors at 1, the scale tweens target the current scale, so the dot's size
        // stays the same.
        float scaleX1 = 1f;
        float scaleX2 = 1f;

		Vector3 currentScale2 = dot_0RT.localScale;
		Garravel.FiniteTimeAction scale = Garravel.Sequence.Get(new Garravel.FiniteTimeAction[]
		                                      {
			EaseSine01Convex.Get(ScaleTo.Get(currentScale2 * scaleX1, moveLocalToDur)),
			EaseSine01Concave.Get(ScaleTo.Get(currentScale2 * scaleX2, moveBackDur)),
		});

        seq.Start(this.gameObject);
        rotate.Start(this.gameObject);
        scale.Start(this.gameObject);

        actions.AddAction(seq);
        actions.AddAction(rotate);
        actions.AddAction(scale);

        // The spin and scale pass each last moveLocalToDur plus moveBackDur, 0.7 with these
        // values; taking the max also covers the sequence.
        return Mathf.Max(seq.duration, rotate.duration, scale.duration);
	}

	private void ShowEatAnim()
	{
		// These checks use Unity's object truth test, so a destroyed component or a missing
		// animation or clip skips the swap.
		if (this && anim && eatClip)
		{
			anim.gameObject.SetActive (true);
            dot_2_in_animation.SetActive(false);
		}
	}

    private void PlayEatAnim()
    {
        if (this && anim && eatClip)
        {
            dot_2_in_animation.SetActive(true);
            dot_2_transform_in_animation.rotation = dot_2.transform.rotation;

            dot_2.SetActive(false);
            anim.Play(eatClip.name);
        }
    }

    public void Clean()
    {
        // The actions are cancelled first, and then the list is emptied so a later Clean does not
        // cancel them again.
        actions.CancelAllActions();
        this.actions.Clear();

        dot_2_in_animation = null;
        dot_2 = null;
    }

    private void OnDestroy()
    {
        Clean();
    }
}
