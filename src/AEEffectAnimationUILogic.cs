/*
 * Editor panel that ties four sliders, a curve selector and an animation combo picker to the
 * timeline event currently being edited. Initialise finds the child controls once, configures them
 * and attaches listeners. PrepareAEEffect then fills any missing JSON keys with defaults, loads
 * every control from the event, and saves the serialized JSON. Each listener writes its edit into
 * the event's JSON, copies the serialized string into the assigned actions data and saves. Effect
 * duration is the exception: it lives in m_fDurationTime fields, is checked for timeline
 * collisions, and a rejected change is undone later by Update once a timer finishes.
 */
using UnityEngine;
using UnityEngine.UI;

public class AEEffectAnimationUILogic : IAEEffectUILogic {
    /// <summary>
    /// Timer and flag are set by EffectDurationListener when a resize is refused, and read by
    /// Update to restore the slider afterwards.
    /// </summary>
    public DeltaTimer m_kResetDurationTimer;
    public bool m_bNeedToResetDuration;
    private EffectDurationListener m_kEffectDurationListener;
    private BlendingTimeListener m_kBlendingTimeListener;
    private AnimSpeedListener m_kAnimSpeedListener;
    private InitOffsetListener m_kInitOffsetListener;
    private AEEffectAnimationCurveListener m_kAEEffectAnimationCurveListener;
    private AnimSelectedListener m_kAnimSelectedListener;
    private AESliderWithLabelAndIFLogic m_kEffectDurationSlider;
    private AESliderWithLabelAndIFLogic m_kBlendingTimeSlider;
    private AESliderWithLabelAndIFLogic m_kAnimSpeedSlider;
    private AESliderWithLabelAndIFLogic m_kInitOffsetSlider;
    private AEEffectCurveLogic m_kAEEffectAnimationCurve;
    private AEComboPicker m_kAnimSelectedComboPicker;

    public AEEffectAnimationUILogic() : base() {

    }

    public override void PrepareAEEffect() {
        Initialise();
        
        // Duration is read from the event's field rather than from the JSON, unlike the other
        // controls.
        this.m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);

        // When the key is absent, the default is written first so the slider and the saved JSON
        // agree; values are stored as strings, here "0.25", and read back with AsFloat.
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["BlendingTime"] == null) {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["BlendingTime"] = string.Empty + 0.25f;
        }
        this.m_kBlendingTimeSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["BlendingTime"].AsFloat);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSpeed"] == null) {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSpeed"] = "1.0";
        }
        this.m_kAnimSpeedSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSpeed"].AsFloat);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["InitOffset"] == null) {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["InitOffset"] = "0.0";
        }
        this.m_kInitOffsetSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["InitOffset"].AsFloat);

        // The curve index is kept as a string and read back with AsInt.
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CurveIndex"] == null) {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CurveIndex"] = "1";
        }
        this.m_kAEEffectAnimationCurve.SetCurrentSelected(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CurveIndex"].AsInt);

        // Both keys are kept together because SetCurrentSelected needs the name and the separator.
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelected"] == null) {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelectedSeparator"] = string.Empty;
        }
        // A stored name the picker does not contain, for example when the edited model has no
        // Animation component, is cleared instead of selected.
        if (this.m_kAnimSelectedComboPicker.GetItemExists(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelected"])) {
            this.m_kAnimSelectedComboPicker.SetCurrentSelected(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelected"], AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelectedSeparator"]);
        }
        else {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelectedSeparator"] = string.Empty;
        }

        // Serializing and saving here also persists any defaults filled in above, even when the
        // user changed nothing.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
    }

    /// <summary>
    /// Each block runs only while its control is still null, so repeated calls (Awake, then
    /// PrepareAEEffect) do not re-find controls, stack listeners or add animation items twice. The
    /// child paths must exist; transform.Find returns null otherwise and GetComponent would then
    /// throw.
    /// </summary>
    public void Initialise() {
        if (null == this.m_kEffectDurationSlider) {
            Transform effectDuration = transform.Find("Panel/EffectDuration");
            this.m_kEffectDurationSlider = effectDuration.GetComponent<AESliderWithLabelAndIFLogic>();
            // Only the duration listener gets a reference back to this panel, because it must set
            // the reset flag and timer.
            this.m_kEffectDurationSlider.SetSliderConfig(0.00625f, 1f, 0.05f, false);
            this.m_kEffectDurationListener = new EffectDurationListener(this);
            this.m_kEffectDurationSlider.SetListener(this.m_kEffectDurationListener);
        }

        if (null == this.m_kBlendingTimeSlider) {
            Transform blendingTime = transform.Find("Panel/BlendingTime");
            this.m_kBlendingTimeSlider = blendingTime.GetComponent<AESliderWithLabelAndIFLogic>();
            // The third value, 0.25, matches the BlendingTime default PrepareAEEffect writes when
            // the key is missing.
            this.m_kBlendingTimeSlider.SetSliderConfig(0f, 1f, 0.25f, false);
            this.m_kBlendingTimeListener = new BlendingTimeListener();
            this.m_kBlendingTimeSlider.SetListener(this.m_kBlendingTimeListener);
        }

        if (null == this.m_kAnimSpeedSlider) {
            Transform animSpeed = transform.Find("Panel/AnimSpeed");
            this.m_kAnimSpeedSlider = animSpeed.GetComponent<AESliderWithLabelAndIFLogic>();
            // The third value, 1, matches the "1.0" AnimSpeed default written by PrepareAEEffect.
            this.m_kAnimSpeedSlider.SetSliderConfig(0f, 3f, 1f, false);
            this.m_kAnimSpeedListener = new AnimSpeedListener();
            this.m_kAnimSpeedSlider.SetListener(this.m_kAnimSpeedListener);
        }

        if (null == this.m_kInitOffsetSlider) {
            Transform initOffset = transform.Find("Panel/InitOffset");
            this.m_kInitOffsetSlider = initOffset.GetComponent<AESliderWithLabelAndIFLogic>();
            // The third value, 0, matches the "0.0" InitOffset default written by PrepareAEEffect.
            this.m_kInitOffsetSlider.SetSliderConfig(0f, 1f, 0f, false);
            this.m_kInitOffsetListener = new InitOffsetListener();
            this.m_kInitOffsetSlider.SetListener(this.m_kInitOffsetListener);
        }

        if (null == this.m_kAEEffectAnimationCurve) {
            Transform AEEffectCurves = transform.Find("Panel/AEEffectCurves");
            this.m_kAEEffectAnimationCurve = AEEffectCurves.GetComponent<AEEffectCurveLogic>();
            this.m_kAEEffectAnimationCurveListener = new AEEffectAnimationCurveListener();
            this.m_kAEEffectAnimationCurve.SetListener(this.m_kAEEffectAnimationCurveListener);
        }

        if (null == this.m_kAnimSelectedComboPicker) {
            Transform AnimComboPicker = transform.Find("Panel/AnimComboPicker");
            this.m_kAnimSelectedComboPicker = AnimComboPicker.GetComponent<AEComboPicker>();
            this.m_kAnimSelectedListener = new AnimSelectedListener(this.m_kAnimSelectedComboPicker);
            // The picker is initialised before the listener is attached and before any items are
            // added.
            this.m_kAnimSelectedComboPicker.Initialise();
            this.m_kAnimSelectedComboPicker.SetListener(this.m_kAnimSelectedListener);
            // Populate all animations from the model being edited
            Animation myAnim = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentInChildren<Animation>();
            if( null != myAnim ) {
                foreach(AnimationState myAnimState in myAnim) {
                    this.m_kAnimSelectedComboPicker.AddItem(myAnimState.name, string.Empty, false, null);
                }
            }
        }

        // Runs on every call, so calling PrepareAEEffect cancels any pending duration reset.
        m_bNeedToResetDuration = false;
        m_kResetDurationTimer = new DeltaTimer(false);
    }

    void Awake() {
        Initialise();
    }

    void Update() {
        // Polled every frame; after a refused resize, the slider is snapped back to the event's
        // stored duration once the timer has finished, then the flag is cleared so this happens
        // once.
        if (this.m_bNeedToResetDuration && this.m_kResetDurationTimer.IsFinished()) {
            this.m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
            this.m_bNeedToResetDuration = false;
        }
    }

#region Listeners
    private class EffectDurationListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener {
        AEEffectAnimationUILogic m_pAEEffectUILogic;

        public EffectDurationListener(AEEffectAnimationUILogic pAEEffectUILogic) {
            m_pAEEffectUILogic = pAEEffectUILogic;
        }

        /// <summary>
        /// The timeline returns the duration it allows for the requested value. If that differs
        /// from the current duration, the event is resized and the value is saved to both the event
        /// and its actions data. Example: a duration of 0.5 and a drag to 0.8 that returns 0.5
        /// leaves the duration unchanged, so the slider shows 0.8 until the reset timer finishes
        /// and Update puts it back to 0.5.
        /// </summary>
        public override void onChangeValue(float fValue) {
            // Resize if the event will collide with the next event on the timeline
            float fAllowedValue = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.CheckForEventResizeCollision(fValue);
            if (fAllowedValue != AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime) {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateEventDuration(fAllowedValue);
                // A successful resize cancels any reset still pending from an earlier refused
                // drag.
                m_pAEEffectUILogic.m_bNeedToResetDuration = false;

                // Set the duration
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime = fAllowedValue;
                // Both copies are kept in step because duration is not stored in the JSON string.
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_fDurationTime = fAllowedValue;
                AEEditorManager.SharedInstance.SaveActionsData(false);
            }
            else {
                // A value equal to the current duration, whether refused or unchanged, schedules a
                // reset instead of saving.
                m_pAEEffectUILogic.m_bNeedToResetDuration = true;
                m_pAEEffectUILogic.m_kResetDurationTimer.Start(1000f, false);
            }
        }
    }

    private class BlendingTimeListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener {
        public BlendingTimeListener() {
        }

        public override void onChangeValue(float fValue) {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
            
            // The float is stored as a string by concatenation, for example 0.3 becomes "0.3",
            // matching how PrepareAEEffect reads it back with AsFloat.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["BlendingTime"] = string.Empty + fValue;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);
        }
    }
    
    private class AnimSpeedListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener {
        public AnimSpeedListener() {
        }

        public override void onChangeValue(float fValue) {
            // Same store, serialize and save sequence as the blending listener, without a visual
            // refresh.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSpeed"] = string.Empty + fValue;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);
        }
    }
    
    private class InitOffsetListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener {
        public InitOffsetListener() {
        }
        
        public override void onChangeValue(float fValue) {
            // Same store, serialize and save sequence, for the initial offset key.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["InitOffset"] = string.Empty + fValue;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);
        }
    }

    private class AEEffectAnimationCurveListener : AEEffectCurveLogic.AEEffectCurveLogicListener {
        public AEEffectAnimationCurveListener() {
        }

        public override void onChangeCurve(int iCurveIndex) {
            // The index is stored as a string, matching the AsInt read in PrepareAEEffect.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CurveIndex"] = string.Empty + iCurveIndex;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);
        }
    }

    private class AnimSelectedListener : AEComboPicker.ComboPickerListener {
        /// <summary>
        /// The picker is passed in because the listener only receives an index and must look the
        /// item up.
        /// </summary>
        private AEComboPicker m_kComboPicker;

        public AnimSelectedListener(AEComboPicker kComboPicker) {
            m_kComboPicker = kComboPicker;
        }

        public override void onPressedItem(int iItemIdx) {
            // Both the name and the separator of the picked item are stored, so PrepareAEEffect
            // can reselect the same entry later.
            AEComboPicker.ComboPickerItem kItem = m_kComboPicker.GetItemAtIdx(iItemIdx);
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelected"] = kItem.m_strItemName;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSelectedSeparator"] = kItem.m_strItemSeparator;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);

            // The visuals are refreshed only after the new selection has been saved.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
        }
    }
#endregion
}
