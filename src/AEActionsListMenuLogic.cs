/*
 * Drives the action-list screen of an editor for character actions: it lists the actions of the
 * model being edited and lets the user create, rename, reorder, duplicate, delete, copy, paste and
 * preview them. Start finds the child widgets and registers three listener objects on them, and
 * also fills the game-action list from a text resource. The picker rows, the timeline actions in
 * the shared events controller and the saved action collection of AEEditorManager are kept in the
 * same order, and every change is applied to all three and then saved. The selected action's name
 * is the shared state that the button handlers read and that the listeners and Update keep
 * current; an empty name means nothing is selected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

/// <summary>
/// Unity component on the action-list menu; most of its handlers reach into the AEEditorManager
/// singleton, so they assume a model, its action collection and the events controller are already
/// set up.
/// </summary>
public class AEActionsListMenuLogic : MonoBehaviour
{
    //*************************  ComboPicker Listener Section *************************//

    private class ComboPickerArrowsListener : AEComboPicker.ComboPickerArrowsListener
    {
        private AEActionsListMenuLogic m_pMenuLogic = null;
        private AEComboPicker          m_pComboPicker = null;

        public ComboPickerArrowsListener(AEActionsListMenuLogic pMenuLogic, AEComboPicker pComboPicker)
        {
            m_pMenuLogic = pMenuLogic;
            m_pComboPicker = pComboPicker;
        }

        /// <summary>
        /// Moves the pressed picker row one step up or down by removing the action and inserting a
        /// clone one index away, in the picker, the timeline and the saved collection.
        /// </summary>
        public override void onPressedArrow(bool bIsUpArrow, int iItemIdx)
        {
            // A move past either end of the list is ignored: the up arrow on row 0 and the down
            // arrow on the last row do nothing.
            bool bCanMove = true;

            if (bIsUpArrow == true)
            {
                if (iItemIdx == 0)
                {
                    bCanMove = false;
                }
            }
            else
            {
                if (iItemIdx == (m_pComboPicker.GetCount() - 1))
                {
                    bCanMove = false;
                }
            }

            if (bCanMove == true)
            {
                AEComboPicker.ComboPickerItem kItem = m_pComboPicker.GetItemAtIdx(iItemIdx);

                CharacterAction pActionMoved = null;

                //Get Current Edited Action
                for (int t = 0; t < AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterActions.Count; ++t)
                {
                    // Actions are matched by name, so if two actions share a name the loop keeps
                    // the last one found.
                    if (kItem.m_strItemName == AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterActions[t].m_strActionName)
                    {
                        pActionMoved = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterActions[t];
                    }
                }

                // The clone is taken before DeleteActionInList removes the named action from the
                // editing collection, so the moved data still exists for the re-insert.
                CharacterAction pClonedAction = AEEditorManager.CloneObject< CharacterAction >(pActionMoved);

                // Deleting also clears the current selection and disables the Edit and Delete
                // buttons, so after a move no action is selected.
                m_pMenuLogic.DeleteActionInList(kItem.m_strItemName);

                // Example: the row at index 2 moved up is removed and then inserted at index 1;
                // moved down it goes to index 3, which is the former slot of the next row, since
                // that row moved up one when this one was removed.
                if (bIsUpArrow == true)
                {
                    m_pMenuLogic.AddActionToList(kItem.m_strItemName, pClonedAction, iItemIdx - 1);
                    AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.AddActionAt(pClonedAction, iItemIdx - 1);
                }
                else
                {
                    m_pMenuLogic.AddActionToList(kItem.m_strItemName, pClonedAction, iItemIdx + 1);
                    AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.AddActionAt(pClonedAction, iItemIdx + 1);
                }

                // The new order is saved right away, just as every other edit in this menu is.
                AEEditorManager.SharedInstance.SaveActionsData();
            }
        }
    }

    /// <summary>
    /// Reacts to a click on a picker row by making that action the selected and edited one and
    /// syncing the buttons, the name field, the game-action list and the timeline to it.
    /// </summary>
    private class ComboPickerListener : AEComboPicker.ComboPickerListener
    {
        private AEActionsListMenuLogic m_pMenuLogic = null;
        private AEComboPicker          m_pComboPicker = null;

        public ComboPickerListener(AEActionsListMenuLogic pMenuLogic, AEComboPicker pComboPicker)
        {
            m_pMenuLogic = pMenuLogic;
            m_pComboPicker = pComboPicker;
        }

        /// <summary>
        /// Steps run in a fixed order: the old action's pose is restored first, the new selection
        /// is set next, and only then is the timeline moved and the name field filled.
        /// </summary>
        public override void onPressedItem(int iItemIdx)
        {
            // Selecting a row enables Edit, Delete and Duplicate; DeleteActionInList and
            // DoubleCheckShowing turn them off again.
            GameObject pActionsListMenu = GameObject.Find("UI/AEActionsListMenu");
            if(pActionsListMenu != null)
            {
                Transform pEditActionButton = pActionsListMenu.transform.Find("Canvas/Panel/EditActionButton");
                if (pEditActionButton)
                {
                    Button pCurrentButton = (Button)pEditActionButton.GetComponent<Button>();

                    if (pCurrentButton)
                    {
                        pCurrentButton.interactable = true;
                    }
                }

                Transform pDeleteActionButton = pActionsListMenu.transform.Find("Canvas/Panel/DeleteActionButton");
                if (pDeleteActionButton)
                {
                    Button pCurrentButton = (Button)pDeleteActionButton.GetComponent<Button>();

                    if (pCurrentButton)
                    {
                        pCurrentButton.interactable = true;
                    }
                }

                Transform pDuplicateActionButton = pActionsListMenu.transform.Find("Canvas/Panel/DuplicateActionButton");
                if (pDuplicateActionButton)
                {
                    Button pCurrentButton = (Button)pDuplicateActionButton.GetComponent<Button>();

                    if (pCurrentButton)
                    {
                        pCurrentButton.interactable = true;
                    }
                }
            }

            //EFFECTS REMOVAL
            AEParticlesController pModelParticleController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEParticlesController>();
            // Permanent particles from the previous action are removed from the model before
            // another action is shown.
            if (pModelParticleController != null)
            {
                pModelParticleController.RemoveAllPermanentParticles();
            }

			// This must run before m_kCurrentlyEditingAction is replaced, since it puts the model
			// back at the starting position and rotation of the previously selected action. It is
			// skipped while preview playback is on.
			if (m_pMenuLogic.m_strCurrentSelectedActionName != string.Empty)
			{
				if (m_pMenuLogic.m_kGameActionsPlayer.isOn == false)
				{
					AEEventsController.AETimeLineAction kLocalAction = AEEditorManager.SharedInstance.m_kCurrentlyEventsController.GetAction(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction);

					// if we found it
					if (kLocalAction != null)
					{
						AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.position = kLocalAction.m_kStartingPosition;
						AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.rotation = kLocalAction.m_kStartingRotation;
					}
				}
			}

            // The row object is kept as well as its name, because rename case 6 passes that row
            // object to UpdateItemName.
            AEComboPicker.ComboPickerItem kItem = m_pComboPicker.GetItemAtIdx(iItemIdx);

            m_pMenuLogic.m_strCurrentSelectedActionComboItem = kItem;
            m_pMenuLogic.m_strCurrentSelectedActionName = kItem.m_strItemName;

            // The editing action is looked up by name in the saved collection, then used as the
            // key to find its timeline entry.
            AEEditorManager.SharedInstance.m_kCurrentlyEditingAction = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.GetActionByName(m_pMenuLogic.m_strCurrentSelectedActionName);
            AEEventsController.AETimeLineAction kLocalAction2 = AEEditorManager.SharedInstance.m_kCurrentlyEventsController.GetAction(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction);

            // if we found it
            if (kLocalAction2 != null)
            {
                // Moves the timeline to the start time of the selected action so that it is shown
                // from its first frame.
                AEEditorManager.SharedInstance.m_kCurrentlyEventsController.ForceCurrentActionsTime(kLocalAction2.m_fStartingTime, false);
			}

			CharacterAction pCurrentlyEditingAction = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.GetActionByName(kItem.m_strItemName);
			// The game-action list shows the selected action's assigned game action and is
			// enabled, because it edits only the selected action.
			m_pMenuLogic.m_kActionsComboList.SetText(pCurrentlyEditingAction.m_strAssignedGameAction);

			m_pMenuLogic.m_kActionsComboList.SetEnabled(true);

            // Events queued by the previous action are cleared so that none of them fire for the
            // new one.
            AEEditorManager.SharedInstance.m_kCurrentlyEventsController.ClearCurrentEvents();

            Transform pNewActionNameLabel = m_pMenuLogic.transform.Find("Canvas/Panel/NewActionName");
            InputField pNewActionNameLabelIF = (InputField)pNewActionNameLabel.GetComponent<InputField>();

            // In Unity UI, setting InputField.text raises onValueChanged, so onChangedSceneName
            // runs with the selected name; that name already exists, so New and Rename end up
            // disabled.
            pNewActionNameLabelIF.text = kItem.m_strItemName;
            m_pMenuLogic.m_strCurrentTextFieldActionName = kItem.m_strItemName;

            if (m_pMenuLogic.m_strCurrentTextFieldActionName.Length > 0)
            {
                if (m_pMenuLogic.m_kActionsComboPicker.GetItemExists(m_pMenuLogic.m_strCurrentTextFieldActionName) == false)
                {
                    if (pActionsListMenu)
                    {
                        Transform pRenameActionButton = pActionsListMenu.transform.Find("Canvas/Panel/RenameActionButton");
                        if (pRenameActionButton)
                        {
                            Button pCurrentButton = (Button)pRenameActionButton.GetComponent<Button>();

                            if (pCurrentButton)
                            {
                                pCurrentButton.interactable = true;
                            }
                        }
                    }
                }
            }

            // When the overlay controller is enabled, meaning preview playback is on, a newly
            // selected action is played on the model at once through ActionsManager.
            if (AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay != null)
            {
                if (AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay.enabled == true)
                {
                    // The assigned game action name, the rivals and the model come from
                    // AEEditorManager; other arguments are fixed values.
                    ActionsManager.SharedInstance.PlayAction(AEEditorManager.SharedInstance.m_kCurrentlyEditingModel, AEEditorManager.SharedInstance.m_pRivals, AEEditorManager.SharedInstance.m_kCurrentlyEditingAction.m_strAssignedGameAction, false, 1.0f, 0.0f, false, false, 1, "{}");
                }
            }
        }
    }

    /// <summary>
    /// Writes the game action picked from the game-action list into the selected action and saves
    /// it.
    /// </summary>
    private class ComboListListener : AEComboList.ComboListListener
    {
        private AEActionsListMenuLogic m_pMenuLogic = null;
        private AEComboList            m_pComboList = null;

        public ComboListListener(AEActionsListMenuLogic pMenuLogic, AEComboList pComboList)
        {
            m_pMenuLogic = pMenuLogic;
            m_pComboList = pComboList;
        }

        public override void onPressedListItem(int iItemIdx)
        {
            AEComboList.ComboListItem kItem = m_pComboList.GetItemAtIdx(iItemIdx);

            CharacterAction pSelectedAction = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.GetActionByName(m_pMenuLogic.m_strCurrentSelectedActionName);
            // Assumes an action is selected; with an empty selected name, GetActionByName has no
            // match for this lookup.
            pSelectedAction.m_strAssignedGameAction = kItem.m_strItemName;

            AEEditorManager.SharedInstance.SaveActionsData();
        }
    }

    //*************************  ComboPicker Listener Section *************************//

    private AEComboPicker              m_kActionsComboPicker;
    /// <summary>
    /// List of game action names loaded in Start from a text resource, one line per name; case 0
    /// gives a new action its first entry.
    /// </summary>
    public AEComboList                 m_kActionsComboList;
    private string                     m_strToRemoveTemporaryModel;
    /// <summary>
    /// Mirrors the name input field; onChangedSceneName writes it on every edit and the New and
    /// Rename cases read it.
    /// </summary>
    private string                     m_strCurrentTextFieldActionName;    //This one never should change

    /// <summary>
    /// Empty string means no action is selected; Update, onChangedSceneName and onPressedItem all
    /// test for that.
    /// </summary>
    public string                      m_strCurrentSelectedActionName;     //This one will change when selecting an action from the combo box
    public AEComboPicker.ComboPickerItem m_strCurrentSelectedActionComboItem;    //This one will change when selecting an action from the combo box

    /// <summary>
    /// The listener instances are kept in fields for the life of the component, and each holds a
    /// reference back to this menu.
    /// </summary>
    private ComboPickerArrowsListener  m_kComboPickerArrowsListener = null;
    private ComboPickerListener        m_kComboPickerListener = null;
    private ComboListListener          m_kComboListListener = null;

    /// <summary>
    /// Both toggles are looked up again in Start and get new onValueChanged events, so values set
    /// in the inspector are replaced.
    /// </summary>
    public Toggle                     m_kGameActionsPlayer;
    public Toggle                     m_kSelectAllOption;

    /// <summary>
    /// Switches between timeline editing and preview playback: the events controller and the
    /// overlay controller are kept opposite, with one enabled while the other is disabled.
    /// </summary>
    public void onGameActionsPlayerChanged(bool bSelected)
    {
        if (bSelected == true)
        {
			if (AEEditorManager.SharedInstance.m_kCurrentlyEventsController != null)
			{
                AEEditorManager.SharedInstance.m_kCurrentlyEventsController.enabled = false;
                // Before the overlay takes over, the model is put back at the starting pose of the
                // action being edited, so that preview plays from the same place.
                AEEventsController.AETimeLineAction kLocalAction = AEEditorManager.SharedInstance.m_kCurrentlyEventsController.GetAction(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction);
                // if we found it
                if (kLocalAction != null)
                {
                    AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.position = kLocalAction.m_kStartingPosition;
                    AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.rotation = kLocalAction.m_kStartingRotation;
                }
            }

			if (AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay != null)
			{
                AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay.enabled = true;
            }
        }
        else
        {
			// Turning preview off hands control back to the timeline controller; the model pose is
			// left as it is.
			if (AEEditorManager.SharedInstance.m_kCurrentlyEventsController != null)
			{
                AEEditorManager.SharedInstance.m_kCurrentlyEventsController.enabled = true;
            }

            if (AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay != null)
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay.enabled = false;
            }
        }
    }

    /// <summary>
    /// Marks or unmarks every picker row for copying; Update then enables Copy while any row is
    /// marked.
    /// </summary>
    public void onSelectAllOptionChanged(bool bSelected)
    {
        if (bSelected == false)
        {
            m_kActionsComboPicker.ClearPreselecteds();
        }
        else
        {
            m_kActionsComboPicker.SetAllPreSelected();
        }
    }

    /// <summary>
    /// Sorts the saved action list with List.Sort, saves it and leaves the menu; the picker itself
    /// is not reordered here, and DoubleCheckShowing refills it in list order.
    /// </summary>
    public void onAlphabeticOrderingPressed()
	{
        if (AEEditorManager.SharedInstance.m_kCurrentlyEditingActions != null)
		{
            AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterActions.Sort();

            AEEditorManager.SharedInstance.SaveActionsData();

			// Leaving through the back path also clears the timeline and the editing action, so no
			// timeline entry points at a position from before the sort.
			onPressedBackButton();
		}
    }

    /// <summary>
    /// Hooked to the name input in Start. It keeps the typed name and enables New and Rename only
    /// for a new non-empty name.
    /// </summary>
    public void onChangedSceneName(string strName)
    {
        m_strCurrentTextFieldActionName = strName;

        Transform pNewNameButton = this.transform.Find("Canvas/Panel/NewActionButton");
        Transform pRenameButton = this.transform.Find("Canvas/Panel/RenameActionButton");

        if (pNewNameButton && pRenameButton)
        {
            Button pCurrentNewButton = pNewNameButton.GetComponent<Button>();
            Button pCurrentRenameButton = pRenameButton.GetComponent<Button>();

            if (pCurrentNewButton && pCurrentRenameButton)
            {
                // Examples: an empty text disables both buttons. "Run", if already listed,
                // disables both. "Run2" enables New, and also enables Rename when an action is
                // selected. With no selection Rename is left in its current state.
                if (m_strCurrentTextFieldActionName.Length > 0)
                {
                    if (m_kActionsComboPicker.GetItemExists(m_strCurrentTextFieldActionName) == false)
                    {
                        pCurrentNewButton.interactable = true;

                        if(m_strCurrentSelectedActionName != string.Empty)
                        {
                            pCurrentRenameButton.interactable = true;
                        }
                    }
                    else
                    {
                        pCurrentNewButton.interactable = false;
                        pCurrentRenameButton.interactable = false;
                    }
                }
                else
                {
                    pCurrentNewButton.interactable = false;
                    pCurrentRenameButton.interactable = false;
                }
            }
        }
    }

    /// <summary>
    /// Resets the editor back to model selection: it stops preview, empties both controllers, swaps
    /// which menu's canvases are shown and resets the model pose.
    /// </summary>
    public void onPressedBackButton()
    {
		// In Unity UI, setting isOn raises onValueChanged when the value changes, so this can run
		// onGameActionsPlayerChanged(false) before the controllers are reset below.
		m_kGameActionsPlayer.isOn = false;
		m_kSelectAllOption.isOn = false;

        // CleanActions empties the timeline; DoubleCheckShowing adds the actions back when the
        // list is shown again.
        if (AEEditorManager.SharedInstance.m_kCurrentlyEventsController != null)
		{
            AEEditorManager.SharedInstance.m_kCurrentlyEventsController.enabled = true;
            AEEditorManager.SharedInstance.m_kCurrentlyEventsController.ClearCurrentEvents();
            AEEditorManager.SharedInstance.m_kCurrentlyEventsController.CleanActions();
        }

        AEEditorManager.SharedInstance.m_kCurrentlyEditingAction = null;

        if (AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay != null)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay.enabled = false;
            AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay.ClearCurrentEvents();
            AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay.CleanActions();
        }

        // Every canvas under the menu is hidden and its GUI colliders are turned off, so hidden
        // buttons do not take clicks.
        GameObject pActionsListMenu = GameObject.Find("UI/AEActionsListMenu");
        
        if (pActionsListMenu)
        {
            Canvas[] pChildCanvas = pActionsListMenu.transform.GetComponentsInChildren<Canvas>();
            for (int c = 0; c < pChildCanvas.Length; ++c)
            {
                AEEditorManager.SetGUICollidersEnable(pChildCanvas[c], false);
                pChildCanvas[c].enabled = false;
            }
        }

        GameObject pMainModelSelectionMenu = GameObject.Find("UI/AEMainModelSelectionMenu");

        if (pMainModelSelectionMenu)
        {
            Canvas[] pChildCanvas = pMainModelSelectionMenu.transform.GetComponentsInChildren<Canvas>();
            for (int c = 0; c < pChildCanvas.Length; ++c)
            {
                AEEditorManager.SetGUICollidersEnable(pChildCanvas[c], true);
                pChildCanvas[c].enabled = true;
            }
        }

        // Local origin, turned 180 degrees about Y, is the same resting pose that
        // DoubleCheckShowing sets under the player anchor.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.localPosition = Vector3.zero;
        AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);

        AEParticlesController pModelParticleController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEParticlesController>();
        if (pModelParticleController != null)
        {
            pModelParticleController.RemoveAllPermanentParticles();
        }

        // The global editor state tells the rest of the editor which screen is active.
        AEEditorManager.s_eEditorState = AEEditorManager.EEditorState.E_EDITOR_STATE_SELECT_MODEL;
    }

    /// <summary>
    /// Adds a picker row and a matching timeline action. An iIndex of -1 appends at the end; any
    /// other value inserts at that index.
    /// </summary>
    public void AddActionToList(string strActionName, CharacterAction pAssignedAction, int iIndex = -1)
    {
        int iRelativeIndex = -1;

        // iRelativeIndex is the row's final position in the picker, which is used below to give
        // the action its own timeline slot.
        if(iIndex != -1)
        {
            m_kActionsComboPicker.AddItemAt(strActionName, iIndex);
            iRelativeIndex = iIndex;
        }
        else
        {
            int iSize = m_kActionsComboPicker.GetCount();

            m_kActionsComboPicker.AddItem(strActionName);
            iRelativeIndex = iSize;
        }

        double dMainTimelineSlot = 0.0;

        // Slots are 10000 apart, and slot 0 stays free. Example: with 3 rows, appending gives
        // index 3 and slot (3 + 1) * 10000 = 40000; inserting at 0 gives slot 10000.
        dMainTimelineSlot = (iRelativeIndex + 1) * 10000; //+1 because we have a main action above

        string strLocalParams = "{}";

		// Requires at least two rivals; the first two are passed as targets for every action.
		List<GameObject> pTargets = new List<GameObject>();
		pTargets.Add(AEEditorManager.SharedInstance.m_pRivals[0].gameObject);
		pTargets.Add(AEEditorManager.SharedInstance.m_pRivals[1].gameObject);

		// The raw iIndex, -1 when appending, is what the events controller receives as the
		// position.
		AEEditorManager.SharedInstance.m_kCurrentlyEventsController.AddAction(pAssignedAction, pTargets, strLocalParams, false, 1.0f, dMainTimelineSlot, iIndex);
    }

    /// <summary>
    /// Removes a named action from the picker, the timeline and the saved collection, saves, and
    /// clears the selection and its buttons.
    /// </summary>
    public void DeleteActionInList(string strActionName)
    {
        // The model is put back at the current action's starting pose first, so that an action
        // removed part-way through does not leave it displaced.
        if(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction != null)
        {
            AEEventsController.AETimeLineAction kLocalAction = AEEditorManager.SharedInstance.m_kCurrentlyEventsController.GetAction(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction);

            // if we found it
            if (kLocalAction != null)
            {
                AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.position = kLocalAction.m_kStartingPosition;
                AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.rotation = kLocalAction.m_kStartingRotation;
            }
        }

		AEEditorManager.SharedInstance.m_kCurrentlyEventsController.ClearCurrentEvents();

        // DeleteItem returns the removed row's position, or -1 if the name is not in the picker,
        // and that position removes the timeline action at the same index.
        int iPositionToRemove = m_kActionsComboPicker.DeleteItem(strActionName);

        if (iPositionToRemove != -1)
        {
            AEEditorManager.SharedInstance.m_kCurrentlyEventsController.DeleteAction(iPositionToRemove);
        }

        // The saved collection is updated by name whether or not the picker had the row.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.DeleteAction(strActionName);
        AEEditorManager.SharedInstance.SaveActionsData();

        GameObject pActionsListMenu = GameObject.Find("UI/AEActionsListMenu");
        if(pActionsListMenu != null)
        {
            Transform pEditActionButton = pActionsListMenu.transform.Find("Canvas/Panel/EditActionButton");
            if (pEditActionButton)
            {
                Button pCurrentButton = (Button)pEditActionButton.GetComponent<Button>();

                if (pCurrentButton)
                {
                    pCurrentButton.interactable = false;
                }
            }

            Transform pDeleteActionButton = pActionsListMenu.transform.Find("Canvas/Panel/DeleteActionButton");
            if (pDeleteActionButton)
            {
                Button pCurrentButton = (Button)pDeleteActionButton.GetComponent<Button>();

                if (pCurrentButton)
                {
                    pCurrentButton.interactable = false;
                }
            }
        }

        // The selection is cleared here, so any caller that goes on to re-add an action has to
        // select it again.
        m_strCurrentSelectedActionName = string.Empty;
		m_strCurrentSelectedActionComboItem = null;
        AEEditorManager.SharedInstance.m_kCurrentlyEditingAction = null;
    }

    /// <summary>
    /// Handles the menu's buttons, each passing a fixed index: 0 new, 1 edit, 2 delete, 3
    /// duplicate, 4 copy, 5 paste, 6 rename.
    /// </summary>
    public void onPressedActionButton(int iIndex)
    {
        switch (iIndex)
        {
            case 0:
                {
                    //Create New Action
                    CharacterAction kNewAction = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.AddAction(m_strCurrentTextFieldActionName);
					// A new action gets the first game action in the list by default; an empty
					// game-action list would make this index fail.
					kNewAction.m_strAssignedGameAction = m_kActionsComboList.GetItemAtIdx(0).m_strItemName;

                    AEEditorManager.SharedInstance.SaveActionsData();

                    // New actions are appended, so they are last in both the picker and the
                    // timeline.
                    AddActionToList(m_strCurrentTextFieldActionName, kNewAction);

                    Transform pNewActionNameLabel = this.transform.Find("Canvas/Panel/NewActionName");
                    InputField pNewActionNameLabelIF = (InputField)pNewActionNameLabel.GetComponent<InputField>();

                    // Clearing the input raises onValueChanged with an empty text, which disables
                    // New and Rename again.
                    pNewActionNameLabelIF.text = string.Empty;
                    m_strCurrentTextFieldActionName = string.Empty;
                    break;
                }
            
            case 6:
                {
                    //Rename Action

                    CharacterAction pToRenameAction = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.GetActionByName(m_strCurrentSelectedActionName);
                    // The data object is renamed in place and then saved; the picker row is
                    // renamed through the stored row object, not looked up by name.
                    pToRenameAction.m_strActionName = m_strCurrentTextFieldActionName;

                    AEEditorManager.SharedInstance.SaveActionsData();
                    
                    m_kActionsComboPicker.UpdateItemName(m_strCurrentSelectedActionComboItem, m_strCurrentTextFieldActionName);
                    m_strCurrentSelectedActionName = m_strCurrentTextFieldActionName;

                    // The new name now exists in the picker, so New and Rename are both disabled,
                    // which matches what onChangedSceneName would decide.
                    Transform pNewActionButton = this.transform.Find("Canvas/Panel/NewActionButton");
                    if (pNewActionButton)
                    {
                        Button pCurrentButton = (Button)pNewActionButton.GetComponent<Button>();

                        if (pCurrentButton)
                        {
                            pCurrentButton.interactable = false;
                        }
                    }

                    Transform pRenameActionButton = this.transform.Find("Canvas/Panel/RenameActionButton");
                    if (pRenameActionButton)
                    {
                        Button pCurrentButton = (Button)pRenameActionButton.GetComponent<Button>();

                        if (pCurrentButton)
                        {
                            pCurrentButton.interactable = false;
                        }
                    }

                    break;
                }
            case 1:
                {
                    //Edit Action
                    m_kGameActionsPlayer.isOn = false;
                    // Preview is stopped before the edit menu opens, and setting the toggles runs
                    // their handlers when the values change.
                    m_kSelectAllOption.isOn = false;

					AEEditorManager.SharedInstance.m_kCurrentlyEventsController.ClearCurrentEvents();

                    if (AEEditorManager.SharedInstance.m_kCurrentlyEventsController != null)
                    {
                        AEEditorManager.SharedInstance.m_kCurrentlyEventsController.enabled = true;
                    }

                    if (AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay != null)
                    {
                        AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay.ClearCurrentEvents();
                        AEEditorManager.SharedInstance.m_kCurrentlyEventsControllerOverlay.enabled = false;
                    }

                    // Hides this menu's canvases and colliders and shows the edit menu's canvases
                    // and colliders, just as the back path does in the other direction.
                    GameObject pActionsListMenu = GameObject.Find("UI/AEActionsListMenu");
				
                    if (pActionsListMenu)
                    {
                        Canvas[] pChildCanvas = pActionsListMenu.transform.GetComponentsInChildren<Canvas>();
                        for (int c = 0; c < pChildCanvas.Length; ++c)
                        {
                            AEEditorManager.SetGUICollidersEnable(pChildCanvas[c], false);
                            pChildCanvas[c].enabled = false;
                        }
                    }

                    GameObject pEditActionMenu = GameObject.Find("UI/AEEditActionMenu");
                    
                    if (pEditActionMenu)
                    {
                        Canvas[] pChildCanvas = pEditActionMenu.transform.GetComponentsInChildren<Canvas>();
                        for (int c = 0; c < pChildCanvas.Length; ++c)
                        {
                            AEEditorManager.SetGUICollidersEnable(pChildCanvas[c], true);
                            pChildCanvas[c].enabled = true;
                        }

                        //Show some icons inside if they were enabled before while they were hidden.
                        AEEditActionMenuLogic pEditActionMenuLogic = pEditActionMenu.GetComponent<AEEditActionMenuLogic>();

                        if (pEditActionMenuLogic != null)
                        {
                            // DoubleCheckShowing restores the edit menu's own icon states once its
                            // canvases are shown.
                            pEditActionMenuLogic.DoubleCheckShowing();
                        }
                    }

                    // The editor state is switched last, once the edit menu is visible.
                    AEEditorManager.s_eEditorState = AEEditorManager.EEditorState.E_EDITOR_STATE_EDIT_ACTION;
					break;
                }
            case 2:
                {
                    //Delete Action
                    DeleteActionInList(m_strCurrentSelectedActionName);

                    break;
                }
            case 3:
                {
                    //Duplicate Action
                    int iSelectedActionIndex = m_kActionsComboPicker.GetIndexOfItem(m_strCurrentSelectedActionName);
                    CharacterAction pCurrentEditedAction = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.GetActionByName(m_strCurrentSelectedActionName);
                    string strNewName = m_strCurrentSelectedActionName;

                    // Requires a non-empty selected name, since the last character is read. A name
                    // that does not end in '*' gets a space before the stars.
                    if (strNewName[strNewName.Length - 1] != '*')
                    {
                        strNewName += " ";
                    }

                    bool bFound = false;
                    // One '*' is added until the name is free. Example: "Jump" tries "Jump *",
                    // then "Jump **"; duplicating "Jump *" tries "Jump **" first.
                    while (bFound == false)
                    {
                        strNewName += "*";

                        if (m_kActionsComboPicker.GetItemExists(strNewName) == false)
                        {
                            bFound = true;
                        }
                        else
                        {
                            iSelectedActionIndex++;
                        }
                    }

                    // The copy is a clone with its own name, so editing it leaves the source
                    // action unchanged.
                    CharacterAction pDuplicatedAction = AEEditorManager.CloneObject< CharacterAction >(pCurrentEditedAction);
                    pDuplicatedAction.m_strActionName = strNewName;

                    // The duplicate is inserted into the picker, the timeline and the saved
                    // collection at the same index, so all three stay in the same order.
                    AddActionToList(strNewName, pDuplicatedAction, iSelectedActionIndex + 1);

                    AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.AddActionAt(pDuplicatedAction, iSelectedActionIndex + 1);
                    AEEditorManager.SharedInstance.SaveActionsData();
                    break;
                }
            case 4:
                {
                    //Copy Selected Actions
                    AEEditorManager.SharedInstance.m_kActionsClipboard.Clear();

                    // Each marked row is matched by name against the saved actions; every action
                    // with that name is added to the clipboard.
                    List< AEComboPicker.ComboPickerItem > kSelectedActions = m_kActionsComboPicker.GetPreselectedItems();

                    for(int index = 0; index < kSelectedActions.Count; ++index)
                    {
                        for (int indexAction = 0; indexAction < AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterActions.Count; ++indexAction)
                        {
                            if(kSelectedActions[index].m_strItemName == AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterActions[indexAction].m_strActionName)
                            {
                                AEEditorManager.SharedInstance.m_kActionsClipboard.Add(AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterActions[indexAction]);
                            }
                        }
                    }

                    // After copying, the marks are cleared and Select All is unchecked, and its
                    // handler clears the marks again if it was on.
                    m_kActionsComboPicker.ClearPreselecteds();
                    m_kSelectAllOption.isOn = false;

                    break;
                }
            case 5:
                {
                    //Paste Selected Actions
                    bool bClearCombolist = false;

                    // Clipboard entries are visited in order, and a pasted action is appended to
                    // the end of the list.
                    for (int index = 0; index < AEEditorManager.SharedInstance.m_kActionsClipboard.Count; ++index)
                    {
                        bool bActionToPasteAlreadyExists = false;
                        bool bActionToPasteSelected = false;

                        // A name already in the picker only resets the model pose to the current
                        // action's start.
                        if(m_kActionsComboPicker.GetItemExists(AEEditorManager.SharedInstance.m_kActionsClipboard[index].m_strActionName) == true)
                        {
                            bActionToPasteAlreadyExists = true;

                            if (AEEditorManager.SharedInstance.m_kCurrentlyEditingAction != null)
                            {
                                AEEventsController.AETimeLineAction kLocalAction = AEEditorManager.SharedInstance.m_kCurrentlyEventsController.GetAction(AEEditorManager.SharedInstance.m_kCurrentlyEditingAction);

                                // if we found it
                                if (kLocalAction != null)
                                {
                                    AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.position = kLocalAction.m_kStartingPosition;
                                    AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.rotation = kLocalAction.m_kStartingRotation;
                                }
                            }
                        }

                        if (bActionToPasteAlreadyExists == true && bActionToPasteSelected == true)
                        {
                            if(m_kActionsComboPicker.IsItemSelected(AEEditorManager.SharedInstance.m_kActionsClipboard[index].m_strActionName, string.Empty) == true)
                            {
                                bClearCombolist = true;
                            }

                            DeleteActionInList(AEEditorManager.SharedInstance.m_kActionsClipboard[index].m_strActionName);
                        }

                        if(bActionToPasteAlreadyExists == false || (bActionToPasteAlreadyExists == true && bActionToPasteSelected == true))
                        {
                            // Each paste is a fresh clone, so pasting the same clipboard twice
                            // never shares one object between two list entries.
                            CharacterAction pNewAction = AEEditorManager.CloneObject<CharacterAction>(AEEditorManager.SharedInstance.m_kActionsClipboard[index]);

                            AddActionToList(AEEditorManager.SharedInstance.m_kActionsClipboard[index].m_strActionName, pNewAction);

                            // Saving inside the loop writes the data once for each pasted action.
                            AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.AddAction(pNewAction);
                            AEEditorManager.SharedInstance.SaveActionsData();
                        }
                    }

                    if(bClearCombolist == true)
                    {
                        m_kActionsComboList.SetEnabled(false);
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Refreshes the menu for the current model: it disables the buttons that need a selection,
    /// sets the title, re-anchors the model and rebuilds the picker and timeline from the saved
    /// list.
    /// </summary>
    public void DoubleCheckShowing(bool bDefaultActions = true)
    {
        //Check visibility of elements
        GameObject pActionsListMenu = GameObject.Find("UI/AEActionsListMenu");
        if (pActionsListMenu != null)
        {
            Transform pRenameActionButton = pActionsListMenu.transform.Find("Canvas/Panel/RenameActionButton");
            if (pRenameActionButton)
            {
                Button pCurrentButton = (Button)pRenameActionButton.GetComponent<Button>();

                if (pCurrentButton)
                {
                    pCurrentButton.interactable = false;
                }
            }

            Transform pEditActionButton = pActionsListMenu.transform.Find("Canvas/Panel/EditActionButton");
            if (pEditActionButton)
            {
                Button pCurrentButton = (Button)pEditActionButton.GetComponent<Button>();

                if (pCurrentButton)
                {
                    pCurrentButton.interactable = false;
                }
            }

            Transform pDeleteActionButton = pActionsListMenu.transform.Find("Canvas/Panel/DeleteActionButton");
            if (pDeleteActionButton)
            {
                Button pCurrentButton = (Button)pDeleteActionButton.GetComponent<Button>();

                if (pCurrentButton)
                {
                    pCurrentButton.interactable = false;
                }
            }

            Transform pDuplicateActionButton = pActionsListMenu.transform.Find("Canvas/Panel/DuplicateActionButton");
            if (pDuplicateActionButton)
            {
                Button pCurrentButton = (Button)pDuplicateActionButton.GetComponent<Button>();

                if (pCurrentButton)
                {
                    pCurrentButton.interactable = false;
                }
            }
        }

        Transform pEditingModelLabel = this.transform.Find("Canvas/Panel/EditingModelName");
        // The title shows the model object's name without Unity's "(Clone)" suffix, with the
        // element name on a second line when bDefaultActions is false.
        Text pEditingModelLabelText = (Text)pEditingModelLabel.GetComponent< Text >();
        string strModelName = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.name;
        strModelName = strModelName.Replace("(Clone)", string.Empty);

        if (bDefaultActions == false)
        {
            strModelName += "\n" + AEEditorManager.SharedInstance.m_strCurrentlyEditingModelElement;
        }

        pEditingModelLabelText.text = strModelName;

        //Set the model to anchor (maybe a problem if there is an action playing from the main list)
        AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.SetParent(AEEditorManager.SharedInstance.m_kPlayerAnchor.transform);
        // The model is reparented under the player anchor and placed at local zero, turned 180
        // degrees about Y.
        AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.localPosition = Vector3.zero;
        AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);

        if (m_kActionsComboPicker != null)
        {
            // The timeline is emptied before the picker is refilled, so picker row i and timeline
            // action i refer to the same saved action.
            AEEditorManager.SharedInstance.m_kCurrentlyEventsController.CleanActions();
            m_kActionsComboPicker.Clear();

            List< CharacterAction > kActions = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterActions;

            for (int t = 0; t < kActions.Count; ++t)
            {
                // Actions are appended in saved-list order, so each one gets slot (i + 1) * 10000.
                AddActionToList(kActions[t].m_strActionName, kActions[t]);
            }
        }

        if (m_kActionsComboList != null)
        {
            m_kActionsComboList.DoubleCheckShowing();
        }

        AEEditorManager.SharedInstance.m_kCurrentlyEventsController.ClearCurrentEvents();

        // The selection is cleared, so Update holds the timeline at time 0 until a row is picked.
        m_strCurrentSelectedActionName = string.Empty;
        AEEditorManager.SharedInstance.m_kCurrentlyEditingAction = null;
    }

    private AESliderWithLabelAndIFLogic m_kGameSpeedSlider;

    /// <summary>
    /// Listener for the game speed slider, which scales Unity time for preview and playback.
    /// </summary>
    private class GameSpeedListener : AESliderWithLabelAndIFLogic.AESliderWithLabelAndIFListener
    {
        public GameSpeedListener(){}

        public override void onChangeValue(float fValue)
        {
            Time.timeScale = fValue;
            // The physics step is scaled with timeScale, so physics runs at 50 steps per real
            // second. Example: 2.0 gives fixedDeltaTime 0.04, and 2.0 / 0.04 = 50.
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
        }
    };

    private GameSpeedListener m_kGameSpeedListener = null;

    /// <summary>
    /// Finds all child widgets by path and wires their events; the listeners and the name field
    /// rely on this having run before any of them fire.
    /// </summary>
    void Start()
    {
        // The slider is set up only once, even if Start logic runs while it is already assigned.
        if (m_kGameSpeedSlider == null)
        {
            Transform pGameSpeedSlider = this.transform.Find("Canvas/Panel/GameSpeed");
            m_kGameSpeedSlider = pGameSpeedSlider.GetComponent<AESliderWithLabelAndIFLogic>();

            m_kGameSpeedSlider.SetSliderConfig(1.0f, 3.0f, 1.0f, false);
            
            m_kGameSpeedListener = new GameSpeedListener();
            m_kGameSpeedSlider.SetListener(m_kGameSpeedListener);
        }

        // The strings start empty, not null, because Update and onChangedSceneName read their
        // Length.
        m_strCurrentTextFieldActionName = string.Empty;
        m_strCurrentSelectedActionName = string.Empty;
		m_strCurrentSelectedActionComboItem = null;

        Transform pNewActionNameLabel = this.transform.Find("Canvas/Panel/NewActionName");
        InputField pNewActionNameLabelIF = (InputField)pNewActionNameLabel.GetComponent<InputField>();

        // A new event object replaces the input's onValueChanged, so only onChangedSceneName
        // listens to it from code.
        InputField.OnChangeEvent pEvent = new InputField.OnChangeEvent();
        pEvent.AddListener(onChangedSceneName);
        pNewActionNameLabelIF.onValueChanged = pEvent;

        Transform pCanvasComboPicker = this.transform.Find("CanvasComboPicker");
        m_kActionsComboPicker = (AEComboPicker)pCanvasComboPicker.GetComponent< AEComboPicker >();

        // Both picker listeners get this menu and the picker, so that clicks and arrow presses act
        // on this menu's state.
        m_kComboPickerListener = new ComboPickerListener(this, m_kActionsComboPicker);
        m_kActionsComboPicker.SetListener(m_kComboPickerListener);

        m_kComboPickerArrowsListener = new ComboPickerArrowsListener(this, m_kActionsComboPicker);
        m_kActionsComboPicker.SetArrowsListener(m_kComboPickerArrowsListener);

        Transform pCanvasComboList = this.transform.Find("CanvasComboList");
        m_kActionsComboList = (AEComboList)pCanvasComboList.GetComponent<AEComboList>();

        m_kComboListListener = new ComboListListener(this, m_kActionsComboList);
        m_kActionsComboList.SetListener(m_kComboListListener);

        Transform pGameActionsPlayer = this.transform.Find("Canvas/Panel/GameActionsPlayer");
        m_kGameActionsPlayer = (Toggle)pGameActionsPlayer.GetComponent<Toggle>();

        Toggle.ToggleEvent pGameActionsPlayerEvent = new Toggle.ToggleEvent();
        pGameActionsPlayerEvent.AddListener(onGameActionsPlayerChanged);
        // Assigning a new ToggleEvent replaces any listeners set in the inspector with this one.
        m_kGameActionsPlayer.onValueChanged = pGameActionsPlayerEvent;

        Transform pSelectAllOptionLabel = this.transform.Find("CanvasBottom/Panel/SelectAllOption");
        m_kSelectAllOption = (Toggle)pSelectAllOptionLabel.GetComponent<Toggle>();

        Toggle.ToggleEvent pSelectAllOptionEvent = new Toggle.ToggleEvent();
        pSelectAllOptionEvent.AddListener(onSelectAllOptionChanged);
        m_kSelectAllOption.onValueChanged = pSelectAllOptionEvent;

        // Loads the game action names from a Resources text asset; if the asset is missing the
        // result is null and reading its text throws.
        TextAsset pLoadActionDataFile = Resources.Load("ActionsEditorRes/Text/CharacterActions") as TextAsset;

		StringReader kStringReader = new StringReader(pLoadActionDataFile.text);

		if(kStringReader != null)
		{
			bool bFinished = false;
			while(bFinished == false)
			{
				// Every line, including an empty one, becomes an item in the game-action list, in
				// file order, until ReadLine returns null at the end.
				string strLocalLine = kStringReader.ReadLine();

				if(strLocalLine != null)
				{
					m_kActionsComboList.AddItem(strLocalLine);
				}
				else
				{
					bFinished = true;
				}
			}
		}
    }

    /// <summary>
    /// Runs every frame, holding the timeline at time 0 while nothing is selected and enabling Copy
    /// and Paste from the current state.
    /// </summary>
    void Update()
	{
		// With no selection, the timeline stays at time 0 and the editing action stays null, which
		// undoes any time change made while nothing is selected.
		if(m_strCurrentSelectedActionName.Length == 0)
		{
			if (AEEditorManager.SharedInstance.m_kCurrentlyEventsController != null)
			{
				AEEditorManager.SharedInstance.m_kCurrentlyEventsController.ForceCurrentActionsTime(0.0d);
            }

			AEEditorManager.SharedInstance.m_kCurrentlyEditingAction = null;
		}

        if (m_kActionsComboPicker != null)
        {
            GameObject pActionsListMenu = GameObject.Find("UI/AEActionsListMenu");
            if(pActionsListMenu != null)
            {
                bool bHasPreselectedItems = false;

                // Copy is enabled only while at least one row is marked, and Paste only while the
                // clipboard holds any actions.
                List< AEComboPicker.ComboPickerItem > kPreselectedItems = m_kActionsComboPicker.GetPreselectedItems();
                if(kPreselectedItems.Count > 0)
                {
                    bHasPreselectedItems = true;
                }

                bool bHasBufferedActions = false;

                if(AEEditorManager.SharedInstance.m_kActionsClipboard.Count > 0)
                {
                    bHasBufferedActions = true;
                }

                Transform pCopyButton = pActionsListMenu.transform.Find("Canvas/Panel/CopyActionsButton");
                if (pCopyButton)
                {
                    Button pCurrentButton = (Button)pCopyButton.GetComponent<Button>();

                    if (pCurrentButton)
                    {
                        pCurrentButton.interactable = bHasPreselectedItems;
                    }
                }

                Transform pPasteButton = pActionsListMenu.transform.Find("Canvas/Panel/PasteActionsButton");
                if (pPasteButton)
                {
                    Button pCurrentButton = (Button)pPasteButton.GetComponent<Button>();
                    
                    if (pCurrentButton)
                    {
                        pCurrentButton.interactable = bHasBufferedActions;
                    }
                }
            }
        }
	}
}
