using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Creature stats panel class.
/// </summary>
public class CreatureStatsPanel : MonoBehaviour
{
    // Module members.
    private GameObject mGOBonus;
    /// <summary>
    /// Null until setUp finds a "ParentAnchor" child; every other method skips the bars while it is
    /// null.
    /// </summary>
    private List<GameObject> mBars;

    /// <summary>
    /// Calculates the y offset for all the bars.
    /// </summary>
    /// <returns>The y offset.</returns>
    private float __calculateYOffset()
    {
        // Sum of the current heights of the bars already placed, so zero before the first bar.
        float ret = 0f;
        if (mBars != null)
        {
            foreach( GameObject rBar in mBars )
            {
                ret += rBar.GetComponent<RectTransform>().rect.height;
            }
        }

        return ret;
    }

    /// <summary>
    /// Sets up the creature stat bars.
    /// </summary>
    /// <param name="_showBonus">Specifies whether or not to hide the bonus label.</param>
    /// <param name="_height">Specifies the height of the bars.</param>
    /// <param name="_types">Bar types to create.</param>
    public void setUp(bool _showBonus, float _height, params IStatBarType[] _types)
    {
        Transform[] rTransforms = this.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform rT in rTransforms)
        {
            if (rT.name == "ParentAnchor")
            {
                // A fresh list each call; bars from an earlier setUp stay under the anchor but are
                // no longer tracked.
                mBars = new List<GameObject>();
                int indexY = 0;
                foreach (IStatBarType rType in _types)
                {
                    GameObject rGO = StatBar.create(rType);
                    rGO.transform.SetParent(rT, false);
                    Vector3 rV = rGO.transform.localPosition;
                    // With a positive height each bar drops by index times height, e.g. index 2 at
                    // height 30 gives 60. Otherwise it drops by the summed height of the bars
                    // already added, which stacks bars of differing heights.
                    rV.y -= _height > 0f ? indexY * _height : __calculateYOffset();
                    rGO.transform.localPosition = rV;

                    // Added only after placement, so the summed offset excludes the bar being
                    // placed.
                    mBars.Add(rGO);
                    indexY++;
                }
            }
            else if (rT.name == "Bonus")
            {
                mGOBonus = rT.gameObject;
                if (!_showBonus)
                {
                    // Hidden by alpha only, so the bonus object stays found and is still
                    // configured in setValues.
                    mGOBonus.GetComponent<CanvasGroup>().alpha = 0f;
                }
            }
        }
    }

    /// <summary>
    /// Sets the stat bar values from the supplied creature sku.
    /// </summary>
    /// <param name="_sku">Creature sku of a creature in the user's account and runes panel.</param>
    /// <param name="_primary">Specifies whether the value is primary or not.  False if the stat has an incremental color range.</param>
    /// <param name="_incrementType">Increment type of the icon's text.</param>
    public void setValues( string _sku, bool _primary, IStatBarType.eIncrementType _incrementType )
    {
        if (mBars != null)
        {
            foreach (GameObject rGO in mBars)
            {
                if (rGO != null && rGO.GetComponent<StatBar>() != null)
                {
                    rGO.GetComponent<StatBar>().setValue(_primary, _sku, _incrementType);
                }

                // Runs once per bar, so the bonus is configured repeatedly with the same sku, and
                // never when there are no bars.
                if (mGOBonus != null)
                {
                    mGOBonus.GetComponent<RunesBonus>().configure(_sku);
                }
            }
        }
    }

    /// <summary>
    /// Sets the bar to its original magnitude (reset).
    /// </summary>
    /// <param name="_primary">Specifies the primary color state or the secondary color state.</param>
    public void reset( bool _primary )
    {
        if (mBars != null)
        {
            foreach (GameObject rGO in mBars)
            {
                if (rGO != null && rGO.GetComponent<StatBar>() != null)
                {
                    rGO.GetComponent<StatBar>().resetValue( _primary );
                }
            }
        }
    }

    /// <summary>
    /// Translate the titles of the stats.
    /// </summary>
    public void translate()
    {
        if (mBars != null)
        {
            foreach (GameObject rGO in mBars)
            {
                if (rGO != null && rGO.GetComponent<StatBar>() != null)
                {
                    rGO.GetComponent<StatBar>().translate();
                }
            }
        }
    }
}
