/*
 * Downloads all creature and background asset bundles once the asset bundle manager is
 * initialised, polls overall progress on each update, and queues the login step when progress
 * reaches one.
 */
using UnityEngine;

public class ManagerGameFlowActionDownload : IManagerGameFlowAction
{
    bool mIsDownloading;
    float mProgress;
    public override string Status { get { return "Downloading..."; } }
    /// <summary>
    /// Shows the fraction as a percentage with at most one decimal, e.g. 0.456 becomes "45.6%".
    /// </summary>
    public override string Progress { get { return string.Format("{0}%", (mProgress * 100.0f).ToString("0.#")); } }
    public override eActionType Type { get { return eActionType.E_DOWNLOAD_ASSET_BUNDLES; } }

    public ManagerGameFlowActionDownload() : base()
    {

    }

    public override void update()
    {
        if(ResourcesManager.SharedInstance.m_bIsAssetBundleManagerInitialised)
        {
            // The downloads are requested only on the first update after initialisation; later
            // updates just read progress.
            if(!mIsDownloading)
            {
                AssetBundles.AssetBundleManagerImpl.Instance.StartDownloadGroup();
                AssetBundles.AssetBundleManagerImpl.Instance.DownloadAllBundlesOfType(AssetBundles.AssetBundleManagerImpl.BUNDLE_TYPE_CREATURES);
                AssetBundles.AssetBundleManagerImpl.Instance.DownloadAllBundlesOfType(AssetBundles.AssetBundleManagerImpl.BUNDLE_TYPE_BACKGROUNDS);
                AssetBundles.AssetBundleManagerImpl.Instance.DismissDownloadGroup();
                mIsDownloading = true;
            }

            mProgress = AssetBundles.AssetBundleManagerImpl.Instance.GetOverallDownloadProgress();
            // Only an exact 1.0f counts as done; any lower value keeps the step running.
            if (mProgress == 1.0f)
            {
                mHasFinished = true;
            }
        }
    }

    public override void onFinish()
    {
        ManagerGameFlow.getThis().addActionLogin();
    }
}
