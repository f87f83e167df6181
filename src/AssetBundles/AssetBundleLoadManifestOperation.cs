/*
 * Loads the manifest from the bundle named after the platform. Once the base class's request is
 * done, it stores the manifest on the manager, which then checks other bundle names against it.
 */
using UnityEngine;
using System;

namespace AssetBundles
{
	public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull
	{
		public AssetBundleLoadManifestOperation (string bundleName, string assetName, Type type, AssetBundleManager manager)
			: base (bundleName, assetName, type, true, manager) 
		{
		}

		public override bool Update ()
		{
			base.Update ();

			if (m_Request != null && m_Request.isDone) {
				mManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
				// Returning false makes the manager drop this operation from its list.
				return false;
			} else {
				return true;
			}
		}
	}
}
