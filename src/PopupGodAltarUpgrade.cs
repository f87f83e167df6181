/*
 * Lets the player fill slots with creatures taken from a horizontal scroll list to rank up or
 * skill up one target creature. configure parses a "MODE;sku" string, binds named child objects
 * and builds the list, filtered by the creature's rank or element. It then creates one slot per
 * required creature. mUsed runs parallel to mGOHoles and holds one flag per slot. Clicking a list
 * creature puts a card copy into the first free slot, and tapping a filled slot in update empties
 * it. The action button shows once a slot is filled but only works when all are filled; pressing
 * it goes through the spend state, whose callback collects the slot skus and moves on to the
 * result state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupGodAltarUpgrade : IPopup
{
	/// <summary>
	/// Picked in configure by comparing the first field of the parameter string with these enum
	/// names.
	/// </summary>
	public enum ePopupState
	{
		E_RANK_UP = 0,
		E_SKILL_UP = 1,
	}

	/// <summary>
	/// E_SELECTING_CREATURES hides the action button and E_TRY_TO_DO_ACTION shows it (see
	/// __configureProcess).
	/// </summary>
	public enum eProcessState
	{
		E_SELECTING_CREATURES = 0,
		E_TRY_TO_DO_ACTION = 1,
	}

	private ePopupState mPopupState = ePopupState.E_RANK_UP;
	private eProcessState mProcessState = eProcessState.E_SELECTING_CREATURES;

	/// <summary>
	/// Taken from the second configure field; this sku is locked out of the list filter and its
	/// element is also removed in update.
	/// </summary>
	private string mCreatureSku = null;
	private CreatureData mData = null;

	private UIScrollList mItems = null;
	

	/// <summary>
	/// mGOHoles and mUsed are index-parallel, so mUsed[i] tells whether slot i holds a card; both
	/// get the same count (the rank, or CreaturesForSkillUp), set in different configure steps.
	/// </summary>
	private List<GameObject> mGOHoles = null;
	private List<bool> mUsed = null;

	private GameObject mHolesRoot = null;
	private GameObject mGOButton = null;
	private GameObject mGOInfoText = null;
	private GameObject mGONotAvailable = null;

	private GameObject mBook = null;
	private GameObject mPlusSign = null;
	private GameObject mGOTitle = null;

	/// <summary>
	/// Set once the target creature's own list element has been removed, so update removes it only
	/// once.
	/// </summary>
	bool mDisabled = false;
	/// <summary>
	/// When false, __creatureClicked ignores clicks and __configAvailable shows the NotAvailable
	/// overlay.
	/// </summary>
	bool mAvailable = true;

	public override string NavBar
	{
		get
		{
			return "PopupPointNavigationBar";
		}
	}

	public override INavBar.eItem[] NavBarComponents
	{
		get
		{
			return new INavBar.eItem[] { INavBar.eItem.E_CURRENCY_SOFT};
		}
	}

	public override System.Action BackCallback
	{
		get
		{
			// Back acts like closing without acting: it returns the flow to the altar state and
			// closes.
			return __no;
		}
	}

	public override bool IsFullyLoaded
	{
		get
		{
			// With no list built yet the popup counts as loaded, so only the scroll list's content
			// delays loading.
			return mItems != null ? mItems.Loaded : true;
		}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get
		{
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}

	void __no()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR);
		close();
	}

	public override void forceClose()
	{
		__no();
	}

	/// <summary>
	/// True once at least one slot is filled; false when mUsed is null or empty.
	/// </summary>
	bool __hasUsed()
	{
		if (mUsed != null)
		{
			foreach (bool used in mUsed)
			{
				if (used)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// True only when every slot is filled; a null list gives false, but an empty list gives true
	/// because 0 == 0.
	/// </summary>
	bool __allUsed()
	{
		if (mUsed != null)
		{
			int count = 0;

			foreach (bool used in mUsed)
			{
				if (used)
				{
					++count;
				}
			}

			return count == mUsed.Count;
		}

		return false;
	}

	/// <summary>
	/// Puts a new card with the same sku into the slot; the clicked list element stays in the list,
	/// marked active by the caller. A position of -1 means no free slot and does nothing.
	/// </summary>
	void __addCreatureToHole(GameObject _hole, int _position, GameObject _go)
	{
		if (_hole != null && _position != -1 )
		{
			GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Lists/ListCreatureCircularCard"));
			go.GetComponent<ListCreatureCircularCard>().setUp(_go.GetComponent<ListCreatureCircularCard>().Sku, CreatureStats.eMode.E_CLASS_LEVEL, false, false);
			go.transform.SetParent(_hole.transform);
			go.transform.localScale = Vector3.one;

			// Offsets the card by half the size difference, with X negated. Example: a 120-wide
			// card in a 100-wide slot gives (120-100)*-0.5 = -10.
			float sizeDifX = (go.transform.GetComponent<RectTransform>().sizeDelta.x - _hole.GetComponent<RectTransform>().sizeDelta.x) * -0.5f;
			float sizeDifY = (go.transform.GetComponent<RectTransform>().sizeDelta.y - _hole.GetComponent<RectTransform>().sizeDelta.y)  * 0.5f;

			go.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(sizeDifX, sizeDifY);

			mUsed[_position] = true;
			// The flag was just set, so this check is true here and the state becomes
			// E_TRY_TO_DO_ACTION.
			if ( __hasUsed() )
			{
				mProcessState = eProcessState.E_TRY_TO_DO_ACTION;
			}
			else
			{
				mProcessState = eProcessState.E_SELECTING_CREATURES;
			}

			__configureProcess();
		}
	}

	/// <summary>
	/// Undoes a placement: the list element goes back to NORMAL so it can be picked again, the card
	/// is destroyed and the slot flag is cleared. mProcessState is left as it is, so after emptying
	/// every slot the button stays visible but not interactable.
	/// </summary>
	void __removeCreatureFromHole(GameObject _hole)
	{
		ListCreatureCircularCard card = _hole.GetComponentInChildren<ListCreatureCircularCard>();
		if (card != null)
		{
			mItems.setElementState(card.Sku, EScrollListElementState.E_NORMAL);
			// DestroyImmediate removes the card at once, so later GetComponentInChildren lookups
			// on this slot no longer find it.
			DestroyImmediate(card.gameObject);

			for (int i = 0; i < mGOHoles.Count; ++i)
			{
				if (mGOHoles[i] == _hole)
				{
					mUsed[i] = false;

					__configureProcess();

					return;
				}
			}
		}
	}

	void __creatureClicked(GameObject _go)
	{
		// Clicks are ignored when unavailable, when all slots are full, or when the element is not
		// NORMAL. That last check stops one creature from filling two slots.
		if (mAvailable && mUsed != null && mGOHoles != null && !__allUsed() && mItems.getElementState(_go) == EScrollListElementState.E_NORMAL)
		{
			mItems.setElementState(_go, EScrollListElementState.E_ACTIVE);

			// Finds the first free slot in index order; the loop stops at the shorter of the two
			// lists.
			int index = -1;
			for (int i = 0; i < mUsed.Count && i < mGOHoles.Count; ++i)
			{
				if ( !mUsed[i] && mGOHoles[i] != null )
				{
					index = i;
					break;
				} 
			}

			if ( index != -1 )
			{
				__addCreatureToHole(mGOHoles[index], index, _go);
			}
		}
	}


	/// <summary>
	/// Does not spend directly. It moves the flow to the spend state with a callback and a
	/// "currency:price" string. The rank-up price comes from the rank table at the creature's
	/// current rank, and nothing happens if that rank is missing.
	/// </summary>
	void __action()
	{
		if (mData != null && mGOHoles != null )
		{
			switch ( mPopupState )
			{
				case ePopupState.E_RANK_UP:
				RankManager.TRank rank = RankManager.Instance.getRank( mData.Rank );
				if ( rank != null )
				{
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __actionRankUp, Currency.nameEnumToStr(Currency.eType.E_SOFT) + ":" + rank.RankUpPrice);
				}
				break;

				case ePopupState.E_SKILL_UP:
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __actionSkillUp, Currency.nameEnumToStr(Currency.eType.E_SOFT) + ":" + PlayerProfile.Instance.PriceForSkillUp);
					break;
			}
		}
	}

	/// <summary>
	/// Tracking reports the balance before as current plus price and the balance after as current.
	/// For example, a balance of 500 and a price of 200 give 700 and 500. The filled slots' skus,
	/// in slot order, are then queued as a rank-up action.
	/// </summary>
	void __actionRankUp()
	{
		if ( mData != null )
		{
			RankManager.TRank rank = RankManager.Instance.getRank( mData.Rank );
			if ( rank != null )
			{
				TrackingStatesManager.TrackRuneEcoSpent( TrackingStatesManager.eCurrency.SC,
				                                        TrackingStatesManager.eWhere.Rank_Up,
				                                        mData.Sku, 
				                                        (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ) + rank.RankUpPrice, 
				                                        (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ) );
			}
		}

		if ( mGOHoles != null )
		{
			List<string> skus = new List<string>();

			foreach( GameObject go in mGOHoles )
			{
				if ( go != null )
				{
					ListCreatureCircularCard card = go.GetComponentInChildren<ListCreatureCircularCard>();
					if ( card != null )
					{
						skus.Add( card.Sku );
					}
				}
			}

			// Empty slots are skipped, so only placed creatures are sent; __actionRankUpDone runs
			// when the action finishes.
			ManagerGameFlow.getThis().addActionRankup( skus, mCreatureSku, __actionRankUpDone );
		}
	}

	void __actionRankUpDone()
	{
		close();
		// The result screen receives the action name and the target sku.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR_RESULT, null, ScreenGodAltar.eAction.E_RANK_UP.ToString(), mCreatureSku );
	}

    /// <summary>
    /// Unlike rank up, no game-flow action is queued; the fodder skus go to the result state joined
    /// with commas. mData is used unchecked here, but __action only starts this path when mData is
    /// set.
    /// </summary>
    void __actionSkillUp()
    {
		TrackingStatesManager.TrackRuneEcoSpent( TrackingStatesManager.eCurrency.SC,
                                                TrackingStatesManager.eWhere.Skill_Up,
                                                mData.Sku, 
                                                (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ) + PlayerProfile.Instance.PriceForSkillUp, 
                                                (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ) );

        if (mGOHoles != null)
        {
            List<string> skus = new List<string>();
            for (int i = 0; i < mGOHoles.Count; ++i)
            {
                if (mGOHoles[i] != null)
                {
                    ListCreatureCircularCard card = mGOHoles[i].GetComponentInChildren<ListCreatureCircularCard>();
                    if (card != null)
                    {
                        skus.Add( card.Sku );
                    }
                }
            }

			close();
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR_RESULT, null, ScreenGodAltar.eAction.E_SKILL_UP.ToString(), mCreatureSku, string.Join(",", skus.ToArray()) );
        }
    }


	void __actionSkillUpDone()
	{
		close();
	}
	
	/// <summary>
	/// Runs every frame. It first removes the target creature's own element from the list once that
	/// element exists. Then, on a press inside a slot, it empties that slot. Both modes handle this
	/// the same way.
	/// </summary>
	public override void update()
	{
		if ( !mDisabled && mItems.existsElement( mCreatureSku ))
		{
			mDisabled = true;
			GameObject go = mItems.getElement( mCreatureSku );
			mItems.Box.remove( go );
		}

		if (mGOHoles != null && UIUtils.hasPressed())
		{
			GameObject go = UIUtils.getTouchedUIGO();
			switch( mPopupState )
			{
			case ePopupState.E_RANK_UP:
				for( int i = 0; i < mGOHoles.Count; ++i )
				{
					if ( UIUtils.is1stChildOf2nd( go, mGOHoles[i] ))
					{
						__removeCreatureFromHole( mGOHoles[i] );
						return;
					}
				}
				break;
			
			case ePopupState.E_SKILL_UP:
				for( int i = 0; i < mGOHoles.Count; ++i )
				{
					if ( UIUtils.is1stChildOf2nd( go, mGOHoles[i] ))
					{
						__removeCreatureFromHole( mGOHoles[i] );
						return;
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Rebuilds the list from obtained creatures matching the target's rank, with the target sku
	/// locked. It needs one creature per rank point, so rank 3 gives three flags.
	/// </summary>
	void __configureRankUp()
	{
		if ( mData != null )
		{
			if ( mItems != null )
			{
				mItems.clean();
			}

            List<string> skusToLock = new List<string>();
            skusToLock.Add(mCreatureSku);
			mItems = new UIScrollList( ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, true, false, string.Empty, "CBox", new UIScrollListFilterClass[]{ UIScrollListFilterClass.idObtainedCreatureRank( mData.Rank, false, false, CreatureStats.eMode.E_CLASS_LEVEL, true, true, true, true, skusToLock ) } );
			mItems.setCallbackClickElement( __creatureClicked );
			mUsed = new List<bool>();
			for ( int i = 0; i < mData.Rank; ++i )
			{
				mUsed.Add( false );
			}
		}
	}

	/// <summary>
	/// Same as rank up, but the list is filtered by the target's element and the slot count is
	/// CreaturesForSkillUp.
	/// </summary>
	void __configureSkillUp()
	{
		if ( mData != null )
		{
			if ( mItems != null )
			{
				mItems.clean();
			}

            List<string> skusToLock = new List<string>();
            skusToLock.Add(mCreatureSku);

			mItems = new UIScrollList( ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, true, false, string.Empty, "CBox", new UIScrollListFilterClass[]{ UIScrollListFilterClass.idObtainedCreatureElement( mData.Element, false, false, CreatureStats.eMode.E_CLASS_LEVEL, true, true, true, true, skusToLock ) } );
			mItems.setCallbackClickElement( __creatureClicked );
			mUsed = new List<bool>();
			for ( int i = 0; i < PlayerProfile.Instance.CreaturesForSkillUp; ++i )
			{
				mUsed.Add( false );
			}
		}
	}
	
	/// <summary>
	/// Hides by setting alpha to 0 and blocks interaction and raycasts; the object must have a
	/// CanvasGroup.
	/// </summary>
	void __enable(GameObject _go, bool _enabled)
	{
		if ( _go != null )
		{
			CanvasGroup cg = _go.GetComponent<CanvasGroup>();
			cg.alpha = _enabled ? 1f : 0f;
			cg.interactable = cg.blocksRaycasts = _enabled;
		}
	}
	
	/// <summary>
	/// Does nothing unless both InfoText and the button were found in configure.
	/// </summary>
	void __configureProcess()
	{
		if ( mGOInfoText != null && mGOButton != null )
		{
			switch( mProcessState )
			{
			case eProcessState.E_SELECTING_CREATURES:
				__enable( mGOButton, false );
				break;
			
			case eProcessState.E_TRY_TO_DO_ACTION:
				__enable( mGOButton, true );
				mGOButton.GetComponent<Button>().interactable = __allUsed();
				break;
			}
		}
	}

	/// <summary>
	/// Clears the old slot objects, then creates one slot per required creature. Rank mode hides
	/// the book and plus sign, and skill mode shows them. Slots are named Slot_0, Slot_1 and so on.
	/// </summary>
	void __configHoles()
	{
		if ( mHolesRoot != null && mData != null )
		{
			foreach( Transform child in mHolesRoot.transform)
			{
				Destroy(child.gameObject);
			}

			GameObject prefabHole = Resources.Load<GameObject>("UI/Prefabs/Lists/ListCreatureCircularSlot");

			mGOHoles.Clear();

			switch ( mPopupState )
			{
				case ePopupState.E_RANK_UP:
					mBook.GetComponent<CanvasGroup>().alpha = 0f;
					mPlusSign.GetComponent<CanvasGroup>().alpha = 0f;

					for( int i = 0; i < mData.Rank; ++i )
					{
						GameObject hole = GameObject.Instantiate<GameObject>( prefabHole );
						hole.transform.SetParent( mHolesRoot.transform );
						hole.transform.localScale = Vector3.one;
						hole.name = "Slot_" + (i);
						hole.GetComponent<ListCreatureCircularSlot>().configure( false );
						mGOHoles.Add( hole );
					}
					break;

				case ePopupState.E_SKILL_UP:
					mBook.GetComponent<CanvasGroup>().alpha = 1f;
					mPlusSign.GetComponent<CanvasGroup>().alpha = 1f;

					for( int i = 0; i < PlayerProfile.Instance.CreaturesForSkillUp; ++i )
					{
						GameObject hole = GameObject.Instantiate<GameObject>( prefabHole );
						hole.transform.SetParent( mHolesRoot.transform );
						hole.transform.localScale = Vector3.one;
						hole.name = "Slot_" + (i);
						hole.GetComponent<ListCreatureCircularSlot>().configure( false );
						mGOHoles.Add( hole );
					}
					break;
			}
		}
	}

	void __configAvailable()
	{
		if (mGONotAvailable != null)
		{
			if(!mAvailable)
			{
				mGONotAvailable.GetComponent<CanvasGroup>().alpha = 1f;
			}
			else
			{
				mGONotAvailable.GetComponent<CanvasGroup>().alpha = 0f;
			}
		}
	}

	/// <summary>
	/// Expects "E_RANK_UP;sku" or "E_SKILL_UP;sku". An empty string, fewer than two fields or an
	/// unknown mode leaves the popup unconfigured, and fields after the second are ignored.
	/// </summary>
	public override void configure( string _params = "" )
	{
		if ( _params.Length != 0 )
		{
			string[] split = _params.Split(';');

			if ( split.Length >= 2 )
			{
				if ( split[0] == ePopupState.E_RANK_UP.ToString() )
				{
					mPopupState = ePopupState.E_RANK_UP;
				}
				else if ( split[0] == ePopupState.E_SKILL_UP.ToString() )
				{
					mPopupState = ePopupState.E_SKILL_UP;
				}
				else
				{
					return;
				}

				mCreatureSku = split[1];
				mData = CreatureManager.Instance.get( mCreatureSku );

				if ( mData != null )
				{
					mGOHoles = new List<GameObject>();

					// One pass over all descendants binds objects by name. Only the holes root
					// matching the current mode is taken, and the price text comes from the rank
					// table or the skill-up price.
					Transform[] components = gameObject.GetComponentsInChildren<Transform>();
					foreach (Transform component in components)
					{
						if ( component.name == "HolesListSkill" && mPopupState == ePopupState.E_SKILL_UP)
						{
							mHolesRoot = component.gameObject;
						}
						else if ( component.name == "HolesListRank" && mPopupState == ePopupState.E_RANK_UP)
						{
							mHolesRoot = component.gameObject;
						}
						else if ( component.name == "ButtonBless" )
						{
							mGOButton = component.gameObject;
							mGOButton.GetComponent<Button>().onClick.AddListener( __action );
						}
						else if ( component.name == "InfoText" )
						{
							mGOInfoText = component.gameObject;
						}
						else if ( component.name == "NotAvailable" )
						{
							mGONotAvailable = component.gameObject;
						}
						else if ( component.name == "Price" )
						{
							if ( mPopupState == ePopupState.E_RANK_UP )
							{
								RankManager.TRank rank = RankManager.Instance.getRank( mData.Rank );
								if ( rank != null )
								{
									component.GetComponent<Text>().text = rank.RankUpPrice.ToString();
								}
							}
							else
							{
								component.GetComponent<Text>().text = PlayerProfile.Instance.PriceForSkillUp.ToString();
							}
						}
						else if ( component.name == "GodAltarUpgradeItemBook" )
						{
							mBook = component.gameObject;
						}
						else if ( component.name == "PlusIconAltar" )
						{
							mPlusSign = component.gameObject;
						}
						else if ( component.name == "Title" )
						{
							mGOTitle = component.gameObject;
						}
					}

				}
				// Rank up is available when there are enough creatures for the rank. Skill up also
				// needs at least one book and enough creatures of the element.
				mAvailable = false;
				if (mPopupState == ePopupState.E_RANK_UP)
				{
					mAvailable = CreatureManager.Instance.enoughForRankUp(mData.Rank);
					__configureRankUp();
				}
				else if(mPopupState == ePopupState.E_SKILL_UP)
				{
					mAvailable = EvolveItemsManager.Instance.ObtainedBook > 0 && CreatureManager.Instance.enoughForSkillUp(mData.Element);
					__configureSkillUp();
				}

				// Order matters: the list and mUsed come first. __configureProcess then hides the
				// button, since the state starts at E_SELECTING_CREATURES. After that the slots
				// are built and the overlay is set.
				__configureProcess();
				__configHoles();
				__configAvailable();
			}
		}
	}
	
	/// <summary>
	/// The info text shows how many creatures to select, using the same count as the slots.
	/// </summary>
	public override void translate()
	{
		if (mData != null && mGOInfoText != null && mGOTitle != null )
		{
			switch( mPopupState )
			{
			case ePopupState.E_RANK_UP:
				mGOInfoText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SELECT_X_CREATURES", mData.Rank.ToString());
				mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_RANK_UP");
				break;
			
			case ePopupState.E_SKILL_UP:
				mGOInfoText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SELECT_X_CREATURES", PlayerProfile.Instance.CreaturesForSkillUp.ToString());
				mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SKILL_UP");
				break;
			}
		}
	}
}
