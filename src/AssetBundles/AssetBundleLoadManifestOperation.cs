/*
 * Loads the manifest asset. Once m_Request is done, Update stores it on AssetBundleManager and
 * returns false; otherwise it returns true to stay pending.
 */
using UnityEngine;

namespace AssetBundles
{
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, System.Type type) 
			: base (bundleName, assetName, type)
		{
		}

		public override bool Update ()
		{
			base.Update();

			if (m_Request != null && m_Request.isDone)
			{
				AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
				return false;
			}
			else
				return true;
		}
	}
}
