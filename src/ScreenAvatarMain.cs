/*
 * Runs the avatar main screen, which holds a left, a central and a right panel. configure scans
 * the screen's children by name, caches and configures each panel, gives the right panel a
 * skill-edit callback and wires the customize button. The back, customize and skill-edit actions
 * each request a game-state change and close the screen only in that change's completion callback.
 * translate forwards to every cached panel, then sets the title from the avatar name.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class ScreenAvatarMain : IScreen
{
	//members
	private GameObject mGOLeftPanel;
	private GameObject mGORightPanel;
	private GameObject mGOCentralPanel;

	//constructors
	public ScreenAvatarMain()
	{
	}

	//accessors
	public override string NavBar 
	{
		get { return "ScreenNavigationBarAvatarCustomizer"; }
	}

	public override INavBar.eItem[] RightNavBarComponents
	{ 
		// A new array is built on every read, with hard currency ahead of soft currency.
		get {return new INavBar.eItem[]{INavBar.eItem.E_CURRENCY_HARD, INavBar.eItem.E_CURRENCY_SOFT};}
	}
	
	public override INavBar.eItem[] LeftNavBarComponents
	{ 
		get {return new INavBar.eItem[]{INavBar.eItem.E_BACK_BUTTON};}
	}
	
	public override System.Action BackCallback 
	{
		get { return __back; }
	}

	public override bool IsFullyLoaded 
	{
		// Stays false until configure has found the left and center panels; the null checks come
		// first so that GetComponent is never called on a missing panel. The right panel is not
		// checked.
		get { return mGOLeftPanel != null && mGOLeftPanel.GetComponent<ScreenAvatarMainLeftPanel>().IsFullyLoaded && mGOCentralPanel != null && mGOCentralPanel.GetComponent<ScreenAvatarMainCenterPanel>().IsFullyLoaded; }
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction 
	{ 
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}
	
	//private methods
	private void __back()
	{
		// close runs in __backDone, the completion callback, so the screen stays open until the
		// change to the city state reports back.
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __backDone);
	}
	
	private void __backDone()
	{
		close();
	}

	private void __toAvatarCustomizer()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_CUSTOMIZE, __toAvatarCustomizerDone);
	}
	
	private void __toAvatarCustomizerDone()
	{
		close();
	}

	private void __toAvatarSkillEdit()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR_PROGRESSION, __toAvatarSkillEditDone);
	}
	
	private void __toAvatarSkillEditDone()
	{
		close();
	}

	//serialization methods
	public override void configure(string _params = "")
	{
		// With no argument, GetComponentsInChildren includes this object itself and skips inactive
		// children, so a panel that is inactive here stays uncached.
		Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform lTransform in lTransforms) 
		{
			if (lTransform.name == "AvatarCenter") 
			{
				mGOCentralPanel = lTransform.gameObject;
				mGOCentralPanel.GetComponent<ScreenAvatarMainCenterPanel>().configure();
			} else if (lTransform.name == "RightPanel") 
			{
								mGORightPanel = lTransform.gameObject;
				// The right panel is given __toAvatarSkillEdit, the only route from this screen to
				// the progression state.
				mGORightPanel.GetComponent<ScreenAvatarMainRightPanel>().configure(__toAvatarSkillEdit);
			} else if (lTransform.name == "LeftPanel") 
			{
				mGOLeftPanel = lTransform.gameObject;
				mGOLeftPanel.GetComponent<ScreenAvatarMainLeftPanel>().configure();
			} else if (lTransform.name == "ButtonCustomize") 
			{
				// Removing the listener before adding it leaves a single handler, even if
				// configure runs more than once.
				lTransform.gameObject.GetComponent<Button>().onClick.RemoveListener(__toAvatarCustomizer);
				lTransform.gameObject.GetComponent<Button>().onClick.AddListener(__toAvatarCustomizer);
			}
		}
	}
	

	public override void update()
	{
	
	}

	public override void translate()
	{
		// Each panel is checked for null, so translate can run before configure without throwing.
		if (mGOLeftPanel != null)
		{
			mGOLeftPanel.GetComponent<ScreenAvatarMainLeftPanel>().translate();
		}
		
		if (mGORightPanel != null)
		{
			mGORightPanel.GetComponent<ScreenAvatarMainRightPanel>().translate();
		}
		
		if (mGOCentralPanel != null)
		{
			mGOCentralPanel.GetComponent<ScreenAvatarMainCenterPanel>().translate();
		}

		__setTitleTID(AvatarManager.Instance.Name);
	}
}
