/*
 * Builds the level buttons of one region's detail map and reports player choices through two
 * callbacks. setUp stores the callbacks and looks up the region. It picks a starting difficulty
 * from the region's last unlocked hard, medium or easy level, fills mLevels with the region's
 * level skus, then calls showDifficultyButtons. That method destroys earlier buttons and, for each
 * child named "ButtonLevel_" plus a four-digit index, builds a difficulty-specific button under it
 * through __configureButton, locking it unless the previous level was played on that difficulty.
 * The reward properties scan every level's three difficulty entries for new creature or rune skus.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class IScreenMapDetailMap : MonoBehaviour
{
    /// <summary>
    /// Level skus in region order; position i pairs with the placeholder "ButtonLevel_" plus i
    /// padded to four digits.
    /// </summary>
    private List <string>                   mLevels;
    /// <summary>
    /// Buttons built by the latest showDifficultyButtons call; destroyed and cleared at the start
    /// of the next one.
    /// </summary>
    private List<GameObject>                mGOButtons;
    private LevelManager.TRegion            mRegion;
    private System.Action <string>          mCallbackWhenInfo;
    private System.Action <GameObject>      mCallbackWhenCenter;
    private GameObject                      mGOActiveButton;

	private string                          mRegionSku;
	private bool                            mHasPlayedHere;
	/// <summary>
	/// Button and level sku whose difficulty sku equals the region's last unlocked one; set in
	/// __configureButton and read once all buttons exist.
	/// </summary>
	private GameObject                      mGOLastActive;
	private string                          mLastActiveSku;

    public enum eMapType
    {
        E_DESERT,
        E_FOREST,
        E_PVP,
        E_COUNT
    };

    public string
    TranslatedName
    {
        get
        {
            // Empty when setUp found no region for its sku.
            return mRegion != null ? TranslationsManager.Instance.get(mRegion.Name) : string.Empty;
        }
    }

    public string 
    Name
    {
        get
        {
            return mRegion != null ? mRegion.Name : string.Empty;
        }
    }

    public string RegionSku
    {
        get
        {
            return mRegionSku;
        }
    }

    public string 
    Next
    {
        get
        {
            return mRegion != null ? mRegion.NextSku : string.Empty;
        }
    }

    public string 
    Prev
    {
        get
        {
            return mRegion != null ? mRegion.PrevSku : string.Empty;
        }
    }

	/// <summary>
	/// Linear search over all regions for one with the same Sku; returns its index, e.g. 2 for the
	/// third region. Returns 0 when there is no region or no match, which cannot be told apart from
	/// the first region.
	/// </summary>
	public int 
	CurrentSelected
	{
		get
		{
			if ( mRegion != null )
				for ( int idx = 0, max = LevelManager.Instance.CountRegions; idx < max; idx++ )
				{
					LevelManager.TRegion r = LevelManager.Instance.getRegionAt( idx );
					if ( r != null && r.Sku == mRegion.Sku )
						return idx;
				}
			return 0;
		}
	}

    public LevelManager.TRegion 
    Region
    {
        get
        {
            return mRegion;
        }
    }

    /// <summary>
    /// Looks the region up again by mRegionSku and builds a new list on each read. Skus keep
    /// first-seen order across levels and easy, medium, hard entries, with duplicates dropped.
    /// </summary>
    public List<string>
    PossibleCreaturesSkus
    {
        get
        {
            List<string> skus = new List<string>();

            LevelManager.TRegion region = LevelManager.Instance.getRegion( mRegionSku );
            if ( region != null )
            {
                for ( int idx = 0, max = region.CountLevels; idx < max; idx++ )
                {
                    LevelManager.TLevel l = LevelManager.Instance.getLevel( region.getLevelSkuAt( idx ) );
                    if ( l != null )
                    {
                        __addCreatureRewards( ref skus, l.EasyLevel );
                        __addCreatureRewards( ref skus, l.MediumLevel );
                        __addCreatureRewards( ref skus, l.HardLevel );
                    }
                }
            }

            return skus;
        }
    }

    public List<string>
    PossibleRunesSkus
    {
        get
        {
            List<string> skus = new List<string>();
            
            LevelManager.TRegion region = LevelManager.Instance.getRegion( mRegionSku );
            if ( region != null )
            {
                for ( int idx = 0, max = region.CountLevels; idx < max; idx++ )
                {
                    LevelManager.TLevel l = LevelManager.Instance.getLevel( region.getLevelSkuAt( idx ) );
                    if ( l != null )
                    {
                        __addRuneRewards( ref skus, l.EasyLevel );
                        __addRuneRewards( ref skus, l.MediumLevel );
                        __addRuneRewards( ref skus, l.HardLevel );
                    }
                }
            }
            
            return skus;
        }
    }

    /// <summary>
    /// Parses Rewards as ';'-separated entries of key ':' value, where the value must split into
    /// exactly two parts on ','. For "newCreature:wolf,1;gold:50" it adds "wolf" and skips
    /// "gold:50"; "newCreature:wolf" has no comma and is skipped. An empty difficulty sku is
    /// ignored.
    /// </summary>
    private void 
    __addCreatureRewards
    (
        ref List<string> _skus,
        string _difficultyLevelSku
    )
    {
        if ( _difficultyLevelSku != string.Empty )
        {
            LevelManager.TDifficultyLevel l = LevelManager.Instance.getDifficultyLevel( _difficultyLevelSku );
            if ( l != null )
            {
                string rewards = l.Rewards;
                if ( rewards != null && rewards != string.Empty )
                {
                    string [] pairs = rewards.Split( ';' );
                    foreach ( string pair in pairs )
                    {
                        if ( pair != null && pair != string.Empty )
                        {
                            string [] keyValue = pair.Split( ':' );
                            if ( keyValue.Length == 2 )
                                if ( keyValue[0] == "newCreature" )
                                {
                                    string [] valueValue = keyValue[1].Split( ',' );
                                    if ( valueValue.Length == 2 )
                                        if ( valueValue[0] != string.Empty && !_skus.Contains( valueValue[0] ) )
                                            _skus.Add( valueValue[0] );
                                }
                        }
                    }
                }
            }
        }
    }

    private bool
    __existsSku
    (
        List<string> _skus,
        string _sku
    )
    {
        if ( _sku == string.Empty )
            return false;

        if ( _skus != null )
            if ( _skus.Contains( _sku ) )
                        return true;

        return false;
    }

    /// <summary>
    /// Same parse as __addCreatureRewards, but for entries whose key is "newRune".
    /// </summary>
    private void 
    __addRuneRewards
    (
        ref List<string> _skus,
        string _difficultyLevelSku
    )
    {
        if ( _difficultyLevelSku != string.Empty )
        {
            LevelManager.TDifficultyLevel l = LevelManager.Instance.getDifficultyLevel( _difficultyLevelSku );
            if ( l != null )
            {
                string rewards = l.Rewards;
                if ( rewards != null && rewards != string.Empty )
                {
                    string [] pairs = rewards.Split( ';' );
                    foreach ( string pair in pairs )
                    {
                        if ( pair != null && pair != string.Empty )
                        {
                            string [] keyValue = pair.Split( ':' );
                            if ( keyValue.Length == 2 )
                                if ( keyValue[0] == "newRune" )
                            {
                                string [] valueValue = keyValue[1].Split( ',' );
                                if ( valueValue.Length == 2 )
                                    if ( valueValue[0] != string.Empty && !_skus.Contains( valueValue[0] ) )
                                        _skus.Add( valueValue[0] );
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends without clearing, so it relies on setUp creating a fresh list. Levels that getLevel
    /// cannot find are skipped, which shifts later indexes relative to the region's own level
    /// indexes.
    /// </summary>
    private void 
    __generateLevels()
    {
		if ( mRegion != null )
		{
			for ( int idx = 0, max = mRegion.CountLevels; idx < max; idx++ )
			{
				LevelManager.TLevel level = LevelManager.Instance.getLevel( mRegion.getLevelSkuAt( idx ) );
				if ( level != null )
					mLevels.Add( level.Sku );
			}
		}
	}

    /// <summary>
    /// Zero-pads to four digits: 7 gives "0007", 42 gives "0042", 123 gives "0123"; 1234 and above
    /// are unchanged.
    /// </summary>
    private string
    __getFullNumber
    (
        int _idx
    )
    {
        if ( _idx < 10 )
            return "000" + _idx.ToString();
        else
            if ( _idx < 100 )
                return "00" + _idx.ToString();
            else
                if ( _idx < 1000 )
                    return "0" + _idx.ToString();
        return _idx.ToString();
    }

    /// <summary>
    /// Returns each button other than mGOActiveButton to the state it received in its own setUp,
    /// normal or disabled.
    /// </summary>
    private void
    __disableAllButtons()
    {
        if ( mGOButtons != null )
        {
            foreach ( GameObject button in mGOButtons )
            {
                if ( button != null )
                    if ( mGOActiveButton != button )
                        button.GetComponent <ScreenMapDetailButton>().ResetState();
            }
        }
    }
    
    /// <summary>
    /// The caller is notified first. All buttons are then reset, and only after that is this one
    /// made active, so the reset does not clear its highlight.
    /// </summary>
    private void
        __openInfo
        (
            GameObject      _button
        ,   string          _levelSku             
        )
    {
        if ( mCallbackWhenInfo != null )
        {
            mCallbackWhenInfo( _levelSku );
        }
        
        __disableAllButtons();
        _button.GetComponent <ScreenMapDetailButton>().SetState( ScreenMapDetailButton.EButtonState.E_ACTIVE );
    }

    private void
        __centerButton
        (
            GameObject          _button
        )
    {
        if ( mCallbackWhenCenter != null )
        {
            mCallbackWhenCenter( _button );
        }
    }

    private void
    playDone()
    {
    }
    
    /// <summary>
    /// In showDifficultyButtons both difficulty arguments receive the same value, so the first half
    /// of the last-unlocked check always holds there.
    /// </summary>
    private void
        __configureButton
        (
        GameObject                                  _parent
        , string                                    _levelSku
        , LevelManager.TLevel.eDifficultyLevel      _difficultyLevel
        , bool                                      _isFirst
        , LevelManager.TLevel.eDifficultyLevel      _lastPlayedDifficultyLevel
        , int                                       _levelNumber
        )
    {
        if ( _parent != null && _levelSku != string.Empty )
        {
            LevelManager.TLevel level = LevelManager.Instance.getLevel( _levelSku );
            LevelManager.TRegion region = LevelManager.Instance.getRegionWithLevel( _levelSku );
            if ( level != null && region != null)
            {
                string prevLevelSku = level.PrevLevel;
                // Stays true for a level with no PrevLevel, and also when the previous level
                // cannot be found.
                bool allowed = true;
                if ( prevLevelSku != string.Empty )
                {
                    LevelManager.TLevel prevLevel = LevelManager.Instance.getLevel( prevLevelSku );
                    if ( prevLevel != null )
                        if ( !prevLevel.difficultyPlayed( _difficultyLevel ) )
                            allowed = false;
                }
                
                string sku = string.Empty;
                string mapName = string.Empty;

                // Any other enum value leaves sku and mapName empty, so the prefab path ends at
                // "MapDetailButton" with no suffix.
                switch ( _difficultyLevel )
                {
                    case LevelManager.TLevel.eDifficultyLevel.E_EASY: sku = level.EasyLevel; mapName = "Normal";  break;
                    case LevelManager.TLevel.eDifficultyLevel.E_MEDIUM: sku = level.MediumLevel; mapName = "Medium"; break;
                    case LevelManager.TLevel.eDifficultyLevel.E_HARD: sku = level.HardLevel; mapName = "Hard"; break;
                }
                
                GameObject prefab = Resources.Load< GameObject >( "UI/Screens/ScreenMapDetail Items/MapDetailButton" + mapName );
                GameObject button = Instantiate( prefab );
                // The instance id keeps names unique among siblings.
                button.name = "MapDetailButton" + button.GetInstanceID();
                button.transform.SetParent( _parent.transform );
                // Resets the transform so the button sits exactly on its placeholder.
                button.transform.localPosition = Vector3.zero;
                button.transform.localScale = Vector3.one;
                button.transform.localRotation = Quaternion.identity;

                button.GetComponent <ScreenMapDetailButton>().setUp( _levelNumber, !allowed );
                // The lambda captures this button and level sku, so each click opens its own
                // level.
                button.GetComponent < Button >().onClick.AddListener
                (
                    () => { __openInfo
                            (
                                button,
                                _levelSku 
                            );
                    }
                );

                // Compares the difficulty-level sku, not the level sku, against the region's last
                // unlocked entry, but stores the level sku for __openInfo.
                if ( _lastPlayedDifficultyLevel == _difficultyLevel && region.getLastUnlocked( _lastPlayedDifficultyLevel ) == sku )
                {
					mGOLastActive = button.gameObject;
					mLastActiveSku = _levelSku;
					// The pointer marks the next level only while some level on this difficulty is
					// still unplayed.
					if ( !region.hasPlayedAllLevelsOnDifficulty( _difficultyLevel ) )
					{
						GameObject go = (GameObject)Instantiate ( Resources.Load ( "UI/Screens/ScreenMapDetail Items/SchoolPointer" ) );
						// Passing false keeps the pointer's local values, so it is positioned
						// relative to the button.
						go.transform.SetParent ( button.transform, false );
						go.transform.localPosition = Vector3.zero;
						UIUtils.uiTrigger("", go );
					}
                }

                // Locked buttons are still built and shown in their disabled look, but they ignore
                // clicks.
                button.GetComponent <Button>().interactable = allowed;
                mGOButtons.Add( button );
            }
        }
    }

    /// <summary>
    /// Must run before showDifficultyButtons or getGO, because it creates both lists; calling it
    /// again discards the old lists without destroying their buttons.
    /// </summary>
    public void
        setUp
        (
            string _regionSku,
            Action <string> _callbackWhenInfo,
            Action <GameObject> _callbackWhenCenter
        )
    {
        mLevels = new List<string>();
        mGOButtons = new List <GameObject>();

        mCallbackWhenInfo = _callbackWhenInfo;
        mCallbackWhenCenter = _callbackWhenCenter;
        mRegionSku = _regionSku;
        mRegion = LevelManager.Instance.getRegion( mRegionSku );

        bool                                    firstLevel = true;
        LevelManager.TLevel.eDifficultyLevel    lastPlayedDifficultyLevel = LevelManager.TLevel.eDifficultyLevel.E_EASY;
		mHasPlayedHere = false;

        // Hard is checked first, so the highest difficulty with any unlocked level wins. For
        // example, if medium and easy are unlocked and hard is empty, medium is used. Nothing is
        // checked when LastPlayed is empty, so easy stays the default.
        if ( LevelManager.Instance.LastPlayed != string.Empty )
        {
			LevelManager.TRegion r = LevelManager.Instance.getRegion( mRegionSku );
			if ( r != null )
			{
				if ( r.LastUnlockedHard != string.Empty )
				{
					mHasPlayedHere = true;
					lastPlayedDifficultyLevel = LevelManager.TLevel.eDifficultyLevel.E_HARD;
				}
				else if ( r.LastUnlockedMedium != string.Empty )
				{
					mHasPlayedHere = true;
					lastPlayedDifficultyLevel = LevelManager.TLevel.eDifficultyLevel.E_MEDIUM;
				}
				else if ( r.LastUnlockedEasy != string.Empty )
				{
					mHasPlayedHere = true;
					lastPlayedDifficultyLevel = LevelManager.TLevel.eDifficultyLevel.E_EASY;
				}
			}
        }
        
        if ( mRegion != null )
        {
            __generateLevels();
        }
        
        // Runs even without a region; mLevels is then empty and no buttons are built.
        showDifficultyButtons ( lastPlayedDifficultyLevel );
    }

    /// <summary>
    /// Can be called again to switch difficulty, because it first destroys the buttons from the
    /// previous call.
    /// </summary>
    public void
    showDifficultyButtons
        (
            LevelManager.TLevel.eDifficultyLevel _level
        )
    {
        foreach ( GameObject button in mGOButtons )
        {
            GameObject.Destroy( button );
        }
        mGOButtons.Clear();
        mGOLastActive = null;
        
        // By Unity's default this skips inactive children and includes this object's own
        // transform. Buttons built in the loop are not in the array, because it is taken
        // beforehand.
        Transform[] children = this.gameObject.GetComponentsInChildren < Transform >();
        foreach ( Transform child in children )
        {
            if ( child.name.StartsWith( "ButtonLevel_" ) )
            {
                // Placeholders with no matching index, and levels with no placeholder, get no
                // button.
                for ( int idx = 0; idx < mLevels.Count; idx++ )
                {
                    if ( child.name == "ButtonLevel_" + __getFullNumber( idx ) )
                    {
                        // The index doubles as the level number, and ScreenMapDetailButton.setUp
                        // displays it as index + 1.
                        __configureButton( child.gameObject, mLevels[ idx ], _level, idx == 0, _level, idx );
                    }
                }
            }
        }
        // Runs after every button is built, so it needs a level whose sku matched the region's
        // last unlocked one for this difficulty; if none matched, mGOLastActive is null and
        // nothing is opened or centred.
        if ( mGOLastActive != null )
        {
            // Fires the info callback for the last unlocked level before asking the listener to
            // centre it.
            __openInfo( mGOLastActive, mLastActiveSku );
            __centerButton( mGOLastActive );
            mGOLastActive.GetComponent <ScreenMapDetailButton>().SetState( ScreenMapDetailButton.EButtonState.E_ACTIVE );
        }
    }  

	/// <summary>
	/// Pairs levels and buttons by position and returns null when the sku is absent. It also
	/// returns null when the counts differ, for example when a placeholder is missing.
	/// </summary>
	public GameObject
		getGO( string _levelSku )
	{
		if ( mLevels != null && mGOButtons != null && mLevels.Count == mGOButtons.Count )
		{
			for ( int idx = 0; idx < mLevels.Count; idx++ )
			{
				if ( mLevels[ idx ] == _levelSku )
				{
					return mGOButtons[ idx ];
				}
			}
		}
		return null;
	}

}
