/*
 * Jackpot item source that builds one vertical creature card per creature sku. It loads the card
 * prefab asynchronously and adds each card to mObjects as its load finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JackpotFilterCreatureList : IJackpotFilter
{
    private List<string> mCreatureSkus;

    private JackpotFilterCreatureList()
    {

    }
	/// <summary>
	/// A null argument list yields no skus, and DoneLoading is then true at once with no objects.
	/// </summary>
	public JackpotFilterCreatureList(params string[] _skus)
	{
        this.mCreatureSkus = new List<string>();
        if (_skus != null)
        {
	        foreach( string sku in _skus )
	        {
                this.mCreatureSkus.Add(sku);
	        }
        }
        this.mObjects = new List<GameObject>();
	}

    public override bool DoneLoading
    {
        get 
        {
            // Loading counts as done once there is one object per sku. A load that returns no
            // asset adds nothing, so the counts then never match.
            return this.mCreatureSkus != null && this.mObjects != null && this.mCreatureSkus.Count == this.mObjects.Count;
        }
    }

    public override IEnumerator loadResources()
    {
        if (this.mCreatureSkus != null)
        {
            foreach (string sku in this.mCreatureSkus)
            {
                ResourceRequest resourceRequest = Resources.LoadAsync("UI/Prefabs/Screens & Popups/CreatureCircularCardVertical");
                // Yields one frame at a time until the request completes, so the cards are added
                // over several frames.
                while (!resourceRequest.isDone)
	            {
		            yield return 0;
	            }
                if (resourceRequest.asset != null)
                {
                    GameObject go = (GameObject) GameObject.Instantiate(resourceRequest.asset);
                    go.GetComponent<ListCreatureCircularCard>().setUp(sku, CreatureStats.eMode.E_NONE, false, false);
                    this.mObjects.Add(go);
                }
            }
        }
    }

    public override void selected(GameObject _go)
    {
        if (_go != null)
        {
            if (_go.GetComponent<ListCreatureCircularCard>() != null)
            {
                Debug.Log(_go.GetComponent<ListCreatureCircularCard>().Sku);
            }
        }
    }

    public override GameObject clone(GameObject _go)
    {
        GameObject clone = GameObject.Instantiate(_go) as GameObject;
        // Runs setUp again with the source card's sku so that the clone shows the same creature.
        clone.GetComponent<ListCreatureCircularCard>().setUp(_go.GetComponent<ListCreatureCircularCard>().Sku, CreatureStats.eMode.E_NONE, false, false);
        return clone;
    }
}
