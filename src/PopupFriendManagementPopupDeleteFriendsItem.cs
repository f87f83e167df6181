/*
 * One row of the delete-friends list. configure fills the name, level and rank text from the
 * passed values and binds the delete button. Clicking it removes the stored ID through
 * ManagerFriends, then calls the reload callback, which rebuilds the whole list.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupFriendManagementPopupDeleteFriendsItem : MonoBehaviour
{
	
	/// <summary>
	/// Kept so translate can recompute the rank title after a language change without the caller
	/// sending the data again.
	/// </summary>
	private int mLevel;
	private string mID;
	private System.Action mReloadCallback;
	private GameObject mGOFriendsMgr;
	
	
	private void delete()
	{
		mGOFriendsMgr.GetComponent<ManagerFriends>().removeFriend(mID);
		// The friend is removed before the rebuild, so the rebuilt list no longer contains this
		// ID.
		mReloadCallback();
	}
	
	//--------------------------------------------------------------------------------
	
	//--------------------------------------------------------------------------------
	
	public void configure(GameObject _friendsManager,System.Action _reloadCallback,string _name,int _level,string _id)
	{
		mLevel = _level;
		mID = _id;
		mReloadCallback = _reloadCallback;
		mGOFriendsMgr = _friendsManager;
		
		// Children are matched by name, and the search includes this object itself. Every
		// transform with a matching name is set, and names that match none of the cases are
		// ignored.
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
			else if(t.name == "ButtonDeleteFriend")
			{
				t.GetComponent<Button>().onClick.AddListener(delete);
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
