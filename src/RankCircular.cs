/*
 * Shows a circular rank badge by loading an image whose resource name ends with the rank number,
 * in an enabled or disabled variant. setUp stores the rank first; enable and disable reload the
 * matching variant, and with mRank still 0 they would request the rank0 image.
 */
using UnityEngine;

public class RankCircular : MonoBehaviour
{
    private int     mRank;
    //-----------------------------------------------
    public void disable()
    {
        UIUtils.loadRawImageKeepingHeightAR(gameObject, "UI/Assets/Lists/Creature Item/Rank circular/creature-item-disabled-rank" + mRank.ToString());
    }
    //-----------------------------------------------
    public void enable()
    {
        UIUtils.loadRawImageKeepingHeightAR(gameObject, "UI/Assets/Lists/Creature Item/Rank circular/creature-item-enabled-rank" + mRank.ToString());
    }
    //-----------------------------------------------
    public void setUp(int _rank)
    {
        mRank = _rank;
        UIUtils.loadRawImageKeepingHeightAR(gameObject, "UI/Assets/Lists/Creature Item/Rank circular/creature-item-enabled-rank" + mRank.ToString());
    }
}
