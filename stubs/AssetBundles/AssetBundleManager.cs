// Stand-in for Unity's AssetBundleManager sample (AssetBundles): keeps the URL bundles would be
// downloaded from; the game downloads no bundles.
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleManager
    {
        /// <summary>Where bundles are downloaded from.</summary>
        public static string BaseDownloadingURL { get; private set; }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            BaseDownloadingURL = absolutePath;
            Debug.Log("[AssetBundleManager] source " + absolutePath);
        }
    }
}
