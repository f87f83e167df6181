/*
 * Drives a rune detail panel. configure walks the panel's active descendants once and attaches a
 * rune-info component to "MainInfo". It attaches a stat component to "RuneStatMain" and to every
 * child whose name starts with "RuneStatSecondary". setRuneSku looks the rune up and passes the
 * sku to each of those parts, and translate refreshes their localized text. configure must run
 * first: until then the fields stay null, so the other two calls do nothing.
 */
using System.Collections.Generic;

using UnityEngine;

public class ScreenCharacterRunesRunePanel : MonoBehaviour {

	string mSku;

	GameObject mGOMainInfo;
	GameObject mGOMainStat;
	/// <summary>
	/// Secondary stat slots, in the order GetComponentsInChildren returns them; a slot's position
	/// here is the secondary stat index it is given in setRuneSku.
	/// </summary>
	List<GameObject> mGOSecStats;

	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	
    public ScreenCharacterRunesRunePanel()
    {
    }

	//-----------------------------------------------
	public void configure()
	{
		// The default overload skips inactive children, so a slot that is inactive at this point
		// never gets a component or a list entry.
		Transform[] lChilds = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform lTransf in lChilds)
		{	
			if(lTransf.name == "MainInfo")
			{
				mGOMainInfo = lTransf.gameObject;
				mGOMainInfo.AddComponent<ScreenCharacterRunesRunePanelRuneInfo>();
			} 
			else if(lTransf.name == "RuneStatMain")
			{
				mGOMainStat = lTransf.gameObject;
				mGOMainStat.AddComponent<ScreenCharacterRunesRunePanelStatInfo>();
			} 
			else if(lTransf.name.IndexOf("RuneStatSecondary") == 0)
			{
				// The list is created only when a matching child exists, so it stays null for
				// panels without secondary slots, which the later null checks expect.
				if(mGOSecStats == null)
				{
					mGOSecStats = new List<GameObject>();
				}
				mGOSecStats.Add(lTransf.gameObject);
				lTransf.gameObject.AddComponent<ScreenCharacterRunesRunePanelStatInfo>();
			} 
		}
	}

	//-----------------------------------------------
	public void setRuneSku(string _runeSku)
	{
		// An unknown sku leaves every part showing what it showed before.
		RuneManager.TRune lRune = RuneManager.Instance.getRune(_runeSku);
		if(lRune != null)
		{
			if(mGOMainInfo != null)
			{
				mGOMainInfo.GetComponent<ScreenCharacterRunesRunePanelRuneInfo>().setRuneSku(_runeSku);
			}
			if(mGOMainStat != null)
			{
				mGOMainStat.GetComponent<ScreenCharacterRunesRunePanelStatInfo>().setAsMainStatOfRuneSku(_runeSku);
			}
			if(mGOSecStats != null)
			{
				for(int i = 0; i < mGOSecStats.Count; ++i)
				{
					// With 4 slots and a rune having 2 unique secondary stats, slots 0 and 1 are
					// shown and filled, while slots 2 and 3 are hidden with alpha 0 and keep their
					// old text; each slot needs a CanvasGroup.
					if(i < lRune.countUniqueSecondaryStats())
					{
						mGOSecStats[i].GetComponent<CanvasGroup>().alpha = 1.0f;
						mGOSecStats[i].GetComponent<ScreenCharacterRunesRunePanelStatInfo>().setAsSecStatOfRuneSku(_runeSku, i);
					}
					else
					{
						mGOSecStats[i].GetComponent<CanvasGroup>().alpha = 0.0f;
					}
				}
			}
		}
	}

	//-----------------------------------------------
	public void translate()
	{
		if(mGOMainInfo != null)
		{
			mGOMainInfo.GetComponent<ScreenCharacterRunesRunePanelRuneInfo>().translate();
		}
		if(mGOMainStat != null)
		{
			mGOMainStat.GetComponent<ScreenCharacterRunesRunePanelStatInfo>().translate();
		}	
		if(mGOSecStats != null)
		{
			for(int i = 0; i < mGOSecStats.Count; ++i)
			{	
				// Hidden slots are translated too, using whatever stat they last showed.
				mGOSecStats[i].GetComponent<ScreenCharacterRunesRunePanelStatInfo>().translate();
			}
		}
	}
}
