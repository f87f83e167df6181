/*
 * Friend-requests tab: lists incoming requests as rows that can be accepted or declined, and shows
 * a translated count label. configure builds the scroll box over this object, finds the
 * "TextRequestAmount" label, reloads from ManagerFriends.FriendRequestsIDs and translates. Each
 * row gets reload as its callback, so accepting or declining rebuilds the list from the manager.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class PopupFriendManagementTabFriendRequest : MonoBehaviour
{

	
	private GameObject mGOBox;
	private GameObject mGOFriendsMgr;
	/// <summary>
	/// Found once in configure; translate writes to it only if that child exists.
	/// </summary>
	private GameObject mGOAmount;
	
	
	//--------------------------------------------------------------------------------
	
	public void reload()
	{
		// Requires configure to have set the scroll box and manager. Stale rows are cleared before
		// new ones are made.
		mGOBox.GetComponent<ScrollBox>().clear();
		List<string> lFriendRequestsIDList = mGOFriendsMgr.GetComponent<ManagerFriends>().FriendRequestsIDs;
		if(lFriendRequestsIDList != null)
		{
			foreach(string id in lFriendRequestsIDList)
			{
				ManagerFriends.TFriendRequest lFriendRequest = mGOFriendsMgr.GetComponent<ManagerFriends>().getFriendRequest(id);
				// IDs with no request record are skipped.
				if(lFriendRequest != null)
				{
					GameObject lNewItem = GameObject.Instantiate(Resources.Load("UI/Popups/PopupFriendManagement Items/PopupFriendManagementTabFriendRequest Items/PopupFriendManagementTabFriendRequestListItem")) as GameObject;
					lNewItem.GetComponent<PopupFriendManagementTabFriendRequestListItem>().configure(mGOFriendsMgr,reload,lFriendRequest.Name,lFriendRequest.Level,id);
					mGOBox.GetComponent<ScrollBox>().add(lNewItem);
				}
			}
		}
	}
	
	public void configure()
	{
		mGOFriendsMgr = GameLoop.getThis().FriendsManager;
		mGOBox = ScrollBox.create(true,true,false,base.gameObject,base.gameObject,"Scroll",ScrollBox.eScrollType.E_HORIZONTAL,false);
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in childs)
		{
			if(t.name == "TextRequestAmount")
			{
				mGOAmount = t.gameObject;
			}
		}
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
					lGameObject.GetComponent<PopupFriendManagementTabFriendRequestListItem>().translate();
				}
			}
		}
		
		// translate, not reload, sets this label, so it changes only when translate runs.
		if(mGOAmount != null)
		{
			mGOAmount.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_REQUESTS_RECEIVED_AMOUNT","x/y");
		}
	}
}
