using System;

namespace Garravel
{
	/// <summary>
	/// Calls a method once, when a sequence reaches it; it takes no time.
	/// </summary>
	public class Call : FiniteTimeAction
	{
		private Action action;
		private bool called;

		public static Call Get(Action action)
		{
			return new Call { action = action };
		}

		protected override void OnStart()
		{
			called = false;
		}

		protected internal override void Update(float t)
		{
			if (!called)
			{
				called = true;
				action();
			}
		}
	}
}
