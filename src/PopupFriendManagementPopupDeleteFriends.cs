/*
 * Lists the current friends in a horizontal scroll box, where each row can remove that friend, and
 * closes through a callback given by its owner. configure must run first: it gets the friends
 * manager from GameLoop, builds the scroll box over this object, wires the close button, then
 * fills the rows and applies translations. reload rebuilds every row from
 * ManagerFriends.FriendsIDs and is handed to each row, so a deletion rebuilds this list. It then
 * reloads the friend-list tab given to configure, so both views show the same friends.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupFriendManagementPopupDeleteFriends : MonoBehaviour
{
	private GameObject mGOBox;
	private GameObject mGOFriendsMgr;
	private GameObject mGOTabFriends;
	
	private System.Action mHideDeleteFriendsPopupCallback;
	
	
	
	private void closePopup()
	{
		// If no callback was given, the close button does nothing.
		if(mHideDeleteFriendsPopupCallback != null)
		{
			mHideDeleteFriendsPopupCallback();
		}
	}
	
	
	
	//--------------------------------------------------------------------------------
	
	public void reload()
	{
		// Requires configure to have set mGOBox and mGOFriendsMgr. Clearing first keeps rows from
		// piling up, since every reload instantiates a fresh row for each friend.
		mGOBox.GetComponent<ScrollBox>().clear();
		List<string> lFriendsIDList = mGOFriendsMgr.GetComponent<ManagerFriends>().FriendsIDs;
		if(lFriendsIDList != null)
		{
			foreach(string id in lFriendsIDList)
			{
				ManagerFriends.TFriend lFriend = mGOFriendsMgr.GetComponent<ManagerFriends>().getFriend(id);
				// An ID with no matching friend record is skipped, not shown as an empty row.
				if(lFriend != null)
				{
					GameObject lNewItem = GameObject.Instantiate(Resources.Load("UI/Popups/PopupFriendManagement Items/PopupFriendManagementPopupDeleteFriends Items/PopupFriendManagementPopupDeleteFriendsItem")) as GameObject;
					lNewItem.GetComponent<PopupFriendManagementPopupDeleteFriendsItem>().configure(mGOFriendsMgr,reload,lFriend.Name,lFriend.Level,id);
					mGOBox.GetComponent<ScrollBox>().add(lNewItem);
				}
			}
		}
		
		// The second check skips the refresh when the given tab object has no friend-list
		// component.
		if(mGOTabFriends != null && mGOTabFriends.GetComponent<PopupFriendManagementTabFriendList>() != null)
		{
			mGOTabFriends.GetComponent<PopupFriendManagementTabFriendList>().reload();
		}
	}
	
	public void configure(System.Action _hideDeleteFriendsPopupCallback,GameObject _tabFriends)
	{
		mGOFriendsMgr = GameLoop.getThis().FriendsManager;
		mHideDeleteFriendsPopupCallback = _hideDeleteFriendsPopupCallback;
		mGOTabFriends = _tabFriends;
		
		mGOBox = ScrollBox.create(true,true,false,base.gameObject,base.gameObject,"Scroll",ScrollBox.eScrollType.E_HORIZONTAL,false);
		
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in childs)
		{
			if(t.name == "ButtonClose")
			{
				t.GetComponent<Button>().onClick.AddListener(closePopup);
			}
		}
		
		// Without a friends manager the list stays empty, but translate still runs over whatever
		// rows exist.
		if(mGOFriendsMgr != null)
		{
			reload();
		}
		
		translate();
	}
	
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
					lGameObject.GetComponent<PopupFriendManagementPopupDeleteFriendsItem>().translate();
				}
			}
		}
	}
}
