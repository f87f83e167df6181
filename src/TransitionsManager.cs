/*
 * Shows the wave intro screen after a delay. addWaveIntro stores the settings and starts a Crono
 * for the delay. update, which must be called regularly, enqueues the screen once when the delay
 * runs out.
 */
using UnityEngine;

public class TransitionsManager
{
	Crono mCronoWaveIntro = null;
	float mWaveIntroSeconds = 0;
	string mWaveIntroLevelName = null;
	int mWaveIntroCurrentWave = 0;
	int mWaveIntroTotalWaves = 0;

	public TransitionsManager()
	{
	}

	public void addWaveIntro(float _seconds, float _delay, string _levelName, int _currentWave, int _totalWaves)
	{
		mCronoWaveIntro = new Crono(_delay);
		mWaveIntroSeconds = _seconds;
		mWaveIntroLevelName = _levelName;
		mWaveIntroCurrentWave = _currentWave;
		mWaveIntroTotalWaves = _totalWaves;
	}

	void __addWaveIntro()
	{
		GameObject pScreen = ScreenManager.Instance.enqueue("WaveIntro");
		pScreen.GetComponent<ScreenWaveIntro>().setParams (mWaveIntroSeconds, mWaveIntroLevelName, mWaveIntroCurrentWave, mWaveIntroTotalWaves);
	}

	public bool existsWaveIntroScreen()
	{
		return ScreenManager.Instance.exists("WaveIntro");
	}

	public void update()
	{
		// Clearing the Crono means the screen is added only once for each addWaveIntro call.
		if (mCronoWaveIntro != null && mCronoWaveIntro.Finished == true)
		{
			mCronoWaveIntro = null;
			__addWaveIntro();
		}
	}

}
