/*
 * One sent-request row on the add-friends tab. configure shows the name, level and rank and binds
 * the cancel button to delete. delete passes the stored ID to ManagerFriends.removeSentSuggestion,
 * then runs the owner's reload, so the sent list and the panel showing it are rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupFriendManagementTabAddFriendsSentItem : MonoBehaviour
{
	
	/// <summary>
	/// Kept so translate can rebuild the rank title later.
	/// </summary>
	private int mLevel;
	private string mID;
	private System.Action mReloadCallback;
	private GameObject mGOFriendsMgr;
	
	
	private void delete()
	{
		mGOFriendsMgr.GetComponent<ManagerFriends>().removeSentSuggestion(mID);
		// The manager is updated before the callback, so the reload reads state without this
		// request.
		mReloadCallback();
	}
	

	
	//--------------------------------------------------------------------------------
	
	public void configure(GameObject _friendsManager,System.Action _reloadCallback,string _name,int _level,string _id)
	{
		mLevel = _level;
		mID = _id;
		mReloadCallback = _reloadCallback;
		mGOFriendsMgr = _friendsManager;
		
		// Each configure call adds another listener, so a row configured twice would run delete
		// twice per click.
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
			else if(t.name == "ButtonCancelRequest")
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
