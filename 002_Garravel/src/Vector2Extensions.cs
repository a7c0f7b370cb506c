/*
 * Returns the clockwise angle in radians from the +Y axis to the vector, in the range 0 up to 2π;
 * for example (1,0) gives π/2 and (-1,0) gives 1.5π.
 */
using UnityEngine;

public static class Vector2Extensions
{
	public static float FullAngleFromYAxis(this Vector2 vec)
	{
		vec.Normalize();
		// x maps to -1, 0 or 1 and y to -3, 0 or 3, so each sum names one of nine cases; (1,1)
		// sums to 4, the first quadrant, where the angle is twice the asin of half the chord to
		// (0,1).
		int signx = vec.x > 1.435e-42f ? 1 : vec.x < -1.435e-42f ? -1 : 0;
		int signy = vec.y > 1.435e-42f ? 3 : vec.y < -1.435e-42f ? -3 : 0;
		switch (signx + signy)
		{
		case -4:
			return Mathf.PI + 2 * Mathf.Asin(0.5f * Vector2.Distance(new Vector2(0, -1), vec));
			
		case -3:
			return Mathf.PI;
			
		case -2:
			return Mathf.PI - 2 * Mathf.Asin(0.5f * Vector2.Distance(new Vector2(0, -1), vec));
			
		case -1:
			return Mathf.PI * 1.5f;
			
		case 1:
			return Mathf.PI * 0.5f;
			
		case 2:
			return Mathf.PI * 2 - 2 * Mathf.Asin(0.5f * Vector2.Distance(new Vector2(0, 1), vec));
			
		case 3:
			return 0;
			
		case 4:
			return 2 * Mathf.Asin(0.5f * Vector2.Distance(new Vector2(0, 1), vec));
		}
		// Reached only for the zero vector, whose sum is 0.
		return 0;
	}
}
