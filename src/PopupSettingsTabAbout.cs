/*
 * Credits tab that fills a vertical scroll list and starts an automatic scroll once every credit
 * cell is in place. A small state machine holds the current phase. Clicking an element stops the
 * effect, and reset lets the scroll start again.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSettingsTabAbout : MonoBehaviour
{
	private UIScrollList mScrollList;
	public bool IsFullyLoaded { get { return mScrollList != null ? mScrollList.Loaded : true; } }
	
	private VisualFXManager mFXs;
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
		// Clearing the effects stops the automatic scroll when the player taps.
		mFXs.clear();
	}


	public void configure()
	{	
		mFXs = new VisualFXManager();
		mScrollList = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, gameObject, false, false, false, string.Empty, 
			"Box", true, new UIScrollListFilterClass[1]{UIScrollListFilterClass.idSettingsAbout(false)});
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
	
	// Update is called once per frame
	public void Update()
	{		
		switch(mState)
		{
		case eState.E_INITIALIZING:
			// The scroll waits until the list holds exactly GameCreditsManager's cell count, so it
			// does not start on a half-built list.
			if (mScrollList != null && mScrollList.Count == GameCreditsManager.Instance.CountCells)
			{
				mState = eState.E_SCROLLING;
				if(mFXs != null)
				{
					mFXs.clear();
				}
				// This starts one scroll effect on the list's box. It runs only because Update
				// ticks mFXs every frame.
				mFXs.addScroll(mScrollList.Box.gameObject, 100f, 0f, IEaseFunction.eType.E_LINEAL, true, true);
			}
			break;
		case eState.E_SCROLLING:
			break;
		case eState.E_CLICKED:
			break;
		}
		if(mFXs != null)
		{
			mFXs.update();
		}
	}
}
