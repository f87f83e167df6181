/*
 * Drives an auto-battle toggle button. A click flips mEnabled, and both the click and the Enabled
 * setter write the state to PersistenceManager and TrackingStatesManager and swap the button
 * sprite. setText stores a label string, which translate copies to the "Text" child found in
 * Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ScreenUIAuto : MonoBehaviour
{
    private GameObject mGOAutoText;
    private string mText;

    private bool mEnabled;
    public bool Enabled
    {
        get { return mEnabled; }
        set
        {
            mEnabled = value;
            __setEnabled();
        }
    }

    /// <summary>
    /// If several descendants are named "Text", the last one visited is used.
    /// </summary>
    void Start()
    {
        gameObject.GetComponent<Button>().onClick.AddListener(toggle);

        // Fetch objects.
        Transform[] lObjectsToFind = gameObject.transform.GetComponentsInChildren<Transform>();
        foreach (Transform lObjectToFind in lObjectsToFind)
        {
            // Text.
            if (lObjectToFind.name == "Text")
            {
                mGOAutoText = lObjectToFind.gameObject;
            }
        }
    }

    void toggle()
    {
        mEnabled = !mEnabled;
        __setEnabled();
    }

    public void setText(string _text)
    {
        mText = _text;
        translate();
    }

    /// <summary>
    /// The sprite and persisted flags only change when this runs, so the button keeps its prefab
    /// sprite until Enabled is set or the button is clicked.
    /// </summary>
    void __setEnabled()
    {
        PersistenceManager.Instance.AutoButtonEnabled = mEnabled;
        TrackingStatesManager.Instance.AutoBattle = mEnabled;
        if (mEnabled)
        {
            gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Regular/btn-active");
        }
        else
        {
            gameObject.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Regular/brown-up");
        }
    }

    public void translate()
    {
        // If setText runs before Start has found the label, the text is only stored and shows
        // after a later translate call.
        if (mGOAutoText != null)
        {
            mGOAutoText.GetComponent<Text>().text = mText;
        }
    }
}
