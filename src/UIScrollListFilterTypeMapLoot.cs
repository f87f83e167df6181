using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Displays the loot of a difficulty level
public class UIScrollListFilterTypeMapLoot : UIScrollListFilterTypeMap
{
	//---------------------------------------------------------------------------------------------
	// Members
	//---------------------------------------------------------------------------------------------

	//< Difficulty level to extract from
	private LevelManager.TDifficultyLevel mDifficultyLevel = null;
	/// <summary>
	/// Only one level is set. The special-dungeon constructor leaves both flags true, but they are
	/// read only for the normal level.
	/// </summary>
	private SpecialDungeonManager.TDifficultyLevel mSDDifficultyLevel = null;
	private bool mNormal = true;
	private bool mInstant = true;

	//< Script that configures popup tooltips
	private GameObject mGOTooltipAnchor = null;

	//---------------------------------------------------------------------------------------------
	// Public methods
	//---------------------------------------------------------------------------------------------

	/// Constructor
	private UIScrollListFilterTypeMapLoot()
	{

	}

	/// Constructor
	/// <param name="_difficultyLevel">Difficulty level to extract from</param>
	/// <param name="_goTooltipAnchor">Anchor that will make the popups be shown in the correct scope</param>
	public UIScrollListFilterTypeMapLoot(bool _inverse, LevelManager.TDifficultyLevel _difficultyLevel, bool _normal, bool _instant, GameObject _goTooltipAnchor)
	{
		// _inverse is accepted but is not stored by either constructor.
		mDifficultyLevel = _difficultyLevel;
		mNormal = _normal;
		mInstant = _instant;
		mGOTooltipAnchor = _goTooltipAnchor;
	}

	public UIScrollListFilterTypeMapLoot(bool _inverse, SpecialDungeonManager.TDifficultyLevel _difficultyLevel, GameObject _goTooltipAnchor)
	{
		mSDDifficultyLevel = _difficultyLevel;
		mGOTooltipAnchor = _goTooltipAnchor;
	}

	/// <summary>
	/// Fill the specified _box with elements using _selected as the selected filter
	/// </summary>
	/// <param name="_box">The scroll box to fill with elements</param>
	/// <param name="_selected">Selected filter</param>
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected 	= _selected;
		mLoaded 	= false;

		if (_box != null)
		{
			if (mDifficultyLevel != null || mSDDifficultyLevel != null)
			{
				// Clearing first makes a refill replace the previous loot.
				_box.clear();

				// With both flags off, the string stays empty and nothing is added.
				string lJSON = string.Empty;

				if (mDifficultyLevel != null)
				{
					if (mNormal)
					{
						lJSON = mDifficultyLevel.Rewards;
					}

					if (mInstant)
					{
						// The semicolon is added only when normal rewards came first. For example,
						// "x" and "y" give "x;y", and an instant-only string "y" gets no
						// separator.
						if (lJSON != string.Empty) lJSON += ";";

						lJSON += mDifficultyLevel.RewardsInstant;
					}
				}
				else if (mSDDifficultyLevel != null)
				{
					lJSON = mSDDifficultyLevel.Rewards;
				}

				// A null or empty reward string leaves the box cleared but empty.
				if (lJSON != null && lJSON != string.Empty)
				{
					// The rewards are parsed for both victory types, using the constant arguments
					// 0 and 1.
					List<IProcessedReward> lRewards = UIRewardsHelper.getRewardsDict(lJSON, IUIReward.eVictoryType.E_BOTH, 0, 1);
					UIRewardsHelper.addRewardsToBox(_box, lRewards, UIRewardsHelper.eUIType.E_GRID, mGOTooltipAnchor);
				}
			}
		}

		// This is set even when no level was given.
		mLoaded = true;

		yield return null;
	}
		
	/// Recreates _go element with its parameters
	public override void recreateElement(GameObject _go, ScrollBox _box)
	{
	}

	/// Callback that will get called on update
	public override void update()
	{
	}
}
