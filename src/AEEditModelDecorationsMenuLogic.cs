/*
 * Drives the menu that lists the decorations of the model being edited and lets the user preview,
 * copy, paste, delete or open them for editing. A combo picker holds an "All" entry at index 0,
 * followed by one entry per decoration, so picker index n maps to m_kCharacterDecorations[n - 1].
 * SetSelectedDecoration shows either every decoration or only the chosen one, and it enables or
 * disables the Edit and Delete buttons. Update polls the picker's multi-selection (its preselected
 * items) every frame, rebuilds the preview when the size of that selection changes, and enables or
 * disables Copy and Paste. The navigation handlers hide this menu's canvases, show another menu
 * and set AEEditorManager.s_eEditorState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AEEditModelDecorationsMenuLogic : MonoBehaviour
{
	/// <summary>
	/// Picker index of the current selection: 0 means "All", and any n &gt; 0 means decoration n -
	/// 1 in the actions data list.
	/// </summary>
	public int m_iCurrentlySelectedDecoration;
	
	/// <summary>
	/// Routes picker presses back into SetSelectedDecoration; it is created once, in Initialise.
	/// </summary>
	DecorationSelectedListener m_kDecorationSelectedListener;
    AEComboPicker m_kDecorationSelectedComboPicker;
	
	/// <summary>
	/// True while Update is previewing the preselected decorations instead of the single selection.
	/// When the preselection empties, this flag makes Update restore the selection view exactly
	/// once.
	/// </summary>
	public bool m_bShowingPreselectedItems;
	/// <summary>
	/// Number of non-"All" preselected items seen on the last frame. Update rebuilds the preview
	/// only when the current count differs: going from 1 to 2 items triggers a rebuild, while
	/// staying at 2 does not.
	/// </summary>
	public int m_iPreviousPreselectedItemsCount;
	
	//------------------------------------------------------------------------
    public void onPressedBackButton()
    {
		// Lose this menu.
		GameObject goMenu = GameObject.Find("UI/AEEditModelDecorationsMenu");
		if (goMenu)
		{
			// Every canvas under the menu has both its GUI colliders and its rendering switched
			// off, so the hidden menu stops taking input as well as drawing.
			Canvas[] aCanvases = goMenu.transform.GetComponentsInChildren<Canvas>();
			for (int i = 0; i < aCanvases.Length; ++ i)
			{
				AEEditorManager.SetGUICollidersEnable(aCanvases[i], false);
				aCanvases[i].enabled = false;
			}
		}
		// Get menu.
		goMenu = GameObject.Find("UI/AEMainModelSelectionMenu");
		if (goMenu)
		{
			Canvas[] aCanvases = goMenu.transform.GetComponentsInChildren<Canvas>();
			for (int i = 0; i < aCanvases.Length; ++ i)
			{
				AEEditorManager.SetGUICollidersEnable(aCanvases[i], true);
				aCanvases[i].enabled = true;
			}
		}
		
		// Remove all decorations, and then recreate them!
		// (So a little wasteful but screw it)
		AEDecorationsController kDecorationsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
		// Rebuilding from the actions data puts every decoration back on the model, replacing any
		// single-decoration or preselection preview left over from this menu.
		if (kDecorationsController != null)
		{
			kDecorationsController.CreateDecorationsFromActionsData();
		}
		
		AEEditorManager.s_eEditorState = AEEditorManager.EEditorState.E_EDITOR_STATE_SELECT_MODEL;
    }

	//------------------------------------------------------------------------
	public void onPressedCopyDecorationsButton()
    {
		// Copy currently chosen decorations to the clipboard.
		AEEditorManager.SharedInstance.m_kDecorationsClipboard.Clear();
		
		// Preselected items are the picker's multi-selection. The clipboard was emptied just
		// before, so it ends up holding only this batch.
		List<AEComboPicker.ComboPickerItem> preselectedItems = m_kDecorationSelectedComboPicker.GetPreselectedItems();
		
		for (int i = 0; i < preselectedItems.Count; ++ i)
		{
			// The "All" entry has no decoration behind it, so it is skipped. Every other item's
			// m_iIndex is its picker position, hence the - 1 below: the item at picker index 3
			// copies m_kCharacterDecorations[2].
			if (preselectedItems[i].m_strItemName != "All")
			{
				AEComboPickerItemLogic itemLogic = preselectedItems[i].m_kItemButton.GetComponent<AEComboPickerItemLogic>();
				if (itemLogic)
				{
					DecorationData decorationCopyTarget = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterDecorations[itemLogic.m_iIndex - 1];
					// The clipboard stores what CloneObject returns, not the list element itself.
					DecorationData decorationCopy = AEEditorManager.CloneObject<DecorationData>(decorationCopyTarget);
					
					AEEditorManager.SharedInstance.m_kDecorationsClipboard.Add(decorationCopy);
				}
			}
		}
		
		// Clear preselected decorations for next go.
		m_kDecorationSelectedComboPicker.ClearPreselecteds();
	}
	
	//------------------------------------------------------------------------
	public void onPressedPasteDecorationsButton()
    {
		// Paste all current clipboard decorations into this selected model.
		for (int i = 0; i < AEEditorManager.SharedInstance.m_kDecorationsClipboard.Count; ++ i)
		{
			// Each clipboard entry goes through CloneObject again before insertion, so the
			// clipboard's own objects are never placed into the model's list.
			DecorationData decorationCopy = AEEditorManager.CloneObject<DecorationData>(AEEditorManager.SharedInstance.m_kDecorationsClipboard[i]);
			
			// The label uses the same format as in DoubleCheckShowing. The item is appended at the
			// end, just as the decoration is appended to the list, which keeps picker index n
			// paired with list index n - 1.
			m_kDecorationSelectedComboPicker.AddItem(decorationCopy.m_strDecorationVisualsName + " + " + decorationCopy.m_strDecorationBehaviour.Replace("DecorationBehaviour", String.Empty));
			
			AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterDecorations.Add(decorationCopy);
			// Saves after each appended decoration, so the actions data is written once per
			// clipboard entry; an empty clipboard adds and saves nothing.
			AEEditorManager.SharedInstance.SaveActionsData(false);
		}
		
		AEDecorationsController kDecorationsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
		if (kDecorationsController != null)
		{
			kDecorationsController.CreateDecorationsFromActionsData();
		}
				
		// Returns to "All", so the preview includes the pasted decorations and Edit and Delete
		// become disabled.
		SetSelectedDecoration(0);
	}

	//------------------------------------------------------------------------
	public void onPressedNewDecorationButton()
    {
		// Lose this menu.
		GameObject goMenu = GameObject.Find("UI/AEEditModelDecorationsMenu");
		if (goMenu)
		{
			Canvas[] aCanvases = goMenu.transform.GetComponentsInChildren<Canvas>();
			for (int i = 0; i < aCanvases.Length; ++ i)
			{
				AEEditorManager.SetGUICollidersEnable(aCanvases[i], false);
				aCanvases[i].enabled = false;
			}
		}
		
		// Remove all decorations, and then the side menu will recreate with new changes!
		// (So a little wasteful but screw it)
		AEDecorationsController kDecorationsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
		if (kDecorationsController != null)
		{
			// Decorations are cleared before the edit menu opens; according to the comment above,
			// that menu recreates them with the new changes.
			kDecorationsController.RemoveAllDecorations();
		}
		
		goMenu = GameObject.Find("UI/AEEditDecorationMenu");
		if (goMenu)
		{
			Canvas[] aCanvases = goMenu.transform.GetComponentsInChildren<Canvas>();
			for (int i = 0; i < aCanvases.Length; ++ i)
			{
				AEEditorManager.SetGUICollidersEnable(aCanvases[i], true);
				aCanvases[i].enabled = true;
			}
			
			AEEditDecorationMenuLogic kDecorationMenuLogic = goMenu.GetComponent<AEEditDecorationMenuLogic>();
			if (kDecorationMenuLogic != null)
			{
				// Called only after the edit menu's canvases have been enabled, so it runs against
				// a visible menu.
				kDecorationMenuLogic.DoubleCheckShowing();
			}
		}
		
		AEEditorManager.s_eEditorState = AEEditorManager.EEditorState.E_EDITOR_STATE_EDIT_DECORATION;
    }

	//------------------------------------------------------------------------
	public void onPressedEditDecorationButton()
    {
		// Lose this menu.
		GameObject goMenu = GameObject.Find("UI/AEEditModelDecorationsMenu");
		if (goMenu)
		{
			Canvas[] aCanvases = goMenu.transform.GetComponentsInChildren<Canvas>();
			for (int i = 0; i < aCanvases.Length; ++ i)
			{
				AEEditorManager.SetGUICollidersEnable(aCanvases[i], false);
				aCanvases[i].enabled = false;
			}
		}
		
		// Remove all decorations, and then the side menu will recreate with new changes!
		// (So a little wasteful but screw it)
		AEDecorationsController kDecorationsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
		if (kDecorationsController != null)
		{
			kDecorationsController.RemoveAllDecorations();
		}
		
		goMenu = GameObject.Find("UI/AEEditDecorationMenu");
		if (goMenu)
		{
			Canvas[] aCanvases = goMenu.transform.GetComponentsInChildren<Canvas>();
			for (int i = 0; i < aCanvases.Length; ++ i)
			{
				AEEditorManager.SetGUICollidersEnable(aCanvases[i], true);
				aCanvases[i].enabled = true;
			}
			
			AEEditDecorationMenuLogic kDecorationMenuLogic = goMenu.GetComponent<AEEditDecorationMenuLogic>();
			if (kDecorationMenuLogic != null)
			{
				kDecorationMenuLogic.DoubleCheckShowing();
				// The edit menu takes a list index, so the picker index is shifted down by one.
				// Edit is only interactable while a single decoration (index > 0) is selected,
				// which keeps this value at 0 or above.
				kDecorationMenuLogic.SetCurrentDecorationEditingIdx(m_iCurrentlySelectedDecoration - 1);
			}
		}
		
		AEEditorManager.s_eEditorState = AEEditorManager.EEditorState.E_EDITOR_STATE_EDIT_DECORATION;
    }

	//------------------------------------------------------------------------
	public void onPressedDeleteDecorationButton()
    {
		// Delete this decoration.
		AEDecorationsController kDecorationsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
		if (kDecorationsController != null)
		{
			// The controller and the actions list are indexed from 0, so they receive selection -
			// 1, while the picker keeps "All" at 0 and receives the raw selection. For example,
			// selection 2 removes list item 1 and picker item 2.
			kDecorationsController.RemoveDecoration(m_iCurrentlySelectedDecoration - 1);
		}
		
		// Need to change the ComboPicker too....
		m_kDecorationSelectedComboPicker.DeleteItemAt(m_iCurrentlySelectedDecoration);
		
		// Remove actions data.
		AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterDecorations.RemoveAt(m_iCurrentlySelectedDecoration - 1);
		// Saving right after RemoveAt persists the shortened list.
		AEEditorManager.SharedInstance.SaveActionsData(false);
		
		// Falls back to "All", because the removed index no longer names the same decoration; this
		// also disables Edit and Delete.
		SetSelectedDecoration(0);
    }
	
	//------------------------------------------------------------------------
	public void SetSelectedDecoration(int iIdx)
	{
		// Stored first; Update later passes this value back in when a preselection preview ends.
		m_iCurrentlySelectedDecoration = iIdx;
		
		// Enable all if 'All' chosen.
		bool bAddAllChosen = true; // Show active view of everything - can't edit or delete though.
		// Any index above 0 names one decoration; 0, and by this test any negative value, is
		// treated as "All".
		if (m_iCurrentlySelectedDecoration > 0)
		{
			bAddAllChosen = false;
		}
		else
		{
			// In case we did this from the copy paste function, force change to 'All'.
			m_kDecorationSelectedComboPicker.SetCurrentSelected("All", string.Empty);
		}
		
		// Edit 'Edit Decoration' + 'Delete Decoration' buttons depending on if all selected.
		GameObject goModelMenu = GameObject.Find("UI/AEEditModelDecorationsMenu");
		if (goModelMenu != null)
		{
			Transform trEditButtonTransform = goModelMenu.transform.Find("ModelDecorationsCanvas/Panel/EditDecorationButton");
			if (trEditButtonTransform)
			{
				Button editButton = trEditButtonTransform.GetComponent<Button>();
				if (editButton)
				{
					// Edit and Delete act on a single decoration, so they are disabled while "All"
					// is chosen.
					editButton.interactable = !bAddAllChosen;
				}
			}
			
			Transform trDeleteButtonTransform = goModelMenu.transform.Find("ModelDecorationsCanvas/Panel/DeleteDecorationButton");
			if (trDeleteButtonTransform)
			{
				Button deleteButton = trDeleteButtonTransform.GetComponent<Button>();
				if (deleteButton)
				{
					deleteButton.interactable = !bAddAllChosen;
				}
			}
		}
		
		AEDecorationsController kDecorationsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
		if (kDecorationsController != null)
		{
			if (bAddAllChosen)
			{
				// "All" chosen: the full set is rebuilt from the actions data.
				kDecorationsController.CreateDecorationsFromActionsData();
			}
			else
			{
				// Single decoration chosen: everything is removed first, then only the chosen
				// decoration is added back.
				kDecorationsController.RemoveAllDecorations();

				AEEventsController kEventsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEEventsController>();
				if (kEventsController != null)
				{
					List<DecorationData> aDecorations = null;
					
					// The decoration list comes from the events controller's element actions data
					// when that exists, otherwise from its magic-house actions data.
					if (kEventsController.m_kElementActionsData != null)
					{
						aDecorations = kEventsController.m_kElementActionsData.m_kCharacterDecorations;
					}
					else if (kEventsController.m_kMagicHouseActionsData != null)
					{
						aDecorations = kEventsController.m_kMagicHouseActionsData.m_kCharacterDecorations;
					}
					
					// Picker index 1 selects aDecorations[0].
					int iDecorationIdx = (iIdx - 1);
					
					// The object path is the decoration's path with its visuals name appended.
					// Behaviour, JSON data and attached bone name are passed through unchanged.
					string strDecorationGOPath = aDecorations[iDecorationIdx].m_strDecorationPath + aDecorations[iDecorationIdx].m_strDecorationVisualsName;
					
					kDecorationsController.AddDecoration(AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.gameObject, strDecorationGOPath, aDecorations[iDecorationIdx].m_strDecorationBehaviour, aDecorations[iDecorationIdx].m_strDecorationJSONData, aDecorations[iDecorationIdx].m_strDecorationBoneAttached);
				}
			}
		}
	}
    
	//------------------------------------------------------------------------
    public void DoubleCheckShowing()
    {
		// Add decorations back in.
		AEDecorationsController kDecorationsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
		// Starts from the full set, which matches the "All" selection applied at the end of this
		// method.
		if (kDecorationsController != null)
		{
			kDecorationsController.CreateDecorationsFromActionsData();
		}
		
		// Set for selected.
		Transform trSelectedModel = transform.Find("Canvas/Panel/EditingModelName");
		Text pSelectedName = trSelectedModel.GetComponent<Text>();
		
		// Set name.
		string strSelectString = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.name + "\n";
		// The label is the model name, a newline, then the element name, or the magic-house name
		// when an avatar is selected. Any "(Clone)" text is then stripped from the whole string.
		if (!AEEditorManager.SharedInstance.m_bAvatarSelected)
		{
			strSelectString += AEEditorManager.SharedInstance.m_strCurrentlyEditingModelElement;
		}
		else
		{
			strSelectString += AEEditorManager.SharedInstance.m_strCurrentlyEditingModelMagicHouse;
		}
		
		strSelectString = strSelectString.Replace("(Clone)", String.Empty);
		
		pSelectedName.text = strSelectString;
		
		if (m_kDecorationSelectedComboPicker != null)
		{
			// The picker is rebuilt from scratch: "All" first, then one item per decoration in
			// list order, which is what the index - 1 mapping used elsewhere relies on.
			m_kDecorationSelectedComboPicker.Clear();
			m_kDecorationSelectedComboPicker.AddItem("All");
			
			for (int i = 0; i < AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterDecorations.Count; ++ i)
			{
				DecorationData decoration = AEEditorManager.SharedInstance.m_kCurrentlyEditingActions.m_kCharacterDecorations[i];
				
				// Visuals "Hat" with behaviour "SpinDecorationBehaviour" is listed as "Hat +
				// Spin".
				m_kDecorationSelectedComboPicker.AddItem(decoration.m_strDecorationVisualsName + " + " + decoration.m_strDecorationBehaviour.Replace("DecorationBehaviour", String.Empty));
			}
		}
		
		// Preselection tracking is reset because the picker has just been cleared.
		m_bShowingPreselectedItems = false;
		m_iPreviousPreselectedItemsCount = 0;
		
		SetSelectedDecoration(0);
    }

	//------------------------------------------------------------------------
	public void Initialise()
	{
		// The null check makes repeated calls do nothing. The picker is found under
		// "CanvasComboPicker" once, and it is initialised before the listener is attached.
		if (m_kDecorationSelectedComboPicker == null)
		{
			Transform trComboPicker = transform.Find("CanvasComboPicker");
			
			m_kDecorationSelectedComboPicker = trComboPicker.GetComponent<AEComboPicker>();
			
			m_kDecorationSelectedListener = new DecorationSelectedListener(this, m_kDecorationSelectedComboPicker);
			
			m_kDecorationSelectedComboPicker.Initialise();
			m_kDecorationSelectedComboPicker.SetListener(m_kDecorationSelectedListener);
		}
	}
	
	//------------------------------------------------------------------------
	void Awake()
	{
		// Runs at load, so the picker and listener exist before the button handlers use them.
		Initialise();
	}
	
	//------------------------------------------------------------------------
	void Update()
	{
		if (m_kDecorationSelectedComboPicker != null)
		{
			GameObject goModelMenu = GameObject.Find("UI/AEEditModelDecorationsMenu");
			// All per-frame work is skipped while the menu object can't be found.
			if (goModelMenu != null)
			{
				bool bItemPreselected = false;
				
				List<AEComboPicker.ComboPickerItem> preselectedItems = m_kDecorationSelectedComboPicker.GetPreselectedItems();
				// Counts preselections other than "All": "All" plus two decorations gives 3 - 1 =
				// 2.
				int iActualPreSelectedItems = preselectedItems.Count;
				for (int i = 0; i < preselectedItems.Count; ++ i)
				{
					if (preselectedItems[i].m_strItemName == "All")
					{
						-- iActualPreSelectedItems;
					}
				}
				
				// At least one real decoration is preselected, so that set is previewed and Copy
				// is enabled.
				if (iActualPreSelectedItems > 0)
				{
					bItemPreselected = true;
					
					// Copy over changes.
					if (iActualPreSelectedItems != m_iPreviousPreselectedItemsCount)
					{
						// Reached only when the count changes, not every frame. The model is
						// cleared and each preselected decoration is added back, using the same
						// m_iIndex - 1 mapping as the copy handler.
						AEDecorationsController kDecorationsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.GetComponent<AEDecorationsController>();
						if (kDecorationsController != null)
						{
							// Clear what we've been adding so far.
							kDecorationsController.RemoveAllDecorations();
							
							AEEventsController kEventsController = AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.GetComponent<AEEventsController>();
							if (kEventsController != null)
							{
								List<DecorationData> aDecorations = null;
								
								if (kEventsController.m_kElementActionsData != null)
								{
									aDecorations = kEventsController.m_kElementActionsData.m_kCharacterDecorations;
								}
								else if (kEventsController.m_kMagicHouseActionsData != null)
								{
									aDecorations = kEventsController.m_kMagicHouseActionsData.m_kCharacterDecorations;
								}
								
								for (int i = 0; i < preselectedItems.Count; ++ i)
								{
									if (preselectedItems[i].m_strItemName != "All")
									{
										AEComboPickerItemLogic itemLogic = preselectedItems[i].m_kItemButton.GetComponent<AEComboPickerItemLogic>();
										if (itemLogic)
										{
											int iDecorationIdx = itemLogic.m_iIndex - 1;
											
											string strDecorationGOPath = aDecorations[iDecorationIdx].m_strDecorationPath + aDecorations[iDecorationIdx].m_strDecorationVisualsName;
											
											kDecorationsController.AddDecoration(AEEditorManager.SharedInstance.m_kCurrentlyEditingModel.transform.gameObject, strDecorationGOPath, aDecorations[iDecorationIdx].m_strDecorationBehaviour, aDecorations[iDecorationIdx].m_strDecorationJSONData, aDecorations[iDecorationIdx].m_strDecorationBoneAttached);
										}
									}
								}
							}
						}
					}
					
					// Remembers the count, so the next frame with the same count skips the
					// rebuild.
					m_iPreviousPreselectedItemsCount = iActualPreSelectedItems;
					m_bShowingPreselectedItems = true;
				}
				else
				{
					// No real preselection. Resetting the count makes the next preselection
					// rebuild, and if a preview was showing, the single-selection or "All" view is
					// restored once.
					m_iPreviousPreselectedItemsCount = 0;
					
					if (m_bShowingPreselectedItems)
					{
						SetSelectedDecoration(m_iCurrentlySelectedDecoration);
						
						m_bShowingPreselectedItems = false;
					}
				}
				
				bool bPasteAvailable = false;
				// Paste depends only on the shared clipboard being non-empty, not on the picker
				// state.
				if (AEEditorManager.SharedInstance.m_kDecorationsClipboard.Count > 0)
				{
					bPasteAvailable = true;
				}
				
				// Enable 'Copy Decorations' + 'Paste Decorations' buttons depending on preselection and clipboard.
				Transform trCopyButtonTransform = goModelMenu.transform.Find("ModelDecorationsCanvas/Panel/CopyDecorationsButton");
				if (trCopyButtonTransform)
				{
					Button copyButton = trCopyButtonTransform.GetComponent<Button>();
					if (copyButton)
					{
						copyButton.interactable = bItemPreselected;
					}
				}
				
				Transform trPasteButtonTransform = goModelMenu.transform.Find("ModelDecorationsCanvas/Panel/PasteDecorationsButton");
				if (trPasteButtonTransform)
				{
					Button pasteButton = trPasteButtonTransform.GetComponent<Button>();
					if (pasteButton)
					{
						pasteButton.interactable = bPasteAvailable;
					}
				}
			}
		}
	}
	
	//------------------------------------------------------------------------
	class DecorationSelectedListener : AEComboPicker.ComboPickerListener 
	{
		/// <summary>
		/// The menu whose selection state this listener drives.
		/// </summary>
		private AEEditModelDecorationsMenuLogic m_pMenuLogic;
		private AEComboPicker m_kComboPicker;
		
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public DecorationSelectedListener(AEEditModelDecorationsMenuLogic pMenu, AEComboPicker kComboPicker)
		{
			m_pMenuLogic = pMenu;
			m_kComboPicker = kComboPicker;
		}
		
		// - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
		public override void onPressedItem(int iItemIdx)
		{
			// A plain press ends any multi-selection. Preselections are cleared and the tracking
			// fields reset, so Update neither restores the old selection on the next frame nor
			// skips the rebuild for the next preselection.
			m_kComboPicker.ClearPreselecteds();
			m_pMenuLogic.m_bShowingPreselectedItems = false;
			m_pMenuLogic.m_iPreviousPreselectedItemsCount = 0;
			
			m_pMenuLogic.SetSelectedDecoration(iItemIdx);
		}
	}
	
}
