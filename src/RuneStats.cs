/*
 * Shows a rune's stats in one of two prebuilt layouts: MainStat for a rune without secondary
 * stats, or MainAndSecondaryStat for one with them. configure looks the rune up by SKU and finds
 * both layout containers, the RuneMainStat row in each and the SecondaryStat1 to SecondaryStat5
 * slots. It then hides every slot, shows the right container and hands each row to its RuneStat
 * component. An unknown SKU or a missing container or row leaves the display unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public class RuneStats : MonoBehaviour
{
	private GameObject                  mGOMainStat;
	private GameObject                  mGOMainAndSecStat;
	private GameObject                  mGOMain_MainStat;
	private GameObject                  mGOMainAndSec_MainStat;
	private GameObject                  mGOMainAndSec_SecStat;
	private List<GameObject>            mGORuneSecondaryStats;	
	//-----------------------------------------------
	public void configure(string _runeSku)
	{
        RuneManager.TRune lRune = RuneManager.Instance.getRune(_runeSku);
        if(lRune != null)
        {
            // Recreated on each call so slots from an earlier configure are not kept.
            mGORuneSecondaryStats = new List<GameObject>();

            Transform[] lTransform;
            lTransform = gameObject.GetComponentsInChildren<Transform>();
            foreach(Transform luTransform in lTransform)
            {
                if(luTransform.name == "MainStat")
                {
                    mGOMainStat = luTransform.gameObject;
                }
                else
                if(luTransform.name == "MainAndSecondaryStat")
                {
                    mGOMainAndSecStat = luTransform.gameObject;
                }
            }

            // Both containers must exist before their rows are searched; otherwise configure stops
            // here.
            if(mGOMainStat != null && mGOMainAndSecStat != null)
            {
                lTransform = mGOMainStat.GetComponentsInChildren<Transform>();
                foreach(Transform luTransform in lTransform)
                {
                    if(luTransform.name == "RuneMainStat")
                    {
                        mGOMain_MainStat = luTransform.gameObject;
                    }
                }

                lTransform = mGOMainAndSecStat.GetComponentsInChildren<Transform>();
                foreach(Transform luTransform in lTransform)
                {
                    if(luTransform.name == "RuneMainStat")
                    {
                        mGOMainAndSec_MainStat = luTransform.gameObject;
                    }
                    else
                    if(luTransform.name == "RuneSecondaryStats")
                    {
                        mGOMainAndSec_SecStat = luTransform.gameObject;
                    }
                }

                if(mGOMain_MainStat != null && mGOMainAndSec_MainStat != null && mGOMainAndSec_SecStat != null)
                {
                    lTransform = mGOMainAndSec_SecStat.GetComponentsInChildren<Transform>();
                    foreach(Transform luTransform in lTransform)
                    {
                        // Slots are matched by exact name and stored in hierarchy order; each one
                        // starts hidden so unused slots stay invisible.
                        for(int i=1; i<=5; ++i)
                        {
                            if(luTransform.name == "SecondaryStat" + i.ToString())
                            {
                                mGORuneSecondaryStats.Add(luTransform.gameObject);
                                luTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
                            }
                        }
                    }

                    // The layout choice depends on CountSecondaryStats, while the number of filled
                    // slots below uses countUniqueSecondaryStats.
                    if(lRune.CountSecondaryStats == 0)
                    {
                        mGOMainStat.GetComponent<CanvasGroup>().alpha = 1.0f;
                        mGOMainAndSecStat.GetComponent<CanvasGroup>().alpha = 0.0f;
                        mGOMain_MainStat.GetComponent<RuneStat>().configAsMainStat(lRune);
                    }
                    else
                    {
                        mGOMainStat.GetComponent<CanvasGroup>().alpha = 0.0f;
                        mGOMainAndSecStat.GetComponent<CanvasGroup>().alpha = 1.0f;
                        mGOMainAndSec_MainStat.GetComponent<RuneStat>().configAsMainStat(lRune);

                        // Bounded by both counts, so extra stats beyond the available slots are
                        // dropped; three unique stats with five slots leave SecondaryStat4 and
                        // SecondaryStat5 hidden.
                        for(int i=0; i<lRune.countUniqueSecondaryStats() && i<mGORuneSecondaryStats.Count; ++i)
                        {
                            mGORuneSecondaryStats[i].GetComponent<RuneStat>().configAsSecondaryStat(lRune, i);
                        }
                    }
                }
            }
        }
	}    
}
