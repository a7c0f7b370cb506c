/*
 * Fills a pixel grid with everything within radius of the line, plus the start and end cap
 * polygons. The rasterizer then traces the filled area into loops, which are converted from grid
 * cells back to local coordinates and handed to the loop-based CreateColliders overload. Grid cell
 * (0,0) starts at origin, and each cell is pixel units wide.
 */
using System.Collections.Generic;
using System.Linq;
using Garravel;
using UnityEngine;

/// <summary>
/// Builds a line's colliders from its picture: the band around the line and its end caps are drawn
/// into a grid of pixels (half a radius wide), the rasterizer traces their outline, and each traced
/// loop becomes a polygon collider. It suits hanks, whose band crosses itself.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class RasterizedMeshColliderMaker : LineMeshColliderMaker
{
	private const float pixelsPerRadius = 2f;
	private const int region = 32;

	private readonly IColliderRasterizer rasterizer = new EdgeDetectorForMeshColliders();

	public override void CreateColliders(List<Vector3> linePoints, PhysicsMaterial2D material, float radius)
	{
		float pixel = radius / pixelsPerRadius;
		List<Vector2[]> caps = new List<Vector2[]>();
		int count = linePoints.Count;
		// Caps need a direction, so a line with a single point gets no caps and is covered only by
		// its disc.
		if (count > 1)
		{
			Vector3 firstDirect = (linePoints[1] - linePoints[0]).normalized;
			Vector3 endDirect = (linePoints[count - 1] - linePoints[count - 2]).normalized;
			caps.Add(Cap(colliderStartConfig, linePoints[0] - firstDirect * radius, firstDirect, radius));
			caps.Add(Cap(colliderEndConfig, linePoints[count - 1] + endDirect * radius, endDirect, radius));
		}

		Vector2 min, max;
		Extent(linePoints.Select(p => (Vector2)p).Concat(caps.SelectMany(cap => cap)), out min, out max);
		// One empty pixel all round, so every outline can be walked around.
		Vector2 origin = min - Vector2.one * (radius + pixel);
		// With an extent 10 wide, radius 1 and pixel 0.5, this gives ceil(12/0.5)+3 = 27 columns:
		// enough for the band, the empty padding cell on each side and rounding.
		int width = Mathf.CeilToInt((max.x - min.x + 2 * radius) / pixel) + 3;
		int height = Mathf.CeilToInt((max.y - min.y + 2 * radius) / pixel) + 3;

		rasterizer.OnAwake(width, height, region, false);
		rasterizer.BeforeFirstRender();
		for (int i = 0; i < count; i++)
		{
			Vector2 a = linePoints[i];
			// Each segment from the previous point to this one is filled as a capsule. For the
			// first point a and b coincide, which gives a disc at the line's start.
			Vector2 b = linePoints[i == 0 ? 0 : i - 1];
			RenderShape(origin, pixel, Vector2.Min(a, b) - Vector2.one * radius, Vector2.Max(a, b) + Vector2.one * radius,
				p => SqrDistanceToSegment(p, a, b) <= radius * radius);
		}
		foreach (Vector2[] cap in caps)
		{
			// A cap with fewer than three points encloses no area and is skipped.
			if (cap.Length > 2)
			{
				Vector2 capMin, capMax;
				Extent(cap, out capMin, out capMax);
				RenderShape(origin, pixel, capMin, capMax, p => Inside(cap, p));
			}
		}

		List<List<Vector3>> loops = new List<List<Vector3>>();
		rasterizer.AfterCreateColliders(loops);
		foreach (List<Vector3> loop in loops)
		{
			for (int i = 0; i < loop.Count; i++)
			{
				// Traced corners are in cell units. Adding half a cell and scaling by pixel puts
				// them back in local coordinates, so cell (4,6) with pixel 0.5 maps to origin +
				// (2.25, 3.25).
				loop[i] = origin + new Vector2(loop[i].x + 0.5f, loop[i].y + 0.5f) * pixel;
			}
		}
		CreateColliders(loops, material, radius);
	}

	/// <summary>
	/// A cap's outline placed at the line's end, facing along it, as LineMeshColliderMaker places it.
	/// </summary>
	private static Vector2[] Cap(List<Vector2> config, Vector3 position, Vector3 direction, float radius)
	{
		Matrix4x4 matrix = Matrix4x4.TRS(position, Quaternion.Euler(0, 0, direction.Angle2() + 90), new Vector3(1, -1, 1) * 0.02f * radius);
		Vector2[] points = new Vector2[config.Count];
		for (int i = 0; i < config.Count; i++)
		{
			points[i] = matrix.MultiplyPoint(config[i]);
		}
		return points;
	}

	private static void Extent(IEnumerable<Vector2> points, out Vector2 min, out Vector2 max)
	{
		min = Vector2.one * float.MaxValue;
		max = Vector2.one * float.MinValue;
		foreach (Vector2 point in points)
		{
			min = Vector2.Min(min, point);
			max = Vector2.Max(max, point);
		}
	}

	private void RenderShape(Vector2 origin, float pixel, Vector2 from, Vector2 to, System.Func<Vector2, bool> covers)
	{
		int x0 = Mathf.FloorToInt((from.x - origin.x) / pixel), x1 = Mathf.CeilToInt((to.x - origin.x) / pixel);
		int y0 = Mathf.FloorToInt((from.y - origin.y) / pixel), y1 = Mathf.CeilToInt((to.y - origin.y) / pixel);
		for (int x = x0; x <= x1; x++)
		{
			for (int y = y0; y <= y1; y++)
			{
				// A cell is filled when its centre is covered, and only cells inside the shape's
				// bounding box are tested.
				if (covers(origin + new Vector2(x + 0.5f, y + 0.5f) * pixel))
				{
					rasterizer.RenderPixel(x, y);
				}
			}
		}
	}

	private static float SqrDistanceToSegment(Vector2 p, Vector2 a, Vector2 b)
	{
		Vector2 ab = b - a;
		float length = Vector2.Dot(ab, ab);
		float t = length > 0f ? Mathf.Clamp01(Vector2.Dot(p - a, ab) / length) : 0f;
		return (a + ab * t - p).sqrMagnitude;
	}

	private static bool Inside(Vector2[] polygon, Vector2 p)
	{
		bool inside = false;
		for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
		{
			// Even-odd test: each edge crossed by a ray from p toward +x flips inside. The first
			// condition skips horizontal edges, so the division never divides by zero.
			if ((polygon[i].y > p.y) != (polygon[j].y > p.y)
				&& p.x < (polygon[j].x - polygon[i].x) * (p.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)
			{
				inside = !inside;
			}
		}
		return inside;
	}
}
