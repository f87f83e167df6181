/*
 * Shows the result screen after a lost dungeon run: XP gained by the avatar and allies, plus
 * non-XP loot. configure reads the creature skus and the scene rewards, then registers a
 * dungeon-end action (normal or special dungeon) with __serverDone as its callback. Only when that
 * callback runs are the XP widgets and the loot built. update runs every frame: it refreshes the
 * energy label, hides the take button while any XP widget is animating or a level-up is pending,
 * and switches to the avatar level-up state once this popup is on top. The take button and back
 * both call __next, which closes the popup after the game flow reaches the failure-continue state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupDefeatLoot : IPopup
{
	private List<GameObject> mGOCreatureXPs = null;
	private GameObject mGOAvatarXP = null;
	private GameObject mGOEnergy = null;
	private GameObject mGOButtonTake = null;
	private GameObject mGOMapTitle = null;
	private GameObject mGOTooltipAnchor = null;
	private GameObject mGOLoot = null;
	/// <summary>
	/// Built in configure and read in __serverDone; it holds XP and loot entries together.
	/// </summary>
	private List<IProcessedReward> mRewards = null;
	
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
		// Back does the same as pressing the take button.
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

	public override void forceClose() {}

	private void __next()
	{
		// The popup closes only through __nextDone, after the state change reports it has
		// finished.
		ManagerGameFlow.getThis().changeState( ManagerGameFlow.eGameState.E_FAILURE_CONTINUE, __nextDone );
	}

	private void __nextDone()
	{
		close();
	}

	private void __avatarLevelUp()
	{
		// Passed to the avatar XP widget as its level-up callback; update reads this flag.
		mAvatarLevelUp = true;
	}

	/// <summary>
	/// Runs as the completion callback of the dungeon-end action registered in configure, so
	/// mRewards and mCreatureSkus are already set.
	/// </summary>
	private void __serverDone()
	{
		// XP
		long avatarXP = 0;
		long creatureXP = 0;
		List<string> selectedAllies = null;
		// Starts at 1 for the avatar and adds one per selected ally. With two allies it becomes 3,
		// which selects the "3elements" layout.
		int playersCount = 1;
		Dictionary<string, float> xPs = new Dictionary<string, float>();
		
		if( ScreenManager.Instance.exists( "UI" ) )
		{
			GameObject goScreen = ScreenManager.Instance.enqueue( "UI" );
			if ( goScreen != null )
			{
				ScreenUI screen = goScreen.GetComponent<ScreenUI>();
				if( screen != null )
				{
					selectedAllies = screen.GameScene.SelectedAllies;
					playersCount += selectedAllies.Count;
				}
			}
		}
		
		// getXPReward fills creatureXP and avatarXP through ref. Every selected ally gets the same
		// creatureXP. Dictionary.Add throws if a sku appears twice.
		UIRewardsHelper.getXPReward( mRewards, ref creatureXP, ref avatarXP, playersCount );
		foreach( string creatureSku in selectedAllies )
		{
			xPs.Add( creatureSku, creatureXP );
		}
		
		// Setup
		mGOCreatureXPs = new List<GameObject>();
		Transform[] allTransforms = gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform t in allTransforms )
		{
			if( t.name == "ButtonTake" )
			{
				mGOButtonTake = t.gameObject;
				mGOButtonTake.GetComponent<Button>().onClick.AddListener( __next );
			}
			else if( t.name == "5elements" || t.name == "4elements" || t.name ==  "3elements" || t.name == "2elements" )
			{
				// All four layouts are hidden here; later, only the one matching playersCount is
				// made visible.
				t.GetComponent<CanvasGroup>().alpha = 0f;
			}
			else if( t.name == "AvailableEnergy" )
			{
				Transform[] valueTransforms = t.GetComponentsInChildren<Transform>();
				foreach( Transform vt in valueTransforms )
				{
					if( vt.name == "Text" )
					{
						mGOEnergy = vt.gameObject;
					}
				}
			}
			else if( t.name == "TooltipAnchor" )
			{
				mGOTooltipAnchor = t.gameObject;
			}
			else if( t.name == "LootLayout" )
			{
				mGOLoot = t.gameObject;
			}
			else if( t.name == "LevelInfo" )
			{
				__setFlag( t );
			}
		}
		
		if( mCreatureSkus != null )
		{
			// Avatar experience
			GameObject goAvatarAndCreatures = null;
			// Only counts from 2 to 5 have a layout. With no allies (count 1), no XP widgets are
			// created.
			if( playersCount >= 2 && playersCount <= 5 )
			{
				allTransforms = gameObject.GetComponentsInChildren<Transform>();
				foreach( Transform t in allTransforms )
				{
					// The layout name comes from the count; for example, 4 matches "4elements".
					if( t.name == playersCount.ToString() + "elements" )
					{
						goAvatarAndCreatures = t.gameObject;
						break;
					}
				}
			}
			
			// Add all allies experiences
			if( goAvatarAndCreatures != null )
			{
				goAvatarAndCreatures.GetComponent<CanvasGroup>().alpha = 1f;
				
				Transform[] transforms = goAvatarAndCreatures.GetComponentsInChildren<Transform>();
				foreach( Transform t in transforms )
				{
					if( t.name == "AvatarXP" )
					{
						mGOAvatarXP = GameObject.Instantiate( __getPrefab( "UI/Popups/PopupVictoryLoot & PopupDefeatLoot Items/PopupVictoryDefeatLootAvatarXP", true ) );
						mGOAvatarXP.transform.SetParent( t, false );
						mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().setUp( true, avatarXP, __avatarLevelUp );
					}
					else if( t.name.IndexOf( "CreatureXP0" ) == 0 )
					{
						for ( int i = 0; i < mCreatureSkus.Length; ++i ) 
						{
							if ( t.name == "CreatureXP0" + ( i + 1 ) && mCreatureSkus[ i ] != null )
							{
								CreatureData ci = CreatureManager.Instance.get( mCreatureSkus[ i ] );
								if ( ci != null )
								{
									mGOCreatureXPs.Add( GameObject.Instantiate( __getPrefab( "UI/Popups/PopupVictoryLoot & PopupDefeatLoot Items/PopupVictoryDefeatLootCreatureXP", true ) ) );
									mGOCreatureXPs[ mGOCreatureXPs.Count - 1 ].transform.SetParent( t, false );
									float xP = 0;
									// A sku that is not among the selected allies shows 0 XP.
									if ( xPs.ContainsKey( mCreatureSkus[ i ] ) )
									{
										xP = xPs[ mCreatureSkus[ i ] ];
									}
									mGOCreatureXPs[ mGOCreatureXPs.Count - 1 ].GetComponent<PopupVictoryDefeatLootCreaureXP>().setUp( true, mCreatureSkus[ i ], xP );
								}
							}
						}	
					}
				}
			}
		}
		
		// The four XP reward types are shown by the XP widgets, so they are left out of the loot
		// list.
		List<IProcessedReward> newRewards = new List<IProcessedReward>();
		foreach( IProcessedReward rw in mRewards )
		{
			if( rw.Type != IUIReward.eRewardType.E_XP &&
			   rw.Type != IUIReward.eRewardType.E_XP_AVATAR &&
			   rw.Type != IUIReward.eRewardType.E_XP_VICTORY &&
			   rw.Type != IUIReward.eRewardType.E_XP_WAVE )
			{
				newRewards.Add( rw );
			}
		}
		
		// Add loot
		if( mGOLoot != null )
		{
			UIRewardsHelper.addLoot( newRewards, mGOLoot );
		}
	}
	
	/// <summary>
	/// Set by __setFlag and configure for the level info header.
	/// </summary>
	private string mMapTitle = null;
	private string mRegionTitle = null;
	private string mLevelNumber = null;
	private void __setFlag( Transform parent )
	{
		if( ScreenManager.Instance.exists( "UI" ) )
		{
			GameObject goScreen = ScreenManager.Instance.enqueue( "UI" );
			if( goScreen != null )
			{
				ScreenUI screen = goScreen.GetComponent<ScreenUI>();
				
				string levelSku = screen.GameScene.LevelSku;
				string selectedDifficultyLevelSku = screen.GameScene.DifficultyLevelSku;

				bool flagVisible = false;
				// This default matches the hard-difficulty colour. It stays in use when the
				// selected difficulty matches none of the level's three, or when the level is a
				// special dungeon.
				Color color = new Color( 1f, 0f, 0.9647059f );
				string difficultySku = string.Empty;

				if( LevelManager.Instance.existsLevel( levelSku ) &&
				   selectedDifficultyLevelSku.Length > 0 &&
				   LevelManager.Instance.existsDifficultyLevel( selectedDifficultyLevelSku ) )
				{
					LevelManager.TDifficultyLevel difficultyLevel = LevelManager.Instance.getDifficultyLevel( selectedDifficultyLevelSku );
					LevelManager.TLevel level = LevelManager.Instance.getLevel( levelSku );
					LevelManager.TRegion region = LevelManager.Instance.getRegionWithLevel( screen.GameScene.LevelSku );
					
					mRegionTitle = region.Name;
					// The shown number is one more than playedLevelNumber; a result of 0 displays
					// "1".
					mLevelNumber = ( LevelManager.Instance.playedLevelNumber( levelSku ) + 1 ).ToString();
					
					if( level.EasyLevel == selectedDifficultyLevelSku )
					{
						difficultySku = "TID_EASY";
						color = new Color( 0f, 0.9882353f, 1f );
					}
					else if( level.MediumLevel == selectedDifficultyLevelSku )
					{
						difficultySku = "TID_NORMAL";
						color = new Color( 1f, 0.7058824f, 0f );
					}
					else if( level.HardLevel == selectedDifficultyLevelSku )
					{
						difficultySku = "TID_HARD";
						color = new Color( 1f, 0f, 0.9647059f );
					}

					flagVisible = true;
				}
				else if( SpecialDungeonManager.Instance.existsLevel( levelSku ) &&
				        selectedDifficultyLevelSku.Length > 0 &&
				        SpecialDungeonManager.Instance.existsDifficultyLevel( selectedDifficultyLevelSku ) )
				{
					// Special dungeons set the region and number only; flagVisible stays false, so
					// the difficulty label is hidden.
					SpecialDungeonManager.TRegion region = SpecialDungeonManager.Instance.getRegionWithLevel( screen.GameScene.LevelSku );
					
					mRegionTitle = region.Name;
					mLevelNumber = ( SpecialDungeonManager.Instance.playedLevelNumber( levelSku ) + 1 ).ToString();
				}
				
				Transform[] allTransforms = parent.GetComponentsInChildren<Transform>();
				foreach( Transform t in allTransforms )
				{
					if( t.name == "Flag" )
					{
						t.GetComponent<Image>().color = color;
					}
					else if( t.name == "LevelNumber" )
					{
						// The level number string is itself looked up as a translation key.
						t.GetComponent<Text>().text = TranslationsManager.Instance.get( mLevelNumber );
					}
					else if( t.name == "LevelName" )
					{
						mGOMapTitle = t.gameObject;
						mGOMapTitle.GetComponent<Text>().text = TranslationsManager.Instance.get( mRegionTitle );
					}
					else if( t.name == "Difficulty" )
					{
						if( flagVisible )
						{
							t.GetComponent<CanvasGroup>().alpha = 1;
							t.GetComponent<Text>().text = TranslationsManager.Instance.get( difficultySku );
						}
						else
						{
							t.GetComponent<CanvasGroup>().alpha = 0f;
						}
					}
				}
			}
		}
	}

	string[] mCreatureSkus;
	public override void configure( string _params = "" )
	{
		// _params is a comma-separated list of creature skus. An empty string gives a one-element
		// array holding an empty string, so this field is never null after configure.
		mCreatureSkus = _params.Split( ',' );
		if( ScreenManager.Instance.exists( "UI" ) )
		{
			GameObject go = ScreenManager.Instance.enqueue( "UI" );
			if( go != null )
			{
				// Rewards
				ScreenUI screen = go.GetComponent<ScreenUI>();
				if( screen != null &&
				   screen.GameScene != null &&
				   screen.GameScene.CurrentSceneConfig != null &&
				   screen.GameScene.Rewards.Length > 0 )
				{
					RandomMD5.Instance.cleanDebugRolls();
					// The wave value plus one is passed both here and to the dungeon-end action,
					// so both use the same number.
					mRewards = UIRewardsHelper.getRewardsDict( screen.GameScene.Rewards, IUIReward.eVictoryType.E_LOOSE, screen.GameScene.CurrentSceneConfig.Wave + 1, 1 );
					string levelSku = go.GetComponent<ScreenUI>().GameScene.LevelSku;
					string difficultyLevelSku = go.GetComponent<ScreenUI>().GameScene.DifficultyLevelSku;
					
					if( levelSku.Length > 0 )
					{
						if( LevelManager.Instance.existsLevel( levelSku ) &&
						   difficultyLevelSku.Length > 0 &&
						   LevelManager.Instance.existsDifficultyLevel( difficultyLevelSku ) )
						{
							LevelManager.TDifficultyLevel difficultyLevel = LevelManager.Instance.getDifficultyLevel( difficultyLevelSku );
							LevelManager.TLevel level = LevelManager.Instance.getLevel( levelSku );
							
							if( difficultyLevel != null && level != null )
							{
								mMapTitle = level.Name;
								// The XP and loot UI waits for __serverDone; if no branch here
								// registers an action, the popup shows only the header and the
								// take button stays hidden.
								ManagerGameFlow.getThis().addActionDungeonEnd( difficultyLevel.Sku,
								                                              screen.GameScene.CurrentSceneConfig.Wave + 1,
								                                              false,
								                                              mRewards,
								                                              mCreatureSkus,
								                                              __serverDone );
							}
						}
						else if( SpecialDungeonManager.Instance.existsLevel( levelSku ) &&
						        difficultyLevelSku.Length > 0 &&
						        SpecialDungeonManager.Instance.existsDifficultyLevel( difficultyLevelSku ) )
						{
							SpecialDungeonManager.TDifficultyLevel difficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel( difficultyLevelSku );
							SpecialDungeonManager.TLevel level = SpecialDungeonManager.Instance.getLevel( levelSku );
							
							if( difficultyLevel != null && level != null )
							{
								mMapTitle = level.Name;
								ManagerGameFlow.getThis().addActionDungeonSpecialEnd( difficultyLevel.Sku,
								                                                     screen.GameScene.CurrentSceneConfig.Wave + 1,
								                                                     false,
								                                                     mRewards,
								                                                     mCreatureSkus,
								                                                     __serverDone );
							}
						}
					}
				}
			}
		}
		// Runs even when no action was registered; the XP widget fields are still null then, so
		// nothing is translated.
		translate();
	}

	public override void update()
	{
		if( mGOEnergy != null )
		{
			// Refreshed every frame so the label follows the profile's current energy.
			mGOEnergy.GetComponent<Text>().text = PlayerProfile.Instance.getCurrency( Currency.eType.E_ENERGY ).ToString();
		}
		
		if( mGOButtonTake != null )
		{
            bool animating = false;
            if ( mGOAvatarXP != null )
            {
                bool updating = mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().Updating;
                animating |= updating;
            }
            
            // Creature widgets are checked only if the avatar widget is not already animating.
            if ( ( animating == false ) && ( null != mGOCreatureXPs ) )
            {
                foreach ( GameObject goCreature in mGOCreatureXPs )
                {
                    animating |= goCreature.GetComponent<PopupVictoryDefeatLootCreaureXP>().Updating;
                }
            }

            // A pending level-up also keeps the button hidden until the level-up state is entered.
            animating |= mAvatarLevelUp;

			if( animating == false )
			{
				mGOButtonTake.GetComponent<CanvasGroup>().alpha = 1f;
				mGOButtonTake.GetComponent<CanvasGroup>().interactable = true;
			}
			else
			{
				mGOButtonTake.GetComponent<CanvasGroup>().alpha = 0f;
				mGOButtonTake.GetComponent<CanvasGroup>().interactable = false;
			}
		}

		// Waits until no other popup is above this one before leaving for the level-up screen.
		if( mAvatarLevelUp == true && UIManager.Instance.isPopupOnTop( gameObject ) )
		{
			__nextReward();
		}
	}

	private bool mAvatarLevelUp = false;
	private void __nextReward()
	{
		if( mAvatarLevelUp == true )
		{
			ManagerGameFlow.getThis().changeState( ManagerGameFlow.eGameState.E_AVATAR_LEVEL_UP, null, PopupAvatarLevelUp.eComesFrom.E_DEFEAT.ToString() );
			// Cleared right after the state change so the switch happens only once.
			mAvatarLevelUp = false;
			return;
		}
	}

	/// <summary>
	/// These overrides do nothing in this popup.
	/// </summary>
	public override void setAction( string _text ) {}
	public override void setTitle( string _title ) {}
	
	/// <summary>
	/// Passes translation on to each XP widget; the header and loot texts are written once in
	/// __setFlag and addLoot.
	/// </summary>
	public override void translate()
	{
		if( mGOCreatureXPs != null )
		{
			foreach ( GameObject goCreature in mGOCreatureXPs )
			{
				if ( goCreature != null && goCreature.GetComponent<PopupVictoryDefeatLootCreaureXP>() )
				{
					goCreature.GetComponent<PopupVictoryDefeatLootCreaureXP>().translate();
				}
			}	
		}
		
		if( mGOAvatarXP != null && mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>() != null )
		{
			mGOAvatarXP.GetComponent<PopupVictoryDefeatLootAvatarXP>().translate();
		}
	}
}
