//----------------------------------------------------------------------------
// TabCheats.cs
//----------------------------------------------------------------------------

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


using System.Linq;

//----------------------------------------------------------------------------

//----------------------------------------------------------------------------
/// <summary>
/// Tab cheats
/// </summary>
public class TabCheats : ITab
{
	//------------------------------------------------------------------------
	// OVERRIDED METHODS from ITab
	//------------------------------------------------------------------------
	public override bool VerticalScroll { get { return true; } }
	public override bool HorizontalScroll { get { return false; } }

	//------------------------------------------------------------------------
	public override void update()
	{
	}

	//------------------------------------------------------------------------
	public override void configure(string _params = "")
	{
		// The GameLoop object found here is reused later by sceneOptimiserEnabled and
		// screenFXsEnabled; if no object of that name exists, the field stays null and those
		// handlers skip their GameLoop work.
		mGOGameLoop = GameObject.Find("GameLoop");

		// GetComponentsInChildren includes this object itself, and by default leaves out inactive
		// children, so widgets that are inactive when configure runs get no callbacks or initial
		// values. Widgets are matched purely by name, so every child with a matching name is
		// wired.
		Transform[] transforms = this.gameObject.GetComponentsInChildren<Transform>();

		foreach (Transform transf in transforms)
		{
			// Each toggle branch does the same three things: it keeps the toggle object for the
			// handler to re-sync later, registers the handler, and sets the toggle from the
			// current global setting.
			if (transf.name == "DebugConsole")
			{
				mGODebugConsole = transf.gameObject;
				UIUtils.setToggleCallback(transf.gameObject, debugConsole);
				UIUtils.setToggleValue(mGODebugConsole, GlobalConfiguration.DEBUG_ENABLED);
			}
			else if (transf.name == "ShowFPS")
			{
				mGOShowFPS = transf.gameObject;
				UIUtils.setToggleCallback(transf.gameObject, showFPS);
				// The FPS toggle's starting state comes from whether an "InGameStats" screen
				// exists. It is not read from a configuration flag.
				UIUtils.setToggleValue(mGOShowFPS, ScreenManager.Instance.exists("InGameStats"));
			}
			else if (transf.name == "DebugGITexture")
			{

			}
			else if (transf.name == "FixFPSs")
			{
				mGOFixFPSs = transf.gameObject;
				UIUtils.setToggleCallback(transf.gameObject, fixFPSs);
				UIUtils.setToggleValue(mGOFixFPSs, GlobalConfiguration.FIXED_TO_30_FPS);
			}
			else if (transf.name == "OptimiserEnabled")
			{
				mGOSceneOptimiserEnabled = transf.gameObject;
				UIUtils.setToggleCallback(transf.gameObject, sceneOptimiserEnabled);
				UIUtils.setToggleValue(mGOSceneOptimiserEnabled, GlobalConfiguration.SCENE_OPTIMISER_ENABLED);
			}
			else if (transf.name == "ScreenFXsEnabled")
			{
				mGOScreenFXsEnabled = transf.gameObject;
				UIUtils.setToggleCallback(transf.gameObject, screenFXsEnabled);
				UIUtils.setToggleValue(mGOScreenFXsEnabled, GlobalConfiguration.SCREEN_FXS_ENABLED);
			}
            else if (transf.name == "PreloaderEnabled")
            {
                mGOPreLoaderEnabled = transf.gameObject;
                UIUtils.setToggleCallback(transf.gameObject, preLoaderEnabled);
                UIUtils.setToggleValue(mGOPreLoaderEnabled, GlobalConfiguration.PRE_LOADING_ENABLED);
            }
            else if (transf.name == "MusicLevel")
			{
				// Each slider row is a parent holding a "Slider" and a "Label" child; the helper
				// finds both, wires the slider, and fills the label.
				__configSliderMusicLevel(transf.gameObject);
			}
			else if (transf.name == "SFXLevel")
			{
				__configSliderSFXLevel(transf.gameObject);
			}
			else if (transf.name == "Antialias")
			{
				__configAntiAlias(transf.gameObject);
			}
			else if (transf.name == "QualitySettingsLevel")
			{
				__configQualitySettingsLevel(transf.gameObject);
			}
			else if (transf.name == "ShadowType")
			{
				__configShadowType(transf.gameObject);
			}
			else if (transf.name == "MainScreen")
			{
				transf.gameObject.GetComponent<Button>().onClick.AddListener(toMainScreen);
			}
			else if (transf.name == "SetResolution")
			{
				transf.gameObject.GetComponent<Button>().onClick.AddListener(setResolution);
			}
			else if (transf.name == "GoToActionsPreview")
			{
				transf.gameObject.GetComponent<Button>().onClick.AddListener(gotoActionsPreview);
			}
			else if (transf.name == "UserIdValue")
			{
				// The user id text is only written for a logged-in session; otherwise the label
				// keeps whatever text it already had.
				if (GameSessionManager.SharedInstance.IsLogged())
				{
					transf.GetComponent<Text>().text = GameSessionManager.SharedInstance.GetUID();
				}
			}
			else if (transf.name == "EnvironmentValue")
			{
				transf.GetComponent<Text>().text = ServerManager.SharedInstance.GetServerConfig().GetServerURLComplete();
			}
			else if (transf.name == "HideUI")
			{
				transf.gameObject.GetComponent<Button>().onClick.AddListener(__hideUI);

				// The HideUI button is interactable only when GameLoop has a GDCManager that is
				// active and enabled. __hideUI calls that component without checking it.
				if (GameLoop.getThis().GetComponent<GDCManager>() != null)
				{
					if (GameLoop.getThis().GetComponent<GDCManager>().isActiveAndEnabled == true)
					{
						transf.GetComponent<Button>().interactable = true;
					}
					else
					{
						transf.GetComponent<Button>().interactable = false;
					}
				}
				else
				{
					transf.GetComponent<Button>().interactable = false;
				}
			}
		}
	}

	//------------------------------------------------------------------------
	public override void translate()
	{
	}

    private void debugConsole(bool _value)
    {
        GlobalConfiguration.DEBUG_ENABLED = _value;

        // Enabling puts the "Debug" screen on the debug layer. Disabling closes it only after
        // exists confirms a "Debug" screen is there, so the enqueue-and-close path is skipped when
        // there is nothing to close.
        if (_value == true)
        {
            ScreenManager.Instance.enqueue("Debug", string.Empty, UIManager.eUILayer.E_DEBUG_UI);
        }
        else
        {
            if (ScreenManager.Instance.exists("Debug") == true)
            {
                ScreenManager.Instance.enqueue("Debug", string.Empty, UIManager.eUILayer.E_DEBUG_UI).GetComponent<ScreenDebug>().close();
            }
        }

        UIUtils.setToggleValue(mGODebugConsole, _value);

        // __mBasePopup is optional; when set, its IPopup shows a status line describing the new
        // state. The same pattern ends each toggle handler.
        if (__mBasePopup != null)
        {
            __mBasePopup.gameObject.GetComponent<IPopup>().setAction(((_value == true)? "Debug console enabled" : "Debug console disabled"));
        }
    }

    private void showFPS(bool _value)
	{
		// With no "UI" screen the method returns before touching the FPS flag, the toggle or the
		// popup, so the toggle can end up out of step with the request.
		if (ScreenManager.Instance.exists("UI") == false)
		{
			return;
		}

		ScreenUI ui = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenUI>();
		ui.GameScene.FPSVisible = _value;

		UIUtils.setToggleValue(mGOShowFPS, _value);

		if (__mBasePopup != null)
		{
			__mBasePopup.gameObject.GetComponent<IPopup>().setAction(((_value == true) ? "FPS counter enabled" : "FPS counter disabled"));
		}
	}

	private void giLightManager(bool _value)
	{
	}

	private void fixFPSs(bool _value)
	{
		// The flag is written before ConfigureFrameRate runs, so any read of it during that call
		// sees the new value.
		GlobalConfiguration.FIXED_TO_30_FPS = _value;

		QualitySettingsManager.SharedInstance.ConfigureFrameRate();

		UIUtils.setToggleValue(mGOFixFPSs, _value);

		if (__mBasePopup != null)
		{
			__mBasePopup.gameObject.GetComponent<IPopup>().setAction(((_value == true) ? "Fixed to 30 FPSs" : "Not fixed to 30 FPSs"));
		}
	}

	private void sceneOptimiserEnabled(bool _value)
	{
		GlobalConfiguration.SCENE_OPTIMISER_ENABLED = _value;

		if (mGOGameLoop != null)
		{
			SceneOptimiser optimiser = mGOGameLoop.GetComponent<SceneOptimiser>();

			// Unity's bool conversion of a component is false for both null and destroyed objects.
			// In either case only the global flag changes.
			if (optimiser)
			{
				optimiser.m_IsEnabled = GlobalConfiguration.SCENE_OPTIMISER_ENABLED;
			}
		}

		UIUtils.setToggleValue(mGOSceneOptimiserEnabled, _value);

		if (__mBasePopup != null)
		{
			__mBasePopup.gameObject.GetComponent<IPopup>().setAction(((_value == true) ? "Scene using optimiser" : "Scene NOT using optimiser"));
		}
	}

	private void screenFXsEnabled(bool _value)
	{
		GlobalConfiguration.SCREEN_FXS_ENABLED = _value;

		if (mGOGameLoop != null)
		{
			// ConfigureScreenFXs is only called when the GameLoop object was found in configure;
			// otherwise only the global flag changes.
			QualitySettingsManager.SharedInstance.ConfigureScreenFXs();
		}

		UIUtils.setToggleValue(mGOScreenFXsEnabled, _value);

		if (__mBasePopup != null)
		{
			__mBasePopup.gameObject.GetComponent<IPopup>().setAction(((_value == true) ? "Screen FXs are ON" : "Screen FXs are OFF"));
		}
	}

    private void preLoaderEnabled(bool _value)
    {
        // Only the global flag and the toggle change here; nothing is reconfigured right away.
        GlobalConfiguration.PRE_LOADING_ENABLED = _value;

        UIUtils.setToggleValue(mGOPreLoaderEnabled, _value);

        if (__mBasePopup != null)
        {
            __mBasePopup.gameObject.GetComponent<IPopup>().setAction(((_value == true) ? "Preloader is enabled" : "Preloader is disabled"));
        }
    }

    private void __musicListener(float _value)
	{
		// The 0..1 slider value becomes a whole percentage by truncation, for example 0.756
		// becomes 75 and 0.999 becomes 99.
		mGOMusicText.GetComponent<Text>().text = ((int)(_value * 100f)).ToString();
		GameAudioManager.SharedInstance.globalMusicVolume = _value;
	}

	private void __sfxListener(float _value)
	{
		mGOSFXText.GetComponent<Text>().text = ((int)(_value * 100f)).ToString();
		GameAudioManager.SharedInstance.globalSfxVolume = _value;
	}

	private void __antialiasListener(float _value)
	{
		// The float slider value is truncated to an index, for example 2.9 gives 2 ("FXAA P2"). An
		// index outside 0..7 leaves the label text unchanged but is still stored and applied
		// below.
		if ((int)_value == 0)
		{
			mGOAntiAliasText.GetComponent<Text>().text = "Disabled";
		}
		else if ((int)_value == 1)
		{
			mGOAntiAliasText.GetComponent<Text>().text = "FXAA P1";
		}
		else if ((int)_value == 2)
		{
			mGOAntiAliasText.GetComponent<Text>().text = "FXAA P2";
		}
		else if ((int)_value == 3)
		{
			mGOAntiAliasText.GetComponent<Text>().text = "FXAA 2";
		}
		else if ((int)_value == 4)
		{
			mGOAntiAliasText.GetComponent<Text>().text = "FXAA 3";
		}
		else if ((int)_value == 5)
		{
			mGOAntiAliasText.GetComponent<Text>().text = "NFAA";
		}
		else if ((int)_value == 6)
		{
			mGOAntiAliasText.GetComponent<Text>().text = "SSAA";
		}
		else if ((int)_value == 7)
		{
			mGOAntiAliasText.GetComponent<Text>().text = "DLAA";
		}

		// The index is stored before ConfigureAntiAlias runs, so that call can use the new value.
		GlobalConfiguration.ANTIALIAS = (int)_value;

		QualitySettingsManager.SharedInstance.ConfigureAntiAlias();
	}

	private void __qualitySettingsLevelListener(float _value)
	{
		// Indices 0..3 map to the four quality names; any other index keeps the old label text but
		// is still stored.
		if ((int)_value == 0)
		{
			mGOQualitySettingsLevelText.GetComponent<Text>().text = "Low";
		}
		else if ((int)_value == 1)
		{
			mGOQualitySettingsLevelText.GetComponent<Text>().text = "Medium";
		}
		else if ((int)_value == 2)
		{
			mGOQualitySettingsLevelText.GetComponent<Text>().text = "High";
		}
		else if ((int)_value == 3)
		{
			mGOQualitySettingsLevelText.GetComponent<Text>().text = "Very High";
		}

		GlobalConfiguration.QUALITY_SETTINGS_LEVEL = (int)_value;

		QualitySettingsManager.SharedInstance.ConfigureQualitySettingsLevel();
	}

	private void __shadowTypeListener(float _value)
	{
		// Indices 0..8 map to shadow names; index 1 shows "RealTime NO PCF".
		if ((int)_value == 0)
		{
			mGOShadowTypeText.GetComponent<Text>().text = "Simple Circle";
		}
		else if ((int)_value == 1)
		{
			mGOShadowTypeText.GetComponent<Text>().text = "RealTime NO PCF";
		}
		else if ((int)_value == 2)
		{
			mGOShadowTypeText.GetComponent<Text>().text = "RealTime PCF2x2";
		}
		else if ((int)_value == 3)
		{
			mGOShadowTypeText.GetComponent<Text>().text = "RealTime PCF3x3";
		}
		else if ((int)_value == 4)
		{
			mGOShadowTypeText.GetComponent<Text>().text = "RealTime PCF4x4";
		}
		else if ((int)_value == 5)
		{
			mGOShadowTypeText.GetComponent<Text>().text = "RealTime PCF5x5";
		}
		else if ((int)_value == 6)
		{
			mGOShadowTypeText.GetComponent<Text>().text = "RealTime PCF6x6";
		}
		else if ((int)_value == 7)
		{
			mGOShadowTypeText.GetComponent<Text>().text = "RealTime PCF7x7";
		}
		else if ((int)_value == 8)
		{
			mGOShadowTypeText.GetComponent<Text>().text = "RealTime PCF8x8";
		}

		// The shadow index is stored in the global setting; nothing in this listener reapplies
		// quality settings.
		GlobalConfiguration.SHADOW_TYPE = (int)_value;
	}

	private void __configSliderMusicLevel(GameObject _go)
	{
		Transform[] transforms = _go.GetComponentsInChildren<Transform>();

		GameObject goSlider = null;

		// If several children are named "Slider" or "Label", the last one in the traversal wins.
		foreach (Transform transf in transforms)
		{
			if (transf.name == "Slider")
			{
				goSlider = transf.gameObject;
			}
			else if (transf.name == "Label")
			{
				mGOMusicText = transf.gameObject;
			}
		}

		if (goSlider != null)
		{
			goSlider.GetComponent<Slider>().onValueChanged.AddListener(delegate (float value) {
				__musicListener(value);
			});

			// The label is filled by a direct call because assigning Slider.value below fires
			// onValueChanged only when the value actually changes. When the slider already holds
			// the stored volume, no event would fill the label.
			__musicListener(GameAudioManager.SharedInstance.globalMusicVolume);

			goSlider.GetComponent<Slider>().value = GameAudioManager.SharedInstance.globalMusicVolume;
		}
	}

	private void __configSliderSFXLevel(GameObject _go)
	{
		Transform[] transforms = _go.GetComponentsInChildren<Transform>();

		GameObject goSlider = null;

		foreach (Transform transf in transforms)
		{
			if (transf.name == "Slider")
			{
				goSlider = transf.gameObject;
			}
			else if (transf.name == "Label")
			{
				mGOSFXText = transf.gameObject;
			}
		}

		if (goSlider != null)
		{
			goSlider.GetComponent<Slider>().onValueChanged.AddListener(delegate (float value) {
				__sfxListener(value);
			});
			__sfxListener(GameAudioManager.SharedInstance.globalSfxVolume);

			goSlider.GetComponent<Slider>().value = GameAudioManager.SharedInstance.globalSfxVolume;
		}
	}

	private void __configAntiAlias(GameObject _go)
	{
		Transform[] transforms = _go.GetComponentsInChildren<Transform>();

		GameObject goSlider = null;

		foreach (Transform transf in transforms)
		{
			if (transf.name == "Slider")
			{
				goSlider = transf.gameObject;
			}
			else if (transf.name == "Label")
			{
				mGOAntiAliasText = transf.gameObject;
			}
		}

		// Unlike the audio sliders, this one is only wired when its label was found, because the
		// listener writes to mGOAntiAliasText without checking it.
		if (goSlider != null && mGOAntiAliasText != null)
		{
			goSlider.GetComponent<Slider>().onValueChanged.AddListener(delegate (float value) {
				__antialiasListener(value);
			});

			__antialiasListener(GlobalConfiguration.ANTIALIAS);

			goSlider.GetComponent<Slider>().value = (float)GlobalConfiguration.ANTIALIAS;

			// The anti-alias setting is applied once more after the slider is synced, so it takes
			// effect on configure even if the slider event did not fire.
			QualitySettingsManager.SharedInstance.ConfigureAntiAlias();
		}
	}

	private void __configQualitySettingsLevel(GameObject _go)
	{
		Transform[] transforms = _go.GetComponentsInChildren<Transform>();

		GameObject goSlider = null;

		foreach (Transform transf in transforms)
		{
			if (transf.name == "Slider")
			{
				goSlider = transf.gameObject;
			}
			else if (transf.name == "Label")
			{
				mGOQualitySettingsLevelText = transf.gameObject;
			}
		}

		if (goSlider != null && mGOQualitySettingsLevelText != null)
		{
			goSlider.GetComponent<Slider>().onValueChanged.AddListener(delegate (float value) {
				__qualitySettingsLevelListener(value);
			});

			__qualitySettingsLevelListener(GlobalConfiguration.QUALITY_SETTINGS_LEVEL);

			goSlider.GetComponent<Slider>().value = (float)GlobalConfiguration.QUALITY_SETTINGS_LEVEL;

			QualitySettingsManager.SharedInstance.ConfigureQualitySettingsLevel();
		}
	}

	private void __configShadowType(GameObject _go)
	{
		Transform[] transforms = _go.GetComponentsInChildren<Transform>();

		GameObject goSlider = null;

		foreach (Transform transf in transforms)
		{
			if (transf.name == "Slider")
			{
				goSlider = transf.gameObject;
			}
			else if (transf.name == "Label")
			{
				mGOShadowTypeText = transf.gameObject;
			}
		}

		if (goSlider != null && mGOShadowTypeText != null)
		{
			goSlider.GetComponent<Slider>().onValueChanged.AddListener(delegate (float value) {
				__shadowTypeListener(value);
			});

			__shadowTypeListener(GlobalConfiguration.SHADOW_TYPE);

			goSlider.GetComponent<Slider>().value = (float)GlobalConfiguration.SHADOW_TYPE;
		}
	}

	private void toMainScreen()
	{
		// toMainScreenDone is passed as the completion callback of the state change to E_SPLASH,
		// so the popup closes only once that change reports done.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPLASH, toMainScreenDone, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}

	private void setResolution()
	{
        // Each press runs the step for the current index, then advances it modulo 4. For example,
        // presses from 0 go: log sizes (0), change resolution (1), log sizes (2), restore the
        // stored real screen size in fullscreen (3), then wrap back to 0.
        if (mSetResolutionNext == 1)
        {
            UIUtils.ChangeResolutionToInchExpected();
        }
        else if ((mSetResolutionNext == 0) || (mSetResolutionNext == 2))
        {
            Debug.Log("SCREEN RESOLUTION currentResolution: " + Screen.currentResolution.width + ", " + Screen.currentResolution.height);
            Debug.Log("SCREEN RESOLUTION screenSize: " + Screen.width + ", " + Screen.height);
        }
        else if (mSetResolutionNext == 3)
        {
            Debug.Log("SCREEN RESOLUTION return to native resolution");
            Screen.SetResolution(UIUtils.s_iRealScreenWidth, UIUtils.s_iRealScreenHeight, true);
        }

        mSetResolutionNext = (mSetResolutionNext + 1) % 4;
	}

	private void toMainScreenDone()
	{
		if (__mBasePopup != null)
		{
			__mBasePopup.gameObject.GetComponent<IPopup>().close();
		}
	}

	private void gotoActionsPreview()
	{
		ScreenManager.Instance.enqueue("ActionsPreview", string.Empty, UIManager.eUILayer.E_DEBUG_UI);
	}

	private void __hideUI()
	{
		// This relies on the HideUI button being interactable only when GDCManager is present;
		// configure disables it otherwise.
		GameLoop.getThis().GetComponent<GDCManager>().ui();
	}


	//------------------------------------------------------------------------
	//  MEMBERS
	//------------------------------------------------------------------------
	//  PRIVATE
	//------------------------------------------------------------------------
	private GameObject mGODebugConsole = null;
	private GameObject mGOShowFPS = null;
	private GameObject mGOGITexture = null;
	private GameObject mGOFixFPSs = null;
	private GameObject mGOSceneOptimiserEnabled = null;
	private GameObject mGOScreenFXsEnabled = null;
    private GameObject mGOPreLoaderEnabled = null;
    private GameObject mGOEnemyText = null;
	private GameObject mGOMusicText = null;
	private GameObject mGOSFXText = null;
	private GameObject mGOAntiAliasText = null;
	private GameObject mGOQualitySettingsLevelText = null;
	private GameObject mGOShadowTypeText = null;

    /// <summary>
    /// This is the index of the next setResolution step, always kept in 0..3 by the modulo in
    /// setResolution.
    /// </summary>
    private int mSetResolutionNext = 0;

	/// <summary>
	/// This is set in configure by GameObject.Find; a null value makes the optimiser and screen-FX
	/// handlers skip their GameLoop work.
	/// </summary>
	private GameObject mGOGameLoop = null;
}

//----------------------------------------------------------------------------
