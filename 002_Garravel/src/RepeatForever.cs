/*
 * Wraps one timed action and restarts it on the same target whenever its step returns time left
 * over, carrying that leftover into the next run.
 */
using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Runs an action again each time it ends, until cancelled.
	/// </summary>
	public class RepeatForever : BaseAction
	{
		private FiniteTimeAction action;

		public static RepeatForever Get(FiniteTimeAction action)
		{
			return new RepeatForever { action = action };
		}

		public override void Begin(GameObject target)
		{
			base.Begin(target);
			action.Begin(target);
		}

		public override float Step(float dt)
		{
			float left = action.Step(dt);
			// Loops so that one long frame can finish several runs. A zero-length action is not
			// restarted, since it would use up no time on each pass.
			while (left >= 0f && action.duration > 0f && !IsDone)
			{
				action.Begin(target);
				left = action.Step(left);
			}
			// Returns -1 while still running, so the repeat only ends once IsDone is set.
			return IsDone ? 0f : -1f;
		}
	}
}
