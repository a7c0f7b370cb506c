using System;
using System.Collections;
using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Calls a method after a delay in game seconds, run by an object kept across scenes.
	/// </summary>
	public class Delayed : MonoBehaviour
	{
		private static Delayed runner;

		public static void Call(float delay, Action callback, GameObject target = null)
		{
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
