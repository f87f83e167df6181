/*
 * One suggested-player row. configure shows the name, level and rank and binds the add button.
 * Clicking it passes the stored ID to ManagerFriends.makeSuggestionASuggestedFriend, then calls
 * the owner's reload so both lists are rebuilt from the manager's new state.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupFriendManagementTabAddFriendsItem : MonoBehaviour
{
	
	/// <summary>
	/// Kept so translate can recompute the rank title in the current language.
	/// </summary>
	private int mLevel;
	private string mID;
	private System.Action mReloadCallback;
	private GameObject mGOFriendsMgr;
	
	
	private void add()
	{
		mGOFriendsMgr.GetComponent<ManagerFriends>().makeSuggestionASuggestedFriend(mID);
		// Runs after the manager call, so the rebuilt lists already reflect the change.
		mReloadCallback();
	}
	

	
	//--------------------------------------------------------------------------------
	
	public void configure(GameObject _friendsManager,System.Action _reloadCallback,string _name,int _level,string _id)
	{
		mLevel = _level;
		mID = _id;
		mReloadCallback = _reloadCallback;
		mGOFriendsMgr = _friendsManager;
		
		// Matching is by child name, so the prefab must keep these names; a missing child just
		// leaves that text as the prefab set it.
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
			else if(t.name == "ButtonAddFriend")
			{
				t.GetComponent<Button>().onClick.AddListener(add);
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
