/*
 * Builds the end-of-battle popup from the level and difficulty of the scene just played, then
 * offers Replay, Next, Map and School buttons. configure splits its parameter on ':' to read a
 * victory or defeat flag, looks the scene's level up in LevelManager and then
 * SpecialDungeonManager, and works out the next level and difficulty. It then finds the buttons by
 * child name and wires them, and __setFlag fills in the level banner. The callbacks read the
 * fields configure stored, with mIsNormal choosing between the normal and special-dungeon sets,
 * and they ask ManagerGameFlow to change state. The popup only closes once that state change
 * reports it is done.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PopupDefeatVictoryNav : IPopup
{
    /// <summary>
    /// Level and difficulty that were just played in a normal level, set by configure from the game
    /// scene; Replay, Map and the next-level calculation all read them.
    /// </summary>
    private LevelManager.TLevel mCurrentLevel;
    private LevelManager.TDifficultyLevel mCurrentDifficultyLevel;
    /// <summary>
    /// Next level and difficulty stay null when there is no next level, or when the current
    /// difficulty has not been played; a null here turns the Next button into a disabled "---".
    /// </summary>
    private LevelManager.TLevel mNextLevel;
    private LevelManager.TDifficultyLevel mNextDifficultyLevel;

    /// <summary>
    /// Special-dungeon versions of the four fields above; they are filled and read only when
    /// mIsNormal is false.
    /// </summary>
    private SpecialDungeonManager.TLevel mSDCurrentLevel;
    private SpecialDungeonManager.TDifficultyLevel mSDCurrentDifficultyLevel;
    private SpecialDungeonManager.TLevel mSDNextLevel;
    private SpecialDungeonManager.TDifficultyLevel mSDNextDifficultyLevel;

    /// <summary>
    /// Title label found under LevelInfo by __setFlag; its text is the translated region name.
    /// </summary>
    private GameObject mGOMapTitle;
    private string mMapTitle;
    private string mRegionTitle;

    private string mLevelNumber;

    /// <summary>
    /// Chooses which set of fields the callbacks use. It defaults to true, so a scene level found
    /// in neither manager leaves the normal branch in use with null levels.
    /// </summary>
    private bool mIsNormal = true;


    //------------------------------------------------------------------------//
    public override string NavBar
    {
        get { return string.Empty; }
    }

    //------------------------------------------------------------------------//
    public override INavBar.eItem[] NavBarComponents
    {
        get { return null; }
    }

    //------------------------------------------------------------------------//
    public override System.Action BackCallback
    {
        // The back action does the same as the Map button.
        get { return __mapCallback; }
    }

    //------------------------------------------------------------------------//
    public override bool IsFullyLoaded
    {
        get { return true; }
    }

    //------------------------------------------------------------------------//
    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }


    //------------------------------------------------------------------------//
    // CALLBACKS  															  //
    //------------------------------------------------------------------------//
    private void __retryCallback()
    {
        // Re-enters team selection for the same level and difficulty. The arguments are the level
        // sku, the difficulty sku, the string "True", the enemy-avatar flag and the energy cost as
        // strings, and an empty string.
        if (mIsNormal)
        {
            // close is deferred to __retryCallbackDone, so the popup stays until ManagerGameFlow
            // reports the state change is done.
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_TEAM_SELECTION, __retryCallbackDone, mCurrentLevel.Sku, mCurrentDifficultyLevel.Sku, true.ToString(), 
                                                                mCurrentDifficultyLevel.UseEnemyAvatar.ToString(), mCurrentDifficultyLevel.Energy.ToString(), string.Empty);
        }
        else
        {
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_TEAM_SELECTION, __retryCallbackDone, mSDCurrentLevel.Sku, mSDCurrentDifficultyLevel.Sku, true.ToString(),
                                                                mSDCurrentDifficultyLevel.UseEnemyAvatar.ToString(), mSDCurrentDifficultyLevel.Energy.ToString(), string.Empty);
        }
    }

    //------------------------------------------------------------------------//
    private void __retryCallbackDone()
    {
        close();
    }

    //------------------------------------------------------------------------//
    private void __nextCallback()
    {
        if (mIsNormal)
        {
            // If no next level or difficulty was resolved, the click does nothing and the popup
            // stays open.
            if (mNextLevel != null && mNextDifficultyLevel != null)
            {
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_TEAM_SELECTION, __nextCallbackDone, mNextLevel.Sku, mNextDifficultyLevel.Sku, true.ToString(),
                                                                    mNextDifficultyLevel.UseEnemyAvatar.ToString(), mNextDifficultyLevel.Energy.ToString(), string.Empty);
            }
        }
        else
        {
            if (mSDNextLevel != null && mSDNextDifficultyLevel != null)
            {
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_TEAM_SELECTION, __nextCallbackDone, mSDNextLevel.Sku, mSDNextDifficultyLevel.Sku, true.ToString(),
                                                                    mSDNextDifficultyLevel.UseEnemyAvatar.ToString(), mSDNextDifficultyLevel.Energy.ToString(), string.Empty);
            }
        }
    }

    //------------------------------------------------------------------------//
    private void __nextCallbackDone()
    {
        close();
    }
    //------------------------------------------------------------------------//
    private void __mapCallback()
    {
        // Returns to the region map that holds the current level, using the normal map state or
        // the special-dungeon map state to match the level's kind.
        if (mIsNormal)
        {
            if (mCurrentLevel != null)
            {
                LevelManager.TRegion region = LevelManager.Instance.getRegionWithLevel(mCurrentLevel.Sku);
                // If the region lookup fails, nothing happens and the popup stays open; this also
                // applies to the back action, which routes here.
                if (region != null)
                {
                    ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MAP_DETAIL, __mapCallbackDone, region.Sku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
        }
        else
        {
            if (mSDCurrentLevel != null)
            {
                SpecialDungeonManager.TRegion region = SpecialDungeonManager.Instance.getRegionWithLevel(mSDCurrentLevel.Sku);
                if (region != null)
                {
                    // Only the region sku is passed; every other state argument is empty.
                    ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SD_MAP_DETAIL, __mapCallbackDone, region.Sku, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
                }
            }
        }   
    }

    //------------------------------------------------------------------------//
    private void __mapCallbackDone()
    {
        close();
    }

    //------------------------------------------------------------------------//
    private void __schoolCallback()
    {
        // Goes to the city building state and closes through __mapCallbackDone, which only calls
        // close.
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __mapCallbackDone, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);
    }

    //------------------------------------------------------------------------//
    private void __schoolCallbackDone()
    {
        close();
    }
	
    //------------------------------------------------------------------------//
    // MANDATORY METHODS														//
    //------------------------------------------------------------------------//
    public override void configure( string _params="" )
    {
        // Only read when the parameter parses, when it decides whether the Next button may be
        // enabled.
        bool isVictory = true; // defeat or victory?
        // Read _params string
        if (_params.Length > 0)
        {
            // Expects "prefix:victory" or "prefix:defeat" and ignores the prefix. For example,
            // "result:defeat" splits into ["result", "defeat"], so isVictory is false.
            // "a:b:victory" gives three parts, so the whole setup is skipped and no button gets
            // wired.
            string[] split = _params.Split(':');
            if (split.Length == 2)
            {
                // Any other second part also skips the setup.
                if (split[1] == "victory" || split[1] == "defeat")
                {
                    isVictory = split[1] == "victory";

                    if(ScreenManager.Instance.exists("UI"))
                    {
                        GameObject ui = ScreenManager.Instance.enqueue("UI");
                        if (ui != null && ui.GetComponent<ScreenUI>() != null)
                        {            
                            // The level and difficulty skus come from the game scene held by the
                            // UI screen, not from the popup parameter.
                            var levelSku = ui.GetComponent<ScreenUI>().GameScene.LevelSku;
                            var difficultyLevelSku =  ui.GetComponent<ScreenUI>().GameScene.DifficultyLevelSku;
                            // Retrieve level and difficulty level from game scene           
                            if (levelSku.Length > 0)
                            {
                                //Is normal level?
                                if (LevelManager.Instance.existsLevel(levelSku) && difficultyLevelSku.Length > 0 && LevelManager.Instance.existsDifficultyLevel(difficultyLevelSku))
                                {
                                    // The normal manager is checked first, so a sku that both
                                    // managers know is treated as a normal level.
                                    mCurrentLevel = LevelManager.Instance.getLevel(levelSku);
                                    mCurrentDifficultyLevel = LevelManager.Instance.getDifficultyLevel(difficultyLevelSku);
                                    mIsNormal = true;
                                }
                                else if(SpecialDungeonManager.Instance.existsLevel(levelSku) && difficultyLevelSku.Length > 0 && SpecialDungeonManager.Instance.existsDifficultyLevel(difficultyLevelSku))
                                {
                                    mSDCurrentLevel = SpecialDungeonManager.Instance.getLevel(levelSku);
                                    mSDCurrentDifficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel(difficultyLevelSku);
                                    mIsNormal = false;
                                }
                            }

                        }


                    }                    

                    // Retrieve next level and difficulty level      
                    if(mIsNormal)
                    {
                        // Resolves the next level from the current level's NextLevel sku; an empty
                        // or unknown sku leaves mNextLevel null.
                        if(mCurrentLevel != null)
                        {
                            var nextLevelSku = mCurrentLevel.NextLevel;
                            if (nextLevelSku.Length > 0 && LevelManager.Instance.existsLevel(nextLevelSku))
                            {
                                mNextLevel = LevelManager.Instance.getLevel(nextLevelSku);
                            }
                        }

                        // Only runs once a next level exists, so mNextLevel is known to be
                        // non-null in this block.
                        if(mCurrentLevel != null && mNextLevel != null)
                        {
                            // Next level
                            var nextLevelSku = mCurrentLevel.NextLevel;
                            if (nextLevelSku.Length > 0 && LevelManager.Instance.existsLevel(nextLevelSku))
                            {
                                mNextLevel = LevelManager.Instance.getLevel(nextLevelSku);
                            }

                            // Next difficulty level                            
                            var nextDifficultyLevelSku = mNextLevel.EasyLevel;
                            // Keeps the same difficulty tier on the next level. If the current
                            // difficulty sku equals the current level's MediumLevel, the next
                            // difficulty is the next level's MediumLevel. A sku that matches none
                            // of the three tiers falls back to the next level's EasyLevel.
                            if (mCurrentLevel.EasyLevel == mCurrentDifficultyLevel.Sku)
                            {
                                nextDifficultyLevelSku = mNextLevel.EasyLevel;
                            }
                            else if (mCurrentLevel.MediumLevel == mCurrentDifficultyLevel.Sku)
                            {
                                nextDifficultyLevelSku = mNextLevel.MediumLevel;
                            }
                            else if (mCurrentLevel.HardLevel == mCurrentDifficultyLevel.Sku)
                            {
                                nextDifficultyLevelSku = mNextLevel.HardLevel;
                            }

                            // The next difficulty is only resolved if the current difficulty has
                            // been played; otherwise mNextDifficultyLevel stays null and Next is
                            // disabled.
                            if (mCurrentDifficultyLevel.Played && nextDifficultyLevelSku.Length > 0 && LevelManager.Instance.existsDifficultyLevel(nextDifficultyLevelSku))
                            {
                                mNextDifficultyLevel = LevelManager.Instance.getDifficultyLevel(nextDifficultyLevelSku);
                            }
                        }                        
                    }
                    else
                    {
                        if (mSDCurrentLevel != null)
                        {
                            var next = mSDCurrentLevel.NextLevel;
                            if (next.Length > 0 && SpecialDungeonManager.Instance.existsLevel(next))
                            {
                                mSDNextLevel = SpecialDungeonManager.Instance.getLevel(next);
                            }
                        }

                        // Special-dungeon version of the next-level lookup above.
                        if (mSDCurrentLevel != null && mSDNextLevel != null)
                        {
                            // Next level
                            var next = mSDCurrentLevel.NextLevel;
                            if (next.Length > 0 && SpecialDungeonManager.Instance.existsLevel(next))
                            {
                                mSDNextLevel = SpecialDungeonManager.Instance.getLevel(next);
                            }

                            // Next difficulty level                            
                            var nextDiff = mSDNextLevel.Level;

                            if (mSDCurrentDifficultyLevel.Played && nextDiff.Length > 0 && SpecialDungeonManager.Instance.existsDifficultyLevel(nextDiff))
                            {
                                mSDNextDifficultyLevel = SpecialDungeonManager.Instance.getDifficultyLevel(nextDiff);
                            }
                        }
                    }
                    
                    // Wires the popup's children by their object names; GetComponentsInChildren
                    // without arguments also returns this object and skips inactive children.
                    Transform[] aTransform = gameObject.GetComponentsInChildren<Transform>();
                    foreach (Transform child in aTransform)
                    {
                        if(child.name == "ButtonReplay")
                        {
                            // The listener is added even when the button is later made
                            // non-interactable.
                            child.gameObject.GetComponent<Button>().onClick.AddListener(__retryCallback);
                            // The normal difficulty is checked before the special-dungeon one. The
                            // label shows the energy cost; with neither set it shows "---" and the
                            // button is disabled.
                            if(mCurrentDifficultyLevel != null)
                            {
                                child.GetComponentInChildren<Text>().text = mCurrentDifficultyLevel.Energy.ToString();
                                child.GetComponent<Button>().interactable = true;
                            }
                            else if(mSDCurrentDifficultyLevel != null)
                            {
                                child.GetComponentInChildren<Text>().text = mSDCurrentDifficultyLevel.Energy.ToString();
                                child.GetComponent<Button>().interactable = true;
                            }
                            else
                            {
                                child.GetComponentInChildren<Text>().text = "---";
                                child.GetComponent<Button>().interactable = false;
                            }
                            
                        }
                        else if(child.name == "ButtonNext")
                        {
                            child.gameObject.GetComponent<Button>().onClick.AddListener(__nextCallback);

                            // When a next difficulty exists, the button is only ever set to
                            // interactable here. If the condition fails, it keeps whatever
                            // interactable state it already had.
                            if (mNextDifficultyLevel != null)
                            {
                                child.GetComponentInChildren<Text>().text = mNextDifficultyLevel.Energy.ToString();

                                if (isVictory || mCurrentDifficultyLevel.Played)
                                    child.GetComponentInChildren<Button>().interactable = true;
                            }
                            else if(mSDNextDifficultyLevel != null)
                            {
                                child.GetComponentInChildren<Text>().text = mSDNextDifficultyLevel.Energy.ToString();

                                if (isVictory || mSDCurrentDifficultyLevel.Played)
                                    child.GetComponentInChildren<Button>().interactable = true;
                            }
                            else
                            {
                                child.GetComponentInChildren<Text>().text = "---";
                                child.GetComponentInChildren<Button>().interactable = false;
                            }

                        }
                        else if(child.name == "ButtonMap")
                        {
                            child.gameObject.GetComponent<Button>().onClick.AddListener(__mapCallback);
                        }
                        else if(child.name == "ButtonSchool")
                        {
                            child.gameObject.GetComponent<Button>().onClick.AddListener(__schoolCallback);
                        }
                        else if(child.name == "EnergyAnchor")
                        {
                            // Creates the energy currency icon from Resources under the anchor.
                            // Setting local position, rotation and scale afterwards places it
                            // exactly on the anchor, whatever world pose SetParent kept.
                            GameObject go = (GameObject)Instantiate(Resources.Load(Currency.get2DAsset( Currency.eType.E_ENERGY )));
                            go.transform.SetParent(child, true);
                            go.transform.localPosition = Vector3.zero;
                            go.transform.localEulerAngles = Vector3.zero;
                            go.transform.localScale = Vector3.one;
                        }
                        else if(child.name == "LevelInfo")
                        {
                            // Fills the level banner (flag colour, number, region name,
                            // difficulty).
                            __setFlag(child);
                        }
                    }



                }
            }
        }
    }
    
    //------------------------------------------------------------------------//
    private void __setFlag(Transform parent)
    {
        // Reads the level and difficulty from the game scene again on its own, without using the
        // fields configure stored.
        if (ScreenManager.Instance.exists("UI"))
        {
            GameObject ui = ScreenManager.Instance.enqueue("UI");
            if (ui != null)
            {                        
                ScreenUI screenUI = ui.GetComponent<ScreenUI>();
                var levelSku = screenUI.GameScene.LevelSku;
                var difficultyLevelSku = screenUI.GameScene.DifficultyLevelSku;

                var levelIsNormal = false;
                // Flag colour used when the level is a special-dungeon one, or when the difficulty
                // matches none of the three tiers.
                Color colorFlag = new Color(1.0f, 0.0f, 0.964705896f);
                string translationKey = string.Empty;
                // Retrieve level and difficulty level from game scene           
                if (LevelManager.Instance.existsLevel(levelSku) && difficultyLevelSku.Length > 0 && LevelManager.Instance.existsDifficultyLevel(difficultyLevelSku))
                {
                    // Looks up the played level and its difficulty so the difficulty sku can be
                    // matched against the level's easy, medium and hard entries below.
                    LevelManager.TDifficultyLevel curdl = LevelManager.Instance.getDifficultyLevel(difficultyLevelSku);
                    var curl = LevelManager.Instance.getLevel(levelSku);
                    
                    var curr = LevelManager.Instance.getRegionWithLevel(levelSku);                    
                    // The region name is stored as a translation key and resolved when the
                    // LevelName label is filled.
                    mRegionTitle = curr.Name;
                    // Shown number is the manager's played-level number plus one; for example, 4
                    // becomes "5".
                    mLevelNumber = (LevelManager.Instance.playedLevelNumber(levelSku) + 1).ToString();
                                    
                    // calculate difficulty level
                    if (curl.EasyLevel == difficultyLevelSku)
                    {
                        translationKey = "TID_EASY";
                        colorFlag = new Color(0.0f, 0.988235295f, 1.0f);
                    }
                    else if (curl.MediumLevel == difficultyLevelSku)
                    {
                        translationKey = "TID_NORMAL";
                        colorFlag = new Color(1.0f, 0.7058824f, 0.0f);
                    }
                    else if (curl.HardLevel == difficultyLevelSku)
                    {
                        translationKey = "TID_HARD";
                        colorFlag = new Color(1.0f, 0.0f, 0.9647059f);
                    }

                    // Marks a normal level so the Difficulty label is shown below.
                    levelIsNormal = true;
                }
                else if (SpecialDungeonManager.Instance.existsLevel(levelSku) && difficultyLevelSku.Length > 0 && SpecialDungeonManager.Instance.existsDifficultyLevel(difficultyLevelSku))
                {             
                    // Special-dungeon levels fill only the region and number; translationKey stays
                    // empty and colorFlag keeps its default.
                    var curr = SpecialDungeonManager.Instance.getRegionWithLevel(levelSku);
                    mRegionTitle = curr.Name;
                    mLevelNumber = (SpecialDungeonManager.Instance.playedLevelNumber(levelSku) + 1).ToString();
                }

                // Searches only under the LevelInfo transform passed in, not the whole popup.
                Transform[] aTransform = parent.GetComponentsInChildren<Transform>();
                foreach (Transform child in aTransform)
                {
                    if(child.name == "Flag")
                    {
                        // Tints the flag image with the tier colour picked above.
                        child.GetComponent<Image>().color = colorFlag;
                    }
                    else if(child.name == "LevelNumber")
                    {
                        // The number string goes through the translation lookup before it is
                        // shown.
                        child.GetComponent<Text>().text = TranslationsManager.Instance.get(mLevelNumber);
                    }
                    else if(child.name == "LevelName")
                    {
                        mGOMapTitle = child.gameObject;
                        // The stored region name is resolved through the translation lookup here.
                        mGOMapTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mRegionTitle);
                    }
                    else if(child.name == "Difficulty")
                    {
                        // For special-dungeon levels the Difficulty label is hidden by setting its
                        // alpha to zero; the object itself stays active.
                        if (levelIsNormal)
                        {
                            child.GetComponent<CanvasGroup>().alpha = 1.0f;
                            child.GetComponent<Text>().text = TranslationsManager.Instance.get(translationKey);
                        }
                        else
                        {
                            child.GetComponent<CanvasGroup>().alpha = 0.0f;
                        }
                       
                    }

                    
                }






            }
        }
    }



    //------------------------------------------------------------------------//
    public override void update(){}
	//------------------------------------------------------------------------//
	public override void forceClose(){}
	
	//------------------------------------------------------------------------//
	public override void translate()
	{
    }
}
