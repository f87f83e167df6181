/*
 * Lets the player fill four creature holders from a horizontal scroll list of owned creatures
 * before a PVP battle. Tapping a card places its creature in the first free holder and disables
 * the card. Tapping a disabled card, or cancelling a holder, frees the slot again. Auto fills the
 * empty holders in list order. Start chains game-flow states: an energy spend, then a PVP battle
 * start action, then the playing state with the chosen skus. configure must run first because it
 * builds the list and the holders and wires both buttons.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScreenCharacterSelectionPVP : IScreen
{
	#region member variables
	private GameObject mGOAuto;
	private GameObject mGOStart;
	private List<GameObject> mGOHolders;
    private UIScrollList mScrollList;
	/// <summary>
	/// Parsed from the configure parameter and passed on to both the battle start action and the
	/// playing state.
	/// </summary>
	private bool mIsTest;
	/// <summary>
	/// Number of holders built; it also sets their horizontal spacing.
	/// </summary>
	private readonly int ALLIES = 4;
	#endregion

	public override string NavBar
	{
		get
		{
			return "ScreenNavigationBar";
		}
	}

	public override INavBar.eItem[] RightNavBarComponents
	{
		get
		{
			return new INavBar.eItem[]{INavBar.eItem.E_HOME};
		}
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get
		{
			return new INavBar.eItem[]{INavBar.eItem.E_BACK_BUTTON};
		}
	}

	public override System.Action BackCallback
	{
		get
		{
			return __back;
		}
	}

    /// <summary>
    /// True only when every holder carrying a CreatureHolder reports loaded and the scroll list is
    /// loaded or absent.
    /// </summary>
    public override bool IsFullyLoaded 
	{
		get 
		{
			bool lFullyLoaded = true;
			if (mGOHolders != null)
			{
				foreach(GameObject lGO in mGOHolders)	
				{
					if (lGO !=null && lGO.GetComponent<CreatureHolder>() != null)	
					{
						if (!lGO.GetComponent<CreatureHolder>().IsFullyLoaded)	
						{
							lFullyLoaded = false;
							break;
						}
					}
				}
			}
			if (lFullyLoaded)	
			{
				return (mScrollList != null ? mScrollList.Loaded : true);
			}
			return false;
		}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get
		{
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}

	/// <summary>
	/// Counts the holders with a placed creature; entries without a CreatureHolder are skipped.
	/// </summary>
	public int CountSelected
	{
		get
		{
			int lCount = 0;
			if (mGOHolders != null)
			{
				foreach (GameObject lGO in mGOHolders) 
				{
					if (lGO != null && lGO.GetComponent<CreatureHolder>() != null)
					{
						if (lGO.GetComponent<CreatureHolder>().HasCreature)
						{
							lCount++;
						}
					}
				}
			}
			return lCount;
		}
	}

	#region private methods
	/// <summary>
	/// Returns to the arena state and closes this screen once that change completes.
	/// </summary>
	private void __back()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_ARENA, __backDone);
	}
	
	private void __backDone()
	{
		close();
	}
	
	/// <summary>
	/// Moves to the spend state with the energy currency name followed by ":0" as its argument; the
	/// next step runs when the spend completes.
	/// </summary>
	private void __play()
    {
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __playDone, Currency.nameEnumToStr( Currency.eType.E_ENERGY) + ":0");
	}
	
	private void __playDone()
	{
		// Second step of the chain: registers the battle start with the test flag before the skus
		// are sent.
		ManagerGameFlow.getThis().addActionPVPBattleStart(mIsTest, __playDoneDone);
	}
	
	/// <summary>
	/// Locks both buttons so repeated taps can't restart the chain, and joins the placed skus in
	/// holder order, so "a" and "b" give "a,b". If a button or the holders are missing, the playing
	/// state gets an empty list.
	/// </summary>
	private void __playDoneDone()
	{
		List<string> lListCharacters = new List<string>();
		if (mGOAuto != null && mGOAuto.GetComponent<Button>() != null && mGOStart != null && mGOStart.GetComponent<Button>() != null && mGOHolders != null)
		{
			mGOStart.GetComponent<Button>().interactable = false;
			mGOAuto.GetComponent<Button>().interactable = false;
			foreach (GameObject lGO in mGOHolders) 
			{
				if (lGO != null && lGO.GetComponent<CreatureHolder>() != null)
				{
					if (lGO.GetComponent<CreatureHolder>().HasCreature)
					{
						lListCharacters.Add(lGO.GetComponent<CreatureHolder>().Sku);
					}
				}
			}
		}
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_PLAYING, __playDoneDoneDone, string.Join(",",lListCharacters.ToArray()), mIsTest.ToString());
	}
	
	private void __playDoneDoneDone()
    {
		close();
	}
	
	/// <summary>
	/// Linear search; a null list yields false.
	/// </summary>
	private bool __exists(List<string> _list, string _sku)
	{
		if (_list != null)
		{
			foreach (string lSku in _list) 
			{
				if (lSku == _sku)
					return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// A sku counts as in use when its list element is disabled, that is, already placed in a
	/// holder; with no list, nothing is in use.
	/// </summary>
	private bool __skuIsInUse(string _sku)
	{
		if (mScrollList != null)
		{
			return !mScrollList.getElementEnabled(_sku);
		}
		return false;
	}

	/// <summary>
	/// Pairs enabled cards in list order with empty holders in holder order until either runs out;
	/// three free cards and two empty holders fill two holders. No IsPlayable check is made here,
	/// unlike in onTappedElement.
	/// </summary>
	private void __auto()
	{
		if (mGOHolders != null)
		{
            if (mScrollList != null) 
	        {
		        int lCount = mScrollList.Count;
		        List<string> lList = new List<string>();
		        for (int i = 0; i <lCount; i++)
		        {
			        GameObject lGO = mScrollList.getAt(i);
			        if(lGO != null && lGO.GetComponent<ListCreatureCircularCard>() != null)
			        {
				        string lSku = lGO.GetComponent<ListCreatureCircularCard>().Sku;	
				        if (!__skuIsInUse(lSku))
				        {
					        lList.Add(lSku);
				        }
			        }
		        }
		        List<CreatureHolder> lHolders = new List<CreatureHolder>();
		        foreach (GameObject lGO in mGOHolders) 
		        {
			        if (lGO != null && lGO.GetComponent<CreatureHolder>() != null)
			        {
				        if (!lGO.GetComponent<CreatureHolder>().HasCreature)
				        {
					        lHolders.Add(lGO.GetComponent<CreatureHolder>());
				        }
			        }
		        }
		
		        while (lHolders.Count > 0 && lList.Count > 0)
		        {
			        lHolders[0].GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_SELECTION_POPUP, false, lList[0], onCancelCreature, null, false, CreatureStats.eMode.E_CLASS_LEVEL, "CharacterSelection");
					// Disabling the card marks it as in use, so a later Auto or tap won't pick it
					// again.
					mScrollList.setElementEnabled(lList[0], false);
			        lHolders.RemoveAt(0);
			        lList.RemoveAt(0);
		        }
				__updateButtons();
	        }
		}
	}
	
	/// <summary>
	/// Builds the holders only if a child named HolderReference exists; with several such children,
	/// the last one found is used. The spacing is 1/(ALLIES+1) of the width: with a width of 1000,
	/// x = 200*(i+1)-500 gives -300, -100, 100 and 300, all at the reference's height. Each holder
	/// is inserted right after the reference, so later holders end up before earlier ones in
	/// sibling order.
	/// </summary>
	private void __createHolders()
	{
		GameObject lHolderReference = null;
		Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform lT in lTransforms) 
		{
			if (lT.name == "HolderReference")
			{
				lHolderReference = lT.gameObject;
			}
		}
		
		if (lHolderReference != null)
		{
			float lXSep = 1.0f / (ALLIES+1);
			float lWidth = gameObject.GetComponent<RectTransform>().rect.width;
			if (mGOHolders == null)
			{
				mGOHolders = new List<GameObject>();
			}
			for (int i = 0; i < ALLIES; i++)
			{
				GameObject lGOHolder = (GameObject)Instantiate(__getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder"));
				lGOHolder.GetComponent<CreatureHolder>().BaseVisible = true;
				lGOHolder.transform.SetParent(gameObject.transform, false);
				mGOHolders.Add (lGOHolder);
				lGOHolder.transform.localPosition = new Vector3((i+1) * lWidth * lXSep - lWidth*0.5f, lHolderReference.transform.localPosition.y, 0);
				lGOHolder.transform.SetSiblingIndex(lHolderReference.transform.GetSiblingIndex() + 1);
			}
		}
	}
	#endregion
	
	#region public methods	
	/// <summary>
	/// A non-empty parameter is parsed with bool.Parse, which throws on any text other than true or
	/// false. Then PVP info is requested for the current user id.
	/// </summary>
	public override void configure(string _params = "")
	{
		if (_params.Length > 0)
		{
			mIsTest = bool.Parse(_params);
		}
		ManagerGameFlow.getThis().addActionPVPInfo(GameSessionManager.SharedInstance.GetUID());

		__setTitleTID("TID_CREATURE_SELECTION");
		mScrollList = new UIScrollList(
            ScrollBox.eScrollType.E_HORIZONTAL, 
            gameObject, 
            false,
			true,
            false,
            new UIScrollListFilterClass[]{	UIScrollListFilterClass.idObtainedAll(	true,
                                                                                false,
                                                                                CreatureStats.eMode.E_CLASS_LEVEL,	
                                                                                false,
                                                                                false,
                                                                                false,
                                                                                true,
																				true)	});
		// Tapping an enabled card places it; tapping a disabled card removes it from its holder.
		mScrollList.setCallbackTapElement(onTappedElement);
		mScrollList.setCallbackTapDisabledElement(onTappedDisabledElement);
		__createHolders();
		
		//external features: playing button, auto button
		Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform lT in lTransforms) 
		{
			if (lT.name == "Start")
			{
				mGOStart = lT.gameObject;
				lT.gameObject.GetComponent<Button>().onClick.AddListener(__play);
			}
			else if (lT.name == "Auto")
			{
				mGOAuto = lT.gameObject;
				lT.gameObject.GetComponent<Button>().onClick.AddListener(__auto);
			}
		}
		
		__setBackButtonMode(IBackButton.eType.E_ARROW_BACK);
        // Sets the initial button states: Auto is on while any holder is empty, and Start is off
        // until a creature is placed.
        __updateButtons();
	}
	
	private void onPickedElement(GameObject _picked, GameObject _src) 
	{

	}
	
	/// <summary>
	/// Handler passed to each holder's setUp; it re-enables the cancelled creature's card so it can
	/// be chosen again.
	/// </summary>
	private void onCancelCreature(string _sku, bool _holdingMouse) 
	{
		if (mScrollList != null) 
		{
			mScrollList.setElementEnabled(_sku, true);
			__updateButtons();
		}
	}
	
	private void onReleasedElement() 
	{

	}
	
	/// <summary>
	/// Fills the first empty holder, but only when the creature's data exists and is playable; a
	/// non-playable creature is placed nowhere.
	/// </summary>
	private void onTappedElement(GameObject _picked)
	{
        if (mGOHolders != null)
        {
            foreach (GameObject lGO in mGOHolders)
            {
                if (lGO != null && lGO.GetComponent<CreatureHolder>() != null)
                {
                    if (!lGO.GetComponent<CreatureHolder>().HasCreature)
                    {
						CreatureData lD = CreatureManager.Instance.get(_picked.GetComponent<ListCreatureCircularCard>().Sku);
						if (lD != null && lD.IsPlayable)
						{
							_picked.GetComponent<ListCreatureCircularCard>().Enabled = false;
                        	lGO.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_SELECTION_POPUP, false, _picked.GetComponent<ListCreatureCircularCard>().Sku, onCancelCreature, null, false, CreatureStats.eMode.E_CLASS_LEVEL, "CharacterSelection");
							__updateButtons();
							break;
						}
                    }
                }
            }
        }
	}
	
	/// <summary>
	/// Cancels the holder whose placed creature has the same sku as the tapped card.
	/// </summary>
	private void onTappedDisabledElement(GameObject _picked)
	{
		if (mGOHolders != null)
        {
            foreach (GameObject lGO in mGOHolders)
            {
                if (lGO != null && lGO.GetComponent<CreatureHolder>() != null)
                {
                    if (lGO.GetComponent<CreatureHolder>().HasCreature)
                    {
						if (lGO.GetComponent<CreatureHolder>().Sku == _picked.GetComponent<ListCreatureCircularCard>().Sku)
						{
							lGO.GetComponent<CreatureHolder>().cancel();
							break;
						}
                    }
                }
            }
        }
	}

	/// <summary>
	/// Auto stays interactable while any holder is empty, and Start while at least one is filled.
	/// With no holders, Auto is turned off and Start keeps its current state.
	/// </summary>
	private void __updateButtons()
	{
		bool lHasFreeHolder = false;
		if (mGOHolders != null)
        {
            foreach (GameObject lGO in mGOHolders)
            {
                if (lGO != null && lGO.GetComponent<CreatureHolder>() != null)
                {
                    if (!lGO.GetComponent<CreatureHolder>().HasCreature)
                    {
						lHasFreeHolder = true;
                    }
                }
            }
        }
		if (mGOAuto != null)
		{
			mGOAuto.GetComponent<Button>().interactable = lHasFreeHolder;
		}
		if (mGOStart != null && mGOStart.GetComponent<Button>() != null)
		{
			if (mGOHolders != null)
	        {
				int lCount = 0;
	            foreach (GameObject lGO in mGOHolders)
	            {
	                if (lGO != null && lGO.GetComponent<CreatureHolder>() != null)
	                {
	                    if (lGO.GetComponent<CreatureHolder>().HasCreature)
	                    {
							lCount++;
	                    }
	                }
	            }
				mGOStart.GetComponent<Button>().interactable = (lCount > 0);
	        }
		}
	}
	
	/// <summary>
	/// Turns the area of each holder on or off, skipping entries without a CreatureHolder.
	/// </summary>
	private void __setHoldersEnabled(bool _enabled)
	{
		if (mGOHolders != null)
        {
            foreach (GameObject lGO in mGOHolders)
            {
                if (lGO != null && lGO.GetComponent<CreatureHolder>() != null)
                {
					lGO.GetComponent<CreatureHolder>().setAreaEnabled(_enabled);
                }
            }
        }
	}

	public override void update()
    {
	}
	
	public override void translate()
	{
	}
	#endregion
}
