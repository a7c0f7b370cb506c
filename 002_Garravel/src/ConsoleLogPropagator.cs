using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// Passes every message of Unity's console log on to the handlers registered here.
	/// </summary>
	public static class ConsoleLogPropagator
	{
		public static void Register(Application.LogCallback handler)
		{
			Application.logMessageReceived += handler;
		}
	}
}
