/*
 * Builds one chat line for a scroll box. configure keeps the sender, text and translation flags,
 * sets the status dots and time on named child objects, and then calls translate, which rewrites
 * the coloured rich-text line from the kept fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupChatChatItem : IScrollBoxItem
{
    // Private.....................................................................
    private bool mTranslateName;
    private bool mTranslateText;
    private GameObject mGOName;
    private string mText;
    private string mName;

    //! \brief Constructor.

    public PopupChatChatItem(){}

    //! \brief Configure.

    public void configure(ManagerFriends.eOnlineStatus _onlineStatus, string _userName, string _text, string _time, bool _translateName, bool _translateText)
    {
        mTranslateName = _translateName;
        mTranslateText = _translateText;
        mText = _text;
        mName = _userName;

        // Children are matched by exact name, so a child missing from the prefab just leaves its
        // part unset.
        Transform[] ts = this.gameObject.GetComponentsInChildren<Transform>();

        foreach(Transform t in ts)
        {
            // Each status dot is hidden through CanvasGroup alpha when the other status applies; a
            // status other than online or offline hides neither.
            if(t.name == "PlayerStatusOnline")
            {
                if (_onlineStatus == ManagerFriends.eOnlineStatus.E_OFFLINE)
                {
                    t.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
            else if(t.name == "PlayerStatusOffline")
            {
                if (_onlineStatus == ManagerFriends.eOnlineStatus.E_ONLINE)
                {
                    t.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
            else if(t.name == "Time")
            {
                t.gameObject.GetComponent<Text>().text = _time;
            }
            else if(t.name == "Text")
            {
                // This is the only place mGOName is set, and translate writes to it, so translate
                // needs a prior configure that found a child named Text.
                mGOName = t.gameObject;

                t.gameObject.GetComponent<Text>().text = "<color=#ffffff>[" + _userName + "]</color> <color=#d5d5d5ff>" + _text + "</color>";
            }
        }

        translate();
    }

    //! \brief Clone.

    public override void clone(GameObject _go)
    {
    }

    //! \brief Translate.
    public override void translate()
    {
        string greetingTextTemp = mName;

        if (mTranslateName)
        {
            greetingTextTemp = TranslationsManager.Instance.get(greetingTextTemp, string.Empty, string.Empty, string.Empty);
        }

        string plasticTextTemp = mText;

        // Only the greeting key is localised as text. It gets the message count plus one as its
        // argument, e.g. "5" when CountMessages is 4.
        if (mTranslateText && mText == "TID_CHAT_GREETING")
        {
            plasticTextTemp = TranslationsManager.Instance.get(plasticTextTemp, (ManagerChat.getThis().CountMessages + 1).ToString(), string.Empty, string.Empty);
        }

        mGOName.gameObject.GetComponent<Text>().text = "<color=#ffffff>[" + greetingTextTemp + "]</color> <color=#d5d5d5ff>" + plasticTextTemp + "</color>";
    }
}
