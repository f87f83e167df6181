/*
 * Shows a single invitable Facebook friend as a row with name, level and rank title, and wires the
 * row's add button to send. send asks the friends manager to send to the stored ID and then runs
 * the reload callback, which is the owning tab's reload. translate rewrites only the rank title,
 * because it is the only text that depends on the language.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class PopupFriendManagementTabInviteFacebookFriendsItem : MonoBehaviour
{
    private int mLevel;
    private string mID;
    private Action mReloadCallback;
    private GameObject mGOFriendsMgr;
    
    private void send()
    {
        this.mGOFriendsMgr.GetComponent<ManagerFriends>().sendFacebookFriend(this.mID);
        this.mReloadCallback();
    }
    
    /// <summary>
    /// The level and ID are kept because translate needs the level to rebuild the rank title and
    /// send needs the ID. The name and level labels are set once and never rewritten.
    /// </summary>
    public void configure(GameObject _friendsManager, Action _reloadCallback, string _name, int _level, string _id)
    {
        this.mLevel = _level;
        this.mID = _id;
        this.mReloadCallback = _reloadCallback;
        this.mGOFriendsMgr = _friendsManager;
        Transform[] ts = base.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.name == "PlayerName")
            {
                t.GetComponent<Text>().text = _name;
            }
            else if (t.name == "PlayerLevel")
            {
                t.GetComponent<Text>().text = _level.ToString();
            }
            else if (t.name == "PlayerRank")
            {
                t.GetComponent<Text>().text = PlayerProfile.getRankTitle(_level);
            }
            else if (t.name == "ButtonAddFriend")
            {
                t.GetComponent<Button>().onClick.AddListener(send);
            }
        }
    }
    
    public void translate()
    {
        Transform[] ts = base.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.name == "PlayerRank")
            {
                t.GetComponent<Text>().text = PlayerProfile.getRankTitle(this.mLevel);
            }
        }
    }
}
