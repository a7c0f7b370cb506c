using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Moves the target's local position to a point.
	/// </summary>
	public class MoveLocalTo : FiniteTimeAction
	{
		private Vector3 from;
		private Vector3 to;

		public static MoveLocalTo Get(Vector3 to, float duration)
		{
			return new MoveLocalTo { to = to, duration = duration };
		}

		protected override void OnStart()
		{
			from = target.transform.localPosition;
		}

		protected internal override void Update(float t)
		{
			target.transform.localPosition = Vector3.LerpUnclamped(from, to, t);
		}
	}

	/// <summary>
	/// Scales the target to a local scale.
	/// </summary>
	public class ScaleTo : FiniteTimeAction
	{
		private Vector3 from;
		private Vector3 to;

		public static ScaleTo Get(Vector3 to, float duration)
		{
			return new ScaleTo { to = to, duration = duration };
		}

		protected override void OnStart()
		{
			from = target.transform.localScale;
		}

		protected internal override void Update(float t)
		{
			target.transform.localScale = Vector3.LerpUnclamped(from, to, t);
		}
	}

	/// <summary>
	/// Turns the target by Euler angles, added to the angles it had at the start.
	/// </summary>
	public class RotateBy : FiniteTimeAction
	{
		private Vector3 from;
		private Vector3 by;

		public static RotateBy Get(Vector3 by, float duration)
		{
			return new RotateBy { by = by, duration = duration };
		}

		protected override void OnStart()
		{
			from = target.transform.localEulerAngles;
		}

		protected internal override void Update(float t)
		{
			target.transform.localEulerAngles = from + by * t;
		}
	}

	/// <summary>
	/// Turns the target's local rotation to a rotation along the shortest arc.
	/// </summary>
	public class RotateQuaternionSpherically : FiniteTimeAction
	{
		private Quaternion from;
		private Quaternion to;

		public static RotateQuaternionSpherically Get(Quaternion to, float duration)
		{
			return new RotateQuaternionSpherically { to = to, duration = duration };
		}

		protected override void OnStart()
		{
			from = target.transform.localRotation;
		}

		protected internal override void Update(float t)
		{
			target.transform.localRotation = Quaternion.Slerp(from, to, t);
		}
	}
}
