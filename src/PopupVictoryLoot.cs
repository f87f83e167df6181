/*
 * Shows the victory rewards popup after a won dungeon. configure turns the scene's rewards into
 * processed rewards, marks the difficulty as played and queues a dungeon-end action with the game
 * flow, passing __serverDone as its callback. __serverDone builds the avatar and creature XP bars,
 * lists the non-XP loot and wires the Take button. Each frame, update keeps the energy text
 * current and shows Take only when no XP bar is animating and no avatar level-up is pending.
 * Pressing Take or back starts a chain: __nextReward opens one state at a time for an avatar
 * level-up, then for each new creature or rune, and finally continues the victory flow, whose
 * callback closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;
using SimpleJSON;

public class PopupVictoryLoot : IPopup
{
	public PopupVictoryLoot() : base() {}

	////////////////////////////////////////////////////////////////////////////
	// Public Override Gets.
	////////////////////////////////////////////////////////////////////////////

	public override string NavBar
	{
		get { return string.Empty; }
	}

	public override INavBar.eItem[] NavBarComponents
	{
		get { return null; }
	}

	public override System.Action BackCallback
	{
		// Back does the same as pressing Take, so it also starts the reward chain and is ignored
		// while that chain is running.
		get { return __next; }
	}

	public override bool IsFullyLoaded
	{
		get { return true; }
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

    public override void forceClose()
    {
    }

    ////////////////////////////////////////////////////////////////////////////
    // Privates
    ////////////////////////////////////////////////////////////////////////////

    List<GameObject> mGOCreatureXPs;
	GameObject mGOAvatarXP;
	GameObject mGOEnergy;
	GameObject mGOButtonTake;
	GameObject mGOMapTitle;
	GameObject mGOLootLayout;

    /// <summary>
    /// Creature and rune rewards still waiting for their own screen. __nextReward takes them from
    /// the front, and the list stays null when the win gives none.
    /// </summary>
    List<IProcessedReward> mRewardsToProcess;
    /// <summary>
    /// Every processed reward of the win, including the XP entries that __serverDone leaves out of
    /// the loot list.
    /// </summary>
    List<IProcessedReward> mRewards;
	/// <summary>
	/// Comma-split configure parameter. An empty parameter still gives one empty entry, so this is
	/// not null once configure has run.
	/// </summary>
	string[] mCreatureSkus;
	string mMapTitle;
    string mRegionTitle;
    string mLevelNumber;
    GameObject mGOTooltipAnchor;

    /// <summary>
    /// True from the Take press until __nextReward hands over to the victory-continue state. It
    /// lets update drive the chain and blocks a second press.
    /// </summary>
    bool mProcessingRewards;
	/// <summary>
	/// Set on Take and never cleared here, so update keeps the button non-interactable from then
	/// on.
	/// </summary>
	bool mTaken;
	/// <summary>
	/// Raised by the avatar XP bar's callback. It keeps the Take button hidden, and __nextReward
	/// consumes it before any item reward.
	/// </summary>
	bool mAvatarLevelUp;
	void __next()
	{
		// The guard makes repeated clicks or back presses during the chain do nothing; the first
		// one starts it at once.
		if(!mProcessingRewards) {
			mProcessingRewards = true;

			mTaken = true;
			__nextReward();
		}
	}

	void __nextDone()
	{
		close();
	}

	void __avatarLevelUp()
	{
		mAvatarLevelUp = true;
	}

	/// <summary>
	/// Applies one creature's server JSON to the local CreatureData and records its XP gain as the
	/// sent xp minus the held c.XP; for example, 340 sent against 300 held stores 40. An id already
	/// in the dictionary makes Add throw.
	/// </summary>
	void __setCreature(JSONNode _creature, ref Dictionary<string, float> _creatureXPs)
	{
		if(_creature["id"] != null && _creature["sku"] != null)
		{
			// ToString on a JSON string node keeps its quotes, so they are stripped before the id
			// is used for lookup and as a key.
			string id = _creature["id"].ToString().Replace("\"", "");
			CreatureData c = CreatureManager.Instance.get(id);
			if(c != null)
			{
				float xp = _creature["xp"].AsFloat;
				_creatureXPs.Add(id, xp-c.XP);
				if(_creature["favourite"] != null && _creature["favourite"].AsBool )
				{
					c.IsFavorite = true;
				}


				if(_creature["rank"] != null)
				{
					// Rank and RankBase both take the same sent value.
					c.Rank = _creature["rank"].AsInt;
					c.RankBase = _creature["rank"].AsInt;
				}
				if(_creature["level"] != null)
				{
				}
				if(_creature["xp"] != null)
				{
				}
				if(_creature["spells"] != null)
				{
					// For each spell sku in the JSON object, the first active spell and the first
					// passive spell with that sku take its level. A sku that matches neither list
					// changes nothing.
					System.Collections.ArrayList keys = _creature["spells"].AsObject.GetKeys();

					for(int i = 0; i < keys.Count; i++)
					{
						for(int j = 0; j < c.CountActiveSpells; j++)
						{
							string skus = keys[i].ToString().Replace("\"", "");
							CreatureData.TCreatureSpell spell = c.getActiveSpellAt(j);
							if(spell!=null &&
							   spell.Sku == skus)
							{
								int level = _creature["spells"][skus].AsInt;
								spell.Level = level;
								break;
							}
						}
						for(int j = 0; j < c.CountPassiveSpells; j++)
						{
							string skus = keys[i].ToString().Replace("\"", "");
							CreatureData.TCreatureSpell spell = c.getPassiveSpellAt(j);
							if(spell!=null &&
							   spell.Sku == skus)
							{
								int level = _creature["spells"][skus].AsInt;
								spell.Level = level;
								break;
							}
						}
					}
				}
			}
		}
	}
	void __serverDone()
	{
        long totalGlobalXPReward = 0;
        long totalXPReward = 0;
        List<string> selectedCreatures = null;
        // Starts at one for the avatar bar, and each selected ally adds one; three allies give 4
        // and so pick the 4elements layout.
        int numXPControlers = 1; //AVATAR

        Dictionary<string, float> creatureXPs = new Dictionary<string, float>();
        if (ScreenManager.Instance.exists("UI"))
        {
            GameObject goUI = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
            if (goUI != null)
            {
                ScreenUI st = goUI.GetComponent<ScreenUI>();
                if (st != null)
                {
                    selectedCreatures = st.GameScene.SelectedAllies;
                    numXPControlers += selectedCreatures.Count;
                }
            }
        }

        // Splits the XP rewards across numXPControlers. Each creature's share comes back in
        // totalGlobalXPReward and the avatar's in totalXPReward.
        UIRewardsHelper.getXPReward(mRewards, ref totalGlobalXPReward, ref totalXPReward, numXPControlers);

        // Every selected ally gets the same share.
        foreach (string sku in selectedCreatures)
        {
            creatureXPs.Add(sku, (float)totalGlobalXPReward);
        }
        

        mGOCreatureXPs = new List<GameObject>();
		Transform[] ts = gameObject.GetComponentsInChildren<Transform> ();

		// This first pass caches the named widgets and hides all four element layouts, so that
		// only the layout chosen below becomes visible.
		foreach(Transform t in ts)
		{
			if(t.name == "ButtonTake")
			{
				mGOButtonTake = t.gameObject;
				// Removing the listener before adding it keeps a single __next listener if this
				// runs more than once.
				mGOButtonTake.GetComponent<Button>().onClick.RemoveListener(__next);
				mGOButtonTake.GetComponent<Button>().onClick.AddListener(__next);
			}
			else if(t.name == "5elements" || t.name == "4elements" || t.name == "3elements" || t.name == "2elements")
			{
				t.GetComponent<CanvasGroup>().alpha = 0;
			}
			else if(t.name == "AvailableEnergy")
			{
				Transform[] tss = t.GetComponentsInChildren<Transform>();
				foreach(Transform ts2 in tss)
				{
					if (ts2.name=="Text")
					{
						mGOEnergy = ts2.gameObject;
					}
				}
			}
			else if(t.name == "TooltipAnchor")
			{
				mGOTooltipAnchor = t.gameObject;
			}
			else if(t.name == "LootLayout")
			{
				mGOLootLayout = t.gameObject;
			}
			else if(t.name == "LevelInfo")
			{
                // LevelInfo holds the flag, level number and name widgets that __setFlag fills.
                __setFlag(t);
			}
		}

		if(mCreatureSkus != null)
		{
			GameObject goXP = null;
			// Only 2 to 5 controllers (one to four allies) have a layout. Any other count leaves
			// goXP null, and no XP bars are built.
			switch (numXPControlers)
			{
			case 2:
			case 3:
			case 4:
			case 5:
 
				ts = gameObject.GetComponentsInChildren<Transform> ();
				foreach(Transform t in ts)
				{
					if(t.name == numXPControlers.ToString() + "elements")
					{
						goXP = t.gameObject;
						break;
					}
				}
				break;
			}

			if(goXP != null)
			{
				goXP.GetComponent<CanvasGroup>().alpha = 1;
				Transform[] tss = goXP.GetComponentsInChildren<Transform>();
				foreach(Transform t in tss)
				{
					if(t.name == "AvatarXP")
					{
						// The avatar bar reports a level-up through __avatarLevelUp, which update
						// and __nextReward then act on.
						mGOAvatarXP = Object.Instantiate(__getPrefab("UI/Popups/PopupVictoryLoot & PopupDefeatLoot Items/PopupVictoryDefeatLootAvatarXP", true));
						mGOAvatarXP.transform.SetParent(t, false);
						mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().setUp(true, totalXPReward, new System.Action(__avatarLevelUp));
					}
					else if(t.name.IndexOf("CreatureXP0") == 0)
					{
						for(int i = 0; i < mCreatureSkus.Length; i++)
						{
							// Slot names are 1-based with a leading zero, so sku index 0 goes to
							// CreatureXP01 and index 2 to CreatureXP03.
							if(t.name == "CreatureXP0" + (i+1).ToString())
							{
								if(mCreatureSkus[i] != null)
								{
									CreatureData c = CreatureManager.Instance.get(mCreatureSkus[i]);
									if(c != null)
									{
										
										mGOCreatureXPs.Add(Object.Instantiate(__getPrefab("UI/Popups/PopupVictoryLoot & PopupDefeatLoot Items/PopupVictoryDefeatLootCreatureXP", true)));
										mGOCreatureXPs[mGOCreatureXPs.Count-1].transform.SetParent(t, false);
                                        // A sku that is not among the selected allies shows a gain
                                        // of 0.
                                        float xpCreature = 0;
                                        if (creatureXPs.ContainsKey(mCreatureSkus[i]))
                                        {
                                            xpCreature = creatureXPs[mCreatureSkus[i]];
                                        }
                                        mGOCreatureXPs[mGOCreatureXPs.Count - 1].GetComponent<PopupVictoryDefeatLootCreaureXP>().setUp(true, mCreatureSkus[i], xpCreature);
									}
								}
							}
						}
					}
				}
			}
		}

        // The bars already show the four XP reward types, so only the other types go into the loot
        // layout.
        List<IProcessedReward> list = new List<IProcessedReward>();
		foreach(IProcessedReward r in mRewards)
		{
			if(r.Type != IUIReward.eRewardType.E_XP
			   && r.Type != IUIReward.eRewardType.E_XP_AVATAR
			   && r.Type != IUIReward.eRewardType.E_XP_VICTORY
			   && r.Type != IUIReward.eRewardType.E_XP_WAVE)
			{
				list.Add(r);
			}
		}
		if(mGOLootLayout!=null)
		{
			UIRewardsHelper.addLoot(list, mGOLootLayout);
		}
	}

	/// <summary>
	/// Fills the level banner from the current scene's level and difficulty skus. The regular level
	/// manager is checked first and the special dungeon manager second.
	/// </summary>
	void __setFlag(Transform parent)
	{
        if (ScreenManager.Instance.exists("UI"))
        {
            GameObject goUI = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
            if (goUI != null)
            {
                ScreenUI st = goUI.GetComponent<ScreenUI>();
                string sLevelSku = st.GameScene.LevelSku;
                string sDifficultyLevelSku = st.GameScene.DifficultyLevelSku;
                bool bLevelExists = false;
                // This default colour equals the hard colour. It stays when the difficulty sku is
                // none of the level's three.
                Color color = new Color(1, 0, 246.0f / 255.0f);
                string difficultyText = string.Empty;

                if (LevelManager.Instance.existsLevel(sLevelSku) && sDifficultyLevelSku.Length != 0 && LevelManager.Instance.existsDifficultyLevel(sDifficultyLevelSku))
                {
                    LevelManager.TDifficultyLevel dl = LevelManager.Instance.getDifficultyLevel(sDifficultyLevelSku);
                    LevelManager.TLevel level = LevelManager.Instance.getLevel(sLevelSku);
                    LevelManager.TRegion region = LevelManager.Instance.getRegionWithLevel(sLevelSku);
                    mRegionTitle = region.Name;
                    // The played level number is shifted by one for display, so 0 shows as 1. The
                    // text is still passed through the translation lookup.
                    mLevelNumber = (LevelManager.Instance.playedLevelNumber(sLevelSku) + 1).ToString();
                    if (level.EasyLevel == sDifficultyLevelSku)
                    {
                        difficultyText = "TID_EASY";
                        color = new Color(0, 252.0f / 255.0f, 1);
                    }
                    else if (level.MediumLevel == sDifficultyLevelSku)
                    {
                        difficultyText = "TID_NORMAL";
                        color = new Color(1, 180.0f / 255.0f, 0);
                    }
                    else if (level.HardLevel == sDifficultyLevelSku)
                    {
                        difficultyText = "TID_HARD";
                        color = new Color(1, 0, 246.0f / 255.0f);
                    }
                    bLevelExists = true;
                }
                else if (SpecialDungeonManager.Instance.existsLevel(sLevelSku) && sDifficultyLevelSku.Length != 0 && SpecialDungeonManager.Instance.existsDifficultyLevel(sDifficultyLevelSku))
                {
                    SpecialDungeonManager.TRegion region = SpecialDungeonManager.Instance.getRegionWithLevel(sLevelSku);
                    mRegionTitle = region.Name;
                    mLevelNumber = (SpecialDungeonManager.Instance.playedLevelNumber(sLevelSku) + 1).ToString();
                }

                Transform[] ts = parent.GetComponentsInChildren<Transform>();
                foreach (Transform t in ts)
                {
                    if (t.name == "Flag")
                    {
                        t.GetComponent<Image>().color = color;
                    }
                    else if (t.name == "LevelNumber")
                    {
                        t.GetComponent<Text>().text = TranslationsManager.Instance.get(mLevelNumber);
                    }
                    else if (t.name == "LevelName")
                    {
                        mGOMapTitle = t.gameObject;
                        mGOMapTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mRegionTitle);
                    }
                    else if (t.name == "Difficulty")
                    {
                        if (bLevelExists)
                        {
                            t.GetComponent<CanvasGroup>().alpha = 1;
                            t.GetComponent<Text>().text = TranslationsManager.Instance.get(difficultyText);
                        }
                        else
                        {
                            t.GetComponent<CanvasGroup>().alpha = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Must run before __serverDone, which reads mRewards and mCreatureSkus set here.
    /// </summary>
    public override void configure(string _params = "")
	{
		mCreatureSkus = _params.Split (',');

		if(ScreenManager.Instance.exists("UI"))
		{
			GameObject goUI = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if(goUI != null)
			{
				ScreenUI scr = goUI.GetComponent<ScreenUI>();
				if( scr!=null && scr.GameScene!=null && scr.GameScene.CurrentSceneConfig!=null && scr.GameScene.Rewards.Length!=0)
				{
					RandomMD5.Instance.cleanDebugRolls();
					// The wave is raised by one both for the reward calculation and for the
					// dungeon-end action.
					mRewards = UIRewardsHelper.getRewardsDict(scr.GameScene.Rewards, IUIReward.eVictoryType.E_WIN, scr.GameScene.CurrentSceneConfig.Wave+1, 1);
					string sLevelSku = goUI.GetComponent<ScreenUI>().GameScene.LevelSku;
					string sDifficultyLevelSku = goUI.GetComponent<ScreenUI>().GameScene.DifficultyLevelSku;
					if(sLevelSku.Length != 0)
					{
						if(LevelManager.Instance.existsLevel(sLevelSku) && sDifficultyLevelSku.Length != 0 && LevelManager.Instance.existsDifficultyLevel(sDifficultyLevelSku))
						{
							LevelManager.TDifficultyLevel dl = LevelManager.Instance.getDifficultyLevel(sDifficultyLevelSku);
                            LevelManager.TLevel lvl = LevelManager.Instance.getLevel(sLevelSku);
							if(dl!=null && lvl!=null)
							{
                                mMapTitle = lvl.Name;
                                // The difficulty is flagged as played locally before the game-flow
                                // action is queued, with __serverDone as that action's callback.
                                dl.Played = true;
								ManagerGameFlow.getThis().addActionDungeonEnd(dl.Sku, scr.GameScene.CurrentSceneConfig.Wave+1, true, mRewards, mCreatureSkus, __serverDone);
							}
						}
						else if(SpecialDungeonManager.Instance.existsLevel(sLevelSku) && sDifficultyLevelSku.Length != 0 && SpecialDungeonManager.Instance.existsDifficultyLevel(sDifficultyLevelSku))
						{
							SpecialDungeonManager.TDifficultyLevel dl = SpecialDungeonManager.Instance.getDifficultyLevel(sDifficultyLevelSku);
							SpecialDungeonManager.TLevel lvl = SpecialDungeonManager.Instance.getLevel(sLevelSku);
							if(dl!=null && lvl!=null)
							{
								mMapTitle = lvl.Name;
                                dl.Played = true;
                                ManagerGameFlow.getThis().addActionDungeonSpecialEnd(dl.Sku, scr.GameScene.CurrentSceneConfig.Wave+1, true, mRewards, mCreatureSkus, __serverDone);
							}
						}
					}
				}
			}
		}

        // The queue keeps reward order, so __nextReward presents creatures and runes in the order
        // getRewardsDict returned them.
        foreach (IProcessedReward r in mRewards)
		{
			if(r.Type == IUIReward.eRewardType.E_CREATURE ||
			   r.Type == IUIReward.eRewardType.E_RUNE)
			{
				if(mRewardsToProcess == null)
				{
					mRewardsToProcess = new List<IProcessedReward>();
				}
				mRewardsToProcess.Add(r);
			}

		}

		translate();
	}

	/// <summary>
	/// Called each frame. It refreshes the energy text, sets the Take button's state and advances
	/// the reward chain.
	/// </summary>
	public override void	update()
	{
		if(mGOEnergy!=null)
		{
			mGOEnergy.GetComponent<Text>().text = PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY).ToString();
		}
        if (mGOButtonTake != null)
        {
            if (mTaken)
            {
                mGOButtonTake.GetComponent<CanvasGroup>().interactable = false;
            }
            else
            {
                bool updating = false;
                if (mGOAvatarXP != null)
                {
                    // Creature bars are only polled while the avatar bar is idle, since any one
                    // animating bar is enough to hide Take.
                    updating |= mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().Updating;
                }
                if (updating == false && mGOCreatureXPs != null)
                {
                    foreach (GameObject g in mGOCreatureXPs)
                    {
                        updating |= g.GetComponent<PopupVictoryDefeatLootCreaureXP>().Updating;
                    }
                }
                updating |= mAvatarLevelUp;
                if (!updating)
                {
                    mGOButtonTake.GetComponent<CanvasGroup>().alpha = 1;
                    mGOButtonTake.GetComponent<CanvasGroup>().interactable = true;
                }
                else
                {
                    mGOButtonTake.GetComponent<CanvasGroup>().alpha = 0;
                    mGOButtonTake.GetComponent<CanvasGroup>().interactable = false;
                }
            }
        }
        // Runs the next chain step only while isPopupOnTop reports this popup, so no step opens
        // over the screen the previous step showed.
        if ((mAvatarLevelUp || mProcessingRewards ) && UIManager.Instance.isPopupOnTop(gameObject))
        {
            __nextReward();
        }
    }

	/// <summary>
	/// Performs one step per call, in priority order: avatar level-up, then the front queued
	/// creature or rune, then the victory-continue state. Each screen-opening step returns, and
	/// update calls again when this popup is back on top.
	/// </summary>
	void __nextReward()
	{
		if(mAvatarLevelUp)
		{
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_LEVEL_UP, null, PopupAvatarLevelUp.eComesFrom.E_VICTORY.ToString ());
			// The flag is cleared after the state change, so the next call moves on to the queued
			// rewards.
			mAvatarLevelUp = false;
		}
		else if(mRewardsToProcess != null && mRewardsToProcess.Count > 0)
		{
			string sku = string.Empty;
			if(mRewardsToProcess[0].Type == IUIReward.eRewardType.E_CREATURE)
			{
				TProcessedRewardCreature r = (TProcessedRewardCreature)mRewardsToProcess[0];
				sku = r.Sku;
				if(CreatureManager.Instance.existsInBase(sku))
				{
					// The state gets the reward sku followed by every battle creature sku; for
					// example, reward r1 with skus a,b gives r1,a,b.
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_NEW_CREATURE, null, sku + "," + string.Join(",", mCreatureSkus.ToArray()));
					mRewardsToProcess.RemoveAt(0);
					return;
				}
			}
			if(mRewardsToProcess[0].Type == IUIReward.eRewardType.E_RUNE)
			{
				TProcessedRewardRune r = (TProcessedRewardRune)mRewardsToProcess[0];
				sku = r.Sku;
				if(RuneManager.Instance.existsInBase(sku))
				{
					ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_NEW_RUNE, null, sku+ "," + string.Join(",", mCreatureSkus.ToArray()));
					mRewardsToProcess.RemoveAt(0);
					return;
				}
			}
		}
		else
		{
			// Clearing the flag stops update from calling here again while the game flow
			// continues.
			mProcessingRewards = false;
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_VICTORY_CONTINUE, __nextDone);
			return;
		}
		// Reached when the front reward is not found in its base. The chain ends here just as with
		// an empty queue, and any later queued rewards are not shown.
		mProcessingRewards = false;
		// When the game flow calls __nextDone back, it closes this popup.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_VICTORY_CONTINUE, __nextDone);
    }


    ////////////////////////////////////////////////////////////////////////////
    // Public Method
    ////////////////////////////////////////////////////////////////////////////

    public override void setAction(string _text)
	{
	}

	public override void setTitle(string _title)
	{
	}

    /// <summary>
    /// Writes mMapTitle into the same text that __setFlag fills with the region title, so whichever
    /// of the two runs last decides what is shown.
    /// </summary>
    public override void translate()
	{
		if(mGOCreatureXPs != null)
		{
			foreach(GameObject g in mGOCreatureXPs)
			{
				if(g != null && g.GetComponent<PopupVictoryDefeatLootCreaureXP>()!=null)
				{
					g.GetComponent<PopupVictoryDefeatLootCreaureXP>().translate();
				}
			}
		}
		if(mGOAvatarXP != null && mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>()!=null)
		{
			mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().translate();
		}
		if(mGOMapTitle != null)
		{
			mGOMapTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mMapTitle);
		}
    }
}
