// Stand-in for UnityEngine.AssetBundle: a bundle file here is a plain list of the names of its
// assets, one a line; an asset is a blank placeholder of the asked type, as art is.
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        string[] assetNames;

        /// <summary>The bundle at the path, or null when there is none.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            return new AssetBundle { name = Path.GetFileName(path), assetNames = File.ReadAllLines(path).Select(l => l.Trim()).ToArray() };
        }

        public string[] GetAllAssetNames() { return (string[])assetNames.Clone(); }

        public T LoadAsset<T>(string assetName) where T : Object
        {
            if (!assetNames.Contains(assetName)) return null;
            object asset = typeof(T) == typeof(Texture2D) ? new Texture2D(4, 4) { name = assetName } : null;
            return asset as T;
        }

        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
