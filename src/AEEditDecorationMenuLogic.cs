/*
 * Drives the panel for creating or editing one decoration on the model being edited, keeping a
 * live preview decoration in step with the panel. Two combo pickers supply the visuals and
 * behaviour names. A toggle switches between attaching to a skeleton bone and a free pivot. Up to
 * eight parameter rows mirror the behaviour's JSON parameter spec. Picker, toggle, bone and gizmo
 * changes feed CheckCurrentDecorationChanges, which compares current against previous fields to
 * decide whether to rebuild, reparent or rewrite the preview. DoubleCheckShowing prepares a blank
 * new decoration and SetCurrentDecorationEditingIdx loads a stored one; Save writes into the
 * editor manager's decoration list, then Save, Back and Cancel all call ReturnUI, which removes
 * the preview and hands control back to the model decorations menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Globalization;
using SimpleJSON;

public class AEEditDecorationMenuLogic : MonoBehaviour {
    public readonly string[] c_strDecorationFolders = { "Assets/Resources/Decorations/"};
    public readonly string[] c_strDecorationBehavioursFolders = { "Assets/Scripts/Game/ActionsEditor/Decorations/"};

    /// <summary>
    /// Listeners are created in Initialise and registered on their pickers; the fields keep them
    /// alongside the pickers they serve.
    /// </summary>
    DecorationVisualsSelectedListener m_kDecorationVisualsSelectedListener;
    DecorationeBehaviourSelectedListener m_kDecorationBehaviourSelectedListener;
    /// <summary>
    /// Holds one listener per parameter row; the listener at index i forwards slider changes of row
    /// i to ChangeParamValues(i, value).
    /// </summary>
    ParamPercentageListener[] m_kDamagePercentageListener;
    /// <summary>
    /// Number of rows named Param1 to Param8 under CanvasDecorationEdition/Panel; it sizes both
    /// m_kParamsGO and the listener array.
    /// </summary>
    const int c_iTotalParams = 8;

    //attached necessary components
    AEComboPicker                               m_kDecorationVisualsSelectedComboPicker;        
    AEComboPicker                               m_kDecorationBehaviourSelectedComboPicker;   
    Toggle                                      m_kOptionBonesAttached;

    //Logic variables
    bool                                        m_bBoneAttached;
    /// <summary>
    /// Each current/previous pair is compared in CheckCurrentDecorationChanges, and a previous
    /// value is updated only when its rebuild or placement runs, so clearing a previous value
    /// forces that step on the next check.
    /// </summary>
    string                                      m_strCurrentSelectedBone;
    string                                      m_strPreviousSelectedBone;

    /// <summary>
    /// -1 means Save appends a new DecorationData; any other value indexes m_kCharacterDecorations,
    /// and that entry is overwritten in place.
    /// </summary>
    int                                         m_iCurrentDecorationEditingIdx;
    string                                      m_strCurrentDecorationVisualsName;
    string                                      m_strPreviousDecorationVisualsName;
    string                                      m_strCurrentDecorationBehaviour;
    string                                      m_strPreviousDecorationBehaviour;
    /// <summary>
    /// Prefix joined to the visuals name to form the resource path passed to AddDecoration, e.g.
    /// path "Decorations/" and name "Hat" give "Decorations/Hat".
    /// </summary>
    string                                      m_strCurrentDecorationPath;
    /// <summary>
    /// Pivot as "x,y,z" text, written into the behaviour's JSON under "Pivot Position" on every
    /// check that has both names set.
    /// </summary>
    string                                      m_strCurrentDecorationPosition;
    bool                                        m_bCurrentDecorationFromModel;
    /// <summary>
    /// Raised while a stored decoration is loaded so that slider callbacks fired by SetCurrentValue
    /// do not write values back through ChangeParamValues.
    /// </summary>
    public bool                                 m_bOnLoadingDecoration;

    /// <summary>
    /// Preview instance owned by this menu: it is replaced on each rebuild and removed and nulled
    /// in ReturnUI, so only data copied out in onPressedSaveButton survives leaving the menu.
    /// </summary>
    AEDecorationsController.AEDecoration        m_kCurrentEditingDecoration;
    GameObject[]                                m_kParamsGO;

    /// <summary>
    /// Toggle callback. It does nothing unless an AEModelSkeleton sits on the model or its
    /// children. Turning it off clears the bone so the decoration returns under "Model". Turning it
    /// on reuses the remembered bone, or else picks the root node of the root skeleton or of the
    /// first child skeleton (prefixed with its relative path), and publishes the choice through the
    /// static AEModelSkeleton.s_strCurrentSelectedBone that Update polls.
    /// </summary>
    public void onOptionBonesAttached(bool bSelected)
    {
        AEModelSkeleton AESkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
        AEModelSkeleton[] AESkeletons = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponentsInChildren<AEModelSkeleton>();
        if (AESkeleton || (AESkeletons != null && AESkeletons.Length > 0))
        {
            if (AESkeleton != null)
            {
                AESkeleton.SetVisible(bSelected);
            }

            if (AESkeletons != null)
            {
                for (int i = 0; i < AESkeletons.Length; ++i)
                {
                    AESkeletons[i].SetVisible(bSelected);
                }
            }

            m_bBoneAttached = bSelected;
            if (!bSelected)
            {
                m_strCurrentSelectedBone = string.Empty;
                // The two branches pass different flag triples to Set3DAxisActive, switching the
                // gizmo between free-pivot editing and bone-attached editing.
                AE3DAxis.Set3DAxisActive(true, AE3DAxis.s_kGlobalPosition, true, false, false, Vector3.zero);
            }
            else
            {
                if (m_strCurrentSelectedBone.Length == 0)
                {
                    if (AESkeleton != null)
                    {
                        AEModelSkeleton.s_strCurrentSelectedBone = AESkeleton.GetRootNodeName();
                    }
                    else if (AESkeletons != null && AESkeletons.Length > 0)
                    {
                        AEModelSkeleton.s_strCurrentSelectedBone = AESkeletons[0].m_strRelativeSkeletonPath + AESkeletons[0].GetRootNodeName();
                    }
                    m_strCurrentSelectedBone = AEModelSkeleton.s_strCurrentSelectedBone;
                }
                else
                {
                    AEModelSkeleton.s_strCurrentSelectedBone = m_strCurrentSelectedBone;
                }
                AE3DAxis.Set3DAxisActive(true, AE3DAxis.s_kGlobalPosition, false, true, false, Vector3.zero);
            }
            // Reparents the preview to the new bone, or back under "Model" when the bone was
            // cleared.
            CheckCurrentDecorationChanges(false);
        }
    }

    /// <summary>
    /// Hides this menu's canvases and their GUI colliders, shows the model decorations menu and
    /// lets its own logic refresh, then discards the preview and resets the bone state.
    /// </summary>
    public void ReturnUI()
    {
        GameObject uiAEEditDecorationMenu = GameObject.Find("UI/AEEditDecorationMenu");
        if (uiAEEditDecorationMenu)
        {
            Canvas[] canvases = uiAEEditDecorationMenu.transform.GetComponentsInChildren<Canvas>();
            for (int i = 0; i < canvases.Length; ++i)
            {
                AEEditorManager.SetGUICollidersEnable(canvases[i], false);
                canvases[i].enabled = false;
            }
        }

        uiAEEditDecorationMenu = GameObject.Find("UI/AEEditModelDecorationsMenu");
        if (uiAEEditDecorationMenu)
        {
            Canvas[] canvases = uiAEEditDecorationMenu.transform.GetComponentsInChildren<Canvas>();
            for (int i = 0; i < canvases.Length; ++i)
            {
                AEEditorManager.SetGUICollidersEnable(canvases[i], true);
                canvases[i].enabled = true;
            }
            AEEditModelDecorationsMenuLogic MenuLogic = uiAEEditDecorationMenu.GetComponent<AEEditModelDecorationsMenuLogic>();
            if (MenuLogic != null)
            {
                MenuLogic.DoubleCheckShowing();
            }
           
        }

        AEDecorationsController pDecorationController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
        if (pDecorationController != null && m_kCurrentEditingDecoration != null)
        {
            // Removing the preview here means unsaved edits vanish; saved edits already live in
            // the DecorationData list.
            pDecorationController.RemoveDecoration(m_kCurrentEditingDecoration);
            m_kCurrentEditingDecoration = null;
        }

        m_iCurrentDecorationEditingIdx = -1;
        m_strCurrentSelectedBone = string.Empty;
        m_bBoneAttached = false;
        if (m_kOptionBonesAttached != null)
        {
            // Setting isOn fires onOptionBonesAttached when the value changes; the preview is
            // already null here, so the check it runs places nothing.
            m_kOptionBonesAttached.isOn = false;
        }
        AEModelSkeleton pModelSkeleton = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEModelSkeleton>();
        if (pModelSkeleton)
        {
            pModelSkeleton.SetVisible(false);
        }

        AE3DAxis.Set3DAxisActive(false, AE3DAxis.s_kGlobalPosition, true, false, false, Vector3.zero);
        // Leaving the edit-decoration state makes Update stop polling the bone and gizmo.
        AEEditorManager.s_eEditorState = AEEditorManager.EEditorState.E_EDITOR_STATE_EDIT_MODEL_DECORATIONS;
    }

    /// <summary>
    /// Works out three needs from the current fields. Nothing is rebuilt, placed or saved until
    /// both the visuals and behaviour names are non-empty. Example: picking visuals "Hat" with no
    /// behaviour leaves Save disabled; then picking behaviour "Spin" differs from the previous
    /// values, so the preview is rebuilt, placed and its pivot written; later changing only the
    /// bone triggers placement alone, and a gizmo move triggers only the pivot write.
    /// </summary>
    public void CheckCurrentDecorationChanges(bool bForceRecreation = false)
    {
        // Builds the row array if Initialise has not yet done so; rows built here get no slider
        // listeners.
        if (m_kParamsGO == null)
        {
            m_kParamsGO = new GameObject[c_iTotalParams];
            for (int i = 0; i < c_iTotalParams; ++i)
            {
                m_kParamsGO[i] = transform.Find("CanvasDecorationEdition/Panel/Param" + (i + 1)).gameObject;
                SetParamEnable(i, string.Empty, false);
            }
        }

        bool requiresSaving = false;
        bool requiresDecorationChange = false;
        bool requiresDecorationPlacement = false;
        if (m_strCurrentDecorationVisualsName.Length > 0 && m_strCurrentDecorationBehaviour.Length > 0)
        {
            if (m_strCurrentDecorationVisualsName != m_strPreviousDecorationVisualsName || m_strCurrentDecorationBehaviour != m_strPreviousDecorationBehaviour)
            {
                requiresDecorationChange = true;
            }
            if (m_strCurrentSelectedBone != m_strPreviousSelectedBone)
            {
                requiresDecorationPlacement = true;
            }
            requiresSaving = true;
        }

        // bForceRecreation rebuilds the preview even when the names match their previous values.
        if (requiresDecorationChange || bForceRecreation)
        {
            // Previous names are stored before UpdateParams runs, because UpdateParams calls this
            // method again and the nested call must not rebuild a second time.
            m_strPreviousDecorationVisualsName = m_strCurrentDecorationVisualsName;
            m_strPreviousDecorationBehaviour = m_strCurrentDecorationBehaviour;
            requiresDecorationPlacement = true;

            AEDecorationsController pDecorationController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
            if (pDecorationController != null)
            {
                if (m_kCurrentEditingDecoration != null)
                {
                    pDecorationController.RemoveDecoration(m_kCurrentEditingDecoration);
                }
                string fullPath = m_strCurrentDecorationPath + m_strCurrentDecorationVisualsName;
                // The new preview starts with an empty JSON object; UpdateParams then lays out the
                // rows from the behaviour's parameter spec.
                m_kCurrentEditingDecoration = pDecorationController.AddDecoration(AEEditorManager.SharedInstance.m_kCurrentlyEditingModel, fullPath, m_strCurrentDecorationBehaviour, "{}", string.Empty);
                UpdateParams();
            }
        }

        if (requiresDecorationPlacement && m_kCurrentEditingDecoration != null)
        {
            // Previous bone is recorded before the lookup, so a bone path that is not found is not
            // retried until the selection changes.
            m_strPreviousSelectedBone = m_strCurrentSelectedBone;
            if (m_strCurrentSelectedBone.Length > 0)
            {
                // Bone names are paths resolved under the model's "Model" child; when either
                // lookup fails the decoration keeps its current parent.
                Transform ModelTransform = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.Find("Model");
                if (ModelTransform)
                {
                    Transform parentDecorationBone = ModelTransform.Find(m_strCurrentSelectedBone);
                    if (parentDecorationBone)
                    {
                        m_kCurrentEditingDecoration.m_kDecorationGO.transform.parent = parentDecorationBone;
                        // Resetting local position, rotation and scale puts the decoration exactly
                        // at the bone's origin with the bone's orientation and scale.
                        m_kCurrentEditingDecoration.m_kDecorationGO.transform.localPosition = Vector3.zero;
                        m_kCurrentEditingDecoration.m_kDecorationGO.transform.localRotation = Quaternion.identity;
                        m_kCurrentEditingDecoration.m_kDecorationGO.transform.localScale = Vector3.one;
                    }
                }
            }
            else
            {
                // With no bone the decoration is parented under the "Model" child of its own
                // parent object instead.
                m_kCurrentEditingDecoration.m_kDecorationGO.transform.parent = m_kCurrentEditingDecoration.m_kDecorationParentGO.transform.Find("Model");
                m_kCurrentEditingDecoration.m_kDecorationGO.transform.localPosition = Vector3.zero;
                m_kCurrentEditingDecoration.m_kDecorationGO.transform.localRotation = Quaternion.identity;
                m_kCurrentEditingDecoration.m_kDecorationGO.transform.localScale = Vector3.one;
            }
        }

        if (requiresSaving && m_kCurrentEditingDecoration != null)
        {
            // The pivot is written into the behaviour's JSON data object and ConfigureInternals is
            // called after the write.
            JSONClass kObj = (JSONClass)m_kCurrentEditingDecoration.m_pDecorationBehaviour.GetJSONData();
            kObj["Pivot Position"] = m_strCurrentDecorationPosition;
            m_kCurrentEditingDecoration.m_pDecorationBehaviour.ConfigureInternals();
        }

        //Fill the button saving
        GameObject uiLevelMenu = GameObject.Find("UI/AEEditDecorationMenu");
        // Save is interactable exactly when both the visuals and behaviour names are set.
        if (uiLevelMenu != null)
        {
            Transform SaveButton = uiLevelMenu.transform.Find("CanvasDecorationEdition/Panel/SaveButton");
            if (SaveButton)
            {
                Button ButtonSave = SaveButton.GetComponent<Button>();
                if (ButtonSave)
                {
                    if (requiresSaving)
                    {
                        ButtonSave.interactable = true;
                    }
                    else
                    {
                        ButtonSave.interactable = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called by the visuals picker listener; the path comes from the picked item's data string.
    /// </summary>
    public void ChangeCurrentDecorationVisuals(string strVisualsName, string strVisualsPath, bool bFromModel)
    {
        m_strCurrentDecorationVisualsName = strVisualsName;
        m_strCurrentDecorationPath = strVisualsPath;
        m_bCurrentDecorationFromModel = bFromModel;
        CheckCurrentDecorationChanges();
    }

    /// <summary>
    /// Called by the behaviour picker listener with the picked item's name.
    /// </summary>
    public void ChangeCurrentDecorationBehaviour(string strBehaviour)
    {
        m_strCurrentDecorationBehaviour = strBehaviour;
        CheckCurrentDecorationChanges();
    }

    //Params stuff
    public void ChangeParamValues(int iParamIdx, float fValue)
    {
        JSONClass kObj = (JSONClass)m_kCurrentEditingDecoration.m_pDecorationBehaviour.GetJSONData();

        Text labelParam = m_kParamsGO[iParamIdx].transform.Find("Label").GetComponent<Text>();
        kObj[labelParam.text] = string.Empty + fValue;

        m_kCurrentEditingDecoration.m_pDecorationBehaviour.ConfigureInternals();
    }

    public void onPressedBackButton()
    {
        ReturnUI();
    }

    /// <summary>
    /// Copies the current fields and the behaviour's JSON data, including the pivot and parameter
    /// values, into a DecorationData. With index -1 a new entry is appended; otherwise the existing
    /// list entry is updated through its reference. The actions data is then saved and the menu
    /// closes.
    /// </summary>
    public void onPressedSaveButton()
    {
        JSONClass kObj = (JSONClass)m_kCurrentEditingDecoration.m_pDecorationBehaviour.GetJSONData();

        DecorationData pDecorationData = null;
        if (m_iCurrentDecorationEditingIdx == -1)
        {
            pDecorationData = new DecorationData();
        }
        else
        {
            pDecorationData = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterDecorations[m_iCurrentDecorationEditingIdx];
        }
        pDecorationData.m_strDecorationVisualsName = m_strCurrentDecorationVisualsName;
		pDecorationData.m_strDecorationBehaviour = m_strCurrentDecorationBehaviour;
		pDecorationData.m_strDecorationPath = m_strCurrentDecorationPath;
        pDecorationData.m_strDecorationBoneAttached = m_strCurrentSelectedBone;
        pDecorationData.m_strDecorationJSONData = kObj.ToString();

        if (m_iCurrentDecorationEditingIdx == -1)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterDecorations.Add(pDecorationData);
        }

        AEEditorManager.SharedInstance.SaveActionsData(false);
        ReturnUI();
    }

    public void onPressedCancelButton()
    {
        ReturnUI();
    }

    //Some helpers
    public void UpdateParams()
    {
        for (int i = 0; i < c_iTotalParams; ++i)
        {
            SetParamEnable(i, string.Empty, false);
        }

        if (m_kParamsGO != null)
        {
            /*
            PARAM STRUCTURE:
            {"Param Name":"DefaultVal,minVal,maxVal,bFloating"}

            Examples: 
            Unique param (1-8): 199.0,0.00,1000.0,True
            */

            JSONClass kObj = (JSONClass)m_kCurrentEditingDecoration.m_pDecorationBehaviour.GetJSONParams();
            ArrayList kKeys = kObj.GetKeys();
            for (int i = 0; i < kKeys.Count; ++i)
            {
                string tmpKey = kKeys[i].ToString();
                string tmpValue = (string)kObj[tmpKey];
                // Strips "Param " wherever it occurs, e.g. key "Param Speed" gives label "Speed",
                // which later serves as the JSON data key.
                tmpKey = tmpKey.Replace("Param ", string.Empty);
                //recover params

                string[] strValues = tmpValue.Split(',');
                // Each param value is "Default,Min,Max,bFloating", e.g. "199.0,0.00,1000.0,True".
                // Fewer than four comma parts throws here.
                float fDefaultValue = float.Parse(strValues[0], System.Globalization.CultureInfo.InvariantCulture);
                float fMinValue = float.Parse(strValues[1], System.Globalization.CultureInfo.InvariantCulture);
                float fMaxValue = float.Parse(strValues[2], System.Globalization.CultureInfo.InvariantCulture);
                bool bIsFloating = bool.Parse(strValues[3]);


                AESliderWithLabelAndIFLogic SliderLogic = m_kParamsGO[i].transform.GetComponent<AESliderWithLabelAndIFLogic>();
                Text labelParam = m_kParamsGO[i].transform.Find("Label").GetComponent<Text>();
                InputField inputParam = m_kParamsGO[i].transform.Find("InputField").GetComponent<InputField>();
                Slider sliderParam = m_kParamsGO[i].transform.Find("Slider").GetComponent<Slider>();

                if (SliderLogic && labelParam && inputParam && sliderParam)
                {
                    labelParam.text = tmpKey;
                    inputParam.interactable = true;
                    sliderParam.interactable = true;
                    SliderLogic.SetSliderConfig(fDefaultValue, fMinValue, fMaxValue, bIsFloating);
                }
                // The row is shown even if one of its components is missing, in which case its
                // label and slider keep their old state.
                m_kParamsGO[i].SetActive(true);
            }
        }
        // When called from a rebuild this is a nested check; previous names already match, so it
        // only places and saves.
        CheckCurrentDecorationChanges(false);
    }

    /// <summary>
    /// Joins the label and input text of each active row between braces, e.g. one row "Speed" with
    /// input "2" gives {"Speed"="2"}; with no rows the result is {}.
    /// </summary>
    public string ComposeJSONParams()
    {
        string strParamsJSON = "{";

        if (m_kParamsGO != null)
        {
            for (int i = 0; i < m_kParamsGO.Length; ++i)
            {
                if (m_kParamsGO[i].activeInHierarchy)
                {
                    Text labelParam = m_kParamsGO[i].transform.Find("Label").GetComponent<Text>();
                    InputField inputParam = m_kParamsGO[i].transform.Find("InputField").GetComponent<InputField>();

                    if (labelParam && inputParam)
                    {
                        strParamsJSON += "\"" + labelParam.text + "\"=\"" + inputParam.text + "\"";
                    }
                }
            }
        }
        strParamsJSON += "}";
        return strParamsJSON;
    }

    /// <summary>
    /// Sets one row's label, enables or disables its input and slider, and shows or hides the row;
    /// an index at or past the array length is ignored.
    /// </summary>
    public void SetParamEnable(int iIdx, string strParamName, bool bEnabled)
    {
        if (m_kParamsGO != null && iIdx < m_kParamsGO.Length)
        {
            Text labelParam = m_kParamsGO[iIdx].transform.Find("Label").GetComponent<Text>();
            if (labelParam)
            {
                labelParam.text = strParamName;
            }

            InputField inputParam = m_kParamsGO[iIdx].transform.Find("InputField").GetComponent<InputField>();
            if (inputParam)
            {
                inputParam.interactable = bEnabled;
            }

            Slider sliderParam = m_kParamsGO[iIdx].transform.Find("Slider").GetComponent<Slider>();
            if (sliderParam)
            {
                sliderParam.interactable = bEnabled;
            }

            m_kParamsGO[iIdx].SetActive(bEnabled);
        }
    }

    /// <summary>
    /// Loads entry iIdx for editing. Clearing the previous fields forces the next check to rebuild
    /// and place the preview. Current fields are assigned before the toggle is set, because setting
    /// isOn can run onOptionBonesAttached, whose nested check sees these names and may already
    /// build the preview.
    /// </summary>
    public void SetCurrentDecorationEditingIdx(int iIdx)
    {
        m_bOnLoadingDecoration = true;
        m_iCurrentDecorationEditingIdx = iIdx;
        DecorationData pDecorationData = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterDecorations[m_iCurrentDecorationEditingIdx];

        m_strPreviousDecorationVisualsName = string.Empty;
        m_strPreviousDecorationBehaviour = string.Empty;
        m_strPreviousSelectedBone = string.Empty;

        m_strCurrentDecorationVisualsName = pDecorationData.m_strDecorationVisualsName;
        m_strCurrentDecorationBehaviour = pDecorationData.m_strDecorationBehaviour;
        m_strCurrentDecorationPath = pDecorationData.m_strDecorationPath;
        m_strCurrentSelectedBone = pDecorationData.m_strDecorationBoneAttached;

        if (m_strCurrentSelectedBone.Length > 0)
        {
            if (m_kOptionBonesAttached != null)
            {
                m_kOptionBonesAttached.isOn = true;
            }
            m_bBoneAttached = true;
        }
        else
        {
            if (m_kOptionBonesAttached != null)
            {
                m_kOptionBonesAttached.isOn = false;
            }
            m_bBoneAttached = false;
        }

        if (m_kDecorationVisualsSelectedComboPicker != null)
        {
            // Shows the stored names in the pickers; the empty second argument is passed as is.
            m_kDecorationVisualsSelectedComboPicker.SetCurrentSelected(m_strCurrentDecorationVisualsName, string.Empty);
        }

        if (m_kDecorationBehaviourSelectedComboPicker != null)
        {
            m_kDecorationBehaviourSelectedComboPicker.SetCurrentSelected(m_strCurrentDecorationBehaviour, string.Empty);
        }

        // Builds the preview with empty data, then SetDecorationBehaviour replaces it with the
        // stored JSON so the stored values take effect.
        CheckCurrentDecorationChanges();
        m_kCurrentEditingDecoration.SetDecorationBehaviour(m_strCurrentDecorationBehaviour, pDecorationData.m_strDecorationJSONData);

        if (m_kParamsGO != null)
        {
            JSONClass kObj = (JSONClass)m_kCurrentEditingDecoration.m_pDecorationBehaviour.GetJSONData();

            // Without a "Pivot Position" key the current position string keeps whatever value it
            // held before.
            if (kObj.ContainsKey("Pivot Position"))
            {
                m_strCurrentDecorationPosition = (string)kObj["Pivot Position"];
                string[] strValues = m_strCurrentDecorationPosition.Split(',');
                // Parsing with the invariant culture matches the F3 invariant formatting in
                // Update, e.g. "0.500,1.000,-2.000" restores (0.5, 1, -2).
                AE3DAxis.s_kGlobalPosition.x = float.Parse(strValues[0], CultureInfo.InvariantCulture);
                AE3DAxis.s_kGlobalPosition.y = float.Parse(strValues[1], CultureInfo.InvariantCulture);
                AE3DAxis.s_kGlobalPosition.z = float.Parse(strValues[2], CultureInfo.InvariantCulture);
            }

            for (int i = 0; i < m_kParamsGO.Length; ++i)
            {
                if (m_kParamsGO[i].activeInHierarchy)
                {
                    Text labelParam = m_kParamsGO[i].transform.Find("Label").GetComponent<Text>();
                    AESliderWithLabelAndIFLogic SliderLogic = m_kParamsGO[i].transform.GetComponent<AESliderWithLabelAndIFLogic>();
                    if (SliderLogic)
                    {
                        // Each visible row's label is the JSON key for its stored value.
                        SliderLogic.SetCurrentValue(kObj[labelParam.text].AsFloat);
                    }
                }
            }
        }

        // Clearing the flag stops Update from treating the restored pivot as a user move on the
        // next frame.
        AE3DAxis.s_b3DAxisHasChanged = false;
        m_bOnLoadingDecoration = false;
    }

    /// <summary>
    /// Resets to a blank new decoration: index -1, no bone, gizmo at the origin, empty names, pivot
    /// "0.0,0.0,0.0". With both names empty the check changes nothing but disables Save. The label
    /// shows the model name without "(Clone)" plus a second line, the element or the magic house
    /// depending on whether an avatar is selected, e.g. "Knight(Clone)" becomes "Knight" followed
    /// by that line.
    /// </summary>
    public void DoubleCheckShowing()
    {
        m_bOnLoadingDecoration = false;

        m_iCurrentDecorationEditingIdx = -1;
        m_bBoneAttached = false;
        // The chained assignment clears both this menu's bone and the shared skeleton selection
        // that Update compares against.
        m_strCurrentSelectedBone = AEModelSkeleton.s_strCurrentSelectedBone = string.Empty;
        AE3DAxis.s_kGlobalPosition = Vector3.zero;
        m_strCurrentDecorationVisualsName = string.Empty;
        m_strPreviousDecorationVisualsName = string.Empty;
        m_strCurrentDecorationBehaviour = string.Empty;
        m_strPreviousDecorationBehaviour = string.Empty;
        m_strCurrentSelectedBone = string.Empty;
        m_strPreviousSelectedBone = string.Empty;
        m_strCurrentDecorationPosition = "0.0,0.0,0.0";
        m_strCurrentDecorationPath = string.Empty;
        CheckCurrentDecorationChanges();

        for (int i = 0; i < c_iTotalParams; ++i)
        {
            SetParamEnable(i, string.Empty, false);
        }

        if (m_kDecorationVisualsSelectedComboPicker != null)
        {
            m_kDecorationVisualsSelectedComboPicker.Clear();
        }

        if (m_kDecorationBehaviourSelectedComboPicker != null)
        {
            m_kDecorationBehaviourSelectedComboPicker.Clear();
        }

        Transform LabelWeaponOnLeftHand = transform.Find("Canvas/Panel/EditingModelName");
        Text strLabelText = LabelWeaponOnLeftHand.GetComponent<Text>();
        string ModelName = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.name;
        ModelName = ModelName.Replace("(Clone)", "");

        if (!AEEditorManager.SharedInstance.m_bAvatarSelected)
        {
            ModelName += "\n" + AEEditorManager.SharedInstance.m_strCurrentlyEditingModelElement;
        }
        else
        {
            ModelName += "\n" + AEEditorManager.SharedInstance.m_strCurrentlyEditingModelMagicHouse;
        }

        strLabelText.text = ModelName;
        AE3DAxis.Set3DAxisActive(true, AE3DAxis.s_kGlobalPosition, true, false, false, Vector3.zero);
    }

    /// <summary>
    /// Each block runs only while its field is still null, so repeated calls do not rewire the
    /// pickers, toggle or rows.
    /// </summary>
    public void Initialise()
    {
        if (m_kDecorationVisualsSelectedComboPicker == null)
        {
            Transform ComboVisuals = transform.Find("CanvasDecorationEdition/Panel/VisualsComboPicker");
            m_kDecorationVisualsSelectedComboPicker = ComboVisuals.GetComponent<AEComboPicker>();
            m_kDecorationVisualsSelectedListener = new DecorationVisualsSelectedListener(this, m_kDecorationVisualsSelectedComboPicker);
            m_kDecorationVisualsSelectedComboPicker.Initialise();
            m_kDecorationVisualsSelectedComboPicker.SetListener(m_kDecorationVisualsSelectedListener);
        }

        if (m_kDecorationBehaviourSelectedComboPicker == null)
        {
            Transform ComboBehaviour = transform.Find("CanvasDecorationEdition/Panel/BehaviourComboPicker");
            m_kDecorationBehaviourSelectedComboPicker = ComboBehaviour.GetComponent<AEComboPicker>();
            m_kDecorationBehaviourSelectedListener = new DecorationeBehaviourSelectedListener(this, m_kDecorationBehaviourSelectedComboPicker);
            m_kDecorationBehaviourSelectedComboPicker.Initialise();
            m_kDecorationBehaviourSelectedComboPicker.SetListener(m_kDecorationBehaviourSelectedListener);

        }

        if (m_kOptionBonesAttached == null)
        {
            Transform OptionBonesAttached = transform.Find("CanvasDecorationEdition/Panel/OptionBoneAttach");
            m_kOptionBonesAttached = OptionBonesAttached.GetComponent<Toggle>();

            Toggle.ToggleEvent eBonesAttached = new Toggle.ToggleEvent();
            eBonesAttached.AddListener(onOptionBonesAttached);
            // Assigning a fresh ToggleEvent replaces any listeners already on the toggle, leaving
            // onOptionBonesAttached as its only listener.
            m_kOptionBonesAttached.onValueChanged = eBonesAttached;
        }

        if (m_kParamsGO == null)
        {
            m_kParamsGO = new GameObject[c_iTotalParams];
            m_kDamagePercentageListener = new ParamPercentageListener[c_iTotalParams];
            for (int i = 0; i < c_iTotalParams; ++i)
            {
                m_kParamsGO[i] = transform.Find("CanvasDecorationEdition/Panel/Param" + (i + 1)).gameObject;
                AESliderWithLabelAndIFLogic SliderLogic = m_kParamsGO[i].transform.GetComponent<AESliderWithLabelAndIFLogic>();
                if (SliderLogic)
                {
                    // The row index is captured in the listener so each slider updates its own
                    // JSON key.
                    m_kDamagePercentageListener[i] = new ParamPercentageListener(this, i);
                    SliderLogic.SetListener(m_kDamagePercentageListener[i]);
                }
                SetParamEnable(i, string.Empty, false);
            }
        }

        // Starts with no preview decoration until the check builds one.
        m_kCurrentEditingDecoration = null;
    }

    // Use this for initialization
    void Awake () {
        Initialise();
    }

    /// <summary>
    /// Acts only in the edit-decoration state. While a bone is attached it follows the shared
    /// skeleton selection. When the gizmo reports a move it formats the position with three
    /// decimals in the invariant culture, e.g. (0.5, 1, -2) gives "0.500,1.000,-2.000", and runs
    /// the check so the new pivot is written to the JSON.
    /// </summary>
    void Update()
    {
        if (AEEditorManager.s_eEditorState == AEEditorManager.EEditorState.E_EDITOR_STATE_EDIT_DECORATION)
        {
            // The s_pInstance test comes before SharedInstance is used.
            if (AEEditorManager.s_pInstance != null && AEEditorManager.SharedInstance.m_kCurrentlyEditingModel != null)
            {
                if (m_bBoneAttached && m_strCurrentSelectedBone != AEModelSkeleton.s_strCurrentSelectedBone)
                {
                    m_strCurrentSelectedBone = AEModelSkeleton.s_strCurrentSelectedBone;
                    CheckCurrentDecorationChanges();
                }
            }

            if (AE3DAxis.s_b3DAxisHasChanged)
            {
                string strValues = string.Empty;
                strValues += AE3DAxis.s_kGlobalPosition.x.ToString("F3", CultureInfo.InvariantCulture) + ",";
                strValues += AE3DAxis.s_kGlobalPosition.y.ToString("F3", CultureInfo.InvariantCulture) + ",";
                strValues += AE3DAxis.s_kGlobalPosition.z.ToString("F3", CultureInfo.InvariantCulture);
                m_strCurrentDecorationPosition = strValues;
                CheckCurrentDecorationChanges();
                // The flag is cleared after the check, so each gizmo move causes one pivot write.
                AE3DAxis.s_b3DAxisHasChanged = false;
            }
        }
    }

    /// <summary>
    /// Forwards visuals picks to the menu. Items with an index below m_iMaxModelDecorationIndex are
    /// flagged as coming from the model, e.g. with 3 items 0 to 2 are flagged; the default of -1
    /// flags none.
    /// </summary>
    private class DecorationVisualsSelectedListener : AEComboPicker.ComboPickerListener
    {
        AEEditDecorationMenuLogic   m_pMenuLogic;
        AEComboPicker               m_kComboPicker;
        int                         m_iMaxModelDecorationIndex;
        public DecorationVisualsSelectedListener(AEEditDecorationMenuLogic pMenu, AEComboPicker kComboPicker)
        {
            m_pMenuLogic = pMenu;
            m_kComboPicker = kComboPicker;
            m_iMaxModelDecorationIndex = -1;
        }

        public void SetMaxModelDecorationsIndex(int iIdx)
        {
            m_iMaxModelDecorationIndex = iIdx;
        }

        override public void onPressedItem(int iItemIdx)
        {
            AEComboPicker.ComboPickerItem pItem = m_kComboPicker.GetItemAtIdx(iItemIdx);
            bool bFromModel = false;
            if (m_iMaxModelDecorationIndex != -1 && iItemIdx < m_iMaxModelDecorationIndex)
            {
                bFromModel = true;
            }
            m_pMenuLogic.ChangeCurrentDecorationVisuals(pItem.m_strItemName, pItem.m_strItemData, bFromModel);
        }
    }

    /// <summary>
    /// Forwards behaviour picks to the menu, passing only the item's name.
    /// </summary>
    private class DecorationeBehaviourSelectedListener : AEComboPicker.ComboPickerListener
    {
        AEEditDecorationMenuLogic m_pMenuLogic;
        AEComboPicker m_kComboPicker;
        public DecorationeBehaviourSelectedListener(AEEditDecorationMenuLogic pMenu, AEComboPicker kComboPicker)
        {
            m_pMenuLogic = pMenu;
            m_kComboPicker = kComboPicker;
        }

        override public void onPressedItem(int iItemIdx)
        {
            AEComboPicker.ComboPickerItem pItem = m_kComboPicker.GetItemAtIdx(iItemIdx);
            m_pMenuLogic.ChangeCurrentDecorationBehaviour(pItem.m_strItemName);
        }
    }

    /// <summary>
    /// Binds one parameter row's slider to ChangeParamValues and drops changes made while a stored
    /// decoration is being loaded.
    /// </summary>
    private class ParamPercentageListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        AEEditDecorationMenuLogic m_pMenuLogic;
        int m_iParamIdx;
        public ParamPercentageListener(AEEditDecorationMenuLogic pMenu, int iParamIdx)
        {
            m_pMenuLogic = pMenu;
            m_iParamIdx = iParamIdx;
        }

        override public void onChangeValue(float fValue)
        {
            if (!m_pMenuLogic.m_bOnLoadingDecoration)
            {
                m_pMenuLogic.ChangeParamValues(m_iParamIdx, fValue);
            }
        }
    }

}
