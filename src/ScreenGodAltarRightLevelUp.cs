/*
 * Drives the main stat bars of the level-up view. configure finds the MainStatsAnchor child.
 * setCreatureSku gives every StatBar named HP, Attack, Defense or CProb its matching stat type and
 * fills it from the sku. Nothing happens if the anchor was not found or the sku has no data.
 */
using UnityEngine;

public class ScreenGodAltarRightLevelUp : MonoBehaviour 
{
	private GameObject mGOMainStatsAnchor				= null;
	
	public void						configure()
	{		
		// Inactive children are skipped by this search, so an inactive MainStatsAnchor leaves the
		// panel without stats.
		Transform[] childs 					= this.gameObject.GetComponentsInChildren<Transform>();
		for(int c = 0; c < childs.Length; c++)
		{
			if(childs[c].name == "MainStatsAnchor")
			{
				mGOMainStatsAnchor = childs[c].gameObject;
			}
 	    }
	}
	
	public void						setCreatureSku(string _creatureSku)
	{
		if(mGOMainStatsAnchor != null)
		{
			CreatureData _data			= CreatureManager.Instance.getCloned(_creatureSku);
			if(_data!=null)
			{	
				Transform[] _childs						= mGOMainStatsAnchor.GetComponentsInChildren<Transform>();
				// The bars use single mode with no increment, so they show the current values
				// only. The rank-up view switches to E_SINGLE_2 with E_MAX_LEVEL below max rank.
				IStatBarType.eStatBarType _type			= IStatBarType.eStatBarType.E_SINGLE;
				IStatBarType.eIncrementType _increment	= IStatBarType.eIncrementType.E_NONE;
				foreach(Transform _child in _childs)
				{	
					// Children without a StatBar, or with any other name, are ignored.
					if(_child.GetComponent<StatBar>()!=null)
					{
						if(_child.name	== "HP")
						{
							_child.GetComponent<StatBar>().setUp(new StatBarTypeLife(_type));
							_child.GetComponent<StatBar>().setValue(true,_creatureSku, _increment);
						}
						else if(_child.name	== "Attack")
						{
							_child.GetComponent<StatBar>().setUp(new StatBarTypeAttack(_type));
							_child.GetComponent<StatBar>().setValue(true,_creatureSku, _increment);
						}
						else if(_child.name	== "Defense")
						{
							_child.GetComponent<StatBar>().setUp(new StatBarTypeDefense(_type));
							_child.GetComponent<StatBar>().setValue(true,_creatureSku, _increment);
						}
						else if(_child.name	== "CProb")
						{
							_child.GetComponent<StatBar>().setUp(new StatBarTypeCriticalProbability(_type));
							_child.GetComponent<StatBar>().setValue(true,_creatureSku, _increment);
						}
					}
				}
			}
		}
	}
	
}
