/*
 * Drives the repeater effect's editor panel by binding a duration slider, a repeats slider and an
 * all-targets toggle to the timeline event that AEEditorManager is currently editing. Each handler
 * writes its value into that event's JSON data, copies the serialised JSON into the assigned
 * actions data, and saves. PrepareAEEffect calls Initialise itself, fills missing keys with
 * defaults and loads the controls from the event. When the timeline's collision check refuses a
 * duration change, the listener arms a timer, and Update later snaps the slider back to the stored
 * duration.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AEEffectRepeaterUILogic : IAEEffectUILogic
{

    /// <summary>
    /// Delay before a refused duration change is undone on the slider; every Initialise call
    /// replaces it with a new timer.
    /// </summary>
    public DeltaTimer m_kResetDurationTimer;
    /// <summary>
    /// Set when the collision check leaves the duration unchanged. Update acts on it once the timer
    /// finishes, and an accepted change clears it.
    /// </summary>
    public bool m_bNeedToResetDuration;

    /// <summary>
    /// The duration listener holds a reference back to this panel so it can set the reset flag and
    /// start the timer.
    /// </summary>
    private AEEffectRepeaterUILogic.EffectDurationListener m_kEffectDurationListener;
    private AEEffectRepeaterUILogic.EffectRepeatsListener m_kEffectRepeatsProbabilityListener;

    private AESliderWithLabelAndIFLogic m_kEffectDurationSlider;
    private AESliderWithLabelAndIFLogic m_kEffectRepeatsSlider;

    private Toggle m_kOptionApplyToAllTargets;

    public AEEffectRepeaterUILogic()
    {

    }

    /// <summary>
    /// Stores the toggle state as the string "true" or "false", which PrepareAEEffect reads back
    /// with AsBool.
    /// </summary>
    public void onOptionApplyToAllTargets(bool bSelected)
    {
        if(bSelected)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AllTargets"] = "true";
        }
        else
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AllTargets"] = "false";
        }

        // Copying the JSON into the actions data as a string before SaveActionsData is what gets
        // the new flag into the save.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
    }

    public override void PrepareAEEffect()
    {
        // Controls are only built on the first call, but the reset flag and timer are recreated
        // every time, so any pending snap-back is dropped.
        Initialise();

        m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);

        // Missing keys are filled before being read, so a new event starts with 0 repeats and
        // AllTargets false.
        if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Repeats"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Repeats"] = "0";
        }


        // AsInt parses the stored string, so "3" gives 3.
        m_kEffectRepeatsSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Repeats"].AsInt);


        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AllTargets"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AllTargets"] = "false";
        }

        bool bAllTargetsFlag = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AllTargets"].AsBool;

        // Unity raises onValueChanged when isOn actually changes, and that re-saves the same flag
        // through onOptionApplyToAllTargets.
        m_kOptionApplyToAllTargets.isOn = bAllTargetsFlag;


        // The repeat bounds default to the event's span: the left one to the start time, the right
        // one to start plus duration, both fractions of the action. For example, start 0.2 and duration
        // 0.4 give 0.2 and 0.6.
        // The duration listener later clamps both to this span.
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RepeatLPos"] == null)
        {
            // Concatenating with string.Empty turns the float into its string form, which is how
            // every number in this JSON is stored.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RepeatLPos"] = string.Empty + (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime);
        }

        if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RepeatRPos"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RepeatRPos"] = string.Empty + (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime + AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
        }

        // Serialising after all defaults are filled means that opening the panel saves the event
        // with a complete key set.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
    }

    /// <summary>
    /// Each child under "Panel" is looked up once behind a null check, so the Awake call and every
    /// PrepareAEEffect call share the same controls and listeners.
    /// </summary>
    public void Initialise()
    {
        if(m_kEffectDurationSlider == null)
        {
            Transform kDurationSliderTransform = transform.Find("Panel/EffectDuration");
            m_kEffectDurationSlider = kDurationSliderTransform.GetComponent<AESliderWithLabelAndIFLogic>();
            // The arguments work out to 1/160 = 0.00625, 1, and 8/160 = 0.05.
            m_kEffectDurationSlider.SetSliderConfig(1f / 160f, 1f, (1f / 160f) * 8f, false);

            m_kEffectDurationListener = new AEEffectRepeaterUILogic.EffectDurationListener(this);
            m_kEffectDurationSlider.SetListener(m_kEffectDurationListener);
        }

        if (m_kEffectRepeatsSlider == null)
        {
            Transform kProbabilitySliderTransform = transform.Find("Panel/EffectRepeats");
            m_kEffectRepeatsSlider = kProbabilitySliderTransform.GetComponent<AESliderWithLabelAndIFLogic>();
            // The repeats slider gets 0, 10 and 0, and its listener truncates values to whole
            // numbers.
            m_kEffectRepeatsSlider.SetSliderConfig(0, 10, 0, false);

            m_kEffectRepeatsProbabilityListener = new EffectRepeatsListener();
            m_kEffectRepeatsSlider.SetListener(m_kEffectRepeatsProbabilityListener);
        }

        if (m_kOptionApplyToAllTargets == null)
        {
            Transform kOptionApplyToAllTargetsTransform = transform.Find("Panel/OptionApplyTargets");
            m_kOptionApplyToAllTargets = kOptionApplyToAllTargetsTransform.GetComponent<Toggle>();

            Toggle.ToggleEvent kToggleEvent = new Toggle.ToggleEvent();
            kToggleEvent.AddListener(onOptionApplyToAllTargets);
            // Replacing onValueChanged with a new event removes any listeners that were set on the
            // toggle before, leaving only onOptionApplyToAllTargets.
            m_kOptionApplyToAllTargets.onValueChanged = kToggleEvent;
        }

        m_bNeedToResetDuration = false;
        m_kResetDurationTimer = new DeltaTimer(false);
    }

    void Awake()
    {
        Initialise();
    }

    /// <summary>
    /// Polled every frame. After a refused resize, the slider keeps the user's value until the
    /// timer finishes and then shows the stored duration again.
    /// </summary>
    void Update()
    {
        if (m_bNeedToResetDuration && m_kResetDurationTimer.IsFinished())
        {
            m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
            m_bNeedToResetDuration = false;
        }
    }

    private class EffectDurationListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        private AEEffectRepeaterUILogic m_pAEEffectUILogic;

        public EffectDurationListener(AEEffectRepeaterUILogic pAEEffectUILogic)
        {
            m_pAEEffectUILogic = pAEEffectUILogic;
        }

        public override void onChangeValue(float fValue)
        {
            // CheckForEventResizeCollision returns the duration the timeline allows, and comparing
            // it with the stored duration separates accepted changes from refused ones.
            float fNewDuration = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.CheckForEventResizeCollision(fValue);

            if (fNewDuration != AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime)
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateEventDuration(fNewDuration);

                // Cancels any snap-back still pending from an earlier refused change.
                m_pAEEffectUILogic.m_bNeedToResetDuration = false;

                // The timeline event and its actions data both receive the new duration.
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime = fNewDuration;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_fDurationTime = fNewDuration;

                // A repeat bound that now lies past start plus duration is pulled back to that
                // end. For example, start 0.2, new duration 0.3 and RepeatRPos 0.6 leave
                // RepeatRPos at 0.5.
                if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RepeatLPos"].AsFloat > AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime + AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime)
                {
                    AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RepeatLPos"] = string.Empty + (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime + AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
                }

                if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RepeatRPos"].AsFloat > AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime + AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime)
                {
                    AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["RepeatRPos"] = string.Empty + (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fStartingTime + AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
                }

                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
                AEEditorManager.SharedInstance.SaveActionsData(false);
            }
            else
            {
                m_pAEEffectUILogic.m_bNeedToResetDuration = true;
                // Starts the timer with 1 * 1000f. When it finishes, Update restores the slider to
                // the stored duration.
                m_pAEEffectUILogic.m_kResetDurationTimer.Start(1 * 1000f, false);
            }
        }
    }

    private class EffectRepeatsListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        public EffectRepeatsListener()
        {
        }

        public override void onChangeValue(float fValue)
        {
            // The (int) cast truncates, so a slider value of 3.7 is stored as "3".
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["Repeats"] = string.Empty + ((int)fValue);

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);

            // The event's visuals are refreshed after saving so the new repeat count shows up.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
        }
    }
}
