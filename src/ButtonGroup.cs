using System;using System.Collections.Generic;using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class used for having player selecting one option at a time in a group of UI buttons.
/// It automatically completes some fields in the provided Button UI object and triggers
/// the callback passed as parameter in its constructor when the button has been pressed.
/// </summary>
public class ButtonGroup
{
    private readonly Color BUTTON_ACTIVE_COLOR = new Color(65.0f / 255.0f, 55.0f / 255.0f, 36.0f / 255.0f);
    
    List<GameObject>    mGOButtons;
    Action<int, bool>   mCallbackWhenClicked;
    string mPath;

    /// <summary>
    /// Init the ButtonGroup object using the designated callback.
    /// </summary>
    /// <param name="_callbackWhenClicked">Callback to call when a button is pressed.</param>
    /// <param name="_parent">Parent gameObject to locate the gamObject of the buttons.</param>
    /// <param name="_path">Path to change the desing of the buttons.</param>
    public ButtonGroup(Action<int, bool> _callbackWhenClicked, GameObject _parent, string _path = "")
    {
        // With a null parent nothing is configured and every later call does nothing, since
        // mGOButtons stays null.
        if (_parent != null)
        {
            mPath = _path;

            //check all the children for button components
            Transform[] childs = _parent.GetComponentsInChildren<Transform>();
            List<GameObject> buttons = new List<GameObject>();

            for (int i = 0; i < childs.Length; ++i)
            {
                if (childs[i] != null && childs[i].GetComponent<Button>() != null)
                {
                    if (childs[i].GetComponent<Image>() != null)
                    {
                        buttons.Add(childs[i].gameObject);
                    }
                }
            }

            __configure(_callbackWhenClicked, buttons);
        }
    }
    
    /// <summary>
    /// Indexes outside the group, or a group built without a callback or buttons, are ignored
    /// without effect.
    /// </summary>
    void __clicked(int _idx)
    {
        if (mCallbackWhenClicked != null && mGOButtons != null &&
            _idx >= 0 && _idx < mGOButtons.Count)
        {
            //reset all the buttons
            foreach (GameObject gb in mGOButtons)
            {
                if (gb != null)
                {
                    gb.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Regular/gold-in-up");
                    UIUtils.enableButton(gb, false, mPath);
                }
            }

            mGOButtons[_idx].GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Regular/gold-up");
            UIUtils.enableButton(mGOButtons[_idx], true, mPath);
            // The second argument is always false here, for both real clicks and forceClick.
            mCallbackWhenClicked(_idx, false);
        }
    }

    #region external interface

    /// <summary>
    /// Force a click to the button as it was pressed (with the previous functionality).
    /// Changes the buttons to its new design and invokes the callback as if click event has triggered.
    /// </summary>
    /// <param name="_idx">Index of the button from left to right, since 0 to N</param>
    public void forceClick(int _idx)
    {
        __clicked(_idx);
    }

    /// <summary>
    /// Set the button to enable/disable.
    /// </summary>
    /// <param name="_idx">Index of the button from left to right, since 0 to N</param>
    public void setEnabled(int _idx, bool _enabled)
    {
        if (mGOButtons != null && _idx >= 0 && _idx < mGOButtons.Count)
        {
            mGOButtons[_idx].GetComponent<Button>().interactable = _enabled;
        }
    }

    #endregion

    #region private methods

    void __configureButton(GameObject _button, int _idx)
    {
        // The index is passed in as a parameter, so each listener keeps its own value rather than
        // sharing the loop variable.
        _button.GetComponent<Button>().onClick.AddListener(() => { __clicked(_idx); });
        mGOButtons.Add(_button);
    }
    
    /// <summary>
    /// A null callback or an empty button list leaves the group unconfigured and adds no listeners.
    /// </summary>
    void __configure(Action<int, bool> _callbackWhenClicked, List<GameObject> _buttons)
    {
        if (_callbackWhenClicked != null && _buttons != null && _buttons.Count > 0)
        {
            mGOButtons = new List<GameObject>();
            mCallbackWhenClicked = _callbackWhenClicked;
            
            for (int i = 0; i < _buttons.Count; ++i)
            {
                __configureButton(_buttons[i], i);
            }

            //by default the first button is the active one
            __clicked(0);
        }
    }

    #endregion
}
