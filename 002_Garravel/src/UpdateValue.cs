using System;
using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Hands a value going from one number to another over the duration to a callback.
	/// </summary>
	public class UpdateValue : FiniteTimeAction
	{
		private float from;
		private float to;
		private Action<float> onUpdate;

		public static UpdateValue Get(float from, float to, float duration, Action<float> onUpdate)
		{
			return new UpdateValue { from = from, to = to, duration = duration, onUpdate = onUpdate };
		}

		protected internal override void Update(float t)
		{
			onUpdate(Mathf.Lerp(from, to, t));
		}
	}
}
