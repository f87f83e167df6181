/*
 * Maps a three-step slider onto the global shadow type: 0 disables shadows, 1 uses a simple shadow
 * and 2 a double shadow. Each change after setup stores the chosen type and has the quality
 * manager apply shadows. configure sets the slider from the current type and hooks up an optional
 * SliderTooltip.
 */
using UnityEngine;
using System.Xml.Serialization;

using SimpleJSON;

public class PopupSettingsItemShadowType : IPopupSettingsItem {
	private bool mIsSet = false;
	private const int minValue = 0;
	private const int maxValue = 2;
	
	private GameObject mGORootTooltip;
	private GameObject mGOTooltipText;
	
	/*
	 * CONSTRUCTORS
	 */
	public PopupSettingsItemShadowType() { }

	/*
     * PRIVATE METHODS
     */
	private void __listener(float _value) {
		if(mIsSet) {
			// Steps are rounded, so 1.6 becomes 2 and selects the double shadow. A value outside 0
			// to 2 changes no type but still reapplies shadows.
			switch(Mathf.RoundToInt(_value)) {
			case 0: 
				GlobalConfiguration.SHADOW_TYPE = CityScreenshotManager.ShadowType.EShadowType_Disable;
				break;
			case 1:
				GlobalConfiguration.SHADOW_TYPE = CityScreenshotManager.ShadowType.EShadowType_SimpleShadow;
				break;
			case 2:
				GlobalConfiguration.SHADOW_TYPE = CityScreenshotManager.ShadowType.EShadowType_DoubleShadow;
				break;
			}
			QualitySettingsManager.SharedInstance.ConfigureShadows();
		}
	}

	private void __configSlider(GameObject _go) {
		_go.GetComponent<UnityEngine.UI.Slider>().onValueChanged.AddListener(__listener);
		float val = 0;
		// A shadow type that matches none of the three cases starts the slider at step 1.
		switch(Mathf.RoundToInt((float)GlobalConfiguration.SHADOW_TYPE)) {
		case (int)CityScreenshotManager.ShadowType.EShadowType_Disable:
			val = 0;
			break;
		case (int)CityScreenshotManager.ShadowType.EShadowType_SimpleShadow:
			val = 1;
			break;
		case (int)CityScreenshotManager.ShadowType.EShadowType_DoubleShadow:
			val = 2;
			break;
		default:
			val = 1;
			break;
		}
		_go.GetComponent<UnityEngine.UI.Slider>().value = val;
		_go.GetComponent<UnityEngine.UI.Slider>().minValue = minValue;
		_go.GetComponent<UnityEngine.UI.Slider>().maxValue = maxValue;
		// Runs with mIsSet still false, so, like the slider's initial onValueChanged, it applies
		// nothing.
		__listener((float)GlobalConfiguration.SHADOW_TYPE);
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
		// The tooltip is set up only when a SliderTooltip and RootTooltip were both found. The
		// slider and text references may still be null.
		if(goSliderTooltip != null && goSliderTooltip.GetComponent<SliderTooltip>() != null && goRootTooltip != null) {
			goSliderTooltip.GetComponent<SliderTooltip>().configure(goSlider, goRootTooltip, goTooltipText);
		}
	}
    
	public override void clone(GameObject _go) { }
	
	public override void translate() {  }
}
