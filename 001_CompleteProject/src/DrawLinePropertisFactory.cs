/*
 * Holds one process-wide list of nine pen presets and a cursor into it. Both are static, so every
 * instance of the factory shares the same sequence and the same position. The static constructor
 * fills the list once. Entries 0 and 5–8 use the plain line-renderer prefab, each with a solid
 * colour and with thickness equal to spacing. Entries 1–4 use the textured prefab: white,
 * thickness 40, spacing 10, and a pen sprite name. Callers step through the presets with the
 * next/previous methods, which wrap at both ends, or take entry 0 directly without moving the
 * cursor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DrawLinePropertisFactory
{
	/// <summary>
	/// Shared by all instances; the order of Add calls below is the order the cursor walks.
	/// </summary>
	private static List<LinePropertis> _linePropertis;

	/// <summary>
	/// Moved only by the next/previous methods. After a forward step returns the last entry it
	/// equals Count (9), and a backward call from there returns entry 8 and leaves it at 7.
	/// </summary>
	private static int _index;

	static DrawLinePropertisFactory()
	{
		DrawLinePropertisFactory._linePropertis = new List<LinePropertis>();
		DrawLinePropertisFactory._index = 0;
		DrawLinePropertisFactory._linePropertis.Clear();
		DrawLinePropertisFactory._index = 0;
		LinePropertis linePropertis = new LinePropertis();
		linePropertis.lineColor = Color.black;
		// Chained assignment gives distance and thickness the same value, 8.
		linePropertis.lineThickness = (linePropertis.distance = 8f);
		linePropertis.prefabName = LinePropertis.LINE_RENDERER_PREFAB_NAME;
		DrawLinePropertisFactory._linePropertis.Add(linePropertis);
		linePropertis = new LinePropertis();
		linePropertis.lineColor = Color.white;
		linePropertis.lineThickness = 40f;
		linePropertis.distance = 10f;
		// The pen name is the sprite name that DrawLineWithTexture loads from Resources/Sprites.
		linePropertis.penName = "pen";
		linePropertis.prefabName = LinePropertis.TEXTURE_LINE_RENDERER_PREFAB_NAME;
		DrawLinePropertisFactory._linePropertis.Add(linePropertis);
		linePropertis = new LinePropertis();
		linePropertis.lineColor = Color.white;
		linePropertis.lineThickness = 40f;
		linePropertis.distance = 10f;
		linePropertis.penName = "01";
		linePropertis.prefabName = LinePropertis.TEXTURE_LINE_RENDERER_PREFAB_NAME;
		DrawLinePropertisFactory._linePropertis.Add(linePropertis);
		linePropertis = new LinePropertis();
		linePropertis.lineColor = Color.white;
		linePropertis.lineThickness = 40f;
		linePropertis.distance = 10f;
		linePropertis.penName = "02";
		linePropertis.prefabName = LinePropertis.TEXTURE_LINE_RENDERER_PREFAB_NAME;
		DrawLinePropertisFactory._linePropertis.Add(linePropertis);
		linePropertis = new LinePropertis();
		linePropertis.lineColor = Color.white;
		linePropertis.lineThickness = 40f;
		linePropertis.distance = 10f;
		linePropertis.penName = "03";
		linePropertis.prefabName = LinePropertis.TEXTURE_LINE_RENDERER_PREFAB_NAME;
		DrawLinePropertisFactory._linePropertis.Add(linePropertis);
		linePropertis = new LinePropertis();
		linePropertis.lineColor = Color.white;
		linePropertis.lineThickness = (linePropertis.distance = 6f);
		linePropertis.prefabName = LinePropertis.LINE_RENDERER_PREFAB_NAME;
		DrawLinePropertisFactory._linePropertis.Add(linePropertis);
		linePropertis = new LinePropertis();
		linePropertis.lineColor = Color.red;
		linePropertis.lineThickness = (linePropertis.distance = 8f);
		linePropertis.prefabName = LinePropertis.LINE_RENDERER_PREFAB_NAME;
		DrawLinePropertisFactory._linePropertis.Add(linePropertis);
		linePropertis = new LinePropertis();
		linePropertis.lineColor = Color.black;
		linePropertis.lineThickness = (linePropertis.distance = 10f);
		linePropertis.prefabName = LinePropertis.LINE_RENDERER_PREFAB_NAME;
		DrawLinePropertisFactory._linePropertis.Add(linePropertis);
		linePropertis = new LinePropertis();
		linePropertis.lineColor = Color.cyan;
		linePropertis.lineThickness = (linePropertis.distance = 12f);
		linePropertis.prefabName = LinePropertis.LINE_RENDERER_PREFAB_NAME;
		DrawLinePropertisFactory._linePropertis.Add(linePropertis);
	}

	/// <summary>
	/// Returns the entry at the cursor, then advances it. When the cursor reaches Count it returns
	/// entry 0 and moves on to 1. With 9 entries, calls after reset yield 0,1,…,8, then 0,1 again.
	/// </summary>
	public LinePropertis GetNextLinePropertis()
	{
		return DrawLinePropertisFactory._linePropertis[(DrawLinePropertisFactory._index != DrawLinePropertisFactory._linePropertis.Count) ? DrawLinePropertisFactory._index++ : (DrawLinePropertisFactory._index = 1) - 1];
	}

	/// <summary>
	/// Returns the entry at the cursor, then steps back. At 0, or at any out-of-range cursor, it
	/// jumps to the last entry: from 0 it returns 8 and leaves the cursor at 7.
	/// </summary>
	public LinePropertis GetPrevLinePropertis()
	{
		return DrawLinePropertisFactory._linePropertis[(DrawLinePropertisFactory._index != 0 && DrawLinePropertisFactory._index < DrawLinePropertisFactory._linePropertis.Count) ? DrawLinePropertisFactory._index-- : (DrawLinePropertisFactory._index = DrawLinePropertisFactory._linePropertis.Count - 2) + 1];
	}

	/// <summary>
	/// Reads entry 0 without touching the shared cursor, so a later next/previous call continues
	/// from wherever the cursor was.
	/// </summary>
	public LinePropertis GetFirstPropertis()
	{
		return DrawLinePropertisFactory._linePropertis[0];
	}
}
