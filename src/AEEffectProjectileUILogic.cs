/*
 * Edits the settings of a projectile effect on the timeline event currently being edited: its
 * duration, the projectile and behaviour chosen, two on/off options, the chosen bone and a 3D
 * offset. Every setting lives as a string in the event's m_kEventJSONData, and each change writes
 * that data into m_kAssignedActionsDataEvent.m_strAEEffectJSONData and calls
 * SaveActionsData(false). Initialise finds the child widgets and wires their handlers, and
 * PrepareAEEffect fills in missing keys with defaults and pushes the stored values into the
 * widgets. Update polls each frame for a pending slider restore, a newly picked bone and a moved
 * 3D axis.
 */
using UnityEngine;
using System.Globalization;


public class AEEffectProjectileUILogic : IAEEffectUILogic {
    /// <summary>
    /// Project-relative folder paths, each ending in a slash; readonly fixes the array reference
    /// but not its elements.
    /// </summary>
    public readonly string[] c_strProjectilesFolders = 
    {
        "Assets/Resources/Projectiles/",
    };
    public readonly string[] c_strProjectilesAnimsFolders = 
    { 
        "Assets/Resources/Projectiles/Projectile Animations/",
    };


    /// <summary>
    /// Started by EffectDurationListener when a slider value is not applied; Update restores the
    /// slider once it reports finished.
    /// </summary>
    public DeltaTimer m_kResetDurationTimer;
    /// <summary>
    /// Set when a slider change left the event duration as it was, and cleared either by Update
    /// after the restore or by a later change that is applied.
    /// </summary>
    public bool m_bNeedToResetDuration;

    private EffectDurationListener m_kEffectDurationListener;
    private ProjectileSelectedListener m_kProjectileSelectedListener;
    private ProjectileBehaviourSelectedListener m_kProjectileBehaviourSelectedListener;
    private AESliderWithLabelAndIFLogic m_kEffectDurationSlider;
    private AEComboPicker m_kProjectileSelectedComboPicker;
    private AEComboPicker m_kProjectileBehaviourSelectedComboPicker;
    private UnityEngine.UI.Toggle m_kOptionBonesOrigin;
    private UnityEngine.UI.Toggle m_kOptionRotateLookAt;
    /// <summary>
    /// Last bone this panel stored; Update compares it with the static
    /// AEModelSkeleton.s_strCurrentSelectedBone to detect a new bone pick.
    /// </summary>
    private string m_strCurrentSelectedBone;


    /// <summary>
    /// Handler for the bone-origin toggle, wired in Initialise; it also runs when PrepareAEEffect
    /// assigns isOn and the value changes.
    /// </summary>
    public void onOptionBonesOrigin(bool bSelected)
    {
        AEModelSkeleton pSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
        // Unity's GetComponentsInChildren also returns a component on the model's own root object
        // and gives an empty array when none is found, so the root skeleton can appear in both
        // variables.
        AEModelSkeleton[] pSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
        if (pSkeleton != null || (pSkeletons != null && pSkeletons.Length > 0))
        {
            if (pSkeleton != null)
            {
                // Passing this matters because OnDestroy and Update act only when
                // m_kCurrentEffectShowingSkeleton equals this panel.
                pSkeleton.SetVisible(bSelected, this);
            }
            if (pSkeletons != null)
            {
                for (int i = 0; i < pSkeletons.Length; i++)
                {
                    pSkeletons[i].SetVisible(bSelected, this);
                }
            }

            if (bSelected == true)
            {
                if (pSkeleton != null)
                {
                    // Starts the bone pick at the root; a skeleton on the model itself wins over
                    // child skeletons, which are given as the first child's relative path plus its
                    // root name. SelectedBone is written later, by Update, once it sees this value
                    // differ from m_strCurrentSelectedBone.
                    AEModelSkeleton.s_strCurrentSelectedBone = pSkeleton.GetRootNodeName();
                }
                else if (pSkeletons != null && pSkeletons.Length > 0)
                {
                    AEModelSkeleton.s_strCurrentSelectedBone = pSkeletons[0].m_strRelativeSkeletonPath + pSkeletons[0].GetRootNodeName();
                }

                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesOrigin"] = "true";
                // Keeps the gizmo at its current position and uses the same flag pattern
                // PrepareAEEffect passes when bone origin is on: third false, fourth true.
                AE3DAxis.Set3DAxisActive(true, AE3DAxis.s_kGlobalPosition, false, true, false);
            }
            else
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesOrigin"] = "false";
                AE3DAxis.Set3DAxisActive(true, AE3DAxis.s_kGlobalPosition, true, false, false);
            }
        }

        // When the model has no skeleton, no key changes, yet the existing JSON is still
        // re-serialized and saved.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
    }

    /// <summary>
    /// Stores the flag as the string "true" or "false", which PrepareAEEffect reads back with
    /// AsBool.
    /// </summary>
    public void onOptionRotateLookAt(bool bSelected)
    {
        if (bSelected == true)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsRotateLookAt"] = "true";
        }
        else
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsRotateLookAt"] = "false";
        }

        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
    }


    /// <summary>
    /// Loads the current event into the widgets. Initialise runs first because every step below
    /// uses the widget fields it fills; its null checks mean each widget is looked up only once.
    /// </summary>
    public override void PrepareAEEffect()
    {
        Initialise();

        m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);

        // Special care for the Projectile selected
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelected"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelectedSeparator"] = string.Empty;
        }
        // A stored projectile that is no longer in the picker's list has its name and separator
        // cleared. ProjectilePath and ProjectileFromModel keep their old values.
        if (m_kProjectileSelectedComboPicker.GetItemExists(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelected"]))
        {
            m_kProjectileSelectedComboPicker.SetCurrentSelected(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelected"], 
                                                                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelectedSeparator"]);
        }
        else
        {
            // If it is not preloaded, and the current model does not exist, set it to empty
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelectedSeparator"] = string.Empty;
        }

        // Special care for the Projectile behaviour selected
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelected"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelectedSeparator"] = string.Empty;
        }
        // Same check as for the projectile: a behaviour that is not in the list is cleared to
        // empty.
        if (m_kProjectileBehaviourSelectedComboPicker.GetItemExists(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelected"]))
        {
            m_kProjectileBehaviourSelectedComboPicker.SetCurrentSelected(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelected"], 
                                                                         AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelectedSeparator"]);
        }
        else
        {
            // If it is not preloaded, and the current model does not exist, set it to empty
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelectedSeparator"] = string.Empty;
        }

        // Special care for the IsBonesOrigin option
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesOrigin"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesOrigin"] = "false";
        }
        bool bIsBonesOrigin = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsBonesOrigin"].AsBool;
        // Unity's Toggle invokes onValueChanged when isOn actually changes, so this can run
        // onOptionBonesOrigin. That call resets the static bone to the root, and the bone block
        // below must come after it to restore the stored bone.
        m_kOptionBonesOrigin.isOn = bIsBonesOrigin;

        // Special care for the IsRotateLookAt option
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsRotateLookAt"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsRotateLookAt"] = "false";
        }
        bool bIsRotateLookAt = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsRotateLookAt"].AsBool;
        // A change here likewise runs onOptionRotateLookAt, which saves the same value back.
        m_kOptionRotateLookAt.isOn = bIsRotateLookAt;

        // Also, if we came back from the model selector with the BonesOrigin set to true, we need to update the Skeleton so it is
        // showing/hidden accordingly to the new model info
        if (bIsBonesOrigin == true)
        {
            // Both the local and the static bone get the stored value, so Update finds them equal
            // and does not save again.
            AEModelSkeleton pSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
            AEModelSkeleton[] pSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
            if (pSkeleton != null || (pSkeletons != null && pSkeletons.Length > 0))
            {
                if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] == null)
                {
                    if (pSkeleton != null)
                    {
                        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] = pSkeleton.GetRootNodeName();
                    }
                    else if (pSkeletons != null && pSkeletons.Length > 0)
                    {
                        // With no skeleton on the model itself, the default bone is the first
                        // child skeleton's relative path plus its root name, matching
                        // onOptionBonesOrigin.
                        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] = pSkeletons[0].m_strRelativeSkeletonPath + pSkeletons[0].GetRootNodeName();
                    }
                }

                // Set our current bone
                m_strCurrentSelectedBone = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"];
                AEModelSkeleton.s_strCurrentSelectedBone = m_strCurrentSelectedBone;
            }
        }

        // Special care for the ProjectileOffset
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileOffset"] == null)
        {
            // Default in the same format Update writes: three invariant-culture values with three
            // decimals, separated by commas.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileOffset"] = "0.000,0.000,0.000";
        }
        string strProjectileOffset =  AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileOffset"];
        // Exactly three parts are expected. Parsing uses the invariant culture because '.' is the
        // decimal mark and ',' is the field separator, so "1.500,-2.000,0.250" gives (1.5, -2,
        // 0.25).
        string[] strProjectileOffsetAxis = strProjectileOffset.Split(',');

        // Runs after any toggle callback above, so the gizmo ends up at the stored offset. The
        // flag pair is (true, false) without bone origin and (false, true) with it.
        AE3DAxis.Set3DAxisActive(true, 
                                 new Vector3(float.Parse(strProjectileOffsetAxis[0], CultureInfo.InvariantCulture), float.Parse(strProjectileOffsetAxis[1], CultureInfo.InvariantCulture), float.Parse(strProjectileOffsetAxis[2], CultureInfo.InvariantCulture)), 
                                 !bIsBonesOrigin, bIsBonesOrigin, false);

        // Saves even if nothing was edited, so any default keys added above are persisted.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData(false);
    }


    /// <summary>
    /// Widgets are found by path relative to this object; if a path is missing, Find returns null
    /// and the GetComponent call that follows throws.
    /// </summary>
    public void Initialise()
    {
        // We need to find our objects manually
        if (m_kEffectDurationSlider == null)
        {
            Transform kTransformEffectDuration = transform.Find("Panel/EffectDuration");
            m_kEffectDurationSlider = kTransformEffectDuration.GetComponent<AESliderWithLabelAndIFLogic>();
            m_kEffectDurationSlider.SetSliderConfig(0.00625f, 1.0f, 0.05f, false);
            m_kEffectDurationListener = new EffectDurationListener(this);
            m_kEffectDurationSlider.SetListener(m_kEffectDurationListener);
        }

        if (m_kOptionBonesOrigin == null)
        {
            Transform kTransformOptionBonesOrigin = transform.Find("Panel/OptionBoneOrigin");
            m_kOptionBonesOrigin = kTransformOptionBonesOrigin.GetComponent<UnityEngine.UI.Toggle>();

            // Assigning a fresh ToggleEvent replaces the toggle's existing listeners, so this
            // handler is the only one it calls.
            UnityEngine.UI.Toggle.ToggleEvent data = new UnityEngine.UI.Toggle.ToggleEvent();
            data.AddListener(onOptionBonesOrigin);
            m_kOptionBonesOrigin.onValueChanged = data;
        }

        if (m_kOptionRotateLookAt == null)
        {
            Transform kTransformOptionRotateLookAt = transform.Find("Panel/OptionRotateLookAt");
            m_kOptionRotateLookAt = kTransformOptionRotateLookAt.GetComponent<UnityEngine.UI.Toggle>();

            UnityEngine.UI.Toggle.ToggleEvent data = new UnityEngine.UI.Toggle.ToggleEvent();
            data.AddListener(onOptionRotateLookAt);
            m_kOptionRotateLookAt.onValueChanged = data;
        }

        if (m_kProjectileSelectedComboPicker == null)
        {
            Transform kTransformComboPicker = transform.Find("Panel/ProjectileComboPicker");
            m_kProjectileSelectedComboPicker = kTransformComboPicker.GetComponent<AEComboPicker>();
            // Each combo listener gets its picker so that onPressedItem can turn an item index
            // back into the item.
            m_kProjectileSelectedListener = new ProjectileSelectedListener(m_kProjectileSelectedComboPicker);
            m_kProjectileSelectedComboPicker.Initialise();
            m_kProjectileSelectedComboPicker.SetListener(m_kProjectileSelectedListener);
        }

        if (m_kProjectileBehaviourSelectedComboPicker == null)
        {
            Transform kTransformComboPicker = transform.Find("Panel/BehaviourComboPicker");
            m_kProjectileBehaviourSelectedComboPicker = kTransformComboPicker.GetComponent<AEComboPicker>();
            m_kProjectileBehaviourSelectedListener = new ProjectileBehaviourSelectedListener(m_kProjectileBehaviourSelectedComboPicker);
            m_kProjectileBehaviourSelectedComboPicker.Initialise();
            m_kProjectileBehaviourSelectedComboPicker.SetListener(m_kProjectileBehaviourSelectedListener);
        }

        // Runs on every Initialise call, so PrepareAEEffect also cancels any pending slider
        // restore.
        m_bNeedToResetDuration = false;
        m_kResetDurationTimer = new DeltaTimer(false);
    }


    /// <summary>
    /// Unity calls Awake once for this component; Initialise can also have run earlier through
    /// PrepareAEEffect.
    /// </summary>
    void Awake()
    {
        Initialise();
    }

    void OnDestroy()
    {
        // Hide skeletons that may exist
        if (AEEditorManager.s_pInstance != null && AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null)
        {
            AEModelSkeleton pSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
            AEModelSkeleton[] pSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
            // Unity's implicit bool on a component is false for null or destroyed objects.
            // Skeletons are hidden only when this panel is recorded as showing them, so another
            // effect's skeleton display is left alone.
            if (pSkeleton && pSkeleton.m_kCurrentEffectShowingSkeleton == this)
            {
                pSkeleton.SetVisible(false, null);
            }
            if (pSkeletons != null && pSkeletons.Length > 0)
            {
                // Ownership of the child skeletons is judged by the first one only, and then all
                // of them are hidden.
                if (pSkeletons[0].m_kCurrentEffectShowingSkeleton == this)
                {
                    for (int i = 0; i < pSkeletons.Length; i++)
                    {
                        pSkeletons[i].SetVisible(false, null);
                    }
                }
            }
        }
    }

    void Update()
    {
        // Snaps the slider back to the event's real duration after a change that was not applied,
        // once the timer has run.
        if (m_bNeedToResetDuration == true && m_kResetDurationTimer.IsFinished())
        {
            m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
            m_bNeedToResetDuration = false;
        }

        // Skeleton changed (User pressed a bone)
        if (AEEditorManager.s_pInstance != null && AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null)
        {
            AEModelSkeleton pSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
            AEModelSkeleton[] pSkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
            // Bone picks are stored only while this panel is the recorded owner of the visible
            // skeleton.
            if ((pSkeleton && pSkeleton.m_kCurrentEffectShowingSkeleton == this) || 
                (pSkeletons != null && pSkeletons.Length > 0 && pSkeletons[0].m_kCurrentEffectShowingSkeleton == this))
            {
                if (m_strCurrentSelectedBone != AEModelSkeleton.s_strCurrentSelectedBone)
                {
                    m_strCurrentSelectedBone = AEModelSkeleton.s_strCurrentSelectedBone;

                    AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["SelectedBone"] = m_strCurrentSelectedBone;
                    AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
                    // Each new pick is written to SelectedBone and saved immediately.
                    AEEditorManager.SharedInstance.SaveActionsData(false);
                }
            }
        }

        // 3DAxis changed
        if (AE3DAxis.s_b3DAxisHasChanged == true)
        {
            // Formats the gizmo position as the offset string, for example (1.5, -2, 0.25) becomes
            // "1.500,-2.000,0.250", which PrepareAEEffect parses back.
            string strProjectileOffsetUpdated =  string.Empty;
            strProjectileOffsetUpdated += AE3DAxis.s_kGlobalPosition.x.ToString("F3", CultureInfo.InvariantCulture) + ",";
            strProjectileOffsetUpdated += AE3DAxis.s_kGlobalPosition.y.ToString("F3", CultureInfo.InvariantCulture) + ",";
            strProjectileOffsetUpdated += AE3DAxis.s_kGlobalPosition.z.ToString("F3", CultureInfo.InvariantCulture);
                
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileOffset"] = strProjectileOffsetUpdated;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);
                
            // The flag is static and is cleared after saving, so each axis change is stored once,
            // by whichever reader sees it first.
            AE3DAxis.s_b3DAxisHasChanged = false;
        }
    }

    class EffectDurationListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        private AEEffectProjectileUILogic m_pAEEffectUILogic;

        public EffectDurationListener(AEEffectProjectileUILogic pAEEffectUILogic)
        {
            m_pAEEffectUILogic = pAEEffectUILogic;
        }

        public override void onChangeValue(float fValue)
        {
            // The requested duration goes through CheckForEventResizeCollision, and the value it
            // returns is the one compared and saved.
            float fValueToSave = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.CheckForEventResizeCollision(fValue);
            // If that value equals the current duration, nothing is saved; for example, a request
            // of 0.8 that returns the current 0.5 leaves the slider showing 0.8, so a restore is
            // scheduled.
            if (fValueToSave != AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime)
            {
                // The event, its duration field and the assigned action data are all updated
                // before saving, and any pending restore is cancelled so Update does not overwrite
                // the new value.
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateEventDuration(fValueToSave);
                m_pAEEffectUILogic.m_bNeedToResetDuration = false;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime = fValueToSave;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_fDurationTime = fValueToSave;
                AEEditorManager.SharedInstance.SaveActionsData(false);
            }
            else
            {
                m_pAEEffectUILogic.m_bNeedToResetDuration = true;
                // Restarting the timer on each rejected move pushes the restore back until changes
                // stop.
                m_pAEEffectUILogic.m_kResetDurationTimer.Start(1000.0f, false);
            }
        }
    }

    /// <summary>
    /// Stores the picked projectile's name, separator and data path, and marks it as coming from
    /// the model when its index is below the set limit.
    /// </summary>
    class ProjectileSelectedListener : AEComboPicker.ComboPickerListener
    {
        private AEComboPicker m_kComboPicker;
        private int m_iMaxModelProjectilesIndex;


        public ProjectileSelectedListener(AEComboPicker kComboPicker)
        {
            m_kComboPicker = kComboPicker;
            // -1 means no limit has been set, and every item is then stored with
            // ProjectileFromModel "false".
            m_iMaxModelProjectilesIndex = -1;
        }

        public void SetMaxModelProjectilesIndex(int iIdx)
        {
            m_iMaxModelProjectilesIndex = iIdx;
        }

        public override void onPressedItem(int iItemIdx)
        {
            AEComboPicker.ComboPickerItem pItemSelected = m_kComboPicker.GetItemAtIdx(iItemIdx);

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelected"] = pItemSelected.m_strItemName;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileSelectedSeparator"] = pItemSelected.m_strItemSeparator;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectilePath"] = pItemSelected.m_strItemData;
            // With a limit of 3, items 0 to 2 are stored as "true" and items from 3 on as "false".
            if (m_iMaxModelProjectilesIndex != -1 && 
                iItemIdx < m_iMaxModelProjectilesIndex)
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileFromModel"] = "true";
            }
            else
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileFromModel"] = "false";
            }

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);

            // Update this event because of possible changes in the projectile data
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals(true);
        }
    }

    /// <summary>
    /// Stores the picked behaviour and sets ProjectilePrefabPath only for items whose index is
    /// below the set limit.
    /// </summary>
    class ProjectileBehaviourSelectedListener : AEComboPicker.ComboPickerListener
    {
        private AEComboPicker m_kComboPicker;
        /// <summary>
        /// Never assigned in the constructor, so it stays 0 until SetMaxPrefabProjectilesIndex is
        /// called.
        /// </summary>
        private int m_iMaxPrefabProjectilesIndex;


        public ProjectileBehaviourSelectedListener(AEComboPicker kComboPicker)
        {
            m_kComboPicker = kComboPicker;
        }

        public void SetMaxPrefabProjectilesIndex(int iIdx)
        {
            m_iMaxPrefabProjectilesIndex = iIdx;
        }

        public override void onPressedItem(int iItemIdx)
        {
            AEComboPicker.ComboPickerItem pItemSelected = m_kComboPicker.GetItemAtIdx(iItemIdx);

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelected"] = pItemSelected.m_strItemName;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectileBehaviourSelectedSeparator"] = pItemSelected.m_strItemSeparator;
            // Any item at or past the limit, or any item when the limit is -1, clears
            // ProjectilePrefabPath to empty.
            if (m_iMaxPrefabProjectilesIndex != -1 && 
                iItemIdx < m_iMaxPrefabProjectilesIndex)
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectilePrefabPath"] = pItemSelected.m_strItemData;
            }
            else
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["ProjectilePrefabPath"] = string.Empty;
            }

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData(false);
        }
    }
}
