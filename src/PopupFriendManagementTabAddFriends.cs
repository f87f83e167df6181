/*
 * Add-friends tab with two scroll lists: suggested players who can be requested, and requests
 * already sent, which can be cancelled. configure finds the "ListBG", "FriendsAdded" and
 * "NoFriendsAdded" children, builds a scroll box inside each of the first two, then reloads and
 * translates. reload rebuilds both lists from ManagerFriends. It shows either the sent-requests
 * panel or the no-friends panel, depending on whether any sent suggestions exist. Each row gets
 * reload as its callback, so adding or cancelling refreshes both lists at once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupFriendManagementTabAddFriends : MonoBehaviour
{

	
	private GameObject mGOBox;
	private GameObject mGOBoxFriendsAdded;
	private GameObject mGOFriendsMgr;
	private GameObject mGOSuggestionFriends;	
	private GameObject mGONoFriends;	
	
	
	
	//--------------------------------------------------------------------------------
	
	public void reload()
	{
		// Requires configure to have found both "ListBG" and "FriendsAdded"; otherwise mGOBox or
		// mGOBoxFriendsAdded is still null here.
		mGOBox.GetComponent<ScrollBox>().clear();
		List<string> lFriendSuggestionsIDList = mGOFriendsMgr.GetComponent<ManagerFriends>().FriendSuggestionsIDs;
		if(lFriendSuggestionsIDList != null)
		{
			foreach(string id in lFriendSuggestionsIDList)
			{
				ManagerFriends.TFriendSuggestion lFriendSuggestion = mGOFriendsMgr.GetComponent<ManagerFriends>().getSuggestedFriend(id);
				if(lFriendSuggestion != null)
				{
					GameObject lNewItem = GameObject.Instantiate(Resources.Load("UI/Popups/PopupFriendManagement Items/PopupFriendManagementTabAddFriends Items/PopupFriendManagementTabAddFriendsItem")) as GameObject;
					lNewItem.GetComponent<PopupFriendManagementTabAddFriendsItem>().configure(mGOFriendsMgr,reload,lFriendSuggestion.Name,lFriendSuggestion.Level,id);
					mGOBox.GetComponent<ScrollBox>().add(lNewItem);
				}
			}
		}
		
		mGOBoxFriendsAdded.GetComponent<ScrollBox>().clear();
		// The same local is reused for the sent-request IDs. These rows come from a separate
		// prefab whose button cancels the request.
		lFriendSuggestionsIDList = mGOFriendsMgr.GetComponent<ManagerFriends>().SentFriendsSuggestionsIDs;
		if(lFriendSuggestionsIDList != null)
		{
			foreach(string id in lFriendSuggestionsIDList)
			{
				ManagerFriends.TSentFriendRequest lFriendSuggestion = mGOFriendsMgr.GetComponent<ManagerFriends>().getSentSuggestedFriend(id);
				if(lFriendSuggestion != null)
				{
					GameObject lNewItem = GameObject.Instantiate(Resources.Load("UI/Popups/PopupFriendManagement Items/PopupFriendManagementTabAddFriends Items/PopupFriendManagementTabAddFriendsSentItem")) as GameObject;
					lNewItem.GetComponent<PopupFriendManagementTabAddFriendsSentItem>().configure(mGOFriendsMgr,reload,lFriendSuggestion.Name,lFriendSuggestion.Level,id);
					mGOBoxFriendsAdded.GetComponent<ScrollBox>().add(lNewItem);
				}
			}
		}
		
		// The two panels are toggled as opposites through CanvasGroup. Hidden also means not
		// interactable and not blocking raycasts, so the hidden panel cannot catch clicks.
		// Example: a count of 0 gives the sent panel alpha 0 and the no-friends panel alpha 1; a
		// count of 3 gives the reverse.
		if(mGOSuggestionFriends != null)
		{
			// Visibility follows CountSentFriendSuggestions, not the number of rows actually added
			// above.
			mGOSuggestionFriends.GetComponent<CanvasGroup>().alpha = (mGOFriendsMgr.GetComponent<ManagerFriends>().CountSentFriendSuggestions == 0) ? 0.0f : 1.0f;
			mGOSuggestionFriends.GetComponent<CanvasGroup>().interactable = (mGOFriendsMgr.GetComponent<ManagerFriends>().CountSentFriendSuggestions == 0) ? false : true;
			mGOSuggestionFriends.GetComponent<CanvasGroup>().blocksRaycasts = (mGOFriendsMgr.GetComponent<ManagerFriends>().CountSentFriendSuggestions == 0) ? false : true;
		}
		
		if(mGONoFriends != null)
		{
			mGONoFriends.GetComponent<CanvasGroup>().alpha = (mGOFriendsMgr.GetComponent<ManagerFriends>().CountSentFriendSuggestions != 0) ? 0.0f : 1.0f;
			mGONoFriends.GetComponent<CanvasGroup>().interactable = (mGOFriendsMgr.GetComponent<ManagerFriends>().CountSentFriendSuggestions == 0) ? true : false;
			mGONoFriends.GetComponent<CanvasGroup>().blocksRaycasts = (mGOFriendsMgr.GetComponent<ManagerFriends>().CountSentFriendSuggestions == 0) ? true : false;
		}
	}
	
	public void configure()
	{
		mGOFriendsMgr = GameLoop.getThis().FriendsManager;
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in childs)
		{
			if(t.name == "ListBG")
			{
				mGOBox = ScrollBox.create(false,true,false,t.gameObject,t.gameObject,"Scroll",ScrollBox.eScrollType.E_HORIZONTAL,false);
			}
			else if(t.name == "FriendsAdded")
			{
				mGOBoxFriendsAdded = ScrollBox.create(false,true,false,t.gameObject,t.gameObject,"Scroll",ScrollBox.eScrollType.E_HORIZONTAL,false);
				// The FriendsAdded object both hosts the sent-request scroll box and is the panel
				// that reload fades in and out.
				mGOSuggestionFriends = t.gameObject;
			}
			else if(t.name == "NoFriendsAdded")
			{
				mGONoFriends = t.gameObject;
			}
		}
		// With no friends manager, reload is skipped and both lists stay empty.
		if(mGOFriendsMgr != null)
		{
			reload();
		}
		
		translate();
	}
	
	
	
	/// <summary>
	/// Walks the suggestion rows by index and reapplies each rank title; null entries are skipped.
	/// </summary>
	public void translate()
	{
		if(mGOBox != null)
		{
			ScrollBox lScrollBox = mGOBox.GetComponent<ScrollBox>();
			for(int i=0;i<lScrollBox.Count;i++)
			{
				GameObject lGameObject = lScrollBox.getAt(i);
				
				if(lGameObject != null)
				{
					lGameObject.GetComponent<PopupFriendManagementTabAddFriendsItem>().translate();
				}
			}
		}
	}
}
