/*
 * Shows a level's hint by drawing each stored path and looping a pen image along them with
 * DOTween. Bezier paths are drawn as splines and the others as straight lines. Init stores the
 * level definition that every other method reads, so it must run before them. Tutorial levels show
 * the hint at once. Other levels get a hint button, shown only when paths exist. The one instance
 * registers itself as current in Awake.
 */
using UnityEngine;
using DG.Tweening;
using DigitalRuby.FastLineRenderer;

public class TutorialManager : MonoBehaviour
{
	public static TutorialManager current{ get; private set; }

	public UnityEngine.UI.Image tutorialPen;

	private LevelDefinition _levelDefinition;
	public FastLineRenderer lineRenderer;
	public  FastLineRenderer bezierLineRenderer;

	private bool bezier;
	private int elementCount;
	private Transform target;
	public UnityEngine.UI.Button hintButton;

	private bool hintIsActive;

	void Awake()
	{
		current = this;
	}

	private int currentIndex;

	public void Init(LevelDefinition levelDefinition)
	{
		_levelDefinition = levelDefinition;
		elementCount = _levelDefinition.elementCount;
			target = tutorialPen.gameObject.transform;
		if (IsTutorial())
		{
			ShowHint();
		}
		// The button is visible only on non-tutorial levels that have at least one path.
		hintButton.gameObject.SetActive(IsTutorial() || !HasHint() ? false : true);
	}
	
	public void HideHint()
	{
		if (!hintIsActive)
		{
			return;
		}
		// Any exception during cleanup is caught and discarded, so the steps after the failing one
		// are skipped without notice.
		try
		{
			bezierLineRenderer.Reset();
			lineRenderer.Reset();
			target.DOKill();
			hintButton.gameObject.SetActive(false);
			tutorialPen.gameObject.SetActive(false);
		}
		catch (System.Exception)
		{
		}
	}

	public void StopPen()
	{
		target.DOKill();
		tutorialPen.gameObject.SetActive(false);
	}
	
	public bool IsTutorial()
	{
		return _levelDefinition.isTutorial;
	}
	
	public bool HasHint()
	{
		return _levelDefinition.paths != null && _levelDefinition.paths.Length > 0;
	}
	
	public void ShowHint()
	{
		if (HasHint())
		{
			hintButton.interactable = false;
			hintButton.gameObject.SetActive(false);

			FastLineRendererProperties props = new FastLineRendererProperties();
			props.Radius = _levelDefinition.radius;
			for (int i = 0; i < _levelDefinition.paths.Length; i++)
			{
				Vector3[] path = _levelDefinition.paths[i].path;
				bezier = _levelDefinition.paths[i].bezier;
				
				// Each path must hold at least one point; Start and End take its first and last
				// entries.
				props.Start = path[0];
				props.End = path[path.Length - 1];

				if (bezier)
				{
					bezierLineRenderer.AppendSpline(props, path, 
				                                elementCount, FastLineRendererSplineFlags.None, 0.005f);
					bezierLineRenderer.Apply(false);
				}
				else
				{
					lineRenderer.LineUVXScale = elementCount;
					props.LineJoin = FastLineRendererLineJoin.None;
					lineRenderer.AddLine(props, path, (FastLineRendererProperties lineProps) => { }, false, false);
					lineRenderer.Apply(false);
				}
			}
			hintIsActive = true;
			ShowPen();
		}
	}

	private void ShowPen()
	{
		tutorialPen.gameObject.SetActive(true);
		currentIndex = 0;
		AnimatePen();
	}

	private void AnimatePen()
	{
		// Wraps back to the first path, so the pen cycles forever; with two paths it runs 0, 1, 0,
		// 1, each leg lasting 2 seconds. Only DOKill in StopPen or HideHint ends the loop.
		if (currentIndex >= _levelDefinition.paths.Length)
		{
			currentIndex = 0;
		}
		Vector3[] path = _levelDefinition.paths[currentIndex].path;
		tutorialPen.GetComponent<RectTransform>().position = path[0];
		// Bezier paths are animated as Catmull-Rom curves and the rest as straight segments; 10 is
		// the DOTween path resolution.
		PathType pathType = _levelDefinition.paths[currentIndex].bezier == true ? PathType.CatmullRom : PathType.Linear;
		target.DOPath(path, 2, pathType, PathMode.Full3D, 10).OnComplete(AnimatePen);
		currentIndex++;
	}
}
