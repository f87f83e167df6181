/*
 * Scroll box entry that works as a filter button: configure shows the filter name in the child
 * named Type and makes clicks on the child named Button report that name and its eType to the
 * given callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenDebugType : IScrollBoxItem
{
    #region Enumerators

    public enum eType
    {
        E_ALL = 0,
        E_LIFES,            // Life
        E_GENERAL,          // GENERAL
        E_CLOSE
    }
       #endregion

    private System.Action<string, eType> mCallbackWhenClick;

    #region IScreen

    #region Public functions
      
    public void configure(string _filter, eType _type, System.Action<string, eType> _callbackWhenClick)
    {
        mCallbackWhenClick = _callbackWhenClick;
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform currTransform in transforms)
        {
            if(currTransform.name == "Type")
            {
                currTransform.GetComponent<Text>().text = _filter;
            }
            else if(currTransform.name == "Button")
            {
                // The lambda captures this call's filter and type, so each entry reports its own
                // values; when the callback is null, filter does nothing on a click.
                currTransform.GetComponent<Button>().onClick.AddListener(() => filter(_filter, _type));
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

    #region Private functions

    private void filter(string _filter, eType _type)
    {   
        if(mCallbackWhenClick != null)
        {
            mCallbackWhenClick(_filter, _type);
        }
       
    }

    #endregion

    #endregion

}
