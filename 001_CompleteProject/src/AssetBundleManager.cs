using System.IO;
using UnityEngine;

/// <summary>
/// Holds the asset bundle of the level thumbnails ("Level_&lt;levelId&gt;"), which
/// LoadAssetBundlesTask loads at start-up; AssetBundle stays null while none is loaded.
/// </summary>
public class AssetBundleManager : MonoBehaviour
{
    public const string THUMBNAILS_BUNDLE = "thumbnails";

    public AssetBundle AssetBundle { get; private set; }

    public void LoadAssetBundle(string bundleName)
    {
        if (AssetBundle == null)
        {
            AssetBundle = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, bundleName));
        }
    }
}
