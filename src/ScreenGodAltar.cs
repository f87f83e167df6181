/*
 * Runs the god altar screen for one creature. configure finds named child objects, wires the
 * button clicks, creates a creature holder, loads the creature whose sku comes in _params and then
 * selects the level-up tab. Tab changes from ButtonGroup go to __selected, which stores the action
 * in mStatus, passes the tab to both side panels and shows only the matching central button,
 * enabled when the creature and the player's items allow that action. A central button click runs
 * __action, which uses mStatus to pick a game-state change: a spend confirmation for evolve and
 * popups for the other actions. reload re-reads the creature and reselects the current tab, so
 * configure must have run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScreenGodAltar : IScreen
{
	/// <summary>
	/// These values are also tab indices. __selected casts the tab index to eAction, and the order
	/// matches mCentralButtonGroup: level up 0, rank up 1, skill up 2, evolve 3. E_NONE (4) is the
	/// status until a tab is selected.
	/// </summary>
	public enum eAction
	{
		E_LEVEL_UP = 0,
		E_RANK_UP,
		E_SKILL_UP,
		E_EVOLVE,
		E_NONE
	}

	GameObject mGOCreatureHolder = null;
	GameObject mGORightPanel = null;
	GameObject mGOLeftPanel = null;
	GameObject mGOButtonInfo = null;
	/// <summary>
	/// Set by __configureCentralButtonGroup only when all four buttons are found, stored in eAction
	/// order; otherwise it stays null.
	/// </summary>
	List<GameObject> mCentralButtonGroup = null;
	GameObject mGOInfoTextMessage = null;
	ButtonGroup mButtonGroup = null;
	/// <summary>
	/// Descendant named "Glow" under the central group; its alpha is 1 only when the current action
	/// is both shown and possible.
	/// </summary>
	GameObject mGOGlowActive = null;
	/// <summary>
	/// Current action; __action, __goToInfo and the info message all branch on it.
	/// </summary>
	eAction mStatus = eAction.E_NONE;
	CreatureData mData = null;
	/// <summary>
	/// Updated only when CreatureManager finds the sku, so a failed lookup keeps the previous
	/// value.
	/// </summary>
	string mCreatureSku = string.Empty;

//Properties
	public override string NavBar { get { return "ScreenNavigationBar"; } }

	public override INavBar.eItem[] RightNavBarComponents { get { return new INavBar.eItem[]{INavBar.eItem.E_HOME, INavBar.eItem.E_CURRENCY_HARD, INavBar.eItem.E_CURRENCY_SOFT}; } }

	public override INavBar.eItem[] LeftNavBarComponents { get { return new INavBar.eItem[]{INavBar.eItem.E_BACK_BUTTON}; } }

	public override Action BackCallback { get { return(__closeGodAltar); } }
	
	/// <summary>
	/// Stays false until configure has created the creature holder; after that it reports the
	/// holder's own loading state.
	/// </summary>
	public override bool IsFullyLoaded
	{
		get
		{
			if(mGOCreatureHolder != null)
			{
				if(mGOCreatureHolder.GetComponent<CreatureHolder>() != null)
				{
					return mGOCreatureHolder.GetComponent<CreatureHolder>().IsFullyLoaded;
				}
			}
			
			return(false);
		}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }

//*** CALLBACKS
	void __callbackToSeeCreature(string _sku)
	{
		if(_sku != null && _sku != string.Empty)
		{
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CREATURE_VIEWER, null, _sku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}

//*** OTHERS
	void __closeGodAltar()
	{
		// Hands mCreatureSku to the management state, with __closeGodAltarDone (which closes this
		// screen) as the callback.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT, new Action(__closeGodAltarDone), mCreatureSku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}

	void __closeGodAltarDone()
	{
		close();
	}

	void __evolve()
	{
		// Used as the callback of the spend state opened in __action; the sku that comes back is
		// passed to __evolveDone.
		ManagerGameFlow.getThis().addActionCreatureEvolve(mCreatureSku, new Action<string>(__evolveDone));
	}

	void __evolveDone(string _newSku)
	{
		// Tracks the spend as going from the current soft balance plus the pattern's SC price down
		// to the current balance, e.g. 500 left with price 300 is reported as 800 to 500.
		EvolveItemsManager.TEvolveItemPattern evolveItemPattern = EvolveItemsManager.Instance.getPattern(mData.EvolutionPattern);
		if( evolveItemPattern != null ){
			TrackingStatesManager.TrackRuneEcoSpent (TrackingStatesManager.eCurrency.SC, TrackingStatesManager.eWhere.Evolve, mData.Sku, (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT) + evolveItemPattern.SC, (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT));
		}
		// Opens the result state with the action name, the old sku and the new sku as its first
		// three parameters.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR_RESULT, new Action(__evolveDoneDone), eAction.E_EVOLVE.ToString(), mCreatureSku, _newSku, string.Empty, string.Empty, string.Empty);
	}

	void __evolveDoneDone()
	{
	}

	/// <summary>
	/// Ignores a negative tab and does nothing until a creature is loaded. A tab index at or past
	/// the button count skips the button and panel updates but still refreshes the info message.
	/// </summary>
	void __selected(int _tab, bool _forceUpdate = false)
	{
		if(_tab >= 0 && mData != null)
		{
			bool canDoAction = false;
			if(mCentralButtonGroup != null && _tab < mCentralButtonGroup.Count)
			{
				// Only the chosen tab's button is visible and clickable; the others are hidden and
				// ignore input.
				for(int n = 0; n < mCentralButtonGroup.Count; n++)
				{
					mCentralButtonGroup[n].GetComponent<CanvasGroup>().alpha = (n==_tab) ? 1.0f : 0.0f;
					mCentralButtonGroup[n].GetComponent<CanvasGroup>().interactable = (n==_tab);
					mCentralButtonGroup[n].GetComponent<CanvasGroup>().blocksRaycasts = (n==_tab);
				}
				
				if(mGOLeftPanel != null)
				{
					if(mGOLeftPanel.GetComponent<ScreenGodAltarLeftPanel>() != null)
					{
						mGOLeftPanel.GetComponent<ScreenGodAltarLeftPanel>().setTab(_tab);
					}
				}
				
				if(mGORightPanel != null)
				{
					if(mGORightPanel.GetComponent<ScreenGodAltarRightPanel>() != null)
					{
						mGORightPanel.GetComponent<ScreenGodAltarRightPanel>().setTab(_tab);
					}
				}
				
				bool canUseButton = true;
				bool canUsePanel = true;
				// The tab index becomes the action; the Count check above keeps E_NONE out, since
				// the list holds four buttons.
				mStatus = (eAction)_tab;
				switch(mStatus)
				{
				case eAction.E_EVOLVE:
					canDoAction = mData.CanEvolve;
					// The evolve panel is hidden when the creature has no FirstEvolutionSku.
					canUsePanel = !string.IsNullOrEmpty(mData.FirstEvolutionSku);
					break;
				case eAction.E_LEVEL_UP:
					// Level up also needs at least one potion.
					canDoAction = mData.CanLevelUp && PotionsManager.Instance.CountObtained > 0;
					canUsePanel = true;
					break;
				case eAction.E_RANK_UP:
					// Rank up needs max level, not max rank, and at least Rank other creatures of
					// the same rank. For a rank 3 creature, 4 creatures of rank 3 give 3 others,
					// so 3 < 3 is false and it is allowed; 3 creatures give 2 < 3, which blocks
					// it.
					canDoAction = mData.IsMaxLevel && !mData.IsMaxRank && !((CreatureManager.Instance.numCreaturesByRank(mData.Rank) - 1) < mData.Rank);
					canUsePanel = !mData.IsMaxRank;
					break;
				case eAction.E_SKILL_UP:
					// Skill up needs enough books and at least CreaturesForSkillUp other creatures
					// of the same element; the count minus one leaves this creature out.
					canDoAction = mData.CanSkillUp 
							&& EvolveItemsManager.Instance.ObtainedBook >= PlayerProfile.Instance.BooksForSkillUp 
							&& !((CreatureManager.Instance.numCreaturesByElement(mData.Element) - 1) < PlayerProfile.Instance.CreaturesForSkillUp);
					canUsePanel = mData.CanSkillUp;
					break;
				}
				
				// The button's interactable flag follows canDoAction. A false canUsePanel sets
				// this button's alpha back to 0 after the loop set it to 1, and the glow shows
				// only when both flags are true.
				if(mGOGlowActive != null && mCentralButtonGroup[(int)mStatus] != null)
				{
					mCentralButtonGroup[(int)mStatus].GetComponent<Button>().interactable = canDoAction;
					mCentralButtonGroup[(int)mStatus].GetComponent<CanvasGroup>().alpha = canUsePanel? 1.0f : 0.0f;
					mGOGlowActive.GetComponent<CanvasGroup>().alpha = (canUsePanel && canDoAction) ? 1.0f : 0.0f;
				}
			}
	
			__configureInfoTextMessage();
		}
	}

	/// <summary>
	/// Picks a translation id that explains why the current action is blocked, checking the same
	/// conditions as __selected in order of priority. An empty id, as for E_NONE or an available
	/// action, hides the message.
	/// </summary>
	void __configureInfoTextMessage()
	{
		if(mData != null && mGOInfoTextMessage != null)
		{
			string tid = string.Empty;
			switch(mStatus)
			{
			case eAction.E_EVOLVE:
				if(string.IsNullOrEmpty(mData.FirstEvolutionSku))
				{
					tid = "TID_ALTAR_MAX_EVO";
				}
				else if(!mData.CanEvolve)
				{
					tid = "TID_ALTAR_NO_MATERIALS";
				}
				break;
			case eAction.E_LEVEL_UP:
				if(!mData.CanLevelUp)
				{
					tid = "TID_ALTAR_MAX_LEVEL";
				}
				else if(PotionsManager.Instance.CountObtained == 0)
				{
					tid = "TID_ALTAR_NO_POTIONS";
				}
				break;
			case eAction.E_RANK_UP:
				if(mData.IsMaxRank)
				{
					tid = "TID_ALTAR_MAX_RANK";
				}
				else if(!mData.IsMaxLevel)
				{
					tid = "TID_ALTAR_NOT_MAX_LEVEL";
				}
				else if((CreatureManager.Instance.numCreaturesByRank(mData.Rank) - 1) < mData.Rank)
				{
					tid = "TID_ALTAR_NO_MATERIALS";
				}
				break;
			case eAction.E_SKILL_UP:
				if(!mData.CanSkillUp)
				{
					tid = "TID_ALTAR_MAX_SKILLS";
				}
				else if(EvolveItemsManager.Instance.ObtainedBook < PlayerProfile.Instance.BooksForSkillUp 
						||(CreatureManager.Instance.numCreaturesByElement(mData.Element) - 1) < PlayerProfile.Instance.CreaturesForSkillUp)
				{
					tid = "TID_ALTAR_NO_MATERIALS";
				}
				break;
			}
			if(!string.IsNullOrEmpty(tid))
			{
				mGOInfoTextMessage.GetComponent<CanvasGroup>().alpha = 1.0f;
				mGOInfoTextMessage.GetComponent<Text>().text = TranslationsManager.Instance.get(tid);
			}
			else
			{
				mGOInfoTextMessage.GetComponent<CanvasGroup>().alpha = 0.0f;
			}
		}
	}

	/// <summary>
	/// Every central button calls this method. Only the visible tab's button is interactable, so
	/// mStatus names the clicked action. E_NONE does nothing.
	/// </summary>
	void __action()
	{
		switch(mStatus)
		{
		case eAction.E_EVOLVE:
			EvolveItemsManager.TEvolveItemPattern evolveItemPattern = EvolveItemsManager.Instance.getPattern(mData.EvolutionPattern);
			if(evolveItemPattern != null)
			{
				// Evolve first opens the spend state with a "<currency name>:<price>" parameter,
				// and __evolve is its callback. Without a pattern the click does nothing.
				ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, new Action(__evolve), Currency.nameEnumToStr(Currency.eType.E_SOFT) + ":" + evolveItemPattern.SC, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			}
			break;
		case eAction.E_LEVEL_UP:
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR_LEVEL_UP, null, mCreatureSku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
			break;
		case eAction.E_RANK_UP:
			// Rank up and skill up both pass the popup mode name first and the creature sku
			// second.
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR_RANK_UP, null, PopupGodAltarUpgrade.ePopupState.E_RANK_UP.ToString(), mCreatureSku, string.Empty, string.Empty, string.Empty, string.Empty);
			break;
		case eAction.E_SKILL_UP:
			// Also passes the spell currently selected in the right panel; this needs
			// mGORightPanel and its ScreenGodAltarRightPanel component.
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR_SKILL_UP, null, PopupGodAltarUpgrade.ePopupState.E_SKILL_UP.ToString(), mCreatureSku, mGORightPanel.GetComponent<ScreenGodAltarRightPanel>().SelectedSpellSku, string.Empty, string.Empty, string.Empty);
			break;
		}
	}

	void __levelUpDone()
	{
	}

	/// <summary>
	/// Sets the alpha of the first descendant named "GlowHighlightedHolder" under the info button,
	/// then stops searching.
	/// </summary>
	void __turnGlow(bool _enabled)
	{
		if(mGOButtonInfo != null)
		{
			Transform[] trs = mGOButtonInfo.GetComponentsInChildren<Transform>();
			foreach(Transform tr in trs)
			{
				if(tr.name == "GlowHighlightedHolder")
				{
					tr.GetComponent<CanvasGroup>().alpha = _enabled ? 1.0f : 0.0f;
					break;
				}
			}
		}
	}

//*** LOGIC
	void __goToInfo()
	{
		// Clears the stored glow flag for the current action, hides the highlight, and opens the
		// info state with the action name. With E_NONE only the state change happens.
		switch(mStatus)
		{
		case eAction.E_EVOLVE:
			PersistenceManager.Instance.ShowGlowGodAltar_Evolve = false;
			__turnGlow(PersistenceManager.Instance.ShowGlowGodAltar_Evolve);
			break;
		case eAction.E_LEVEL_UP:
			PersistenceManager.Instance.ShowGlowGodAltar_LevelUp = false;
			__turnGlow(PersistenceManager.Instance.ShowGlowGodAltar_LevelUp);
			break;
		case eAction.E_RANK_UP:
			PersistenceManager.Instance.ShowGlowGodAltar_RankUp = false;
			__turnGlow(PersistenceManager.Instance.ShowGlowGodAltar_RankUp);
			break;
		case eAction.E_SKILL_UP:
			PersistenceManager.Instance.ShowGlowGodAltar_SkillUp = false;
			__turnGlow(PersistenceManager.Instance.ShowGlowGodAltar_SkillUp);
			break;
		}
		
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR_INFO, null, mStatus.ToString(), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}

	/// <summary>
	/// Refreshes the creature data and price labels, then reapplies the current tab so that
	/// availability reflects any change.
	/// </summary>
	public void reload()
	{
		__addCreature(mCreatureSku);
		__selected( (int)mStatus );
	}

	/// <summary>
	/// Needs mGOCreatureHolder to exist already, so it must run after configure's HolderCenter
	/// step. An unknown sku leaves mData null and changes nothing else.
	/// </summary>
	public void __addCreature(string _sku)
	{
		mData = CreatureManager.Instance.get(_sku);
		if(mData != null)
		{
			mCreatureSku = _sku;
			// Any creature already in the holder is removed before the new one is set up.
			if(mGOCreatureHolder.GetComponent<CreatureHolder>().HasCreature)
			{
				mGOCreatureHolder.GetComponent<CreatureHolder>().unSetUp();
			}
			mGOCreatureHolder.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_MANAGEMENT_SCREEN, false, _sku, null, null, false, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, "CharacterManagement");

			Transform[] trs = null;
			// Price labels are filled only when all four buttons were found. Indices follow
			// eAction: 3 evolve, 1 rank up, 2 skill up; the level-up button gets no price here.
			// Every descendant named "Price" gets the text.
			if(mCentralButtonGroup != null && mCentralButtonGroup.Count == 4)
			{
				EvolveItemsManager.TEvolveItemPattern evolveItemPattern = EvolveItemsManager.Instance.getPattern(mData.EvolutionPattern);
				if(evolveItemPattern != null)
				{
					trs = mCentralButtonGroup[3].GetComponentsInChildren<Transform>();
					foreach(Transform tr in trs)
					{
						if(tr.name == "Price")
						{
							tr.GetComponent<Text>().text = evolveItemPattern.SC.ToString();
						}
					}
				}
				
				RankManager.TRank rm = RankManager.Instance.getRank(mData.Rank);
				if(rm != null)
				{
					trs = mCentralButtonGroup[1].GetComponentsInChildren<Transform>();
					foreach(Transform tr in trs)
					{
						if(tr.name == "Price")
						{
							tr.GetComponent<Text>().text = rm.RankUpPrice.ToString();
						}
					}
				}
				
				trs = mCentralButtonGroup[2].GetComponentsInChildren<Transform>();
				foreach(Transform tr in trs)
				{
					if(tr.name == "Price")
					{
						tr.GetComponent<Text>().text = PlayerProfile.Instance.PriceForSkillUp.ToString();
					}
				}
			}
			
			if(mGOLeftPanel != null)
			{
				if(mGOLeftPanel.GetComponent<ScreenGodAltarLeftPanel>() != null)
				{
					mGOLeftPanel.GetComponent<ScreenGodAltarLeftPanel>().setCreatureSku(_sku);
				}
			}
			
			if(mGORightPanel != null)
			{
				if(mGORightPanel.GetComponent<ScreenGodAltarRightPanel>() != null)
				{
					mGORightPanel.GetComponent<ScreenGodAltarRightPanel>().setCreatureSku(_sku);
				}
			}
		}
	}

	/// <summary>
	/// Searches the descendants by name. The list is rebuilt only when all four buttons exist, but
	/// "Glow" is captured either way.
	/// </summary>
	void __configureCentralButtonGroup(GameObject _go)
	{
		if(_go != null)
		{
			Transform[] trs = _go.GetComponentsInChildren<Transform>();
			GameObject goButtonLevelUp = null;
			GameObject goButtonRankUp = null;
			GameObject goButtonSkillBless = null;
			GameObject goButtonEvolve = null;
			foreach(Transform tr in trs)
			{
				if(tr.name == "ButtonLevelUp")
				{
					goButtonLevelUp = tr.gameObject;
				}
				else if(tr.name == "ButtonRankUp")
				{
					goButtonRankUp = tr.gameObject;
				}
				else if(tr.name == "ButtonSkillBless")
				{
					goButtonSkillBless = tr.gameObject;
				}
				else if(tr.name == "ButtonEvolve")
				{
					goButtonEvolve = tr.gameObject;
				}
				else if(tr.name == "Glow")
				{
					mGOGlowActive = tr.gameObject;
				}
			}
			
			if(goButtonLevelUp != null && goButtonRankUp != null && goButtonSkillBless != null && goButtonEvolve != null)
			{
				mCentralButtonGroup = new List<GameObject>();
				mCentralButtonGroup.Add(goButtonLevelUp);
				mCentralButtonGroup.Add(goButtonRankUp);
				mCentralButtonGroup.Add(goButtonSkillBless);
				mCentralButtonGroup.Add(goButtonEvolve);
				
				foreach(GameObject go in mCentralButtonGroup)
				{
					// configure calls this method twice on the same object, so removing the
					// listener before adding it keeps __action registered only once per button.
					go.GetComponent<Button>().onClick.RemoveListener(__action);
					go.GetComponent<Button>().onClick.AddListener(__action);
				}
			}
		}
	}
	
	/// <summary>
	/// _params carries the creature sku. When it is null or empty, only the title and the back
	/// button are set.
	/// </summary>
	public override void configure(string _params = "")
	{
		__setTitleTID("TID_GOD_ALTAR");
		__setBackButtonMode(IBackButton.eType.E_ARROW_BACK);

		if(_params != string.Empty && _params != null)
		{
			// A first pass configures the central group before the second pass collects the rest;
			// the second pass reaches the same object again, which the listener reset makes
			// harmless.
			Transform[] trs = gameObject.GetComponentsInChildren<Transform>();
			foreach(Transform tr in trs)
			{
				if(tr.name == "ButtonGroupCentral")
				{
					__configureCentralButtonGroup(tr.gameObject);
				}
			}
			foreach(Transform tr in trs )
			{				
				if( tr.name == "ButtonGroup" )
				{
					// ButtonGroup reports tab selections to __selected.
					mButtonGroup = new ButtonGroup(new Action<int, bool>(__selected), tr.gameObject, string.Empty);
				}
				else if(tr.name == "RightPanel")
				{
					mGORightPanel = tr.gameObject;
					if(mGORightPanel.GetComponent<ScreenGodAltarRightPanel>() != null)
					{
						mGORightPanel.GetComponent<ScreenGodAltarRightPanel>().configure();
					}
				}
				else if(tr.name == "LeftPanel")
				{
					mGOLeftPanel = tr.gameObject;
					if(mGOLeftPanel.GetComponent<ScreenGodAltarLeftPanel>() != null)
					{
						mGOLeftPanel.GetComponent<ScreenGodAltarLeftPanel>().configure();
					}
				}
				else if(tr.name == "ButtonGroupCentral")
				{
					__configureCentralButtonGroup(tr.gameObject);
				}
				else if(tr.name == "HolderCenter")
				{
					// Each configure call with a sku creates a new holder instance as a child of
					// HolderCenter.
					mGOCreatureHolder = UnityEngine.Object.Instantiate( __getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder", true) );					
					mGOCreatureHolder.transform.SetParent(tr.transform, false);
				}
				else if(tr.name == "ButtonInfo")
				{
					mGOButtonInfo = tr.gameObject;
					mGOButtonInfo.GetComponent<Button>().onClick.RemoveListener(__goToInfo);
					mGOButtonInfo.GetComponent<Button>().onClick.AddListener(__goToInfo);
				}
				else if(tr.name == "InfoTextMessage")
				{
					mGOInfoTextMessage = tr.gameObject;
				}
			}
			
			// The creature is loaded only after every reference has been collected, and level up
			// is the default tab.
			__addCreature(_params);
			__selected( (int)eAction.E_LEVEL_UP, false );
		}
	}
	
    public override void update()
    {
	    			
    }

    /// <summary>
    /// Forwards the language refresh to both side panels when they exist.
    /// </summary>
    public override void translate()
    {
		if(mGORightPanel != null)
		{
			if(mGORightPanel.GetComponent<ScreenGodAltarRightPanel>() != null)
			{
				mGORightPanel.GetComponent<ScreenGodAltarRightPanel>().translate();
			}
		}
		if(mGOLeftPanel != null)
		{
			if(mGOLeftPanel.GetComponent<ScreenGodAltarLeftPanel>() != null)
			{
				mGOLeftPanel.GetComponent<ScreenGodAltarLeftPanel>().translate();
			}
		}
    }

    /// <summary>
    /// Styles a material slot. The background is darker when nothing is obtained, and the icons and
    /// field are hidden when _required is 0. The amount reads "obtained / required" and is green
    /// when obtained reaches required, gray when obtained is 0, and white otherwise. For example, 0
    /// of 0 is green, 0 of 5 is gray and 2 of 5 is white.
    /// </summary>
    public static void configSlot(GameObject _slot, int _obtained, int _required, Texture2D _texture)
    {
		if(_slot != null)
		{
			if( _obtained == 0 )
			{
				_slot.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.17254902f);
			}
			else
			{
				_slot.GetComponent<Image>().color = new Color(0.38431373f, 0.39215687f, 0.5411765f, 0.16862746f);
			}
			
			Transform[] trs = _slot.GetComponentsInChildren<Transform>();
			foreach(Transform tr in trs)
			{
				if(tr.name == "IconShad" || tr.name == "Icon")
				{
					tr.GetComponent<CanvasGroup>().alpha = _required > 0 ? 1.0f : 0.0f;
					
					if(_texture != null)
					{
						tr.GetComponent<RawImage>().texture = _texture;
					}
				}
				else if(tr.name == "Field")
				{
					tr.GetComponent<CanvasGroup>().alpha = _required > 0 ? 1.0f : 0.0f;
				}
				else if(tr.name == "Amount")
				{
					tr.GetComponent<Text>().text = UIUtils.formatNumber( _obtained, UIUtils.eNumberFormatType.E_NORMAL_LETTER_MULTIPLIER_NO_DECIMALS_UNDER_1K, false )  + " / " + _required;
					
					// This check comes first, so zero obtained against zero required still shows
					// green.
					if(_obtained >= _required)
					{
						tr.GetComponent<Text>().color = Color.green;
					}
					else if(_obtained == 0)
					{
						tr.GetComponent<Text>().color = new Color(0.3764706f, 0.3764706f, 0.3764706f);
					}
					else if(_obtained < _required)
					{
						tr.GetComponent<Text>().color = Color.white;
					}
				}
			}
		}
    }
}
