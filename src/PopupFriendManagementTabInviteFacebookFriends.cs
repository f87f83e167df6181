/*
 * Fills a tab with one entry per Facebook friend who can be invited and with the reward cards for
 * reaching friend counts. configure takes the friends manager from GameLoop, creates two
 * horizontal scroll boxes named "Scroll" and "Rewards", finds the invite-count text and the
 * Facebook button, reloads if a manager was found, and then translates. reload empties and
 * rebuilds both boxes. It passes itself to each friend entry, so sending an invite from an entry
 * rebuilds the whole tab. translate refreshes the texts of the entries already built and the
 * invite count.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

public class PopupFriendManagementTabInviteFacebookFriends : MonoBehaviour
{
    private GameObject mGOBox;
    private GameObject mGORewardsBox;
    private GameObject mGOFriendsMgr;
    private GameObject mGOAmount;
    
    /// <summary>
    /// Needs configure to have created both boxes and set mGOFriendsMgr. The friend box is cleared
    /// before refilling, so repeated calls don't duplicate entries, and a null ID list simply
    /// leaves it empty.
    /// </summary>
    public void reload()                                                         
    {
        this.mGOBox.GetComponent<ScrollBox>().clear();
        List<string> facebookIDs = this.mGOFriendsMgr.GetComponent<ManagerFriends>().FacebookIDs;
        if (facebookIDs != null)
        {
            foreach (string facebookID in facebookIDs)
            {
                ManagerFriends.TFacebookFriend fbFriend = this.mGOFriendsMgr.GetComponent<ManagerFriends>().getFacebookFriend(facebookID);
                // IDs with no friend data behind them are skipped without an entry.
                if (fbFriend != null)
                {
                    GameObject go = (GameObject) GameObject.Instantiate(Resources.Load("UI/Popups/PopupFriendManagement Items/PopupFriendManagementTabInviteFacebookFriends Items/PopupFriendManagementTabInviteFacebookFriendsItem"));
                    go.GetComponent<PopupFriendManagementTabInviteFacebookFriendsItem>().configure(mGOFriendsMgr, this.reload, fbFriend.Name, fbFriend.Level, facebookID);
            
                    this.mGOBox.GetComponent<ScrollBox>().add(go);
                }
            }
        }
        
        // A reward definition is used only if it has all four keys reward_type, amount, type and
        // reward; otherwise it is skipped. Cards appear in the order the definitions dictionary
        // enumerates.
        this.mGORewardsBox.GetComponent<ScrollBox>().clear();
        Dictionary<string, DefinitionNode> definitions = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_FRIENDS_REWARDS);
        if (definitions != null)
        {
            foreach (KeyValuePair<string, DefinitionNode> kvp in definitions)
            {
                GameObject go = null;
                if (kvp.Value.Has("reward_type") && kvp.Value.Has("amount") && kvp.Value.Has("type") && kvp.Value.Has("reward"))
                {
                    string description = string.Empty;
                    bool obtained = false;
                    
                    // Only "have_friends" goals get a description key and can be marked obtained.
                    // For example, with amount 5 and 5 accepted Facebook friends the card is
                    // obtained, while with 4 it is not. Any other type keeps an empty description
                    // and obtained false.
                    if (kvp.Value.Get("type") == "have_friends")
                    {
                        description = "TID_REWARDS_HAVE_FRIENDS_DESC";
                        if (this.mGOFriendsMgr.GetComponent<ManagerFriends>().AcceptedFacebookFriends >= kvp.Value.GetAsInt("amount"))
                        {
                            obtained = true;
                        }
                    }
                
                    // A reward_type other than soft_currency or hard_currency leaves go null, so
                    // no card is added for it.
                    if (kvp.Value.Get("reward_type") == "soft_currency")
                    {
                        go = (GameObject) GameObject.Instantiate(Resources.Load("UI/Popups/PopupFriendManagement Items/PopupFriendManagementTabInviteFacebookFriends Items/PopupFriendManagementTabInviteFacebookFriendsSCReward"));
                        go.GetComponent<PopupFriendManagementTabInviteFacebookFriendsSCReward>().configure(kvp.Value.GetAsInt("amount"), description, kvp.Value.GetAsInt("reward"), obtained);
                    }
                    else if (kvp.Value.Get("reward_type") == "hard_currency")
                    {
                        go = (GameObject) GameObject.Instantiate(Resources.Load("UI/Popups/PopupFriendManagement Items/PopupFriendManagementTabInviteFacebookFriends Items/PopupFriendManagementTabInviteFacebookFriendsHCReward"));
                        go.GetComponent<PopupFriendManagementTabInviteFacebookFriendsHCReward>().configure(kvp.Value.GetAsInt("amount"), description, kvp.Value.GetAsInt("reward"), obtained);
                    }
                    
                    if (go != null)
                    {
                        this.mGORewardsBox.GetComponent<ScrollBox>().add(go);
                    }
                }
            }
        }
    }
    
    private void openFacebook()
    {
    }
    
    /// <summary>
    /// The scroll boxes are created before the child search, so reload and translate can rely on
    /// them. reload is skipped when GameLoop provides no friends manager.
    /// </summary>
    public void configure()
    {
        this.mGOFriendsMgr = GameLoop.getThis().FriendsManager;
        
        this.mGOBox = ScrollBox.create(false, true, false, base.gameObject, base.gameObject, "Scroll", ScrollBox.eScrollType.E_HORIZONTAL);
        this.mGORewardsBox = ScrollBox.create(false, true, false, base.gameObject, base.gameObject, "Rewards", ScrollBox.eScrollType.E_HORIZONTAL);
        
        Transform[] ts = base.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.name == "TextRequestAmount")
            {
                this.mGOAmount = t.gameObject;
            }
            else if (t.name == "ButtonFacebookApi")
            {
                t.gameObject.GetComponent<Button>().onClick.AddListener(openFacebook);
            }
        }
        
        if (this.mGOFriendsMgr != null)
        {
            this.reload();
        }
        
        this.translate();
    }
    
    public void translate()
    {
        if (this.mGOBox != null)
        {
            ScrollBox scroll = this.mGOBox.GetComponent<ScrollBox>();
            // Every entry in the friend box is treated as an invite item, because reload adds
            // nothing else there.
            for (int i = 0; i < scroll.Count; ++i)
            {
                GameObject go = scroll.getAt(i);
                if (go != null)
                {
                    go.GetComponent<PopupFriendManagementTabInviteFacebookFriendsItem>().translate();
                }
            }
        }
        
        if (this.mGORewardsBox != null)
        {
            ScrollBox scroll = this.mGORewardsBox.GetComponent<ScrollBox>();
            for (int i = 0; i < scroll.Count; ++i)
            {
                GameObject go = scroll.getAt(i);
                if (go != null)
                {
                    // Reward cards come in two kinds, so each card is checked for the
                    // hard-currency component first and then for the soft-currency one.
                    if (go.GetComponent<PopupFriendManagementTabInviteFacebookFriendsHCReward>() != null)
                    {
                        go.GetComponent<PopupFriendManagementTabInviteFacebookFriendsHCReward>().translate();
                    }
                    else if (go.GetComponent<PopupFriendManagementTabInviteFacebookFriendsSCReward>() != null)
                    {
                        go.GetComponent<PopupFriendManagementTabInviteFacebookFriendsSCReward>().translate();
                    }
                }
            }
        }
        
        if (this.mGOAmount != null)
        {
            // Writes the count of Facebook friends from the manager into the TID_FB_INVITES_AMOUNT
            // text.
            this.mGOAmount.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_FB_INVITES_AMOUNT", this.mGOFriendsMgr.GetComponent<ManagerFriends>().CountFacebooks.ToString());
        }
    }
}
