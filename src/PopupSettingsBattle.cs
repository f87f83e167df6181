/*
 * Drives the in-battle settings popup, which has an options tab and a battle-info tab plus buttons
 * that leave the battle for the school or the map. configure must run first: it finds child
 * objects by name, stores the two tabs and their buttons, wires the buttons, and ends by showing
 * the options tab. Each exit goes through ManagerGameFlow.changeState with __okDone as the
 * callback, so the popup closes only once the state change reports back. IsFullyLoaded lets the
 * popup wait until both tab scroll lists have loaded.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupSettingsBattle : IPopup
{
    private GameObject mGOTabBox;
	private GameObject mGOTabBattleInfo;
	private GameObject mGOButtonOptions;
	private GameObject mGOButtonBattleInfo;
	
	public override string NavBar
	{ get { return string.Empty; } }
	public override INavBar.eItem[] NavBarComponents
	{ get { return null; } }
	public override System.Action BackCallback
	{ get { return () => { __ok(); }; } }
	
	/// <summary>
	/// A tab that was never found counts as loaded, so the result is false only while a tab that
	/// exists still reports it is not loaded.
	/// </summary>
	public override bool IsFullyLoaded { get { return 
			(mGOTabBox != null ? mGOTabBox.GetComponent<PopupSettingsTabOptions>().IsFullyLoaded : true) 
			&& 
			(mGOTabBattleInfo != null ? mGOTabBattleInfo.GetComponent<PopupSettingsTabBattleInfo>().IsFullyLoaded : true); } }


	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
	
	public override void forceClose() 
    {
        __ok();
    }
	
	private void __ok()
	{		
		// Both BackCallback and forceClose end up here, so back and forced close both return to
		// play rather than only hiding the popup.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_PLAYING, __okDone);
		
		// This fires as soon as the state change is requested and does not wait for __okDone.
		UIUtils.uiTrigger("OnCloseSettings");
	}
	
	private void __okDone()
	{
		close();
	}	
	
	/// <summary>
	/// Shows one tab and hides the other, and sets the two tab buttons to match.
	/// </summary>
	public void __options()
	{
		UIUtils.enableButton(mGOButtonOptions, true);
		UIUtils.enableButton(mGOButtonBattleInfo, false);
		__enableTab(mGOTabBox,true);
		__enableTab(mGOTabBattleInfo,false);
	}
	
	public void __battleInfo()
	{
		UIUtils.enableButton(mGOButtonOptions, false);
		UIUtils.enableButton(mGOButtonBattleInfo, true);
		__enableTab(mGOTabBox,false);
		__enableTab(mGOTabBattleInfo,true);		
		// The battle-info tab goes back to its initial state each time it is opened.
		mGOTabBattleInfo.GetComponent<PopupSettingsTabBattleInfo>().reset();
	}

	private void goToSchool()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __okDone);
	}	
	
	/// <summary>
	/// Leaves the battle for the map screen of the region that holds the current level. If no UI
	/// screen, scene config or region is found, no state change is requested and the popup stays
	/// open.
	/// </summary>
	private void goToMap()
	{
        // Time scale is set back to 1 before the scene changes.
        Time.timeScale = 1f;
        if (ScreenManager.Instance.exists("UI"))
        {
            GameObject _UI = ScreenManager.Instance.enqueue("UI",string.Empty,UIManager.eUILayer.E_NORMAL_UI);
            if (_UI != null)
            {
                ScreenUI screenUI = _UI.GetComponent<ScreenUI>();
                if (screenUI != null)
                {
                  if (screenUI.GameScene != null && screenUI.GameScene.CurrentSceneConfig != null)
                  {				
                     // The difficulty level sku decides which map the player returns to: a regular
                     // level goes to E_MAP_DETAIL, and a special dungeon level goes to
                     // E_SD_MAP_DETAIL. In both cases the region sku is passed along.
                     if (LevelManager.Instance.existsDifficultyLevel(screenUI.GameScene.CurrentSceneConfig.DifficultyLevelSku))
                     {					
                         LevelManager.TRegion _region= LevelManager.Instance.getRegionWithLevel(screenUI.GameScene.CurrentSceneConfig.LevelSku);
                         if (_region != null)
                         {
                             ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MAP_DETAIL, __okDone, _region.Sku);
                         }
                     }
                     else if (SpecialDungeonManager.Instance.existsDifficultyLevel(screenUI.GameScene.CurrentSceneConfig.DifficultyLevelSku))
                     {
                         SpecialDungeonManager.TRegion _region = SpecialDungeonManager.Instance.getRegionWithLevel(screenUI.GameScene.CurrentSceneConfig.LevelSku);
                         if (_region != null)
                         {
                             ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SD_MAP_DETAIL, __okDone, _region.Sku);
                         }
                     }				
                    }  
                }
            }
	    }
    }
		
	/// <summary>
	/// Hides a tab by setting its alpha to zero and turning off input and raycasts, so the object
	/// stays active. Nothing happens if the object or its CanvasGroup is missing.
	/// </summary>
	public void __enableTab(GameObject _tab, bool _enabled)
	{
		if(_tab != null && _tab.GetComponent<CanvasGroup>() != null)
		{
			_tab.GetComponent<CanvasGroup>().alpha = _enabled ? 1f : 0f;
			_tab.GetComponent<CanvasGroup>().interactable = _enabled;
			_tab.GetComponent<CanvasGroup>().blocksRaycasts = _enabled;
		}
	}
	
	/// <summary>
	/// Searches every descendant transform by name, so the popup's layout has to use these exact
	/// child names.
	/// </summary>
	public override void configure(string _params = "")
	{
		Transform[] all = this.gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < all.Length; i++)
		{
			if (all[i].name == "TabOptions")
			{
				mGOTabBox = all[i].gameObject;
				// true tells the options tab that it is being shown in battle.
				all[i].GetComponent<PopupSettingsTabOptions>().configure(true);
			}
			else if (all[i].name == "ButtonNavSchool")
			{
				all[i].GetComponent<Button>().onClick.AddListener(goToSchool);
			}
			else if (all[i].name == "ButtonNavMap")
			{
				all[i].GetComponent<Button>().onClick.AddListener(goToMap);
			}
			else if (all[i].name == "TabBattleInfo")
			{
				mGOTabBattleInfo = all[i].gameObject;
				all[i].GetComponent<PopupSettingsTabBattleInfo>().configure();
			}
			else if (all[i].name == "ButtonTabOptions")
			{
				mGOButtonOptions = all[i].gameObject;				
				// The listener is removed before it is added, so running configure again still
				// leaves one handler per tab button.
				all[i].GetComponent<Button>().onClick.RemoveListener(__options);
				all[i].GetComponent<Button>().onClick.AddListener(__options);
			}
			else if (all[i].name == "ButtonTabBattleInfo")
			{				
				mGOButtonBattleInfo = all[i].gameObject;				
				all[i].GetComponent<Button>().onClick.RemoveListener(__battleInfo);
				all[i].GetComponent<Button>().onClick.AddListener(__battleInfo);
			}
		}		
		// The options tab is the one shown first.
		__options();
	}
	
	public override void update()
	{
	}
	
	/// <summary>
	/// Only the options tab is re-translated here.
	/// </summary>
	public override void translate()
	{
		if (mGOTabBox != null) 
		{
			mGOTabBox.GetComponent<PopupSettingsTabOptions>().translate();
		}
	}
}
