/*
 * Runs the rune screen's left panel, which switches between a list of rune types and, once a type
 * is tapped, that type's runes split across three shape tabs. configure finds the two panels by
 * child name, stores the selection callback and opens the type view through __filter. A tap on a
 * type goes __clickedFilter → __filtered, which swaps the panels, finds the tabs on first use and
 * selects the first tab with owned runes; __selected then rebuilds the rune list for that type and
 * shape. mState, mRuneTypeSelected and mFilterSelected tell reload which view to redraw, and
 * back() or the back button returns to the type view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class ScreenCharacterRunesLeftPanel : MonoBehaviour {

	/// <summary>
	/// E_RUNE_FILTER shows the type list; E_RUNES_FILTERED shows the runes of the type in
	/// mRuneTypeSelected.
	/// </summary>
	private enum eState{
		E_RUNE_FILTER,
		E_RUNES_FILTERED,
	}

	private UIScrollList mFilterList = null;
	private UIScrollList mRunesList = null;
	private GameObject mGOListTypesPanel = null;
	private GameObject mGOListRunesPanel = null;
	private GameObject mGOListRunesPanelTitle = null;
	private GameObject mGOListRunesPanelButtonBack = null;
	private GameObject mGOListRunesPanelSetInfo = null;
	
	/// <summary>
	/// __setTabEnabled picks the tab colour: the selected colour for the current tab, otherwise the
	/// enabled colour if the player owns runes of that shape and the disabled colour if not.
	/// </summary>
	private Color COLOR_WHEN_TAB_ENABLED = Color.white;
	private Color COLOR_WHEN_TAB_SELECTED = new Color( 255f/255f, 162f/255f, 0f );
	private Color COLOR_WHEN_TAB_DISABLED = new Color( 126f/255f, 104f/255f, 104f/255f );

	private eState mState = eState.E_RUNE_FILTER;

	private Action< string, bool > mCallbackWhenRuneSelected = null;

	private int mFilterSelected = 0;
	private CreatureData mCreatureData = null;
	private List< GameObject > mRunesFilterTabs = new List<GameObject>();
	/// <summary>
	/// -1 means no type is chosen; __filter resets it and __filtered sets it only to an index in
	/// range of CountTypes.
	/// </summary>
	private int mRuneTypeSelected = -1;

	/// <summary>
	/// Maps a tab index to a sorted shape position: tab 0 shows sorted shape 2, tab 1 shape 0 and
	/// tab 2 shape 1. Every conversion from tab to shape goes through this array.
	/// </summary>
	private int[] mShapeButtonsOrder = new int[] { 2, 0, 1 } ;

	public bool Filtered{
		get{ return mState == eState.E_RUNES_FILTERED; }
	}

	public bool IsFullyLoaded{
		// The filter list decides once it exists, even in the rune view; the runes list is
		// consulted only if the filter list was never built, and with neither list this reports
		// true.
		get{ return mFilterList != null ? mFilterList.Loaded :
				mRunesList != null ? mRunesList.Loaded : true; }
	}

	/// <summary>
	/// Returns the first non-null item of the filter list when _filter is true, otherwise of the
	/// runes list, or null if that list is missing or holds no item.
	/// </summary>
	public GameObject getFirstListItem( bool _filter ){
		if( _filter )
		{
			if( mFilterList != null ){
				for( int i = 0; i < mFilterList.Count; i++ ){
					GameObject go_list_item = mFilterList.getAt(i);
					if( go_list_item != null ) { return go_list_item; }
				}
			}
		}
		else
		{
			if( mRunesList != null ){
				for( int i = 0; i < mRunesList.Count; i++ ){
					GameObject go_list_item = mRunesList.getAt(i);
					if( go_list_item != null ) { return go_list_item; }
				}
			}
		}
		return null; 
	}

	public void back(){
		if( Filtered ) __filter();
	}

	/// <summary>
	/// Returns the first listed rune whose shape the creature holds fewer than twice; for example,
	/// a creature already holding two runes of one shape skips every rune of that shape. Returns
	/// null if none qualifies.
	/// </summary>
	public GameObject getEngravableRune( CreatureData _cd ){
		if( mRunesList != null && _cd != null )
		{
			for( int i = 0; i < mRunesList.Count; i++ ){
				GameObject go_list_item = mRunesList.getAt(i);
				if( go_list_item != null && go_list_item.GetComponent< ListRuneItem >() != null )
				{
					RuneManager.TRune r = RuneManager.Instance.getRune( go_list_item.GetComponent< ListRuneItem >().RuneSku );
					if( r != null && _cd.countRunesByShape( r.ShapeSku ) < 2 ){
						return go_list_item;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Applies the same under-two rule per type: a type item qualifies as soon as any rune of that
	/// type has a shape the creature holds fewer than two of.
	/// </summary>
	public GameObject getEngravableRuneType( CreatureData _cd ){
		if( mFilterList != null && _cd != null )
		{
			for( int i = 0; i < mFilterList.Count; i++ ){
				GameObject go_list_item = mFilterList.getAt(i);
				if( go_list_item != null && 
					go_list_item.GetComponent< ScreenCharacterRunesListRuneFilterItem >() != null )
				{
					List< RuneManager.TRune > rl = RuneManager.Instance.getRunesByType( go_list_item.GetComponent< ScreenCharacterRunesListRuneFilterItem >().RuneTypeStr.Sku );
					foreach( RuneManager.TRune r in rl )
					{
						if( r != null && _cd.countRunesByShape( r.ShapeSku ) < 2 ){
							return go_list_item;
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Depends on mRuneTypeSelected, so it only gives a meaningful result in the rune view; it
	/// selects the first tab whose shape has owned runes of that type and fewer than two on the
	/// creature, and otherwise leaves the selection unchanged.
	/// </summary>
	public void changeToEngravableTab( CreatureData _cd ){
		for( int i = 0; i < RuneManager.Instance.CountShapes; ++i ){
			RuneManager.TRuneShape rs = RuneManager.Instance.getSortedShapeAt( mShapeButtonsOrder[i] );
			int obtained = RuneManager.Instance.getObtainedByTypeAndShape( mRuneTypeSelected, rs );
			if( obtained > 0 && _cd.countRunesByShape( rs.Sku ) < 2 ){
				__selected( i );
				break;
			}
		}
	}

	/// <summary>
	/// Writes the owned count for the tab's shape into its child named "Amount".
	/// </summary>
	private void __setFilterButton( Transform _button, int _shape ){
		Transform[] childs = _button.GetComponentsInChildren< Transform >();
		foreach( Transform t in childs ){
			if( t.name == "Amount" ){
				RuneManager.TRuneShape rs = RuneManager.Instance.getSortedShapeAt( mShapeButtonsOrder[_shape] );
				t.GetComponent< Text >().text = RuneManager.Instance.getObtainedByTypeAndShape( mRuneTypeSelected, rs ).ToString();
			}
		}
	}

	private void __clickedFilter( GameObject _go ){
		if( _go != null && _go.GetComponent< ScreenCharacterRunesListRuneFilterItem >() != null ){
			__filtered( _go.GetComponent< ScreenCharacterRunesListRuneFilterItem >().RuneType );
		}
	}

	public void unselectAll(){
		if( mRunesList != null ){
			int imax = mRunesList.Count;
			for( int i = 0; i < imax; i++ ){
				GameObject go = mRunesList.getAt(i);
				if( go != null && go.GetComponent< ListRuneItem >() != null ){
					go.GetComponent< ListRuneItem >().Enabled = false;
				}
			}
		}
	}

	/// <summary>
	/// Passes true with the sku, whereas the right panel passes false for its slot taps. Afterwards
	/// only the tapped item is left enabled, so exactly one rune appears selected.
	/// </summary>
	private void __clickedFiltered( GameObject _go ){
		if( mCallbackWhenRuneSelected != null && mRunesList != null && _go.GetComponent< ListRuneItem >() ){
			mCallbackWhenRuneSelected( _go.GetComponent< ListRuneItem >().RuneSku, true );
			int imax = mRunesList.Count;
			for( int i = 0; i < imax; i++ ){
				GameObject go = mRunesList.getAt(i);
				if( go != null && go.GetComponent< ListRuneItem >() != null ){
					if( go == _go ){
						go.GetComponent< ListRuneItem >().Enabled = true;
					}else{
						go.GetComponent< ListRuneItem >().Enabled = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each branch first clears the click callback of the list that belongs to the other view, then
	/// rebuilds the current view. translate runs last so new or refreshed text is localised.
	/// </summary>
	public void reload(){
		switch( mState )
		{
			case eState.E_RUNE_FILTER:
				if( mRunesList != null ){ mRunesList.setCallbackClickElement( null ); }
				if( mFilterList != null )
				{
					for( int i = 0; i < mFilterList.Count; i++ ){
						GameObject go_ri = mFilterList.getAt( i );
						if( go_ri.GetComponent< ScreenCharacterRunesListRuneFilterItem >() != null ){
							go_ri.GetComponent< ScreenCharacterRunesListRuneFilterItem >().reload();
						}
					}
				}
				else
				{
					// The type list is built only on the first reload in the type view, with one
					// filter covering all CountTypes types; later reloads keep it and refresh each
					// item in place.
					mFilterList = new UIScrollList( ScrollBox.eScrollType.E_VERTICAL, gameObject,
						false, false, false, string.Empty, "Filter",
						new UIScrollListFilterClass[]{
							UIScrollListFilterClass.idRuneType( RuneManager.Instance.CountTypes ) });
				}
				// The tap callback is set again on every reload in the type view, including the
				// first after the list is created.
				mFilterList.setCallbackTapElement( __clickedFilter );
				break;

			case eState.E_RUNES_FILTERED:
				if( mFilterList != null ){ mFilterList.setCallbackClickElement( null ); }
				// Tabs are reconfigured before reselecting mFilterSelected, because configuring
				// paints every tab as unselected.
				__configureTabs();
				__selected( mFilterSelected );
				break;
		}
		translate();
	}

	/// <summary>
	/// Nothing happens until configure has found both panels. alpha, interactable and
	/// blocksRaycasts are set together so the hidden panel neither shows nor takes taps.
	/// </summary>
	private void __filter(){
		if( mGOListTypesPanel != null && mGOListRunesPanel != null )
		{
			CanvasGroup cg = mGOListTypesPanel.GetComponent< CanvasGroup >();
			cg.alpha = 1f;
			cg.interactable = true;
			cg.blocksRaycasts = true;
			cg = mGOListRunesPanel.GetComponent< CanvasGroup >();
			cg.alpha = 0f;
			cg.interactable = false;
			cg.blocksRaycasts = false;
			mRuneTypeSelected = -1;
			mState = eState.E_RUNE_FILTER;
			reload();
		}
	}

	/// <summary>
	/// RemoveAllListeners keeps repeated configuration from stacking click handlers. Since _idx is
	/// a parameter, each delegate captures its own tab index. A tab is clickable only while its
	/// shape has owned runes.
	/// </summary>
	private void __configureFilterTab( GameObject _tab, int _idx ){
		if( _tab != null ){
			RuneManager.TRuneShape rs = RuneManager.Instance.getSortedShapeAt( mShapeButtonsOrder[_idx] );
			int obtained = RuneManager.Instance.getObtainedByTypeAndShape( mRuneTypeSelected, rs );
			_tab.GetComponent< Button >().onClick.RemoveAllListeners();
			_tab.GetComponent< Button >().onClick.AddListener( delegate{ __selected(_idx); } );
			_tab.GetComponent< Button >().interactable = obtained > 0;
			Transform[] childs = _tab.GetComponentsInChildren< Transform >();
			foreach( Transform t in childs ){
				if( t.name == "Amount" ){
					t.GetComponent< Text >().text = obtained.ToString();
				}
			}
			__setTabEnabled( _tab, false, _idx );
		}
	}

	/// <summary>
	/// Stores the index for later reloads and repaints tabs 0 to 2, so mRunesFilterTabs must hold
	/// at least three entries. The old runes list is cleaned before a new one filtered by type and
	/// shape sku replaces it.
	/// </summary>
	private void __selected( int _idx ){
		mFilterSelected = _idx;

		__setTabEnabled( mRunesFilterTabs[0], _idx == 0, 0 );
		__setTabEnabled( mRunesFilterTabs[1], _idx == 1, 1 );
		__setTabEnabled( mRunesFilterTabs[2], _idx == 2, 2 );

		RuneManager.TRuneShape rs = RuneManager.Instance.getSortedShapeAt( mShapeButtonsOrder[_idx] );
		int obtained = RuneManager.Instance.getObtainedByTypeAndShape( mRuneTypeSelected, rs );
		if( mRunesList != null ){
			mRunesList.clean();
		}
		mRunesList = new UIScrollList( ScrollBox.eScrollType.E_VERTICAL, gameObject,
			true, false, false, string.Empty, "Runes",
			new UIScrollListFilterClass[]{
				UIScrollListFilterClass.idRuneType( mRuneTypeSelected, rs.Sku, true ) } );
		mRunesList.setCallbackTapElement( __clickedFiltered );

		if( mGOListRunesPanelSetInfo != null ){
			RuneManager.TRuneType rt = RuneManager.Instance.getTypeAt(mRuneTypeSelected);
			mGOListRunesPanelSetInfo.GetComponent< ScreenCharacterRunesRunePanelStatInfo >().setAsMainStatOfRuneTypeSku( rt.Sku );
		}

		if( mRuneTypeSelected != -1 ){
			RuneManager.TRuneType rt = RuneManager.Instance.getTypeAt(mRuneTypeSelected);
			if( rt != null && mGOListRunesPanelTitle != null ){
				mGOListRunesPanelTitle.GetComponent< Text >().text = TranslationsManager.Instance.get( rt.Name );
			}
		}
	}

	/// <summary>
	/// The bool parameter __selected shadows the method of the same name, so inside this body it is
	/// only the flag.
	/// </summary>
	private void __setTabEnabled( GameObject _tab, bool __selected, int _idx ){
		if( _tab != null ){
			if( __selected ){
				_tab.GetComponent< Image >().color = COLOR_WHEN_TAB_SELECTED;
			}else{
				RuneManager.TRuneShape rs = RuneManager.Instance.getSortedShapeAt( mShapeButtonsOrder[_idx] );
				_tab.GetComponent< Image >().color = RuneManager.Instance.getObtainedByTypeAndShape( mRuneTypeSelected, rs ) > 0 ? 
					COLOR_WHEN_TAB_ENABLED : COLOR_WHEN_TAB_DISABLED;
			}
		}
	}

	private void __configureTabs(){
		for( int i = 0; i < mRunesFilterTabs.Count; i++ ){
			__configureFilterTab( mRunesFilterTabs[i], i );
		}
	}

	/// <summary>
	/// Calls __selected for the first tab with owned runes, so that tab stays selected and no
	/// list is built and thrown away.
	/// </summary>
	private void __selectFirstTab(){
		// If no shape has owned runes, nothing is selected and the runes list and title from the
		// earlier selection stay in place.
		for( int i = 0; i < mRunesFilterTabs.Count; i++ ){
			RuneManager.TRuneShape rs = RuneManager.Instance.getSortedShapeAt( mShapeButtonsOrder[i] );
			int obtained = RuneManager.Instance.getObtainedByTypeAndShape( mRuneTypeSelected, rs );
			if( obtained > 0 ){
				__selected( i );
				break;
			}
		}
	}

	/// <summary>
	/// A tap is ignored when the index is out of range or every rune of the type is engraved; for
	/// example, a type with three runes that are all engraved has countOfTypeNotEngraved 0 and the
	/// view does not change.
	/// </summary>
	private void __filtered( int _runeType ){
		if( mGOListTypesPanel != null && mGOListRunesPanel != null )
		{
			if( _runeType >= 0 && _runeType < RuneManager.Instance.CountTypes ){
				RuneManager.TRuneType rt = RuneManager.Instance.getTypeAt( _runeType );
				int obtainedWhitoutCreature = RuneManager.Instance.countOfTypeNotEngraved( rt.Sku );
				if( obtainedWhitoutCreature == 0 ){
					return;
				}
			}
			else{
				return;
			}
			mRuneTypeSelected = _runeType;

			mState = eState.E_RUNES_FILTERED;
			CanvasGroup cg = mGOListTypesPanel.GetComponent< CanvasGroup >();
			cg.alpha = 0f;
			cg.interactable = false;
			cg.blocksRaycasts = false;
			cg = mGOListRunesPanel.GetComponent< CanvasGroup >();
			cg.alpha = 1f;
			cg.interactable = true;
			cg.blocksRaycasts = true;

			// The child search repeats only while one of the three references is missing. It
			// starts a new tab list so tabs are not added twice, and it attaches the back listener
			// on that pass. Tabs are collected in hierarchy order, which becomes the tab index
			// used with mShapeButtonsOrder.
			if( mGOListRunesPanelTitle == null || mGOListRunesPanelButtonBack == null || mGOListRunesPanelSetInfo == null )
			{
				mRunesFilterTabs = new List< GameObject >();
				Transform[] childs = mGOListRunesPanel.GetComponentsInChildren< Transform >();
				foreach( Transform t in childs ) 
				{
					if( t.name == "ListName" ){ 
						mGOListRunesPanelTitle = t.gameObject; 
					}
					else if( t.name == "ButtonBack" ){
						mGOListRunesPanelButtonBack = t.gameObject;
						mGOListRunesPanelButtonBack.GetComponent< Button >().onClick.AddListener( __filter );
					}
					else if( t.name == "SetInfo" ){
						mGOListRunesPanelSetInfo = t.gameObject;
					}
					else if( t.name == "FilterGroup" ){
						continue;
					}
					else if( t.name == "ButtonShapeHex" ){
						mRunesFilterTabs.Add( t.gameObject );
					}else if( t.name == "ButtonShapeSquare" ){
						mRunesFilterTabs.Add( t.gameObject );
					}else if( t.name == "ButtonShapeLeaf" ){
						mRunesFilterTabs.Add( t.gameObject );
					}else if( t.name == "ListName" ){
						continue;
					}else if( t.name == "RuneBonusStat1" ){
						continue;
					}
				}
			}
			__configureTabs();
			__selectFirstTab();
		}
	}

	/// <summary>
	/// Must run before the other public methods, since it stores the callback and finds both
	/// panels; it ends in the type view.
	/// </summary>
	public void configure( Action< string, bool > _callbackWhenRuneSelected ){
		mCallbackWhenRuneSelected = _callbackWhenRuneSelected;
		Transform[] childs = gameObject.GetComponentsInChildren< Transform >();
		foreach( Transform t in childs ) 
		{
			if( t.name == "ListFilter" ){ 
				mGOListTypesPanel = t.gameObject; 
			}
			else if( t.name == "ListRunes" ){
				mGOListRunesPanel = t.gameObject;
			}
		}
		__filter();
	}

	public void translate(){
		// The title is set only after a type has been chosen; both lists then localise their own
		// items.
		if( mRuneTypeSelected != -1 ){
			RuneManager.TRuneType rt = RuneManager.Instance.getTypeAt(mRuneTypeSelected);
			if( rt != null && mGOListRunesPanelTitle != null ){
				mGOListRunesPanelTitle.GetComponent< Text >().text = TranslationsManager.Instance.get( rt.Name );
			}
		}
		if( mFilterList != null ) mFilterList.translate();
		if( mRunesList != null ) mRunesList.translate();
	}
}
