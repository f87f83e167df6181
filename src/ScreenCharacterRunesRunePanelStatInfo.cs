/*
 * Fills one stat row (icon, localized name and signed value) for several sources. These are a
 * rune's main stat, a rune type's combo bonus, a rune's secondary stat by index, or a bare name
 * and value. Each setter first looks the stat up in RuneManager for a default icon path, plus a
 * "%" suffix when the stat name contains "%". When StatsManager has UI data for the same name,
 * that data replaces the suffix and icon and scales the value by its multiplier. The UI data is
 * kept in mData so translate can rewrite the name later, and every setter ends by calling
 * translate.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenCharacterRunesRunePanelStatInfo : MonoBehaviour {
    
    GameObject mGOIcon;
    GameObject mGOStatName;
    GameObject mGOValue;

    string mStatName;
    RuneManager.TRune mRune;
    /// <summary>
    /// Last UI data looked up by a setter that got past its guards; a lookup returning null is
    /// stored too, and then translate leaves the name text as it was.
    /// </summary>
    StatsManager.UIData mData;
    
	//--------------------------------------------------------------------------
	//--------------------------------------------------------------------------
	
    public ScreenCharacterRunesRunePanelStatInfo()
    {
    }

	//-----------------------------------------------
	void Awake()
	{
		// Unity runs Awake inside AddComponent when the object is active, so the row's children
		// are found as soon as the rune panel's configure attaches this component.
		Transform[] lChilds = gameObject.GetComponentsInChildren<Transform>();
		foreach(Transform lTransf in lChilds)
		{	
			if(lTransf.name == "Icon")
			{
				mGOIcon = lTransf.gameObject;
			} 
			else if(lTransf.name == "StatName")
			{
				mGOStatName = lTransf.gameObject;
			}
			else if(lTransf.name == "Value")
			{
				mGOValue = lTransf.gameObject;
			}
		}
	}
 
    private void __setUp(string _iconPath, string _percentage, float _value, string _valuePreview)
    {
    }

	//-----------------------------------------------
	public void setAsMainStatOfRuneSku(string _runeSku)
	{ 
	    // If this guard or a lookup fails, only translate runs, which rewrites the name from the
	    // previous mData.
	    if(mGOIcon != null && mGOStatName != null && mGOValue != null && _runeSku != string.Empty && _runeSku != null)
	    {          
			RuneManager.TRune lRune = RuneManager.Instance.getRune(_runeSku);
			if(lRune != null)
			{				
				RuneManager.TRuneStatConfiguration lStat = RuneManager.Instance.getStatByName(lRune.MainStatName);
				if(lStat != null)
				{
					mData = StatsManager.Instance.getRuneStatByName(lRune.MainStatName);
					float lMainStatValue = lRune.getMainStatValue(lRune.MainStatName, false);
					string lPath = lStat.Path;
					string lSuffix = string.Empty; 
					// For a stat named with "%", value 0.05 and UI data with multiplier 100,
					// formatNumber receives 5, and the suffix comes from the UI data rather than
					// the "%" default.
					if(lStat.Name.Contains("%"))
					{
						lSuffix = "%";
					}	
					if(mData != null)
					{
						lSuffix = mData.Suffix;
						lMainStatValue *= mData.Multiplier;
						lPath = mData.Icon;
					}
					// The icon path is this folder prefix plus the relative path from the UI data,
					// or from the stat configuration when there is none.
					UIUtils.loadRawImageKeepingHeightAR(mGOIcon, "UI/Assets/Icons/" + lPath);

					// Only strictly positive values get a "+"; zero and negative values get
					// nothing added.
					string lText = (lMainStatValue > 0.0f) ? "+" : string.Empty;
					mGOValue.GetComponent<Text>().text = lText + UIUtils.formatNumber(lMainStatValue, UIUtils.eNumberFormatType.E_NONE, false) + lSuffix;
				}
			}
	    }
		translate();
	}

	//-----------------------------------------------
	public void setAsMainStatOfRuneTypeSku(string _runeSku)
	{ 
		if(mGOIcon != null && mGOStatName != null && mGOValue != null && _runeSku != string.Empty && _runeSku != null)
		{          
			RuneManager.TRuneType lRuneType = RuneManager.Instance.getType(_runeSku);
			if(lRuneType != null)
			{				
				RuneManager.TRuneStatConfiguration lStat = RuneManager.Instance.getStatByName(lRuneType.ComboBonus);
				if(lStat != null)
				{
					mData = StatsManager.Instance.getRuneStatByName(lRuneType.ComboBonus);
					// The value comes from the rune type's combo bonus, not from any rune
					// instance.
					float lMainStatValue = lRuneType.ComboBonusValue;
					string lPath = lStat.Path;
					string lSuffix = string.Empty; 
					if(lStat.Name.Contains("%"))
					{
						lSuffix = "%";
					}	

					if(mData != null)
					{
						lSuffix = mData.Suffix;
						lMainStatValue *= mData.Multiplier;
						lPath = mData.Icon;
					}

					UIUtils.loadRawImageKeepingHeightAR(mGOIcon, "UI/Assets/Icons/" + lPath);

					string lText = (lMainStatValue > 0.0f) ? "+" : string.Empty;
					// The name is written here directly and again by translate at the end, with
					// the same key.
					if(mData != null)
					{
						mGOStatName.GetComponent<Text>().text = TranslationsManager.Instance.get(mData.TID);
					}
					mGOValue.GetComponent<Text>().text = lText + UIUtils.formatNumber(lMainStatValue, UIUtils.eNumberFormatType.E_NONE, false) + lSuffix;
				}
			}
		}
		translate();
	}

	//-----------------------------------------------
	public void setAsSecStatOfRuneSku(string _runeSku, int _idx)	
	{ 
		if(mGOIcon != null && mGOStatName != null && mGOValue != null && _runeSku != string.Empty && _runeSku != null)
		{          
			RuneManager.TRune lRune = RuneManager.Instance.getRune(_runeSku);
			if(lRune != null)
			{				
				// The same index is read three times; the rune panel only passes indices below the
				// rune's unique secondary stat count.
				RuneManager.TRuneStatConfiguration lStat = RuneManager.Instance.getStatByName(lRune.getUniqueSecondaryStatAt(_idx));
				if(lStat != null)
				{
					mData = StatsManager.Instance.getRuneStatByName(lRune.getUniqueSecondaryStatAt(_idx));

					string lPath = lStat.Path;
					string lSuffix = string.Empty;
					string lStatName = lRune.getUniqueSecondaryStatAt(_idx);
					
					// The value is looked up by stat name, not by index.
					float lValue = lRune.getSecStatValue(lStatName);
					if(lStat.Name.Contains("%"))
					{
						lSuffix = "%";
					}	
					if(mData != null)
					{
						lSuffix = mData.Suffix;
						lValue *= mData.Multiplier;
						lPath = mData.Icon;
					}
					string lText = (lValue > 0.0f) ? "+" : string.Empty;

					UIUtils.loadRawImageKeepingHeightAR(mGOIcon, "UI/Assets/Icons/" + lPath);
					mGOValue.GetComponent<Text>().text = lText + UIUtils.formatNumber(lValue, UIUtils.eNumberFormatType.E_NONE, false) + lSuffix;
				}
			}
		}
		translate();
	}

	//-----------------------------------------------
	public void setAsBonusStatOfRuneSku(float _value, string _name)
	{
		// Only the name is checked; any value, including zero or negative, is shown, and no rune
		// lookup happens.
		if(mGOIcon != null && mGOStatName != null && mGOValue != null  && _name != string.Empty && _name != null)
		{
			RuneManager.TRuneStatConfiguration lStat = RuneManager.Instance.getStatByName(_name);
			if(lStat != null)
			{
				mData = StatsManager.Instance.getRuneStatByName(_name);
				string lPath = lStat.Path;
				string lSuffix = string.Empty;
				float lValue = _value;								
				if(lStat.Name.Contains("%"))
				{
					lSuffix = "%";
				}	

				if(mData != null)
				{
					lSuffix = mData.Suffix;
					lValue *= mData.Multiplier;
					lPath = mData.Icon;
				}

				string lText = (lValue > 0.0f) ? "+" : string.Empty;
				UIUtils.loadRawImageKeepingHeightAR(mGOIcon, "UI/Assets/Icons/" + lPath);
				mGOValue.GetComponent<Text>().text = lText + UIUtils.formatNumber(lValue, UIUtils.eNumberFormatType.E_NONE, false) + lSuffix;
			}
		}
		translate();
	}

	//-----------------------------------------------
	public void translate()
	{
		// Needs a setter to have stored UI data first; until then this does nothing.
		if(mGOStatName != null && mData != null)
		{
			mGOStatName.GetComponent<Text>().text = TranslationsManager.Instance.get(mData.TID);
		}
	}
}
