/*
 * Shows a creature's two rune combo bonuses. configure reads the creature's two bonus SKUs and
 * walks its children by name. The Text label and ButtonInfo button are visible only when both SKUs
 * are empty, and each BonusStatField is shown and filled by __configBonus when its SKU is set.
 * __configBonus writes the rune type's combo bonus value into Amount and loads the icon of its
 * bonus stat into StatIcon.
 */
using UnityEngine;
using UnityEngine.UI;

public class RunesBonus : MonoBehaviour
{
	//-----------------------------------------------
	void __configBonus(Transform _go, string _typeSku)
	{
		// A missing field or an unknown rune type leaves the field's contents as they were.
		if(_go != null)
		{
			RuneManager.TRuneType lType = RuneManager.Instance.getType(_typeSku);
			if(lType != null)
			{            
	            Transform[] lTransforms = _go.GetComponentsInChildren<Transform>();
	            foreach(Transform lTransform in lTransforms)
	            {
	            	if(lTransform.name == "Amount")
	            	{
	            		lTransform.GetComponent<Text>().text = lType.ComboBonusValue.ToString();
	            	}
	            	else
	            	if(lTransform.name == "StatIcon")
	            	{
						RuneManager.TRuneStatConfiguration lConfig = RuneManager.Instance.getStatByName(lType.ComboBonus);
						if(lConfig != null)
						{
							// The texture comes from the Provisional folder using the stat's
							// configured path; with no stat configuration the icon stays
							// unchanged.
							lTransform.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Provisional/" + lConfig.Path);
						}
	            	}
	            }			
			}
		}
	}
	//-----------------------------------------------
	public void configure(string _creatureSku)
	{
        CreatureData lCreatureData = CreatureManager.Instance.get(_creatureSku);
        if(lCreatureData != null)
        {
			string lBonus1 = lCreatureData.FirstBonusSku;
			string lBonus2 = lCreatureData.SecondBonusSku;

	        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
	        foreach(Transform lTransform in lTransforms)
	        {
	        	if(lTransform.name == "Text")
	        	{
	        		if(lBonus1 == string.Empty && lBonus2 == string.Empty)
	        		{
	        			lTransform.GetComponent<CanvasGroup>().alpha = 1.0f;
	        		}
	        		else
	        		{
	        			lTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
	        		}
	        	}
	        	else
	        	if(lTransform.name == "ButtonInfo")
	        	{
	        		// The button is made non-interactable as well as transparent, so it cannot be
	        		// clicked while bonuses are shown.
	        		if(lBonus1 != string.Empty || lBonus2 != string.Empty)
	        		{
	        			lTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
						lTransform.GetComponent<Button>().interactable = false;
	        		}
	        		else
	        		{
	        			lTransform.GetComponent<CanvasGroup>().alpha = 1.0f;
						lTransform.GetComponent<Button>().interactable = true;
	        		}
	        	}
	        	if(lTransform.name == "BonusStatField01")
	        	{
	        		// Only string.Empty counts as no bonus; a null SKU fails this comparison, so
	        		// its field is shown and passed to __configBonus.
	        		if(lBonus1 != string.Empty)
	        		{
	        			lTransform.GetComponent<CanvasGroup>().alpha = 1.0f;
	        			__configBonus(lTransform, lBonus1);
	        		}
	        		else
	        		{
	        			lTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
	        		}
	        	}
	        	else
	        	if(lTransform.name == "BonusStatField02")
	        	{
	        		if(lBonus2 != string.Empty)
	        		{
	        			lTransform.GetComponent<CanvasGroup>().alpha = 1.0f;	        			
	        			__configBonus(lTransform, lBonus2);
	        		}
	        		else
	        		{
	        			lTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
	        		}
	        	}

	        }
        }
	}
}
