/*
 * Shows a special dungeon level's detail popup, with its title, lore, thumbnail, energy cost,
 * enemy list and loot list, and starts the level when Play is pressed. setUp must run first: it
 * finds the named child objects, wires the close and play buttons, fills the play button and the
 * two scroll lists, then translates the texts. play sends the level and difficulty data to the
 * team-selection state, and when that change completes the map detail screen is closed. The caller
 * provides the close action and calls update to keep the shown energy current.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * 
 * 
 * Monstres: monstres amb els que has de jugar - components implementant la interficie IUIReward.
 * Loot: premis que pots guanyar - components implementant la interficie IUIReward.
 * 
 * 
 * */
public class ScreenMapSDDetailMapLoot : MonoBehaviour
{
	// Private members
	private GameObject mGOTitlePopup;
	private GameObject mGOLoreText;
	private GameObject mGOEnergy;
	private GameObject mGOButtonPlay;
	private GameObject mGOInfoTextNotEnoughEnergy;
	
	private SpecialDungeonManager.TDifficultyLevel mLevelEasy;
	private SpecialDungeonManager.TLevel mLevel;
	private UIScrollList mEnemiesBox;
	private UIScrollList mLootBox;
	
	private System.Action mCallbackWhenCloseInfo;
	
	private bool mFirstTime = true;

	public bool IsFullyLoaded
	{
		get
		{
			// A list that has not been created counts as loaded, so this is true before setUp has
			// built any list.
			return (mEnemiesBox != null? mEnemiesBox.Loaded: true) && (mLootBox != null? mLootBox.Loaded: true);
		}
	}

	/// <summary>
	/// Scans the loot list in display order and returns the first entry whose Reward component has
	/// the given type, or null if there is no list or no entry matches.
	/// </summary>
	public GameObject getFirstRewardOfType(IUIReward.eRewardType _type)
	{
		if (mLootBox != null)
		{
			for (int a = 0; a < mLootBox.Count; a++)
			{	
				GameObject tGO = mLootBox.getAt(a);
				if (tGO != null && tGO.GetComponent<Reward>() != null && tGO.GetComponent<Reward>().Type == _type)
				{
					return tGO;
				}
			}
		}
		return null;
	}
	
	private void selectEasy()
	{
		if (mLevelEasy != null)
		{
			__configPlayButton();
		}
	}
	
	private void back()
	{
		if (mCallbackWhenCloseInfo != null)
		{
			mCallbackWhenCloseInfo();
		}
	}
	
	public void play()
	{
		__play(mLevelEasy);
	}
	
	private void __play(SpecialDungeonManager.TDifficultyLevel _level)
	{
		if (_level != null)
		{
			// Every argument is passed as a string: the level sku, the difficulty sku, "True", the
			// enemy-avatar flag and the energy cost.
			ManagerGameFlow.getThis().changeState(
			ManagerGameFlow.eGameState.E_TEAM_SELECTION,
			__playDone,
			mLevel.Sku,
			_level.Sku,
			true.ToString(),
			_level.UseEnemyAvatar.ToString(),
			_level.Energy.ToString());
		}
	}

	private void __playDone()
	{
		// The map detail screen is looked up only if it exists, and closed only if it has a
		// ScreenMapDetail component.
		if (ScreenManager.Instance.exists("MapDetail"))
		{			
			GameObject tGO = ScreenManager.Instance.enqueue("MapDetail", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			
			if (tGO.GetComponent<ScreenMapDetail>() != null)
			{
				tGO.GetComponent<ScreenMapDetail>().close();
			}
		}
	}

	
	private void __configPlayButton()
	{
		if (mGOButtonPlay != null)
		{
			if (mLevelEasy != null)
			{
				Transform[] mChildren = mGOButtonPlay.GetComponentsInChildren<Transform>();
				foreach(Transform t in mChildren)
				{
					if (t.name == "Amount")
					{
						t.GetComponent<Text>().text = mLevelEasy.Energy.ToString();
					}
				}
				// Play is enabled only when the player has enough energy, so with 5 energy and a
				// cost of 6 the button is disabled.
				mGOButtonPlay.GetComponent<Button>().interactable = PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) >= mLevelEasy.Energy;
			}
		
			// The old lists are cleaned before being replaced, so a repeated setUp does not leave
			// the previous level's entries behind.
			if (mEnemiesBox != null)
			{
				mEnemiesBox.clean();
			}
			if (mLootBox != null)
			{
				mLootBox.clean();
			}

			mEnemiesBox = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, false, false, string.Empty, "Enemies", UIScrollListFilterClass.idMapEnemies(false, mLevelEasy, CreatureStats.eMode.E_NONE));
			mLootBox = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, true, true, false, string.Empty, "Loot", UIScrollListFilterClass.idMapLoot(false, mLevelEasy));
		}
	}
	
	public void setCallbackWhenClose(System.Action _callbackWhenCloseInfo)
	{
		mCallbackWhenCloseInfo = _callbackWhenCloseInfo;
	}
	
	public void setUp(string _levelSku)
	{		
		GameObject tGOAvailableEnergy = null;
		// If either the region or the level is not found, the popup closes itself through back()
		// instead of showing partial data.
		SpecialDungeonManager.TRegion tRegion = SpecialDungeonManager.Instance.getRegionWithLevel(_levelSku);
		mLevel = SpecialDungeonManager.Instance.getLevel(_levelSku);
		if (mLevel != null && tRegion != null)
		{
			mLevelEasy = SpecialDungeonManager.Instance.getDifficultyLevel(mLevel.Level);

			Transform[] mChildren = GetComponentsInChildren<Transform>();
			foreach(Transform t in mChildren)
			{
				if (t.name == "LevelName")
				{
					mGOTitlePopup = t.gameObject;
				}
				else if (t.name == "AvailableEnergy")
				{
					tGOAvailableEnergy = t.gameObject;
				}
				else if (t.name == "ButtonClose")
				{
					// mFirstTime guards the listener setup, so reusing the popup for another level
					// does not add a second handler that would fire twice per click.
					if (mFirstTime)
					{
						t.GetComponent<Button>().onClick.AddListener(() => back());
					}
				}
				else if (t.name == "ButtonPlay")
				{
					mGOButtonPlay = t.gameObject;
					if (mFirstTime)
					{
						mGOButtonPlay.GetComponent<Button>().onClick.AddListener(() => play());
					}
				}
				else if (t.name == "LevelThumb")
				{
					t.GetComponent<Image>().sprite = Resources.Load<Sprite>("Scene/Backgrounds/" + mLevel.Path + "/UI/thumb");
				}
				else if (t.name == "LoreText")
				{
					mGOLoreText = t.gameObject;
				}
				else if (t.name == "InfoTextNotEnoughEnergy")
				{
					mGOInfoTextNotEnoughEnergy = t.gameObject;
				}
			}
			
			// This runs after the child scan because it needs mGOButtonPlay, and translate needs
			// the title, lore and info text objects found there.
			__configPlayButton();
			
			translate();
			
			
			if (tGOAvailableEnergy != null)
			{
				mChildren = tGOAvailableEnergy.GetComponentsInChildren<Transform>();
				foreach(Transform t in mChildren)
				{
					if (t.name == "Text")
					{
						mGOEnergy = t.gameObject;
					}
				}
			}
			
			if (mFirstTime)
			{
				selectEasy();
				mFirstTime = false;
			}
		}
		else
		{
			back();
		}
	}
	
	/// <summary>
	/// Nothing here is called every frame, so the energy text only changes when a caller invokes
	/// this.
	/// </summary>
	public void update()
	{
		if (mGOEnergy != null)
		{
			mGOEnergy.GetComponent<Text>().text = PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY).ToString();
		}
	}
	
	public void translate()
	{
		if (mLevel != null)
		{
			if (mGOTitlePopup != null)
			{
				mGOTitlePopup.GetComponent<Text>().text = TranslationsManager.Instance.get(mLevel.Name);
			}
			
			if (mGOLoreText != null)
			{
				mGOLoreText.GetComponent<Text>().text = TranslationsManager.Instance.get(mLevel.LoreTID);
			}
			
			if (mGOInfoTextNotEnoughEnergy != null && mLevelEasy != null)
			{
				// An alpha of 0 hides the warning when the player has enough energy.
				mGOInfoTextNotEnoughEnergy.GetComponent<CanvasGroup>().alpha = PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) >= mLevelEasy.Energy? 0: 1;
				mGOInfoTextNotEnoughEnergy.GetComponent<Text>().text = TranslationsManager.Instance.get(
																			"TID_GO_TO_SHOP_TITLE_CURRENCY",
																			 Currency.fullName(Currency.eType.E_ENERGY, mLevelEasy.Energy != 1),
																			 string.Empty,
																			 string.Empty
																			 );
			}
		}
	}
}
