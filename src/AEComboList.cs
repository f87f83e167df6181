using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AEComboList : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	public static readonly int	MAX_ITEMS = 12; // The maximum number if items that can be visible at any given time

	// Call backs for the combo list
	abstract public class ComboListListener
	{
		abstract public void onPressedListItem (int iItemIdx);
	};

	// Combo box item
	public class ComboListItem
	{
		public ComboListItem()
		{
			m_strItemName = string.Empty;
		}

		public void Release()
		{
			if(m_kItemButton != null)
			{
				Destroy (m_kItemButton);
			}
		}
		public string		m_strItemName;
		public GameObject	m_kItemButton;
	};

	private ComboListListener			m_pListener;				// The listener  
	private RectTransform				m_pPanelRectTrans;			// The transform for the panel
	private Text						m_pSelectedText;			// The text window that shows the selected item in the combo list
	public bool							m_bIsAppearingUp;			// Is the list appearing up the screen or down
	public int							m_iSelectorHeight;			// The height of the selector box
	private float						m_fPanelWidth;				// The width of the panel itself
	private float						m_fPanelHeight;				// The height of the panel itself
	public bool							m_bIsShowingListItems;		// Is the combo list OPEN
	public Canvas						m_kListItemsCanvas;			// The canvas object for the combo list (which is hidden initially)
	private List< ComboListItem >		m_kItems;					// The item lsit
	private bool						m_bIsPointerInsideList;		// Is the mouse pointer inside the list
	private int							m_iListItemOffset;			// The offset from the start of the list for the items (used for scrolling and moving items)

	// ================================================================ 
	void Awake()
	{
		m_kItems						= new List< ComboListItem >();
		m_pListener						= null;
		// Awake depends on the Panel/ListItemsCanvas, Panel/SelectedText and Panel/OpenListButton
		// children, and throws if any of them is missing.
		Transform tmpTrans				= transform.Find ("Panel/ListItemsCanvas");
		m_kListItemsCanvas				= tmpTrans.GetComponent<Canvas>();
		m_bIsShowingListItems			= false;
		Transform selectedTextTrans		= transform.Find ("Panel/SelectedText");
		m_pSelectedText					= selectedTextTrans.GetComponent<Text>();

		// The open button
		Transform openListButtonTrans	= transform.Find ("Panel/OpenListButton");
		Button openListButton			= openListButtonTrans.GetComponent<Button>();
		Button.ButtonClickedEvent cb	= new Button.ButtonClickedEvent();
		cb.AddListener(onOpenComboList);
		// Assigning a new event replaces any click listeners set up on the button in the prefab.
		openListButton.onClick         = cb;

		Transform panelTrans			= transform.Find ("Panel");
		// If Panel is missing, m_pPanelRectTrans stays null and AddItem throws when it sizes
		// buttons.
		if(panelTrans != null)
		{
			m_pPanelRectTrans	= panelTrans.GetComponent<RectTransform>();
			m_fPanelWidth		= m_pPanelRectTrans.sizeDelta.x;
			m_fPanelHeight		= m_pPanelRectTrans.sizeDelta.y;
		}
	}

	// ================================================================ 
	public void onOpenComboList()
	{
		// This toggles, so pressing the open button a second time closes the list.
		m_bIsShowingListItems = !m_bIsShowingListItems;
		m_kListItemsCanvas.GetComponent<Canvas>().enabled = m_bIsShowingListItems;
	}

	// ================================================================ 
	// Someone has pressed a button
	public void onComboListClicked(int iIdx)
	{
		m_bIsShowingListItems = false;
		m_kListItemsCanvas.GetComponent<Canvas>().enabled = m_bIsShowingListItems;
		// The index must be valid for m_kItems, or this throws before the listener is told.
		m_pSelectedText.text = m_kItems[ iIdx ].m_strItemName;
		if(m_pListener != null)
		{
			m_pListener.onPressedListItem (iIdx);
		}
	}

	// ================================================================	
	// Set the listener
	public void	SetListener(ComboListListener pListener)
	{
		m_pListener = pListener;
	}

	// ================================================================	
	// Add in an item to the combo list, consisting of just the text
	public void AddItem(string strItemName)
	{
		Transform tmpListTrans = transform.Find ("Panel/ListItemsCanvas");
		if(tmpListTrans != null)
		{
			// The prefab is loaded again for every item added, and the path has to exist under a
			// Resources folder.
			GameObject itemButton = Instantiate (Resources.Load("ActionsEditorRes/Prefab/UI/ComboListItemButton") as UnityEngine.GameObject) as GameObject;
			if(itemButton != null)
			{
				AEComboPickerItemLogic item	= itemButton.transform.GetComponent<AEComboPickerItemLogic>();
				// The button index is set before the item joins m_kItems, so it matches that
				// item's position in the list and the index later sent to onComboListClicked.
				item.SetButtonIdx( m_kItems.Count );

				itemButton.transform.SetParent(tmpListTrans.transform, false);
				Text buttonText = itemButton.GetComponentInChildren<Text>();
				buttonText.text = strItemName;

				RectTransform buttonRect = itemButton.transform.GetComponent<RectTransform>();
				float directionMod = 1.0f;
				if(!m_bIsAppearingUp)
				{
					directionMod = -1.0f;
				}
				// Items are spaced 30 units apart, starting one slot away from the selector. The
				// third item (Count 2) sits at y = 90 opening up or -90 opening down.
				buttonRect.localPosition = new Vector3(-3f, (m_kItems.Count + 1) * 30 * directionMod, 0f);
				buttonRect.localScale = new Vector3(1f, 1f, 1f);
				buttonRect.sizeDelta = new Vector2 (m_pPanelRectTrans.sizeDelta.x, m_iSelectorHeight);
			}

			// The item is recorded even when the prefab fails to load, so indices keep lining up
			// with names. Its m_kItemButton is never set here, so Release has nothing to destroy.
			ComboListItem	comboItem	= new ComboListItem();
			comboItem.m_strItemName		= strItemName;
			m_kItems.Add (comboItem);
		}
	}

	// ================================================================	
	// Check to see if a specific entry in the combo list exists
	public bool		GetItemExists(string strItem)
	{
		for(int iItr=0; iItr<m_kItems.Count; ++iItr)
		{
			if(m_kItems[ iItr].m_strItemName == strItem)
			{
				return true;
			}
		}
		return false;
	}

	// ================================================================
	// Get an item from the specified index
	public ComboListItem	GetItemAtIdx(int iItemIdx)
	{
		// Out of range indices give null instead of throwing.
		if(iItemIdx >= 0 && iItemIdx < m_kItems.Count)
		{
			return m_kItems[ iItemIdx ];
		}
		return null;
	}

	// ================================================================
	// Set the text to be displayed in the box.  Useful after a reset
	public void		SetText(string strValue)
	{
		m_pSelectedText.text = strValue;
	}

	// ================================================================ 
	public void		SetEnabled(bool bValue)
	{
		if(bValue == false)
		{
			m_bIsShowingListItems = false;
			m_kListItemsCanvas.GetComponent<Canvas>().enabled = m_bIsShowingListItems;
			m_pSelectedText.text = string.Empty;
		}
		// The open button is looked up every call and its state follows bValue both ways. Only
		// disabling closes the list and clears the text.
		Transform tmpListTrans = transform.Find ("Panel/OpenListButton");
		Button tmpButton = tmpListTrans.GetComponent<Button>();
		tmpButton.interactable = bValue;
	}

	// ================================================================ 
	public void		DoubleCheckShowing()
	{
		SetEnabled (false);
	}

	// ================================================================ 
	// The pointer entered the item list
	public void OnPointerEnter (PointerEventData eventData)
	{
		m_bIsPointerInsideList = true;
	}
	
	// ================================================================ 
	// The pointer left the combo list
	public void OnPointerExit (PointerEventData eventData)
	{
		m_bIsPointerInsideList = false;
	}

	// ================================================================ 
	void Update()
	{
		// Scrolling and visibility refresh only while the pointer is over this control, so the
		// list stays as it was after the pointer leaves.
		if(m_bIsPointerInsideList)
		{
			int	iMouseScrollDirection	= 0; // 0 : Do nothing, -1 : Scroll DOWN, +1 Scroll UP
			if(Input.GetAxis ("Mouse ScrollWheel") < 0)
			{
				iMouseScrollDirection = -1;
			}
			else if(Input.GetAxis ("Mouse ScrollWheel") > 0)
			{
				iMouseScrollDirection = 1;
			}

			// This counts the canvas children, not m_kItems, so any extra child under the canvas
			// is also scrolled and hidden.
			int iChildCount = m_kListItemsCanvas.transform.childCount;
			// If the mouse has been scolled either up or down
			if(iMouseScrollDirection != 0)
			{
				// Scrolling down needs some hidden items above the window, and scrolling up needs
				// more children beyond the twelve visible ones; otherwise the wheel does nothing,
				// so the offset stays between 0 and child count minus MAX_ITEMS.
				bool bIsOkToMove = ( (iMouseScrollDirection<0 && m_iListItemOffset>0) || (iMouseScrollDirection>0 && m_iListItemOffset + AEComboList.MAX_ITEMS < iChildCount) );
				if(bIsOkToMove == true)
				{
					m_iListItemOffset += iMouseScrollDirection;
					// Items that open upward are stacked at positive y, so the shift is flipped to
					// move them the same way on screen as items that open downward.
					if(m_bIsAppearingUp)
					{
						iMouseScrollDirection *= -1;
					}
					for(int iChild=0; iChild<iChildCount; ++iChild)
					{
						Transform childTrans = m_kListItemsCanvas.transform.GetChild (iChild);
						// Every child moves by its own height, not by the 30 units used in
						// AddItem, so spacing only stays even when m_iSelectorHeight is 30.
						childTrans.localPosition = childTrans.localPosition + new Vector3(0f, childTrans.GetComponent<RectTransform>().sizeDelta.y, 0f) * iMouseScrollDirection;
					}
				}
			}

			// Make the appropriate items visible
			for(int iChild=0; iChild<iChildCount; ++iChild)
			{
				Transform childTrans = m_kListItemsCanvas.transform.GetChild (iChild);
				// Only children whose index minus the offset falls in 0..11 are shown. With an
				// offset of 3 and 20 items, children 3 to 14 are active.
				childTrans.gameObject.SetActive ( (iChild-m_iListItemOffset)>=0 && (iChild-m_iListItemOffset)<AEComboList.MAX_ITEMS );
			}
		}

		// Check for a mouse right click
		if(m_bIsShowingListItems)
		{
			// A right click anywhere closes the list, not only one inside it.
			if (Input.GetMouseButtonDown(1))	// Right click
			{
				m_bIsShowingListItems = false;
				m_kListItemsCanvas.enabled = m_bIsShowingListItems;
			}


		}
	}

};
