/*
 * Plays its actions in order on one target, carrying the time left over when one ends into the
 * next. Begin starts only the first action, and Step starts each later one as its turn comes.
 */
using System.Linq;
using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Runs its actions one after another; its duration is theirs added up.
	/// </summary>
	public class Sequence : FiniteTimeAction
	{
		private FiniteTimeAction[] actions;
		private int current;

		public static Sequence Get(params FiniteTimeAction[] actions)
		{
			return new Sequence { actions = actions, duration = actions.Sum(a => a.duration) };
		}

		public override void Begin(GameObject target)
		{
			base.Begin(target);
			current = 0;
			if (actions.Length > 0)
			{
				actions[0].Begin(target);
			}
		}

		/// <summary>
		/// A negative result from the running action ends this call with -1 and keeps `current`
		/// there. Otherwise the leftover time goes to the next action in the same call: if the
		/// first returns 0.3, the second starts and steps by 0.3.
		/// </summary>
		public override float Step(float dt)
		{
			while (!IsDone && current < actions.Length)
			{
				float left = actions[current].Step(dt);
				if (left < 0f)
				{
					return -1f;
				}
				dt = left;
				if (++current < actions.Length)
				{
					actions[current].Begin(target);
				}
			}
			IsDone = true;
			return dt;
		}

		protected internal override void Update(float t)
		{
		}
	}
}
