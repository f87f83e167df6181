/*
 * Builds the region map screen. configure hides every "LevelN" child, then walks the in-game
 * regions in LevelManager order and makes each region's object playable, greyed out or hidden. It
 * also finds the scroll content and border objects and wires the "LevelSD" button. A click on a
 * playable region moves the game to map detail with that region's sku. Each navigation passes a
 * done callback that closes this screen. update keeps both border strips aligned horizontally with
 * the scrolled content.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScreenMap : IScreen 
{
	// MEMBERS --------------------------------------------
	private GameObject mGOContent = null;
	private GameObject mGOMapDownBorders = null;
	private GameObject mGOMapUpBorders = null;

	// PROPERTIES -----------------------------------------
	public override string NavBar 		{ get { return "ScreenNavigationBar"; } }
	/// <summary>
	/// A new array is built on each read.
	/// </summary>
	public override INavBar.eItem[] RightNavBarComponents { get { return new INavBar.eItem[]{INavBar.eItem.E_CURRENCY_TICKETS, INavBar.eItem.E_CURRENCY_ENERGY}; } }
	public override INavBar.eItem[] LeftNavBarComponents { get { return new INavBar.eItem[]{INavBar.eItem.E_BACK_BUTTON}; } }
	public override System.Action BackCallback 	{ get { return __back; } }
	public override bool IsFullyLoaded		{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }

	//-------------------------------------------------------
	private void __back()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, new System.Action(__backDone), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
	}
	
	//-------------------------------------------------------
	private void __backDone()
	{
		close();
	}

	//-------------------------------------------------------
	private void __play( LevelManager.TRegion _region )
	{
		ManagerGameFlow lGameFlow = ManagerGameFlow.getThis();
		if(_region!=null && lGameFlow!=null)
		{
			// The region sku is passed as the first state parameter.
			lGameFlow.changeState( ManagerGameFlow.eGameState.E_MAP_DETAIL, new System.Action(__playDone), _region.Sku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty );
		}
	}

	//-------------------------------------------------------
	private void __playDone()
	{
		close();
	}
	
	//-------------------------------------------------------
	private void __toSD()
	{
		ManagerGameFlow.getThis().changeState( ManagerGameFlow.eGameState.E_SD_MAP, new System.Action(__toSDDone), string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty );
	}
	
	//-------------------------------------------------------
	private void __toSDDone()
	{
		close();
	}

	//-------------------------------------------------------
	private void __playableRegion( GameObject _go, LevelManager.TRegion _region )
	{
		if( _go != null )
		{
			_go.GetComponent<CanvasGroup>().alpha = 1;
			_go.GetComponent<CanvasGroup>().interactable = true;
			_go.GetComponent<CanvasGroup>().blocksRaycasts = true;

			// The "OnFloat" trigger is sent only to playable regions.
			UIUtils.uiTrigger("OnFloat", _go );
			Transform[] lTransforms = _go.GetComponentsInChildren<Transform>();
			foreach( Transform lTransform in lTransforms )
			{
				if( lTransform.name == "Name" )
				{
					// Region names are translation keys.
					lTransform.GetComponent<Text>().text = TranslationsManager.Instance.get(_region.Name);
				}
				else if( lTransform.name == "Button" )
				{
					// The lambda captures _region, so each button opens its own region.
					lTransform.GetComponent<Button>().onClick.AddListener( ()=> { __play(_region); } );
				}
				else if( lTransform.name == "NormalStar" )
				{
					CanvasGroup lCanvasGroup = lTransform.GetComponent<CanvasGroup>();
					if( lCanvasGroup != null )
					{
						// Each star is shown only when every level of the region has been played
						// on that difficulty.
						lCanvasGroup.alpha = ( _region.hasPlayedAllLevelsOnDifficulty(LevelManager.TLevel.eDifficultyLevel.E_EASY) ? 1.0f : 0.0f );
					}
				}
				else if( lTransform.name == "MediumStar" )
				{
					CanvasGroup lCanvasGroup = lTransform.GetComponent<CanvasGroup>();
					if( lCanvasGroup != null )
					{
						lCanvasGroup.alpha = ( _region.hasPlayedAllLevelsOnDifficulty(LevelManager.TLevel.eDifficultyLevel.E_MEDIUM) ? 1.0f : 0.0f );
					}
				}
				else if( lTransform.name == "HardStar" )
				{
					CanvasGroup lCanvasGroup = lTransform.GetComponent<CanvasGroup>();
					if( lCanvasGroup != null )
					{
						lCanvasGroup.alpha = ( _region.hasPlayedAllLevelsOnDifficulty(LevelManager.TLevel.eDifficultyLevel.E_HARD) ? 1.0f : 0.0f );
					}
				}
			}

			ButtonSound lButtonSound = _go.GetComponent<ButtonSound>();
			int lIndex = 0;
			// Picks the last SOUNDS entry containing "/click", or index 0 if none does;
			// ButtonSound is expected on the region object.
			for( int i = 0; i < ButtonSound.SOUNDS.Length; ++i )
			{
				if( ButtonSound.SOUNDS[i].Contains("/click") )
				{
					lIndex = i;
				}
			}
			lButtonSound.mSFXId = lIndex;
		}
	}	 

	//-------------------------------------------------------
	private void __unplayableRegion( GameObject _go, LevelManager.TRegion _region )
	{
		// Unplayable regions stay visible and interactable but get no click listener, disabled
		// art, no stars and a disabled click sound.
		if( _go != null )
		{
			_go.GetComponent<CanvasGroup>().alpha = 1;
			_go.GetComponent<CanvasGroup>().interactable = true;
			_go.GetComponent<CanvasGroup>().blocksRaycasts = true;

			Transform[] lTransforms = _go.GetComponentsInChildren<Transform>();
			foreach( Transform lTransform in lTransforms )
			{
				if( lTransform.name == "AreaArt" )
				{
					UIImageModifier lModifier = lTransform.GetComponent<UIImageModifier>();
					// UIImageModifier is tested through its Unity bool conversion, so a missing
					// component skips the art change.
					if( lModifier )
					{
						lModifier.AddToImageResources( lTransform.gameObject );
						lModifier.SetState( UIImageModifier.EImageState.E_IMAGE_DISABLED, false, true );
					}
				}
				else if( lTransform.name == "Name" )
				{
					lTransform.GetComponent<Text>().text = TranslationsManager.Instance.get(_region.Name);
				}
				else if( lTransform.name == "NormalStar" )
				{
					CanvasGroup lCanvasGroup = lTransform.GetComponent<CanvasGroup>();
					if( lCanvasGroup != null )
					{
						lCanvasGroup.alpha = 0;
					}
				}
				else if( lTransform.name == "MediumStar" )
				{
					CanvasGroup lCanvasGroup = lTransform.GetComponent<CanvasGroup>();
					if( lCanvasGroup != null )
					{
						lCanvasGroup.alpha = 0;
					}
				}
				else if( lTransform.name == "HardStar" )
				{
					CanvasGroup lCanvasGroup = lTransform.GetComponent<CanvasGroup>();
					if( lCanvasGroup != null )
					{
						lCanvasGroup.alpha = 0;
					}
				}
			}

			ButtonSound lButtonSound = _go.GetComponent<ButtonSound>();
			int lIndex = 0;
			for( int i = 0; i < ButtonSound.SOUNDS.Length; ++i )
			{
				// Picks the last SOUNDS entry containing "/disabled_click", or index 0 if none
				// does.
				if( ButtonSound.SOUNDS[i].Contains("/disabled_click") )
				{
					lIndex = i;
				}
			}
			lButtonSound.mSFXId = lIndex;
		}		
	}	

	//-------------------------------------------------------
	private void __configureRegion( GameObject _go, LevelManager.TRegion _region, bool _isFirstOne )
	{
		// A null region leaves the object as configure last set it, hidden by the lock pass.
		if( _region != null )
		{
			if( _isFirstOne )
			{
				// The first matched region is playable regardless of progress.
				__playableRegion( _go, _region );
			}
			else
			{
				// The previous region comes from PrevSku; if it is not found, the region is shown
				// as unplayable.
				LevelManager.TRegion lPrev = LevelManager.Instance.getInGameRegion(_region.PrevSku);
				if( _region.InGame )
				{
					// Example: the previous region has PlayedLast true and this region is Enabled,
					// so it is playable; either false greys it out.
					if( ( lPrev != null && lPrev.PlayedLast ) && _region.Enabled )
					{
						__playableRegion( _go, _region );
					}
					else
					{
						__unplayableRegion( _go, _region );
					}
				}
				else
				{
					// Regions not in game are hidden rather than greyed.
					__lockRegion( _go );
				}
			}
		}
	}

	//-------------------------------------------------------
	private void __lockRegion( GameObject _go )
	{
		if( _go != null )
		{
			// Fully hidden and unclickable.
			_go.GetComponent<CanvasGroup>().alpha = 0;
			_go.GetComponent<CanvasGroup>().interactable = false;
			_go.GetComponent<CanvasGroup>().blocksRaycasts = false;
		}
	}
	
	// Use this for initialization
	override public void configure (string _params = "")
	{
		// Tracking Estado Rune Mystery of Rune Map
		TrackingStatesManager.TrackRuneMapFunnel( TrackingStatesManager.eMapStep.Map, string.Empty );

		// Inicializar Niveles bloqueados
		Transform[] lTransforms = this.GetComponentsInChildren<Transform>();
		int lLockedIndex = 0;
		int lFrom = LevelManager.Instance.CountInGameRegions;
		while( true )
		{
			bool lLevelFound = false;
			foreach( Transform lTransform in lTransforms )
			{
				if( lTransform.name == "Level" + lFrom.ToString() )
				{
					lLevelFound = true;
					++lLockedIndex;
				}
			}
			if( !lLevelFound )
			{
				break;
			}
			++lFrom;
		}
		
		// Locks Level0, Level1, ... until the first missing index. Example: with Level0 to Level4
		// and no Level5, five objects are hidden; if Level2 is absent, Level3 and above keep their
		// authored state.
		int lIndex = 0;
		while( true )
		{
			bool lLevelFound = false;
			foreach( Transform lTransform in lTransforms )
			{
				if( lTransform.name == "Level" + lIndex.ToString() )
				{
					lLevelFound = true;
					__lockRegion( lTransform.gameObject );
				}
			}
			if( !lLevelFound )
			{
				break;
			}
			++lIndex;
		}

		// Inicializar Niveles InGame
		bool lIsFirstOne = true;
		for( int i = 0; i < LevelManager.Instance.CountInGameRegions; ++i )
		{
			LevelManager.TRegion lRegion = LevelManager.Instance.getInGameRegionAt(i);
			foreach( Transform lTransform in lTransforms )
			{
				if( lTransform.name == lRegion.InGameTag )
				{
					__configureRegion( lTransform.gameObject, lRegion, lIsFirstOne );
					
					lIsFirstOne = false;
				}
			}
		}
		
		// The descendants are fetched again from gameObject for the content, border and SD
		// lookups.
		lTransforms = this.gameObject.GetComponentsInChildren<Transform>();
		foreach( Transform lTransform in lTransforms )
		{
			if( lTransform.name == "Content" )
			{
				mGOContent = lTransform.gameObject;
			}
			else if( lTransform.name == "MapDownBorders" )
			{
				mGOMapDownBorders = lTransform.gameObject;
			}
			else if( lTransform.name == "MapTopBorders" )
			{
				mGOMapUpBorders = lTransform.gameObject;
			}
			else if( lTransform.name == "LevelSD" )
			{
				Button lButton = lTransform.GetComponentInChildren<Button>();
				// The listener is attached to the first Button at or under "LevelSD".
				lButton.onClick.AddListener( __toSD );
			}
		}
				
		// Title
		__setTitleTID( "TID_BATTLE" );
	}

	// Update is called once per frame
	override public void update() 
	{
		if( mGOContent != null 
		 && mGOMapDownBorders != null 
		 && mGOMapUpBorders != null )
		{
			// Only x follows the content; the borders keep their own y and z.
			Vector3 lNewLocalPos = mGOMapDownBorders.transform.localPosition;
			lNewLocalPos.x = mGOContent.transform.localPosition.x;
			mGOMapDownBorders.transform.localPosition = lNewLocalPos;

			lNewLocalPos = mGOMapUpBorders.transform.localPosition;
			lNewLocalPos.x = mGOContent.transform.localPosition.x;
			mGOMapUpBorders.transform.localPosition = lNewLocalPos;
		}
	}
	
	// ----------------------------------------------------
	override public void translate()
	{
	}
}
