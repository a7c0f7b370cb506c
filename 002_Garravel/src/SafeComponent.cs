using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// The component of that type on the object, added first when it has none.
	/// </summary>
	public static class SafeComponentExtension
	{
		public static T SafeComponent<T>(this GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T>();
			return component != null ? component : gameObject.AddComponent<T>();
		}

		public static T SafeComponent<T>(this Component component) where T : Component
		{
			return component.gameObject.SafeComponent<T>();
		}
	}
}
