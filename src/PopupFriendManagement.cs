/*
 * Runs a tabbed friend-management popup with four tabs (friend list, add friends, invite Facebook
 * friends, friend requests) and a delete-friends sub-popup. configure finds the tab buttons, tab
 * panels and sub-popup among the children by exact object name, wires each button's click to its
 * open method and configures each tab's own component. Every open method presses its button, hides
 * all tabs through their CanvasGroups, then shows and reloads the chosen tab, so at most one tab
 * is visible at a time. The delete sub-popup is shown by a callback handed to the friend-list tab
 * and hidden by one handed to the sub-popup itself. Leaving goes through a game-state change to
 * city building, and the popup closes only from that change's callback.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class PopupFriendManagement : IPopup
{
    /// <summary>
    /// Tab panels; showing or hiding one sets its CanvasGroup alpha, interactable and
    /// blocksRaycasts together. A field stays null if no child has the matching name, and every
    /// show, hide and translate step then skips it.
    /// </summary>
    private GameObject mGOTabFriendRequest;
    private GameObject mGOTabInviteFacebookFriends;
    private GameObject mGOTabAddFriends;
    private GameObject mGOTabFriendList;
    
    /// <summary>
    /// Delete-friends sub-popup, shown and hidden through its CanvasGroup in the same way as the
    /// tabs but never touched by __hideTabs, so switching tabs does not close it.
    /// </summary>
    private GameObject mGOPopupDeleteFriends;
    
    /// <summary>
    /// Tab buttons; the pressed ("green-down") sprite marks the active tab, and all the others
    /// carry "green-up".
    /// </summary>
    private GameObject mGOButtonFriendList;
    private GameObject mGOButtonAddFriends;
    private GameObject mGOButtonInviteFacebookFriends;
    private GameObject mGOButtonFriendRequests;
    
    /// <summary>
    /// An empty nav bar name and a null item list are returned, so this popup declares no nav bar
    /// content.
    /// </summary>
    public override string NavBar
    {
        get
        {
            return string.Empty;
        }
    }
    
    public override INavBar.eItem[] NavBarComponents
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// The back action runs __cancel, which is the same path forceClose takes.
    /// </summary>
    public override Action BackCallback
    {
        get
        {
            return __cancel;
        }
    }

    /// <summary>
    /// Always true; readiness is not tied to any loading state here, unlike popups whose content
    /// comes from a scroll list.
    /// </summary>
    public override bool IsFullyLoaded
    {
        get
        {
            return true;
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get
        {
            return ManagerBack.eBackSecondaryAction.E_NONE;
        }
    }

    /// <summary>
    /// Resets every tab button that exists and has an Image to the "green-up" sprite; __downButton
    /// calls it first so exactly one button shows as pressed.
    /// </summary>
    private void __upButtons()
    {
        if (this.mGOButtonAddFriends != null && this.mGOButtonAddFriends.GetComponent<Image>() != null)
        {
            this.mGOButtonAddFriends.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Rounded/green-up");
        }
        
        if (this.mGOButtonFriendList != null && this.mGOButtonFriendList.GetComponent<Image>() != null)
        {
            this.mGOButtonFriendList.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Rounded/green-up");
        }
        
        if (this.mGOButtonFriendRequests != null && this.mGOButtonFriendRequests.GetComponent<Image>() != null)
        {
            this.mGOButtonFriendRequests.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Rounded/green-up");
        }
        
        if (this.mGOButtonInviteFacebookFriends != null && this.mGOButtonInviteFacebookFriends.GetComponent<Image>() != null)
        {
            this.mGOButtonInviteFacebookFriends.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Rounded/green-up");
        }
    }

    /// <summary>
    /// Does nothing at all if _go is null or has no Image, and then the other buttons are not reset
    /// either. Otherwise every button is reset and _go alone gets the "green-down" sprite.
    /// </summary>
    private void __downButton(GameObject _go)
    {
        if (_go != null && _go.GetComponent<Image>() != null)
        {
            this.__upButtons();
            _go.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Rounded/green-down");
        }
    }
    
    /// <summary>
    /// Makes every known tab invisible, non-interactable and transparent to raycasts, so a hidden
    /// tab neither draws nor catches clicks meant for the visible one.
    /// </summary>
    private void __hideTabs()
    {
        if (this.mGOTabFriendList != null)
        { 
            this.mGOTabFriendList.GetComponent<CanvasGroup>().alpha = 0;
            this.mGOTabFriendList.GetComponent<CanvasGroup>().interactable = false;
            this.mGOTabFriendList.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        
        if (this.mGOTabAddFriends != null)
        {
            this.mGOTabAddFriends.GetComponent<CanvasGroup>().alpha = 0;
            this.mGOTabAddFriends.GetComponent<CanvasGroup>().interactable = false;
            this.mGOTabAddFriends.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        
        if (this.mGOTabInviteFacebookFriends != null)
        {
            this.mGOTabInviteFacebookFriends.GetComponent<CanvasGroup>().alpha = 0;
            this.mGOTabInviteFacebookFriends.GetComponent<CanvasGroup>().interactable = false;
            this.mGOTabInviteFacebookFriends.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
        
        if (this.mGOTabFriendRequest != null)
        {
            this.mGOTabFriendRequest.GetComponent<CanvasGroup>().alpha = 0;
            this.mGOTabFriendRequest.GetComponent<CanvasGroup>().interactable = false;
            this.mGOTabFriendRequest.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
    }
    
    /// <summary>
    /// Order matters: the button is pressed, all tabs are hidden, and only then is the friend list
    /// shown, so it ends up as the single visible tab. The other three open methods follow the same
    /// steps.
    /// </summary>
    private void openFriendList()
    {
        this.__downButton(this.mGOButtonFriendList);
        this.__hideTabs();
        if (this.mGOTabFriendList != null)
        {
            this.mGOTabFriendList.GetComponent<CanvasGroup>().alpha = 1;
            this.mGOTabFriendList.GetComponent<CanvasGroup>().interactable = true;
            this.mGOTabFriendList.GetComponent<CanvasGroup>().blocksRaycasts = true;
            // The tab is reloaded on every open, so its contents are rebuilt rather than kept from
            // the last visit.
            this.mGOTabFriendList.GetComponent<PopupFriendManagementTabFriendList>().reload();
        }
    }
    
    private void openAddFriends()
    {
        this.__downButton(this.mGOButtonAddFriends);
        this.__hideTabs();
        if (this.mGOTabAddFriends != null)
        {
            this.mGOTabAddFriends.GetComponent<CanvasGroup>().alpha = 1;
            this.mGOTabAddFriends.GetComponent<CanvasGroup>().interactable = true;
            this.mGOTabAddFriends.GetComponent<CanvasGroup>().blocksRaycasts = true;
            this.mGOTabAddFriends.GetComponent<PopupFriendManagementTabAddFriends>().reload();
        }
    }
    
    private void openInviteFacebookFriends()
    {
        this.__downButton(this.mGOButtonInviteFacebookFriends);
        this.__hideTabs();
        if (this.mGOTabInviteFacebookFriends != null)
        {
            this.mGOTabInviteFacebookFriends.GetComponent<CanvasGroup>().alpha = 1;
            this.mGOTabInviteFacebookFriends.GetComponent<CanvasGroup>().interactable = true;
            this.mGOTabInviteFacebookFriends.GetComponent<CanvasGroup>().blocksRaycasts = true;
            this.mGOTabInviteFacebookFriends.GetComponent<PopupFriendManagementTabInviteFacebookFriends>().reload();
        }
    }
    
    private void openFriendRequests()
    {
        this.__downButton(this.mGOButtonFriendRequests);
        this.__hideTabs();
        if (this.mGOTabFriendRequest != null)
        {
            this.mGOTabFriendRequest.GetComponent<CanvasGroup>().alpha = 1;
            this.mGOTabFriendRequest.GetComponent<CanvasGroup>().interactable = true;
            this.mGOTabFriendRequest.GetComponent<CanvasGroup>().blocksRaycasts = true;
            this.mGOTabFriendRequest.GetComponent<PopupFriendManagementTabFriendRequest>().reload();
        }
    }
    
    /// <summary>
    /// Handed to the friend-list tab in configure, so that tab decides when the sub-popup appears.
    /// </summary>
    private void showDeleteFriendsPopup()
    {
        if (this.mGOPopupDeleteFriends != null)
        {
            this.mGOPopupDeleteFriends.GetComponent<CanvasGroup>().alpha = 1;
            this.mGOPopupDeleteFriends.GetComponent<CanvasGroup>().interactable = true;
            this.mGOPopupDeleteFriends.GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
    }
    
    /// <summary>
    /// Handed to the sub-popup in configure, so the sub-popup dismisses itself through this method.
    /// </summary>
    private void hideDeleteFriendsPopup()
    {
        if (this.mGOPopupDeleteFriends != null)
        {
            this.mGOPopupDeleteFriends.GetComponent<CanvasGroup>().alpha = 0;
            this.mGOPopupDeleteFriends.GetComponent<CanvasGroup>().interactable = false;
            this.mGOPopupDeleteFriends.GetComponent<CanvasGroup>().blocksRaycasts = false;
        }
    }
    
    /// <summary>
    /// Requests the city-building state and passes __cancelDone as the callback, so the popup
    /// closes from that callback rather than immediately.
    /// </summary>
    private void __cancel()
    {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, this.__cancelDone, string.Empty);
    }
    
    private void __cancelDone()
    {
        this.close();
    }
    
    /// <summary>
    /// Closing from outside follows the same state-change path as the back button.
    /// </summary>
    public override void forceClose()
    {
        this.__cancel();
    }

    /// <summary>
    /// _params is ignored. Children are matched by exact name, and a name that matches nothing
    /// leaves its field null. Each tab's configure runs as soon as its object is found.
    /// </summary>
    public override void configure(string _params = "")
    {
        Transform[] ts = this.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.name == "ButtonFriendList")
            {
                this.mGOButtonFriendList = t.gameObject;
                t.gameObject.GetComponent<Button>().onClick.AddListener(openFriendList);
            }
            else if (t.name == "ButtonAddFriends")
            {
                this.mGOButtonAddFriends = t.gameObject;
                t.gameObject.GetComponent<Button>().onClick.AddListener(openAddFriends);
            }
            else if (t.name == "ButtonInviteFacebookFriends")
            {
                this.mGOButtonInviteFacebookFriends = t.gameObject;
                t.gameObject.GetComponent<Button>().onClick.AddListener(openInviteFacebookFriends);
            }
            else if (t.name == "ButtonFriendRequests")
            {
                this.mGOButtonFriendRequests = t.gameObject;
                t.gameObject.GetComponent<Button>().onClick.AddListener(openFriendRequests);
            }
            else if (t.name == "TabFriendRequest")
            {
                this.mGOTabFriendRequest = t.gameObject;
                this.mGOTabFriendRequest.GetComponent<PopupFriendManagementTabFriendRequest>().configure();
            }
            else if (t.name == "TabInviteFacebookFriends")
            {
                this.mGOTabInviteFacebookFriends = t.gameObject;
                this.mGOTabInviteFacebookFriends.GetComponent<PopupFriendManagementTabInviteFacebookFriends>().configure();
            }
            else if (t.name == "TabAddFriends")
            {
                this.mGOTabAddFriends = t.gameObject;
                this.mGOTabAddFriends.GetComponent<PopupFriendManagementTabAddFriends>().configure();
            }
            else if (t.name == "TabFriendList")
            {
                this.mGOTabFriendList = t.gameObject;
                // Only the friend-list tab receives a callback, which it uses to open the
                // delete-friends sub-popup.
                this.mGOTabFriendList.GetComponent<PopupFriendManagementTabFriendList>().configure(this.showDeleteFriendsPopup);
            }
        }
        
        // A separate second pass over the children: the sub-popup is given mGOTabFriendList, which
        // is assigned only after the first loop has gone through the whole hierarchy, whatever
        // order the objects come in.
        ts = this.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in ts)
        {
            if (t.name == "PopupDeleteFriends")
            {
                this.mGOPopupDeleteFriends = t.gameObject;
                this.mGOPopupDeleteFriends.GetComponent<PopupFriendManagementPopupDeleteFriends>().configure(this.hideDeleteFriendsPopup, this.mGOTabFriendList);
            }
        }
        
        // The popup opens on the friend-requests tab, which presses its button and reloads that
        // tab.
        this.openFriendRequests();
    }

    public override void update()
    {
    }

    public override void setAction(string _text)
    {
    }
    
    public override void setTitle(string _title)
    {
    }
    
    /// <summary>
    /// Forwards to each tab and to the sub-popup; parts that were not found in configure are
    /// skipped.
    /// </summary>
    public override void translate()
    {
        if (this.mGOTabFriendRequest != null)
        {
            this.mGOTabFriendRequest.GetComponent<PopupFriendManagementTabFriendRequest>().translate();
        }
        
        if (this.mGOTabInviteFacebookFriends != null)
        {
            this.mGOTabInviteFacebookFriends.GetComponent<PopupFriendManagementTabInviteFacebookFriends>().translate();
        }
        
        if (this.mGOTabFriendList != null)
        {
            this.mGOTabFriendList.GetComponent<PopupFriendManagementTabFriendList>().translate();
        }
        
        if (this.mGOTabAddFriends != null)
        {
            this.mGOTabAddFriends.GetComponent<PopupFriendManagementTabAddFriends>().translate();
        }
        
        if (this.mGOPopupDeleteFriends != null)
        {
            this.mGOPopupDeleteFriends.GetComponent<PopupFriendManagementPopupDeleteFriends>().translate();
        }
    }
}
