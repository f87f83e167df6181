/*
 * Transitional screen that starts a level load in the "UI" screen and closes itself once that
 * level reports loaded. Each load method sets E_LOADING, gets the UI screen through ScreenManager,
 * starts the matching load on its ScreenUI and moves it one sibling index before this object so
 * this screen draws on top. update polls levelLoaded; IsFullyLoaded becomes true on E_LOADED and
 * the screen closes on the next update.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenScenarioLoader : IScreen
{
	enum eState
	{
		E_NONE = 0,
		E_LOADING,
		E_LOADED,
	}

	eState mState = eState.E_NONE;

	public override string NavBar
	{
		get
		{
			return string.Empty;
		}
	}

	public override INavBar.eItem[] RightNavBarComponents
	{
		get
		{
			return (null);
		}
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get
		{
			return (null);
		}
	}

	public override System.Action BackCallback
	{
		get
		{
			return null;
		}
	}

	public override bool IsFullyLoaded
	{
		get
		{
			return mState == eState.E_LOADED;	
		}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get
		{
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}

	public override void configure(string _params = "")
	{
	}

	/// <summary>
	/// Performance tests turn the scene optimiser off; other loads take it from
	/// GlobalConfiguration.
	/// </summary>
	public void loadScenario(string _level, string _difficultyLevel, List<string> _allySkus, bool _enemyAvatar, bool _performanceTest = false)
	{
		mState = eState.E_LOADING;
		GameObject _go = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
		_go.GetComponent<ScreenUI>().loadLevel(_level, _difficultyLevel, _allySkus, false, _enemyAvatar, _performanceTest);
        _go.GetComponent<ScreenUI>().IsPerformanceTestScene = _performanceTest;
        if (_performanceTest)
        {
            SceneOptimiser.SharedInstance.m_IsEnabled = false;
        }
        else
        {
            SceneOptimiser.SharedInstance.m_IsEnabled = GlobalConfiguration.SCENE_OPTIMISER_ENABLED;
        }
		_go.transform.SetSiblingIndex(transform.GetSiblingIndex()-1);
	}

	public void loadScenarioSimulator(string _level, string _difficultyLevel, List<string> _allySkus, bool _allyAvatar, bool _enemyAvatar, Scene.SceneSimulationData _simulationData)
    {
        mState = eState.E_LOADING;

        // The simulator raises the global speed multiplier to 100 and puts the UI screen in normal
        // speed and auto mode.
        GlobalConfiguration.SPEED_MULTIPLIER = 100f;
        GameObject _go = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
		_go.GetComponent<ScreenUI>().loadLevelSimulator(_level, _difficultyLevel, _allySkus, _allyAvatar, _enemyAvatar, _simulationData);
        _go.GetComponent<ScreenUI>().IsPerformanceTestScene = false;
        _go.GetComponent<ScreenUI>().setNormalSpeed();
        _go.GetComponent<ScreenUI>().setAutoMode();
        SceneOptimiser.SharedInstance.m_IsEnabled = GlobalConfiguration.SCENE_OPTIMISER_ENABLED;
        _go.transform.SetSiblingIndex(transform.GetSiblingIndex() - 1);
    }

    public void loadScenario(string _level, string _difficultyLevel, List<string> allies, string enemies, bool _enemyAvatar)
	{
		mState = eState.E_LOADING;
		GameObject _go = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI) as GameObject;
		_go.GetComponent<ScreenUI>().loadLevel(_level, _difficultyLevel, allies, enemies, _enemyAvatar);
		_go.transform.SetSiblingIndex(transform.GetSiblingIndex()-1);
	}

	public void loadScenarioPVP(List<string> allies, bool _autoBattle)
	{
		mState = eState.E_LOADING;
		GameObject _go = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI) as GameObject;
		_go.GetComponent<ScreenUI>().loadLevelPVPBattle(allies, _autoBattle);
		_go.transform.SetSiblingIndex(transform.GetSiblingIndex()-1);
	}

	public override void update()
	{
		switch(mState)
		{
		// The UI screen is only queried when it exists; while its level is still loading the state
		// stays E_LOADING.
		case eState.E_LOADING:
			if(ScreenManager.Instance.exists("UI"))
			{
				GameObject _go = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI) as GameObject;
				if(_go.GetComponent<ScreenUI>().levelLoaded())
				{
					mState = eState.E_LOADED;
				}
			}
			break;
		// Closing waits one update after E_LOADED, so IsFullyLoaded is seen as true for at least
		// that frame.
		case eState.E_LOADED:
			close();
			break;
		}		
	}

	public override void translate()
	{
	}

}
