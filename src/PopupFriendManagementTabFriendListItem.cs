/*
 * One friend row. configure shows the name and level, binds three action buttons and sets the
 * online/offline indicators. It then calls translate for the language-dependent texts: the rank
 * title and the status word. The level and status are stored so translate can be run again after a
 * language change.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupFriendManagementTabFriendListItem : MonoBehaviour
{
	
	/// <summary>
	/// Used by translate to recompute the rank title.
	/// </summary>
	private int mLevel;
	/// <summary>
	/// Used by translate to choose the status translation key.
	/// </summary>
	private ManagerFriends.eOnlineStatus mOnlineStatus;
	

	
	private void sendBP()
	{
		
	}
	
	private void visitSchool()
	{
		
	}
	
	private void changeChatRoom()
	{
		
	}
	
	//--------------------------------------------------------------------------------
	
	public void configure(string _name,int _level,ManagerFriends.eOnlineStatus _onlineStatus)
	{
		mLevel = _level;
		mOnlineStatus = _onlineStatus;
		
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
			else if(t.name == "ButtonSendBuddyPoints")
			{
				t.GetComponent<Button>().onClick.AddListener(sendBP);
			}
			else if(t.name == "ButtonVisitSchool")
			{
				t.GetComponent<Button>().onClick.AddListener(visitSchool);
			}
			else if(t.name == "ButtonChat")
			{
				t.GetComponent<Button>().onClick.AddListener(changeChatRoom);
			}
			else if(t.name == "GreenCircle")
			{
				// The green and red circles are complementary. Online shows green (alpha 1) and
				// hides red; offline is the reverse. Any other status leaves both as the prefab
				// set them.
				switch(_onlineStatus)
				{
				case ManagerFriends.eOnlineStatus.E_ONLINE:
					t.GetComponent<CanvasGroup>().alpha = 1.0f;
					break;
				case ManagerFriends.eOnlineStatus.E_OFFLINE:
					t.GetComponent<CanvasGroup>().alpha = 0.0f;
					break;
				}
			}
			else if(t.name == "RedCircle")
			{
				switch(_onlineStatus)
				{
				case ManagerFriends.eOnlineStatus.E_ONLINE:
					t.GetComponent<CanvasGroup>().alpha = 0.0f;
					break;
				case ManagerFriends.eOnlineStatus.E_OFFLINE:
					t.GetComponent<CanvasGroup>().alpha = 1.0f;
					break;
				}
			}
		}
		
		// This row translates itself at the end of configure, so the rank and status text exist as
		// soon as it is added to the list.
		translate();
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
			else if(t.name == "StatusText")
			{
				// The status text is looked up by translation key each time, so a language change
				// only needs translate, not configure.
				switch(mOnlineStatus)
				{
					case ManagerFriends.eOnlineStatus.E_ONLINE:
						t.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_ONLINE");
						break;
					case ManagerFriends.eOnlineStatus.E_OFFLINE:
						t.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_OFFLINE");
						break;
				}
			}
		}
	}
}
