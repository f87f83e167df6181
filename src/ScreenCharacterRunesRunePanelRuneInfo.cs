/*
 * Fills a rune's header: icon, rank stars, level and rarity name. Awake collects the child objects
 * by name, and setRuneSku fills them from RuneManager data and caches the rarity name. translate
 * re-reads that cached name through TranslationsManager, so a language change needs no new rune
 * lookup.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class ScreenCharacterRunesRunePanelRuneInfo : MonoBehaviour {
    
    GameObject mGORune;
  	/// <summary>
  	/// Every child named "Full" is added here, in hierarchy order; setRuneSku refuses to run unless
  	/// exactly five were found.
  	/// </summary>
  	List<GameObject> mGORankStars;
    GameObject mGORarity;
    GameObject mGOLevel;

  	string mRarity;
  	RuneManager.TRune mRune;

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	
    public ScreenCharacterRunesRunePanelRuneInfo()
    {
    }

	//-----------------------------------------------
	void Awake()
	{	
		Transform[] lChilds = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform lTransf in lChilds)
		{	
			if(lTransf.name == "Rune")
			{
				mGORune = lTransf.gameObject;
			} 
			else if(lTransf.name == "Full")
			{
				if(mGORankStars == null)
				{
					mGORankStars = new List<GameObject>();
				}
				mGORankStars.Add(lTransf.gameObject);
			}
			else if(lTransf.name == "RuneRarity")
			{
				mGORarity = lTransf.gameObject;
			}
			else if(lTransf.name == "RuneLevel")
			{
				mGOLevel = lTransf.gameObject;
			}
		}
	}

	//-----------------------------------------------
	public void setRuneSku(string _runeSku)
	{ 
	    // All five parts must exist and the sku must be non-empty, otherwise the call changes
	    // nothing; a rune with no known rarity is also ignored below.
	    if(mGORune != null && mGORankStars != null && mGORankStars.Count == 5 && mGORarity != null && mGOLevel != null && _runeSku != string.Empty && _runeSku != null)
	    {          
			RuneManager.TRune lRune = RuneManager.Instance.getRune(_runeSku);
			if(lRune != null)
			{				
				RuneManager.TRuneRarity lRuneRarity = RuneManager.Instance.getRarity(lRune.RaritySku);
				if(lRuneRarity != null)
				{
					// The rune and rarity name are cached only after both lookups succeed, so a
					// failed call keeps the previous rune's state.
					mRune = lRune;
					mRarity = lRuneRarity.Name;

					if(mGORune != null)
					{
						mRune.buildIcon(mGORune, false);
					}									
						
					if(mGORankStars != null)
					{
						for(int i = 0; i < mGORankStars.Count; ++i)
						{
							// Star i is lit when Rank is at least i + 1: rank 3 lights stars 0 to
							// 2 and hides 3 and 4, rank 0 hides all, and any rank above 5 lights
							// all five.
							if(mRune.Rank >= (i + 1))
							{
								mGORankStars[i].GetComponent<CanvasGroup>().alpha = 1.0f;
							}
							else
							{
								mGORankStars[i].GetComponent<CanvasGroup>().alpha = 0.0f;
							}
						}
					}

					if(mGOLevel != null)
					{
						mGOLevel.GetComponent<Text>().text = lRune.Level.ToString();
					}

					// The rarity label is written only through translate, from the name cached
					// above.
					translate();
				}
			}
	    }
	}

	//-----------------------------------------------
	public void translate()
	{
		if(mGORarity != null)
		{
			// The cached rarity name is used as the translation key; before the first successful
			// setRuneSku it is still null.
			mGORarity.GetComponent<Text>().text = TranslationsManager.Instance.get(mRarity);
		}
	}
}
