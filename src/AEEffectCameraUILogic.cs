/*
 * Drives an editor panel for a camera effect on a timeline event. Sliders, toggles, a combo picker
 * and two store buttons edit the event's JSON settings, which are held by
 * AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent. Every edit follows the same
 * path: write one key into m_kEventJSONData, serialize the whole JSON into
 * m_kAssignedActionsDataEvent.m_strAEEffectJSONData, then call SaveActionsData. Initialise finds
 * the child controls and binds the nested listener classes and handler methods to them.
 * PrepareAEEffect then fills any missing keys with defaults and pushes the stored values into the
 * controls. Update keeps a mini preview camera in step with the cinematic camera, saves positions
 * reported by AE3DAxis, and sets the duration slider back after a change that left the duration
 * unchanged.
 */
using System.Globalization;
using UnityEngine;

public class AEEffectCameraUILogic : IAEEffectUILogic
{
    /// <summary>
    /// Static, so every instance shares it. Both store-offset handlers read or write this object's
    /// local position and rotation, and they do nothing while it is null. Nothing in this class
    /// assigns it.
    /// </summary>
    public static GameObject s_kCurrentAEEffectCameraBlenderObject = null;
    public readonly string[] c_strCameraAnimsFolders = { "Assets/Resources/Cameras/Cinematic Animations/" };

    /// <summary>
    /// Each Initialise call replaces this timer. EffectDurationListener starts it when a duration
    /// change is refused, and Update polls IsFinished to know when to restore the slider.
    /// </summary>
    public DeltaTimer m_kResetDurationTimer;
    /// <summary>
    /// True while the duration slider shows a value that was not applied and must be set back to
    /// the stored duration. Initialise clears it, any accepted resize clears it, and Update clears
    /// it after restoring the slider.
    /// </summary>
    public bool m_bNeedToResetDuration;

    /// <summary>
    /// Routes duration slider changes through the timeline's collision check before anything is
    /// stored. It needs a back reference to the panel because both outcomes change the panel's
    /// reset flag and timer.
    /// </summary>
    private class EffectDurationListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        private AEEffectCameraUILogic m_pAEEffectUILogic = null;

        public EffectDurationListener(AEEffectCameraUILogic pAEEffectUILogic)
        {
            m_pAEEffectUILogic = pAEEffectUILogic;
        }

        public override void onChangeValue(float fValue)
        {
            // CheckForEventResizeCollision returns the duration the timeline will accept for this
            // event, which can differ from the slider value fValue.
            float fValueResize = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLine.CheckForEventResizeCollision(fValue);
            // Example: the stored duration is 0.5 and the user drags to 0.8. If the check returns
            // 0.5, the resize changed nothing, so the else branch schedules the slider to snap
            // back. If it returns 0.7, the event is resized to 0.7.
            if (fValueResize != AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime)
            {
                // The event is resized first, and then both the event and its saved actions record
                // get the new duration, so the later SaveActionsData writes the accepted value.
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateEventDuration(fValueResize);

                // Cancels any reset still pending from an earlier refused change, so Update won't
                // overwrite a value that has just been accepted.
                m_pAEEffectUILogic.m_bNeedToResetDuration = false;

                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime = fValueResize;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_fDurationTime = fValueResize;
                AEEditorManager.SharedInstance.SaveActionsData();
            }
            else
            {
                // Leaves the stored duration as it is. Update uses this flag together with the
                // timer to set the slider back to m_fDurationTime once the timer finishes.
                m_pAEEffectUILogic.m_bNeedToResetDuration = true;
                // Restarting on every refused change pushes the snap-back later while the user
                // keeps dragging against the limit.
                m_pAEEffectUILogic.m_kResetDurationTimer.Start(1000.0f, false);
            }           
        }
    }

    /// <summary>
    /// Stores the slider value under "AnimSpeed". PrepareAEEffect reads the value back with AsFloat
    /// and uses "1.0" when the key is missing.
    /// </summary>
    private class AnimSpeedListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        public AnimSpeedListener()
        {

        }

        public override void onChangeValue(float fValue)
        {
            // Concatenating with string.Empty turns the float into text, because the JSON keys in
            // this class hold every value as a string. The full JSON is then serialized again and
            // saved.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSpeed"] = string.Empty + fValue;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();
        }
    }

    /// <summary>
    /// Same pattern as AnimSpeedListener, for the "InitOffset" key. PrepareAEEffect defaults it to
    /// "0.0".
    /// </summary>
    private class InitOffsetListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        public InitOffsetListener()
        {
        }

        public override void onChangeValue(float fValue)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["InitOffset"] = string.Empty + fValue;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();
        }
    }

    /// <summary>
    /// Same pattern for the "FOV" key. PrepareAEEffect defaults it to 25, which matches the
    /// slider's range of 15 to 75.
    /// </summary>
    private class FOVListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        public FOVListener()
        {
        }

        public override void onChangeValue(float fValue)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FOV"] = string.Empty + fValue;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();
        }
    }

    /// <summary>
    /// Stores the picked camera's name and separator, decides whether to keep a prefab path, saves,
    /// and then refreshes the event's visuals.
    /// </summary>
    private class CameraSelectedListener : AEComboPicker.ComboPickerListener
    {
        private AEComboPicker m_kComboPicker = null;
        /// <summary>
        /// While this stays -1, every pick clears "CameraPrefabPath". A non-negative value marks
        /// the first items of the picker as prefab cameras.
        /// </summary>
        private int m_iMaxPrefabCamerasIndex = -1;

        public CameraSelectedListener(AEComboPicker kComboPicker)
        {
            m_kComboPicker = kComboPicker;
        }

        public void SetMaxPrefabCamerasIndex(int iIdx)
        {
            m_iMaxPrefabCamerasIndex = iIdx;
        }

        public override void onPressedItem(int iItemIdx)
        {
            // Looks the item up by the index the picker reports. Its name and separator are stored
            // so that PrepareAEEffect can select the same item again later through
            // SetCurrentSelected.
            AEComboPicker.ComboPickerItem kPickerItem = m_kComboPicker.GetItemAtIdx(iItemIdx);
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelected"] = kPickerItem.m_strItemName;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelectedSeparator"] = kPickerItem.m_strItemSeparator;

            // Special case:
            // If "Default Cinematic" then we need to look up the camera in the prefab cameras, and save it as a reference
            if (m_iMaxPrefabCamerasIndex != -1 && iItemIdx < m_iMaxPrefabCamerasIndex)
            {
                // Example: with the max index set to 3, picking item 0, 1 or 2 stores that item's
                // m_strItemData as the prefab path. Picking item 3 or later takes the else branch
                // and stores an empty path.
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraPrefabPath"] = kPickerItem.m_strItemData;
            }
            else
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraPrefabPath"] = string.Empty;
            }

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            // Saving happens before UpdateVisuals, so the event's JSON already holds the new
            // camera keys when its visuals are rebuilt.
            AEEditorManager.SharedInstance.SaveActionsData();

            // Update anim visuals
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.UpdateVisuals();
        }
    }

    /// <summary>
    /// Same pattern as the other slider listeners, for the "CameraOffsetTransformStartTime" key.
    /// The slider runs from 0 to 1, and PrepareAEEffect defaults the key to "0.0".
    /// </summary>
    private class CameraOffsetStartListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        public CameraOffsetStartListener()
        {

        }

        public override void onChangeValue(float fValue)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformStartTime"] = string.Empty + fValue;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();
        }
    }

    /// <summary>
    /// Each field is created once by Initialise and handed to its control. Keeping the listener
    /// here keeps one instance per control for the panel's lifetime.
    /// </summary>
    EffectDurationListener m_kEffectDurationListener;
    AnimSpeedListener m_kAnimSpeedListener;
    InitOffsetListener m_kInitOffsetListener;
    FOVListener m_kFOVListener;
    CameraSelectedListener m_kCameraSelectedListener;
    CameraOffsetStartListener m_kCameraOffsetStartListener;

    AESliderWithLabelAndIFLogic m_kEffectDurationSlider;

    /// <summary>
    /// RotateAnim and the three look-at toggles act as one exclusive group: at any time either
    /// RotateAnim is on, or exactly one look-at toggle is on. The handlers below and
    /// PrepareAEEffect keep that rule.
    /// </summary>
    UnityEngine.UI.Toggle m_kOptionModelAround;
    UnityEngine.UI.Toggle m_kOptionModelAttached;
    UnityEngine.UI.Toggle m_kOptionRotateAnim;
    UnityEngine.UI.Toggle m_kOptionLookAtSelf;
    UnityEngine.UI.Toggle m_kOptionLookAtTarget;
    UnityEngine.UI.Toggle m_kOptionLookAtAverageTargets;

    AESliderWithLabelAndIFLogic m_kAnimSpeedSlider;
    AESliderWithLabelAndIFLogic m_kInitOffsetSlider;
    AESliderWithLabelAndIFLogic m_kFOVSlider;

    AEComboPicker m_kCameraSelectedComboPicker;
    /// <summary>
    /// The border canvas and the preview camera are found by absolute scene paths in Initialise.
    /// Update switches them on or off as a pair, and OnDestroy switches them off.
    /// </summary>
    Canvas m_kCameraPreviewBorder;
    Camera m_kCameraPreview;

    UnityEngine.UI.Button m_kStoreOffsetTransformInitButton;
    UnityEngine.UI.Button m_kStoreOffsetTransformEndButton;
    UnityEngine.UI.Text m_kStoreOffsetTransformLabelInit;
    UnityEngine.UI.Text m_kStoreOffsetTransformLabelEnd;

    AESliderWithLabelAndIFLogic m_kCameraOffsetStartSlider;

    /// <summary>
    /// Stores the flag as the text "true" or "false", which PrepareAEEffect reads back with AsBool.
    /// </summary>
    public void onOptionModelAround(bool bSelected)
    {
        if (bSelected == true)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "true";
        }
        else
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "false";
        }

        // Refreshes AE3DAxis with its current global position and the new flag. The same call is
        // made in PrepareAEEffect with the saved CameraInitPos.
        AE3DAxis.Set3DAxisForCameraActive(true, AE3DAxis.s_kGlobalPosition, bSelected);

        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData();
    }

    /// <summary>
    /// Same as onOptionModelAround but for "IsModelAttached", and it makes no AE3DAxis call.
    /// </summary>
    public void onOptionModelAttached(bool bSelected)
    {
        if (bSelected == true)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAttached"] = "true";
        }
        else
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAttached"] = "false";
        }

        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData();
    }

    /// <summary>
    /// Ticking this selects the "Anim" look-at mode and locks all three look-at toggles off.
    /// Unticking it falls back to "AtTarget".
    /// </summary>
    public void onOptionRotateAnim(bool bSelected)
    {
        if (bSelected == true)
        {
            // The look-at toggles are made non-interactable before they are switched off, so none
            // of them can be picked while the animation controls rotation.
            m_kOptionLookAtSelf.interactable = false;
            m_kOptionLookAtTarget.interactable = false;
            m_kOptionLookAtAverageTargets.interactable = false;

            // Setting isOn on a Unity Toggle fires its onValueChanged when the value changes. The
            // look-at handlers do nothing on false, so these lines only change what is shown.
            m_kOptionLookAtSelf.isOn = false;
            m_kOptionLookAtTarget.isOn = false;
            m_kOptionLookAtAverageTargets.isOn = false;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraLookAt"] = "Anim";

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();
        }
        else
        {
            m_kOptionLookAtSelf.interactable = true;
            // The target toggle is the one being selected, so it is locked: a selected look-at
            // toggle can't be unticked directly, only replaced by ticking another one.
            m_kOptionLookAtTarget.interactable = false;
            m_kOptionLookAtAverageTargets.interactable = true;

            m_kOptionLookAtSelf.isOn = false;
            // Turning this on fires onOptionLookAtTarget(true), which writes "AtTarget" and saves.
            // The lines that follow write the same value and save again.
            m_kOptionLookAtTarget.isOn = true;
            m_kOptionLookAtAverageTargets.isOn = false;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraLookAt"] = "AtTarget";

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();
        }
    }

    /// <summary>
    /// The three look-at handlers work like radio buttons. Only a true value does anything: it
    /// locks and ticks its own toggle, unlocks and unticks the other two, and stores the mode under
    /// "CameraLookAt".
    /// </summary>
    public void onOptionLookAtSelf(bool bSelected)
    {
        if (bSelected == true)
        {
            m_kOptionLookAtSelf.interactable = false;
            m_kOptionLookAtTarget.interactable = true;
            m_kOptionLookAtAverageTargets.interactable = true;

            m_kOptionLookAtSelf.isOn = true;
            // Unticking the other two fires their handlers with false, which return without
            // changes, so this doesn't recurse.
            m_kOptionLookAtTarget.isOn = false;
            m_kOptionLookAtAverageTargets.isOn = false;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraLookAt"] = "AtSelf";

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();
        }
    }

    /// <summary>
    /// Radio-button partner of onOptionLookAtSelf for the "AtTarget" mode.
    /// </summary>
    public void onOptionLookAtTarget(bool bSelected)
    {
        if (bSelected == true)
        {
            m_kOptionLookAtSelf.interactable = true;
            m_kOptionLookAtTarget.interactable = false;
            m_kOptionLookAtAverageTargets.interactable = true;

            m_kOptionLookAtSelf.isOn = false;
            m_kOptionLookAtTarget.isOn = true;
            m_kOptionLookAtAverageTargets.isOn = false;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraLookAt"] = "AtTarget";

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();
        }
    }

    /// <summary>
    /// Radio-button partner for the "AtAverageTargets" mode.
    /// </summary>
    public void onOptionLookAtAverageTargets(bool bSelected)
    {
        if (bSelected == true)
        {
            m_kOptionLookAtSelf.interactable = true;
            m_kOptionLookAtTarget.interactable = true;
            m_kOptionLookAtAverageTargets.interactable = false;

            m_kOptionLookAtSelf.isOn = false;
            m_kOptionLookAtTarget.isOn = false;
            m_kOptionLookAtAverageTargets.isOn = true;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraLookAt"] = "AtAverageTargets";

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();
        }
    }

    /// <summary>
    /// Index 0 writes the INIT label and index 1 the END label; any other index changes nothing.
    /// Example: (0, "1.0,2.0,3.0", "0.0,270.0,0.0") sets the INIT label to three lines: the title,
    /// "Pos: 1.0,2.0,3.0" and "Rot: 0.0,270.0,0.0".
    /// </summary>
    void UpdateStoreOffsetTransformButton(int iIdx, string strPos, string strRot)
    {
        if (iIdx == 0)
        {
            if (m_kStoreOffsetTransformLabelInit != null)
            {
                m_kStoreOffsetTransformLabelInit.text = "Store Offset INIT\nPos: "+strPos+"\nRot: "+strRot;
            }
        }
        else if (iIdx == 1)
        {
            if (m_kStoreOffsetTransformLabelEnd != null)
            {
                m_kStoreOffsetTransformLabelEnd.text = "Store Offset END\nPos: " + strPos + "\nRot: " + strRot;
            }
        }
    }

    /// <summary>
    /// One button with two actions. Holding left Shift loads the stored INIT offset onto the shared
    /// object; otherwise the object's current local transform is saved as the INIT offset.
    /// </summary>
    public void onStoreOffsetTransformInitPressed()
    {
        if (s_kCurrentAEEffectCameraBlenderObject != null)
        {
            // Load button
            if (Input.GetKey(KeyCode.LeftShift))
            {
                // A missing or empty value falls back to the zero vector. Any other value must
                // have at least three comma-separated parts that parse as invariant-culture
                // floats, or float.Parse or the array index throws.
                string strX = (string)AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitPos"];
                if (strX == null || strX.Length == 0)
                {
                    strX = "0.0,0.0,0.0";
                }
                string[] strXSplit = strX.Split(',');
                Vector3 vPos = new Vector3(float.Parse(strXSplit[0], CultureInfo.InvariantCulture), float.Parse(strXSplit[1], CultureInfo.InvariantCulture), float.Parse(strXSplit[2], CultureInfo.InvariantCulture));

                string strR = (string)AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitRot"];
                if (strR == null || strR.Length == 0)
                {
                    // The fallback rotation matches the default that PrepareAEEffect writes for
                    // the same key, so loading an unset offset gives the same pose as the default
                    // label shows.
                    strR = "0.0,270.0,0.0";
                }
                string[] strRSplit = strR.Split(',');
                Quaternion qRot = Quaternion.Euler(new Vector3(float.Parse(strRSplit[0], CultureInfo.InvariantCulture), float.Parse(strRSplit[1], CultureInfo.InvariantCulture), float.Parse(strRSplit[2], CultureInfo.InvariantCulture)));

                // Local values are applied, so the offset is relative to the object's parent. This
                // matches the local values that the save branch reads.
                s_kCurrentAEEffectCameraBlenderObject.transform.localPosition = vPos;
                s_kCurrentAEEffectCameraBlenderObject.transform.localRotation = qRot;
            }
            // Save button
            else
            {
                string strPosition = string.Empty;
                // Each component is written with one decimal in invariant culture, joined by
                // commas. Example: local position (1.234, 0, -2.56) becomes "1.2,0.0,-2.6".
                strPosition += s_kCurrentAEEffectCameraBlenderObject.transform.localPosition.x.ToString("F1", CultureInfo.InvariantCulture) + ",";
                strPosition += s_kCurrentAEEffectCameraBlenderObject.transform.localPosition.y.ToString("F1", CultureInfo.InvariantCulture) + ",";
                strPosition += s_kCurrentAEEffectCameraBlenderObject.transform.localPosition.z.ToString("F1", CultureInfo.InvariantCulture);

                string strRotation = string.Empty;
                // eulerAngles returns each angle in the range 0 to 360, so a yaw of -90 is stored
                // as "270.0". Storing angles with one decimal means a later load can differ by up
                // to 0.05 degrees.
                strRotation += s_kCurrentAEEffectCameraBlenderObject.transform.localRotation.eulerAngles.x.ToString("F1", CultureInfo.InvariantCulture) + ",";
                strRotation += s_kCurrentAEEffectCameraBlenderObject.transform.localRotation.eulerAngles.y.ToString("F1", CultureInfo.InvariantCulture) + ",";
                strRotation += s_kCurrentAEEffectCameraBlenderObject.transform.localRotation.eulerAngles.z.ToString("F1", CultureInfo.InvariantCulture);

                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitPos"] = strPosition;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitRot"] = strRotation;

                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
                AEEditorManager.SharedInstance.SaveActionsData();

                // Refreshes the INIT label so it shows the values just saved.
                UpdateStoreOffsetTransformButton(0, strPosition, strRotation);
            }
        }        
    }

    /// <summary>
    /// Mirror of onStoreOffsetTransformInitPressed for the END keys "CameraOffsetTransformEndPos"
    /// and "CameraOffsetTransformEndRot" and the END label (index 1). It uses the same fallbacks
    /// and the same formats.
    /// </summary>
    public void onStoreOffsetTransformEndPressed()
    {
        if (s_kCurrentAEEffectCameraBlenderObject != null)
        {
            // Load button
            if (Input.GetKey(KeyCode.LeftShift))
            {
                string strX = (string)AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndPos"];
                if (strX == null || strX.Length == 0)
                {
                    strX = "0.0,0.0,0.0";
                }
                string[] strXSplit = strX.Split(',');
                // Same parsing rule as the INIT load: at least three comma-separated
                // invariant-culture floats, or the missing-or-empty fallback.
                Vector3 vPos = new Vector3(float.Parse(strXSplit[0], CultureInfo.InvariantCulture), float.Parse(strXSplit[1], CultureInfo.InvariantCulture), float.Parse(strXSplit[2], CultureInfo.InvariantCulture));

                string strR = (string)AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndRot"];
                if (strR == null || strR.Length == 0)
                {
                    strR = "0.0,270.0,0.0";
                }
                string[] strRSplit = strR.Split(',');
                Quaternion qRot = Quaternion.Euler(new Vector3(float.Parse(strRSplit[0], CultureInfo.InvariantCulture), float.Parse(strRSplit[1], CultureInfo.InvariantCulture), float.Parse(strRSplit[2], CultureInfo.InvariantCulture)));

                s_kCurrentAEEffectCameraBlenderObject.transform.localPosition = vPos;
                s_kCurrentAEEffectCameraBlenderObject.transform.localRotation = qRot;
            }
            // Save button
            else
            {
                string strPosition = string.Empty;
                strPosition += s_kCurrentAEEffectCameraBlenderObject.transform.localPosition.x.ToString("F1", CultureInfo.InvariantCulture) + ",";
                strPosition += s_kCurrentAEEffectCameraBlenderObject.transform.localPosition.y.ToString("F1", CultureInfo.InvariantCulture) + ",";
                strPosition += s_kCurrentAEEffectCameraBlenderObject.transform.localPosition.z.ToString("F1", CultureInfo.InvariantCulture);

                string strRotation = string.Empty;
                strRotation += s_kCurrentAEEffectCameraBlenderObject.transform.localRotation.eulerAngles.x.ToString("F1", CultureInfo.InvariantCulture) + ",";
                strRotation += s_kCurrentAEEffectCameraBlenderObject.transform.localRotation.eulerAngles.y.ToString("F1", CultureInfo.InvariantCulture) + ",";
                strRotation += s_kCurrentAEEffectCameraBlenderObject.transform.localRotation.eulerAngles.z.ToString("F1", CultureInfo.InvariantCulture);

                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndPos"] = strPosition;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndRot"] = strRotation;

                AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
                AEEditorManager.SharedInstance.SaveActionsData();

                UpdateStoreOffsetTransformButton(1, strPosition, strRotation);
            }
        }
    }

    /// <summary>
    /// Brings the panel in line with the event being edited. For each key it writes a default if
    /// the key is missing, then shows the value in its control. At the end it saves once, so any
    /// defaults added here are persisted.
    /// </summary>
    public override void PrepareAEEffect()
    {


        // Initialise must come first because every step below uses controls it looks up. It also
        // clears any pending duration reset and replaces the reset timer.
        Initialise();

        // Duration is read from the event field rather than the JSON, the same field that
        // EffectDurationListener updates.
        m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelected"] == null)
        {
            // Default Editor camera
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelectedSeparator"] = string.Empty;
        }
        // A stored camera name that the picker doesn't list is replaced by empty name and
        // separator strings, the same values used for a missing key.
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelected"] != null &&
            m_kCameraSelectedComboPicker.GetItemExists(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelected"]) == true)
        {
            m_kCameraSelectedComboPicker.SetCurrentSelected(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelected"], AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelectedSeparator"]);
        }
        else
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelected"] = string.Empty;
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraSelectedSeparator"] = string.Empty;
        }

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSpeed"] == null)
        {
            // Defaults are stored as text, like every other value in this JSON, and are then read
            // back with AsFloat for the slider.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSpeed"] = "1.0";
        }
        m_kAnimSpeedSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["AnimSpeed"].AsFloat);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["InitOffset"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["InitOffset"] = "0.0";
        }
        m_kInitOffsetSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["InitOffset"].AsFloat);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FOV"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FOV"] = string.Empty + 25.0f;
        }
        m_kFOVSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["FOV"].AsFloat);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"] = "false";
        }
        bool bIsModelAround = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAround"].AsBool;
        // If the stored flag differs from the toggle, setting isOn fires onOptionModelAround. That
        // handler rewrites the key, calls AE3DAxis and saves before this method continues.
        m_kOptionModelAround.isOn = bIsModelAround;

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAttached"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAttached"] = "false";
        }
        bool bIsModelAttached = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["IsModelAttached"].AsBool;
        m_kOptionModelAttached.isOn = bIsModelAttached;

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraInitPos"] == null)
        {
            // Written with three decimals, the same format Update uses when it saves a position
            // from AE3DAxis. The value must have at least three comma-separated invariant-culture
            // floats, or the parse below throws.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraInitPos"] = "0.000,0.000,0.000";
        }
        string strCameraInitPos = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraInitPos"];
        string[] vCameraInitPos = strCameraInitPos.Split(',');
        AE3DAxis.Set3DAxisForCameraActive(true, new Vector3(float.Parse(vCameraInitPos[0], CultureInfo.InvariantCulture), float.Parse(vCameraInitPos[1], CultureInfo.InvariantCulture), float.Parse(vCameraInitPos[2], CultureInfo.InvariantCulture)), bIsModelAround);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitPos"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitPos"] = "0.0,0.0,0.0";
        }
        string strCameraOffsetTransformInitPos = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitPos"];

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitRot"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitRot"] = "0.0,270.0,0.0";
        }
        string strCameraOffsetTransformInitRot = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformInitRot"];

        // Labels are filled from the stored strings as they are, without parsing. Only the store
        // button's load path parses them.
        UpdateStoreOffsetTransformButton(0, strCameraOffsetTransformInitPos, strCameraOffsetTransformInitRot);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndPos"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndPos"] = "0.0,0.0,0.0";
        }
        string strCameraOffsetTransformEndPos = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndPos"];

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndRot"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndRot"] = "0.0,270.0,0.0";
        }
        string strCameraOffsetTransformEndRot = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformEndRot"];

        UpdateStoreOffsetTransformButton(1, strCameraOffsetTransformEndPos, strCameraOffsetTransformEndRot);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformStartTime"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformStartTime"] = "0.0";
        }
        // The slider is configured with a range of 0 to 1 in Initialise, matching the "0.0"
        // default.
        m_kCameraOffsetStartSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraOffsetTransformStartTime"].AsFloat);

        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraLookAt"] == null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraLookAt"] = "Anim";
        }
        // A value other than the four known modes leaves every toggle as it was. The value is
        // still saved unchanged at the end.
        string strCameraLookAt = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraLookAt"];
        if (strCameraLookAt == "Anim")
        {
            m_kOptionLookAtSelf.interactable = false;
            m_kOptionLookAtTarget.interactable = false;
            m_kOptionLookAtAverageTargets.interactable = false;

            // The look-at toggles are cleared before RotateAnim is ticked. Ticking RotateAnim
            // fires onOptionRotateAnim(true) if it was off, and that handler sets the same state
            // and stores "Anim".
            m_kOptionLookAtSelf.isOn = false;
            m_kOptionLookAtTarget.isOn = false;
            m_kOptionLookAtAverageTargets.isOn = false;

            m_kOptionRotateAnim.isOn = true;
        }
        else if (strCameraLookAt == "AtSelf")
        {
            // RotateAnim is cleared first. If it was on, its handler writes "AtTarget" and ticks
            // the target toggle; the assignments below then tick the self toggle, whose handler
            // writes "AtSelf" back.
            m_kOptionRotateAnim.isOn = false;

            m_kOptionLookAtSelf.interactable = false;
            m_kOptionLookAtTarget.interactable = true;
            m_kOptionLookAtAverageTargets.interactable = true;

            m_kOptionLookAtSelf.isOn = true;
            m_kOptionLookAtTarget.isOn = false;
            m_kOptionLookAtAverageTargets.isOn = false;
        }
        else if (strCameraLookAt == "AtTarget")
        {
            m_kOptionRotateAnim.isOn = false;

            m_kOptionLookAtSelf.interactable = true;
            m_kOptionLookAtTarget.interactable = false;
            m_kOptionLookAtAverageTargets.interactable = true;

            m_kOptionLookAtSelf.isOn = false;
            m_kOptionLookAtTarget.isOn = true;
            m_kOptionLookAtAverageTargets.isOn = false;
        }
        else if (strCameraLookAt == "AtAverageTargets")
        {
            // The same ordering applies here: any "AtTarget" written by onOptionRotateAnim(false)
            // is replaced when the average toggle turns on and its handler stores
            // "AtAverageTargets".
            m_kOptionRotateAnim.isOn = false;

            m_kOptionLookAtSelf.interactable = true;
            m_kOptionLookAtTarget.interactable = true;
            m_kOptionLookAtAverageTargets.interactable = false;

            m_kOptionLookAtSelf.isOn = false;
            m_kOptionLookAtTarget.isOn = false;
            m_kOptionLookAtAverageTargets.isOn = true;
        }

        // A single save here persists every default added above, along with any writes made by
        // handlers that fired along the way.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
        AEEditorManager.SharedInstance.SaveActionsData();
    }

    /// <summary>
    /// Each control is looked up and bound only while its field is null, so repeated calls from
    /// Awake and PrepareAEEffect don't bind a control twice. The child paths must exist under this
    /// object, or GetComponent is called on a null Transform.
    /// </summary>
    public void Initialise()
    {
        // Duration
        if (m_kEffectDurationSlider == null)
        {
            Transform kChildTransform = transform.Find("Panel/EffectDuration");
            m_kEffectDurationSlider = kChildTransform.GetComponent<AESliderWithLabelAndIFLogic>();
            // The arguments set the slider's range and starting value. For AnimSpeed, InitOffset
            // and FOV, the third value matches the default PrepareAEEffect writes for that key
            // (1.0, 0.0 and 25).
            m_kEffectDurationSlider.SetSliderConfig(0.00625f, 1.0f, 0.05f);

            m_kEffectDurationListener = new EffectDurationListener(this);
            m_kEffectDurationSlider.SetListener(m_kEffectDurationListener);
        }

        // Anim Speed
        if (m_kAnimSpeedSlider == null)
        {
            Transform kChildTransform = transform.Find("Panel/AnimSpeed");
            m_kAnimSpeedSlider = kChildTransform.GetComponent<AESliderWithLabelAndIFLogic>();
            m_kAnimSpeedSlider.SetSliderConfig(0.25f, 3.0f, 1.0f);

            m_kAnimSpeedListener = new AnimSpeedListener();
            m_kAnimSpeedSlider.SetListener(m_kAnimSpeedListener);
        }

        // Init Offset
        if (m_kInitOffsetSlider == null)
        {
            Transform kChildTransform = transform.Find("Panel/InitOffset");
            m_kInitOffsetSlider = kChildTransform.GetComponent<AESliderWithLabelAndIFLogic>();
            m_kInitOffsetSlider.SetSliderConfig(0.0f, 1.0f, 0.0f);

            m_kInitOffsetListener = new InitOffsetListener();
            m_kInitOffsetSlider.SetListener(m_kInitOffsetListener);
        }

        // FOV
        if (m_kFOVSlider == null)
        {
            Transform kChildTransform = transform.Find("Panel/CameraFOV");
            m_kFOVSlider = kChildTransform.GetComponent<AESliderWithLabelAndIFLogic>();
            m_kFOVSlider.SetSliderConfig(15.0f, 75.0f, 25.0f);

            m_kFOVListener = new FOVListener();
            m_kFOVSlider.SetListener(m_kFOVListener);
        }

        // OptionModelAround
        if (m_kOptionModelAround == null)
        {
            Transform kChildTransform = transform.Find("Panel/OptionModelAround");
            m_kOptionModelAround = kChildTransform.GetComponent<UnityEngine.UI.Toggle>();

            // Assigning a new ToggleEvent replaces the toggle's whole onValueChanged, so this
            // handler is the only listener, whatever was set up on the object before.
            UnityEngine.UI.Toggle.ToggleEvent kToggleEvent = new UnityEngine.UI.Toggle.ToggleEvent();
            kToggleEvent.AddListener(onOptionModelAround);
            m_kOptionModelAround.onValueChanged = kToggleEvent;
        }

        // OptionModelAttached
        if (m_kOptionModelAttached == null)
        {
            Transform kChildTransform = transform.Find("Panel/OptionModelAttached");
            m_kOptionModelAttached = kChildTransform.GetComponent<UnityEngine.UI.Toggle>();

            UnityEngine.UI.Toggle.ToggleEvent kToggleEvent = new UnityEngine.UI.Toggle.ToggleEvent();
            kToggleEvent.AddListener(onOptionModelAttached);
            m_kOptionModelAttached.onValueChanged = kToggleEvent;
        }

        // OptionRotateAnim
        if (m_kOptionRotateAnim == null)
        {
            Transform kChildTransform = transform.Find("Panel/OptionRotateAnim");
            m_kOptionRotateAnim = kChildTransform.GetComponent<UnityEngine.UI.Toggle>();

            UnityEngine.UI.Toggle.ToggleEvent kToggleEvent = new UnityEngine.UI.Toggle.ToggleEvent();
            kToggleEvent.AddListener(onOptionRotateAnim);
            m_kOptionRotateAnim.onValueChanged = kToggleEvent;
        }

        // OptionLookAtSelf
        if (m_kOptionLookAtSelf == null)
        {
            // The look-at toggles sit under children named OptionRotateTo*, not OptionLookAt*. The
            // paths must keep these names.
            Transform kChildTransform = transform.Find("Panel/OptionRotateToSelf");
            m_kOptionLookAtSelf = kChildTransform.GetComponent<UnityEngine.UI.Toggle>();

            UnityEngine.UI.Toggle.ToggleEvent kToggleEvent = new UnityEngine.UI.Toggle.ToggleEvent();
            kToggleEvent.AddListener(onOptionLookAtSelf);
            m_kOptionLookAtSelf.onValueChanged = kToggleEvent;
        }

        // OptionLookAtTarget
        if (m_kOptionLookAtTarget == null)
        {
            Transform kChildTransform = transform.Find("Panel/OptionRotateToTarget");
            m_kOptionLookAtTarget = kChildTransform.GetComponent<UnityEngine.UI.Toggle>();

            UnityEngine.UI.Toggle.ToggleEvent kToggleEvent = new UnityEngine.UI.Toggle.ToggleEvent();
            kToggleEvent.AddListener(onOptionLookAtTarget);
            m_kOptionLookAtTarget.onValueChanged = kToggleEvent;
        }

        // OptionLookAtAverageTargets
        if (m_kOptionLookAtAverageTargets == null)
        {
            Transform kChildTransform = transform.Find("Panel/OptionRotateToAverageTargets");
            m_kOptionLookAtAverageTargets = kChildTransform.GetComponent<UnityEngine.UI.Toggle>();

            UnityEngine.UI.Toggle.ToggleEvent kToggleEvent = new UnityEngine.UI.Toggle.ToggleEvent();
            kToggleEvent.AddListener(onOptionLookAtAverageTargets);
            m_kOptionLookAtAverageTargets.onValueChanged = kToggleEvent;
        }

        // Store Offset Transform Init button
        if (m_kStoreOffsetTransformInitButton == null)
        {
            Transform kChildTransform = transform.Find("Panel/CameraOffsetTransform/StoreInit");
            m_kStoreOffsetTransformInitButton = kChildTransform.GetComponent<UnityEngine.UI.Button>();

            // As with the toggles, a new ButtonClickedEvent replaces every existing click listener
            // with this handler.
            UnityEngine.UI.Button.ButtonClickedEvent kButtonClickedEvent = new UnityEngine.UI.Button.ButtonClickedEvent();
            kButtonClickedEvent.AddListener(onStoreOffsetTransformInitPressed);
            m_kStoreOffsetTransformInitButton.onClick = kButtonClickedEvent;
        }

        // Store Offset Transform End button
        if (m_kStoreOffsetTransformEndButton == null)
        {
            Transform kChildTransform = transform.Find("Panel/CameraOffsetTransform/StoreEnd");
            m_kStoreOffsetTransformEndButton = kChildTransform.GetComponent<UnityEngine.UI.Button>();

            UnityEngine.UI.Button.ButtonClickedEvent kButtonClickedEvent = new UnityEngine.UI.Button.ButtonClickedEvent();
            kButtonClickedEvent.AddListener(onStoreOffsetTransformEndPressed);
            m_kStoreOffsetTransformEndButton.onClick = kButtonClickedEvent;
        }

        // Store Offset Transform Init Label
        if (m_kStoreOffsetTransformLabelInit == null)
        {
            Transform kChildTransform = transform.Find("Panel/CameraOffsetTransform/StoreInit/Text");
            m_kStoreOffsetTransformLabelInit = kChildTransform.GetComponent<UnityEngine.UI.Text>();
        }

        // Store Offset Transform End Label
        if (m_kStoreOffsetTransformLabelEnd == null)
        {
            Transform kChildTransform = transform.Find("Panel/CameraOffsetTransform/StoreEnd/Text");
            m_kStoreOffsetTransformLabelEnd = kChildTransform.GetComponent<UnityEngine.UI.Text>();
        }

        // Camera Offset Start
        if (m_kCameraOffsetStartSlider == null)
        {
            Transform kChildTransform = transform.Find("Panel/CameraOffsetStart");
            m_kCameraOffsetStartSlider = kChildTransform.GetComponent<AESliderWithLabelAndIFLogic>();
            m_kCameraOffsetStartSlider.SetSliderConfig(0.0f, 1.0f, 0.0f);

            m_kCameraOffsetStartListener = new CameraOffsetStartListener();
            m_kCameraOffsetStartSlider.SetListener(m_kCameraOffsetStartListener);
        }

        // Camera Selected
        if (m_kCameraSelectedComboPicker == null)
        {
            Transform kChildTransform = transform.Find("Panel/CameraComboPicker");
            m_kCameraSelectedComboPicker = kChildTransform.GetComponent<AEComboPicker>();
            m_kCameraSelectedListener = new CameraSelectedListener(m_kCameraSelectedComboPicker);

            // The picker is initialised before the listener is attached, and the listener already
            // holds the picker reference it uses to resolve indices to items.
            m_kCameraSelectedComboPicker.Initialise();

            m_kCameraSelectedComboPicker.SetListener(m_kCameraSelectedListener);
        }

        // These run on every call, unlike the guarded lookups above, so a new Initialise discards
        // any pending duration reset.
        m_bNeedToResetDuration = false;
        m_kResetDurationTimer = new DeltaTimer(false);

        // The preview canvas and camera are found again by absolute paths on each call. If either
        // path is absent, Find returns null and the GetComponent call throws.
        m_kCameraPreviewBorder = GameObject.Find("/UI/AECameraMiniViewer/Canvas").GetComponent<Canvas>();
        m_kCameraPreview = GameObject.Find("/Scene Cameras/Scene Camera/Scene Camera All Mini").GetComponent<Camera>();       
    }

    /// <summary>
    /// Binds the controls as soon as the component wakes, before PrepareAEEffect loads any event
    /// values into them.
    /// </summary>
    void Awake()
    {
        Initialise();
    }

    /// <summary>
    /// Switches off the preview border, the preview camera and every camera found by
    /// GetComponentsInChildren, which includes the preview camera itself, so the mini view does not
    /// stay visible once the panel is gone.
    /// </summary>
    void OnDestroy()
    {
        if (m_kCameraPreviewBorder != null)
        {
            m_kCameraPreviewBorder.enabled = false;
        }

        if (m_kCameraPreview != null)
        {
            m_kCameraPreview.enabled = false;

            Camera[] vCameras = m_kCameraPreview.transform.GetComponentsInChildren<Camera>();
            for (int v = 0; v < vCameras.Length; ++v)
            {
                vCameras[v].enabled = false;
            }
        }
    }

    /// <summary>
    /// Runs each frame. The preview shows only when the active camera type is not cinematic, and
    /// then it copies the cinematic camera's world pose.
    /// </summary>
    void Update()
    {
        if (AECameraManager.SharedInstance.m_eCurrentCameraType == AECameraManager.ECameraType.E_CAMERA_CINEMATIC)
        {
            m_kCameraPreviewBorder.enabled = false;
            m_kCameraPreview.enabled = false;
            Camera[] vCameras = m_kCameraPreview.transform.GetComponentsInChildren<Camera>();
            for (int v = 0; v < vCameras.Length; ++v)
            {
                vCameras[v].enabled = false;
            }
        }
        else
        {
            m_kCameraPreviewBorder.enabled = true;
            m_kCameraPreview.enabled = true;
            Camera[] vCameras = m_kCameraPreview.transform.GetComponentsInChildren<Camera>();
            for (int v = 0; v < vCameras.Length; ++v)
            {
                vCameras[v].enabled = true;
            }

            // World position and rotation are copied every frame, so the preview matches the
            // cinematic camera without being parented to it.
            m_kCameraPreview.transform.position = AECameraManager.SharedInstance.m_kCinematicCamera.transform.position;
            m_kCameraPreview.transform.rotation = AECameraManager.SharedInstance.m_kCinematicCamera.transform.rotation;
        }

        // Update 3DAxis position
        if (AE3DAxis.s_b3DAxisHasChanged == true)
        {
            // Example: a global position of (1.5, 0, -2) is saved as "1.500,0.000,-2.000", the
            // format PrepareAEEffect parses back for CameraInitPos.
            string strCameraInitPos = string.Empty;
            strCameraInitPos += AE3DAxis.s_kGlobalPosition.x.ToString("F3", CultureInfo.InvariantCulture) + ",";
            strCameraInitPos += AE3DAxis.s_kGlobalPosition.y.ToString("F3", CultureInfo.InvariantCulture) + ",";
            strCameraInitPos += AE3DAxis.s_kGlobalPosition.z.ToString("F3", CultureInfo.InvariantCulture);
            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData["CameraInitPos"] = strCameraInitPos;

            AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kAssignedActionsDataEvent.m_strAEEffectJSONData = AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_kEventJSONData.ToString();
            AEEditorManager.SharedInstance.SaveActionsData();

            // Clearing the flag after saving means each reported change is written once, not on
            // every frame.
            AE3DAxis.s_b3DAxisHasChanged = false;
        }

        // The slider is set back only when a change was refused and the timer started in
        // EffectDurationListener has finished. It takes the stored m_fDurationTime, which the
        // refused change left unchanged.
        if (m_bNeedToResetDuration == true && m_kResetDurationTimer.IsFinished() == true)
        {
            m_kEffectDurationSlider.SetCurrentValue(AEEditorManager.SharedInstance.m_kCurrentlyEditingTimeLineEvent.m_fDurationTime);
            m_bNeedToResetDuration = false;
        }
    }
}
