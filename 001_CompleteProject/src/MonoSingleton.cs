using UnityEngine;

namespace UnityHelpers
{
    /// <summary>
    /// The name under which part of the game reaches Garravel.MonoSingleton.
    /// </summary>
    public class MonoSingleton<T> : Garravel.MonoSingleton<T> where T : MonoBehaviour
    {
    }
}

/// <summary>
/// The name that files importing both UnityHelpers and Garravel reach, without ambiguity, for
/// Garravel.MonoSingleton.
/// </summary>
public class MonoSingleton<T> : Garravel.MonoSingleton<T> where T : MonoBehaviour
{
}
