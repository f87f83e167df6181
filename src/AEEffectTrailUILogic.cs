/*
 * Edits the trail effect of the timeline event that AEEditorManager is currently editing, and
 * keeps that event's JSON data and its saved actions data in step with the panel's widgets.
 * Initialise finds the child widgets under "Panel" and wires listeners to them. PrepareAEEffect
 * then fills in missing JSON keys and shows the stored values. Three nested listeners handle the
 * duration slider, the trail combo picker and the trail point buttons. After a trail point is
 * chosen, Update polls the static selected bone, writes it to TrailInitPoint or TrailEndPoint, and
 * re-serializes the JSON into m_strAEEffectJSONData before SaveActionsData.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class AEEffectTrailUILogic : IAEEffectUILogic
{
    /// <summary>
    /// Started by the duration listener when a slider value leaves the event's duration unchanged;
    /// Update waits for it to finish before restoring the slider.
    /// </summary>
    public DeltaTimer m_kResetDurationTimer;
    /// <summary>
    /// True while the slider shows a value that was not applied. Update clears it after restoring
    /// the slider, and an accepted duration change clears it too.
    /// </summary>
    public bool m_bNeedToResetDuration;
    EffectDurationListener m_kEffectDurationListener;
    TrailSelectedListener m_kTrailSelectedListener;
    AEEffectTrailPointsListener m_kAEEffectTrailPointsListener;
    AESliderWithLabelAndIFLogic m_kEffectDurationSlider;
    AEComboPicker m_kTrailSelectedComboPicker;
    AEEffectTrailPointsLogic m_kAEEffectTrailPoints;
    Text m_kTrailInitPointLabel;
    Text m_kTrailEndPointLabel;

    public readonly string[] c_strTrailsFolders = new string[1] { "Assets/Resources/Trails/" };
    /// <summary>
    /// Trail point being picked: 0 sends the next bone to TrailInitPoint and 1 sends it to
    /// TrailEndPoint. Any other value, including the starting -1, writes neither endpoint.
    /// </summary>
    public int m_iCurrentTrailPoint = -1;
    /// <summary>
    /// Last value seen in AEModelSkeleton.s_strCurrentSelectedBone; Update compares the two to
    /// detect a new bone pick.
    /// </summary>
    public string m_strCurrentSelectedBone;

    /// <summary>
    /// Initialise runs first so every widget reference exists before it is used; it also drops any
    /// pending duration reset.
    /// </summary>
    public override void PrepareAEEffect()
    {
        Initialise();
        m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);

        // A missing TrailSelected entry is filled with empty name and separator strings, so the
        // picker lookup below always has a value to test.
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelected"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelectedSeparator"] = string.Empty;
        }

        // A stored trail that the picker no longer lists is cleared, not kept as a stale name.
        // TrailPath and TrailFromModel are not touched here.
        if (m_kTrailSelectedComboPicker.GetItemExists(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelected"]))
        {
            m_kTrailSelectedComboPicker.SetCurrentSelected(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelected"], AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelectedSeparator"]);
        }
        else
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelectedSeparator"] = string.Empty;
        }

        // A missing endpoint is stored as "UNKNOWN", so both the JSON and the label have a
        // placeholder until a bone is picked.
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailInitPoint"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailInitPoint"] = "UNKNOWN";
        }
        m_kTrailInitPointLabel.text = AEModelSkeleton.GetJustBoneName(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailInitPoint"]);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailEndPoint"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailEndPoint"] = "UNKNOWN";
        }
        m_kTrailEndPointLabel.text = AEModelSkeleton.GetJustBoneName(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailEndPoint"]);

        // Defaults written above are saved here as well, even when the event already had every
        // key.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData();
    }

    /// <summary>
    /// Each lookup is guarded by a null check, so repeated calls (from Awake and from every
    /// PrepareAEEffect) find and wire each widget only once. Every path under "Panel" must exist:
    /// Find returns null otherwise, and the GetComponent call that follows throws.
    /// </summary>
    public void Initialise()
    {
        if (m_kEffectDurationSlider == null)
        {
            Transform kDurationTrans = transform.Find("Panel/EffectDuration");
            m_kEffectDurationSlider = kDurationTrans.GetComponent<AESliderWithLabelAndIFLogic>();
            m_kEffectDurationSlider.SetSliderConfig(0.00625f, 1.0f, 0.05f);
            m_kEffectDurationListener = new EffectDurationListener(this);
            m_kEffectDurationSlider.SetListener(m_kEffectDurationListener);
        }

        if (m_kAEEffectTrailPoints == null)
        {
            Transform kTrailPointsTrans = transform.Find("Panel/AEEffectTrailPoints");
            m_kAEEffectTrailPoints = kTrailPointsTrans.GetComponent<AEEffectTrailPointsLogic>();
            m_kAEEffectTrailPointsListener = new AEEffectTrailPointsListener(this);
            m_kAEEffectTrailPoints.SetListener(m_kAEEffectTrailPointsListener);
        }

        if (m_kTrailInitPointLabel == null)
        {
            Transform kInitPointTrans = transform.Find("Panel/InitSelected");
            m_kTrailInitPointLabel = kInitPointTrans.GetComponent<Text>();
        }

        if (m_kTrailEndPointLabel == null)
        {
            Transform kEndPointTrans = transform.Find("Panel/EndSelected");
            m_kTrailEndPointLabel = kEndPointTrans.GetComponent<Text>();
        }

        if (m_kTrailSelectedComboPicker == null)
        {
            Transform kTrailPickerTrans = transform.Find("Panel/TrailComboPicker");
            m_kTrailSelectedComboPicker = kTrailPickerTrans.GetComponent<AEComboPicker>();
            // This listener is given the picker, not the panel, because it reads items by index
            // and writes straight to the editor's current event.
            m_kTrailSelectedListener = new TrailSelectedListener(m_kTrailSelectedComboPicker);
            m_kTrailSelectedComboPicker.Initialise();
            m_kTrailSelectedComboPicker.SetListener(m_kTrailSelectedListener);
        }

        // These two are reset on every call, not just the first, so any pending slider restore is
        // discarded and a fresh timer replaces the old one.
        m_bNeedToResetDuration = false;
        m_kResetDurationTimer = new DeltaTimer(false);
    }

    // Use this for initialization
    void Awake()
    {
        Initialise();
    }

    void OnDestroy()
    {
        // s_pInstance is checked before SharedInstance is touched, so nothing is done when no
        // manager instance exists.
        if (AEEditorManager.s_pInstance != null && AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null)
        {
            AEModelSkeleton pDealWithModel = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
            // Unity's GetComponentsInChildren also returns a component on the root object itself,
            // so pDealWithModel may appear in this array as well.
            AEModelSkeleton[] pDealWithModelAndHijabWithModel = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
            if (pDealWithModel && pDealWithModel.m_kCurrentEffectShowingSkeleton == this)
            {
                pDealWithModel.SetVisible(false);
            }
            // Ownership is judged from element 0 only; when it matches, every skeleton in the
            // array is hidden.
            if (pDealWithModelAndHijabWithModel != null && pDealWithModelAndHijabWithModel.Length > 0 && pDealWithModelAndHijabWithModel[0].m_kCurrentEffectShowingSkeleton == this)
            {
                for (int i = 0; i < pDealWithModelAndHijabWithModel.Length; ++i)
                {
                    pDealWithModelAndHijabWithModel[i].SetVisible(false);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A rejected slider value stays on screen until the timer finishes, then the slider snaps
        // back to the event's real duration.
        if (m_bNeedToResetDuration && m_kResetDurationTimer.IsFinished())
        {
            m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
            m_bNeedToResetDuration = false;
        }

        if (AEEditorManager.s_pInstance != null && AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null)
        {
            AEModelSkeleton pDealWithModel = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
            AEModelSkeleton[] pDealWithModelAndHijabWithModel = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
            // Bone picking is processed only while this panel is the recorded owner of skeleton
            // display, either on the root skeleton or on the first skeleton found in the
            // hierarchy.
            if ((pDealWithModel && pDealWithModel.m_kCurrentEffectShowingSkeleton == this) || (pDealWithModelAndHijabWithModel != null && pDealWithModelAndHijabWithModel.Length > 0 && pDealWithModelAndHijabWithModel[0].m_kCurrentEffectShowingSkeleton == this))
            {
                // Acts only when the static selection changes, so the JSON is not rewritten and
                // saved every frame.
                if (m_strCurrentSelectedBone != AEModelSkeleton.s_strCurrentSelectedBone)
                {
                    m_strCurrentSelectedBone = AEModelSkeleton.s_strCurrentSelectedBone;
                    if (m_iCurrentTrailPoint == 0)
                    {
                        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailInitPoint"] = m_strCurrentSelectedBone;
                        m_kTrailInitPointLabel.text = AEModelSkeleton.GetJustBoneName(m_strCurrentSelectedBone);
                        // Once the init point is recorded, EnableAll is called on the trail point
                        // widget and all skeletons are hidden, which ends the pick.
                        m_kAEEffectTrailPoints.EnableAll();
                        if (pDealWithModel != null)
                        {
                            pDealWithModel.SetVisible(false);
                        }
                        if (pDealWithModelAndHijabWithModel != null)
                        {
                            for (int i = 0; i < pDealWithModelAndHijabWithModel.Length; ++i)
                            {
                                pDealWithModelAndHijabWithModel[i].SetVisible(false);
                            }
                        }
                    }
                    else if (m_iCurrentTrailPoint == 1)
                    {
                        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailEndPoint"] = m_strCurrentSelectedBone;
                        m_kTrailEndPointLabel.text = AEModelSkeleton.GetJustBoneName(m_strCurrentSelectedBone);
                        m_kAEEffectTrailPoints.EnableAll();
                        if (pDealWithModel != null)
                        {
                            pDealWithModel.SetVisible(false);
                        }
                        if (pDealWithModelAndHijabWithModel != null)
                        {
                            for (int i = 0; i < pDealWithModelAndHijabWithModel.Length; ++i)
                            {
                                pDealWithModelAndHijabWithModel[i].SetVisible(false);
                            }
                        }
                    }
                    // The save runs on any bone change while this panel owns the display, even
                    // when m_iCurrentTrailPoint is neither 0 nor 1.
                    AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
                    AEEditorManager.SharedInstance.SaveActionsData();
                }
            }
        }
    }

    private class EffectDurationListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        AEEffectTrailUILogic m_pAEEffectUILogic;

        public EffectDurationListener(AEEffectTrailUILogic pAEEffectUILogic)
        {
            m_pAEEffectUILogic = pAEEffectUILogic;
        }

        /// <summary>
        /// The requested value goes through the timeline's CheckForEventResizeCollision. If the
        /// returned duration differs from the current one, it is applied to the timeline event and
        /// to the assigned actions data, then saved. Otherwise a delayed slider restore is
        /// scheduled. Example: the duration is 0.5, the slider moves to 0.8, and the check returns
        /// 0.5, so the flag is set and Update later puts the slider back to 0.5.
        /// </summary>
        public override void onChangeValue(float fValue)
        {
            float fClampedDuration = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.CheckForEventResizeCollision(fValue);
            if (fClampedDuration != AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime)
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateEventDuration(fClampedDuration);
                // Clearing the flag stops an earlier rejected move from snapping the slider away
                // from a value that was just accepted.
                m_pAEEffectUILogic.m_bNeedToResetDuration = false;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime = fClampedDuration;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_fDurationTime = fClampedDuration;
                AEEditorManager.SharedInstance.SaveActionsData();
            }
            else
            {
                m_pAEEffectUILogic.m_bNeedToResetDuration = true;
                m_pAEEffectUILogic.m_kResetDurationTimer.Start(1000.0f);
            }
        }
    }

    private class TrailSelectedListener : AEComboPicker.ComboPickerListener
    {
        AEComboPicker m_kComboPicker;
        /// <summary>
        /// Item indices below this value are marked as trails from the model. At -1 there is no
        /// boundary, so every pick is stored as "false".
        /// </summary>
        int m_iMaxModelTrailsIndex;

        public TrailSelectedListener(AEComboPicker kComboPicker)
        {
            m_kComboPicker = kComboPicker;
            m_iMaxModelTrailsIndex = -1;
        }

        public void SetMaxModelTrailsIndex(int iIdx)
        {
            m_iMaxModelTrailsIndex = iIdx;
        }

        /// <summary>
        /// Copies the pressed item's name, separator and data (stored as TrailPath) into the event.
        /// TrailFromModel is stored as the string "true" or "false". Example: with a boundary of 3,
        /// index 2 gives "true" and index 3 gives "false".
        /// </summary>
        public override void onPressedItem(int iItemIdx)
        {
            AEComboPicker.ComboPickerItem kSelectedItem = m_kComboPicker.GetItemAtIdx(iItemIdx);

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelected"] = kSelectedItem.m_strItemName;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailSelectedSeparator"] = kSelectedItem.m_strItemSeparator;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailPath"] = kSelectedItem.m_strItemData;
            if (m_iMaxModelTrailsIndex != -1 && iItemIdx < m_iMaxModelTrailsIndex)
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailFromModel"] = "true";
            }
            else
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["TrailFromModel"] = "false";
            }
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();

            // Visuals are refreshed only after the new JSON has been saved.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
        }
    }

    private class AEEffectTrailPointsListener : AEEffectTrailPointsLogic.AEEffectTrailPointsListener
    {
        AEEffectTrailUILogic m_kAEEffectUILogic;

        public AEEffectTrailPointsListener(AEEffectTrailUILogic kAEEffectUILogic)
        {
            m_kAEEffectUILogic = kAEEffectUILogic;
        }

        /// <summary>
        /// Records which endpoint is being picked and shows every skeleton, passing this panel to
        /// SetVisible. Update's ownership check compares each skeleton's
        /// m_kCurrentEffectShowingSkeleton with this panel.
        /// </summary>
        public override void onChangeTrailPoint(int iTrailPointIndex)
        {
            m_kAEEffectUILogic.m_iCurrentTrailPoint = iTrailPointIndex;

            AEModelSkeleton pDealWithModel = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
            AEModelSkeleton[] pDealWithModelAndHijabWithModel = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();

            if (pDealWithModel || (pDealWithModelAndHijabWithModel != null && pDealWithModelAndHijabWithModel.Length > 0))
            {
                if (pDealWithModel != null)
                {
                    pDealWithModel.SetVisible(true, m_kAEEffectUILogic);
                }
                if (pDealWithModelAndHijabWithModel != null)
                {
                    for (int i = 0; i < pDealWithModelAndHijabWithModel.Length; ++i)
                    {
                        pDealWithModelAndHijabWithModel[i].SetVisible(true, m_kAEEffectUILogic);
                    }
                }
                // Both the panel's copy and the static bone name are cleared, so an earlier
                // selection is not applied to the new point; only a later non-empty pick counts as
                // a change in Update.
                m_kAEEffectUILogic.m_strCurrentSelectedBone = string.Empty;
                AEModelSkeleton.s_strCurrentSelectedBone = string.Empty;
            }
        }
    }
}
