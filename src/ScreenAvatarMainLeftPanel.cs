/*
 * Fills the avatar summary side: a vertical reward list, a level-progress bar and the current
 * level's title. configure builds everything and then calls translate, which can be called again
 * later to refresh the texts. IsFullyLoaded reports true before configure has run, then follows
 * the scroll list's Loaded flag.
 */
using UnityEngine;
using UnityEngine.UI;

// ----------------------------------------------
// Left panel.
public class ScreenAvatarMainLeftPanel : MonoBehaviour
{
    // Members.
    private UIScrollList mScrollList;
    private GameObject mGOUserName;
    private AvatarManager.TAvatarProgressionNode mCurrentLevel;

    // Getters.
    public bool IsFullyLoaded
    {
        get { return (mScrollList != null)?(mScrollList.Loaded):(true); }
    }

    // Configure
    public void configure()
    {
        // Create scroll list.
        mScrollList = new UIScrollList(ScrollBox.eScrollType.E_VERTICAL,
                                       gameObject,
                                       false,
                                       false,
                                       false,
                                       string.Empty,
                                       "Reward",
                                       new UIScrollListFilterClass[] 
                                       {
                                            UIScrollListFilterClass.idAvatarRewardItems(false)
                                       });

        // Cache objects.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform pTransform in lTransforms)
        {
            if (pTransform.name == "Foreground")
            {                
                // At max level the bar is shown full and mCurrentLevel stays null, so translate
                // leaves the UserName text unchanged.
                if (AvatarManager.Instance.Level == AvatarManager.Instance.MaxLevel)
                {
                    pTransform.gameObject.GetComponent<Image>().fillAmount = 1.0f;
                }
                else
                {
                    // Get XP.
                    AvatarManager.TAvatarProgressionNode nextLevel = AvatarManager.Instance.getLevel(AvatarManager.Instance.Level + 1);
                    mCurrentLevel = AvatarManager.Instance.getLevel(AvatarManager.Instance.Level);

                    // Calculate delta.
                    if (nextLevel != null && mCurrentLevel != null)
                    {
                        // This is progress within the current level. Example: with the current
                        // level at 100 XP, the next at 300 and the player at 150, fill is
                        // (150-100)/(300-100) = 0.25.
                        float _totalXP = nextLevel.XPNeeded - mCurrentLevel.XPNeeded;
                        float _currentXP = AvatarManager.Instance.XP - mCurrentLevel.XPNeeded;
                        pTransform.gameObject.GetComponent<Image>().fillAmount = (_currentXP / _totalXP);
                    }
                }
            }
            else if (pTransform.name == "UserName")
            {
                // Cached so translate can refill it later without walking the children again.
                mGOUserName = pTransform.gameObject;
            }
        }

        // Translate.
        translate();
    }

    // Translate.
    public void translate()
    {
        // Scroll list.
        if (mScrollList != null)
            mScrollList.translate();

        // User name.
        if (mCurrentLevel != null && mGOUserName != null)
        {
            // The text comes from the current level's TID, passed through the translations
            // manager.
            mGOUserName.GetComponent<Text>().text = TranslationsManager.Instance.get(mCurrentLevel.TID);
        }
    }
}
