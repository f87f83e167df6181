/*
 * Chooses the first main-flow state after boot. startGame sets the language and either sends
 * ManagerGameFlow to E_SPLASH at once or asks for quality settings from the server and waits. The
 * listener registered in Awake receives that answer, picks the performance test or the splash, and
 * sets mState to E_FINISH. mState moves from E_INIT to E_WAITING to E_FINISH.
 */
using UnityEngine;

public class ManagerQualitySettings : MonoBehaviour
{
    private QualitySettingsListener m_pQualitySettingsListener = null;
    private static ManagerQualitySettings mThis = null;

    enum eState
    {
        E_INIT,
        E_WAITING,
        E_FINISH
    }

    //----------------------------
    private class QualitySettingsListener : QualitySettingsManager.QualitySettingsListenerBase
    {
        private ManagerQualitySettings m_kParentObject = null;
        public QualitySettingsListener(ManagerQualitySettings kParent) : base()
        {
            this.m_kParentObject = kParent;
        }

        //-------------------------------
        public override void onQualitySettingsRetrieved(bool bNeedToRunPerformanceTest)
        {
            if (bNeedToRunPerformanceTest)
            {
                // The two strings go in as the first two transition parameters of the performance
                // test state.
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_PERFORMANCE_TEST, null, "level_performance_test", "difficulty_level_performance_test", string.Empty, string.Empty, string.Empty, string.Empty);
            }
            else
            {
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPLASH);
            }

            // The listener can write the parent's private field because it is nested in the class.
            this.m_kParentObject.mState = eState.E_FINISH;
        }
    }

    //----------------------------
    private eState mState = eState.E_INIT;
    void Update()
    {
    }

    public static ManagerQualitySettings getThis()
    {
        if (mThis == null)
        {
            GameObject _qualitySettings = GameObject.Find("ManagerQualitySettings");
            if ( _qualitySettings != null )
            {
                mThis = _qualitySettings.GetComponent<ManagerQualitySettings>();
            }
            else
            {
                return null;
            }
        }
        return mThis;
    }
    //
    void Awake()
    {
        base.gameObject.name = "ManagerQualitySettings";


        this.m_pQualitySettingsListener = new QualitySettingsListener(this);
        QualitySettingsManager.SharedInstance.SetListener(this.m_pQualitySettingsListener);
    }


    //-----------------------
    public void startGame()
    {
        // Acting only in E_INIT makes any later call do nothing.
        if ( this.mState == eState.E_INIT )
        {
            TranslationsManager.Instance.setLanguageFromISOString(PersistenceManager.Instance.ISOLanguage);


            // The server is queried only when the saved performance configuration is negative and
            // GlobalConfiguration.PERFORMANCE_TEST is set.
            if (QualitySettingsManager.SharedInstance.GetSavedPerformanceConfiguration() < 0 && GlobalConfiguration.PERFORMANCE_TEST)
            {
                QualitySettingsManager.SharedInstance.RetrieveQualitySettingsFromServer();

                this.mState = eState.E_WAITING;
            }
            else
            {
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPLASH);
                this.mState = eState.E_FINISH;
            }

            // Persistence defaults are applied on both branches, after the state request.
            PersistenceManager.Instance.setDefaults();
        }
        
    }	
}
