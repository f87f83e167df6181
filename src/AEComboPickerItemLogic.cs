/*
 * Gives each button created by AEComboPicker its own state, namely the item's list index, an
 * optional texture and a preselection flag, and routes clicks back to the picker. Start rebinds
 * the click event of the button and of its UpButton and DownButton children to handlers that find
 * the picker two levels up (button, Panel, picker) and pass along the stored index. When
 * multi-selection is on, a right click toggles preselection, recolours the button and reports to
 * the picker so that its preselected list follows.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AEComboPickerItemLogic : MonoBehaviour, IPointerClickHandler
{
	//------------ Members ---------------
	public int 				 m_iIndex;
	public Texture2D 		 m_pButtonTexture;
	public bool				 m_bPreselected;
	public bool			  	 m_bMultiSelectableItem;


	//---------------------------------------------------------------------------
	void Awake()
	{
		// Resets every field; the picker sets index, texture and multi-selection only after
		// Instantiate, by which point Awake has already run for an active prefab, so those values
		// survive.
		m_bMultiSelectableItem 	= false;
		m_pButtonTexture       	= null;
		m_iIndex 				= -1;
		m_bPreselected 			= false;
	}
	//---------------------------------------------------------------------------
	void Start() 
	{ 
		// Each onClick is replaced with a fresh event, so listeners set on the prefab are dropped
		// and only these handlers remain.
		Button pButton = transform.GetComponent<Button>();
		Button.ButtonClickedEvent pButtonEvent = new Button.ButtonClickedEvent();
		pButtonEvent.AddListener(onButtonPressed);
		pButton.onClick = pButtonEvent;

		//------ Up and down buttons -------
		if(transform.Find("DownButton")!=null) {
			Button pUpButton = transform.Find("DownButton").GetComponent<Button>();
			Button.ButtonClickedEvent pUpButtonEvent = new Button.ButtonClickedEvent();
			pUpButtonEvent.AddListener(onDownArrowButtonPressed);
			pUpButton.onClick = pUpButtonEvent;
		}
		if(transform.Find("UpButton")!=null) {
			Button pDownButton = transform.Find("UpButton").GetComponent<Button>();
			Button.ButtonClickedEvent pDownButtonEvent = new Button.ButtonClickedEvent();
			pDownButtonEvent.AddListener(onUpArrowButtonPressed);
			pDownButton.onClick = pDownButtonEvent;
		}
	}

	//---------------------------------------------------------------------------
	public void onButtonPressed()  
	{
		// The button is parented to Panel, which is a child of the picker, so the grandparent
		// holds AEComboPicker.
		Transform pCurrTrans = transform.parent.parent.transform;

		// Comboselector?
		AEComboPicker pComboPicker = pCurrTrans.GetComponent<AEComboPicker>();
		if(pComboPicker) {
			pComboPicker.onComboPickerClicked(m_iIndex);
		}
		// Comboselector
		if(pCurrTrans.parent != null) {
			// The same click also goes to an AEComboList one level above the picker, if that
			// object has one.
			pCurrTrans = pCurrTrans.parent;
			
			AEComboList pComboSelector = pCurrTrans.GetComponent<AEComboList>();
			if(pComboSelector) {
				pComboSelector.onComboListClicked(m_iIndex);
			}
		}
	}

	//---------------------------------------------------------------------------
	public void onUpArrowButtonPressed()  
	{
		Transform pCurrTrans = transform.parent.parent.transform;

		// Comboselector?
		AEComboPicker pComboPicker = pCurrTrans.GetComponent<AEComboPicker>();
		if(pComboPicker) {
			pComboPicker.onComboPickerUpArrowClicked(m_iIndex);
		}
	}

	//---------------------------------------------------------------------------
	public void onDownArrowButtonPressed()  
	{
		Transform pCurrTrans = transform.parent.parent.transform;

		// Comboselector?
		AEComboPicker pComboPicker = pCurrTrans.GetComponent<AEComboPicker>();
		if(pComboPicker) {
			pComboPicker.onComboPickerDownArrowClicked(m_iIndex);
		}
	}

	//---------------------------------------------------------------------------
	public void SetButtonIdx(int iIndex)
	{
		m_iIndex = iIndex;
	}

	//---------------------------------------------------------------------------
	public void SetMultiSelectableItem(bool bSelectable)
	{
		m_bMultiSelectableItem = bSelectable;
	}
		
	//---------------------------------------------------------------------------
	public void SetButtonTexture(Texture2D pTexture)
	{
		m_pButtonTexture = pTexture;
	}


	//---------------------------------------------------------------------------
	public void SetPreselected(bool bValue)
	{
		// Preselected buttons turn green; unselected ones return to the same blue tint the picker
		// gives items without a texture.
		m_bPreselected = bValue;
		
		RawImage pImage = transform.GetComponent<RawImage>();
		if(m_bPreselected) {
			pImage.color = new Color(0.75f,1.0f,0.7f,1.0f);
		}else{
			pImage.color = new Color(0.7f,0.75f,1.0f,1.0f);
		}

		// Reporting to the picker adds or removes the entry in its preselected list;
		// ClearPreselecteds and SetAllPreSelected rely on this callback.
		Transform pCurrTrans = transform.parent.parent.transform;
		AEComboPicker pComboPicker = pCurrTrans.GetComponent<AEComboPicker>();
		if(pComboPicker) {
			pComboPicker.PreselectedItem(this, m_bPreselected);
		}
	}

	//---------------------------------------------
	#region IPointerClickHandler Methods -
	
	public void OnPointerClick( PointerEventData eventData )
	{ 
		// Left clicks go through the Button onClick set in Start. Here only a right click acts,
		// toggling preselection when the picker enabled multi-selection; middle clicks are
		// ignored.
		if(m_bMultiSelectableItem) {
			if(eventData.button == PointerEventData.InputButton.Middle) {
			}else if(eventData.button == PointerEventData.InputButton.Right) {
				SetPreselected(!m_bPreselected);
			}
		}
	}
	#endregion
}
