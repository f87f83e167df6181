/*
 * Asks whether to leave the current battle or the whole game, with the mode chosen by configure's
 * parameter. configure turns that string into an eMode, caches the Body, Exit and Continue
 * objects, and wires Exit to __quit and Continue to __closePopup. translate fills the title, body
 * and both button labels for the mode. __quit either asks ScreenUI to exit the battle and closes,
 * or sends session-end tracking and quits the application. Back and forceClose only close.
 */
using UnityEngine;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class PopupDialogExit : IPopup {
	public enum eMode
	{
		E_NONE = 0,
		E_EXIT_GAME,
		E_EXIT_BATTLE
	}
	eMode mMode = eMode.E_NONE;
	ManagerGameFlow mComingFrom = null;
	GameObject mGOButtonContinue = null;
	GameObject mGOButtonExit = null;
	GameObject mGOBody = null;
	Action mCallbackOnClose = null;
	//-------------------------------------------------------
	public override string NavBar								{ get { return string.Empty; } }
	public override INavBar.eItem[] NavBarComponents			{ get { return null; } }
	public override Action BackCallback 						{ get { return __closePopup; } }
	public override bool IsFullyLoaded 							{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
	//-------------------------------------------------------
	private void __closePopup()
	{
		close();
	}
	
	private void __quit()
	{
		// With mode E_NONE neither case matches, so Exit does nothing.
		switch(mMode)
		{
			case eMode.E_EXIT_BATTLE:
			// If the UI screen is absent, nothing happens and the popup stays open.
			if(ScreenManager.Instance.exists(ScreenUI.SCREEN_NAME))
			{
				ScreenUI screenUi = ScreenManager.Instance.enqueue(ScreenUI.SCREEN_NAME).GetComponent<ScreenUI>();
				screenUi.exitBattle();                
				
				__closePopup();
			}
			break;
		case eMode.E_EXIT_GAME:
            // Both tracking calls run before Application.Quit. Unity ignores Application.Quit in
            // the editor, so the popup then remains.
            TrackingStatesManager.TrackFirstSessionEnd();
            TrackingStatesManager.TrackEndSessionEvent();
			Application.Quit();
			break;
		}
	}

	public override void configure(string _params = "")
	{
		if(_params != "")
		{
			// The parameter must equal an enum member's name; for example, "E_EXIT_BATTLE" selects
			// battle mode.
			if(_params == eMode.E_EXIT_BATTLE.ToString())
			{
				mMode = eMode.E_EXIT_BATTLE;
			}
			else if(_params == eMode.E_EXIT_GAME.ToString())
			{
				mMode = eMode.E_EXIT_GAME;
			}
			else
			{
				// Any other non-empty string closes the popup at once, before anything is wired.
				// An empty string skips this block, leaving E_NONE and no listeners.
				__closePopup();
				return;
			}
			
			Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
			foreach(Transform child in children)
			{
				if(child.name == "Body")
				{
					mGOBody = child.gameObject;
				}
				else if(child.name == "ButtonExit")
				{
					mGOButtonExit = child.gameObject;
					mGOButtonExit.GetComponent<Button>().onClick.RemoveListener(__quit);
					mGOButtonExit.GetComponent<Button>().onClick.AddListener(__quit);
				}
				else if(child.name == "ButtonContinue")
				{
					mGOButtonContinue = child.gameObject;
					mGOButtonContinue.GetComponent<Button>().onClick.RemoveListener(__closePopup);
					mGOButtonContinue.GetComponent<Button>().onClick.AddListener(__closePopup);
				}
			}
		}
	}

	public void setCallbackOnClose(Action _callbackOnClose)
	{
		mCallbackOnClose = _callbackOnClose;
	}
	//-------------------------------------------------------
	public override void update(){ }
	public override void forceClose(){ __closePopup(); }
	//-------------------------------------------------------
	public override void translate()
	{
		// Needs all three cached objects, so text changes only after configure found Body,
		// ButtonExit and ButtonContinue.
		if(mGOBody != null && mGOButtonContinue != null && mGOButtonExit != null)
		{
			switch(mMode)
			{
			case eMode.E_EXIT_GAME:
				__setTitleTID("TID_EXIT_GAME");
				mGOBody.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_EXIT_GAME_BODY");
				// Button labels live on a child named "Text" under each button.
				mGOButtonContinue.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_EXIT_GAME_CONTINUE");
				mGOButtonExit.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_EXIT_GAME_EXIT");
				break;
			case eMode.E_EXIT_BATTLE:
				__setTitleTID("TID_EXIT_BATTLE");
				mGOBody.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_EXIT_BATTLE_BODY");
				mGOButtonContinue.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_EXIT_BATTLE_CONTINUE");
				mGOButtonExit.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_EXIT_BATTLE_EXIT");
				break;
			}
		}
	}
}
