using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chat popup with general and guild tabs; subscribes to new messages on configure and unsubscribes
/// on close.
/// </summary>
public class PopupChat : IPopup
{
    public enum eMode
    {
        E_GUILDS,
        E_GENERAL
    }

    // Private.....................................................................
    private GameObject mGOGuildButton;
    private GameObject mGOGeneralButton;

    private GameObject mGOBox;
    private GameObject mGOChat;
    private GameObject mGOChatInputField;
    /// <summary>
    /// Starts on the general tab; configure() applies this through setMode.
    /// </summary>
    private eMode mMode = eMode.E_GENERAL;

    // Public......................................................................

    //! \brief NavBar returns the navigation bar.

    public override string NavBar
    {
        get { return string.Empty; }
    }

    //! \brief NavBarComponents returns the navigation bar components.

    public override INavBar.eItem[] NavBarComponents
    {
        get { return null; }
    }

    //! \brief BackCallback returns the back callback.

    public override System.Action BackCallback
    {
        get { return __closeChat; }
    }

    /*! \brief IsFullyLoaded returns true if all components have been configured, false otherwise. */

    public override bool IsFullyLoaded
    {
        get { return true; }
    }

    //! \brief BackSecondaryAction returns the second action when pressing the back button.

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    /*! \brief SetMode sets the mode. It will change depending on if user has clicked a button. */

    public void setMode(eMode _mode)
    {
        // Stores the mode before the switch so translate() picks the matching title.
        mMode = _mode;

        switch (mMode)
        {
            case eMode.E_GENERAL:
            {
                // Button management.
                if(mGOGeneralButton != null)
                {
                    mGOGeneralButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-active-up");
                }
                if (mGOGuildButton != null)
                {
                    mGOGuildButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-inactive-up");
                }
            }
            break;
            case eMode.E_GUILDS:
            {
                // Button management.
                if (mGOGeneralButton != null)
                {
                    mGOGeneralButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-inactive-up");
                }
                if (mGOGuildButton != null)
                {
                    mGOGuildButton.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/tab-active-up");
                }
            }
            break;
        }

        translate();
    }

    /*! \brief Sets the guild mode. */

    private void __setGuild()
    {
        setMode(eMode.E_GUILDS);
    }

    /*! \brief Sets the general mode. */

    private void __setGeneral()
    {
        setMode(eMode.E_GENERAL);
    }

    /*! \brief Callback for adding a chat message. */

    private void __addMessage()
    {
        AddMessage(ManagerChat.getThis().LastMessage);
    }

    /// <summary>
    /// Ignores calls before configure() has created the box and ignores a null message.
    /// </summary>
    public void AddMessage(ManagerChat.ChatEntry _message)
    {
        if (mGOBox != null && _message != null)
        {
            GameObject newChatItem = Object.Instantiate(__getPrefab("UI/Popups/PopupChat Items/PopupChatChatItem", true));

            // Every message is shown with the online indicator, whatever the sender's real status.
            newChatItem.GetComponent<PopupChatChatItem>().configure(ManagerFriends.eOnlineStatus.E_ONLINE, _message.mUser, _message.mText, _message.mTime, _message.mTranslateUser, _message.mTranslateText);

            mGOBox.GetComponent<ScrollBox>().add(newChatItem, true);
            // 1.0 scrolls to the end so the newest message stays visible.
            mGOBox.GetComponent<ScrollBox>().ScrollPosition = 1.0f;
        }
    }

    /*!
         * \brief ChatInput manages the chat input.
         *
         * \param _text Text.
         */

    private void chatInput(string _text)
    {
        // Check if the text is not empty
        if (_text.Length > 0)
        {
            // Clear chat input field.
            mGOChatInputField.GetComponent<InputField>().text = string.Empty;

            // Send message.
            ManagerChat.getThis().sendMessage(_text);
        }
    }

    //! \brief Configures popup.

    public override void configure(string _params = "")
    {
        // Create box for Scroll
        mGOBox = ScrollBox.create(false, false, true, this.gameObject, this.gameObject, "Scroll", ScrollBox.eScrollType.E_VERTICAL, false, 0);

        // Treat elements.
        Transform[] ts = this.gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform t in ts)
        {
            if (t.name == "ButtonTabGuild")
            {
                mGOGuildButton = t.gameObject;

                mGOGuildButton.GetComponent<Button>().onClick.AddListener(__setGuild);
            }
            else if (t.name == "ButtonTabGeneral")
            {
                mGOGeneralButton = t.gameObject;

                mGOGeneralButton.GetComponent<Button>().onClick.AddListener(__setGeneral);
            }
            else if (t.name == "InputField")
            {
                // Listeners are added without removing first, so configuring twice would send each
                // message twice.
                t.gameObject.GetComponent<InputField>().onEndEdit.AddListener(chatInput);
                t.gameObject.GetComponent<InputField>().characterLimit = GlobalConstants.INPUT_FIELD_CHARACTER_LIMIT_CHAT_TEXT;
                mGOChatInputField = t.gameObject;
            }
        }

        // Applies the initial tab sprites and title; the translate() after it repeats the title.
        setMode(mMode);

        translate();

        mGOChat = GameLoop.getThis().ChatManager;
        // Registered before createRoomMessageGOs, which may add the existing room messages as
        // items.
        mGOChat.GetComponent<ManagerChat>().addCallbackFroNewMessage(__addMessage);
        mGOChat.GetComponent<ManagerChat>().createRoomMessageGOs();
    }

    /* ! \brief Force close. */

    public override void forceClose()
    {
        __closeChat();
    }

    //! \brief Closes chat.

    private void __closeChat()
    {
        ManagerGameFlow thisManager = ManagerGameFlow.getThis();

        if (thisManager != null)
        {
            // Closing waits for the state change; the popup closes in __closeChatDone.
            thisManager.changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __closeChatDone);
        }

        // Unsubscribed right away, not on the close callback, so no message arrives while the
        // state changes.
        mGOChat.GetComponent<ManagerChat>().removeCallbackFroNewMessage(__addMessage);
    }

    //! \brief Callback for closing popup once main game flow has finished.

    private void __closeChatDone()
    {
        this.close();
    }

    //! \brief Updates the object.

    public override void update()
    {
    }

    //! \brief Translates popup.

    public override void translate()
    {
        // Title.
        switch (mMode)
        {
            case eMode.E_GENERAL:
            {
                __setTitleTID("TID_CHAT_GENERAL");

                break;
            }
            case eMode.E_GUILDS:
            {
                __setTitleTID("TID_CHAT_GUILD");

                break;
            }
        }

        // Translate chat items.
        if (mGOBox != null)
        {
            // Items without a PopupChatChatItem are skipped, so other prefabs can share the box.
            for (int i = 0; i < mGOBox.GetComponent<ScrollBox>().Count; i++)
            {
                GameObject goTemp = mGOBox.GetComponent<ScrollBox>().getAt(i);

                if (goTemp != null)
                {
                    if (goTemp.GetComponent<PopupChatChatItem>() != null)
                    {
                        goTemp.GetComponent<PopupChatChatItem>().translate();
                    }
                }
            }
        }
    }
}
