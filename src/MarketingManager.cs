/*
 * Holds one MonoBehaviour that sets up the marketing library managers and keeps ad-related state
 * for other code. Callers pass Initialise a list of per-library config objects. For each one it
 * picks the Google Play or Amazon credentials, according to the market read from CaletySettings,
 * and hands them to that library's manager singleton. A listener object and a showing-ad flag are
 * stored here for other code to set and query.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketingManager : MonoBehaviour
{
    public static MarketingManager SharedInstance
    {
        get
        {
            // The instance is created on first access through GameContext.AddMainComponent and
            // cached in s_pInstance, so later calls return the same component.
            if (s_pInstance == null)
            {
                s_pInstance = GameContext.AddMainComponent<MarketingManager>();
            }

            return s_pInstance;
        }
    }
    public enum EMarketingAdType
    {
        E_AD_TYPE_INTERSTITIAL,
        E_AD_TYPE_MORE_APPS,
        E_AD_TYPE_REGULAR_VIDEO,
        E_AD_TYPE_REWARDED_VIDEO,    
        
        E_AD_TYPE_UNKNOWN,  
    };
    public enum EMarketingLib
    {
        E_MARKETING_LIB_ADCOLONY,
        E_MARKETING_LIB_APPLOVIN,
        E_MARKETING_LIB_CHARTBOOST,
        E_MARKETING_LIB_FLURRY,
        E_MARKETING_LIB_CROSS_PROMOTION,
    };
    public class MarketingLibConfig
    {
        /// <summary>
        /// Initialise casts each config to the subclass matching this value. The base class never
        /// assigns it, so it defaults to E_MARKETING_LIB_ADCOLONY, the enum's first value.
        /// </summary>
        protected EMarketingLib m_eMarketingLibType;
        public MarketingLibConfig() {}

        public EMarketingLib GetMarketingLibType()
        {
            return m_eMarketingLibType;
        }
    };
    /// <summary>
    /// Callbacks for ad events. Each one names the library and a free-form string, and all except
    /// the rewarded-video callback also name the ad type.
    /// </summary>
    public abstract class MarketingListenerBase
    {
        public abstract void onDidCache(EMarketingLib eMarketingLib, EMarketingAdType eAdType, string strParam);
        public abstract void onDidClose(EMarketingLib eMarketingLib, EMarketingAdType eAdType, string strParam);
        public abstract void onDidClick(EMarketingLib eMarketingLib, EMarketingAdType eAdType, string strParam);
        public abstract void onDidCompleteRewardedVideo(EMarketingLib eMarketingLib, int iReward, string strParam);

        public abstract void onDidDismiss(EMarketingLib eMarketingLib, EMarketingAdType eAdType, string strParam);
        public abstract void onDidDisplay(EMarketingLib eMarketingLib, EMarketingAdType eAdType, string strParam);
        public abstract void onDidFail(EMarketingLib eMarketingLib, EMarketingAdType eAdType, string strParam);
    };

    private static MarketingManager s_pInstance = null;

    private MarketingListenerBase               m_pMarketingListener = null;
    private bool                                m_bInitialised = false;
    private bool                                m_bIsShowingAd = false;
    /// <summary>
    /// Market constant read from CaletySettings, compared with CaletyConstants.MARKET_GOOGLE_PLAY
    /// and MARKET_AMAZON to choose which credentials Initialise passes on.
    /// </summary>
    private int			                        m_iAndroidMarketSelected;

    /// <summary>
    /// Logs a message when the flag is false and returns the flag unchanged.
    /// </summary>
    private bool CheckIfInitialised()
    {
        if (!m_bInitialised)
        {
            Debug.Log("MarketingManager is not initialised!");
        }

        return m_bInitialised;
    }
    public void Initialise(ref List<MarketingLibConfig> kMarketingLibConfigs)
    {
        //Get the CaletySettings instance.
        CaletySettings pCaletySettings = (CaletySettings)Resources.Load("CaletySettings");
        // If the settings asset does not load, the market keeps its earlier value, which is 0 on a
        // fresh instance.
        if (null != pCaletySettings)
        {
            m_iAndroidMarketSelected = pCaletySettings.m_iAndroidMarketSelected;
        }

        //Go through all passed in configs and initialise different marketing lib
        for (int i = 0; i < kMarketingLibConfigs.Count; ++i)
        {
            // Each config is cast to its library's config subclass, and an explicit cast of an
            // object that is not that subclass throws InvalidCastException. A market other than
            // Google Play or Amazon initialises nothing for that entry.
            switch (kMarketingLibConfigs[i].GetMarketingLibType())
            {
                case EMarketingLib.E_MARKETING_LIB_ADCOLONY:
                {
                    AdColonyManager.AdColonyConfig pAdColonyConfig = (AdColonyManager.AdColonyConfig)kMarketingLibConfigs[i];
                    if (m_iAndroidMarketSelected == CaletyConstants.MARKET_GOOGLE_PLAY)
                    {
                        AdColonyManager.SharedInstance.Initialise(pAdColonyConfig.m_strAppID_GPLAY, ref pAdColonyConfig.m_strZoneIDs_GPLAY);
                    }
                    else if (m_iAndroidMarketSelected == CaletyConstants.MARKET_AMAZON)
                    {
                        AdColonyManager.SharedInstance.Initialise(pAdColonyConfig.m_strAppID_AMAZON, ref pAdColonyConfig.m_strZoneIDs_AMAZON);
                    }
                }
                break;

                // AppLovin entries are skipped without any call, as are cross-promotion entries,
                // which have no case.
                case EMarketingLib.E_MARKETING_LIB_APPLOVIN:
                    break;

                case EMarketingLib.E_MARKETING_LIB_CHARTBOOST:
                {
                    ChartBoostManager.ChartBoostConfig pChartBoostConfig = (ChartBoostManager.ChartBoostConfig)kMarketingLibConfigs[i];
                    if (m_iAndroidMarketSelected == CaletyConstants.MARKET_GOOGLE_PLAY)
                    {
                        ChartBoostManager.SharedInstance.Initialise(pChartBoostConfig.m_strAppID_GPLAY, pChartBoostConfig.m_strAppSignature_GPLAY);
                    }
                    else if (m_iAndroidMarketSelected == CaletyConstants.MARKET_AMAZON)
                    {
                        ChartBoostManager.SharedInstance.Initialise(pChartBoostConfig.m_strAppID_AMAZON, pChartBoostConfig.m_strAppSignature_AMAZON);
                    }
                    break;
                }

                case EMarketingLib.E_MARKETING_LIB_FLURRY:
                {
                    FlurryManager.FlurryConfig pFlurryConfig = (FlurryManager.FlurryConfig)kMarketingLibConfigs[i];
                    if (m_iAndroidMarketSelected == CaletyConstants.MARKET_GOOGLE_PLAY)
                    {
                        FlurryManager.SharedInstance.Initialise(pFlurryConfig.m_strAppAPIKey_GPLAY, pFlurryConfig.m_strAppVersion, pFlurryConfig.m_strUserID);
                    }
                    else if (m_iAndroidMarketSelected == CaletyConstants.MARKET_AMAZON)
                    {
                        FlurryManager.SharedInstance.Initialise(pFlurryConfig.m_strAppAPIKey_AMAZON, pFlurryConfig.m_strAppVersion, pFlurryConfig.m_strUserID);
                    }
                }
                break;
            }
        }
    }
    public void SetMarketingListener(MarketingListenerBase pListener)
    {
        m_pMarketingListener = pListener;
    }
    public void SetShowingAd(bool bShowing)
    {
        // Only stores the value; IsShowingAd reports whatever was last set.
        m_bIsShowingAd = bShowing;
    }

    public MarketingListenerBase GetMarketingListener()
    {
        return m_pMarketingListener;
    }
    public bool IsShowingAd()
    {
        return m_bIsShowingAd;
    }

    #region MonoBehavior
    void Awake()
    {
        // Clears the initialised flag when Unity wakes the component.
        m_bInitialised = false;
    }
    void Update()
    {
    }
    #endregion
}
