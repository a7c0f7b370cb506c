using UnityEngine;

/// <summary>
/// Loads the thumbnails bundle into the AssetBundleManager. Without a bundle the menu shows no
/// bundled thumbnails, and start-up goes on.
/// </summary>
public class LoadAssetBundlesTask : MonoBehaviour, ITask
{
    public AssetBundleManager assetBundleManager;

    public event TaskManager.OnTaskManagerDelegate complete;
    public event TaskManager.OnTaskManagerDelegate fail;

    public void Execute()
    {
        assetBundleManager.LoadAssetBundle(AssetBundleManager.THUMBNAILS_BUNDLE);
        if (complete != null)
        {
            complete(this);
        }
    }
}
