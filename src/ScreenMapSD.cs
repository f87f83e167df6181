/*
 * Runs the special-dungeon region picker: `configure` resets the numbered "LevelSD" slots under
 * the screen and then sets each in-game region's object to playable, shown but disabled, or
 * hidden. A playable region's art button moves the game flow to that region's detail state and
 * closes this screen once the change completes. Every frame `update` keeps the bottom border lined
 * up with the scrolled content.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenMapSD : IScreen
{
	private GameObject mGOContent = null;
	private GameObject mGOMapDownBorders = null;

	public override string NavBar
	{
		get
		{
			return("ScreenNavigationBar");
		}
	}

	public override INavBar.eItem[] RightNavBarComponents
	{
		get
		{
			return(new INavBar.eItem[]{	INavBar.eItem.E_HOME, INavBar.eItem.E_CURRENCY_ENERGY});
		}
	}

	public override INavBar.eItem[] LeftNavBarComponents
	{
		get
		{
			return(new INavBar.eItem[]{	INavBar.eItem.E_BACK_BUTTON });
		}
	}

	public override System.Action BackCallback
	{
		get
		{
			return(__back);
		}
	}

	public override bool IsFullyLoaded
	{
		get
		{
			return(true);
		}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get
		{
			return(ManagerBack.eBackSecondaryAction.E_NONE);
		}
	}

	#region Private
	/// <summary>
	/// Closes the screen only after the flow reports that the switch back to the world map is done.
	/// </summary>
	private void __back()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MAP, __backDone);
	}

	private void __backDone()
	{
		close();
	}

	/// <summary>
	/// Passes the region sku as the new state's parameter; a null region or a missing flow does
	/// nothing.
	/// </summary>
	private void __play(SpecialDungeonManager.TRegion _region)
	{
		ManagerGameFlow lFlow = ManagerGameFlow.getThis();

		if(_region != null && lFlow != null)
		{
			lFlow.changeState(ManagerGameFlow.eGameState.E_SD_MAP_DETAIL, __playDone, _region.Sku);
		}
	}

	private void __playDone()
	{
		close();
	}

	/// <summary>
	/// Makes the slot visible and clickable, sets the translated region name and hooks the art
	/// button to open this region.
	/// </summary>
	private void __playableRegion(GameObject _go, SpecialDungeonManager.TRegion _region)
	{
		if(_go != null)
		{
			_go.GetComponent<CanvasGroup>().alpha = 1.0f;
			_go.GetComponent<CanvasGroup>().interactable = true;
			_go.GetComponent<CanvasGroup>().blocksRaycasts = true;
			
			UIUtils.uiTrigger("OnFloat", _go);
			
			Transform[] lTransforms = _go.GetComponentsInChildren<Transform>();
			
			foreach(Transform lTransform in lTransforms)
			{
				if(lTransform.name == "Name")
				{
					lTransform.GetComponent<Text>().text = TranslationsManager.Instance.get(_region.Name);
				}
				else if(lTransform.name == "AreaArt")
				{
					SpecialDungeonManager.TRegion lCpRegion = _region;
					// The region is copied into a local that the click delegate captures, so each
					// slot opens its own region.
					lTransform.GetComponent<Button>().onClick.AddListener(delegate {__play(lCpRegion); });
					lTransform.GetComponent<UIImageModifier>().AddToImageResources(lTransform.gameObject);
					lTransform.GetComponent<UIImageModifier>().SetState(UIImageModifier.EImageState.E_IMAGE_NORMAL);
				}
			}

			// Chooses the last sound entry whose path contains "/click", or index 0 if none does.
			// The disabled version below looks for "/disabled_click" instead.
			ButtonSound lButtonSound = _go.GetComponent<ButtonSound>();
			int lIndex = 0;
			for (int i = 0; i < ButtonSound.SOUNDS.Length; i++)
			{
				if(ButtonSound.SOUNDS[i].Contains("/click"))
				{ 
					lIndex = i;
				}
			}
			lButtonSound.mSFXId = lIndex;
		}
	}

	/// <summary>
	/// Called with a null region for the reset pass, in which case the name is blank. The slot
	/// stays visible and raycastable but shows disabled art and has no play listener.
	/// </summary>
	private void __unplayableRegion(GameObject _go, SpecialDungeonManager.TRegion _region)
	{
		if(_go != null)
		{
			_go.GetComponent<CanvasGroup>().alpha = 1.0f;
			_go.GetComponent<CanvasGroup>().interactable = true;
			_go.GetComponent<CanvasGroup>().blocksRaycasts = true;
			
			Transform[] lTransforms = _go.GetComponentsInChildren<Transform>();
			
			foreach(Transform lTransform in lTransforms)
			{
				if(lTransform.name == "Name")
				{
					lTransform.GetComponent<Text>().text = _region != null ? TranslationsManager.Instance.get(_region.Name) : string.Empty;
				}
				else if(lTransform.name == "AreaArt")
				{
					lTransform.GetComponent<UIImageModifier>().AddToImageResources(lTransform.gameObject);
					lTransform.GetComponent<UIImageModifier>().SetState(UIImageModifier.EImageState.E_IMAGE_DISABLED);
				}
			}

			ButtonSound lButtonSound = _go.GetComponent<ButtonSound>();
			int lIndex = 0;
			for (int i = 0; i < ButtonSound.SOUNDS.Length; i++)
			{
				if(ButtonSound.SOUNDS[i].Contains("/disabled_click"))
				{ 
					lIndex = i;
				}
			}
			lButtonSound.mSFXId = lIndex;
		}
	}

	/// <summary>
	/// Locked regions are hidden. Unlocked regions are playable if they are in game, with one
	/// exception: the first configured region is always playable.
	/// </summary>
	private void __configureRegion(GameObject _go, SpecialDungeonManager.TRegion _region, bool _isFirstOne)
	{
		if(_region != null)
		{
			if(_region.IsUnlocked)
			{
				if(_isFirstOne)
				{
					__playableRegion(_go, _region);
				}
				else
				{
					if(_region.InGame)
					{
						__playableRegion(_go, _region);
					}
					else
					{
						__unplayableRegion(_go, _region);
					}
				}
			}
			else
			{
				__lockRegion(_go);
			}
		}
	}

	/// <summary>
	/// Hides the slot and stops it from taking input, while leaving it in the layout.
	/// </summary>
	private void __lockRegion(GameObject _go)
	{
		if(_go != null)
		{
			_go.GetComponent<CanvasGroup>().alpha = 0f;
			_go.GetComponent<CanvasGroup>().interactable = false;
			_go.GetComponent<CanvasGroup>().blocksRaycasts = false;
		}
	}
	#endregion

	#region Public
	public override void configure(string _params = "")
	{
		TrackingStatesManager.TrackRuneMapFunnel(TrackingStatesManager.eMapStep.Map, string.Empty);

		Transform[] lTransforms;

		lTransforms = GetComponentsInChildren<Transform>();

		int lFilled = 0;
		// Starting at the in-game region count, this counts the consecutive "LevelSD" slots that
		// follow, stopping at the first index with no match.
		int lSpecialDungeonNull = SpecialDungeonManager.Instance.CountInGameRegions;
		
		while(true)
		{
			bool lFound = false;

			foreach (Transform lTransform in lTransforms)
			{
				if(lTransform.name == "LevelSD"+lSpecialDungeonNull)
				{
					lFound = true;
					
					lFilled++;
				}
			}

			if(!lFound)
			{
				break;
			}
			else
			{
				++lSpecialDungeonNull;
			}
		}

		int lLeftOver = 0;

		// Every consecutive slot from "LevelSD0" upward is first set to the disabled look with no
		// region. The loop stops at the first missing index, so slots after a gap are left as they
		// are.
		while(true)
		{
			bool lFound = false;
			
			foreach (Transform lTransform in lTransforms)
			{
				if(lTransform.name == "LevelSD"+lLeftOver)
				{
					lFound = true;
					
					__unplayableRegion(lTransform.gameObject, null);
				}
			}
			
			if(!lFound)
			{
				break;
			}
			else
			{
				++lLeftOver;
			}
		}

		// The flag turns false after the first child that matches any region's tag, so only that
		// region gets the always-playable treatment.
		bool lIsFirstOne = true;
		for(int i = 0; i < SpecialDungeonManager.Instance.CountInGameRegions; ++i)
		{
			SpecialDungeonManager.TRegion lRegion = SpecialDungeonManager.Instance.getInGameRegionAt(i);

			foreach(Transform lTransform in lTransforms)
			{
				if(lTransform.name == lRegion.InGameTag)
				{
					__configureRegion(lTransform.gameObject, lRegion, lIsFirstOne);
					lIsFirstOne = false;
				}
			}
		}

		// Looks up the content and border objects after the region setup; `update` reads them
		// every frame.
		lTransforms = gameObject.GetComponentsInChildren<Transform>();
		
		foreach(Transform lTransform in lTransforms)
		{
			if(lTransform.name == "Content")
			{
				mGOContent = lTransform.gameObject;
			}
			else if(lTransform.name == "MapDownBorders")
			{
				mGOMapDownBorders = lTransform.gameObject;
			}
		}

		__setTitleTID("TID_SPECIAL_DUNGEONS");
		__setBackButtonMode(IBackButton.eType.E_ARROW_BACK);
	}

	/// <summary>
	/// Copies the content's x onto the down borders so they scroll with the map horizontally.
	/// </summary>
	public override void update()
	{
		if(mGOContent != null && mGOMapDownBorders != null)
		{
			Vector3 lPosition = mGOMapDownBorders.transform.localPosition;
			lPosition.x = mGOContent.transform.localPosition.x;
			mGOMapDownBorders.transform.localPosition = lPosition;
		}
	}

	public override void translate()
	{
	}
	#endregion
}
