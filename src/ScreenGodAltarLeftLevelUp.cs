/*
 * Fills the level-up side panel with owned counts and tooltips for three potion sizes, plus the
 * creature's XP text and bar. configure must run first to find the named children. setCreatureSku
 * then sets up each potion group and the XP data.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenGodAltarLeftLevelUp : MonoBehaviour 
{
	#region Private variables

	private GameObject			mGOPotionSmall;
	private GameObject			mGOPotionMedium;
	private GameObject			mGOPotionBig;

	private GameObject			mGOXPValue;
	private GameObject			mGOXPForeground;

	private GameObject			mGOTooltipAnchor;

	#endregion

	/// <summary>
	/// Skips a missing potion group. The Amount text shows the owned count of the potion sku for
	/// _size, which does not depend on the creature. The creature lookup only decides whether the
	/// count is written; the tooltip is added in either case.
	/// </summary>
	private void __configPotion(string			_sku,
	                            GameObject		_parent,
	                            PotionsManager.eSize	_size)
	{
		if(_parent != null)
		{
			CreatureData	data = CreatureManager.Instance.getCloned(_sku);
			if(data != null)
			{
				
				Transform[]	lGOs = _parent.GetComponentsInChildren<Transform>();
				foreach(Transform t in lGOs)
				{
					if(t.name == "Amount")
					{
						t.GetComponent<Text>().text = PotionsManager.Instance.countObtained(PotionsManager.Instance.getSkuForSize(_size)).ToString();
					}
				}
			}

			TooltipManager.Instance.add(_parent,
			                            mGOTooltipAnchor,
			                            TooltipManager.eAnchorType.E_CENTER,
			                            TooltipManager.eTooltipType.E_SHORT_DESC,
			                            new Vector3(0, 0, 0),
			                            PotionsManager.getFullTIDForSize(_size, true));


		}
	}

	/// <summary>
	/// XP values are truncated to int for display. A MaxXP of 0 shows the current XP alone and a
	/// full bar, which avoids dividing by zero. For example, XP 150 with MaxXP 600 shows "150 /
	/// 600" and a fill of 0.25.
	/// </summary>
	private void __configData(string	_sku)
	{
		CreatureData	data = CreatureManager.Instance.getCloned(_sku);
		if(data != null)
		{
			float	currentXP = data.XP;
			float	maxXP = data.MaxXP;
			
			if(maxXP == 0.0f)
			{
				mGOXPValue.GetComponent<Text>().text = ((int)currentXP).ToString();
			}
			else
			{
				mGOXPValue.GetComponent<Text>().text = ((int)currentXP).ToString() + " / " + ((int)maxXP).ToString();
			}
			
			if(maxXP == 0.0f)
			{
				mGOXPForeground.GetComponent<Image>().fillAmount = (1.0f);
			}
			else
			{
				mGOXPForeground.GetComponent<Image>().fillAmount = currentXP / maxXP;
			}
		}
	}

	public void setCreatureSku(string	_creatureSku)
	{
		__configPotion(_creatureSku, mGOPotionSmall, PotionsManager.eSize.E_SMALL);
		__configPotion(_creatureSku, mGOPotionMedium, PotionsManager.eSize.E_MEDIUM);
		__configPotion(_creatureSku, mGOPotionBig, PotionsManager.eSize.E_BIG);
		__configData(_creatureSku);
	}

	public void configure()
	{
		Transform[]	lGOs = gameObject.GetComponentsInChildren<Transform>();
		// The potion fields are cleared first. A group missing at this call therefore stays null
		// and is skipped by __configPotion.
		mGOPotionSmall = null;
		mGOPotionMedium = null;
		mGOPotionBig = null;
		foreach(Transform t in lGOs)
		{
			if(t.name == "PotionsL1")
			{
				mGOPotionSmall = t.gameObject;
			}	
			else if(t.name == "PotionsL2")
			{
				mGOPotionMedium = t.gameObject;
			}	
			else if(t.name == "PotionsL3")
			{
				mGOPotionBig = t.gameObject;
			}
			else if(t.name == "XPValue")
			{
				mGOXPValue = t.gameObject;
			}
			else if(t.name == "XPForeground")
			{
				mGOXPForeground = t.gameObject;
			}
			else if(t.name == "TooltipAnchor")
			{
				mGOTooltipAnchor = t.gameObject;
			}
		}
	}
}
