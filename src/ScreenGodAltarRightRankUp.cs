/*
 * Shows the rank-up preview. configure caches the RankPreview, LevelPreview and MainStatsAnchor
 * groups. setCreatureSku fills the "Current", "Upgrade" and "Arrow" children of each preview group
 * and then sets up the stat bars. It does nothing unless all three groups were found and the sku
 * has data. At max rank every child of both previews is hidden, and the stat bars fall back to
 * single mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenGodAltarRightRankUp : MonoBehaviour 
{
	private GameObject mGORankPreview					= null;
	private GameObject mGOLevelPreview					= null;
	private GameObject mGOMainStatsAnchor				= null;
	
	public void						configure()
	{		
		Transform[] childs 					= this.gameObject.GetComponentsInChildren<Transform>();
		for(int c = 0; c < childs.Length; c++)
		{
			if(childs[c].name == "RankPreview")
			{
				mGORankPreview = childs[c].gameObject;
			}
			else if(childs[c].name == "LevelPreview")
			{
				mGOLevelPreview = childs[c].gameObject;
			}
			else if(childs[c].name == "MainStatsAnchor")
			{
				mGOMainStatsAnchor = childs[c].gameObject;
			}
 	    }
	}
	
	/// <summary>
	/// Writes the rank label plus the number into RankCurrent and lights the stars up to the rank.
	/// For rank 3, Star1 to Star3 get alpha 1 and Star4 and Star5 get alpha 0. Ranks above 5 light
	/// all five stars.
	/// </summary>
	private void					__configRank(GameObject _parent, int _currentRank)
	{
		Transform[] childs					= _parent.GetComponentsInChildren<Transform>();
		for(int c = 0; c < childs.Length; c++)
		{
			if(childs[c].name == "RankCurrent")
			{
				childs[c].GetComponent<Text>().text		= TranslationsManager.Instance.get("TID_RANK",string.Empty,string.Empty,string.Empty) + " " + _currentRank.ToString();
			}
			else
			{ 
				// Every child name is compared with each of the five star names. Children with
				// other names are left untouched.
				for(int i=1;i<=5;i++)
				{
					if(childs[c].name == "Star" + i.ToString())
					{
						if(i <= _currentRank)
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 1;
						}
						else
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 0;
						}
					}
				}
			}
 	    }		
	}
	
	/// <summary>
	/// LevelCurrent shows the level label plus the current level. LevelMax shows the cap in
	/// parentheses, e.g. a cap of 40 gives "(40 " plus the TID_MAX text plus ")".
	/// </summary>
	private void					__configLevel(GameObject _parent, int _currentLevel, int _maxLevel)
	{
		Transform[] childs					= _parent.GetComponentsInChildren<Transform>();
		for(int c = 0; c < childs.Length; c++)
		{
			if(childs[c].name == "LevelCurrent")
			{
				childs[c].GetComponent<Text>().text		= TranslationsManager.Instance.get("TID_LEVEL",string.Empty,string.Empty,string.Empty) + " " + _currentLevel.ToString();
			}				
			else if(childs[c].name == "LevelMax")
			{
				childs[c].GetComponent<Text>().text		= "(" + _maxLevel + " " + TranslationsManager.Instance.get("TID_MAX",string.Empty,string.Empty,string.Empty) + ")";
			}
		}		
	}
	
	public void						setCreatureSku(string _creatureSku)
	{
		if(mGORankPreview != null && mGOLevelPreview != null && mGOMainStatsAnchor != null)
		{
			CreatureData _data			= CreatureManager.Instance.getCloned(_creatureSku);
			if(_data!=null)
			{	
				// Both preview groups use the same child names, so each scan searches only within
				// its own group.
				Transform[] childs							= mGORankPreview.GetComponentsInChildren<Transform>();
				for(int c = 0; c < childs.Length; c++)
				{
					if(childs[c].name == "Current")
					{
						if(!_data.IsMaxRank)
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 1;
						}
						else
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 0;
						}
						// The rank is written even when Current is hidden at max rank.
						__configRank(childs[c].gameObject ,_data.Rank);
					}
					else if(childs[c].name == "Upgrade")
					{
						if(!_data.IsMaxRank)
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 1;
							// The upgrade shows the next rank, so rank 2 becomes 3 with three
							// stars lit.
							__configRank(childs[c].gameObject , _data.Rank+1);
						}
						else
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 0;
						}
					}
					else if(childs[c].name == "Arrow")
					{
						if(!_data.IsMaxRank)
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 1;
						}
						else
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 0;
						}
					}
				}
				
				childs							= mGOLevelPreview.GetComponentsInChildren<Transform>();
				for(int c = 0; c < childs.Length; c++)
				{
					if(childs[c].name == "Current")
					{
						if(!_data.IsMaxRank)
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 1;
							RankManager.TRank _dataCurrent	= RankManager.Instance.getRank(_data.Rank);
							// The current box receives the current rank's MaxLevelByRank as both
							// the level and the cap.
							__configLevel(childs[c].gameObject , _dataCurrent.MaxLevelByRank,_dataCurrent.MaxLevelByRank);
						}
						else
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 0;
						}
					}
					else if(childs[c].name == "Upgrade")
					{
						if(!_data.IsMaxRank)
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 1;
							RankManager.TRank _dataCurrent	= RankManager.Instance.getRank(_data.Rank);
							RankManager.TRank _dataNext		= RankManager.Instance.getRank(_data.Rank+1);
							// After ranking up, the level starts at 1 under the next rank's cap. A
							// next-rank cap of 50 gives level 1 with "(50 …)".
							__configLevel(childs[c].gameObject , 1,_dataNext.MaxLevelByRank);
						}
						else
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 0;
						}
					}
					else if(childs[c].name == "Arrow")
					{
						if(!_data.IsMaxRank)
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 1;
						}
						else
						{
							childs[c].GetComponent<CanvasGroup>().alpha	= 0;
						}
					}
				}
				
				childs				= mGOMainStatsAnchor.GetComponentsInChildren<Transform>();
				IStatBarType.eStatBarType _type = IStatBarType.eStatBarType.E_SINGLE;
				IStatBarType.eIncrementType _increment = IStatBarType.eIncrementType.E_NONE;
				// Below max rank, the bars use E_SINGLE_2 with the E_MAX_LEVEL increment. At max
				// rank they keep single mode with no increment, like the level-up view.
				if(!_data.IsMaxRank)
				{
					_type = IStatBarType.eStatBarType.E_SINGLE_2;
					_increment = IStatBarType.eIncrementType.E_MAX_LEVEL;
				}
				foreach(Transform _child in childs)
				{	
					if(_child.GetComponent<StatBar>()!=null)
					{
						if(_child.name	== "HP")
						{
							_child.GetComponent<StatBar>().setUp(new StatBarTypeLife(_type));
							_child.GetComponent<StatBar>().setValue(true,_creatureSku,_increment);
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
