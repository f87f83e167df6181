/*
 * Backs the daily missions tab with a vertical scroll list filtered by
 * idAchievementsMissions(true). It also keeps a ReloadsIn label that Update rewrites every frame
 * with the manager's reload time. configure rebuilds the list on each call but looks the label up
 * only until it is found. removeElement, translate and IsFullyLoaded work as on the achievements
 * tab, against the daily filter.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenMissionsMissions : MonoBehaviour
{
    //
    // Members
    //
    UIScrollList mScrollList = null;
    /// <summary>
    /// Stays null, and Update does nothing, if no active ReloadsIn descendant exists when configure
    /// searches.
    /// </summary>
    GameObject mGOReloadsIn = null;

    //
    // Properties
    //
    public bool IsFullyLoaded
    {
        get
        {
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
            // Must match the filter id used in configure so the entry is recreated in this list.
            IUIScrollListFilterType scrollFilter = UIScrollListFilterClass.getUpFilter(UIScrollListFilterClass.idAchievementsMissions(true));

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
            mScrollList.clean();
        }

        // The search is skipped once the label is set, and stops at the first ReloadsIn found.
        if (mGOReloadsIn == null)
        {
            Transform[] children = gameObject.GetComponentsInChildren<Transform>();

            foreach (Transform t in children)
            {
                if (t.name == "ReloadsIn")
                {
                    mGOReloadsIn = t.gameObject;
                    break;
                }
            }
        }

        mScrollList = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL, gameObject, false, false, false, string.Empty, "Box", true,
                                       new UIScrollListFilterClass[] { UIScrollListFilterClass.idAchievementsMissions(true) });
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
                    // has.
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

    void Update()
    {
        if (mGOReloadsIn != null)
        {
            // Rewritten every frame so the countdown stays current while the tab exists.
            mGOReloadsIn.GetComponent<Text>().text = MissionsManager.Instance.getReloadTime();
        }
    }
}
