/*
 * Backs the achievements tab with a vertical scroll list filtered by
 * idAchievementsMissions(false). configure discards any previous list and builds a new one.
 * removeElement asks that filter to recreate a single entry in the list's box. translate and
 * FirstCollectButtonAchievement walk the list items and tell rows apart by their item component.
 */
using UnityEngine;

public class ScreenMissionsAchievements : MonoBehaviour
{
    //
    // Members
    //
    UIScrollList mScrollList = null;

    //
    // Properties
    //
    public GameObject FirstCollectButtonAchievement
    {
        get
        {
            if (mScrollList != null)
            {
                // Scans in list order and returns the collect button of the first row carrying
                // ScreenMissionsItemCompleted, or null when no row does.
                for (int i = 0; i < mScrollList.Count; i++)
                {
                    GameObject go = mScrollList.getAt(i);

                    if (go != null && go.GetComponent<ScreenMissionsItemCompleted>() != null)
                    {
                        return go.GetComponent<ScreenMissionsItemCompleted>().FirstCollectButton;
                    }
                }
            }

            return null;
        }
    }

    public bool IsFullyLoaded
    {
        get
        {
            // With no list yet this reports loaded; only an existing list that is still loading
            // gives false.
            return mScrollList != null ? mScrollList.Loaded : true;
        }
    }

    //
    // Methods
    //
    public void removeElement(GameObject _go)
    {
        if (mScrollList != null && mScrollList.Box != null)
        {
            // Uses the same filter id as configure, so the entry is rebuilt in the list it came
            // from. With no list, box or matching filter, the call does nothing.
            IUIScrollListFilterType scrollFilter = UIScrollListFilterClass.getUpFilter(UIScrollListFilterClass.idAchievementsMissions(false));

            if (scrollFilter != null)
            {
                scrollFilter.recreateElement(_go, mScrollList.Box);
            }
        }
    }

    public void configure()
    {
        if (mScrollList != null)
        {
            // The previous list is cleaned before a new one is built on the same object and "Box"
            // child.
            mScrollList.clean();
        }

        mScrollList = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, gameObject, false, false, false, string.Empty, "Box", true,
                                       new UIScrollListFilterClass[] { UIScrollListFilterClass.idAchievementsMissions(false) });
    }

    public void translate()
    {
        if (mScrollList != null)
        {
            for (int i = 0; i < mScrollList.Count; i++)
            {
                GameObject go = mScrollList.getAt(i);

                if (go != null)
                {
                    // Each row is translated through the first of the three item components it
                    // has, checked in this order.
                    if (go.GetComponent<ScreenMissionsItemCollected>() != null)
                    {
                        go.GetComponent<ScreenMissionsItemCollected>().translate();
                    }
                    else if (go.GetComponent<ScreenMissionsItemInProgress>() != null)
                    {
                        go.GetComponent<ScreenMissionsItemInProgress>().translate();
                    }
                    else if (go.GetComponent<ScreenMissionsItemCompleted>() != null)
                    {
                        go.GetComponent<ScreenMissionsItemCompleted>().translate();
                    }
                }
            }
        }
    }
}
