/*
 * Runs the screen where the player picks creatures for a dungeon attempt before it starts.
 * configure parses the level parameters, builds the creature scroll list and one holder per
 * allowed ally, then loads the saved team. update fills the holders from that team over several
 * frames and marks the matching list cards active. Tapping cards fills or empties holders, and
 * each change refreshes the Start button. Pressing Start saves the team, spends the energy, queues
 * the dungeon start, switches to play, and closes the screen, with each step running in the
 * callback of the one before.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScreenCharacterSelection : IScreen
{
	private GameObject mGOStart = null;

	/// <summary>
	/// Holder objects created by __createHolders, one per ally slot, in left-to-right order; every
	/// team, tap and play routine walks this list.
	/// </summary>
	private List<GameObject> mGOHolders = null;

	private string mLevelSku = string.Empty;
	private string mDifficultyLevelSku = string.Empty;
	private string mAllyAvatar = string.Empty;
	private string mEnemyAvatar = string.Empty;
	private string mEnergy = string.Empty;

	/// <summary>
	/// Team SKUs still waiting to be placed or matched against the scroll list; update removes
	/// entries as their cards get marked active.
	/// </summary>
	private List<string> mSkus = null;
	private UIScrollList mScrollList = null;

	/// <summary>
	/// Number of holders to create; stays 1 unless the difficulty level found in configure gives
	/// its own Allies count.
	/// </summary>
	private int mNumAllies = 1;

	/// <summary>
	/// False until update has done its first pass placing the team's SKUs into holders; each team
	/// change resets it to false.
	/// </summary>
	private bool mAdded = false;

	/// <summary>
	/// Zero-based team tab; __teamClicked compares against it so that clicking the tab already
	/// shown does not reload the team.
	/// </summary>
	private int mCurrentTab = 0;

	public override string NavBar { get { return "ScreenNavigationBar"; } }
	public override INavBar.eItem[] RightNavBarComponents { get { return new INavBar.eItem[] { INavBar.eItem.E_HOME, INavBar.eItem.E_CURRENCY_ENERGY }; } }
	public override INavBar.eItem[] LeftNavBarComponents { get { return new INavBar.eItem[] { INavBar.eItem.E_BACK_BUTTON }; } }
	public override System.Action BackCallback { get { return () => { __back(); }; } }
	public UIScrollList ScrollList { get { return mScrollList; } }
	public override bool IsFullyLoaded
	{
		get
		{
			// The screen counts as loaded only once every pending team SKU has been matched (mSkus
			// empty), every holder reports loaded, and the scroll list, if any, is loaded.
			if (mSkus == null || (mSkus != null && mSkus.Count == 0))
			{
				bool _creaturesLoaded = true;
				if (mGOHolders != null)
					foreach (GameObject go in mGOHolders)
						if (go != null && go.GetComponent<CreatureHolder>() != null && !go.GetComponent<CreatureHolder>().IsFullyLoaded)
						{
							_creaturesLoaded = false;
							break;
						}
				if (_creaturesLoaded)
					return mScrollList != null ? mScrollList.Loaded : true;
			}
			return false;
		}
	}
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
	public int CountSelected
	{
		get
		{
			int counter = 0;
			if (mGOHolders != null)
				foreach (GameObject go in mGOHolders)
					if (go != null && go.GetComponent<CreatureHolder>() != null && go.GetComponent<CreatureHolder>().HasCreature)
						counter++;
			return counter;
		}
	}
	private void __empty()
	{
		// Every holder is cleared, and any creature it held has its card set back to normal so it
		// can be picked again.
		if (mGOHolders != null)
			foreach (GameObject go in mGOHolders)
				if (go != null && go.GetComponent<CreatureHolder>() != null && go.GetComponent<CreatureHolder>().HasCreature)
				{
					if (mScrollList != null)
						mScrollList.setElementState(go.GetComponent<CreatureHolder>().Sku, EScrollListElementState.E_NORMAL);
					go.GetComponent<CreatureHolder>().unSetUp(true);
				}
				else if (go != null && go.GetComponent<CreatureHolder>() != null)
					go.GetComponent<CreatureHolder>().unSetUp(true);
	}
	private void __selectTeam()
	{
		__empty();
		// The new team's SKUs are only queued here; update places them into holders on the
		// following frames.
		mSkus = TeamsManager.Instance.getValidIDs(mNumAllies);
		mAdded = false;
	}
	private void __selectTeam1()
	{
		TeamsManager.Instance.LastUsedTeam = TeamsManager.eTeam.E_TEAM_1;
		__selectTeam();
		__updateButtons();
	}
	private void __selectTeam2()
	{
		TeamsManager.Instance.LastUsedTeam = TeamsManager.eTeam.E_TEAM_2;
		__selectTeam();
		__updateButtons();
	}
	private void __selectTeam3()
	{
		TeamsManager.Instance.LastUsedTeam = TeamsManager.eTeam.E_TEAM_3;
		__selectTeam();
		__updateButtons();
	}
	private void __back()
	{
		// A difficulty level known to LevelManager marks a regular dungeon; any other level is
		// handled as a special dungeon. If no region contains the level, back does nothing.
		if (LevelManager.Instance.existsDifficultyLevel(mDifficultyLevelSku))
		{
			LevelManager.TRegion _region = LevelManager.Instance.getRegionWithLevel(mLevelSku);
			if (_region != null)
				ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MAP_DETAIL, () => { __backDone(); }, _region.Sku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		}
		else
		{
			SpecialDungeonManager.TRegion _region = SpecialDungeonManager.Instance.getRegionWithLevel(mLevelSku);
			if (_region != null)
				ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SD_MAP_DETAIL, () => { __backDone(); }, _region.Sku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}
	private void __backDone()
	{
		close();
	}
	private void __play()
	{
		List<string> _selected = new List<string>();
		if (mGOHolders != null)
			foreach (GameObject go in mGOHolders)
				if (go != null && go.GetComponent<CreatureHolder>() != null && go.GetComponent<CreatureHolder>().HasCreature)
					_selected.Add(go.GetComponent<CreatureHolder>().Sku);

		// The current holder contents become the saved team before the energy is spent, so
		// returning to this screen restores them.
		TeamsManager.Instance.setIDsOfTeam(_selected);

		// The resource string joins the energy currency name and the cost with a colon, e.g. the
		// name followed by ":6" for a cost of "6".
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, () => { __playDone(); },
			Currency.nameEnumToStr(Currency.eType.E_ENERGY) + ":" + mEnergy, // Resource
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty,
			string.Empty);
	}
	private void __playDone()
	{
		if (LevelManager.Instance.existsDifficultyLevel(mDifficultyLevelSku))
		{
			LevelManager.TDifficultyLevel _level = LevelManager.Instance.getDifficultyLevel(mDifficultyLevelSku);
			if (_level != null)
				ManagerGameFlow.getThis().addActionDungeonStart(mDifficultyLevelSku, false, _level.HasValidTutorial, () => { __playDoneDone(); });
			else
				ManagerGameFlow.getThis().addActionDungeonStart(mDifficultyLevelSku, false, TutorialManager.Instance.AreTutorialDungeonsEnabled, () => { __playDoneDone(); });
			
			// int.Parse needs mEnergy to be an integer string, so configure must have received an
			// energy value. The last argument adds the cost back to the current balance, e.g. 14
			// and 6 give 20.
			TrackingStatesManager.TrackRuneEcoSpent(TrackingStatesManager.eCurrency.PvE_NRG, TrackingStatesManager.eWhere.Dungeon,
			                                        mDifficultyLevelSku,
			                                        (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY),
			                                        (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) + int.Parse(mEnergy));
		}
		else
		{
			ManagerGameFlow.getThis().addActionDungeonSpecialStart(mDifficultyLevelSku, false, () => { __playDoneDone(); });
			
			TrackingStatesManager.TrackRuneEcoSpent(TrackingStatesManager.eCurrency.PvE_NRG, TrackingStatesManager.eWhere.Special,
			                                        mDifficultyLevelSku,
			                                        (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY),
			                                        (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) + int.Parse(mEnergy));
		}
	}
	private void __playDoneDone()
	{
		List<string> _skus = new List<string>();
		// The SKUs are collected only when a Start button with a Button component exists;
		// otherwise an empty list is passed on.
		if (mGOStart != null && mGOStart.GetComponent<Button>() != null && mGOHolders != null)
		{
			// Start is made non-interactive before switching state, so it cannot be pressed again
			// during the transition.
			mGOStart.GetComponent<Button>().interactable = false;
			foreach (GameObject go in mGOHolders)
				if (go != null && go.GetComponent<CreatureHolder>() != null && go.GetComponent<CreatureHolder>().HasCreature)
					_skus.Add(go.GetComponent<CreatureHolder>().Sku);
		}
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_PLAYING, () => { __playDoneDoneDone(); },
			mLevelSku, // _levelCharged
			mDifficultyLevelSku, // _difficultyLevelSkuCharged
			string.Join(",", _skus.ToArray()), // _Skus
			mAllyAvatar, // _Ally
			mEnemyAvatar, // _Enemy
			mEnergy); // _Resource
	}
	private void __playDoneDoneDone()
	{
		close();
	}
	private bool __exists(List<string> _list, string _sku)
	{
		// Linear search that returns false when the list is null.
		if (_list != null)
			foreach (string s in _list)
				if (s == _sku)
					return true;
		return false;
	}
	private bool __skuIsInUse(string _sku)
	{
		// A SKU counts as in use when its scroll list card is active, meaning a holder already
		// shows it.
		if (mScrollList != null)
			return (mScrollList.getElementState(_sku) == EScrollListElementState.E_ACTIVE);
		return false;
	}
	public GameObject getFirstSelectableGO()
	{
		// Returns the first card still in the normal state, or null when the list is missing or
		// every card is active or disabled.
		if (mScrollList != null)
			for (int i = 0; i < mScrollList.Count; ++i)
			{
				GameObject go = mScrollList.getAt(i);
				if (go != null && mScrollList.getElementState(go) == EScrollListElementState.E_NORMAL)
					return go;
			}

		return null;
	}
	private void __teamClicked(int _tab, bool _force = false)
	{
		if (_tab != mCurrentTab)
		{
			switch (_tab)
			{
			case 0: __selectTeam1(); break;
			case 1: __selectTeam2(); break;
			case 2: __selectTeam3(); break;
			}
		}

		mCurrentTab = _tab;
	}
	public void StartWaitingForCreature(System.Action<GameObject> _callback)
	{
		StartCoroutine(WaitForCreature(_callback));
	}
	public IEnumerator WaitForCreature(System.Action<GameObject> _callback)
	{
		// The coroutine checks once per frame until the list exists and reports loaded, then
		// passes the first selectable card to the callback, which may receive null.
		while (mScrollList == null)
			yield return null;

		while (mScrollList != null && !mScrollList.Loaded)
			yield return null;

		if (mScrollList != null && _callback != null)
			_callback(getFirstSelectableGO());
	}
	private void __createHolders()
	{
		// search HolderReference in scene
		GameObject _GO = null;
		Transform[] _transforms = this.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in _transforms)
			if (t.name == "HolderReference")
				_GO = t.gameObject;
		if (_GO != null)
		{
			// Holders are spaced evenly across the screen width. With 3 allies the offset is 0.25;
			// at a width of 800 the x positions are 200, 400 and 600 minus 400, giving -200, 0 and
			// 200, and each touch area is 200 wide.
			float _offsetX = 1.0f / (mNumAllies + 1);
			float _width = this.gameObject.GetComponent<RectTransform>().rect.width;
			if (mGOHolders == null)
				mGOHolders = new List<GameObject>();
			for (int i = 0; i < mNumAllies; ++i)
			{
				GameObject _newGO = GameObject.Instantiate(__getPrefab("UI/Prefabs/Screens & Popups/CreatureHolder", true)) as GameObject;
				_newGO.GetComponent<CreatureHolder>().BaseVisible = true;
				_newGO.transform.SetParent(this.gameObject.transform, false);
				mGOHolders.Add(_newGO);
				_newGO.transform.localPosition = new Vector3((i + 1) * _width * _offsetX - _width * 0.5f, _GO.transform.localPosition.y, 0.0f);
				// Each new holder is placed right after the reference object among its siblings,
				// which sets its draw order relative to the reference.
				_newGO.transform.SetSiblingIndex(_GO.transform.GetSiblingIndex() + 1);
				_newGO.GetComponent<CreatureHolder>().enableTouchableRect(_width * _offsetX);
			}
		}
	}
	public override void configure(string _params = "")
	{
		__setTitleTID("TID_CREATURE_SELECTION");
		// Parameters arrive as "key:value" pairs separated by semicolons, e.g.
		// "levelSku:L1;energy:6". Pairs that do not split into exactly two parts, and unknown
		// keys, are ignored.
		if (_params != string.Empty)
		{
			string[] _params2 = _params.Split(';');    
			foreach (string s in _params2)
			{
				string[] _params3 = s.Split(':');
				if (_params3.Length == 2)
				{
					if (_params3[0] == "levelSku") { mLevelSku = _params3[1]; }
					else if (_params3[0] == "difficultyLevelSku") { mDifficultyLevelSku = _params3[1]; if (mDifficultyLevelSku != string.Empty && mDifficultyLevelSku != null) { if (LevelManager.Instance.existsDifficultyLevel(mDifficultyLevelSku)) { LevelManager.TDifficultyLevel _level = LevelManager.Instance.getDifficultyLevel(mDifficultyLevelSku); if (_level != null) { mNumAllies = _level.Allies; } } else if (SpecialDungeonManager.Instance.existsDifficultyLevel(mDifficultyLevelSku)) { SpecialDungeonManager.TDifficultyLevel _level = SpecialDungeonManager.Instance.getDifficultyLevel(mDifficultyLevelSku); if (_level != null) { mNumAllies = _level.Allies; } } } }
					else if (_params3[0] == "allyAvatar") { mAllyAvatar = _params3[1]; }
					else if (_params3[0] == "enemyAvatar") { mEnemyAvatar = _params3[1]; }
					else if (_params3[0] == "energy") { mEnergy = _params3[1]; }
				}
			}
		}
		// The scroll list is created before the holders and before the team is loaded, because the
		// tap callbacks and update depend on it.
		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, true, false, new UIScrollListFilterClass[] { UIScrollListFilterClass.idObtainedAll(true, false, CreatureStats.eMode.E_CLASS_LEVEL, false, false, false, true, true, null) });
		mScrollList.setCallbackTapElement(this.onTappedElement);
		mScrollList.setCallbackTapDisabledElement(this.onTappedDisabledElement);
		// Holders must be built after parsing, since their count comes from the difficulty level.
		__createHolders();
		Transform[] _transforms = this.gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in _transforms)
			if (t.name == "Start")
			{
				mGOStart = t.gameObject;
				t.gameObject.GetComponent<Button>().onClick.AddListener(() => { __play(); });
			}
			else if (t.name == "ButtonGroupTeam")
			{
				ButtonGroup _buttonGroup = new ButtonGroup(__teamClicked, t.gameObject, string.Empty);
				// The saved team number is offset by one to get the tab index, e.g. team 1 selects
				// tab 0.
				_buttonGroup.forceClick(PersistenceManager.Instance.LastTeamUsed - 1);
			}
		if (mGOStart != null)
		{
			_transforms = mGOStart.GetComponentsInChildren<Transform>();
			foreach (Transform t in _transforms)
				if (t.name == "Amount")
					t.GetComponent<Text>().text = mEnergy.ToString();
		}
		// The team is loaded here directly, since clicking the tab that is already current (0 at
		// first) does not reload it.
		__selectTeam();
		__setBackButtonMode(IBackButton.eType.E_ARROW_BACK);
		__updateButtons();
	}
	private void onPickedElement(GameObject _picked, GameObject _src) { }
	private void onCancelCreature(string _sku, bool _holdingMouse)
	{
		if (mScrollList != null)
		{
			mScrollList.setElementState(_sku, EScrollListElementState.E_NORMAL);
			__updateButtons();
		}
	}
	private void onReleasedElement()
	{
	}
	private void onTappedElement(GameObject _picked)
	{
		// The tapped creature goes into the first empty holder, but only if it is playable and not
		// already shown in another holder. After one placement the loop stops, so a tap fills at
		// most one slot.
		if (mGOHolders != null)
			foreach (GameObject go in mGOHolders)
				if (go != null && go.GetComponent<CreatureHolder>() != null && !go.GetComponent<CreatureHolder>().HasCreature)
				{
					CreatureData _data = CreatureManager.Instance.get(_picked.GetComponent<ListCreatureCircularCard>().Sku);
					if (_data != null && _data.IsPlayable && !__skuIsInUse(_data.Sku))
					{
						_picked.GetComponent<ListCreatureCircularCard>().State = EScrollListElementState.E_ACTIVE;
						go.GetComponent<CreatureHolder>().setUp(
							CreatureHolder.eMode.E_CHARACTER_SELECTION_POPUP,
							false, _picked.GetComponent<ListCreatureCircularCard>().Sku,
							onCancelCreature,
							null,
							false,
							CreatureStats.eMode.E_CLASS_LEVEL,
							"CharacterSelection");
						__updateButtons();
						return;
					}
				}
	}
	private void onTappedDisabledElement(GameObject _picked)
	{
		// Tapping a disabled card cancels the holder showing that creature, if there is one.
		if (mGOHolders != null)
			foreach (GameObject go in mGOHolders)
				if (go != null && go.GetComponent<CreatureHolder>() != null && go.GetComponent<CreatureHolder>().HasCreature && go.GetComponent<CreatureHolder>().Sku == _picked.GetComponent<ListCreatureCircularCard>().Sku)
				{
					go.GetComponent<CreatureHolder>().cancel();
					return;
				}
	}
	private void __updateButtons()
	{
		if (mGOStart != null && mGOStart.GetComponent<Button>() != null && mGOHolders != null)
		{
			int _holders = 0;
			foreach (GameObject go in mGOHolders)
				if (go != null && go.GetComponent<CreatureHolder>() != null && go.GetComponent<CreatureHolder>().HasCreature)
					_holders++;
			// Start is usable only while at least one holder has a creature. Its click sound is
			// set to the last entry in ButtonSound.SOUNDS containing the chosen id, or to index 0
			// if no entry matches.
			mGOStart.GetComponent<Button>().interactable = (_holders > 0);
			string _soundId = (_holders > 0) ? "/click" : "/disabled_click";
			int _index = 0;
			for (int i = 0; i < ButtonSound.SOUNDS.Length; i++)
				if (ButtonSound.SOUNDS[i].Contains(_soundId))
					_index = i;
			mGOStart.transform.parent.GetComponent<ButtonSound>().mSFXId = _index;
		}
	}
	private void __setHoldersEnabled(bool _enabled)
	{
		if (mGOHolders != null)
			foreach (GameObject go in mGOHolders)
				if (go != null && go.GetComponent<CreatureHolder>() != null)
					go.GetComponent<CreatureHolder>().setAreaEnabled(_enabled);
	}
	public override void update()
	{
		if (!mAdded)
		{
			// On the first pass, each obtained team SKU goes into the first empty holder. SKUs
			// that are unknown or not obtained are skipped, and extra SKUs are dropped once all
			// holders are full. An empty team leaves mAdded false, so this check runs again every
			// frame.
			if (mGOHolders != null && mSkus != null && mSkus.Count > 0)
			{
				foreach (string s in mSkus)
				{
					CreatureData _data = CreatureManager.Instance.get(s);
					if (_data != null && CreatureManager.Instance.isObtained(s))
						foreach (GameObject go in mGOHolders)
							if (go != null && go.GetComponent<CreatureHolder>() != null && !go.GetComponent<CreatureHolder>().HasCreature)
							{
								go.GetComponent<CreatureHolder>().setUp(
									CreatureHolder.eMode.E_CHARACTER_SELECTION_POPUP,
									false, s,
									onCancelCreature,
									null,
									false,
									CreatureStats.eMode.E_CLASS_LEVEL,
									"CharacterSelection");
								__updateButtons();
								break;
							}
				}
				mAdded = true;
			}
		}
		else
		{
			// Later passes mark the card of each holder's creature active once that card exists in
			// the scroll list. Matched SKUs are removed, and SKUs whose cards have not been
			// created yet are retried on the next frame.
			if (mGOHolders != null && mSkus != null && mSkus.Count > 0 && mScrollList != null)
				foreach (GameObject go in mGOHolders)
					if (go != null && go.GetComponent<CreatureHolder>() != null && go.GetComponent<CreatureHolder>().HasCreature)
						for (int j = 0; j < mSkus.Count; j++)
							if (mScrollList.existsElement(mSkus[j]) && go.GetComponent<CreatureHolder>().Sku == mSkus[j])
							{
								mScrollList.setElementState(mSkus[j], EScrollListElementState.E_ACTIVE);
								mSkus.RemoveAt(j);
								// Stepping j back keeps the index valid after RemoveAt, although
								// the break right after it ends the search for this holder anyway.
								j--;
								break;
							}
		}
	}
	public override void translate() {}
};
