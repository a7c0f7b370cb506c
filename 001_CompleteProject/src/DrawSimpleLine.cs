/*
 * Draws a plain solid line through the UILineRendererExtension on the same object. Init takes its
 * colour from the preset but its thickness from the base class's currentLineThickness. Points then
 * pass straight through to that renderer.
 */
using UnityEngine;

public class DrawSimpleLine : DrawLine, IDrawLine
{
	private UILineRendererExtension line;

	public override void Init(LinePropertis linePropertis, DrawLineManager drawLineManager)
	{
		base.Init(linePropertis, drawLineManager);
		this.line = base.GetComponent<UILineRendererExtension>();
		this.line.LineThickness = this.currentLineThickness;
		this.line.color = linePropertis.lineColor;
		this.iLine = base.transform.GetComponent<IDrawLine>();
	}

	public void AddPointToLine(Vector2 point)
	{
		this.line.AddPointToLineRenderer(point);
	}

	public void FinishDrawLine()
	{
	}

	public Vector2[] GetVectorPoint()
	{
		return this.line.Points;
	}
}
