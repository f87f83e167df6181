/*
 * Maps a three-step slider onto frame-rate and battery settings. Step 0 turns on power saving,
 * step 1 fixes the game to 30 fps, and step 2 clears that lock. Each move after setup updates the
 * global flags, has the quality manager apply frame rate and quality level, and asks an existing
 * SettingsCityBuilding popup to reconfigure its options.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemPower : IPopupSettingsItem {
	private bool mIsSet = false;
	private const int minValue = 0;
	private const int maxValue = 2;
	
	private GameObject mGORootTooltip;
	private GameObject mGOTooltipText;
	
	/*
	 * CONSTRUCTORS
	 */
	public PopupSettingsItemPower() { }

	/*
     * PRIVATE METHODS
     */
	private void __listener(float _value) {
		if(mIsSet) {
			// The slider value is rounded to a step. For example, 1.4 becomes 1, which turns power
			// saving off and sets FIXED_TO_30_FPS.
			switch(Mathf.RoundToInt(_value)) {
			case 0: 
				// The current quality settings are saved before being overwritten, so leaving step
				// 0 later can bring them back through RestoreFromBatterySaveSettings.
				QualitySettingsManager.SharedInstance.SaveBatterySaveSettings();
				JSONClass data = new JSONClass();
				data.Add(QualitySettingsManager.KEY_ANTIALIAS, new JSONData(false));
				data.Add(QualitySettingsManager.KEY_ANTIALIAS_ENABLED, new JSONData(false));
				data.Add(QualitySettingsManager.KEY_QUALITY_SETTINGS_LEVEL, new JSONData(0));
				data.Add(QualitySettingsManager.KEY_FIXED_TO_30_FPS, new JSONData(true));
				data.Add(QualitySettingsManager.KEY_SCREEN_FXS_ENABLED, new JSONData(false));
				data.Add(QualitySettingsManager.KEY_SHADOW_TYPE, new JSONData(0));
				data.Add(QualitySettingsManager.KEY_POWER_SAVING_MODE, new JSONData(true));
				QualitySettingsManager.SharedInstance.LoadData(data, false, false);
				break;
			case 1:
				// Restores only when leaving power saving, so moving between steps 1 and 2 keeps
				// the current quality settings.
				if(GlobalConfiguration.POWER_SAVING_MODE) {
					QualitySettingsManager.SharedInstance.RestoreFromBatterySaveSettings(false, true);
				}
				GlobalConfiguration.POWER_SAVING_MODE = false;
				GlobalConfiguration.FIXED_TO_30_FPS = true;
				break;
			case 2:
				if(GlobalConfiguration.POWER_SAVING_MODE) {
					QualitySettingsManager.SharedInstance.RestoreFromBatterySaveSettings(false, false);
				}
				GlobalConfiguration.POWER_SAVING_MODE = false;
				GlobalConfiguration.FIXED_TO_30_FPS = false;
				break;
			}
			QualitySettingsManager.SharedInstance.ConfigureFrameRate();
			QualitySettingsManager.SharedInstance.ConfigureQualitySettingsLevel();

			// enqueue is called only when a popup with this name already exists. If the returned
			// object carries PopupCityBuildingSettings, it is told to reconfigure its options with
			// this row.
			if(PopupManager.Instance.exists("SettingsCityBuilding")) {
				GameObject goPopupCityBuildingProperties = PopupManager.Instance.enqueue("SettingsCityBuilding", "SettingsCityBuilding", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
				if(goPopupCityBuildingProperties != null && goPopupCityBuildingProperties.GetComponent<PopupCityBuildingSettings>() != null) {
					goPopupCityBuildingProperties.GetComponent<PopupCityBuildingSettings>().reconfigureOptions(gameObject);
				}
			}
		}
	}

	private void __configSlider(GameObject _go) {
		_go.GetComponent<UnityEngine.UI.Slider>().onValueChanged.AddListener(__listener);
		// Flags are checked in priority order. POWER_SAVING_MODE true gives step 0 whatever
		// FIXED_TO_30_FPS holds.
		float val = 0;
		if(GlobalConfiguration.POWER_SAVING_MODE) {
			val = 0;
		} else if(GlobalConfiguration.FIXED_TO_30_FPS) {
			val = 1;
		} else {
			val = 2;
		}
		_go.GetComponent<UnityEngine.UI.Slider>().minValue = minValue;
		_go.GetComponent<UnityEngine.UI.Slider>().maxValue = maxValue;
		_go.GetComponent<UnityEngine.UI.Slider>().value = val;
		// mIsSet is still false, so neither this call nor the onValueChanged raised by setting
		// value applies any settings.
		__listener(val);
		mIsSet = true;
	}

	/*
     * PUBLIC METHODS
     */
	public override void configure() {
		Transform[] children = gameObject.GetComponentsInChildren<Transform>();
		GameObject goRootTooltip = null;
		GameObject goTooltipText = null;
		GameObject goSlider = null;
		GameObject goSliderTooltip = null;
		foreach(Transform childTransform in children) {
			GameObject child = childTransform.gameObject;
			if(child.GetComponent<SliderTooltip>()) {
				goSliderTooltip = child;
			}
			if(child.name == "Slider") {
				__configSlider(child);
				goSlider = child;
			} else if(child.name == "RootTooltip") {
				goRootTooltip = child;
			} else if(child.name == "TooltipText") {
				goTooltipText = child;
			}
		}
		// The tooltip is configured only when both a SliderTooltip and RootTooltip were found.
		// goSlider and goTooltipText may still be null here.
		if(goSliderTooltip != null && goSliderTooltip.GetComponent<SliderTooltip>() != null && goRootTooltip != null) {
			goSliderTooltip.GetComponent<SliderTooltip>().configure(goSlider, goRootTooltip, goTooltipText);
		}
	}
    
	public override void clone(GameObject _go) { }
	
	public override void translate() { }
}
