/*
 * Draws each hint path with one of two FastLineRenderers, then moves a pen image along the paths
 * in turn, without end. DrawLine runs on Start when testLine is set. ShowPen resets the index, and
 * AnimatePen's OnComplete calls AnimatePen again, going back to the first path after the last.
 */
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.FastLineRenderer;
using DG.Tweening;

public class LevelEditorTutorialManager : MonoBehaviour
{
	public HintHelperModel[] paths;
	private  bool bezier;
	public int elementCount = 40;
	public bool isTutorial;
	public FastLineRenderer lineRenderer;
	public FastLineRenderer bezierLineRenderer;
	public Image tutorialPen;
	public bool testLine = true;
	public float radius = 2.0f;
	private int currentIndex;

	void Start ()
	{
		if (testLine) {
			DrawLine ();
		}
	}

	public void DrawLine ()
	{

		// One properties object serves all paths, so LineJoin None, once set for a straight path,
		// also applies to every path drawn after it; each path needs at least one point for Start
		// and End.
		FastLineRendererProperties defaultProps = new FastLineRendererProperties ();
		defaultProps.Radius = radius;
		for (int i = 0; i < paths.Length; i++) {
			Vector3[] points = paths[i].path;
			bezier = paths[i].bezier;
			defaultProps.Start = points [0];
			defaultProps.End = points [points.Length - 1];
			if (bezier) {
				bezierLineRenderer.AppendSpline (defaultProps, points, elementCount);
				bezierLineRenderer.Apply ();
			} else {
				lineRenderer.scaleXWithLineLength = true;
				lineRenderer.LineUVXScale = elementCount;
				defaultProps.LineJoin = FastLineRendererLineJoin.None;
				lineRenderer.AddLine (defaultProps, points);
				lineRenderer.Apply ();
			}
		}
		ShowPen ();
	}

	void ShowPen ()
	{
		tutorialPen.gameObject.SetActive (true);
		currentIndex = 0;
		AnimatePen ();
	}

	void AnimatePen ()
	{
		if (currentIndex >= paths.Length) {
			currentIndex = 0;
		}
		Vector3[] path = paths [currentIndex].path;
		Transform penTransform = tutorialPen.gameObject.transform;
		tutorialPen.GetComponent<RectTransform> ().position = path [0];
		// Each path takes 2 seconds; bezier paths use CatmullRom and the others Linear.
		PathType pathType = paths [currentIndex].bezier ? PathType.CatmullRom : PathType.Linear;
		penTransform.DOPath (path, 2.0f, pathType, PathMode.Full3D, 10).OnComplete(AnimatePen);
		currentIndex++;
	}
}
