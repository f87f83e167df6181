/*
 * Drives the right side of the god altar screen with the same four named sub-panels as the left
 * side: level up, rank up, skill up and evolve. configure() looks them up by name, checks for each
 * script and a CanvasGroup, configures them, then builds the tab list and shows tab 0.
 * setCreatureSku() forwards the creature to all four panels, but only after setup has succeeded.
 * The selected spell is read from the skill up panel, and translate() refreshes text on the skill
 * up and evolve panels only.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenGodAltarRightPanel : MonoBehaviour
{
	/// <summary>
	/// Ordered LevelUp, RankUp, SkillUp, Evolve; this order is what setTab indexes. It stays null
	/// until configure passes every check.
	/// </summary>
	private List<GameObject> mTabs = null;
	// needed sub panels
	private GameObject mGOEvolvePanel = null;
	private GameObject mGORankUpPanel = null;
	private GameObject mGOSkillUpPanel = null;
	private GameObject mGOLevelUpPanel = null;
	private bool mInitialized = false;

	public string SelectedSpellSku
	{
		get
		{
			// Returns an empty string instead of failing when the skill up panel or its script is
			// missing, for example before configure has run.
			if( mGOSkillUpPanel != null && mGOSkillUpPanel.GetComponent<ScreenGodAltarRightSkillUp>() != null )
			{
				return mGOSkillUpPanel.GetComponent<ScreenGodAltarRightSkillUp>().SelectedSpellSku;
			}

			return string.Empty;
		}
	}

	public void configure()
	{
		// Includes this object itself; if several children share a name, the last one found is
		// used.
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
		}

		// An early return leaves mTabs null and mInitialized false, so setTab and setCreatureSku
		// then do nothing.
		if( mGOEvolvePanel == null || mGORankUpPanel == null || mGOSkillUpPanel == null || mGOLevelUpPanel == null )
		{
			return;
		}

		if( mGOEvolvePanel.GetComponent<ScreenGodAltarRightEvolve>() == null || mGOEvolvePanel.GetComponent<CanvasGroup>() == null )
		{
			return;
		}

		if( mGORankUpPanel.GetComponent<ScreenGodAltarRightRankUp>() == null || mGORankUpPanel.GetComponent<CanvasGroup>() == null )
		{
			return;
		}

		if( mGOSkillUpPanel.GetComponent<ScreenGodAltarRightSkillUp>() == null || mGOSkillUpPanel.GetComponent<CanvasGroup>() == null )
		{
			return;
		}

		if( mGOLevelUpPanel.GetComponent<ScreenGodAltarRightLevelUp>() == null || mGOLevelUpPanel.GetComponent<CanvasGroup>() == null )
		{
			return;
		}

		mGOSkillUpPanel.GetComponent<ScreenGodAltarRightSkillUp>().configure();
		mGORankUpPanel.GetComponent<ScreenGodAltarRightRankUp>().configure();
		mGOEvolvePanel.GetComponent<ScreenGodAltarRightEvolve>().configure();
		mGOLevelUpPanel.GetComponent<ScreenGodAltarRightLevelUp>().configure();

		mTabs = new List<GameObject>();
		mTabs.Add( mGOLevelUpPanel );
		mTabs.Add( mGORankUpPanel );
		mTabs.Add( mGOSkillUpPanel );
		mTabs.Add( mGOEvolvePanel );

		// Shows LevelUp first.
		setTab( 0 );

		mInitialized = true;
	}

	public void setCreatureSku( string _creatureSku )
	{
		// Because of this guard, the GetComponent results below are the components configure
		// already verified.
		if( mInitialized )
		{
			mGOSkillUpPanel.GetComponent<ScreenGodAltarRightSkillUp>().setCreatureSku( _creatureSku );
			mGORankUpPanel.GetComponent<ScreenGodAltarRightRankUp>().setCreatureSku( _creatureSku );
			mGOEvolvePanel.GetComponent<ScreenGodAltarRightEvolve>().setCreatureSku( _creatureSku );
			mGOLevelUpPanel.GetComponent<ScreenGodAltarRightLevelUp>().setCreatureSku( _creatureSku );
		}
	}

	public void setTab( int _idx )
	{
		// An index outside 0..3 changes nothing.
		if( mTabs != null && _idx >= 0 && _idx < mTabs.Count )
		{
			for( int i = 0; i < mTabs.Count; i++ )
			{
				// Only the chosen tab is visible and receives input. Hidden tabs also stop
				// blocking raycasts, so they cannot take clicks meant for the visible one.
				mTabs[i].GetComponent<CanvasGroup>().alpha = (i == _idx)? 1.0f : 0.0f;
				mTabs[i].GetComponent<CanvasGroup>().interactable = (i == _idx);
				mTabs[i].GetComponent<CanvasGroup>().blocksRaycasts = (i == _idx);
			}
		}
	}

	public void translate()
	{
		// Each panel is checked separately, so translate is safe to call before configure.
		if( mGOSkillUpPanel != null && mGOSkillUpPanel.GetComponent<ScreenGodAltarRightSkillUp>() != null )
		{
			mGOSkillUpPanel.GetComponent<ScreenGodAltarRightSkillUp>().translate();
		}

		if( mGOEvolvePanel != null && mGOEvolvePanel.GetComponent<ScreenGodAltarRightEvolve>() != null )
		{
			mGOEvolvePanel.GetComponent<ScreenGodAltarRightEvolve>().translate();
		}
	}
}
