using UnityEngine;

/// <summary>
/// The renderer part of a DrawLine: it takes the points drawn and gives back the line's points.
/// </summary>
public interface IDrawLine
{
	void AddPointToLine(Vector2 point);

	void FinishDrawLine();

	Vector2[] GetVectorPoint();
}
