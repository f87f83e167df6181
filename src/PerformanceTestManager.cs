/*
 * Benchmarks each quality configuration in turn once the arena scene is ready, then lets
 * QualitySettingsManager choose one from the measured frame rates. Update first detects the loaded
 * scene and waits for a start-up DeltaTimer. When preloading is enabled it also waits for action
 * preloading to finish. It then runs a Crono of PERFORMANCE_TEST_TIME for each configuration while
 * counting frames. A result below that configuration's threshold ends the run early; at the end
 * the results are logged and applied, time scale is restored, the game moves to the splash state
 * and this component destroys itself. Pausing the application restarts the whole run.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PerformanceTestManager : MonoBehaviour {

    /// <summary>
    /// -1 means no test has started; the index advances by one each time a configuration's timer
    /// begins.
    /// </summary>
    private int m_iPerformanceCurrentTestIdx = -1;
    private Crono m_kPerformanceTestCrono = null;
    private DeltaTimer m_kPerformanceTestInitCrono = null;
	private float[] m_kPerformanceTestResults = null;
	/// <summary>
	/// Counts Update calls while the current Crono runs, giving the frame count for one test.
	/// </summary>
	private int m_iPerformanceTicksPerformed = 0;

    private static readonly float PERFORMANCE_TEST_TIME = 4.0f;

    private float GetPerformanceFPSResult(int idx)
    {
        // Returns -1 when the index is out of range or there is no finished timer.
        if (idx < m_kPerformanceTestResults.Length && idx >= 0 && m_kPerformanceTestCrono != null && m_kPerformanceTestCrono.Finished)
        {
            return m_kPerformanceTestResults[idx];
        }
        return -1.0f;
    }

    public static PerformanceTestManager mInstance;
    public static PerformanceTestManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                // Created lazily through GameContext on first access.
                mInstance = GameContext.AddMainComponent<PerformanceTestManager>();
            }
            return mInstance;
        }
    }

    public void PrepareNewTestResults()
    {
        // Gives one slot per configuration, and slots never tested stay 0. Awake leaves the array
        // null, so this must run before a result is stored.
        m_kPerformanceTestResults = new float[QualitySettingsManager.SharedInstance.GetPerformanceConfigurationsCount()];
    }

    public float GetPerformanceProgress()
    {
        if (m_iPerformanceCurrentTestIdx >= 0)
        {

            // Each configuration gets an equal share of the progress bar; e.g. 4 thresholds, index
            // 1 and the timer at 0.5 give 0.25 + 0.25 * 0.5 = 0.375. With no running timer a full
            // share is added.
            float testProgress = (float)m_iPerformanceCurrentTestIdx / (float)QualitySettingsManager.PERFORMANCE_FPS_THRESHOLD.Length;
            float testAmount = 1.0f / (float)QualitySettingsManager.PERFORMANCE_FPS_THRESHOLD.Length;
            if(m_kPerformanceTestCrono == null) {
                testProgress += testAmount;
            }
            else
            {
                testProgress += testAmount * m_kPerformanceTestCrono.ProportionPerOne;
        }
            return testProgress;
        }
        return 0.0f;
    }

    public bool IsPeformanceTestBeingExecuted()
    {
        return m_iPerformanceCurrentTestIdx >= 0;
    }
    private void Awake()
    {
        m_bIsSceneLoaded = false;
		
		m_kPerformanceTestInitCrono = new DeltaTimer(false);
		m_kPerformanceTestInitCrono.Start(3000f, false);
    }

    bool m_bIsSceneLoaded;
    bool m_bNeedToResetPerformanceTest = false;

    /// <summary>
    /// Only entering pause sets the flag; the reset itself waits for Update with the scene loaded.
    /// </summary>
    private void OnApplicationPause(bool bPauseStatus)
    {
        if (bPauseStatus)
        {
            // if the game is paused, restart the performance test
            m_bNeedToResetPerformanceTest = true;
        }
    }
	
    // Update is called once per frame
    private void Update () {

        if (!m_bIsSceneLoaded)
        {
            // The scene counts as loaded once an object named Arena, or else a root object
            // carrying RuneguardGITexture, has a child named Model.
            GameObject arena = GameObject.Find("Arena");
            if (arena == null)
            {
                if (SceneManager.GetActiveScene().isLoaded)
                {
                    GameObject[] arenarObjects = SceneManager.GetActiveScene().GetRootGameObjects();
                    if (arenarObjects.Length > 0)
                    {
                        for (int i = 0; i < arenarObjects.Length; i++)
                        {
                            if (arenarObjects[i].GetComponent< RuneguardGITexture >() != null) {
                                arena = arenarObjects[i];
                                break;
                            }
                        }
                    }
                }
            }
            if (arena != null)
            {
                Transform modelTransform = arena.transform.Find("Model");
                if (modelTransform != null)
                {
                    m_bIsSceneLoaded = true;
                }
            }

        }

        if (m_bNeedToResetPerformanceTest && m_bIsSceneLoaded)
        {
            PrepareNewTestResults();

			// Resetting the start-up timer, index and tick count puts the run back to its initial
			// state before the game scene is restarted.
			m_kPerformanceTestInitCrono = new DeltaTimer(false);
			m_kPerformanceTestInitCrono.Start(3000f, false);

            m_iPerformanceCurrentTestIdx = -1;
			m_iPerformanceTicksPerformed = 0;

            ScreenUI ui = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenUI>();
            Scene scene = ui.GameScene;
            if(scene != null)
            {
                scene.restart(0);
            }
            m_bNeedToResetPerformanceTest = false;
        }

        if (m_bIsSceneLoaded && m_kPerformanceTestInitCrono.IsFinished())
        {
            bool shouldChangeToSplash = false;
            if (m_kPerformanceTestCrono == null)
            {
                bool areAllActionsPrefechted = true;
                if (GlobalConfiguration.PRE_LOADING_ENABLED)
                {
                    if (!ActionsManager.SharedInstance.IsPreloadingFinished())
                    {
                        areAllActionsPrefechted = false;
                    }
                }

                if (areAllActionsPrefechted)
                {
                    m_iPerformanceCurrentTestIdx++;
                    // Configuration indices from 0 to count-1 are tested in order, unless a low
                    // result skips ahead.
                    if (m_iPerformanceCurrentTestIdx < QualitySettingsManager.SharedInstance.GetPerformanceConfigurationsCount())
                    {
                        m_kPerformanceTestCrono = new Crono(PERFORMANCE_TEST_TIME);

                        if (m_iPerformanceCurrentTestIdx >= 0)
                        {
                            // Time scale doubles and VSYNC_AVAILABLE is cleared for the run; time
                            // scale goes back to 1 only when all tests finish.
                            Time.timeScale = 2.0f;
                            GlobalConfiguration.VSYNC_AVAILABLE = false;
                            QualitySettingsManager.SharedInstance.SetPerformanceConfiguration(m_iPerformanceCurrentTestIdx, false, false);
							m_iPerformanceTicksPerformed = 0;
                        }
                    }
                    else
                    {
						string logMessage ="Performance Tests Finished";
                        for (int i = 0; i < m_kPerformanceTestResults.Length; i++)
                        {
							logMessage += "\nResult " + i + ": " + m_kPerformanceTestResults[i] + "FPS";
                        }

						Debug.Log(logMessage);
                        QualitySettingsManager.SharedInstance.SelectPerformanceFromData(m_kPerformanceTestResults);
                        QualitySettingsManager.SharedInstance.DeletePerformanceTestGameObjects();
                        Time.timeScale = 1.0f;
                        shouldChangeToSplash = true;
                    }
                }
            }
            else if (!m_kPerformanceTestCrono.Finished)
            {
				m_iPerformanceTicksPerformed++;
            }
            else
            {
                if (m_iPerformanceCurrentTestIdx >= 0)
                {
					// Frames are divided by the 4-second test time; e.g. 120 frames give 30 FPS.
					m_kPerformanceTestResults[m_iPerformanceCurrentTestIdx] = (float)m_iPerformanceTicksPerformed / PERFORMANCE_TEST_TIME;
                    // PERFORMANCE_FPS_THRESHOLD needs an entry for each configuration index.
                    if (m_kPerformanceTestResults[m_iPerformanceCurrentTestIdx] < QualitySettingsManager.PERFORMANCE_FPS_THRESHOLD[m_iPerformanceCurrentTestIdx])
                    {
                        // Jumping to the last index makes the next increment reach the count, so
                        // the following pass ends the run and later configurations keep 0.
                        m_iPerformanceCurrentTestIdx = QualitySettingsManager.SharedInstance.GetPerformanceConfigurationsCount() -1;
                    }
                }
                // Clearing the timer lets the next frame start the next configuration.
                m_kPerformanceTestCrono = null;
            }

            if (shouldChangeToSplash)
            {
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPLASH, null, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                // Destroys only this component, not its GameObject.
                UnityEngine.Object.Destroy(this);
            }
        }
    }
}
