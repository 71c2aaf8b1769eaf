/*
 * Load operation that returns its loaded asset as a requested object type.
 */
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
	}
}
