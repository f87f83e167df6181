/*
 * One day's entry in a daily-reward list. configure keeps the state, day number, icon name and
 * amount, then adjusts named children: the check mark for completed days, the spirals for the
 * current day, the reward icon, the amount and a background coloured by state. It finally calls
 * translate to write the day label. clone copies another item by running configure with that
 * item's stored values.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupDailyRewardItem : IScrollBoxItem
{
    public enum eState
    {
        E_UNCOMPLETED,
        E_CURRENT,
        E_COMPLETED
    }

    // Private.....................................................
    private eState mState;
    private GameObject mGODay;
    private int mDay;
    private int mAmount;
    private string mIcon;

    /// <summary>
    /// Completed days get a mostly transparent black background.
    /// </summary>
    private readonly Color COMPLETED_COLOR = new Color(0.0f, 0.0f, 0.0f, 0.20784314f);
    private readonly Color CURRENT_COLOR = new Color(0.0f, 171.0f, 1.0f);
    private readonly Color UNCOMPLETED_COLOR = new Color(1.0f, 1.0f, 1.0f);

    // Public......................................................

    //! \brief Configure method.

    public void configure(eState _state, int _day, string _icon, int _amount)
    {
        mState = _state;
        mDay = _day;
        mIcon = _icon;
        mAmount = _amount;

        // Visibility is set through CanvasGroup alpha, so Check, both spirals and Amount each need
        // a CanvasGroup.
        Transform[] ts = this.GetComponentsInChildren<Transform>();

        foreach (Transform t in ts)
        {
            if (t.name == "Check")
            {
                if (mState == eState.E_COMPLETED)
                {
                    t.GetComponent<CanvasGroup>().alpha = 1.0f;
                }
                else
                {
                    t.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
            else if(t.name == "SpiralR" || t.name == "SpiralL")
            {
                if(mState == eState.E_CURRENT)
                {
                    t.GetComponent<CanvasGroup>().alpha = 1.0f;
                }
                else
                {
                    t.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
            else if(t.name == "Day")
            {
                mGODay = t.gameObject;
            }
            else if(t.name == "Icon")
            {
                // The icon string is a resource name appended to the reward-item folder path, so a
                // name not found there gives no texture.
                t.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Lists/Reward Item/" + mIcon);
            }
            else if(t.name == "Amount")
            {
                // A zero amount hides the label rather than showing "0"; any other value, negative
                // included, is printed.
                if (mAmount != 0)
                {
                    t.GetComponent<Text>().text = mAmount.ToString();
                    t.GetComponent<CanvasGroup>().alpha = 1.0f;
                }
                else
                {
                    t.GetComponent<CanvasGroup>().alpha = 0.0f;
                }
            }
            else if(t.name == "Background")
            {
                switch (mState)
                {
                    case eState.E_COMPLETED:
                    {
                        t.GetComponent<Image>().color = COMPLETED_COLOR;
                    }
                    break;
                    case eState.E_CURRENT:
                    {
                        t.GetComponent<Image>().color = CURRENT_COLOR;
                    }
                    break;
                    case eState.E_UNCOMPLETED:
                    {
                        t.GetComponent<Image>().color = UNCOMPLETED_COLOR;
                    }
                    break;
                }
            }
        }

        // Translate.
        translate();
    }

    //! \brief Clone.

    public override void clone(GameObject _go)
    {
        if (_go.GetComponent<PopupDailyRewardItem>() != null)
        {
            // Reads the other item's private fields, which is allowed because it is the same
            // class, and rebuilds this item's children from them. An object without this component
            // is ignored.
            configure(_go.GetComponent<PopupDailyRewardItem>().mState, _go.GetComponent<PopupDailyRewardItem>().mDay, _go.GetComponent<PopupDailyRewardItem>().mIcon, _go.GetComponent<PopupDailyRewardItem>().mAmount);
        }
    }

    //! \brief Translate.

    public override void translate()
    {
        // mGODay is only set when configure found a child named Day, so before that translate does
        // nothing.
        if (mGODay != null && mGODay.GetComponent<Text>() != null)
        {
            // For day 3 this gives the localised singular day word followed by " 3".
            mGODay.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_DAY_SINGULAR", string.Empty, string.Empty, string.Empty) + " " + mDay.ToString();
        }
    }
}
