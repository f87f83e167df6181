/*
 * Runs the difficulty and loot panel inside a map level's detail popup. setUp looks up the level
 * and its easy, medium and hard entries, then finds child objects by name and wires their click
 * listeners. On its first call it also picks a starting difficulty. Each select method stores
 * mPlayingLevel and calls __configPlayButton, which sets the energy cost, rebuilds the enemy and
 * loot lists and turns the play and instant buttons on or off. play and playInstant use
 * mPlayingLevel to change the game flow state, while update and translate refresh the texts.
 * Callbacks set from outside are told when the panel closes and when the difficulty changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenMapDetailMapLoot : MonoBehaviour 
{
	// Members
	private GameObject mGOTitlePopup;
	private GameObject mGOLoreText;
	private GameObject mGOEnergy;
	private GameObject mGOButtonPlay;
	private GameObject mGOButtonInstant;
	private GameObject mGOButtonEasy;
	private GameObject mGOButtonMedium;
	private GameObject mGOButtonHard;
	private GameObject mGOInfoTextNotEnoughEnergy;
	private GameObject mGOInfoText;
	/// <summary>
	/// Filled by setUp from mLevel's three difficulty references. Each stays null when that
	/// difficulty does not resolve, and then every select and play path for it does nothing.
	/// </summary>
	private LevelManager.TDifficultyLevel mLevelEasy = null;
	private LevelManager.TDifficultyLevel mLevelMedium = null;
	private LevelManager.TDifficultyLevel mLevelHard = null;
	private LevelManager.TLevel mLevel = null;
	/// <summary>
	/// The chosen difficulty, read by play, playInstant, __configPlayButton and translate. It
	/// starts as easy, so the first setUp builds the panel for easy before any selection is made.
	/// </summary>
	private LevelManager.TLevel.eDifficultyLevel mPlayingLevel = LevelManager.TLevel.eDifficultyLevel.E_EASY;
	/// <summary>
	/// Both lists are replaced on every __configPlayButton call, after the old ones are cleaned.
	/// </summary>
	private UIScrollList mEnemiesBox = null;
	private UIScrollList mLootBox = null;
	/// <summary>
	/// Lets only the first setUp call choose a starting difficulty. Later calls keep the current
	/// mPlayingLevel.
	/// </summary>
	private bool mFirstTime = true;
	private Action mCallbackWhenCloseInfo = null;
	private Action<LevelManager.TLevel.eDifficultyLevel> mCallbackWhenDifficultyChanges = null;

	public bool IsFullyLoaded
	{
		get
		{
			// A list that has not been created yet counts as loaded, so this is true before
			// __configPlayButton first runs.
			return (mEnemiesBox != null ? mEnemiesBox.Loaded : true) 
				&& (mLootBox != null ? mLootBox.Loaded : true);
		}
	}

	private readonly Color BUTTON_ACTIVE_COLOR = new Color(0.254902f, 0.2156863f, 0.1411765f, 1.0f);

	// Change the images of a button
	private void __setButtonImagesEnabled(GameObject _button, bool _enabled)
	{
		if (_button != null)
		{
			GameObject buttonCheck = null;
			GameObject buttonIcon = null;
			Transform[] children = _button.GetComponentsInChildren<Transform>();
			foreach (Transform iter in children)
			{
				if (iter.name == "BG")
				{
					iter.GetComponent<Image>().color = _enabled ? 
						new Color(216.0f / 255.0f, 164.0f / 255.0f, 141.0f / 255.0f, 200.0f / 255.0f) :
						new Color(1.0f, 1.0f, 1.0f, 20.0f / 255.0f);
				}
				else if (iter.name == "CheckBox")
				{
					iter.GetComponent<Image>().sprite = Resources.Load<Sprite>(_enabled ? "UI/Assets/Buttons/Rounded/creme-up" : "UI/Assets/Buttons/Rounded/gray-up");
					buttonCheck = iter.gameObject;
				}
				else if (iter.name == "Icon")
				{
					buttonIcon = iter.gameObject;
				}
			}
			// The icon tint follows the CheckBox Button's interactable flag, not _enabled. It is
			// only set when both a CheckBox and an Icon child were found.
			if (buttonCheck != null && buttonIcon != null)
			{
				buttonIcon.GetComponent<RawImage>().color = buttonCheck.GetComponent<Button>().interactable ? Color.white : new Color(0.7568628f, 0.7568628f, 0.7568628f, 0.0f);
			}
		}
	}

	// Change the buttons state
	private void __setButtonEnabled(GameObject _button, bool _enabled)
	{
		if (_button != null)
		{
			Transform[] children = _button.GetComponentsInChildren<Transform>();
			foreach (Transform iter in children)
			{
				if (iter.name == "CheckBox")
				{
					iter.GetComponent<Button>().interactable = _enabled;
				}
			}

			string soundToSearch = _enabled ? "/click" : "/disabled_click";
			int idToUse = 0;
			// The loop keeps the last index whose name contains the search text, so the highest
			// match wins and id 0 is used when nothing matches. "/disabled_click" does not contain
			// "/click", because the underscore stands before "click", so the two searches stay
			// apart.
			for (int iSound = 0; iSound < ButtonSound.SOUNDS.Length; ++iSound)
			{
				if (ButtonSound.SOUNDS[iSound].Contains(soundToSearch))
				{
					idToUse = iSound;
				}
			}
			_button.GetComponent<ButtonSound>().mSFXId = idToUse;

			// Disabling also greys the images. Enabling leaves the images to the select methods.
			if (!_enabled)
			{
				__setButtonImagesEnabled(_button, false);
			}
		}
	}

	/// <summary>
	/// Public way to pick a difficulty. Values outside the three cases are ignored, and picking a
	/// difficulty whose entry is null changes nothing.
	/// </summary>
	public void selectLevel(LevelManager.TLevel.eDifficultyLevel _level)
	{
		switch (_level)
		{
		case LevelManager.TLevel.eDifficultyLevel.E_EASY:
			selectEasy();
			break;
		case LevelManager.TLevel.eDifficultyLevel.E_MEDIUM:
			selectMedium();
			break;
		case LevelManager.TLevel.eDifficultyLevel.E_HARD:
			selectHard();
			break;
		}
	}

	// Select the difficult of the level
	private void selectEasy()
	{
		if (mLevelEasy != null)
		{
			// mPlayingLevel must be set before __configPlayButton, which reads it to choose the
			// cost and the lists. If mLevelEasy is null, the old selection stays and no callback
			// fires.
			mPlayingLevel = LevelManager.TLevel.eDifficultyLevel.E_EASY;
			__configPlayButton();
			__setButtonImagesEnabled(mGOButtonEasy, true);
			__setButtonImagesEnabled(mGOButtonMedium, false);
			__setButtonImagesEnabled(mGOButtonHard, false);
			if (mCallbackWhenDifficultyChanges != null)
			{
				mCallbackWhenDifficultyChanges(LevelManager.TLevel.eDifficultyLevel.E_EASY);
			}
		}
	}
	
	// Select the difficult of the level
	private void selectMedium()
	{
		if (mLevelMedium != null)
		{
			mPlayingLevel = LevelManager.TLevel.eDifficultyLevel.E_MEDIUM;
			__configPlayButton();
			__setButtonImagesEnabled(mGOButtonEasy, false);
			__setButtonImagesEnabled(mGOButtonMedium, true);
			__setButtonImagesEnabled(mGOButtonHard, false);
			if (mCallbackWhenDifficultyChanges != null)
			{
				mCallbackWhenDifficultyChanges(LevelManager.TLevel.eDifficultyLevel.E_MEDIUM);
			}
		}
	}
	
	// Select the difficult of the level
	private void selectHard()
	{
		if (mLevelHard != null)
		{
			mPlayingLevel = LevelManager.TLevel.eDifficultyLevel.E_HARD;
			__configPlayButton();
			__setButtonImagesEnabled(mGOButtonEasy, false);
			__setButtonImagesEnabled(mGOButtonMedium, false);
			__setButtonImagesEnabled(mGOButtonHard, true);
			if (mCallbackWhenDifficultyChanges != null)
			{
				mCallbackWhenDifficultyChanges(LevelManager.TLevel.eDifficultyLevel.E_HARD);
			}
		}
	}

	// Back to the Main
	private void back()
	{
		if (mCallbackWhenCloseInfo != null)
		{
			mCallbackWhenCloseInfo();
		}
	}
	
	// Enqueue the play screen
	public void play()
	{
		// Passes the entry for the current difficulty, and __play ignores a null one.
		switch (mPlayingLevel)
		{
		case LevelManager.TLevel.eDifficultyLevel.E_EASY:
			__play(mLevelEasy);
			break;
		case LevelManager.TLevel.eDifficultyLevel.E_MEDIUM:
			__play(mLevelMedium);
			break;
		case LevelManager.TLevel.eDifficultyLevel.E_HARD:
			__play(mLevelHard);
			break;
		}
	}

	public void playInstant()
	{
		switch (mPlayingLevel)
		{
		case LevelManager.TLevel.eDifficultyLevel.E_EASY:
			__playInstant(mLevelEasy);
			break;
		case LevelManager.TLevel.eDifficultyLevel.E_MEDIUM:
			__playInstant(mLevelMedium);
			break;
		case LevelManager.TLevel.eDifficultyLevel.E_HARD:
			__playInstant(mLevelHard);
			break;
		}
	}

	/// <summary>
	/// Scans the loot list in index order and returns the first entry whose Reward component has
	/// the given type. It returns null when no list exists or nothing matches.
	/// </summary>
	public GameObject getFirstRewardOfType(IUIReward.eRewardType _type)
	{
		if (mLootBox != null)
		{
			for (int iReward = 0; iReward < mLootBox.Count; ++iReward)
			{
				GameObject go = mLootBox.getAt(iReward);
				if (go != null && go.GetComponent<Reward>() != null && go.GetComponent<Reward>().Type == _type)
				{
					return go;
				}
			}
		}
		return null;
	}

	private void __playInstant(LevelManager.TDifficultyLevel _level)
	{
		if (_level != null)
		{
			// Instant play passes only the difficulty's Sku, with no completion callback.
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_PLAY_INSTANT_TICKETS, null, _level.Sku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
		}
	}
	
	// Enqueue the play screen
	private void __play(LevelManager.TDifficultyLevel _level)
	{
		if (_level != null)
		{
			// Passes the level Sku, the difficulty Sku and three values as strings, in this order:
			// true, the enemy-avatar flag and the energy cost. __playDone is the completion
			// callback.
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_TEAM_SELECTION, __playDone, mLevel.Sku, _level.Sku, true.ToString(), _level.UseEnemyAvatar.ToString(), _level.Energy.ToString(), string.Empty);
		}
	}

	private void __playDone()
	{
		// Runs only when a "MapDetail" screen exists. It gets that screen's object through enqueue
		// and closes its ScreenMapDetail component if one is attached.
		if (ScreenManager.Instance.exists("MapDetail"))
		{
			GameObject go = ScreenManager.Instance.enqueue("MapDetail", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if (go.GetComponent<ScreenMapDetail>() != null)
			{
				go.GetComponent<ScreenMapDetail>().close();
			}
		}
	}
	
	// Config the text of the play button
	private void __configPlayButton()
	{
		// level stays null when mGOButtonPlay is missing or the chosen entry is null. In that case
		// available below is false.
		LevelManager.TDifficultyLevel level = null;
		
		if (mGOButtonPlay != null)
		{
			switch (mPlayingLevel)
			{
			case LevelManager.TLevel.eDifficultyLevel.E_EASY:
				level = mLevelEasy;
				break;
			case LevelManager.TLevel.eDifficultyLevel.E_MEDIUM:
				level = mLevelMedium;
				break;
			case LevelManager.TLevel.eDifficultyLevel.E_HARD:
				level = mLevelHard;
				break;
			}
			
			if (level != null)
			{
				Transform[] children = mGOButtonPlay.GetComponentsInChildren<Transform>();
				foreach (Transform iter in children)
				{
					if (iter.name == "Amount")
					{
						iter.GetComponent<Text>().text = level.Energy.ToString();
					}
				}
					
				// Play is clickable when energy covers the cost. For example, 5 energy against a
				// cost of 6 gives false, and 6 against 6 gives true.
				mGOButtonPlay.GetComponent<Button>().interactable = (PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) >= level.Energy);
			}

			if (mEnemiesBox != null)
			{
				mEnemiesBox.clean();
			}

			if (mLootBox != null)
			{
				mLootBox.clean();
			}

			// The old lists were cleaned above, and new ones are built for the current difficulty.
			// The loot list is built with two extra flags set that the enemies list does not use.
			mEnemiesBox = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, false, false, false, string.Empty, "Enemies", new UIScrollListFilterClass[]{UIScrollListFilterClass.idMapEnemies(false, level, CreatureStats.eMode.E_NONE)});
			mLootBox = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, true, true, false, string.Empty, "Loot", new UIScrollListFilterClass[]{UIScrollListFilterClass.idMapLoot(false, level, true, true)});
		}

		// Instant play needs at least one ticket, a resolved level, enough energy and the
		// difficulty unlocked. Short-circuit order checks level for null before reading
		// level.Energy. For example, 0 tickets gives false whatever the energy.
		bool available = PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS) > 0.0 && level != null && PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) >= level.Energy && LevelManager.Instance.difficultyLevelUnlocked(level.Sku, mPlayingLevel);

		if (mGOButtonInstant != null)
		{
			mGOButtonInstant.GetComponent<Button>().interactable = available;
		}

		if (mGOInfoText != null && mGOInfoText.GetComponent<CanvasGroup>() != null)
		{
			// The instant info text is visible (alpha 1) exactly when instant play is unavailable.
			mGOInfoText.GetComponent<CanvasGroup>().alpha = available ? 0.0f : 1.0f;
		}
	}

	public void setCallbackWhenClose(Action _callbackWhenCloseInfo)
	{
		mCallbackWhenCloseInfo = _callbackWhenCloseInfo;
	}

	public void setCallbackWhenDifficultyChanges(Action<LevelManager.TLevel.eDifficultyLevel> _callbackWhenDifficultyChanges)
	{
		mCallbackWhenDifficultyChanges = _callbackWhenDifficultyChanges;
	}

	// Set up the screen
	public void setUp(string _levelSku)
	{
		GameObject goEnergyAvailable = null;
		// When the level or its region is not found, the else branch calls back() and nothing is
		// set up.
		LevelManager.TRegion region = LevelManager.Instance.getRegionWithLevel(_levelSku);
		mLevel = LevelManager.Instance.getLevel(_levelSku);
		if (mLevel != null && region != null)
		{
			mLevelEasy = LevelManager.Instance.getDifficultyLevel(mLevel.EasyLevel);
			mLevelMedium = LevelManager.Instance.getDifficultyLevel(mLevel.MediumLevel);
			mLevelHard = LevelManager.Instance.getDifficultyLevel(mLevel.HardLevel);

			// Our gameobject contains the popup
			if (gameObject.transform.parent != null)
			{
				// Searches the parent's whole hierarchy, which includes this object and its
				// sibling difficulty buttons.
				Transform[] children = gameObject.transform.parent.GetComponentsInChildren<Transform>();
				foreach (Transform iter in children)
				{
					if (iter.name == "ButtonDifficulty01")
					{
						if (mLevelEasy != null)
						{
							Transform[] tchildren = iter.GetComponentsInChildren<Transform>();
							foreach (Transform titer in tchildren)
							{
								if (titer.name == "CheckBox")
								{
									// Listeners go on both the button and its CheckBox child, so a
									// click on either selects easy. Removing before adding keeps
									// one handler across repeated setUp calls.
									titer.GetComponent<Button>().onClick.RemoveListener(selectEasy);
									titer.GetComponent<Button>().onClick.AddListener(selectEasy);
								}
							}

							iter.GetComponent<Button>().onClick.RemoveListener(selectEasy);
							iter.GetComponent<Button>().onClick.AddListener(selectEasy);
							mGOButtonEasy = iter.gameObject;
						}
					}
					else if (iter.name == "ButtonDifficulty02")
					{
						// Medium opens only after every easy level in the region has been played.
						// Otherwise the button is disabled and mGOButtonMedium is not assigned
						// here.
						if (mLevelMedium != null && region.hasPlayedAllLevelsOnDifficulty(LevelManager.TLevel.eDifficultyLevel.E_EASY))
						{
							Transform[] tchildren = iter.GetComponentsInChildren<Transform>();
							foreach (Transform titer in tchildren)
							{
								if (titer.name == "CheckBox")
								{
									titer.GetComponent<Button>().onClick.RemoveListener(selectMedium);
									titer.GetComponent<Button>().onClick.AddListener(selectMedium);
								}
							}

							iter.GetComponent<Button>().onClick.RemoveListener(selectMedium);
							iter.GetComponent<Button>().onClick.AddListener(selectMedium);
							mGOButtonMedium = iter.gameObject;
						}
						else
						{
							__setButtonEnabled(iter.gameObject, false);
						}
					}
					else if (iter.name == "ButtonDifficulty03")
					{
						// Hard needs every level in the region played on both easy and medium.
						if (mLevelHard != null && region.hasPlayedAllLevelsOnDifficulty(LevelManager.TLevel.eDifficultyLevel.E_EASY) && region.hasPlayedAllLevelsOnDifficulty(LevelManager.TLevel.eDifficultyLevel.E_MEDIUM))
						{
							Transform[] tchildren = iter.GetComponentsInChildren<Transform>();
							foreach (Transform titer in tchildren)
							{
								if (titer.name == "CheckBox")
								{
									titer.GetComponent<Button>().onClick.RemoveListener(selectHard);
									titer.GetComponent<Button>().onClick.AddListener(selectHard);
								}
							}

							iter.GetComponent<Button>().onClick.RemoveListener(selectHard);
							iter.GetComponent<Button>().onClick.AddListener(selectHard);
							mGOButtonHard = iter.gameObject;
						}
						else
						{
							__setButtonEnabled(iter.gameObject, false);
						}
					}
				}
			}

			// Go over our children
			Transform[] components = GetComponentsInChildren<Transform>();
			foreach (Transform iter in components)
			{
				if (iter.name == "LevelName")
				{
					mGOTitlePopup = iter.gameObject;
				}
				else if (iter.name == "AvailableEnergy")
				{
					goEnergyAvailable = iter.gameObject;
				}
				else if (iter.name == "ButtonClose")
				{
					// ButtonClose, ButtonPlay and ButtonInstant remove listeners before adding
					// them, so repeated setUp calls keep a single handler per click.
					iter.GetComponent<Button>().onClick.RemoveListener(back);
					iter.GetComponent<Button>().onClick.AddListener(back);
				}
				else if (iter.name == "ButtonPlay")
				{
					mGOButtonPlay = iter.gameObject;
					mGOButtonPlay.GetComponent<Button>().onClick.RemoveListener(play);
					mGOButtonPlay.GetComponent<Button>().onClick.AddListener(play);
				}
				else if (iter.name == "ButtonInstant")
				{
					mGOButtonInstant = iter.gameObject;
					mGOButtonInstant.GetComponent<Button>().onClick.RemoveListener(playInstant);
					mGOButtonInstant.GetComponent<Button>().onClick.AddListener(playInstant);
				}
				else if (iter.name == "LevelThumb")
				{
					// The thumbnail sprite is loaded from a resource path built from mLevel.Path.
					iter.GetComponent<Image>().sprite = Resources.Load<Sprite>("Scene/Backgrounds/" + mLevel.Path + "/UI/thumb");
				}
				else if (iter.name == "LoreText")
				{
					mGOLoreText = iter.gameObject;
				}
				else if (iter.name == "InfoTextNotEnoughEnergy")
				{
					mGOInfoTextNotEnoughEnergy = iter.gameObject;
				}
				else if (iter.name == "InfoTextInstant")
				{
					mGOInfoText = iter.gameObject;
				}
			}

			// Config the play button
			__configPlayButton();

			// Translate screen 
			translate();
			
			// The energy label is only stored here, and its text is written only by update().
			if (goEnergyAvailable != null)
			{
				components = goEnergyAvailable.GetComponentsInChildren<Transform>();
				foreach (Transform iter in components)
				{
					if (iter.name == "Text")
					{
						mGOEnergy = iter.gameObject;
					}
				}
			}

			// Select the highest difficult level achieved
			if (mFirstTime && region != null)
			{
				// When something was last played, the code picks the hardest difficulty whose
				// region "last unlocked" entry equals this level's entry, and falls back to easy.
				// For example, if LastUnlockedHard differs but LastUnlockedMedium equals
				// mLevel.MediumLevel, medium is selected. With nothing played, easy is selected.
				mFirstTime = false;
				LevelManager.TLevel.eDifficultyLevel level = LevelManager.TLevel.eDifficultyLevel.E_EASY;
				if (LevelManager.Instance.LastPlayed != string.Empty)
				{
					if (region.LastUnlockedHard == mLevel.HardLevel)
					{
						level = LevelManager.TLevel.eDifficultyLevel.E_HARD;
					}
					else if (region.LastUnlockedMedium == mLevel.MediumLevel)
					{
						level = LevelManager.TLevel.eDifficultyLevel.E_MEDIUM;
					}
					else if (region.LastUnlockedEasy == mLevel.EasyLevel)
					{
						level = LevelManager.TLevel.eDifficultyLevel.E_EASY;
					}

					// The select method notifies listeners of the change, when a callback is set.
					switch (level)
					{
					case LevelManager.TLevel.eDifficultyLevel.E_EASY:
						selectEasy();
						break;
					case LevelManager.TLevel.eDifficultyLevel.E_MEDIUM:
						selectMedium();
						break;
					case LevelManager.TLevel.eDifficultyLevel.E_HARD:
						selectHard();
						break;
					}
				}
				else
				{
					selectEasy();
				}
			}
		}
		else
		{
			// Closing only happens if a close callback has been set.
			back();
		}
	}

	/// <summary>
	/// Has to be called by the owner whenever the energy shown should refresh. It does nothing
	/// until setUp has found the energy label.
	/// </summary>
	public void update()
	{
		if (mGOEnergy != null)
		{
			mGOEnergy.GetComponent<Text>().text = PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY).ToString();
		}
	}

	// Traslate the Screen
	public void translate()
	{
		// Sets the title and lore texts, then shows the not-enough-energy note (alpha 1) when
		// energy is below the current difficulty's cost.
		if (mLevel != null)
		{
			if (mGOTitlePopup != null)
			{
				mGOTitlePopup.GetComponent<Text>().text = TranslationsManager.Instance.get(mLevel.Name, string.Empty, string.Empty, string.Empty);
			}
			
			if (mGOLoreText != null)
			{
				mGOLoreText.GetComponent<Text>().text = TranslationsManager.Instance.get(mLevel.LoreTID, string.Empty, string.Empty, string.Empty);
			}

			LevelManager.TDifficultyLevel level = null;
			
			if (mGOInfoTextNotEnoughEnergy != null)
			{
				switch (mPlayingLevel)
				{
				case LevelManager.TLevel.eDifficultyLevel.E_EASY:
					level = mLevelEasy;
					break;
				case LevelManager.TLevel.eDifficultyLevel.E_MEDIUM:
					level = mLevelMedium;
					break;
				case LevelManager.TLevel.eDifficultyLevel.E_HARD:
					level = mLevelHard;
					break;
				}
				
				if (level != null)
				{
					mGOInfoTextNotEnoughEnergy.GetComponent<CanvasGroup>().alpha = (PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY) >= level.Energy) ? 0.0f : 1.0f;
					// The plural flag passed to Currency.fullName is true for any cost other than
					// 1, so a cost of 1 uses the singular name and 0 or 2 use the plural.
					mGOInfoTextNotEnoughEnergy.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_GO_TO_SHOP_TITLE_CURRENCY", Currency.fullName(Currency.eType.E_ENERGY, (level.Energy != 1)), string.Empty, string.Empty);
				}
			}
		}
	}
}
