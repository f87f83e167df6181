/*
 * Fills the rank-up side panel for a creature: XP text and bar, a rank slot and its tooltip, all
 * inside a Data group that is hidden at max rank. configure must run first to find the named
 * children. setCreatureSku does nothing until the rank slot has been found.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenGodAltarLeftRankUp : MonoBehaviour 
{
	#region Private variables

	private GameObject			mGORankObject;

	private GameObject			mGOXPValue;
	private GameObject			mGOXPForeground;

	private GameObject			mGOData;

	private GameObject			mGOTooltipAnchor;

	#endregion

	public void setCreatureSku(string	_creatureSku)
	{
		if(mGORankObject != null)
		{
			CreatureData	data = CreatureManager.Instance.getCloned(_creatureSku);
			if(data != null)
			{
				if(!data.IsMaxRank)
				{
					mGOData.GetComponent<CanvasGroup>().alpha = (1.0f);
					float	currentXP = data.XP;
					float	maxXP = data.MaxXP;
					// A MaxXP of 0 shows only the current XP and a full bar. Otherwise, 30 of 120
					// shows "30/120", with no spaces, and a fill of 0.25.
					if(maxXP == 0.0f)
					{
						mGOXPValue.GetComponent<Text>().text = ((int)currentXP).ToString();
					}
					else
					{
						mGOXPValue.GetComponent<Text>().text = ((int)currentXP).ToString() + "/" + ((int)maxXP).ToString();
					}
					
					if(maxXP == 0.0f)
					{
						mGOXPForeground.GetComponent<Image>().fillAmount = (1.0f);
					}
					else
					{
						mGOXPForeground.GetComponent<Image>().fillAmount = currentXP / maxXP;
					}
					
					// The slot gets the count of creatures at this rank minus one, and the rank
					// itself. The icon path and the tooltip key both append the rank number: rank
					// 3 loads an icon ending in rank3 and the key TID_EVOLVE_RANK_3_CREATURE.
					ScreenGodAltar.configSlot(mGORankObject, 
					                          CreatureManager.Instance.numCreaturesByRank(data.Rank) - 1,
					                          data.Rank,
					                          Resources.Load<Texture2D>("UI/Assets/Lists/Creature Item/Rank circular/creature-item-enabled-rank" + data.Rank));

					TooltipManager.Instance.add(mGORankObject,
					                            mGOTooltipAnchor,
					                            TooltipManager.eAnchorType.E_CENTER,
					                            TooltipManager.eTooltipType.E_SHORT_DESC,
					                            new Vector3(0, 0, 0),
					                            TranslationsManager.Instance.get("TID_EVOLVE_RANK_" + data.Rank + "_CREATURE"));
				}
				else
				{
					mGOData.GetComponent<CanvasGroup>().alpha = (0.0f);
				}
			}
		}
	}

	public void configure()
	{
		Transform[]	lGOs = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in lGOs)
		{
			if(t.name == "RankUpObject")
			{
				mGORankObject = t.gameObject;
			}
			else if(t.name == "XPValue")
			{
				mGOXPValue = t.gameObject;
			}
			else if(t.name == "XPForeground")
			{
				mGOXPForeground = t.gameObject;
			}
			else if(t.name == "Data")
			{
				mGOData = t.gameObject;
			}
			else if(t.name == "TooltipAnchor")
			{
				mGOTooltipAnchor = t.gameObject;
			}
		}
	}
}
