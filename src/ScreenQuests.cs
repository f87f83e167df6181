/*
 * Runs a three-tab quest screen: put creatures in three holders, pick a mission, then watch a
 * countdown until the mission ends. configure builds the creature scroll list and holders, finds
 * named child objects, fills the mission slots and picks the starting tab from ManagerQuests. A
 * semicolon-separated params string can prefill the three holders and open mission selection
 * directly. update runs each frame: it finishes bottom-panel animations, treats short taps as
 * raise/lower requests, enables confirm only when the team is complete, and refreshes or ends the
 * timer. mState plus __enableTab decide which single tab is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ScreenQuests : IScreen
{
	/// <summary>
	/// Which tab is shown; __enableTab maps each value to exactly one tab object.
	/// </summary>
	private enum eScreenState
	{
		E_SELECT_CREATURES = 0,
		E_SELECT_MISSION,
		E_TIMER,
	}

	/// <summary>
	/// Settled position of the bottom creature list, E_DOWN compressed and E_UP expanded; only
	/// update flips it, after the panel animation has finished.
	/// </summary>
	private enum eScrollListState
	{
		E_DOWN = 0,
		E_UP,
	}
		
	GameObject mGOUpDownButton;
	GameObject mGOBottomContainer;
	GameObject mGOConfirmBtn;

	/// <summary>
	/// Holder instances by slot, filled from children named Holder1..Holder3; a slot stays null if
	/// its child is not found.
	/// </summary>
	GameObject[] mGOHolders = null;

	/// <summary>
	/// Short window opened by a press; a release while it is running counts as a tap on the panel.
	/// </summary>
	Crono mCrono = null;
	/// <summary>
	/// Set by __up/__down and cleared in update once both panel triggers report finished.
	/// </summary>
	bool mBottomPanelMoving = false;
	/// <summary>
	/// Keeps the mission-end transition from being requested twice, since __selectTab and update
	/// can both see the ended mission on every frame.
	/// </summary>
	bool mEnded = false;
	eScrollListState mScrollListState = eScrollListState.E_DOWN;
	eScreenState mState = eScreenState.E_SELECT_CREATURES;

	UIScrollList mScrollList = null;

	GameObject mGOTabTeamSelection;
	GameObject mGOTabMissionSelection;
	GameObject mGOTabTimer;

	List<GameObject> mGOMissions;

	GameObject mGOTimerText;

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
			return (new INavBar.eItem[] {
				INavBar.eItem.E_SHOP,
				INavBar.eItem.E_CURRENCY_HARD,
				INavBar.eItem.E_CURRENCY_SOFT,
			});
		}
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get
		{
			return (new INavBar.eItem[] {
				INavBar.eItem.E_BACK_BUTTON,
			});
		}
	}

	public override System.Action BackCallback
	{
		get
		{
			return __back;
		}
	}

	public override bool IsFullyLoaded
	{
		get
		{
			return true;	//Always enter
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
	/// The toggle button stays disabled until update sees the animation end, so a second tap cannot
	/// start the opposite animation mid-way; mScrollListState is left for update to change.
	/// </summary>
	void __up()
	{
		if(mGOUpDownButton != null && mGOUpDownButton.GetComponent<Button>() != null)
		{
			mGOUpDownButton.GetComponent<Button>().interactable = false;
		}

		trigger("OnExpandBottonPanel");
		mBottomPanelMoving = true;
	}

	void __down()
	{
		if(mGOUpDownButton != null && mGOUpDownButton.GetComponent<Button>() != null)
		{
			mGOUpDownButton.GetComponent<Button>().interactable = false;
		}

		trigger("OnCompressBottomPanel");
		mBottomPanelMoving = true;
	}

	/// <summary>
	/// Direction comes from the settled state: a compressed list expands and an expanded one
	/// compresses.
	/// </summary>
	void upDown()
	{
		switch(mScrollListState)
		{
		case eScrollListState.E_DOWN:
			__up();
			break;
		case eScrollListState.E_UP:
			__down();
			break;
		}
	}
		
	//Scrollist callbacks
	public void onPickedElement(GameObject _picked, GameObject _src)
	{
		//Enable holder
		__setHoldersEnabled(true);

		//Disable card
		_picked.GetComponent<ListCreatureCircularCard>().Enabled = false;

		//Enable glow
		_src.GetComponent<ListCreatureCircularCard>().GlowEnabled = true;

	}

	/// <summary>
	/// The card goes into the first empty holder in slot order; when all three are full nothing
	/// happens and the card stays enabled in the list.
	/// </summary>
	public void onTappedElement(GameObject _picked)
	{
		//GetFirstHolderAvailable
		if(mGOHolders != null)
		{
			for(int i = 0; i < mGOHolders.Length; i++)
			{
				if(mGOHolders[i] != null && mGOHolders[i].GetComponent<CreatureHolder>() != null && 
					mGOHolders[i].GetComponent<CreatureHolder>().HasCreature == false)
				{
					//Disable card
					_picked.GetComponent<ListCreatureCircularCard>().Enabled = false;

					__addCreature(mGOHolders[i], _picked.GetComponent<ListCreatureCircularCard>().Sku);
					return;
				}
			}
		}
	}

	/// <summary>
	/// Given to each holder in setUp; when a creature leaves a holder its card is re-enabled in the
	/// list so it can be picked again.
	/// </summary>
	void onCancelCreature(string _sku, bool _holdingMouse)
	{
		if(mScrollList != null)
		{
			mScrollList.setElementEnabled(_sku, true);
		}
	}

	/// <summary>
	/// An occupied holder first hands its creature back to the list and is cleared with unSetUp, so
	/// one card is never held twice.
	/// </summary>
	public void __addCreature(GameObject _goHolder, string _sku)
	{
		if(_goHolder != null && _goHolder.GetComponent<CreatureHolder>() != null)
		{
			if(_goHolder.GetComponent<CreatureHolder>().HasCreature)
			{
				onCancelCreature(_goHolder.GetComponent<CreatureHolder>().Sku, false);
				_goHolder.GetComponent<CreatureHolder>().unSetUp(false);
			}

			_goHolder.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_SELECTION_POPUP, true, _sku, onCancelCreature, null, false, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, string.Empty);
		}
	}

	public void onReleasedElement()
	{
	}

	/// <summary>
	/// Switches the drop area of every holder; onPickedElement turns it on while a card is being
	/// dragged.
	/// </summary>
	void __setHoldersEnabled(bool _enabled)
	{
		if(mGOHolders != null)
		{
			for(int i = 0; i < mGOHolders.Length; i++)
			{
				if(mGOHolders[i] != null && mGOHolders[i].GetComponent<CreatureHolder>() != null)
				{
					mGOHolders[i].GetComponent<CreatureHolder>().setAreaEnabled(_enabled);
				}
			}
		}
	}

	/// <summary>
	/// If a holder name occurs more than once in the hierarchy, the later match overwrites the
	/// earlier instance in the array.
	/// </summary>
	void __createHolders()
	{
		mGOHolders = new GameObject[3];
		Transform[] _children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform _child in _children)
		{
			if(_child.name == "Holder1")
			{
				mGOHolders[0] = GameObject.Instantiate(__getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder", true)) as GameObject;
				mGOHolders[0].transform.SetParent(_child.transform, false);
			}
			else if(_child.name == "Holder2")
			{
				mGOHolders[1] = GameObject.Instantiate(__getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder", true)) as GameObject;
				mGOHolders[1].transform.SetParent(_child.transform, false);
			}
			else if(_child.name == "Holder3")
			{
				mGOHolders[2] = GameObject.Instantiate(__getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder", true)) as GameObject;
				mGOHolders[2].transform.SetParent(_child.transform, false);
			}
		}
	}

	/// <summary>
	/// From mission selection, back only returns to team selection; from any other tab it leaves
	/// the screen, with backDone passed as the callback that closes it.
	/// </summary>
	void __back()
	{
		if(mState == eScreenState.E_SELECT_MISSION)
		{
			mState = eScreenState.E_SELECT_CREATURES;
			__enableTab();
		}
		else
		{
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, backDone, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}

	void backDone()
	{
		close();
	}

	/// <summary>
	/// Bound to the confirm button, which update keeps interactable only when the team is complete
	/// and tickets remain.
	/// </summary>
	void confirm()
	{
		mState = eScreenState.E_SELECT_MISSION;
		__enableTab();
	}

	/// <summary>
	/// Hides with alpha 0 and stops input and raycasts, leaving the object active.
	/// </summary>
	void __enable(GameObject _go, bool _enabled)
	{
		if(_go != null && _go.GetComponent<CanvasGroup>() != null)
		{
			_go.GetComponent<CanvasGroup>().interactable = _enabled;
			_go.GetComponent<CanvasGroup>().blocksRaycasts = _enabled;
			_go.GetComponent<CanvasGroup>().alpha = _enabled ? 1 : 0;
		}
	}

	/// <summary>
	/// All three tabs are hidden first, so afterwards only the tab for mState is visible.
	/// </summary>
	void __enableTab()
	{
		__enable(mGOTabTeamSelection, false);
		__enable(mGOTabMissionSelection, false);
		__enable(mGOTabTimer, false);

		switch(mState)
		{
		case eScreenState.E_SELECT_CREATURES:
			__enable(mGOTabTeamSelection, true);
			break;
		case eScreenState.E_SELECT_MISSION:
			__enable(mGOTabMissionSelection, true);
			break;
		case eScreenState.E_TIMER:
			__enable(mGOTabTimer, true);
			break;
		}
	}

	/// <summary>
	/// No assigned mission, or one not started, gives team selection; a started running mission
	/// gives the timer; an ended one requests the mission-end state once while mState stays at team
	/// selection. Without ManagerQuests it stays at team selection.
	/// </summary>
	void __selectTab()
	{
		mState = eScreenState.E_SELECT_CREATURES;

		ManagerQuests _mq = ManagerQuests.getThis();
		if(_mq != null)
		{
			if(_mq.ExistsAssignedMission == false)
			{
				mState = eScreenState.E_SELECT_CREATURES;
			}
			else
			{
				if(_mq.AssignedMissionStarted)
				{
					if(_mq.AssignedMissionEnded)
					{
						if(!mEnded)
						{
							mEnded = true;
							ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_QUESTS_MISSION_END, missionEnd, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
						}
					}
					else
					{
						mState = eScreenState.E_TIMER;
					}
				}
				else
				{
					mState = eScreenState.E_SELECT_CREATURES;
				}
			}
		}

		__enableTab();
	}

	void missionEnd()
	{
		close();
	}

	void __disableMission(GameObject _mission)
	{
		if(_mission != null && _mission.GetComponent<CanvasGroup>() != null)
		{
			_mission.GetComponent<CanvasGroup>().interactable = false;
			_mission.GetComponent<CanvasGroup>().blocksRaycasts = false;
			_mission.GetComponent<CanvasGroup>().alpha = 0;
		}
	}

	/// <summary>
	/// Skus are read in slot order; an empty or missing holder leaves null in its position, then
	/// the mission starts and the timer tab opens.
	/// </summary>
	void selectedMission(string _missionSku)
	{
		ManagerQuests _mq = ManagerQuests.getThis();
		if(_mq != null)
		{
			if(mGOHolders != null)
			{
				string[] _skuCreatures = new string[3];
				for(int i = 0; i < mGOHolders.Length && i < 3; i++)
				{
                    if (mGOHolders[i] != null && mGOHolders[i].GetComponent<CreatureHolder>() != null)
                    {
                        if(mGOHolders[i].GetComponent<CreatureHolder>().HasCreature)
                            {
								_skuCreatures[i] = mGOHolders[i].GetComponent<CreatureHolder>().Sku;
                            }
                    }
                }

				_mq.startMission(_missionSku, _skuCreatures[0], _skuCreatures[1], _skuCreatures[2]);
				mState = eScreenState.E_TIMER;
				__enableTab();

			}
		}
	}

	void __configMission(GameObject _go, ManagerQuests.TMission _mission)
	{
		if(_go != null && _go.GetComponent<ScreenQuestsQuest>() != null && _mission != null)
		{
			_go.GetComponent<ScreenQuestsQuest>().configure(_mission, selectedMission);
		}
	}

	/// <summary>
	/// Slots past the mission count are hidden, then the first min(CountMissions, slot count) are
	/// configured. Example: 2 missions and 3 slot objects hide index 2 and configure 0 and 1; slot
	/// order follows hierarchy traversal order.
	/// </summary>
	void __fillMissions()
	{
		ManagerQuests _mq = ManagerQuests.getThis();
		if(mGOMissions != null && _mq != null)
		{
			for(int i = _mq.CountMissions; i < mGOMissions.Count; i++)
			{
				__disableMission(mGOMissions[i]);
			}

			for(int i = 0; i < _mq.CountMissions && i < mGOMissions.Count; i++)
			{
				__configMission(mGOMissions[i], _mq.getMissionAt(i));
			}
		}
	}

	public override void configure(string _params = "")
	{
		__setTitleTID("TID_QUESTS");

		// Horizontal list with a single filter showing all creatures in class/element/level mode.
		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, true, true, (new List<UIScrollListFilterClass>{
			UIScrollListFilterClass.idAll(false, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, false),
		}).ToArray());
		mScrollList.setCallbackPickElements(onPickedElement);
		mScrollList.setCallbackReleaseElements(onReleasedElement);
		mScrollList.setCallbackTapElement(onTappedElement);

		mGOMissions = new List<GameObject>();

		// Holders are created before the name scan below, so the scan also walks their
		// instantiated children.
		__createHolders();

		Transform[] _children = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform _child in _children)
		{
			if(_child.name == "UpDownButton")
			{
				mGOUpDownButton = _child.gameObject;
				_child.gameObject.GetComponent<Button>().onClick.AddListener(upDown);
			}
			else if(_child.name == "BottomCenter")
			{
				mGOBottomContainer = _child.gameObject;
			}
			else if(_child.name == "ButtonConfirm")
			{
				mGOConfirmBtn = _child.gameObject;
				mGOConfirmBtn.GetComponent<Button>().onClick.AddListener(confirm);
			}
			else if(_child.name == "QuestsTeamSelection")
			{
				mGOTabTeamSelection = _child.gameObject;
			}
			else if(_child.name == "QuestsMissionSelection")
			{
				mGOTabMissionSelection = _child.gameObject;
			}
			else if(_child.name == "Timer")
			{
				mGOTabTimer = _child.gameObject;
			}
			else if(_child.name == "QuestLeft")
			{
				mGOMissions.Add(_child.gameObject);
			}
			else if(_child.name == "QuestMiddle")
			{
				mGOMissions.Add(_child.gameObject);
			}
			else if(_child.name == "QuestRight")
			{
				mGOMissions.Add(_child.gameObject);
			}
			else if(_child.name == "TimerText")
			{
				mGOTimerText = _child.gameObject;
			}
		}

		// Order matters: missions are filled, the tab is chosen from ManagerQuests, and the params
		// below may then override that tab.
		__fillMissions();
		__selectTab();

		// Example: "a;b;c" splits into three skus placed in holders 0..2 and opens mission
		// selection; any other number of parts keeps the tab __selectTab chose.
		if(_params != string.Empty && mGOHolders != null && mGOHolders.Length == 3)
		{
			string[] _params2 = _params.Split(new char[]{ ';' });
			if(_params2.Length == 3)
			{
				for(int i = 0; i < 3; i++)
				{
					__addCreature(mGOHolders[i], _params2[i]);
				}
					
				mState = eScreenState.E_SELECT_MISSION;
				__enableTab();
			}
		}
	}

	//Devuelve true si es hijo de la caja de scroll descendientes (ascendientes de mGOBottomContainer en la jerarquía)
	bool isChildOfBox(GameObject _go)
	{
		// Walks up the parents of _go: reaching mGOBottomContainer first gives true, reaching a
		// scroll-list box first gives false, and reaching the root gives false.
		if(_go != null)
		{
			if(mScrollList != null)
			{
				for(Transform _button = _go.transform; _button != null; _button = _button.transform.parent)
				{
					if(_button.gameObject == mGOBottomContainer)
					{
						return true;
					}

					if(mScrollList.isBox(_button.gameObject))
					{
						return false;
					}
				}
			}
		}

		return false;
	}

	bool isChildOfThis(GameObject _go)
	{
		if(_go != null && this != null && gameObject != null)
		{
			// True when _go is this screen's object or one of its descendants.
			for(Transform _button = _go.transform; _button != null; _button = _button.transform.parent)
			{
				if(_button.gameObject == gameObject)
				{
					return true;
				}
			}
		}

		return false;
	}

	public override void update()
	{
		// Both triggers must be finished before the toggle is re-enabled and the state flips to
		// the new position.
		if(mBottomPanelMoving && __triggerFinished("OnExpandBottonPanel") && __triggerFinished("OnCompressBottomPanel"))
		{
			mGOUpDownButton.GetComponent<Button>().interactable = true;
			mBottomPanelMoving = false;

			switch(mScrollListState)
			{
			case eScrollListState.E_DOWN:
				mScrollListState = eScrollListState.E_UP;
				break;
			case eScrollListState.E_UP:
				mScrollListState = eScrollListState.E_DOWN;
				break;
			}

		}

		// A press opens a 0.1 s window; a release before it finishes is a tap. Example: press and
		// release within 0.1 s on an object under the bottom container while the list is down
		// expands it.
		if(mCrono == null && UIUtils.hasPressed())
		{
			mCrono = new Crono(0.1f);
		}

		if (mCrono != null)	{
			if (mCrono.Finished) {
				mCrono = null;
			} else {
				if (UIUtils.hasReleased())
				{
					GameObject _go = UIUtils.getUntouchedUIGO();
					// Taps in the bottom container raise the list; taps elsewhere on this screen
					// lower it.
					if(isChildOfBox(_go) && mScrollListState == eScrollListState.E_DOWN)
					{
						__up();
					}
					else if(!isChildOfBox(_go) && isChildOfThis(_go) && mScrollListState == eScrollListState.E_UP)
					{
						__down();
					}
				}
			}
		}

		// A holder whose slot is null or lacks CreatureHolder is skipped rather than counted as
		// empty; with full holders, ManagerQuests must also report at least one ticket, and
		// without it full holders are enough.
		if(mGOConfirmBtn != null)
		{
			bool _activated = true;
			if(mGOHolders != null)
			{
				for(int i = 0; i < mGOHolders.Length; i++)
				{
					if(mGOHolders[i] != null && mGOHolders[i].GetComponent<CreatureHolder>() != null && 
						mGOHolders[i].GetComponent<CreatureHolder>().HasCreature == false)
					{
						_activated = false;
						break;
					}
				}
			}

			if(_activated)
			{
				ManagerQuests _mq = ManagerQuests.getThis();
				if(_mq != null)
				{
					_activated = _mq.CountTickets > 0;
				}

			}

			mGOConfirmBtn.GetComponent<Button>().interactable = _activated;
		}
                
		// In the timer tab the remaining time is shown, or the state falls back to team selection;
		// __selectTab then recomputes the tab from ManagerQuests and refreshes it every frame.
		if(mState == eScreenState.E_TIMER)
		{
			ManagerQuests _mq = ManagerQuests.getThis();
			if(_mq != null)
			{
				if(_mq.ExistsAssignedMission)
				{
					if(_mq.AssignedMissionStarted)
					{
						if(_mq.AssignedMissionEnded)
						{
							if(!mEnded)
							{
								mEnded = true;
								ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_QUESTS_MISSION_END, missionEnd, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
							}
						}
						else if(mGOTimerText != null)
						{
							mGOTimerText.GetComponent<Text>().text = TimeUtils.GetHMS((long)_mq.AssignedMissionRemainingTime);
						}
					}
					else
					{
						mState = eScreenState.E_SELECT_CREATURES;
					}
				}
				else
				{
					mState = eScreenState.E_SELECT_CREATURES;
				}
			}
			else
			{
				mState = eScreenState.E_SELECT_CREATURES;
			}

			__selectTab();
		}
	}

	public override void translate()
	{
		if(mGOMissions != null)
		{
			// Forwards the language refresh to each mission slot.
			foreach(GameObject _go in mGOMissions)
			{
				if(_go != null && _go.GetComponent<ScreenQuestsQuest>() != null)
				{
					_go.GetComponent<ScreenQuestsQuest>().translate();
				}
			}
		}
	}

}
