/*
 * Vector helpers: a negated full-circle angle from up, and plain vector addition.
 */
using UnityEngine;

namespace Garravel
{
	public static class Vector3Extensions
	{
		public static float Angle2(this Vector3 vec)
		{
			float angle = Vector3.Angle(Vector3.up, vec);
			// For (-1,0,0), 90 becomes 270 and -270 is returned.
			if (vec.x < 0) angle = 360 - angle;
			return -angle;
		}

		public static Vector3 Translate(this Vector3 vec1, Vector3 vec2)
		{
			return vec1 + vec2;
		}
	}
}
