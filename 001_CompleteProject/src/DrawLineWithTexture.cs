/*
 * Draws a textured line through the UITextureLineRendererExtension on the same object. Init loads
 * the pen sprite from Resources/Sprites by the preset's pen name and copies thickness and colour.
 * After that, points pass straight to that renderer and are read back from it.
 */
using UnityEngine;

public class DrawLineWithTexture : DrawLine, IDrawLine
{
	private UITextureLineRendererExtension line;

	public override void Init(LinePropertis linePropertis, DrawLineManager drawLineManager)
	{
		base.Init(linePropertis, drawLineManager);
		this.line = base.GetComponent<UITextureLineRendererExtension>();
		this.line.sprite = (Resources.Load("Sprites/" + linePropertis.penName, typeof(Sprite)) as Sprite);
		this.line.LineThickness = linePropertis.lineThickness;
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
