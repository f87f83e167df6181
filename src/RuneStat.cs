/*
 * Fills one rune stat row: icon, value, optional upgrade preview and translated stat name.
 * configAsMainStat and configAsSecondaryStat look up the stat's configuration and UI data, scale
 * and format the value, then pass the strings to one of the __setUp variants. Those variants walk
 * the children by name to set images, texts and visibility, record the StatName label and its text
 * key, and end by calling translate. translate writes the translated name and can be called again
 * later to refresh that label.
 */
using UnityEngine;
using UnityEngine.UI;

public class RuneStat : MonoBehaviour
{
    private GameObject  mGOStatName;
    /// <summary>
    /// Translation key written into mGOStatName; while it is empty, translate does nothing.
    /// </summary>
    private string      mStatName = string.Empty;
    //-----------------------------------------------

    void __setUp(string _iconPath, string _value, string _valuePreview, string _statName)
    {
        // Both the current and the preview value are shown; each part matches either of two child
        // names, so differently named rows work too, and MiniArrow is left as it is.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform lTransform in lTransforms)
        {
            if(lTransform.name == "StatIcon" || lTransform.name == "Icon")
            {
                UIUtils.loadRawImageKeepingHeightAR(lTransform.gameObject, "UI/Assets/Icons/" + _iconPath);

                Color lColor = lTransform.gameObject.GetComponent<RawImage>().color;
                // The icon's alpha is set back to 1 because __setUpAsNew sets it to 0 on a
                // placeholder row.
                lColor.a = 1.0f;
                lTransform.gameObject.GetComponent<RawImage>().color = lColor;
            }
            else
            if(lTransform.name == "Amount" || lTransform.name == "Value")
            {
                lTransform.GetComponent<Text>().text = UIUtils.removeUnnecessaryCommas(_value);
                lTransform.GetComponent<CanvasGroup>().alpha = 1.0f;
            }    
            else
            if(lTransform.name == "AmountPreview" || lTransform.name == "ValueUpgrade")
            {
                lTransform.GetComponent<Text>().text = UIUtils.removeUnnecessaryCommas(_valuePreview);
                lTransform.GetComponent<CanvasGroup>().alpha = 1.0f;
            }       
            else
            if(lTransform.name == "StatName")
            {                
                // Remembered so translate can write the name now and on later calls.
                mGOStatName = lTransform.gameObject;
                mStatName = _statName;
                mGOStatName.GetComponent<Text>().color = Color.white;
            }                        
        }//for

        translate();
    }
    //-----------------------------------------------
    void __setUp(string _iconPath, string _value, string _statName)
    {
        // Single-value variant: shows the value and hides both the preview value and the
        // MiniArrow.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform lTransform in lTransforms)
        {
            if(lTransform.name == "StatIcon" || lTransform.name == "Icon")
            {
                UIUtils.loadRawImageKeepingHeightAR(lTransform.gameObject, "UI/Assets/Icons/" + _iconPath);

                Color lColor = lTransform.gameObject.GetComponent<RawImage>().color;
                lColor.a = 1.0f;
                lTransform.gameObject.GetComponent<RawImage>().color = lColor;
            }
            else
            if(lTransform.name == "Amount" || lTransform.name == "Value")
            {
                lTransform.GetComponent<Text>().text = UIUtils.removeUnnecessaryCommas(_value);
                lTransform.GetComponent<CanvasGroup>().alpha = 1.0f;
            }    
            else
            if(lTransform.name == "AmountPreview" || lTransform.name == "ValueUpgrade")
            {
                lTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
            }       
            else
            if(lTransform.name == "StatName")
            {                
                mGOStatName = lTransform.gameObject;                
                mStatName = _statName;
                mGOStatName.GetComponent<Text>().color = Color.white;
            }                        
            else
            if(lTransform.name == "MiniArrow")
            {
                lTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
            }            

        }//for

        translate();
    }
    //-----------------------------------------------
    void __setUpAsNew()
    {
        // Placeholder for a secondary stat not yet present: icon and values are hidden and the
        // name shows the TID_NEW_SUBSTAT text in green.
        Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
        foreach(Transform lTransform in lTransforms)
        {
            if(lTransform.name == "StatIcon" || lTransform.name == "Icon")
            {
                Color lColor = lTransform.gameObject.GetComponent<RawImage>().color;
                lColor.a = 0.0f;
                lTransform.gameObject.GetComponent<RawImage>().color = lColor;
            }
            else
            if(lTransform.name == "Amount" || lTransform.name == "Value")
            {
                lTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
            }    
            else
            if(lTransform.name == "AmountPreview" || lTransform.name == "ValueUpgrade")
            {
                lTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
            }       
            else
            if(lTransform.name == "StatName")
            {                
                mGOStatName = lTransform.gameObject;
                mStatName = "TID_NEW_SUBSTAT";
                mGOStatName.GetComponent<Text>().color = UIUtils.hexStrtoColor("00FF00");
            }                        
            else
            if(lTransform.name == "MiniArrow")
            {
                lTransform.GetComponent<CanvasGroup>().alpha = 0.0f;
            }            

        }//for        

        translate();
    }
    //-----------------------------------------------
    public void configAsMainStat(RuneManager.TRune _rune, bool _incValue = false)
    {
        if(_rune != null)
        {
            // If the rune or its stat configuration is missing, nothing changes, including the
            // row's alpha.
            RuneManager.TRuneStatConfiguration lStatConf = RuneManager.Instance.getStatByName(_rune.MainStatName);
            if(lStatConf != null)
            {
                gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;

                StatsManager.UIData lUIData = StatsManager.Instance.getRuneStatByName(_rune.MainStatName);
                float lValue = _rune.getMainStatValue(_rune.MainStatName);

                string lIcon = lStatConf.Path;
                string lSuffix = string.Empty;

                // The default suffix comes from the configured stat name; UI data, when present,
                // replaces the suffix and icon and scales the value.
                if(lStatConf.Name.Contains("%"))
                {
                    lSuffix = "%";
                }

                if(lUIData != null)
                {
                    lSuffix = lUIData.Suffix;
                    // Example: a value of 0.15 with multiplier 100 and suffix % is shown as +
                    // followed by the formatted 15 and %.
                    lValue *= lUIData.Multiplier;
                    lIcon = lUIData.Icon;
                }

                float newValue = lValue;
                if(_incValue)
                {
                    // The level-up preview is read from the object returned by clone after one
                    // incLevel, not from _rune.
                    RuneManager.TRune lNewRune = _rune.clone();
                    lNewRune.incLevel();

                    newValue = lNewRune.getMainStatValue(lNewRune.MainStatName);
                    if(lUIData != null)
                    {
                        newValue *= lUIData.Multiplier;
                    }

                    // Only positive values get a plus sign; the preview value is shown without
                    // one.
                    string lPrefix1 = lValue > 0 ? "+" : string.Empty;
                    __setUp(lIcon, lPrefix1 + UIUtils.formatNumber(lValue) + lSuffix, UIUtils.formatNumber(newValue) + lSuffix, lUIData.TID);
                }
                else
                {
                    string lPrefix1 = lValue > 0 ? "+" : string.Empty;
                    // Without a preview the value is converted with ToString rather than
                    // UIUtils.formatNumber.
                    __setUp(lIcon, lPrefix1 + lValue.ToString() + lSuffix, lUIData.TID);
                }
            }//if
        }
    }
    //-----------------------------------------------
    public void configAsSecondaryStat(RuneManager.TRune _rune, int _secStatIdx, bool _incValue = false)
    {
        // An empty or null name means there is no stat at this index.
        string lStatName = _rune.getUniqueSecondaryStatAt(_secStatIdx);
        if(lStatName != string.Empty && lStatName != null)
        {
            RuneManager.TRuneStatConfiguration lStatConf = RuneManager.Instance.getStatByName(lStatName);
            if(lStatConf != null)
            {
                gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;            

                StatsManager.UIData lUIData = StatsManager.Instance.getRuneStatByName(lStatName);
                float lValue = _rune.getSecStatValue(lStatName);

                string lIcon = lStatConf.Path;
                string lSuffix = string.Empty;

                if(lStatConf.Name.Contains("%"))
                {
                    lSuffix = "%";
                }

                if(lUIData != null)
                {
                    lSuffix = lUIData.Suffix;
                    lValue *= lUIData.Multiplier;
                    lIcon = lUIData.Icon;
                }
                
                float newValue = lValue;
                if(_incValue)
                {
                    RuneManager.TRune lNewRune = _rune.clone();
                    lNewRune.incLevel();

                    newValue = lNewRune.getSecStatValue(lStatName);
                    if(lUIData != null)
                    {
                        newValue *= lUIData.Multiplier;
                    }
                }

                string lPrefix1 = lValue > 0 ? "+" : string.Empty;
                // Secondary rows are filled with the single-value layout, which hides the preview
                // value and MiniArrow.
                __setUp(lIcon, lPrefix1 + UIUtils.formatNumber(lValue) + lSuffix, lUIData.TID);
            }//if
        }
        else
        if(_rune.Level %3 == 0 && _secStatIdx == _rune.CountSecondaryStats)
        {
            // Reached only when no stat exists at this index, the rune level is a multiple of 3
            // and the index equals CountSecondaryStats; for a level 6 rune with two secondary
            // stats, index 2 shows the placeholder.
            gameObject.GetComponent<CanvasGroup>().alpha = 1.0f;            
            __setUpAsNew();
        }
    }
    //-----------------------------------------------
    public void translate()
    {
        // Skips rows that have no StatName child or whose setup has not run yet.
        if(mGOStatName != null && mStatName != string.Empty)
        {
            mGOStatName.GetComponent<Text>().text = TranslationsManager.Instance.get(mStatName);
        }
    }
}
