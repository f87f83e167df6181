/*
 * Drives the left side of the god altar screen, which holds four sub-panels (level up, rank up,
 * skill up and evolve) plus an optional creature info block. configure() finds these children by
 * their object names and checks that each sub-panel has its script and a CanvasGroup. It then
 * configures the four sub-panels, builds the tab list, shows the first tab and only then marks
 * itself initialized. setCreatureSku() and setTab() rely on that state and do nothing until
 * configure() has fully succeeded.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenGodAltarLeftPanel : MonoBehaviour
{
	/// <summary>
	/// Tab order that setTab indexes into: 0 LevelUp, 1 RankUp, 2 SkillUp, 3 Evolve; stays null
	/// until configure passes every check.
	/// </summary>
	private List<GameObject> mTabs = null;
	
	// needed sub panels
	private GameObject mGOCreatureInfo = null;
	private GameObject mGOEvolvePanel = null;
	private GameObject mGORankUpPanel = null;
	private GameObject mGOSkillUpPanel = null;
	private GameObject mGOLevelUpPanel = null;
	private bool mInitialized = false;

	/// <summary>
	/// configure does not require CreatureInfo, so a missing object or missing CreatureBasicInfo is
	/// skipped without error.
	/// </summary>
	private void __configCreatureInfo( string _sku )
	{
		if( mGOCreatureInfo != null && mGOCreatureInfo.GetComponent<CreatureBasicInfo>() != null )
		{
			mGOCreatureInfo.GetComponent<CreatureBasicInfo>().setUp( _sku, true );
		}
	}

	public void configure()
	{
		// The search includes this object itself, and if two children share a name, the one found
		// last wins.
		Transform[] gos = gameObject.GetComponentsInChildren<Transform>();

		foreach( Transform trans in gos )
		{
			if( trans.name == "Evolve" )
			{
				mGOEvolvePanel = trans.gameObject;
			}
			else if( trans.name == "RankUp" )
			{
				mGORankUpPanel = trans.gameObject;
			}
			else if( trans.name == "SkillUp" )
			{
				mGOSkillUpPanel = trans.gameObject;
			}
			else if( trans.name == "LevelUp" )
			{
				mGOLevelUpPanel = trans.gameObject;
			}
			else if( trans.name == "CreatureInfo" )
			{
				mGOCreatureInfo = trans.gameObject;
			}
		}

		// Any early return below leaves mInitialized false and mTabs null.
		if( mGOEvolvePanel == null || mGORankUpPanel == null || mGOSkillUpPanel == null || mGOLevelUpPanel == null )
		{
			return;
		}

		if( mGOEvolvePanel.GetComponent<ScreenGodAltarLeftEvolve>() == null || mGOEvolvePanel.GetComponent<CanvasGroup>() == null )
		{
			return;
		}

		if( mGORankUpPanel.GetComponent<ScreenGodAltarLeftRankUp>() == null || mGORankUpPanel.GetComponent<CanvasGroup>() == null )
		{
			return;
		}

		if( mGOSkillUpPanel.GetComponent<ScreenGodAltarLeftSkillUp>() == null || mGOSkillUpPanel.GetComponent<CanvasGroup>() == null )
		{
			return;
		}

		if( mGOLevelUpPanel.GetComponent<ScreenGodAltarLeftLevelUp>() == null || mGOLevelUpPanel.GetComponent<CanvasGroup>() == null )
		{
			return;
		}

		mGOSkillUpPanel.GetComponent<ScreenGodAltarLeftSkillUp>().configure();
		mGORankUpPanel.GetComponent<ScreenGodAltarLeftRankUp>().configure();
		mGOEvolvePanel.GetComponent<ScreenGodAltarLeftEvolve>().configure();
		mGOLevelUpPanel.GetComponent<ScreenGodAltarLeftLevelUp>().configure();

		mTabs = new List<GameObject>();
		mTabs.Add( mGOLevelUpPanel );
		mTabs.Add( mGORankUpPanel );
		mTabs.Add( mGOSkillUpPanel );
		mTabs.Add( mGOEvolvePanel );

		// Index 0 is LevelUp, so that panel is the one shown after setup.
		setTab( 0 );

		mInitialized = true;
	}

	public void setCreatureSku( string _creatureSku )
	{
		// Once initialized, every sub-panel script was verified in configure, so these
		// GetComponent calls return components.
		if( mInitialized )
		{
			__configCreatureInfo( _creatureSku );
			mGOSkillUpPanel.GetComponent<ScreenGodAltarLeftSkillUp>().setCreatureSku( _creatureSku );
			mGORankUpPanel.GetComponent<ScreenGodAltarLeftRankUp>().setCreatureSku( _creatureSku );
			mGOEvolvePanel.GetComponent<ScreenGodAltarLeftEvolve>().setCreatureSku( _creatureSku );
			mGOLevelUpPanel.GetComponent<ScreenGodAltarLeftLevelUp>().setCreatureSku( _creatureSku );
		}
	}

	public void setTab( int _idx )
	{
		// An out-of-range index such as -1 or 4 leaves the current visibility unchanged.
		if( mTabs != null && _idx >= 0 && _idx < mTabs.Count )
		{
			for( int i = 0; i < mTabs.Count; i++ )
			{
				// For example, setTab(2) makes SkillUp fully visible and clickable, and hides the
				// other three so they no longer catch clicks.
				mTabs[i].GetComponent<CanvasGroup>().alpha = (i == _idx)? 1.0f : 0.0f;
				mTabs[i].GetComponent<CanvasGroup>().interactable = (i == _idx);
				mTabs[i].GetComponent<CanvasGroup>().blocksRaycasts = (i == _idx);
			}
		}
	}

	public void translate()
	{
	}
}
