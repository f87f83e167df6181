/*
 * Jackpot item source that builds one spell card for each of a creature's spells that can be
 * skilled up. It loads the spell prefab asynchronously once per spell.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class JackpotFilterCreaturesSpellList : IJackpotFilter
{
    private List<int> mSpellIDs;
    private string mCreatureSku;

    private JackpotFilterCreaturesSpellList()
    {

    }

    /// <summary>
    /// mSpellIDs holds spell indices within the creature: if spells 0 and 2 of three can skill up,
    /// it holds [0, 2]. A null, empty or unknown sku leaves the list empty and mCreatureSku null.
    /// </summary>
    public JackpotFilterCreaturesSpellList(string _creatureSku)
    {
        this.mSpellIDs = new List<int>();
        if (_creatureSku != null && _creatureSku != string.Empty)
        {
            CreatureData data = CreatureManager.Instance.get(_creatureSku);
            if (data != null)
            {
                this.mCreatureSku = _creatureSku;
                for (int i = 0; (i < data.CountSpells); ++i)
                {
                    CreatureData.TCreatureSpell spell = data.getSpellAt(i);
                    if (spell != null && spell.CanSkillUp)
                    {
                        this.mSpellIDs.Add(i);
                    }
                }
            }
        }
        this.mObjects = new List<GameObject>();
    }

    public override bool DoneLoading
    {
        get
        {
            // Done once every collected index has a card; a load that returns no asset keeps this
            // false.
            return this.mSpellIDs != null && this.mObjects != null && this.mSpellIDs.Count == this.mObjects.Count;
        }
    }

    public override IEnumerator loadResources()
    {
        if (this.mSpellIDs != null)
        {
            for (int i = 0; (i < this.mSpellIDs.Count); ++i)
            {
                ResourceRequest resourceRequest = Resources.LoadAsync("UI/Prefabs/Screens & Popups/CreatureSpell");
                while (!resourceRequest.isDone)
                {
                    yield return 0;
                }
                if (resourceRequest.asset != null)
                {
                    GameObject go = (GameObject) GameObject.Instantiate(resourceRequest.asset);
                    go.GetComponent<ListCreatureSpell>().configure(this.mCreatureSku, this.mSpellIDs[i]);
                    // Jackpot multiplies rect heights by localScale.y for layout, sizing and
                    // wrapping, so this 1.3 scale makes the reel's rows larger to match.
                    go.transform.localScale = Vector3.one * 1.3f;
                    this.mObjects.Add(go);
                }
            }
        }
    }

    public override void selected(GameObject _go)
    {
        if (_go != null)
        {
            if (_go.GetComponent<ListCreatureSpell>() != null)
            {
                Debug.Log(_go.GetComponent<ListCreatureSpell>().SpellIdx);
            }
        }
    }

    public override GameObject clone(GameObject _go)
    {
        GameObject clone = GameObject.Instantiate(_go) as GameObject;
        // Configures the copy with the same creature and the source card's spell index.
        clone.GetComponent<ListCreatureSpell>().configure(this.mCreatureSku, _go.GetComponent<ListCreatureSpell>().SpellIdx);
        return clone;
    }
}
