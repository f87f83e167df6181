using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace AssetBundles
{
	/// <summary>
	/// Loads asset bundles from the bundle folder (there is no bundle server: a bundle is
	/// "downloaded" when its file is in the folder) and runs the load operations, one step a frame.
	/// A bundle whose file is missing is reported as not downloaded.
	/// </summary>
	public class AssetBundleManager : MonoBehaviour
	{
		public const string MANIFEST_ASSET_NAME = "AssetBundleManifest";

		protected string m_BaseDownloadingURL = string.Empty;
		protected Dictionary<string, LoadedAssetBundle> m_LoadedAssetBundles = new Dictionary<string, LoadedAssetBundle>();
		protected Dictionary<string, string> m_DownloadingErrors = new Dictionary<string, string>();
		protected List<AssetBundleLoadOperation> m_InProgressOperations = new List<AssetBundleLoadOperation>();

		public AssetBundleManifest AssetBundleManifestObject { get; set; }

		/// <summary>
		/// Uses the bundle build folder, StreamingAssets/AssetBundles/&lt;platform&gt;, as the
		/// development "server".
		/// </summary>
		public void SetDevelopmentAssetBundleServer()
		{
			m_BaseDownloadingURL = Path.Combine(Path.Combine(Application.streamingAssetsPath, Utility.AssetBundlesOutputPath), Utility.GetPlatformName() ?? string.Empty);
		}

		/// <summary>
		/// Starts loading the manifest, which lives in the bundle named after the platform. Returns
		/// null, with nothing to wait for, when that bundle is not downloaded.
		/// </summary>
		public AssetBundleLoadManifestOperation Initialize()
		{
			string strManifestBundle = Utility.GetPlatformName() ?? string.Empty;
			if (!LoadAssetBundle(strManifestBundle, true))
			{
				Debug.Log("AssetBundleManager: no manifest, " + m_DownloadingErrors[strManifestBundle]);
				return null;
			}
			AssetBundleLoadManifestOperation kOperation = new AssetBundleLoadManifestOperation(strManifestBundle, MANIFEST_ASSET_NAME, typeof(AssetBundleManifest), this);
			m_InProgressOperations.Add(kOperation);
			return kOperation;
		}

		/// <summary>
		/// Null, with the reason in strError, when the bundle is not loaded.
		/// </summary>
		public LoadedAssetBundle GetLoadedAssetBundle(string strAssetBundleName, out string strError)
		{
			LoadedAssetBundle kBundle;
			if (m_LoadedAssetBundles.TryGetValue(strAssetBundleName, out kBundle))
			{
				strError = null;
				return kBundle;
			}
			if (!m_DownloadingErrors.TryGetValue(strAssetBundleName, out strError))
			{
				strError = "Asset bundle " + strAssetBundleName + " is not downloaded";
			}
			return null;
		}

		/// <summary>
		/// The operation finishes on a later frame; GetAsset then gives the asset, or null when the
		/// bundle or the asset is missing.
		/// </summary>
		public AssetBundleLoadAssetOperation LoadAssetAsync(string strAssetBundleName, string strAssetName, Type kType)
		{
			LoadAssetBundle(strAssetBundleName, false);
			AssetBundleLoadAssetOperation kOperation = new AssetBundleLoadAssetOperationFull(strAssetBundleName, strAssetName, kType, false, this);
			m_InProgressOperations.Add(kOperation);
			return kOperation;
		}

		/// <summary>
		/// True when the bundle is loaded, counting one more reference when it already was. Bundles
		/// other than the manifest one must be listed in the manifest.
		/// </summary>
		protected bool LoadAssetBundle(string strAssetBundleName, bool bIsManifest)
		{
			LoadedAssetBundle kLoaded;
			if (m_LoadedAssetBundles.TryGetValue(strAssetBundleName, out kLoaded))
			{
				kLoaded.m_ReferencedCount++;
				return true;
			}
			if (!bIsManifest && !IsInManifest(strAssetBundleName))
			{
				m_DownloadingErrors[strAssetBundleName] = "Asset bundle " + strAssetBundleName + " is not in the manifest";
				return false;
			}
			string strPath = Path.Combine(m_BaseDownloadingURL, strAssetBundleName);
			if (!File.Exists(strPath))
			{
				m_DownloadingErrors[strAssetBundleName] = "Asset bundle " + strAssetBundleName + " is not downloaded";
				return false;
			}
			AssetBundle kBundle = AssetBundle.LoadFromFile(strPath);
			if (kBundle == null)
			{
				m_DownloadingErrors[strAssetBundleName] = "Asset bundle " + strAssetBundleName + " could not be read";
				return false;
			}
			m_DownloadingErrors.Remove(strAssetBundleName);
			m_LoadedAssetBundles.Add(strAssetBundleName, new LoadedAssetBundle(kBundle));
			return true;
		}

		protected bool IsInManifest(string strAssetBundleName)
		{
			return AssetBundleManifestObject != null && Array.IndexOf(AssetBundleManifestObject.GetAllAssetBundles(), strAssetBundleName) >= 0;
		}

		protected virtual void Update()
		{
			for (int i = 0; i < m_InProgressOperations.Count;)
			{
				if (!m_InProgressOperations[i].Update())
				{
					m_InProgressOperations.RemoveAt(i);
				}
				else
				{
					i++;
				}
			}
		}
	}
}
