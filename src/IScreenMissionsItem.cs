/*
 * Base behaviour for one mission row. It holds the mission and protected references to the row's
 * name, loot and tooltip objects. __info switches the game flow to the mission-detail state with
 * the mission's sku, and translate copies the mission text into the name label.
 */
using UnityEngine;

public class IScreenMissionsItem : MonoBehaviour
{
    protected GameObject mGOName;
    protected string mNameTID;
    protected IMission mMission;
    protected GameObject mGOLoot;
    protected GameObject mGOTooltipAnchor;

    public IMission Mission
    {
        get
        {
            return mMission;
        }
    }

    public void __info()
    {
        ManagerGameFlow.getThis().changeState
        (
            ManagerGameFlow.eGameState.E_MISSION_DETAIL , null , mMission.Sku
        );
    }

    /// <summary>
    /// Hides or shows an object through a CanvasGroup, which it adds if missing, by setting alpha,
    /// interaction and raycast blocking together. The object stays active the whole time.
    /// </summary>
    protected void __enableGO(GameObject _tab, bool _enabled)
    {
        if (_tab != null)
        {
            CanvasGroup wCG = _tab.GetComponent<CanvasGroup>();
            if (wCG == null)
            {
                wCG = _tab.AddComponent<CanvasGroup>();
            }
            wCG.alpha = (_enabled ? 1f : 0f);
            wCG.interactable = _enabled;
            wCG.blocksRaycasts = _enabled;
        }
    }

    public void translate()
    {
        if (mGOName != null && mMission != null)
        {
            mGOName.GetComponent<UnityEngine.UI.Text>().text = mMission.Text;
            if( mGOName.GetComponent<TextModifier>() != null )
            {
                mGOName.GetComponent<TextModifier>().update();
            }
        }
    }
}
