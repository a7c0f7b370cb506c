using System;
using System.Collections;
using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Calls a method after a delay in game seconds: run by the target object when one is given (so
	/// nothing is called once it is destroyed), else by an object kept across scenes.
	/// </summary>
	public class Delayed : MonoBehaviour
	{
		private static Delayed runner;

		public static void Call(float delay, Action callback, GameObject target = null)
		{
			if (target != null)
			{
				target.SafeComponent<Delayed>().StartCoroutine(CallAfter(delay, callback));
				return;
			}
			if (runner == null)
			{
				GameObject runnerObject = new GameObject("-Delayed");
				DontDestroyOnLoad(runnerObject);
				runner = runnerObject.AddComponent<Delayed>();
			}
			runner.StartCoroutine(CallAfter(delay, callback));
		}

		private static IEnumerator CallAfter(float delay, Action callback)
		{
			yield return new WaitForSeconds(delay);
			callback();
		}
	}
}
