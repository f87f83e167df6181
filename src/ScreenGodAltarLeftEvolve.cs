/*
 * Fills the evolve side panel for a creature. The panel has a Data group and slots named
 * EvolvingObject, and each slot shows how many of an evolve item are owned against the amount
 * required. configure must run first to find the Data group and the tooltip anchor. setCreatureSku
 * then clears every slot and fills the slots from the creature's evolution pattern.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ScreenGodAltarLeftEvolve : MonoBehaviour 
{
	#region Private variables

	private GameObject			mGOData;
	private GameObject			mGOTooltipAnchor;

	#endregion

	public void configure()
	{
		Transform[]	lGOs = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform t in lGOs)
		{
			if(t.name == "Data")
			{
				mGOData = t.gameObject;
			}
			else if(t.name == "TooltipAnchor")
			{
				mGOTooltipAnchor = t.gameObject;
			}
		}
	}

	public void translate()
	{

	}

	/// <summary>
	/// Does nothing when the creature is not found, and hides Data when the creature has no first
	/// evolution. Each slot is first cleared to 0 of 0 with no icon, so slots beyond the pattern's
	/// length stay empty.
	/// </summary>
	public void setCreatureSku(string	_creatureSku)
	{
		CreatureData	data = CreatureManager.Instance.getCloned(_creatureSku);
		if(data != null)
		{
			if(!string.IsNullOrEmpty(data.FirstEvolutionSku))
			{
				mGOData.GetComponent<CanvasGroup>().alpha = (1.0f);
				List<GameObject>	lGOs = new List<GameObject>();
				
				Transform[]	tGOs = gameObject.GetComponentsInChildren<Transform>();
				foreach(Transform t in tGOs)
				{
					if(t.name == "EvolvingObject")
					{
						lGOs.Add(t.gameObject);

						ScreenGodAltar.configSlot(t.gameObject,
						                          0,
						                          0,
						                          null);
					}
				}
				
				// Slots are filled only when exactly five were found and the pattern exists. Item
				// i goes into slot i, up to the smaller of the pattern count and five. An item
				// with an empty sku leaves its slot cleared.
				if(lGOs != null && 
				   lGOs.Count == 5 &&
				   data != null &&
				   EvolveItemsManager.Instance.existsPattern(data.EvolutionPattern) &&
				   data.FirstEvolutionSku != string.Empty)
				{
					EvolveItemsManager.TEvolveItemPattern	pattern = EvolveItemsManager.Instance.getPattern(data.EvolutionPattern);
					
					if(pattern != null)
					{
						for(int i = 0, j = pattern.Count; i < j && i < lGOs.Count; ++i)
						{
							EvolveItemsManager.TEvolveItemPattern.TEvolveItemPatternItem	evolveItem = pattern.getItemAt(i);
							if(evolveItem != null)
							{
								string	evolveItemSku = evolveItem.Sku;
								if(evolveItemSku != string.Empty && evolveItemSku != null)
								{
									int	amount = EvolveItemsManager.Instance.countObtainedItem(evolveItemSku);
									int	totalAmount = evolveItem.Amount;
									ScreenGodAltar.configSlot(lGOs[i],
									                          amount,
									                          totalAmount,
									                          (Texture2D)Resources.Load(EvolveItemsManager.getIconForSku(evolveItem.Sku)));
								
									// The slot's tooltip is removed before it is added again. Its
									// text is chosen by the item's type and size.
									TooltipManager.Instance.remove(lGOs[i]);
									TooltipManager.Instance.add(lGOs[i],
									                            mGOTooltipAnchor,
									                                 TooltipManager.eAnchorType.E_CENTER,
									                                 TooltipManager.eTooltipType.E_SHORT_DESC,
									                                 new Vector3(0, 0, 0),
									                                 EvolveItemsManager.getTIDByTypeAndSize(EvolveItemsManager.Instance.getTypeBySku(evolveItem.Sku),
									                                                                  EvolveItemsManager.Instance.getSizeBySku(evolveItem.Sku)));
								}
							}
						}
					}
				}
			}
			else
			{
				mGOData.GetComponent<CanvasGroup>().alpha = (0.0f);
			}
		}
	}
}
