/*
 * Builds and lays out a scrollable picker of buttons under the child "Panel", either as one
 * full-width row per item or as a grid of square cells, with label rows that break the grid.
 * AddItem, AddItemAt and AddItemSeparator instantiate prefabs and keep them in m_kItems, whose
 * list order drives the layout. m_fCurrentScrollBarHeight accumulates the content height, which
 * Update combines with the scrollbar value to offset every item each frame and to hide items
 * outside the panel. One item at a time is the current selection, shown by making its button
 * non-interactable, while m_kPreselectedItems holds a multi-selection kept in step through
 * callbacks from AEComboPickerItemLogic. Initialise must have run before any other call; it runs
 * from Awake and again, doing nothing after its first run, from each add method.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class AEComboPicker : MonoBehaviour 
{
	//--------Interfaces---------
	public abstract class ComboPickerListener
	{
		/// <summary>
		/// Called by onComboPickerClicked with the list index of the clicked item, after the
		/// selection highlight has already moved to it.
		/// </summary>
		public abstract void onPressedItem(int iItemIdx);
	}

	//--------Interfaces---------
	public abstract class ComboPickerArrowsListener
	{
		/// <summary>
		/// bIsUpArrow is true when the item's UpButton child was pressed and false for its
		/// DownButton; iItemIdx is the item's list index.
		/// </summary>
		public abstract void onPressedArrow(bool bIsUpArrow, int iItemIdx);
	}
	//------------Types---------------
	public enum EItemType {
		E_COMMON_ITEM,
		E_LABEL_ITEM
	};

	private enum EComboType {
		E_COMBO_TYPE_TEXT,
		E_COMBO_TYPE_IMAGES,
	};

	//------------Classes---------------
	public class ComboPickerItem {
		public EItemType m_eItemType;
		public string m_strItemName;
		public string m_strItemData;
		public bool m_bItemData;
		/// <summary>
		/// Label of the most recent AddItemSeparator call when the item was added, or empty if
		/// there was none; together with the name it tells apart items of the same name under
		/// different labels.
		/// </summary>
		public string m_strItemSeparator;
		public GameObject m_kItemButton;

		public ComboPickerItem() {
			m_strItemName 		= string.Empty;
			m_strItemData 		= string.Empty;
			m_strItemSeparator 	= string.Empty;
			m_kItemButton 		= null;
		}
		/// <summary>
		/// Destroys only the button object; removing the entry from m_kItems and
		/// m_kPreselectedItems is left to the caller, as DeleteItem and DeleteItemAt do.
		/// </summary>
		public void Release() {
			if(m_kItemButton!=null) {
				GameObject.Destroy(m_kItemButton);
			}
		}
	};

	//------------Members---------------
	private ComboPickerListener 		m_pListener;
	private ComboPickerArrowsListener 	m_pArrowsListener;
	
	// Setup variables
	private int						m_iMinSelectorColumns;
	/// <summary>
	/// Number of cells per row, where 1 gives full-width rows. Ctrl plus the mouse wheel in Update
	/// moves it between the value it had at Initialise and 5.
	/// </summary>
	public int 						m_iSelectorColumns;
	/// <summary>
	/// Row height in pixels, and also the cell width when there is more than one column; Update
	/// rewrites it whenever the column count changes.
	/// </summary>
	public int						m_iSelectorHeight;
	public bool						m_bMultiSelectableItems;
	public bool						m_bOrderArrows;

	// Components
	private RectTransform 			m_pPanelRectTrans;
	private Scrollbar 		  		m_kScrollBar;

	// Item separator definitions
	private const float 			c_fDefaultItemSeparation = 4.0f;
	private const float 			c_fDefaultLabelSize 	 = 50.0f;
	
	// Selector properties
	private int						m_iCurrentColumn;
	/// <summary>
	/// Total content height in pixels, grown by each add and recomputed by UpdateItemsSize; Update
	/// scrolls over the part of it that exceeds the panel height.
	/// </summary>
	private float					m_fCurrentScrollBarHeight;
	private float					m_fPanelWidth;
	private float					m_fPanelHeight;
	/// <summary>
	/// Guards Initialise so its setup runs once, however many times it is called.
	/// </summary>
	private bool					m_bInitialised = false;

	// Items
	private List<ComboPickerItem>	m_kItems;
	private List<ComboPickerItem>	m_kPreselectedItems;
	/// <summary>
	/// Button of the single current selection, kept non-interactable so it shows as selected; null
	/// when nothing is selected.
	/// </summary>
	private Button					m_pCurrentSelectedButton = null;
	/// <summary>
	/// Copied into each item added after an AddItemSeparator call; reset by Clear.
	/// </summary>
	private string					m_strLastItemSeparator   = string.Empty;

	// Functions from ComboPickerListener
	public void onComboPickerClicked(int iIdx) 
	{
		// Set interactable the last one
		if(m_pCurrentSelectedButton!=null) {
			m_pCurrentSelectedButton.interactable = true;
		}
		// Set interactable to false the new one
		Button pButton = m_kItems[iIdx].m_kItemButton.transform.GetComponent<Button>();
		if(pButton) {
			pButton.interactable = false;
			m_pCurrentSelectedButton = pButton;
		}

		// The listener runs last, so GetCurrentSelected already returns the clicked item's button
		// while the listener runs.
		if(m_pListener!=null) {
			m_pListener.onPressedItem(iIdx);
		}
	}

	public void onComboPickerDownArrowClicked(int iIdx)  
	{
		if(m_pArrowsListener!=null) {
			m_pArrowsListener.onPressedArrow(false, iIdx);
		}
	}

	public void onComboPickerUpArrowClicked(int iIdx)  
	{
		if(m_pArrowsListener!=null) {
			m_pArrowsListener.onPressedArrow(true, iIdx);
		}
	}

	/// <summary>
	/// Initialise sets both listeners to null on its first run, so listeners must be set after it,
	/// for example after Awake, or they are lost.
	/// </summary>
	public void SetListener(ComboPickerListener pListener) {
		m_pListener = pListener;
	}

	public void SetArrowsListener(ComboPickerArrowsListener pListener) {
		m_pArrowsListener = pListener;
	}

	/// <summary>
	/// Removes every item and label, destroys their buttons and resets the layout counters so that
	/// new items start at the top with no separator.
	/// </summary>
	public void Clear ()
	{
		m_kPreselectedItems.Clear();

		if(m_kItems.Count > 0) {
			// Each pass deletes exactly one entry, because the name at iItemIdx is present in the
			// list, so the list empties even when names repeat.
			for (int iItemIdx = m_kItems.Count-1; iItemIdx >= 0; iItemIdx--) {
				DeleteItem(m_kItems[iItemIdx].m_strItemName);
			}
		}
		m_fCurrentScrollBarHeight = 0.0f;
		m_iCurrentColumn = 0;
		m_strLastItemSeparator = string.Empty;
	}

	public int GetCount() {
		return m_kItems.Count;
	}

	public List<ComboPickerItem> GetPreselectedItems() {
		return m_kPreselectedItems;
	}

	/// <summary>
	/// Marks the item whose name and separator both match as selected and makes every other button
	/// interactable again, skipping entries without a Button; a null separator counts as empty. If
	/// several entries match, the last one is kept. If none match, all buttons become interactable
	/// but m_pCurrentSelectedButton keeps its old value.
	/// </summary>
	public void SetCurrentSelected(string strItemName, string strItemSeparator="") 
	{
		if(strItemSeparator==null) {
			strItemSeparator = string.Empty;
		}
		for (int iItemIdx = 0; iItemIdx < m_kItems.Count; iItemIdx++) {
			Button pButton = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<Button>();
			if(pButton) {
				if(m_kItems[iItemIdx].m_strItemName==strItemName && m_kItems[iItemIdx].m_strItemSeparator==strItemSeparator) {
					pButton.interactable = false;
					m_pCurrentSelectedButton = pButton;
				}else{
					pButton.interactable = true;
				}
			}
		}
	}

	public Button GetCurrentSelected() {
		return m_pCurrentSelectedButton;
	}

	/// <summary>
	/// True when an entry with this name and separator owns the button currently stored as
	/// selected. A null separator is treated as empty, which is how items added before any label
	/// are stored.
	/// </summary>
	public bool IsItemSelected(string strItemName, string strItemSeparator="") 
	{
		if(strItemSeparator==null) {
			strItemSeparator = string.Empty;
		}
		for (int iItemIdx = m_kItems.Count-1; iItemIdx >= 0; iItemIdx--) {
			if(m_kItems[iItemIdx].m_strItemName == strItemName && 
			   m_kItems[iItemIdx].m_strItemSeparator == strItemSeparator &&
			   m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<Button>()==m_pCurrentSelectedButton){
				return true;
			}
		}
		return false;
	}

	public void ClearPreselecteds() 
	{
		// SetPreselected(false) calls back into PreselectedItem, which removes the entry from this
		// list; walking backwards keeps the remaining indices valid while that happens.
		for (int iItemIdx = m_kPreselectedItems.Count-1; iItemIdx >= 0; iItemIdx--) {
			AEComboPickerItemLogic pItemLogic = m_kPreselectedItems[iItemIdx].m_kItemButton.transform.GetComponent<AEComboPickerItemLogic>();
			pItemLogic.SetPreselected(false);
		}
		m_kPreselectedItems.Clear();
	}

	public void SetAllPreSelected() 
	{
		// Clearing first empties the list, so the callbacks from SetPreselected(true) below
		// rebuild it with each entry once, in list order.
		ClearPreselecteds();
		for (int iItemIdx = 0; iItemIdx < m_kItems.Count; iItemIdx++) {
			AEComboPickerItemLogic pItemLogic = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<AEComboPickerItemLogic>();
			pItemLogic.SetPreselected(true);
		}
	}

	/// <summary>
	/// Callback from AEComboPickerItemLogic.SetPreselected that keeps m_kPreselectedItems in step
	/// with the item's own flag by matching on its component. Unselecting drops the first matching
	/// entry; selecting appends the entry without checking whether it is already present.
	/// </summary>
	public void PreselectedItem(AEComboPickerItemLogic pItemLogic, bool bPreselected) 
	{
		// Unselect
		if(!bPreselected) {
			for (int iItemIdx = 0; iItemIdx < m_kPreselectedItems.Count; iItemIdx++) {
				AEComboPickerItemLogic pPreLogic = m_kPreselectedItems[iItemIdx].m_kItemButton.transform.GetComponent<AEComboPickerItemLogic>();
				if(pPreLogic==pItemLogic) {
					m_kPreselectedItems.RemoveAt(iItemIdx);
					break;
				}
			}
		}else{
			for (int iItemIdx = 0; iItemIdx < m_kItems.Count; iItemIdx++) {
				AEComboPickerItemLogic pItemCopy = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<AEComboPickerItemLogic>();
				if(pItemCopy==pItemLogic) {
					m_kPreselectedItems.Add(m_kItems[iItemIdx]);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Appends at the end of the list; Initialise runs first so that m_kItems exists when its Count
	/// is read.
	/// </summary>
	public void AddItem (string strItemName, string strItemData="", bool bItemData=false, Texture2D kButtonTexture=null)
	{
		Initialise();
		AddItemAt(strItemName, m_kItems.Count, strItemData, bItemData, kButtonTexture);
	}

	/// <summary>
	/// Instantiates an item button under Panel, sizes it, records it in m_kItems at iIndexAt and
	/// lays everything out at once. Nothing happens when the child Panel is missing. iIndexAt must
	/// lie between 0 and the current count, as List.Insert requires.
	/// </summary>
	public void AddItemAt (string strItemName, int iIndexAt, string strItemData="", bool bItemData=false, Texture2D kButtonTexture=null)
	{
		Initialise();

		// AddPanel Parent and disables interactions
		Transform pPanel = transform.Find("Panel");
		if(pPanel!=null) 
		{
			// Create the button
			GameObject pButton = GameObject.Instantiate( Resources.Load("ActionsEditorRes/Prefab/UI/ComboBoxItem") as GameObject );
			if (pButton != null) 
			{
				// Without order arrows, only the arrow images are hidden; their child buttons stay
				// in place.
				if(!m_bOrderArrows) {
					Transform pButtonTransDA = pButton.transform.Find("DownButton");
					if(pButtonTransDA!=null) {
						Image pUpArrow = pButtonTransDA.GetComponent<Image>();
						if(pUpArrow) {
							pUpArrow.enabled = false;
						}
					}
					Transform pButtonTransUA = pButton.transform.Find("UpButton");
					if(pButtonTransUA!=null) {
						Image pDownArrow = pButtonTransUA.GetComponent<Image>();
						if(pDownArrow) {
							pDownArrow.enabled = false;
						}
					}
				}
				
				AEComboPickerItemLogic pItemLogic = pButton.transform.GetComponent<AEComboPickerItemLogic>();
				// Click handlers send this stored index back, so it must stay equal to the entry's
				// position in m_kItems.
				pItemLogic.SetButtonIdx(iIndexAt);
				pItemLogic.SetMultiSelectableItem(m_bMultiSelectableItems);

				// And assign to transform
				pButton.transform.SetParent(pPanel.transform,false);
				pButton.transform.localPosition = Vector3.zero;

				//------------- Set the Text ---------------
				Text pTextLabel = pButton.GetComponentInChildren<Text>();
				pTextLabel.text = strItemName;
				RectTransform pRectTrans = pButton.transform.GetComponent<RectTransform>();
				pRectTrans.localScale = new Vector3(1,1,1);

				// With one column a row is as wide as the panel; with several columns each cell is
				// a square of side m_iSelectorHeight.
				if(m_iSelectorColumns==1) {
					pRectTrans.sizeDelta  = new Vector2(m_pPanelRectTrans.sizeDelta.x, m_iSelectorHeight);
				}else{
					pRectTrans.sizeDelta  = new Vector2(m_iSelectorHeight, m_iSelectorHeight);
				}

				if(kButtonTexture!=null) {
					pItemLogic.SetButtonTexture(kButtonTexture);
					RawImage pImage = pButton.transform.GetComponent<RawImage>();
					if(pImage!=null) {
						pImage.texture = kButtonTexture;
						pImage.color = Color.white;
						// The texture is scaled so that its longer side equals m_iSelectorHeight
						// while keeping its aspect ratio: a 200x100 texture with height 80 gives a
						// ratio of 0.4 and an 80x40 button.
						float fSizeRelation = kButtonTexture.width;
						if(kButtonTexture.height>fSizeRelation) {
							fSizeRelation = kButtonTexture.height;
						}
						// Set new image size
						float fGivenSizeRelation 	= m_iSelectorHeight/fSizeRelation;
						float fNewWidth 			= kButtonTexture.width  * fGivenSizeRelation;
						float fNewHeight 			= kButtonTexture.height * fGivenSizeRelation;
						RectTransform pButtonTrans	= pButton.transform.GetComponent<RectTransform>();
						pButtonTrans.sizeDelta 		= new Vector2(fNewWidth, fNewHeight);
					}
				}else{
					// Set default color
					RawImage pImage = pButton.transform.GetComponent<RawImage>();
					pImage.color = new Color(0.70f,0.75f,1.0f,1.0f);
				}
			}

			// Add to the current list
			ComboPickerItem kNewItem  = new ComboPickerItem();
			kNewItem.m_eItemType 	  = EItemType.E_COMMON_ITEM;
			kNewItem.m_strItemName    = strItemName;
			kNewItem.m_kItemButton    = pButton; 
			kNewItem.m_strItemData    = strItemData; 
			kNewItem.m_bItemData      = bItemData; 
			kNewItem.m_strItemSeparator = m_strLastItemSeparator;

			// Inserting shifts every later entry down one place, so their stored button indices
			// are raised by one to match.
			m_kItems.Insert(iIndexAt, kNewItem);
			for (int iItemIdx = iIndexAt+1; iItemIdx < m_kItems.Count; iItemIdx++) {
				AEComboPickerItemLogic pItemLogic = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<AEComboPickerItemLogic>();
				pItemLogic.SetButtonIdx(pItemLogic.m_iIndex+1);
			}

			//----- Define the place -----
			m_iCurrentColumn++;
			// The first item of a row adds a row height plus the 4-pixel gap, and the rest of the
			// row adds nothing. With 3 columns and height 80, seven appended items start rows at
			// the 1st, 4th and 7th item, adding 252. The column counter ignores iIndexAt, so it
			// tracks the number of additions rather than where each item went.
			if(m_iCurrentColumn==1) {
				m_fCurrentScrollBarHeight += m_iSelectorHeight + c_fDefaultItemSeparation;
			}
			if(m_iCurrentColumn >= m_iSelectorColumns) {
				m_iCurrentColumn = 0;
			}

			// Runs the layout pass now, so the new button is placed and shown or hidden before the
			// next frame.
			Update();
		}
	}

	/// <summary>
	/// Adds a label row 30 pixels high at the end of the list and makes its text the separator for
	/// later items; following items start a new row.
	/// </summary>
	public void AddItemSeparator(string strLabel) 
	{
		Initialise();
		
		// AddPanel Parent and disables interactions
		Transform pPanel = transform.Find("Panel");
		if(pPanel!=null) 
		{
			// Create the button
			GameObject pButton = GameObject.Instantiate( Resources.Load("ActionsEditorRes/Prefab/UI/ComboBoxSeparator") as GameObject );
			if (pButton != null) 
			{
				// And assign to transform
				pButton.transform.SetParent(pPanel.transform,false);
				//------------- Set the Text ---------------
				Text pTextLabel = pButton.GetComponentInChildren<Text>();
				pTextLabel.text = strLabel;
				RectTransform pRectTrans = pButton.transform.GetComponent<RectTransform>();
				pRectTrans.localScale = new Vector3(1,1,1);
				
				if(m_iSelectorColumns==1) {
					pRectTrans.sizeDelta  = new Vector2(m_pPanelRectTrans.sizeDelta.x, 30);
				}else{
					pRectTrans.sizeDelta  = new Vector2(m_iSelectorHeight, 30);
				}
			}
			
			// Add to the current list
			ComboPickerItem kNewItem  = new ComboPickerItem();
			kNewItem.m_eItemType 	  = EItemType.E_LABEL_ITEM;
			kNewItem.m_strItemName    = strLabel;
			kNewItem.m_kItemButton    = pButton; 
			m_kItems.Add(kNewItem);

			//----- Define the place -----
			m_iCurrentColumn 		   = 0;
			// Only the fixed label height is added here; UpdateItemsSize also counts the partial
			// row that a label closes.
			m_fCurrentScrollBarHeight += c_fDefaultLabelSize;
			m_strLastItemSeparator 	   = strLabel;
		}
	}

	/// <summary>
	/// Matches by reference, so pItem must be an entry obtained from this picker, such as from
	/// GetItemAtIdx; any other object changes nothing.
	/// </summary>
	public void UpdateItemName(ComboPickerItem pItem, string strItemName) 
	{
		for (int iItemIdx = 0; iItemIdx < m_kItems.Count; iItemIdx++) {
			if(m_kItems[iItemIdx] == pItem) {
				m_kItems[iItemIdx].m_strItemName = strItemName;
				Text pTextLabel = m_kItems[iItemIdx].m_kItemButton.GetComponentInChildren<Text>();
				pTextLabel.text = strItemName;
				break;
			}
		}
	}

	/// <summary>
	/// Reapplies button sizes from the current column count and height, and recomputes the content
	/// height from scratch by walking the list in the same order as Update lays items out.
	/// </summary>
	public void UpdateItemsSize() 
	{
		m_fCurrentScrollBarHeight = 0;
		int iCurrentColumn = 0;
		for (int iItemIdx = 0; iItemIdx < m_kItems.Count; iItemIdx++) {
			if(m_kItems[iItemIdx].m_eItemType == EItemType.E_COMMON_ITEM) 
			{
				RectTransform pItemRect = m_kItems[iItemIdx].m_kItemButton.GetComponent<RectTransform>();
				if(m_iSelectorColumns==1) {
					pItemRect.sizeDelta  = new Vector2(m_pPanelRectTrans.sizeDelta.x, m_iSelectorHeight);
				}else{
					pItemRect.sizeDelta  = new Vector2(m_iSelectorHeight, m_iSelectorHeight);
				}

				AEComboPickerItemLogic pItemLogic = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<AEComboPickerItemLogic>();
				if(pItemLogic.m_pButtonTexture!=null) {
					RawImage pImage = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<RawImage>();
					if(pImage!=null) {
						pImage.color = Color.white;
						float fSizeRelation = pItemLogic.m_pButtonTexture.width;
						if(pItemLogic.m_pButtonTexture.height>fSizeRelation) {
							fSizeRelation = pItemLogic.m_pButtonTexture.height;
						}
						// Set new image size
						float fGivenSizeRelation 				= m_iSelectorHeight/fSizeRelation;
						float fNewWidth 						= pItemLogic.m_pButtonTexture.width  * fGivenSizeRelation;
						float fNewHeight 						= pItemLogic.m_pButtonTexture.height * fGivenSizeRelation;
						RectTransform pButtonTrans				= m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<RectTransform>();
						pButtonTrans.sizeDelta 					= new Vector2(fNewWidth, fNewHeight);
					}
				}else{
					// Set default color
					RawImage pImage = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<RawImage>();
					pImage.color = new Color(0.70f,0.75f,1.0f,1.0f);
				}

				//----- Define the place -----
				iCurrentColumn++;
				if(iCurrentColumn==1) {
					m_fCurrentScrollBarHeight += m_iSelectorHeight + c_fDefaultItemSeparation;
				}
				if(iCurrentColumn >= m_iSelectorColumns) {
					iCurrentColumn = 0;
				}
				
			}else{
				// A label after a partly filled row adds one more row height before its own 50
				// pixels, and the next item then starts a new row.
				if(iCurrentColumn!=0) {
					m_fCurrentScrollBarHeight += m_iSelectorHeight + c_fDefaultItemSeparation;
				}
				iCurrentColumn = 0;
				m_fCurrentScrollBarHeight += c_fDefaultLabelSize;
			}
		}
	}

	/// <summary>
	/// Removes the first entry with this name, a label of that name included, destroys its button,
	/// lowers the stored index of every later button by one and returns the removed index, or -1 if
	/// nothing matched.
	/// </summary>
	public int DeleteItem (string strItemName)
	{
		int iIdxAt = -1;
		for (int iItemIdx = 0; iItemIdx < m_kItems.Count; iItemIdx++) {
			if(m_kItems[iItemIdx].m_strItemName == strItemName) {
				// Ensure its removed from the preselected list
				for (int iPIdx = 0; iPIdx < m_kPreselectedItems.Count; iPIdx++) {
					if(m_kPreselectedItems[iPIdx] == m_kItems[iItemIdx]) {
						m_kPreselectedItems.RemoveAt(iPIdx);
						break;
					}
				}
				// Delete this line!
				m_kItems[iItemIdx].Release();
				m_kItems.RemoveAt(iItemIdx);
				iIdxAt = iItemIdx;
				break;
			}
		}
		if(iIdxAt!=-1) {
			for (int iItemIdx = iIdxAt; iItemIdx < m_kItems.Count; iItemIdx++) {
				AEComboPickerItemLogic pItemLogic = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<AEComboPickerItemLogic>();
				pItemLogic.SetButtonIdx(pItemLogic.m_iIndex-1);
			}
		}
		return iIdxAt;
	}

	/// <summary>
	/// Same removal as DeleteItem but by position; an out-of-range index returns -1 and changes
	/// nothing.
	/// </summary>
	public int DeleteItemAt (int iIdx)
	{
		if(iIdx >= 0 && iIdx < m_kItems.Count) {
			int iIdxAt = iIdx;
			// Ensure its removed from the preselected list
			for (int iPIdx = 0; iPIdx < m_kPreselectedItems.Count; iPIdx++) {
				if(m_kPreselectedItems[iPIdx] == m_kItems[iIdx]) {
					m_kPreselectedItems.RemoveAt(iPIdx);
					break;
				}
			}
			// Delete this line!
			m_kItems[iIdx].Release();
			m_kItems.RemoveAt(iIdx);

			if(iIdxAt!=-1) {
				for (int iItemIdx = iIdxAt; iItemIdx < m_kItems.Count; iItemIdx++) {
					AEComboPickerItemLogic pItemLogic = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<AEComboPickerItemLogic>();
					pItemLogic.SetButtonIdx(pItemLogic.m_iIndex-1);
				}
			}
			return iIdxAt;
		}
		return -1;
	}

	/// <summary>
	/// Returns null for an out-of-range index instead of throwing.
	/// </summary>
	public ComboPickerItem GetItemAtIdx (int iItemIdx)
	{
		if(iItemIdx >= 0 && iItemIdx < m_kItems.Count) {
			return m_kItems[iItemIdx];
		}
		return null;
	}

	public bool GetItemExists (string strItemName)
	{
		for (int iItemIdx = 0; iItemIdx < m_kItems.Count; iItemIdx++) {
			if(m_kItems[iItemIdx].m_strItemName == strItemName) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first match by name only, ignoring the separator, or -1 when the name is absent.
	/// </summary>
	public int GetIndexOfItem (string strItemName)
	{
		for (int iItemIdx = 0; iItemIdx < m_kItems.Count; iItemIdx++) {
			if(m_kItems[iItemIdx].m_strItemName == strItemName) {
				return iItemIdx;
			}
		}
		return -1;
	}

	/// <summary>
	/// Resets all selections
	/// </summary>
	public void UnselectAll()
	{
		ClearPreselecteds();
		if(m_pCurrentSelectedButton!=null) {
			m_pCurrentSelectedButton.interactable = true;
			m_pCurrentSelectedButton = null;
		}
	}

	//------------Public/Private function used to setup the selector ---------------
	public void Initialise ()
	{
		// Creates the lists, finds the Panel and PanelScrollbar/Scrollbar children and caches the
		// panel size used by layout. The scrollbar child must exist, since its component is read
		// without a check.
		if(!m_bInitialised) {
			if(m_kItems==null) {
				m_kItems = new List<ComboPickerItem>();
			}

			if(m_kPreselectedItems==null) {
			 	m_kPreselectedItems = new List<ComboPickerItem>();
			}

			m_pListener 		= null;
			m_pArrowsListener 	= null;

			// AddPanel Parent and disables interactions
			Transform pPanel = transform.Find("Panel");
			if(pPanel!=null) {
				m_pPanelRectTrans 	= pPanel.GetComponent<RectTransform>();

				m_fPanelWidth 		= m_pPanelRectTrans.sizeDelta.x;
				m_fPanelHeight 		= m_pPanelRectTrans.sizeDelta.y;
			}
			
			// Get scroll-bars transforms
			Transform pScrollBar 		= transform.Find("PanelScrollbar/Scrollbar");
			m_kScrollBar 				= pScrollBar.GetComponent<Scrollbar>();

			m_iCurrentColumn 			= 0;
			m_pCurrentSelectedButton 	= null;

			// The column count set before initialisation becomes the lowest value the Ctrl plus
			// wheel zoom can return to.
			m_iMinSelectorColumns		= m_iSelectorColumns;
			
			m_bInitialised=true;
		}
	}

	private void Awake ()
	{
		Initialise();
	}

	//---------------------------------------------------------------------------
	void Update () 
	{ 
		// Ctrl plus the wheel over this picker changes the column count: scrolling down adds a
		// column, up to 5, and scrolling up removes one, down to the starting count. The hover
		// test checks whether the shared mouse-over path string contains this object's path.
		if(AEGUIMouse.s_strCurrentMouseOverGUI.Contains(AEEditorManager.GetGameObjectPath(gameObject)) && 
		   AEGUIMouse.s_bPressingLeftControl) {
			if(Input.GetAxis("Mouse ScrollWheel") < 0) {
				// Decrease
				m_iSelectorColumns++;
				if(m_iSelectorColumns > 5) {
					m_iSelectorColumns = 5;
				}
				// Update!
				m_iSelectorHeight = (int)((m_fPanelWidth) / (m_iSelectorColumns+0.2f));
				UpdateItemsSize();
			}
			if(Input.GetAxis("Mouse ScrollWheel") > 0) {
				// Increase
				m_iSelectorColumns--;
				if(m_iSelectorColumns < m_iMinSelectorColumns) {
					m_iSelectorColumns = m_iMinSelectorColumns;
				}
				// Update!
				m_iSelectorHeight = (int)((m_fPanelWidth) / (m_iSelectorColumns+0.2f));
				UpdateItemsSize();
			}
		}

		//--------------------
		float fCurrentScrollY = m_kScrollBar.value * ((float)m_fCurrentScrollBarHeight-m_fPanelHeight);
		// Update our buttons
		int   iCurrentRow = 0;
		// fCurrentScrollY is the scrollbar value times the content overflow, so content 600 high
		// in a 400-pixel panel at value 0.5 moves every item up by 100. iHeightStart is the top of
		// the current row, going negative downward from the panel top.
		float iHeightStart = 0;

		for (int iItemIdx = 0; iItemIdx < m_kItems.Count; iItemIdx++) {
			// Get our rect
			RectTransform pItemRect = m_kItems[iItemIdx].m_kItemButton.transform.GetComponent<RectTransform>();
			// Horizontal offset of a cell within its slot: half the panel width for full-width
			// rows, or half the cell size in a grid.
			float fCol = m_fPanelWidth * 0.5f;
			if(m_iSelectorColumns!=1) {
				fCol = m_iSelectorHeight * 0.5f;
			}
			float fItemX = 0;
			float fItemY = 0;

			if(m_kItems[iItemIdx].m_eItemType == EItemType.E_COMMON_ITEM) {
				// Side of the current column
				fItemX = (iCurrentRow * m_iSelectorHeight) + (iCurrentRow * m_iSelectorColumns) + fCol;
				fItemY = fCurrentScrollY + iHeightStart + (-m_iSelectorHeight * 0.5f);
			}else if(m_kItems[iItemIdx].m_eItemType == EItemType.E_LABEL_ITEM) {
				// A label after a partly filled row first moves down past that row, so the label
				// starts on its own line.
				if(iCurrentRow!=0) {
					iHeightStart += -m_iSelectorHeight-c_fDefaultItemSeparation;
					iCurrentRow = 0;
				}
				fItemX = (pItemRect.sizeDelta.x * 0.5f) + c_fDefaultItemSeparation;
				fItemY = fCurrentScrollY + iHeightStart + (-c_fDefaultLabelSize * 0.5f);
			}

			// An item is deactivated when a point 0.4 of its height above or below its anchored
			// position falls outside the range from 0 down to -m_fPanelHeight.
			pItemRect.anchoredPosition = new Vector2(fItemX, fItemY);
			// Check if it's on bound
			if(pItemRect.anchoredPosition.y - (pItemRect.sizeDelta.y*0.4f)<-m_fPanelHeight || 
			   pItemRect.anchoredPosition.y + (pItemRect.sizeDelta.y*0.4f)>0) {
				m_kItems[iItemIdx].m_kItemButton.SetActive(false);
			}else{
				m_kItems[iItemIdx].m_kItemButton.SetActive(true);
			}

			if(m_kItems[iItemIdx].m_eItemType == EItemType.E_COMMON_ITEM) {
				// A full row moves the row top down by one cell height plus the 4-pixel gap; a
				// label moves it down by 50 and resets the column.
				iCurrentRow++;
				if(iCurrentRow >= m_iSelectorColumns) {
					iHeightStart += -m_iSelectorHeight-c_fDefaultItemSeparation;
					iCurrentRow = 0;
				}
			}else if(m_kItems[iItemIdx].m_eItemType == EItemType.E_LABEL_ITEM) {
				iHeightStart += -c_fDefaultLabelSize;
				iCurrentRow = 0;
			}
		}
	}
}
