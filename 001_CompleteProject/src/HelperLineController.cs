/*
 * Shows a temporary straight guide line through the FastLineRenderer on the same object. Init must
 * run first: it takes the renderer and builds properties with the pen's radius and round joins.
 * Each DrawHelperLine call clears the previous guide and draws one from start to end;
 * ResetHelperLine clears it.
 */
using System.Collections.Generic;
using DigitalRuby.FastLineRenderer;
using UnityEngine;

public class HelperLineController : MonoBehaviour
{
	private const float animationTime = 0f;

	private FastLineRendererProperties helperLineRendererProperties;

	private List<Vector3> helperPoints = new List<Vector3>();

	private FastLineRenderer helperLineRenderer;

	public void Init(PenBehavior penBehaviour)
	{
		this.helperLineRenderer = base.GetComponent<FastLineRenderer>();
		this.helperLineRendererProperties = new FastLineRendererProperties();
		this.helperLineRendererProperties.Radius = penBehaviour.radius;
		this.helperLineRendererProperties.LineJoin = FastLineRendererLineJoin.Round;
	}

	public void DrawHelperLine(Vector3 startPoint, Vector3 endPoint)
	{
		// The point list and renderer are reused and cleared on every call, so only the latest
		// guide is visible.
		this.helperPoints.Clear();
		this.helperPoints.Add(startPoint);
		this.helperPoints.Add(endPoint);
		// The end point is added twice, so the renderer receives three points for one segment.
		this.helperPoints.Add(endPoint);
		this.helperLineRenderer.Reset();
		this.helperLineRenderer.StartDrawLine(this.helperLineRendererProperties, this.helperPoints, delegate(FastLineRendererProperties _helperLineRendererProperties)
		{
			this.helperLineRendererProperties.AddCreationTimeSeconds(animationTime);
		}, true, false);
		this.helperLineRenderer.Apply(false);
	}

	public void ResetHelperLine()
	{
		this.helperLineRenderer.Reset();
	}
}
