/*
 * Shows the gift category of the inbox. configure finds the "Text" child as the empty-state label
 * and calls reload. reload rebuilds a vertical scroll list of gift letters and shows the label
 * only when the gift tray is empty.
 */
using UnityEngine;

public class PopupInboxGifts : MonoBehaviour
{
	GameObject mEmptyState = null;
	UIScrollList mScrollList = null;
	
	public void configure()
	{
		Transform[] components = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform component in components)
		{
			if ( component.name == "Text" )
			{
				mEmptyState = component.gameObject;
			}
		}

		reload();
	}

	/// <summary>
	/// The old list is cleaned before a new one is built, so repeated reloads do not stack lists.
	/// </summary>
	public void reload()
	{
		if (mScrollList != null)
		{
			mScrollList.clean();
		}

		InboxTray tray = InboxManager.Instance.getTray(InboxManager.eInboxCategory.E_GIFT);
		
		if (tray != null)
		{
			CanvasGroup cg = mEmptyState.GetComponent<CanvasGroup>();
			cg.alpha = tray.Count == 0 ? 1f : 0f;
			cg.interactable = tray.Count == 0;
			cg.blocksRaycasts = tray.Count == 0;
		}

		mScrollList = new UIScrollList( ScrollBox.eScrollType.E_VERTICAL, gameObject, false, false, false, string.Empty, "Box", new UIScrollListFilterClass[]{ UIScrollListFilterClass.idInbox( InboxManager.eInboxCategory.E_GIFT ) } );
	}
}
