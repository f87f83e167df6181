/*
 * Debug tab that picks a level for the gameplay simulation through three chained dropdowns:
 * region, level and difficulty. configure finds the dropdowns by child name, lists every region
 * sku, hooks the change listeners and selects region 0. Choosing a region refills the level
 * dropdown and selects its first level, and choosing a level refills the difficulty dropdown at
 * index 0. mRegion and mLevel are indexes into LevelManager's full lists, while mDifficultyLevel
 * is a dropdown position; LevelSku and DifficultyLevelSku turn these into skus.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class TabLevelConfiguration : ITab
{
    private GameObject mGORegionDropdown;
    private GameObject mGOLevelDropdown;
    private GameObject mGODifficultyDropdown;
    private GameObject mGOIterations;
    /// <summary>
    /// These stay at -1 until configure selects something, and Done stays false while mLevel is -1.
    /// </summary>
    private int mRegion = -1;
    private int mLevel = -1;
    private int mDifficultyLevel = -1;

    //---------------------------------------------------
    private void __fillLevel()
    {        
        // An index with no region leaves the level dropdown and mLevel untouched.
        LevelManager.TRegion region = LevelManager.Instance.getRegionAt(mRegion);
        if (region != null)
        {
            mGOLevelDropdown.GetComponent<Dropdown>().ClearOptions();

            // Level options follow the region's order, but only skus also found in the global
            // level list are shown. The first such match becomes the current level, stored as its
            // global index j.
            bool first = false;

            List<string> options = new List<string>();
            for (int i = 0; i < region.CountLevels; ++i)
            {
                string sku = region.getLevelSkuAt(i);
                for (int j = 0, count = LevelManager.Instance.CountLevels; j < count; ++j)
                {
                    LevelManager.TLevel level = LevelManager.Instance.getLevelAt(j);
                    if (level != null && level.Sku == sku)
                    {
                        options.Add(sku);
                        if (!first)
                        {
                            setLevel(j);
                            first = true;
                        }                        
                    }
                }
            }

            mGOLevelDropdown.GetComponent<Dropdown>().AddOptions(options);
        }       
    }
    //---------------------------------------------------
    private void __fillDifficultyLevel()
    {
        // Offers three entries, the level's Easy, Medium and Hard values, and resets the selection
        // to index 0.
        LevelManager.TLevel level = LevelManager.Instance.getLevelAt(mLevel);
        if (level != null)
        {
            mGODifficultyDropdown.GetComponent<Dropdown>().ClearOptions();

            List<string> options = new List<string>();

            options.Add(level.EasyLevel);
            options.Add(level.MediumLevel);
            options.Add(level.HardLevel);

            mGODifficultyDropdown.GetComponent<Dropdown>().AddOptions(options);

            setDifficultyLevel(0);
        }                
    }
    //---------------------------------------------------
    private void setRegion(int _region)
    {
        // Order matters here: __fillLevel may change mLevel, and the difficulty list is then
        // rebuilt for whichever level is current.
        mRegion = _region;
        __fillLevel();
        __fillDifficultyLevel();
    }
    //---------------------------------------------------
    private void setLevel(int _level)
    {
        // _level is an index into the whole level list.
        mLevel = _level;
        __fillDifficultyLevel();
    }
    //---------------------------------------------------
    private void onLevelOptionSelected(int _option)
    {
        // The dropdown holds skus, so the chosen text is mapped back to its global index. A sku
        // that is not found leaves mLevel unchanged.
        string sku = mGOLevelDropdown.GetComponent<Dropdown>().options[_option].text;
        for (int j = 0, count = LevelManager.Instance.CountLevels; j < count; ++j)
        {
            LevelManager.TLevel level = LevelManager.Instance.getLevelAt(j);
            if (level != null && level.Sku == sku)
            {
                setLevel(j);
                return;
            }
        }
    }
    //---------------------------------------------------
    private void setDifficultyLevel(int _difficultyLevel)
    {
        // Stores the dropdown position, 0 to 2 as filled by __fillDifficultyLevel;
        // DifficultyLevelSku passes this same number to getDifficultyLevelAt.
        mDifficultyLevel = _difficultyLevel;
    }
    //---------------------------------------------------
    public override bool VerticalScroll
    {
        get
        {
            return false;
        }
    }
    //---------------------------------------------------
    public override bool HorizontalScroll
    {
        get
        {
            return false;
        }
    }
    //---------------------------------------------------
    public bool Done
    {
        get
        {
            return mLevel == -1 ? false : true;
        }
    }
    //---------------------------------------------------
    public string LevelSku
    {
        get
        {
            // Returns an empty string when getLevelAt yields no level for mLevel.
            LevelManager.TLevel level = LevelManager.Instance.getLevelAt(mLevel);
            return level != null ? level.Sku : string.Empty;
        }
    }
    //---------------------------------------------------
    public string DifficultyLevelSku
    {
        get
        {
            LevelManager.TDifficultyLevel difficultyLevel = LevelManager.Instance.getDifficultyLevelAt(mDifficultyLevel);
            return difficultyLevel != null ? difficultyLevel.Sku : string.Empty;
        }
    }
    //---------------------------------------------------
    public override void update()
    {

    }
    //---------------------------------------------------
    public override void configure(string _params = "")
    {
        // Configure the binders
        Transform[] binders = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform t in binders)
        {
            if (t.name == "RegionDropdown")
            {                
                mGORegionDropdown = t.gameObject;
            }
            else if (t.name == "LevelDropdown")
            {
                mGOLevelDropdown = t.gameObject;
            }
            else if (t.name == "DifficultyDropdown")
            {
                mGODifficultyDropdown = t.gameObject;
            }
            else if (t.name == "Iterations")
            {
                mGOIterations = t.gameObject;
                // In single-battle mode the Iterations group is made invisible and
                // non-interactive, and its reference is still kept.
                if (_params == PopupGameplaySim.eMode.E_SINGLE_BATTLE.ToString())
                {
                    mGOIterations.GetComponent<CanvasGroup>().alpha = 0;
                    mGOIterations.GetComponent<CanvasGroup>().interactable = false;
                }                
            }
        }

        // If any of the three dropdowns is missing, nothing is filled or hooked and mLevel stays
        // -1, so Done reports false.
        if (mGORegionDropdown != null && mGOLevelDropdown != null && mGODifficultyDropdown != null)
        {
            int regions = LevelManager.Instance.CountRegions;
            List<string> options = new List<string>();
            for (int i = 0; i < regions; ++i)
            {
                LevelManager.TRegion region = LevelManager.Instance.getRegionAt(i);
                if (region != null)
                {
                    options.Add(region.Sku);
                }
            }

            mGORegionDropdown.GetComponent<Dropdown>().AddOptions(options);
            mGORegionDropdown.GetComponent<Dropdown>().onValueChanged.AddListener(setRegion);
            mGOLevelDropdown.GetComponent<Dropdown>().onValueChanged.AddListener(onLevelOptionSelected);
            mGODifficultyDropdown.GetComponent<Dropdown>().onValueChanged.AddListener(setDifficultyLevel);

            // The initial selection is made by calling setRegion directly, which fills both
            // dependent dropdowns.
            setRegion(0);
        }
    }
    //---------------------------------------------------
    public override void translate()
    {
    }
}
