using UnityEngine;

namespace Garravel
{
	/// <summary>
	/// A MonoBehaviour of which one instance serves the game: instance finds the one in the scene, or
	/// makes one on its own object, and runs Init once; tryInstance only answers what is there.
	/// </summary>
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;
		private bool _initialized;

		public static T instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
					if (_instance == null)
					{
						_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					}
				}
				(_instance as MonoSingleton<T>).InitOnce();
				return _instance;
			}
		}

		public static T tryInstance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<T>();
				}
				return _instance;
			}
		}

		private void InitOnce()
		{
			if (!_initialized)
			{
				_initialized = true;
				Init();
			}
		}

		protected virtual void Awake()
		{
			if (_instance == null)
			{
				_instance = this as T;
			}
			InitOnce();
		}

		public virtual void Init()
		{
		}
	}
}
