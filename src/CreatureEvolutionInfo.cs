/*
 * Creates an evolutions panel from a prefab on first use, places it beside this object, and feeds
 * it a creature's evolution SKUs. Count reports how many entries that panel holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreatureEvolutionInfo : MonoBehaviour
{
    private GameObject mGOEvolutions;

    /// <summary>
    /// Zero when the panel has not been created yet or has no Evolutions component.
    /// </summary>
    public int Count
    {
        get
        {
            return (mGOEvolutions != null && mGOEvolutions.GetComponent<Evolutions>() != null) ? mGOEvolutions.GetComponent<Evolutions>().Count : 0;
        }
    }

    /// <summary>
    /// The panel is created once, parented to this object's parent rather than to this object, and
    /// reused on later calls. Each call refreshes it with the evolution list for _sku and the
    /// callback.
    /// </summary>
    public void setup(System.Action<string> _callbackToSeeCreature, string _sku)
    {
        if (mGOEvolutions == null)
        {
            GameObject go = (GameObject)Resources.Load("UI/Prefabs/Screens & Popups/Evolutions");
            if (go != null)
            {
                mGOEvolutions = GameObject.Instantiate<GameObject>(go);
                mGOEvolutions.transform.SetParent(this.gameObject.transform.parent);
                mGOEvolutions.transform.localScale = Vector3.one;
                mGOEvolutions.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            }
        }

        if (mGOEvolutions != null)
        {
            List<string> evolutionsSkus = CreatureManager.Instance.findEvolutionSkus(_sku);
            mGOEvolutions.GetComponent<Evolutions>().setup(_sku, evolutionsSkus, _callbackToSeeCreature);
        }
    }
}
