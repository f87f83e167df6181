/*
 * Edits the transform settings of the timeline event that AEEditorManager currently has open:
 * duration, move curve, target destination value, position target and rotation mode. Awake or
 * PrepareAEEffect calls Initialise to find the child controls and wire their listeners.
 * PrepareAEEffect then fills missing JSON keys with defaults, pushes the stored values into the
 * controls and saves. Each listener or toggle handler writes one key into the event's JSON, copies
 * the serialized JSON into the assigned actions data event and calls SaveActionsData(false). A
 * rejected duration change sets a flag and starts a timer, which Update polls to snap the slider
 * back.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class AEEffectTransformUILogic : IAEEffectUILogic {
	/// <summary>
	/// Started by EffectDurationListener when a duration edit is rejected; Update checks IsFinished
	/// on it before restoring the slider. A new timer is created on each Initialise call.
	/// </summary>
	public DeltaTimer m_kResetDurationTimer;
	/// <summary>
	/// True only while a rejected edit is waiting for its slider reset; cleared by an accepted
	/// edit, by Update after the reset, and by Initialise.
	/// </summary>
	public bool m_bNeedToResetDuration;
	
	private EffectDurationListener m_kEffectDurationListener;
	private AEEffectMoveCurveListener m_kAEEffectMoveCurveListener;
	private TargetDestinationListener m_kTargetDestListener;
	
	private AESliderWithLabelAndIFLogic m_kEffectDurationSlider;
	private AEEffectCurveLogic m_kAEEffectMoveCurve;
	private AESliderWithLabelAndIFLogic m_kTargetDestinationSlider;
	private Toggle m_kOptionToInitPos;
	private Toggle m_kOptionToTarget;
	private Toggle m_kOptionToTargetAverage;
	private Toggle m_kOptionNotRotate;
	private Toggle m_kOptionRotateToTarget;
	private Toggle m_kOptionRotateToOrigin;
	
	/// <summary>
	/// Forwards duration slider changes to the timeline, which decides the duration that may
	/// actually be applied.
	/// </summary>
	private class EffectDurationListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener {
		private AEEffectTransformUILogic m_pAEEffectUILogic;
		
		public EffectDurationListener (AEEffectTransformUILogic pAEEffectUILogic) {
			m_pAEEffectUILogic = pAEEffectUILogic;
		}
		
		public override void onChangeValue(float fValue) {
			// The timeline returns the duration to apply; if it equals the stored duration nothing
			// changes and the slider is scheduled to snap back. Example: stored 0.5, slider moved
			// to 0.8, check returns 0.5, so the else branch runs and Update later resets the
			// slider to 0.5.
			float fDurationToSet = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.CheckForEventResizeCollision(fValue);
			
			if(fDurationToSet != AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime) {
				// UpdateEventDuration runs while m_fDurationTime still holds the old value; the
				// stored fields are overwritten only after it returns.
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateEventDuration(fDurationToSet);
				// Cancels any pending snap-back, so an earlier rejected edit cannot overwrite this
				// accepted value in Update.
				m_pAEEffectUILogic.m_bNeedToResetDuration = false;
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime = fDurationToSet;
				// The duration is kept in step on both the live event and its assigned data event
				// before saving.
				AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_fDurationTime = fDurationToSet;
				AEEditorManager.SharedInstance.SaveActionsData(false);
			} else {
				m_pAEEffectUILogic.m_bNeedToResetDuration = true;
				// One-shot timer with duration 1000f; Update restores the slider after it
				// finishes.
				m_pAEEffectUILogic.m_kResetDurationTimer.Start(1000f, false);
			}
		}
	}
	
	private class AEEffectMoveCurveListener : AEEffectCurveLogic.AEEffectCurveLogicListener {
		public AEEffectMoveCurveListener () {
		}

		public override void onChangeCurve(int iCurveIndex) {
			// The index is stored as a string, e.g. curve 3 becomes "3"; PrepareAEEffect reads it
			// back with AsInt.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CurveIndex"] = string.Empty + iCurveIndex;
			// The whole JSON is reserialized after each edit, so the data event holds the text of
			// every key set so far.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);
		}
	}
	
	private class TargetDestinationListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener {
		public TargetDestinationListener () {
		}
		
		public override void onChangeValue(float fValue) {
			// The float is stored in its string form, e.g. 0.25 becomes "0.25", and parsed back
			// with AsFloat in PrepareAEEffect.
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TransformDest"] = string.Empty + fValue;
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);		
		}
	}

	/// <summary>
	/// Stores the flag as the string "true" or "false" rather than a JSON boolean, then
	/// reserializes and saves like the other handlers.
	/// </summary>
	public void onOptionAverageTargetsDestiny(bool bSelected) {
		if(bSelected) {
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AverageTargetsDestiny"] = "true";
		} else {
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AverageTargetsDestiny"] = "false";
		}
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData(false);			
	}
	
	/// <summary>
	/// The three position toggles act as a radio group: the selected one becomes non-interactable
	/// so the user cannot clear it, the other two are unchecked and re-enabled, and PositionTo is
	/// written. A call with false does nothing.
	/// </summary>
	public void onOptionToInitPosChanged(bool bSelected) {
		if(bSelected) {
			m_kOptionToInitPos.interactable = false;
			m_kOptionToTarget.interactable = true;
			m_kOptionToTargetAverage.interactable = true;
			
			// Unchecking siblings fires their handlers with false, which return without touching
			// the JSON or saving.
			m_kOptionToTarget.isOn = false;
			m_kOptionToTargetAverage.isOn = false;
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["PositionTo"] = "InitPos";
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);			
		}
	}
	
	public void onOptionToTargetChanged(bool bSelected) {
		if(bSelected) {
			m_kOptionToInitPos.interactable = true;
			m_kOptionToTarget.interactable = false;
			m_kOptionToTargetAverage.interactable = true;
			
			m_kOptionToInitPos.isOn = false;
			m_kOptionToTargetAverage.isOn = false;
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["PositionTo"] = "Target";
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);			
		}
	}
	
	public void onOptionToTargetAverageChanged(bool bSelected) {
		if(bSelected) {
			m_kOptionToInitPos.interactable = true;
			m_kOptionToTarget.interactable = true;
			m_kOptionToTargetAverage.interactable = false;
			
			m_kOptionToInitPos.isOn = false;
			m_kOptionToTarget.isOn = false;
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["PositionTo"] = "TargetAverage";
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);			
		}
	}
	
	/// <summary>
	/// Same radio-group pattern as the position toggles, applied to RotateTo with the values
	/// Nothing, Target and Origin.
	/// </summary>
	public void onOptionNotRotateChanged(bool bSelected) {
		if(bSelected) {
			m_kOptionNotRotate.interactable = false;
			m_kOptionRotateToTarget.interactable = true;
			m_kOptionRotateToOrigin.interactable = true;
			
			m_kOptionRotateToTarget.isOn = false;
			m_kOptionRotateToOrigin.isOn = false;
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RotateTo"] = "Nothing";
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);			
		}
	}
	
	public void onOptionRotateToTargetChanged(bool bSelected) {
		if(bSelected) {
			m_kOptionNotRotate.interactable = true;
			m_kOptionRotateToTarget.interactable = false;
			m_kOptionRotateToOrigin.interactable = true;
			
			m_kOptionNotRotate.isOn = false;
			m_kOptionRotateToOrigin.isOn = false;
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RotateTo"] = "Target";
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);			
		}
	}
	
	public void onOptionRotateToOriginChanged(bool bSelected) {
		if(bSelected) {
			m_kOptionNotRotate.interactable = true;
			m_kOptionRotateToTarget.interactable = true;
			m_kOptionRotateToOrigin.interactable = false;
			
			m_kOptionNotRotate.isOn = false;
			m_kOptionRotateToTarget.isOn = false;
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RotateTo"] = "Origin";
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
			AEEditorManager.SharedInstance.SaveActionsData(false);			
		}
	}
	
	/// <summary>
	/// Initialise must run first so the controls exist. Missing keys get defaults (CurveIndex "1",
	/// TransformDest "0.0", PositionTo "InitPos", RotateTo "Nothing") before being read, so an
	/// event with empty JSON ends up with all four keys.
	/// </summary>
	override public void PrepareAEEffect() {
		Initialise();
		
		m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
		if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CurveIndex"] == null) {
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CurveIndex"] = "1";
		}
		m_kAEEffectMoveCurve.SetCurrentSelected(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CurveIndex"].AsInt);
		
		if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TransformDest"] == null) {
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TransformDest"] = "0.0";
		}
		m_kTargetDestinationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TransformDest"].AsFloat);
		
		if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["PositionTo"] == null) {
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["PositionTo"] = "InitPos";
		}
		
		// Turning a toggle on fires its handler, which updates the sibling toggles, rewrites
		// PositionTo and saves; Unity fires onValueChanged only when the value actually changes.
		// An unrecognised value turns no toggle on.
		string sPositionTo = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["PositionTo"];
		if(sPositionTo == "InitPos") {
			m_kOptionToInitPos.isOn = true;
		} else if(sPositionTo == "Target") {
			m_kOptionToTarget.isOn = true;
		} else if(sPositionTo == "TargetAverage") {
			m_kOptionToTargetAverage.isOn = true;
		}
		
		if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RotateTo"] == null) {
			AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RotateTo"] = "Nothing";
		}
		string sRotateTo = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RotateTo"];
		if(sRotateTo == "Nothing") {
			m_kOptionNotRotate.isOn = true;
		} else if(sRotateTo == "Target") {
			m_kOptionRotateToTarget.isOn = true;
		} else if(sRotateTo == "Origin") {
			m_kOptionRotateToOrigin.isOn = true;
		}
		
		// This final write stores any defaults added above even when no toggle handler fired.
		AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
		AEEditorManager.SharedInstance.SaveActionsData(false);		
	}
	
	/// <summary>
	/// Each control is looked up and wired only once, guarded by its null field, so calling this
	/// from both Awake and PrepareAEEffect adds no second listener. A missing child path leaves
	/// Find returning null, and GetComponent on it throws.
	/// </summary>
	public void Initialise() {
		if(m_kEffectDurationSlider == null) {
			Transform pEffectDurationSlider = this.transform.Find("Panel/EffectDuration");
			m_kEffectDurationSlider = pEffectDurationSlider.GetComponent<AESliderWithLabelAndIFLogic>();
			m_kEffectDurationSlider.SetSliderConfig(0.00625f, 1.0f, 0.05f, false);
			m_kEffectDurationListener = new EffectDurationListener(this);
			m_kEffectDurationSlider.SetListener(m_kEffectDurationListener);
		}
		
		if(m_kAEEffectMoveCurve == null) {
			Transform pAEEffectMoveCurve = this.transform.Find("Panel/AEEffectCurves");
			m_kAEEffectMoveCurve = pAEEffectMoveCurve.GetComponent<AEEffectCurveLogic>();
			m_kAEEffectMoveCurveListener = new AEEffectMoveCurveListener();
			m_kAEEffectMoveCurve.SetListener(m_kAEEffectMoveCurveListener);
		}
		
		if(m_kTargetDestinationSlider == null) {
			Transform pTargetDestinationSlider = this.transform.Find("Panel/PositionOptions/TargetDestination");
			m_kTargetDestinationSlider = pTargetDestinationSlider.GetComponent<AESliderWithLabelAndIFLogic>();
			m_kTargetDestinationSlider.SetSliderConfig(0.0f, 1.0f, 0.0f, false);
			m_kTargetDestListener = new TargetDestinationListener();
			m_kTargetDestinationSlider.SetListener(m_kTargetDestListener);
		}
		
		if(m_kOptionToInitPos == null) {
			Transform pOptionToInitPos = this.transform.Find("Panel/PositionOptions/OptionToInitPos");
			m_kOptionToInitPos = pOptionToInitPos.GetComponent<Toggle>();
			// Assigning a new ToggleEvent replaces the toggle's existing onValueChanged, dropping
			// any listeners set in the Inspector, so this handler is the only one called.
			Toggle.ToggleEvent pShowParticlesToggleEvent = new Toggle.ToggleEvent();
	        pShowParticlesToggleEvent.AddListener(this.onOptionToInitPosChanged);
	        m_kOptionToInitPos.onValueChanged = pShowParticlesToggleEvent;
		}
		
		if(m_kOptionToTarget == null) {
			Transform pOptionToTarget = this.transform.Find("Panel/PositionOptions/OptionToTarget");
			m_kOptionToTarget = pOptionToTarget.GetComponent<Toggle>();
			Toggle.ToggleEvent pShowParticlesToggleEvent = new Toggle.ToggleEvent();
	        pShowParticlesToggleEvent.AddListener(this.onOptionToTargetChanged);
	        m_kOptionToTarget.onValueChanged = pShowParticlesToggleEvent;
		}
		
		if(m_kOptionToTargetAverage == null) {
			Transform pOptionToTargetAverage = this.transform.Find("Panel/PositionOptions/OptionToTargetAverage");
			m_kOptionToTargetAverage = pOptionToTargetAverage.GetComponent<Toggle>();
			Toggle.ToggleEvent pShowParticlesToggleEvent = new Toggle.ToggleEvent();
	        pShowParticlesToggleEvent.AddListener(this.onOptionToTargetAverageChanged);
	        m_kOptionToTargetAverage.onValueChanged = pShowParticlesToggleEvent;
		}
		
		if(m_kOptionNotRotate == null) {
			Transform pOptionNotRotate = this.transform.Find("Panel/RotationOptions/OptionNotRotate");
			m_kOptionNotRotate = pOptionNotRotate.GetComponent<Toggle>();
			Toggle.ToggleEvent pShowParticlesToggleEvent = new Toggle.ToggleEvent();
	        pShowParticlesToggleEvent.AddListener(this.onOptionNotRotateChanged);
	        m_kOptionNotRotate.onValueChanged = pShowParticlesToggleEvent;
		}
		
		if(m_kOptionRotateToTarget == null) {
			Transform pOptionRotateToTarget = this.transform.Find("Panel/RotationOptions/OptionRotateToTarget");
			m_kOptionRotateToTarget = pOptionRotateToTarget.GetComponent<Toggle>();
			Toggle.ToggleEvent pShowParticlesToggleEvent = new Toggle.ToggleEvent();
	        pShowParticlesToggleEvent.AddListener(this.onOptionRotateToTargetChanged);
	        m_kOptionRotateToTarget.onValueChanged = pShowParticlesToggleEvent;
		}
		
		if(m_kOptionRotateToOrigin == null) {
			Transform pOptionRotateToOrigin = this.transform.Find("Panel/RotationOptions/OptionRotateToOrigin");
			m_kOptionRotateToOrigin = pOptionRotateToOrigin.GetComponent<Toggle>();
			Toggle.ToggleEvent pShowParticlesToggleEvent = new Toggle.ToggleEvent();
	        pShowParticlesToggleEvent.AddListener(this.onOptionRotateToOriginChanged);
	        m_kOptionRotateToOrigin.onValueChanged = pShowParticlesToggleEvent;
		}
		
		// Runs on every call, clearing any pending snap-back and discarding the previous timer's
		// state.
		m_bNeedToResetDuration = false;
		m_kResetDurationTimer = new DeltaTimer(false);
	}
	
	void Awake () {
		Initialise();
	}
	
	// Update is called once per frame
	void Update () {
		// Polled each frame; once the timer started by a rejected edit finishes, the slider is set
		// back to the stored duration and the flag is cleared so the reset happens once.
		if(m_bNeedToResetDuration && m_kResetDurationTimer.IsFinished()) {
			m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
			m_bNeedToResetDuration = false;
		}
	}
}
