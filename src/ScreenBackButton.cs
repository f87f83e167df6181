/*
 * Back button variant for screens: on setup it finds its CloseImage and CloseText children,
 * applies the back-arrow sprite and the translated back label, and dims both to 0.8 alpha each
 * frame while the primary mouse button is held over this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenBackButton : IBackButton {

    GameObject mGOCloseText;
    GameObject mGOCloseImage;


    #region IBackButton

    /// <summary>
    /// Called from the base Awake; it ends with setMode, which reapplies the sprite and text
    /// through __setMode and translate.
    /// </summary>
    protected override void __configure(){ 
        Transform[] _array = gameObject.GetComponentsInChildren <Transform>();

		foreach (Transform _t in _array)
		{
			if(_t.name == "CloseImage")
			{
				mGOCloseImage = _t.gameObject;
			}
			else if(_t.name == "CloseText")
			{
				mGOCloseText = _t.gameObject;
			}
		}
        setMode(mMode);
    }


    protected override void __setMode()
    {
        if (mGOCloseImage != null)
        {
            mGOCloseImage.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Assets/Buttons/Navigation/btn-navback-icon-arrow");
        }
    }

    /// <summary>
    /// The colour is recomputed every frame, so releasing the button or moving off it restores full
    /// opacity on the next frame.
    /// </summary>
    void Update()
    {
        Color _c = Color.white;
        _c.a = 1f;

        if (Input.GetMouseButton(0))
        {
            GameObject _go = UIUtils.getUnderMouseUIGO();

            if (_go != null && _go == this.gameObject && Input.GetMouseButton(0))
            {
                _c.a = 0.8f;
            }
        }

        if (mGOCloseImage != null)
        {
            mGOCloseImage.GetComponent<Image>().color = _c;
        }

        if (mGOCloseText != null)
        {
            mGOCloseText.GetComponent<Text>().color = _c;
        }
    }

    public override void translate()
    {
		if(mGOCloseText != null)
		{
			mGOCloseText.gameObject.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_BACK");
			
			if(mGOCloseText.gameObject.GetComponent<TextModifier>() != null)
				mGOCloseText.gameObject.GetComponent<TextModifier>().update();
		}
    }

    #endregion
}
