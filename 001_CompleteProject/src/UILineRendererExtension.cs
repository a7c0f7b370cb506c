/*
 * Lets callers append line points one at a time, rebuilding the Points array from the whole list
 * on each call.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILineRendererExtension : UnityEngine.UI.Extensions.UILineRenderer {
	
	private List<Vector2> points = new List<Vector2>();

	public void AddPointToLineRenderer(Vector2 point){
		points.Add(point);
		Points = points.ToArray ();
	}
}
