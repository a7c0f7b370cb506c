using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Runs an action with its time bent by an easing curve from 0 to 1.
	/// </summary>
	public abstract class EaseAction : FiniteTimeAction
	{
		protected FiniteTimeAction action;

		public override void Begin(GameObject target)
		{
			base.Begin(target);
			action.Begin(target);
		}

		protected internal override void Update(float t)
		{
			action.Update(Curve(t));
		}

		protected abstract float Curve(float t);
	}

	/// <summary>
	/// Fast at the start, slowing to the end (a quarter sine).
	/// </summary>
	public class EaseSine01Convex : EaseAction
	{
		public static EaseSine01Convex Get(FiniteTimeAction action)
		{
			return new EaseSine01Convex { action = action, duration = action.duration };
		}

		protected override float Curve(float t)
		{
			return Mathf.Sin(t * Mathf.PI * 0.5f);
		}
	}

	/// <summary>
	/// Slow at the start, fast at the end.
	/// </summary>
	public class EaseSine01Concave : EaseAction
	{
		public static EaseSine01Concave Get(FiniteTimeAction action)
		{
			return new EaseSine01Concave { action = action, duration = action.duration };
		}

		protected override float Curve(float t)
		{
			return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
		}
	}

	/// <summary>
	/// Slow at both ends (a half cosine).
	/// </summary>
	public class EaseSineInOut : EaseAction
	{
		public static EaseSineInOut Get(FiniteTimeAction action)
		{
			return new EaseSineInOut { action = action, duration = action.duration };
		}

		protected override float Curve(float t)
		{
			return (1f - Mathf.Cos(t * Mathf.PI)) * 0.5f;
		}
	}
}
