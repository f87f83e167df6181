/*
 * Shows a creature's rank-up: config raises the creature's rank right away, then places a creature
 * view and an animated rank badge. There is no waiting, so Done is always true, and Parameters
 * returns the sku once config has found the creature.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenGodAltarResultRankUpPanel : IScreenGodAltarResultPanel
{
	GameObject			mGOCreatureHolder;
	GameObject			mGORank;
	string				mSku;

	//------------------------------------------------------------------------
	public override void config(string _sku, string _newSku)
	{
		CreatureData _data = CreatureManager.Instance.get(_sku);
		
		if(_data != null)
		{
			mSku = _sku;
			
			// The rank is raised before the badge is built, so the badge's setUp gets the new
			// rank.
			_data.rankUp();

			Transform[] _childrens = gameObject.GetComponentsInChildren<Transform>();

			foreach(Transform _child in _childrens)
			{
				if(_child.name == "CreatureAnchor")
				{
					mGOCreatureHolder = GameObject.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/CreatureHolder")) as GameObject;
					mGOCreatureHolder.transform.SetParent(_child.transform, false);
					mGOCreatureHolder.GetComponent<CreatureHolder>().setUp(CreatureHolder.eMode.E_CHARACTER_MANAGEMENT_SCREEN, false, _sku, null, null, false, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, "NewCreature");
					mGOCreatureHolder.GetComponent<CreatureHolder>().hideBase();
					mGOCreatureHolder.GetComponent<CreatureHolder>().hideFlag();
				}
				else if(_child.name == "RankAnchor")
				{
					mGORank = GameObject.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/Rank")) as GameObject;
					mGORank.GetComponent<Rank>().setUp(_data.Rank, 100.0f);
					mGORank.transform.SetParent(_child, false);
					mGORank.GetComponent<Rank>().animate();
				}
			}
		}
	}

	public override bool Done
	{
		get
		{
			// No state machine: the panel reports itself finished from the first query.
			return true;
		}
	}

	public override string Parameters
	{
		get
		{
			return mSku;
		}
	}

	public override void translate()
	{
		
	}
}
