/*
 * Friends tab. It shows each friend as a row in a scroll box, plus a "count/max" label and a
 * button that asks the owner to open the delete-friends popup. configure gets the friends manager,
 * builds the scroll box over this object, wires the button, then reloads and translates. reload is
 * public so the delete popup can call it after removing friends, which keeps this tab in step.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupFriendManagementTabFriendList : MonoBehaviour
{

	
	private GameObject mGOBox;
	private GameObject mGOFriendsMgr;
	
	private System.Action mShowDeleteFriendsPopupCallBack;
	
	
	
	/// <summary>
	/// The tab deletes nothing itself; it only fires the callback and does nothing if none was
	/// given.
	/// </summary>
	private void delete()
	{
		if(mShowDeleteFriendsPopupCallBack != null)
		{
			mShowDeleteFriendsPopupCallBack();
		}
	}
	
	
	//--------------------------------------------------------------------------------
	
	public void reload()
	{
		// Requires configure to have run; rows are cleared and recreated on every call.
		mGOBox.GetComponent<ScrollBox>().clear();
		List<string> lFriendsIDList = mGOFriendsMgr.GetComponent<ManagerFriends>().FriendsIDs;
		if(lFriendsIDList != null)
		{
			foreach(string id in lFriendsIDList)
			{
				ManagerFriends.TFriend lFriend = mGOFriendsMgr.GetComponent<ManagerFriends>().getFriend(id);
				if(lFriend != null)
				{
					GameObject lNewItem = GameObject.Instantiate(Resources.Load("UI/Popups/PopupFriendManagement Items/PopupFriendManagementTabFriendList Items/PopupFriendManagementTabFriendListItem")) as GameObject;
					// Status is passed as the fixed value E_ONLINE, so each row gets the online
					// indicator and text.
					lNewItem.GetComponent<PopupFriendManagementTabFriendListItem>().configure(lFriend.Name,lFriend.Level,ManagerFriends.eOnlineStatus.E_ONLINE);
					mGOBox.GetComponent<ScrollBox>().add(lNewItem);
				}
			}
		}
		
		// The label is searched for on every reload. Example: CountFriends 12 and MaxFriends 50
		// give "12/50".
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in childs)
		{
			if(t.name == "FriendsAmount")
			{
				t.GetComponent<Text>().text = mGOFriendsMgr.GetComponent<ManagerFriends>().CountFriends.ToString() + "/" + ManagerFriends.MaxFriends;
			}
		}
	}
	
	public void configure(System.Action _showDeleteFriendsPopupCallBack)
	{
		mGOFriendsMgr = GameLoop.getThis().FriendsManager;
		mShowDeleteFriendsPopupCallBack = _showDeleteFriendsPopupCallBack;
		mGOBox = ScrollBox.create(true,true,false,base.gameObject,base.gameObject,"Scroll",ScrollBox.eScrollType.E_HORIZONTAL,false);
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in childs)
		{
			if(t.name == "ButtonDeleteFriends")
			{
				t.gameObject.GetComponent<Button>().onClick.AddListener(delete);
			}
		}
		// Without a friends manager, no rows and no amount label are produced.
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
					lGameObject.GetComponent<PopupFriendManagementTabFriendListItem>().translate();
				}
			}
		}
	}
}
