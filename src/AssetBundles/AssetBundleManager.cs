using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleManager
	{
		public static AssetBundleManifest AssetBundleManifestObject { get; set; }

		// Bundles are the ones AssetBundleMain has downloaded.
		public static LoadedAssetBundle GetLoadedAssetBundle (string assetBundleName)
		{
			AssetBundle bundle;
			if (!AssetBundleMain.LoadedBundles.TryGetValue(assetBundleName, out bundle) || bundle == null)
				return null;
			return new LoadedAssetBundle(bundle);
		}
	}
}
