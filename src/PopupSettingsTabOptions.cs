/*
 * Options tab of the settings popup, built as a vertical scroll list whose contents depend on
 * whether the player is in battle. The filter is given resetSetttingsCallback so that it can ask
 * the tab to rebuild itself, and reconfigure lets one changed item refresh all the others.
 */
using UnityEngine;

public class PopupSettingsTabOptions : MonoBehaviour
{
	private UIScrollList mScrollList;
	
	private bool mIsiOS;
	private bool mIsAndroid;
	/// <summary>
	/// Kept so that a rebuild uses the same in-battle setting as the first build.
	/// </summary>
	private bool mInBattle;
	
	private void __enableButton(GameObject _button, bool _enabled)
	{
		if(_button != null && _button.GetComponent<CanvasGroup>() != null)
		{
			CanvasGroup t = _button.GetComponent<CanvasGroup>();
			t.alpha = _enabled ? 1f : 0f;
			t.interactable = t.blocksRaycasts = _enabled;
		}
	}
	
	public bool IsFullyLoaded { get { return mScrollList != null ? mScrollList.Loaded : true; } }

	public void configure(bool _inBattle)
	{	
		mIsAndroid = true;
		mInBattle = _inBattle;
		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, gameObject, false, false, false, string.Empty, 
			"Box", true, new UIScrollListFilterClass[1]{UIScrollListFilterClass.idSettings(false,_inBattle,resetSetttingsCallback)});
	}

    /// <summary>
    /// Runs configure on each list item that has an IPopupSettingsItem, except the one that caused
    /// the change, so the other rows pick up the new value.
    /// </summary>
    public void reconfigure(GameObject _changer)
    {
        if (mScrollList != null)
        {
            for (int i = 0; i < mScrollList.Count; i++)
            {
                GameObject  _GO = mScrollList.getAt(i);

                if (_GO != _changer && _GO != null && _GO.GetComponent<IPopupSettingsItem>() != null)
                {
                    _GO.GetComponent<IPopupSettingsItem>().configure();
                }
            }            
        }
    }

	public void translate()
	{
		if(mScrollList != null)
			mScrollList.translate();
	}
	
	public void resetSetttingsCallback()
	{
		// Cleans the list and builds it again with the stored in-battle flag.
		mScrollList.clean();
		configure(mInBattle);
	}
}
