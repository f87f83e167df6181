/*
 * Shared stats area of the compare screen. setCreatureSku and resetCreatureSku pass the _primary
 * flag to each stats panel to pick which of the two slots to fill or clear; the compare screen
 * passes false for the left creature and true for the right. configure instantiates the basic
 * stats panel under the "CreatureBasicMainStatsAnchor" child. Every use of the detailed panel is
 * null-checked, so calls on it do nothing while that field is unset.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenCharacterCompareCentralPanel : MonoBehaviour
{
    private GameObject mGOBasicStats = null;
    private GameObject mGODetailedMainStats = null;

    /// <summary>
    /// Each panel receives the sku with the rune-added increment type. A missing panel or component
    /// is skipped.
    /// </summary>
    public void setCreatureSku(string _creatureSku,bool _primary)
    {
        if (mGOBasicStats!= null && mGOBasicStats.GetComponent<CreatureStatsPanel>() != null)
        {
            mGOBasicStats.GetComponent<CreatureStatsPanel>().setValues(_creatureSku, _primary, IStatBarType.eIncrementType.E_RUNE_ADDED);
        }

        if (mGODetailedMainStats != null && mGODetailedMainStats.GetComponent<CreatureStatsPanel>()!= null)
        {
            mGODetailedMainStats.GetComponent<CreatureStatsPanel>().setValues(_creatureSku, _primary, IStatBarType.eIncrementType.E_RUNE_ADDED);
        }

    }
    /// <summary>
    /// Clears only the slot chosen by _primary, so the other creature's values stay shown.
    /// </summary>
    public void resetCreatureSku(bool _primary)
    {
        if (mGOBasicStats != null && mGOBasicStats.GetComponent<CreatureStatsPanel>() != null)
        {
            mGOBasicStats.GetComponent<CreatureStatsPanel>().reset(_primary);
        }

        if (mGODetailedMainStats != null && mGODetailedMainStats.GetComponent<CreatureStatsPanel>() != null)
        {
            mGODetailedMainStats.GetComponent<CreatureStatsPanel>().reset(_primary);
        }

    }

    /// <summary>
    /// Must run before setCreatureSku; until then both fields are null and the set and reset calls
    /// do nothing.
    /// </summary>
    public void configure()
    {


        Transform[] components = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < components.Length; i++)
        {
            if (components[i].name == "CreatureBasicMainStatsAnchor")
            {
                mGOBasicStats = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Panels/CreatureStatsPanel"));
                // All eight bars (life, attack, defense, speed, critical chance, critical damage,
                // accuracy, resistance) use the E_DOUBLE type. The false and -1 arguments are
                // passed as they stand.
                mGOBasicStats.GetComponent<CreatureStatsPanel>().setUp(false, -1, new IStatBarType[] { new StatBarTypeLife(IStatBarType.eStatBarType.E_DOUBLE),
                                                                                                       new StatBarTypeAttack(IStatBarType.eStatBarType.E_DOUBLE),
                                                                                                       new StatBarTypeDefense(IStatBarType.eStatBarType.E_DOUBLE),
                                                                                                       new StatBarTypeSpeed(IStatBarType.eStatBarType.E_DOUBLE),
                                                                                                       new StatBarTypeCriticalProbability(IStatBarType.eStatBarType.E_DOUBLE),
                                                                                                       new StatBarTypeCriticalDamage(IStatBarType.eStatBarType.E_DOUBLE),
                                                                                                       new StatBarTypeAccuracy(IStatBarType.eStatBarType.E_DOUBLE),
                                                                                                       new StatBarTypeResistance(IStatBarType.eStatBarType.E_DOUBLE)
                });
                // worldPositionStays false keeps the prefab's local layout relative to the anchor.
                mGOBasicStats.transform.SetParent(components[i],false);
            }
        }
    }

    /// <summary>
    /// Refreshes the text of whichever stats panels exist.
    /// </summary>
    public void translate()
    {
        if (mGODetailedMainStats != null && mGODetailedMainStats.GetComponent<CreatureStatsPanel>() != null)
        {
            mGODetailedMainStats.GetComponent<CreatureStatsPanel>().translate();
        }

        if (mGOBasicStats != null && mGOBasicStats.GetComponent<CreatureStatsPanel>() != null)
        {
            mGOBasicStats.GetComponent<CreatureStatsPanel>().translate();
        }
    }
}
