/*
 * Abstract load operation that also returns its loaded asset as a requested UnityEngine.Object
 * type.
 */
using UnityEngine;

namespace AssetBundles
{
	public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation
	{
		public abstract T GetAsset<T>() where T : UnityEngine.Object;
		public AssetBundleLoadAssetOperation (AssetBundleManager manager) :
			base (manager)
		{
		}
	}
}
