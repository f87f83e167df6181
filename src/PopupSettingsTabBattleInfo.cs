/*
 * Battle-info tab that builds a vertical scroll list from the battle-info filter and records
 * clicks through a small state field. reset puts the state back to initializing, which the parent
 * popup does each time the tab is opened.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupSettingsTabBattleInfo : MonoBehaviour 
{
	private UIScrollList mScrollList;
    public bool IsFullyLoaded { get { return mScrollList != null ? mScrollList.Loaded : true; } }

	private eState mState;
	private enum eState
	{
		E_INITIALIZING = 0,
		E_SCROLLING,
		E_CLICKED
	}	
	
	private void __clicked(GameObject _go)
	{
		mState = eState.E_CLICKED;
	}

	/// <summary>
	/// Instantiates the buff prefab once per entry, fills it with that entry's title, description
	/// and icon, and parents it under _GOList. It then resets the local scale, rotation and
	/// position, so the prefab's own transform does not offset it inside the list.
	/// </summary>
	void __fillList(List<InGameIconsManager.TIconInfo> _buffs, GameObject _GOList)
	{
		// The prefab is loaded once and reused for every entry.
		GameObject popup = Resources.Load<GameObject>("UI/Popups/PopupSettingsBattleInfoBuff");
		foreach(InGameIconsManager.TIconInfo buff in _buffs)
		{
			GameObject item = GameObject.Instantiate<GameObject>(popup);
			item.GetComponent<PopupSettingsBattleInfoBuff>().configure(buff.TIDTitle,buff.TIDDesc,buff.Icon);
			item.transform.SetParent(_GOList.transform);	
			item.transform.localScale = Vector3.one;
			item.transform.localRotation = Quaternion.identity;	
			item.transform.localPosition = Vector3.zero;	
		}
	}
	
	public void configure()
	{		
		// The arguments match the other settings tabs; only the filter differs.
		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, gameObject, false, false, false, string.Empty, 
			"Box", true, new UIScrollListFilterClass[1]{UIScrollListFilterClass.idSettingsBattleInfo(false)});
		mScrollList.setCallbackClickElement(__clicked);	
		mScrollList.CalculateAlpha= false;		
	}

	public void reset()
	{
		mState = eState.E_INITIALIZING;
	}

	public void translate()
	{
		if(mScrollList != null)
			mScrollList.translate();
	}

	public void Update()
	{
		switch(mState)
		{
		case eState.E_INITIALIZING:
			break;
		case eState.E_SCROLLING:
			break;
		case eState.E_CLICKED:
			break;
		}
	}
}
