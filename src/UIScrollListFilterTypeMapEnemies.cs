using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// Displays the enemies of a difficulty level
public class UIScrollListFilterTypeMapEnemies : UIScrollListFilterTypeMap
{
	//---------------------------------------------------------------------------------------------
	// Members
	//---------------------------------------------------------------------------------------------

	//< Difficulty level to extract from
	private LevelManager.TDifficultyLevel mDifficultyLevel = null;
	/// <summary>
	/// Only one of the two difficulty levels is set, depending on which constructor was used; the
	/// normal level is checked first.
	/// </summary>
	private SpecialDungeonManager.TDifficultyLevel mSDDifficultyLevel = null;
	private bool mInverse = false;

	//< UI Mode
	private CreatureStats.eMode mMode = CreatureStats.eMode.E_NONE;

	//---------------------------------------------------------------------------------------------
	// Public methods
	//---------------------------------------------------------------------------------------------

	/// Constructor
	private UIScrollListFilterTypeMapEnemies()
	{

	}

	/// Constructor
	/// <param name="_difficultyLevel">Difficulty level to extract from</param>
	public UIScrollListFilterTypeMapEnemies(bool _inverse, LevelManager.TDifficultyLevel _difficultyLevel, CreatureStats.eMode _mode)
	{
		// The normal-level constructor, paired with the special-dungeon constructor below.
		mDifficultyLevel = _difficultyLevel;
		mInverse = _inverse;
		mMode = _mode;
	}

	public UIScrollListFilterTypeMapEnemies(bool _inverse, SpecialDungeonManager.TDifficultyLevel _difficultyLevel, CreatureStats.eMode _mode)
	{
		mSDDifficultyLevel = _difficultyLevel;
		mInverse = _inverse;
		mMode = _mode;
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
				// The box is cleared only when there is a level to show, so a refill replaces the
				// old cards.
				_box.clear();

				// The wave count comes from whichever level was set; with none set, the count
				// stays 0.
				int waves = 0;
				if (mDifficultyLevel != null)
				{
					waves = mDifficultyLevel.CountWaves;
				}
				else if (mSDDifficultyLevel != null)
				{
					waves = mSDDifficultyLevel.CountWaves;
				}

				List<string> shownSkus = new List<string>();
				for(int i = 0; i < waves; ++i)
				{
					string waveSku = string.Empty;

					if (mDifficultyLevel != null)
					{
						waveSku = mDifficultyLevel.getWaveSkuAt(i);
					}
					else if (mSDDifficultyLevel != null)
					{
						waveSku = mSDDifficultyLevel.getWaveSkuAt(i);
					}

					// Empty or null wave skus are skipped.
					if (waveSku != string.Empty && waveSku != null)
					{
						// The sku list is rebuilt for each wave and duplicates are removed within
						// a wave; enemies already shown by an earlier wave are skipped below. For
						// example, waves [a,a,b] and [b] produce the cards a, b.
						List<string> skus = new List<string>();

						if (mDifficultyLevel != null)
						{
							LevelManager.TWave lWave = LevelManager.Instance.getWave(waveSku);
							if (lWave != null && lWave.EnemiesSkus != null)
							{
								foreach(string sku in lWave.EnemiesSkus)
								{
									if (!skus.Contains(sku))
									{
										skus.Add(sku);
									}
								}
							}
						}
						else if (mSDDifficultyLevel != null)
						{
							SpecialDungeonManager.TWave lWave = SpecialDungeonManager.Instance.getWave(waveSku);
							if (lWave != null && lWave.EnemiesSkus != null)
							{
								foreach(string sku in lWave.EnemiesSkus)
								{
									if (!skus.Contains(sku))
									{
										skus.Add(sku);
									}
								}
							}
						}

						// Inverse reverses the enemies within each wave, not the order of the
						// waves.
						if (mInverse) skus.Reverse();

						foreach(string sku in skus)
						{
						    if (shownSkus.Contains(sku)) continue;
						    shownSkus.Add(sku);

						    // The loop yields each frame while the prefab loads, so cards show up
						    // gradually.
						    ResourceRequest lRequest = Resources.LoadAsync("UI/Prefabs/Lists/ListCreatureCircularCard");
						    while (!lRequest.isDone)
						        yield return 0;

						    if (lRequest.asset != null)
						    {
						        GameObject lElement = MonoBehaviour.Instantiate(lRequest.asset) as GameObject;
						        // Enemy cards are shown at 75% of the prefab's scale.
						        lElement.transform.localScale = Vector3.one * 0.75f;
						        lElement.GetComponent<ListCreatureCircularCard>().setUp(sku, mMode, false, false);
						        _box.add(lElement, true);
						    }
						}
					}
				}
			}
		}

		// This is set after every wave has been processed.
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
