/*
 * Builds a debug log viewer from two vertical scroll boxes: one holds filter buttons, the other
 * holds log messages. configure creates both boxes and adds three fixed actions plus one button
 * per tag that Debug reports. It then shows every message. Each filter button calls __setFilter
 * back with its text and type. __setFilter updates the filter state, fetches the messages again
 * and rebuilds the message list through __addLog. mFilter and mAll persist between clicks, so any
 * redraw uses the last chosen filter.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenDebug : IScreen
{
	public override string 				NavBar 						{ get { return string.Empty; } }
	public override INavBar.eItem[] 	RightNavBarComponents 		{ get { return null; } }
	public override INavBar.eItem[] 	LeftNavBarComponents 		{ get { return null; } }
	public override System.Action 		BackCallback 				{ get { return null; } }
	public override bool 				IsFullyLoaded 				{ get { return true; } }
	public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }

	/// <summary>
	/// __setFilter clears and refills this box, so configure must create it before any filter
	/// button can be clicked.
	/// </summary>
	private GameObject		mGOMessagesBox = null;
	private GameObject		mGOTypesBox = null;
	
	/// <summary>
	/// This holds the tag chosen by the last general filter. When mAll is true, the tag is ignored
	/// and every message is shown. E_LIFES changes neither field.
	/// </summary>
	private string 			mFilter					= string.Empty;
	public bool 			mAll					= true;
	

	/// <summary>
	/// This is the callback handed to every filter item. E_LIFES logs character lifes and then
	/// redraws with the unchanged filter. E_ALL keeps the old tag, which stays unused until a
	/// general filter replaces it.
	/// </summary>
	private void __setFilter(string _filter, ScreenDebugType.eType _type)
	{
		if(_type == ScreenDebugType.eType.E_LIFES)
		{
			DebugHelper.LogCharactersLifes();
		}
		else if(_type == ScreenDebugType.eType.E_CLOSE)
		{
			// Returning here skips the redraw below, because the screen is being closed.
			close();
			return;
		}
		else if(_type == ScreenDebugType.eType.E_GENERAL)
		{
			mFilter = _filter;
			mAll = false;
		}
		else if(_type == ScreenDebugType.eType.E_ALL)
		{
			mAll = true;
		}

		List<Debug.TMessage> lMessages = null;
		if(mAll)
		{
			lMessages = Debug.getAllMessages();
		}
		else
		{
			lMessages = Debug.getMessagesByTag(mFilter);
		}
		
		ScrollBox lScrollBox = mGOMessagesBox.GetComponent<ScrollBox>();
		// The list is cleared before refilling, so repeated clicks replace entries instead of
		// stacking them.
		lScrollBox.clear();
		
		foreach(Debug.TMessage lMessage in lMessages)
		{
			__addLog(lMessage.Object.ToString());
		}
	}
	
	
	public override void configure (string _params = "")
	{
		// The types box is created first, because every __addFilter call below adds to it.
		mGOTypesBox = ScrollBox.create(false,true,true,gameObject,gameObject,"ListScroll", ScrollBox.eScrollType.E_VERTICAL);
		mGOMessagesBox = ScrollBox.create(false,true,true,gameObject,gameObject,"Scroll", ScrollBox.eScrollType.E_VERTICAL);

		ScrollBox lScrollBox = mGOTypesBox.GetComponent<ScrollBox>();
		lScrollBox.clear();
		
		// The three fixed actions are added before any tag filter.
		__addFilter("[__CLOSE__]", ScreenDebugType.eType.E_CLOSE);
		__addFilter("[__LIFES__]", ScreenDebugType.eType.E_LIFES);
		__addFilter("[__ALL__]", ScreenDebugType.eType.E_ALL);
		
		List<string> lTags = Debug.getAllTags();
		foreach(string lTag in lTags)
		{
			__addFilter(lTag, ScreenDebugType.eType.E_GENERAL);
		}
		
		// The initial fill behaves like a click on the all-messages button.
		__setFilter(string.Empty, ScreenDebugType.eType.E_ALL);
	}
	
	private void 		__addFilter(string _filter, ScreenDebugType.eType _type)
	{
		// Each filter is a fresh prefab instance, wired back to __setFilter with its own text and
		// type.
		GameObject lGOItem = GameObject.Instantiate(__getPrefab("UI/DebugScreens/ScreenDebug"+" Items/"+"ScreenDebugType")) as GameObject;
		ScreenDebugType lDebugTypeScreen = lGOItem.GetComponent<ScreenDebugType>();
		lDebugTypeScreen.configure(_filter, _type, __setFilter);
		ScrollBox lScrollBox = mGOTypesBox.GetComponent<ScrollBox>();
		lScrollBox.add(lGOItem);
	}
	
	public void 		__addLog(string _text)
	{		
		// One log item is created per message, and __setFilter calls this once for each message it
		// fetched.
		GameObject lGOItem = GameObject.Instantiate(__getPrefab("UI/DebugScreens/ScreenDebug"+" Items/"+"ScreenDebugLog")) as GameObject;
		ScreenDebugLog lDebugLogScreen = lGOItem.GetComponent<ScreenDebugLog>();
		lDebugLogScreen.configure(_text);
		ScrollBox lScrollBox = mGOMessagesBox.GetComponent<ScrollBox>();
		lScrollBox.add(lGOItem);
	}

	public override void update ()
	{
	}

	public override void translate ()
	{

	}
}
