using System;
using System.Collections;

namespace Garravel
{
	/// <summary>
	/// Calls methods again and again at an interval of game seconds, from one object kept across
	/// scenes.
	/// </summary>
	public class Scheduler : MonoSingleton<Scheduler>
	{
		public static Scheduler Instance
		{
			get { return instance; }
		}

		public override void Init()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void Schedule(Action action, float interval)
		{
			StartCoroutine(Repeat(action, interval));
		}

		private IEnumerator Repeat(Action action, float interval)
		{
			while (true)
			{
				yield return new UnityEngine.WaitForSeconds(interval);
				action();
			}
		}
	}
}
