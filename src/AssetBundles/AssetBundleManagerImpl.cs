using UnityEngine;
using System.Collections.Generic;

namespace AssetBundles
{
	/// <summary>
	/// The game's bundle manager. Bundles are named "&lt;type&gt;/&lt;name&gt;" in lower case
	/// ("creatures/dragon", "backgrounds/forest"). A download group gathers the bundles asked for
	/// between StartDownloadGroup and DismissDownloadGroup; one queued bundle is fetched (loaded from
	/// the bundle folder) per frame, and one that is not there is reported as not downloaded.
	/// </summary>
	public class AssetBundleManagerImpl : AssetBundleManager
	{
		public static readonly string BUNDLE_TYPE_CREATURES = "creatures";
		public static readonly string BUNDLE_TYPE_BACKGROUNDS = "backgrounds";

		private static AssetBundleManagerImpl s_pInstance = null;

		private List<string> m_kDownloadQueue = new List<string>();
		private int m_iGroupItems = 0;
		private int m_iGroupItemsDone = 0;
		private bool m_bGroupOpen = false;

		public static AssetBundleManagerImpl Instance
		{
			get
			{
				if (s_pInstance == null)
				{
					s_pInstance = GameContext.AddMainComponent<AssetBundleManagerImpl>();
				}
				return s_pInstance;
			}
		}

		/// <summary>
		/// Starts counting a new group; a group still open is counted on with it.
		/// </summary>
		public void StartDownloadGroup()
		{
			if (!m_bGroupOpen)
			{
				m_iGroupItems = m_kDownloadQueue.Count;
				m_iGroupItemsDone = 0;
			}
			m_bGroupOpen = true;
		}

		/// <summary>
		/// Queues every bundle of the manifest of that type that is not loaded yet.
		/// </summary>
		public void DownloadAllBundlesOfType(string strType)
		{
			if (AssetBundleManifestObject == null)
			{
				return;
			}
			foreach (string strBundle in AssetBundleManifestObject.GetAllAssetBundles())
			{
				if (strBundle.StartsWith(strType + "/") && !m_LoadedAssetBundles.ContainsKey(strBundle) && !m_kDownloadQueue.Contains(strBundle))
				{
					m_kDownloadQueue.Add(strBundle);
					m_iGroupItems++;
				}
			}
		}

		/// <summary>
		/// Closes the group: nothing more is added to it, and its progress stays readable.
		/// </summary>
		public void DismissDownloadGroup()
		{
			m_bGroupOpen = false;
		}

		/// <summary>
		/// Share of the group's bundles already fetched, 1 when there is nothing to fetch.
		/// </summary>
		public float GetOverallDownloadProgress()
		{
			return m_iGroupItems == 0 ? 1f : (float)m_iGroupItemsDone / m_iGroupItems;
		}

		public int GetDownloadItemsInQueue()
		{
			return m_kDownloadQueue.Count;
		}

		/// <summary>
		/// True when the bundle is known and loaded (loading it if its file is there). False sends
		/// the callers to their Resources copy.
		/// </summary>
		public bool IsAssetBundle(string strAssetBundleName)
		{
			if (string.IsNullOrEmpty(strAssetBundleName))
			{
				return false;
			}
			return m_LoadedAssetBundles.ContainsKey(strAssetBundleName) || LoadAssetBundle(strAssetBundleName, false);
		}

		/// <summary>
		/// The bundle of the manifest whose name ends with the last part of the path, in lower case:
		/// "Models/Dragon" gives "creatures/dragon". Empty when no bundle matches.
		/// </summary>
		public string GetAssetBundleIDFromPath(string strPath)
		{
			if (AssetBundleManifestObject == null || string.IsNullOrEmpty(strPath))
			{
				return string.Empty;
			}
			string strName = strPath.Substring(strPath.LastIndexOf('/') + 1).ToLower();
			foreach (string strBundle in AssetBundleManifestObject.GetAllAssetBundles())
			{
				if (strBundle == strName || strBundle.EndsWith("/" + strName))
				{
					return strBundle;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// The asset at its full project path ("Assets/Downloadable/....prefab") in the bundle, or
		/// null when the bundle or the asset is not there.
		/// </summary>
		public Object LoadAsset(string strAssetBundleName, string strAssetPath)
		{
			if (!IsAssetBundle(strAssetBundleName))
			{
				return null;
			}
			return m_LoadedAssetBundles[strAssetBundleName].m_AssetBundle.LoadAsset(strAssetPath);
		}

		protected override void Update()
		{
			base.Update();
			if (m_kDownloadQueue.Count > 0)
			{
				string strBundle = m_kDownloadQueue[0];
				m_kDownloadQueue.RemoveAt(0);
				if (!LoadAssetBundle(strBundle, false))
				{
					Debug.Log(m_DownloadingErrors[strBundle]);
				}
				m_iGroupItemsDone++;
			}
		}
	}
}
