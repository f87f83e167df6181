using UnityEngine;
using System;

namespace AssetBundles
{
	/// <summary>
	/// Loads one asset from a bundle. Each Update checks the bundle: once it is loaded the asset
	/// request starts; if the bundle cannot be had the operation ends with m_DownloadingError set
	/// and a null asset. isManifest (the manifest load) changes nothing here.
	/// </summary>
	public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
	{
		protected string m_AssetBundleName;
		protected string m_AssetName;
		protected string m_DownloadingError;
		protected Type m_Type;
		protected AssetBundleRequest m_Request = null;

		public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, Type type, bool isManifest, AssetBundleManager manager)
			: base(manager)
		{
			m_AssetBundleName = bundleName;
			m_AssetName = assetName;
			m_Type = type;
		}

		public override T GetAsset<T>()
		{
			if (m_Request != null && m_Request.isDone)
			{
				return m_Request.asset as T;
			}
			return null;
		}

		/// <summary>
		/// Returns true while the operation still needs steps.
		/// </summary>
		public override bool Update()
		{
			if (m_Request != null)
			{
				return !m_Request.isDone;
			}
			LoadedAssetBundle kBundle = mManager.GetLoadedAssetBundle(m_AssetBundleName, out m_DownloadingError);
			if (kBundle != null)
			{
				m_Request = kBundle.m_AssetBundle.LoadAssetAsync(m_AssetName, m_Type);
				return !m_Request.isDone;
			}
			Debug.LogError(m_DownloadingError);
			return false;
		}

		public override bool IsDone()
		{
			if (m_Request == null)
			{
				return m_DownloadingError != null;
			}
			return m_Request.isDone;
		}
	}
}
