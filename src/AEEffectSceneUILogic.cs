/*
 * Drives the scene-effect editor panel by binding a duration slider, a probability slider and a
 * combo picker to the timeline event that AEEditorManager is editing. The combo picker is filled
 * from a text resource. The probability and selection handlers write into the event's JSON data,
 * copy the serialised JSON into the actions data and save. The duration handler instead sets
 * duration fields on the event and saves. PrepareAEEffect calls Initialise, fills missing keys
 * with defaults and loads the controls. When the timeline's collision check refuses a duration
 * change, a timer is armed and Update later snaps the slider back to the stored duration.
 */
using UnityEngine;
using SimpleJSON;
using System.IO;

public class AEEffectSceneUILogic : IAEEffectUILogic
{

    /// <summary>
    /// Delay before a refused duration change is undone on the slider; every Initialise call
    /// replaces it.
    /// </summary>
    public DeltaTimer m_kResetDurationTimer;
    /// <summary>
    /// Set by the duration listener on a refused change and cleared by an accepted one or by Update
    /// once the timer finishes.
    /// </summary>
    public bool m_bNeedToResetDuration;

    /// <summary>
    /// The duration listener keeps a reference back to this panel so it can reach the reset flag
    /// and timer.
    /// </summary>
    private AEEffectSceneUILogic.EffectDurationListener m_kEffectDurationListener;
    private AEEffectSceneUILogic.SceneEffectProbabilityListener m_kSceneEffectProbabilityListener;
    private AEEffectSceneUILogic.SceneEffectSelectedListener m_kSceneEffectSelectedListener;

    private AESliderWithLabelAndIFLogic m_kEffectDurationSlider;
    private AESliderWithLabelAndIFLogic m_kSceneEffectProbabilitySlider;

    private AEComboPicker m_kSceneEffectSelectedComboPicker;

    public AEEffectSceneUILogic()
    {

    }

    public override void PrepareAEEffect()
    {
        Initialise();

        m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);

        // Probability defaults to "1.0", the top of the slider's 0 to 1 range.
        if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectProbability"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectProbability"] = "1.0";
        }

        // AsFloat parses the stored string back into the slider's float value.
        m_kSceneEffectProbabilitySlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectProbability"].AsFloat);

        if(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectSelected"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectSelected"] = string.Empty;
        }

        // A stored effect name that the picker does not list is cleared to empty instead of being
        // kept.
        if (m_kSceneEffectSelectedComboPicker.GetItemExists(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectSelected"]))
        {
            m_kSceneEffectSelectedComboPicker.SetCurrentSelected(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectSelected"], AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SoundSelectedSeparator"]);
        }
        else
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectSelected"] = string.Empty;
        }

        // The JSON is serialised after the defaults and any clearing, so opening the panel saves a
        // complete key set.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
    }

    /// <summary>
    /// Controls are built once behind null checks, but the reset flag and timer are recreated on
    /// every call, including the one from PrepareAEEffect.
    /// </summary>
    public void Initialise()
    {
        if(m_kEffectDurationSlider == null)
        {
            Transform kDurationSliderTransform = transform.Find("Panel/EffectDuration");
            m_kEffectDurationSlider = kDurationSliderTransform.GetComponent<AESliderWithLabelAndIFLogic>();
            // The arguments work out to 1/160 = 0.00625, 1, and 8/160 = 0.05, the same as the
            // repeater panel's duration slider.
            m_kEffectDurationSlider.SetSliderConfig(1f / 160f, 1f, (1f / 160f) * 8f, false);

            m_kEffectDurationListener = new AEEffectSceneUILogic.EffectDurationListener(this);
            m_kEffectDurationSlider.SetListener(m_kEffectDurationListener);
        }

        if(m_kSceneEffectProbabilitySlider == null)
        {
            Transform kProbabilitySliderTransform = transform.Find("Panel/EffectProbability");
            m_kSceneEffectProbabilitySlider = kProbabilitySliderTransform.GetComponent<AESliderWithLabelAndIFLogic>();
            // The probability slider gets 0, 1 and 1, which matches the "1.0" default written in
            // PrepareAEEffect.
            m_kSceneEffectProbabilitySlider.SetSliderConfig(0f, 1f, 1f, false);

            m_kSceneEffectProbabilityListener = new SceneEffectProbabilityListener();
            m_kSceneEffectProbabilitySlider.SetListener(m_kSceneEffectProbabilityListener);
        }

        if(m_kSceneEffectSelectedComboPicker == null)
        {
            Transform kComboPickerTransform = transform.Find("Panel/SceneComboPicker");
            m_kSceneEffectSelectedComboPicker = kComboPickerTransform.GetComponent<AEComboPicker>();

            // The listener keeps the picker so it can turn a pressed index back into its item.
            m_kSceneEffectSelectedListener = new SceneEffectSelectedListener(m_kSceneEffectSelectedComboPicker);

            // The picker is initialised before its listener is set and before any items are added.
            m_kSceneEffectSelectedComboPicker.Initialise();
            m_kSceneEffectSelectedComboPicker.SetListener(m_kSceneEffectSelectedListener);


            // Each line of the AESceneEffects text resource becomes one picker item, in file
            // order. Blank lines come back as empty strings and are added too.
            TextAsset pAEExportText = Resources.Load("ActionsEditorRes/Text/AESceneEffects") as TextAsset;

            StringReader pAEExportTextReader = new StringReader(pAEExportText.text);

            if (pAEExportTextReader != null)
            {
                {
                    bool bFileReadEnd = false;
                    while (!bFileReadEnd)
                    {
                        // ReadLine returns null only at the end of the text, which is what ends
                        // the loop.
                        string szReadFileLine = pAEExportTextReader.ReadLine();
                        if (szReadFileLine != null)
                        {
                            m_kSceneEffectSelectedComboPicker.AddItem(szReadFileLine, string.Empty, false, null);
                        }
                        else
                        {
                            bFileReadEnd = true;
                        }
                    }
                }
            }
        }

        m_bNeedToResetDuration = false;
        m_kResetDurationTimer = new DeltaTimer(false);
    }

    void Awake()
    {
        Initialise();
    }

    void Update()
    {
        // Polled every frame. After a refused resize, the slider keeps the user's value until the
        // timer finishes and then shows the stored duration again.
        if (m_bNeedToResetDuration && m_kResetDurationTimer.IsFinished())
        {
            m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
            m_bNeedToResetDuration = false;
        }
    }

    private class EffectDurationListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        private AEEffectSceneUILogic m_pAEEffectUILogic;

        public EffectDurationListener(AEEffectSceneUILogic pAEEffectUILogic)
        {
            m_pAEEffectUILogic = pAEEffectUILogic;
        }

        public override void onChangeValue(float fValue)
        {
            // The collision check returns the duration the timeline allows, and an exact match
            // with the stored value counts as a refusal.
            float fNewDuration = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.CheckForEventResizeCollision(fValue);

            if (fNewDuration != AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime)
            {
                // This listener leaves the JSON untouched, so the actions data's JSON string is
                // not re-serialised before the save.
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateEventDuration(fNewDuration);

                m_pAEEffectUILogic.m_bNeedToResetDuration = false;

                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime = fNewDuration;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_fDurationTime = fNewDuration;

                AEEditorManager.SharedInstance.SaveActionsData(false);
            }
            else
            {
                m_pAEEffectUILogic.m_bNeedToResetDuration = true;
                // Starts the timer with 1 * 1000f so the slider snaps back once it finishes.
                m_pAEEffectUILogic.m_kResetDurationTimer.Start(1 * 1000f, false);
            }
        }
    }

    private class SceneEffectProbabilityListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        public SceneEffectProbabilityListener()
        {
        }

        public override void onChangeValue(float fValue)
        {
            // Stores the float as a string that PrepareAEEffect reads back with AsFloat.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectProbability"] = string.Empty + fValue;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
        }
    }

    private class SceneEffectSelectedListener : AEComboPicker.ComboPickerListener
    {
        private AEComboPicker m_kComboPicker;

        public SceneEffectSelectedListener(AEComboPicker kComboPicker)
        {
            m_kComboPicker = kComboPicker;
        }

        public override void onPressedItem(int iItemIdx)
        {
            AEComboPicker.ComboPickerItem kItem = m_kComboPicker.GetItemAtIdx(iItemIdx);

            // Only the item's name is stored. PrepareAEEffect later checks it against the picker
            // with GetItemExists.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SceneEffectSelected"] = kItem.m_strItemName;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
        }
    }
}
