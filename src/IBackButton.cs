using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Back Button Base Class. 
/// Child classes MUST substitute the __configure(), __setMode() and translate() methods
/// </summary>
public abstract class IBackButton : MonoBehaviour
{	
    //Current parent is the one that must be closed
    protected Transform mCurrentParent;

    public enum eType
    {
        E_ARROW_BACK = 0,
        E_CLOSE_CROSS = 1,
        E_TO_SCHOOL = 2
    }

    protected eType mMode = eType.E_TO_SCHOOL;


    public Transform currentParent { set { mCurrentParent = value; } }


    #region to be replaced

    protected abstract void __configure();  //Handles the references setting from the prefab GameObject
    protected abstract void __setMode();    //Takes control of the visuals
    public abstract void translate();       //Sets the texts

    #endregion


    #region BackButton

    /// <summary>
    /// Every IScreen and IPopup from mCurrentParent up to the root gets back(), so nested screens
    /// and popups all close, not only the closest one.
    /// </summary>
    public void back()
    {
        //Close screens or popups recursively bottom-up until we reach the null parent of the root GameObject
        for (Transform _iter = mCurrentParent; _iter != null; _iter = _iter.parent)
        {
            if (_iter.GetComponent<IScreen>() != null)
                _iter.GetComponent<IScreen>().back();


            if (_iter.GetComponent<IPopup>() != null)
                _iter.GetComponent<IPopup>().back();
        }
    }

    #endregion


    #region MonoBehaviour
    void Awake()
    {
        //Adding the Back() method to the corresponding button on Awake()

        if (gameObject.GetComponent<Button>() != null)
        {
            // Remove before add so that back is never attached twice.
            gameObject.GetComponent<Button>().onClick.RemoveListener(back);
            gameObject.GetComponent<Button>().onClick.AddListener(back);
        }

        // __configure runs before mCurrentParent is set; Awake then resets it to this transform,
        // replacing any value set earlier.
        __configure();
        mCurrentParent = transform;
    }
    #endregion




    /// <summary>
    /// The mode is stored before __setMode and translate run, so overrides read the new value.
    /// </summary>
    public virtual void setMode(eType _type)
    {
        mMode = _type;
        __setMode();
        translate();
    }


}
