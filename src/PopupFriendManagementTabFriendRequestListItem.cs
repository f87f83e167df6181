/*
 * One incoming-request row. configure shows the name, level and rank and binds the decline and
 * accept buttons. decline passes the stored ID to removeFriendRequest and accept passes it to
 * makeFriendRequestAFriend. Both then run the owner's reload, so the request list is rebuilt from
 * the manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupFriendManagementTabFriendRequestListItem : MonoBehaviour
{
	
	/// <summary>
	/// Kept so translate can recompute the rank title.
	/// </summary>
	private int mLevel;
	private string mID;
	private System.Action mReloadCallback;
	private GameObject mGOFriendsMgr;
	
	
	private void decline()
	{
		mGOFriendsMgr.GetComponent<ManagerFriends>().removeFriendRequest(mID);
		// The manager changes before the callback, so the rebuilt list omits this request.
		mReloadCallback();
	}
	
	private void accept()
	{
		// Only this tab's list is reloaded here; the friends tab shows the new friend once its own
		// reload runs.
		mGOFriendsMgr.GetComponent<ManagerFriends>().makeFriendRequestAFriend(mID);
		mReloadCallback();
	}
	
	//--------------------------------------------------------------------------------
	
	public void configure(GameObject _friendsManager,System.Action _reloadCallback,string _name,int _level,string _id)
	{
		mLevel = _level;
		mID = _id;
		mReloadCallback = _reloadCallback;
		mGOFriendsMgr = _friendsManager;
		
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in childs)
		{
			if(t.name == "PlayerName")
			{
				t.GetComponent<Text>().text = _name;
			}
			else if(t.name == "PlayerLevel")
			{
				t.GetComponent<Text>().text = _level.ToString();
			}
			else if(t.name == "PlayerRank")
			{
				t.GetComponent<Text>().text = PlayerProfile.getRankTitle(_level);
			}
			else if(t.name == "ButtonDeclineRequest")
			{
				t.GetComponent<Button>().onClick.AddListener(decline);
			}
			else if(t.name == "ButtonAcceptRequest")
			{
				t.GetComponent<Button>().onClick.AddListener(accept);
			}
		}
	}
	
	public void translate()
	{
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in childs)
		{
			if(t.name == "PlayerRank")
			{
				t.GetComponent<Text>().text = PlayerProfile.getRankTitle(mLevel);
			}
		}
	}
}
