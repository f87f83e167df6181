/*
 * Two-button toggle. configure finds the ButtonFirst and ButtonSecond children, selects the first,
 * and attaches click handlers. Clicking the unselected button flips mFirstActive, recolours both
 * buttons and runs that side's callback; clicking the selected button does nothing. translate sets
 * the button labels from the two translation IDs.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreaturesSwitch : MonoBehaviour
{
    private GameObject mGOButtonFirst;
    private GameObject mGOButtonSecond;
    private System.Action mCallbackFirstElement;
    private System.Action mCallbackSecondElement;
    private string mTIDFirst;
    private string mTIDSecond;
    /// <summary>
    /// True while the first button is selected. Both click handlers check it, so a callback fires
    /// only when the selection actually changes.
    /// </summary>
    private bool mFirstActive = true;

    private void __first()
    {
        if (!mFirstActive)
        {
            mFirstActive = true;
            __firstActive(mFirstActive);
            if (mCallbackFirstElement != null)
            {
                mCallbackFirstElement();
            }
        }
    }

    private void __second()
    {
        if (mFirstActive)
        {
            mFirstActive = false;
            __firstActive(mFirstActive);
            if (mCallbackSecondElement != null)
            {
                mCallbackSecondElement();
            }
        }
    }

    /// <summary>
    /// The selected button gets a white background and dark brown text; the other gets a dark grey
    /// background and light text. Both buttons must have been found before this runs, which
    /// configure checks.
    /// </summary>
    private void __firstActive(bool _active)
    {
        if (_active)
        {
            mGOButtonFirst.GetComponent<Image>().color = Color.white;
            mGOButtonFirst.GetComponentInChildren<Text>().color = new Color(95.0f / 255.0f, 78.0f / 255.0f, 69.0f / 255.0f, 1.0f);
            mGOButtonSecond.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
            mGOButtonSecond.GetComponentInChildren<Text>().color = new Color(1.1483871f, 1.1483871f, 1.1483871f, 1.0f);
        }
        else
        {
            mGOButtonSecond.GetComponent<Image>().color = Color.white;
            mGOButtonSecond.GetComponentInChildren<Text>().color = new Color(95.0f / 255.0f, 78.0f / 255.0f, 69.0f / 255.0f, 1.0f);
            mGOButtonFirst.GetComponent<Image>().color = new Color(0.2f, 0.2f, 0.2f, 1);
            mGOButtonFirst.GetComponentInChildren<Text>().color = new Color(1.1483871f, 1.1483871f, 1.1483871f, 1.0f);
        }
    }

    public void configure(System.Action _callbackFirstElement, System.Action _callbackSecondElement, string _TIDFirst, string _TIDSecond)
    {
        mCallbackFirstElement = _callbackFirstElement;
        mCallbackSecondElement = _callbackSecondElement;
        mTIDFirst = _TIDFirst;
        mTIDSecond = _TIDSecond;
        Transform[] children = this.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child.name == "ButtonFirst")
            {
                mGOButtonFirst = child.gameObject;
            }
            else if (child.name == "ButtonSecond")
            {
                mGOButtonSecond = child.gameObject;
            }
        }

        if (mGOButtonFirst != null && mGOButtonSecond != null)
        {
            // Each configure resets the toggle to the first button without going through __first,
            // so no callback fires for this reset.
            mFirstActive = true;
            __firstActive(mFirstActive);
            // Removing each handler before adding it stops a repeated configure from registering
            // the same handler twice.
            mGOButtonFirst.GetComponent<Button>().onClick.RemoveListener(__first);
            mGOButtonFirst.GetComponent<Button>().onClick.AddListener(__first);
            mGOButtonSecond.GetComponent<Button>().onClick.RemoveListener(__second);
            mGOButtonSecond.GetComponent<Button>().onClick.AddListener(__second);
            translate();
        }
    }

    /// <summary>
    /// Does nothing until configure has found both buttons.
    /// </summary>
    public void translate()
    {
        if (mGOButtonFirst != null && mGOButtonSecond != null)
        {
            mGOButtonFirst.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get(mTIDFirst);
            mGOButtonSecond.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get(mTIDSecond);
        }
    }
}
