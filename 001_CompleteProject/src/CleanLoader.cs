using System;
using UnityEngine;

/// <summary>
/// This scripts is cleared the scene that loaded from resource.
/// </summary>
public class CleanLoader : MonoBehaviour
{
    /// <summary>
    /// Unloads assets no longer referenced once this object goes away, then forces a managed
    /// collection.
    /// </summary>
    void OnDestroy()
    {
		UnityEngine.Object.Destroy (this);
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
}
