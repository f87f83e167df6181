/*
 * Scroll box entry that shows one log line: configure keeps the text for the Text property and
 * writes it into every child object named Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenDebugLog : IScrollBoxItem
{
    private string mText;
    

    #region Property

    public string Text
    {
        get
        {
            return mText;
        }
    }
    #endregion

    #region IScreen
    
    public void configure(string _text)
    {   
        mText = _text;
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform currTransform in transforms)
        {
            if(currTransform.name == "Text")
            {
                currTransform.GetComponent<Text>().text = _text;
            }
        }
    }

    public override void clone(GameObject _go)
    {
        
    }

    public override void translate()
    {   
        
    }

    #endregion
}
