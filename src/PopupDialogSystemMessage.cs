/*
 * Shows one reusable system-message dialog whose content, buttons and button actions depend on a
 * message type. OpenDialogSystemMessage queues the dialog through PopupManager and then calls
 * setTab. setTab uses c_iTabByType to show one of four tab layouts, records the type and fills in
 * its localized texts through translate. configure must run first: it finds the tab objects,
 * titles, bodies and buttons by child name and wires the buttons to __yes, __no and __other. Those
 * handlers, and the back-button properties, branch on the stored mType.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PopupDialogSystemMessage : IPopup
{
    /// <summary>
    /// Selects which slot setButtonTextAndDelegate writes to: the OK button, the cancel/no button
    /// or the third button, which only the reminder tab has.
    /// </summary>
    public enum ePopupButton
    {
        E_BUTTON_POSITIVE,
        E_BUTTON_NEGATIVE,
        E_BUTTON_OTHER
    }

    /// <summary>
    /// The order of these values is also the index into every per-tab array built in configure (0
    /// one-button, 1 two-button, 2 customiser, 3 reminder), so reordering them breaks that mapping.
    /// </summary>
    public enum eTab
    {
        E_CONFIRMATION_1_BUTTON,
        E_CONFIRMATION_2_BUTTON,
        E_CUSTOMISER,
        E_REMINDER
    }

    /// <summary>
    /// Each value's ordinal indexes c_iTabByType, so a new type needs a matching entry added there
    /// at the same position.
    /// </summary>
    public enum eType
    {
        E_OOS,
        E_SHOP_NOT_AVAILABLE,
        E_MERGE_CONFIRM,
        E_MERGE_LOCAL_CONFIRM,
        E_MERGE_DIFFERENT_ACCOUNT_WITHOUT_PROGRESS,
        E_RATE_REMINDER,
        E_ACCOUNT_CONFLICT_AND_EXIT,
        E_ANDROID_PERMISSION,
        E_ANDROID_PERMISSION_EXIT,
        E_PERFORM_AN_ACTION,
        E_MAINTENANCE_MODE,
        E_GAMECENTER_SETTINGS,
        E_NEW_VERSION_NEEDED,
        E_GAMECENTER_AUTH_FAILED
    }

    /// <summary>
    /// Tab roots found by child name in configure; setTab does nothing until all four have been
    /// found.
    /// </summary>
    private GameObject mGOConfirmation1ButtonTab;

    private GameObject mGOConfirmation2ButtonTab;

    private GameObject mGOCustomiserTab;

    private GameObject mGOReminderTab;

    /// <summary>
    /// Indexed by eTab ordinal; configure puts a PopupButton in every slot, but mGOButton stays
    /// null where that tab has no such button (for example, the one-button tab's no slot).
    /// </summary>
    private PopupDialogSystemMessage.PopupButton[] mGOButtonYes;

    private PopupDialogSystemMessage.PopupButton[] mGOButtonNo;

    private PopupDialogSystemMessage.PopupButton[] mGOButtonOther;

    /// <summary>
    /// Shared by all tabs; configure wires it to __no, and setButtonTextAndDelegate can also attach
    /// a caller's delegate to it.
    /// </summary>
    private GameObject mGOButtonClose;

    /// <summary>
    /// Body and title text objects, one per tab, indexed like the button arrays.
    /// </summary>
    private GameObject[] mGOBody;

    private GameObject[] mGOTitle;

    /// <summary>
    /// Set only by setTab; translate, setText, setButtonTextAndDelegate, the back properties and
    /// the click handlers all branch on it.
    /// </summary>
    private PopupDialogSystemMessage.eType mType;

    /// <summary>
    /// Stores the delegate given to setButtonTextAndDelegate when bForceDelegateForCloseButton is
    /// true; __androidPermissions runs it.
    /// </summary>
    private UnityAction mCallbackWhenAndroidPermissions;

    /// <summary>
    /// Maps each eType ordinal to the tab layout it uses; it has one entry per eType member (14).
    /// For example, E_RATE_REMINDER (5) gives E_REMINDER, and E_MERGE_CONFIRM (2) and
    /// E_ANDROID_PERMISSION (7) give E_CONFIRMATION_2_BUTTON.
    /// </summary>
    private readonly PopupDialogSystemMessage.eTab[] c_iTabByType = new PopupDialogSystemMessage.eTab[]
    {
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_2_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_2_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON,
        PopupDialogSystemMessage.eTab.E_REMINDER,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_2_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON,
        PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON
    };

    /// <summary>
    /// Queues the dialog on the system-messages UI layer and sets it to the layout and texts for
    /// _type. It returns the dialog object so the caller can still adjust the body text or attach
    /// button delegates.
    /// </summary>
    public static GameObject OpenDialogSystemMessage(PopupDialogSystemMessage.eType _type)
    {
        string _strType = "DialogSystemMessage";
        switch (_type)
        {
            case PopupDialogSystemMessage.eType.E_OOS:
                break;
            case PopupDialogSystemMessage.eType.E_SHOP_NOT_AVAILABLE:
                break;
            case PopupDialogSystemMessage.eType.E_MERGE_CONFIRM:
                break;
            case PopupDialogSystemMessage.eType.E_MERGE_LOCAL_CONFIRM:
                break;
            case PopupDialogSystemMessage.eType.E_MERGE_DIFFERENT_ACCOUNT_WITHOUT_PROGRESS:
                break;
            case PopupDialogSystemMessage.eType.E_RATE_REMINDER:
                break;
            case PopupDialogSystemMessage.eType.E_ACCOUNT_CONFLICT_AND_EXIT:
                break;
            case PopupDialogSystemMessage.eType.E_ANDROID_PERMISSION:
                break;
            case PopupDialogSystemMessage.eType.E_ANDROID_PERMISSION_EXIT:
                break;
            case PopupDialogSystemMessage.eType.E_PERFORM_AN_ACTION:
                break;
            case PopupDialogSystemMessage.eType.E_MAINTENANCE_MODE:
                break;
            case PopupDialogSystemMessage.eType.E_GAMECENTER_SETTINGS:
                break;
            case PopupDialogSystemMessage.eType.E_NEW_VERSION_NEEDED:
                break;
            case PopupDialogSystemMessage.eType.E_GAMECENTER_AUTH_FAILED:
                break;
        }

        // The queued object must have a PopupDialogSystemMessage component, because its setTab is
        // called straight away.
        GameObject popup = PopupManager.Instance.enqueue(_strType, _strType, string.Empty, UIManager.eUILayer.E_SYSTEM_MESSAGES_UI);
        popup.GetComponent<PopupDialogSystemMessage>().setTab(_type, false);

        // Only the new-version message also calls undo on the loading funnel after the dialog is
        // queued.
        if (_type == PopupDialogSystemMessage.eType.E_NEW_VERSION_NEEDED)
        {
            LoadingFunnelManager.Instance.undo();
        }

        return popup;
    }

    /// <summary>
    /// These overrides give the navigation bar an empty name and no items, and report the dialog as
    /// fully loaded as soon as it exists.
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

    public override bool IsFullyLoaded
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Only the merge confirmation tells the back manager to perform an action as its secondary
    /// back behaviour; every other type reports none.
    /// </summary>
    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get
        {
            PopupDialogSystemMessage.eType typeMessage = this.mType;
            if (typeMessage == PopupDialogSystemMessage.eType.E_MERGE_CONFIRM)
            {
                return ManagerBack.eBackSecondaryAction.E_PERFORM_AN_ACTION;
            }
            return ManagerBack.eBackSecondaryAction.E_NONE;
        }
    }

    /// <summary>
    /// For out-of-sync the back button runs the same handler as OK. For the shop and merge types
    /// and the account conflict it runs the same handler as no. E_RATE_REMINDER gets no callback.
    /// </summary>
    public override Action BackCallback
    {
        get
        {
            PopupDialogSystemMessage.eType typeMessage = this.mType;
            switch (typeMessage)
            {
                case PopupDialogSystemMessage.eType.E_OOS:
                    {
                        Action callback = new Action(this.__yes);
                        return callback;
                    }
                case PopupDialogSystemMessage.eType.E_SHOP_NOT_AVAILABLE:
                    {
                        Action callback = new Action(this.__no);
                        return callback;
                    }
                case PopupDialogSystemMessage.eType.E_MERGE_CONFIRM:
                    {
                        Action callback = new Action(this.__no);
                        return callback;
                    }
                case PopupDialogSystemMessage.eType.E_MERGE_LOCAL_CONFIRM:
                    {
                        Action callback = new Action(this.__no);
                        return callback;
                    }
                case PopupDialogSystemMessage.eType.E_MERGE_DIFFERENT_ACCOUNT_WITHOUT_PROGRESS:
                    {
                        Action callback = new Action(this.__no);
                        return callback;
                    }
                case PopupDialogSystemMessage.eType.E_RATE_REMINDER:
                    break;
                case PopupDialogSystemMessage.eType.E_ACCOUNT_CONFLICT_AND_EXIT:
                    {
                        Action callback = new Action(this.__no);
                        return callback;
                    }
                case PopupDialogSystemMessage.eType.E_ANDROID_PERMISSION:
                    {
                        this.__androidPermissions();
                        break;
                    }
                case PopupDialogSystemMessage.eType.E_ANDROID_PERMISSION_EXIT:
                    {
                        this.__androidPermissions();
                        break;
                    }
                case PopupDialogSystemMessage.eType.E_PERFORM_AN_ACTION:
                    {
                        this.__no();
                        break;
                    }
                case PopupDialogSystemMessage.eType.E_MAINTENANCE_MODE:
                    {
                        this.__no();
                        break;
                    }
                case PopupDialogSystemMessage.eType.E_GAMECENTER_SETTINGS:
                    {
                        this.__no();
                        break;
                    }
                case PopupDialogSystemMessage.eType.E_NEW_VERSION_NEEDED:
                    {
                        this.__no();
                        break;
                    }
                case PopupDialogSystemMessage.eType.E_GAMECENTER_AUTH_FAILED:
                    {
                        this.__no();
                        break;
                    }
                default:
                    return null;
            }
            return null;
        }
    }

    /// <summary>
    /// Runs the delegate stored by a forced setButtonTextAndDelegate call; if none was stored, it
    /// does nothing.
    /// </summary>
    private void __androidPermissions()
    {
        if (this.mCallbackWhenAndroidPermissions != null)
        {
            this.mCallbackWhenAndroidPermissions.Invoke();
        }
    }

    /// <summary>
    /// OK handler for every tab's OK button, chosen by mType. Only the merge types differ from
    /// __no: here a merge confirm accepts the merge and logs out, and a local merge confirm also
    /// closes the Merge popup. Types with no branch, such as the rate reminder and the two
    /// permission types, do nothing.
    /// </summary>
    private void __yes()
    {
        PopupDialogSystemMessage.eType typeMessage = this.mType;

        if (typeMessage == PopupDialogSystemMessage.eType.E_OOS)
        {
            // Resets the game flow without closing this dialog.
            ManagerGameFlow.getThis().reset();
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_SHOP_NOT_AVAILABLE)
        {
            this.close();
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_MERGE_CONFIRM)
        {
            this.close();
            // The ordering here is close, apply the merge with true, turn off ShowOOS, then log
            // out of the server.
            GameSessionManager.SharedInstance.MergeConfirmAfterPopup(true);
            PersistenceManager.Instance.ShowOOS = false;
            GameSessionManager.SharedInstance.LogOutFromServer(false);
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_MERGE_LOCAL_CONFIRM)
        {
            this.close();
            PopupManager.Instance.close("Merge");
            // The local variant closes the already open Merge popup as well and passes false to
            // the merge call; there is no logout.
            GameSessionManager.SharedInstance.MergeConfirmAfterPopup(false);
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_MERGE_DIFFERENT_ACCOUNT_WITHOUT_PROGRESS)
        {
            this.close();
            GameSessionManager.SharedInstance.ResetAnonymousPlatformUserID();
            PersistenceManager.Instance.ShowOOS = false;
            GameSessionManager.SharedInstance.LogOutFromServer(false);
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_ACCOUNT_CONFLICT_AND_EXIT)
        {
            TrackingStatesManager.TrackEndSessionEvent();
            TrackingStatesManager.TrackFirstSessionEnd();
            // Tracking events are sent before quitting, because code after Quit may not get to
            // run.
            Application.Quit();
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_PERFORM_AN_ACTION)
        {
            this.close();
            return;
        }
        // Maintenance mode does not close the dialog; it turns off ShowOOS and logs out of the
        // server.
        if (typeMessage == PopupDialogSystemMessage.eType.E_MAINTENANCE_MODE)
        {
            PersistenceManager.Instance.ShowOOS = false;
            GameSessionManager.SharedInstance.LogOutFromServer(false);
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_GAMECENTER_SETTINGS)
        {
            this.close();
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_NEW_VERSION_NEEDED)
        {
            // Loads the settings asset from Resources to get the bundle ID for the store page. If
            // the asset cannot be loaded, nothing opens, and in either case the dialog stays open.
            CaletySettings caletySettings = (CaletySettings)Resources.Load("CaletySettings");

            if (caletySettings != null)
            {
                DeviceUtilsManager.SharedInstance.OpenExternalURL("https://play.google.com/store/apps/details?id=" + caletySettings.GetBundleID());
            }
            return;
        }
        // Only the game-center-auth-failed type reaches the close below; any other unhandled type
        // returns here.
        if (typeMessage != PopupDialogSystemMessage.eType.E_GAMECENTER_AUTH_FAILED)
        {
            return;
        }
        this.close();
    }

    /// <summary>
    /// No/cancel handler, also bound to the close button in configure. For most types it does the
    /// same as __yes. The two merge confirmations differ: instead of applying the merge, they close
    /// this dialog and queue the Merge popup again on its two-accounts tab, filled with the local
    /// and online merge accounts.
    /// </summary>
    private void __no()
    {
        PopupDialogSystemMessage.eType typeMessage = this.mType;

        if (typeMessage == PopupDialogSystemMessage.eType.E_OOS)
        {
            ManagerGameFlow.getThis().reset();
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_SHOP_NOT_AVAILABLE)
        {
            this.close();
            return;
        }

        if (typeMessage == PopupDialogSystemMessage.eType.E_MERGE_CONFIRM)
        {
            this.close();
            // The Merge popup is queued again rather than reused, so this dialog only needs to
            // close itself first.
            GameObject mergePopup = PopupManager.Instance.enqueue("Merge", "Merge", string.Empty, UIManager.eUILayer.E_SYSTEM_MESSAGES_UI);
            PopupMerge merge = mergePopup.GetComponent<PopupMerge>();
            merge.setTab(PopupMerge.eTab.E_MERGE_2_ACCOUNTS);
            merge.setAccounts(GameSessionManager.SharedInstance.GetMergeLocalAccount(), GameSessionManager.SharedInstance.GetMergeOnlineAccount());
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_MERGE_LOCAL_CONFIRM)
        {
            this.close();
            GameObject mergePopup = PopupManager.Instance.enqueue("Merge", "Merge", string.Empty, UIManager.eUILayer.E_SYSTEM_MESSAGES_UI);
            PopupMerge merge = mergePopup.GetComponent<PopupMerge>();
            merge.setTab(PopupMerge.eTab.E_MERGE_2_ACCOUNTS);
            merge.setAccounts(GameSessionManager.SharedInstance.GetMergeLocalAccount(), GameSessionManager.SharedInstance.GetMergeOnlineAccount());
            return;
        }

        // Declining this merge does the same as accepting it: it resets the anonymous platform
        // user ID, turns off ShowOOS and logs out.
        if (typeMessage == PopupDialogSystemMessage.eType.E_MERGE_DIFFERENT_ACCOUNT_WITHOUT_PROGRESS)
        {
            this.close();
            GameSessionManager.SharedInstance.ResetAnonymousPlatformUserID();
            PersistenceManager.Instance.ShowOOS = false;
            GameSessionManager.SharedInstance.LogOutFromServer(false);
            return;
        }

        if (typeMessage == PopupDialogSystemMessage.eType.E_ACCOUNT_CONFLICT_AND_EXIT)
        {
            TrackingStatesManager.TrackEndSessionEvent();
            TrackingStatesManager.TrackFirstSessionEnd();
            Application.Quit();
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_PERFORM_AN_ACTION)
        {
            this.close();
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_MAINTENANCE_MODE)
        {
            PersistenceManager.Instance.ShowOOS = false;
            GameSessionManager.SharedInstance.LogOutFromServer(false);
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_GAMECENTER_SETTINGS)
        {
            this.close();
            return;
        }
        if (typeMessage == PopupDialogSystemMessage.eType.E_NEW_VERSION_NEEDED)
        {
            CaletySettings caletySettings = (CaletySettings)Resources.Load("CaletySettings");
            if (caletySettings != null)
            {
                DeviceUtilsManager.SharedInstance.OpenExternalURL("https://play.google.com/store/apps/details?id=" + caletySettings.GetBundleID());
            }
            return;
        }
        if (typeMessage != PopupDialogSystemMessage.eType.E_GAMECENTER_AUTH_FAILED)
        {
            return;
        }
        this.close();
    }

    private void __other()
    {
    }

    /// <summary>
    /// Hides or shows a tab through its CanvasGroup: alpha 0 or 1, plus input and raycast blocking.
    /// The object stays active, so each tab root needs a CanvasGroup component.
    /// </summary>
    private void __enabled(GameObject _go, bool _enabled)
    {
        CanvasGroup canvasGroup = _go.GetComponent<CanvasGroup>();
        canvasGroup.alpha = ((!_enabled) ? 0f : 1f);
        canvasGroup.interactable = _enabled;
        canvasGroup.blocksRaycasts = _enabled;
    }

    /// <summary>
    /// Hides all four tabs, then shows only the one that c_iTabByType gives for _tab. After that it
    /// stores the type and rewrites the texts through translate. If configure has not found all
    /// four tabs, the whole call is skipped and mType keeps its old value.
    /// </summary>
    public void setTab(PopupDialogSystemMessage.eType _tab, bool _force = false)
    {
        if (this.mGOConfirmation1ButtonTab != null && this.mGOConfirmation2ButtonTab != null && this.mGOCustomiserTab != null && this.mGOReminderTab != null)
        {
            this.__enabled(this.mGOConfirmation1ButtonTab, false);
            this.__enabled(this.mGOConfirmation2ButtonTab, false);
            this.__enabled(this.mGOCustomiserTab, false);
            this.__enabled(this.mGOReminderTab, false);

            switch (this.c_iTabByType[(int)_tab])
            {
                case PopupDialogSystemMessage.eTab.E_CONFIRMATION_1_BUTTON:
                    this.__enabled(this.mGOConfirmation1ButtonTab, true);
                    break;
                case PopupDialogSystemMessage.eTab.E_CONFIRMATION_2_BUTTON:
                    this.__enabled(this.mGOConfirmation2ButtonTab, true);
                    break;
                case PopupDialogSystemMessage.eTab.E_CUSTOMISER:
                    this.__enabled(this.mGOCustomiserTab, true);
                    break;
                case PopupDialogSystemMessage.eTab.E_REMINDER:
                    this.__enabled(this.mGOReminderTab, true);
                    break;
            }
            // mType has to be set before translate, because translate picks its texts and tab slot
            // from it.
            this.mType = _tab;
            this.translate();

        }
    }

    /// <summary>
    /// Writes into the body of the current mType's tab. Call it after setTab, because setTab's
    /// translate overwrites the body for most types. The permission types are the exception, since
    /// translate sets only their title.
    /// </summary>
    public void setText(string _strText)
    {
        int tabIndex = (int)this.c_iTabByType[(int)this.mType];

        if (this.mGOBody[tabIndex] != null)
        {
            this.mGOBody[tabIndex].GetComponent<Text>().text = _strText;
        }
    }

    /// <summary>
    /// Sets the label of one button on the current tab and, if a delegate is given, adds it as an
    /// extra click listener. The __yes/__no/__other listener from configure stays attached, so both
    /// run on click. Passing a null delegate changes only the label and the stored delegate; it
    /// registers nothing.
    /// </summary>
    public void setButtonTextAndDelegate(PopupDialogSystemMessage.ePopupButton _ePopupButton, string _strButtonText, UnityAction _pButtonDelegate = null, bool bForceDelegateForCloseButton = false)
    {
        int tabIndex = (int)this.c_iTabByType[(int)this.mType];
        PopupDialogSystemMessage.PopupButton popupButton = null;

        switch (_ePopupButton)
        {
            case PopupDialogSystemMessage.ePopupButton.E_BUTTON_POSITIVE:
                popupButton = this.mGOButtonYes[tabIndex];
                break;
            case PopupDialogSystemMessage.ePopupButton.E_BUTTON_NEGATIVE:
                popupButton = this.mGOButtonNo[tabIndex];
                break;
            case PopupDialogSystemMessage.ePopupButton.E_BUTTON_OTHER:
                popupButton = this.mGOButtonOther[tabIndex];
                break;
        }

        if (popupButton != null && popupButton.mGOButton != null)
        {
            popupButton.mGOButton.transform.Find("Text").GetComponent<Text>().text = _strButtonText;
            popupButton.mGODelegate = _pButtonDelegate;
            if (popupButton.mGODelegate != null)
            {
                // Removing before adding means a repeat call with the same delegate does not
                // register it twice.
                popupButton.mGOButton.GetComponent<Button>().onClick.RemoveListener(popupButton.mGODelegate);
                popupButton.mGOButton.GetComponent<Button>().onClick.AddListener(popupButton.mGODelegate);
                // When forced, the same delegate is also attached to the close button and stored
                // for __androidPermissions, so closing behaves like pressing this button.
                if (bForceDelegateForCloseButton)
                {
                    this.mGOButtonClose.GetComponent<Button>().onClick.RemoveListener(popupButton.mGODelegate);
                    this.mGOButtonClose.GetComponent<Button>().onClick.AddListener(popupButton.mGODelegate);
                    this.mCallbackWhenAndroidPermissions = popupButton.mGODelegate;
                }
            }
        }
    }

    /// <summary>
    /// Creates the per-tab arrays (four slots each, one per eTab member) with an empty PopupButton
    /// in every slot. It then scans all child transforms for the four tab roots and the close
    /// button, and finally wires each found button to its default handler. It must run before
    /// setTab does anything.
    /// </summary>
    public override void configure(string _params = "")
    {
        this.mGOButtonYes = null;
        this.mGOButtonNo = null;
        this.mGOButtonOther = null;
        this.mGOButtonYes = new PopupDialogSystemMessage.PopupButton[Enum.GetNames(typeof(PopupDialogSystemMessage.eTab)).Length];
        this.mGOButtonNo = new PopupDialogSystemMessage.PopupButton[Enum.GetNames(typeof(PopupDialogSystemMessage.eTab)).Length];
        this.mGOButtonOther = new PopupDialogSystemMessage.PopupButton[Enum.GetNames(typeof(PopupDialogSystemMessage.eTab)).Length];
        for (int j = 0; j < Enum.GetNames(typeof(PopupDialogSystemMessage.eTab)).Length; j++)
        {
            this.mGOButtonYes[j] = new PopupDialogSystemMessage.PopupButton();
            this.mGOButtonNo[j] = new PopupDialogSystemMessage.PopupButton();
            this.mGOButtonOther[j] = new PopupDialogSystemMessage.PopupButton();
        }
        this.mGOBody = new GameObject[Enum.GetNames(typeof(PopupDialogSystemMessage.eTab)).Length];
        this.mGOTitle = new GameObject[Enum.GetNames(typeof(PopupDialogSystemMessage.eTab)).Length];
        // The search covers the whole hierarchy by name, so the tab roots can sit at any depth. It
        // finds only active children, which __enabled keeps tabs as.
        Transform[] componentsInChildren = base.gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            Transform transform = componentsInChildren[i];
            if (transform.name == "TabConfirmation1Button")
            {
                this.mGOConfirmation1ButtonTab = transform.gameObject;

                // Each named child looked up under a tab (ButtonOk, Title, Body, and others) must
                // exist. Transform.Find returns null for a missing child, and reading gameObject
                // from it then fails.
                mGOButtonYes[0].mGOButton = mGOConfirmation1ButtonTab.transform.Find("ButtonOk").gameObject;
                mGOTitle[0] = mGOConfirmation1ButtonTab.transform.Find("Title").gameObject;
                mGOBody[0] = mGOConfirmation1ButtonTab.transform.Find("Body").gameObject;
            }
            else if (transform.name == "TabConfirmation2Button")
            {
                this.mGOConfirmation2ButtonTab = transform.gameObject;

                mGOButtonYes[1].mGOButton = mGOConfirmation2ButtonTab.transform.Find("ButtonOk").gameObject;
                mGOButtonNo[1].mGOButton = mGOConfirmation2ButtonTab.transform.Find("ButtonCancel").gameObject;
                mGOTitle[1] = mGOConfirmation2ButtonTab.transform.Find("Title").gameObject;
                mGOBody[1] = mGOConfirmation2ButtonTab.transform.Find("Body").gameObject;
            }
            else if (transform.name == "TabCustomizer")
            {
                this.mGOCustomiserTab = transform.gameObject;

                mGOButtonYes[2].mGOButton = mGOCustomiserTab.transform.Find("ButtonOk").gameObject;
                mGOTitle[2] = mGOCustomiserTab.transform.Find("Title").gameObject;
                mGOBody[2] = mGOCustomiserTab.transform.Find("Body").gameObject;
            }
            else if (transform.name == "TabReminder")
            {
                this.mGOReminderTab = transform.gameObject;

                mGOButtonYes[3].mGOButton = mGOReminderTab.transform.Find("ButtonOk").gameObject;
                mGOButtonNo[3].mGOButton = mGOReminderTab.transform.Find("ButtonNo").gameObject;
                // Only the reminder tab has a third button (ButtonLater), which is wired to
                // __other below.
                mGOButtonOther[3].mGOButton = mGOReminderTab.transform.Find("ButtonLater").gameObject;
                mGOTitle[3] = mGOReminderTab.transform.Find("Title").gameObject;
                mGOBody[3] = mGOReminderTab.transform.Find("Body").gameObject;
            }
            else if (transform.name == "ButtonClose")
            {
                mGOButtonClose = transform.gameObject;
                // Equal delegates on the same instance and method match, so the remove-then-add
                // keeps a repeated configure call from stacking a second __no listener.
                mGOButtonClose.GetComponent<Button>().onClick.RemoveListener(new UnityAction(this.__no));
                mGOButtonClose.GetComponent<Button>().onClick.AddListener(new UnityAction(this.__no));
            }
        }

        // Slots whose tab had no such button keep a null mGOButton and are skipped, so only
        // existing buttons get listeners.
        for (int tabKey = 0; tabKey < Enum.GetNames(typeof(PopupDialogSystemMessage.eTab)).Length; tabKey++)
        {
            if (mGOButtonYes[tabKey] != null && mGOButtonYes[tabKey].mGOButton != null)
            {
                mGOButtonYes[tabKey].mGOButton.GetComponent<Button>().onClick.RemoveListener(new UnityAction(this.__yes));
                mGOButtonYes[tabKey].mGOButton.GetComponent<Button>().onClick.AddListener(new UnityAction(this.__yes));
            }

            if (mGOButtonNo[tabKey] != null && mGOButtonNo[tabKey].mGOButton != null)
            {
                mGOButtonNo[tabKey].mGOButton.GetComponent<Button>().onClick.RemoveListener(new UnityAction(this.__no));
                mGOButtonNo[tabKey].mGOButton.GetComponent<Button>().onClick.AddListener(new UnityAction(this.__no));
            }

            if (mGOButtonOther[tabKey] != null && mGOButtonOther[tabKey].mGOButton != null)
            {
                mGOButtonOther[tabKey].mGOButton.GetComponent<Button>().onClick.RemoveListener(new UnityAction(this.__other));
                mGOButtonOther[tabKey].mGOButton.GetComponent<Button>().onClick.AddListener(new UnityAction(this.__other));
            }
        }
    }

    public override void update() { }

    public override void forceClose() { }

    /// <summary>
    /// Fills the current tab's title, body and button labels with localized texts for mType. It is
    /// called from setTab. E_RATE_REMINDER has no case of its own and falls to the default branch,
    /// so it shows the TID_OOS texts.
    /// </summary>
    public override void translate()
    {
        // The tab slot comes from the type through the same table setTab used. For example,
        // E_MERGE_CONFIRM uses slot 1, the two-button tab.
        int tabKey = (int)this.c_iTabByType[(int)this.mType];
        switch (this.mType)
        {
            case PopupDialogSystemMessage.eType.E_OOS:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_OOS_BODY", string.Empty, string.Empty, string.Empty);
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_OOS_TITLE", string.Empty, string.Empty, string.Empty);
                }
                if (mGOButtonYes[tabKey] != null)
                {
                    mGOButtonYes[tabKey].mGOButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_YES", string.Empty, string.Empty, string.Empty);
                }
            }
            break;

            case PopupDialogSystemMessage.eType.E_SHOP_NOT_AVAILABLE:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SHOP_NOT_AVAILABLE_BODY", string.Empty, string.Empty, string.Empty);
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_SHOP_NOT_AVAILABLE_TITLE", string.Empty, string.Empty, string.Empty);
                }
                if (mGOButtonYes[tabKey] != null)
                {
                    mGOButtonYes[tabKey].mGOButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_YES", string.Empty, string.Empty, string.Empty);
                }
            }
            break;

            case PopupDialogSystemMessage.eType.E_MERGE_CONFIRM:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_CONFIRM_TEXT", string.Empty, string.Empty, string.Empty);

                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_TITLE", string.Empty, string.Empty, string.Empty);
                }
                if (mGOButtonYes[tabKey] != null)
                {
                    mGOButtonYes[tabKey].mGOButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_CONFIRM_BUTTON_OK", string.Empty, string.Empty, string.Empty);
                }
                if (mGOButtonNo[tabKey] != null)
                {
                    mGOButtonNo[tabKey].mGOButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_CONFIRM_BUTTON_CANCEL", string.Empty, string.Empty, string.Empty);
                }
            }
            break;

            case PopupDialogSystemMessage.eType.E_MERGE_LOCAL_CONFIRM:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    // The second argument to get is passed as a parameter for the translated text;
                    // the other cases pass empty strings there.
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_LOCAL_CONFIRM_TEXT", "GooglePlay", string.Empty, string.Empty);
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_LOCAL_TITLE", string.Empty, string.Empty, string.Empty);
                }
                if (mGOButtonYes[tabKey] != null)
                {
                    mGOButtonYes[tabKey].mGOButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_CONFIRM_BUTTON_OK", string.Empty, string.Empty, string.Empty);
                }
                if (mGOButtonNo[tabKey] != null)
                {
                    mGOButtonNo[tabKey].mGOButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_CONFIRM_BUTTON_CANCEL", string.Empty, string.Empty, string.Empty);
                }
            }
            break;

            case PopupDialogSystemMessage.eType.E_MERGE_DIFFERENT_ACCOUNT_WITHOUT_PROGRESS:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_DIFFERENT_ACCOUNT_WITHOUT_PROGRESS_TEXT", string.Empty, string.Empty, string.Empty);
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MERGE_TITLE", string.Empty, string.Empty, string.Empty);
                }
                if (mGOButtonYes[tabKey] != null)
                {
                    mGOButtonYes[tabKey].mGOButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_YES", string.Empty, string.Empty, string.Empty);
                }
            }
            break;

            case PopupDialogSystemMessage.eType.E_ACCOUNT_CONFLICT_AND_EXIT:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_SAME_ACCOUNT_CONFLICT_TEXT", string.Empty, string.Empty, string.Empty);
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_SAME_ACCOUNT_CONFLICT_TITLE", string.Empty, string.Empty, string.Empty);
                }
                if (mGOButtonYes[tabKey] != null)
                {
                    mGOButtonYes[tabKey].mGOButton.transform.Find("Text").GetComponent<Text>().text = TranslationsManager.Instance.get("TID_YES", string.Empty, string.Empty, string.Empty);
                }
            }
            break;

            // Both permission types share a title and leave the body unchanged, so a caller sets
            // it with setText.
            case PopupDialogSystemMessage.eType.E_ANDROID_PERMISSION:
            case PopupDialogSystemMessage.eType.E_ANDROID_PERMISSION_EXIT:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_ANDROID_PERMISSION_TITLE", string.Empty, string.Empty, string.Empty);
                }
            }
            break;

            // The following types change only the title and body; their button labels keep
            // whatever the prefab or an earlier call left there.
            case PopupDialogSystemMessage.eType.E_PERFORM_AN_ACTION:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_PERFORM_AN_ACTION", string.Empty, string.Empty, string.Empty);
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_PERFORM_AN_ACTION_DESC", string.Empty, string.Empty, string.Empty);
                }
            }
            break;
                                
            case PopupDialogSystemMessage.eType.E_MAINTENANCE_MODE:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MAINTENANCE_MODE", string.Empty, string.Empty, string.Empty);
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_MAINTENANCE_MODE_DESC", string.Empty, string.Empty, string.Empty);
                }
            }
            break;

            case PopupDialogSystemMessage.eType.E_GAMECENTER_SETTINGS:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_NATIVE_POPUP_GAMECENTER_SETTINGS", string.Empty, string.Empty, string.Empty);
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_NATIVE_POPUP_GAMECENTER_SETTINGS_DESC", string.Empty, string.Empty, string.Empty);
                }
            }
            break;
                            
            case PopupDialogSystemMessage.eType.E_NEW_VERSION_NEEDED:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_NEW_VERSION_NEEDED", string.Empty, string.Empty, string.Empty);
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_POPUP_NEW_VERSION_NEEDED_DESC", string.Empty, string.Empty, string.Empty);
                }
            }
            break;
            
            case PopupDialogSystemMessage.eType.E_GAMECENTER_AUTH_FAILED:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_NATIVE_POPUP_GAMECENTER_AUTH_FAILED", string.Empty, string.Empty, string.Empty);
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_NATIVE_POPUP_GAMECENTER_AUTH_FAILED_DESC", "GooglePlay", string.Empty, string.Empty);
                }
            }
            break;

            default:
            {
                if (mGOTitle != null && mGOBody != null)
                {
                    mGOBody[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_OOS_BODY", string.Empty, string.Empty, string.Empty);
                    mGOTitle[tabKey].GetComponent<Text>().text = TranslationsManager.Instance.get("TID_OOS_TITLE", string.Empty, string.Empty, string.Empty);
                }
            }
            break;
        }

    }

    /// <summary>
    /// Holds one button slot: the button object found in configure and the extra delegate last
    /// given by setButtonTextAndDelegate.
    /// </summary>
    private class PopupButton
    {
        public GameObject mGOButton;

        /// <summary>
        /// Kept so the same delegate instance can be removed from and re-added to the click event.
        /// </summary>
        public UnityAction mGODelegate;

        public PopupButton()
        {
            this.mGOButton = null;
            this.mGODelegate = null;
        }
    }
}
