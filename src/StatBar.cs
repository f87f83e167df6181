/*
 * Builds and fills a bar for one creature stat. create instantiates the prefab and calls setUp,
 * which finds the named children, loads the stat icon and clears the texts. setValue reads the
 * creature's stat and rune increments, then fills the texts and both bars according to the
 * increment type. resetValue redraws the stored bare value with the stored scale. Shown numbers
 * are multiplied and suffixed by the stat's StatsManager UI data.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One creature stat as a bar. Children found by name: "Title" (stat name), "Icon", "Value",
/// "Increment" (the "+n" of the runes), "Bar" and "BarIncrement" (filled Images). The bar is
/// scaled to the best stat among the owned creatures plus the best runes
/// (CreatureManager.getMaxStat); the increment bar shows the value with runes.
/// </summary>
public class StatBar : MonoBehaviour
{
	//------------------------------------------------------------------------//
	// MEMBERS																  //
	//------------------------------------------------------------------------//
	private IStatBarType	mType = null;
	private GameObject		mGOTitle = null;
	private GameObject		mGOIcon = null;
	private GameObject		mGOValue = null;
	private GameObject		mGOIncrement = null;
	private GameObject		mGOBar = null;
	private GameObject		mGOBarIncrement = null;
	private float			mValue = 0f;
	/// <summary>
	/// This stays zero until setValue runs, and it is the divisor for both fills.
	/// </summary>
	private float			mScale = 0f;

	private static readonly Color SECONDARY_COLOR = UIUtils.hexStrtoColor("00ff02");

	//------------------------------------------------------------------------//
	// METHODS																  //
	//------------------------------------------------------------------------//
	/// <summary>
	/// Instantiates the stat bar prefab set up for _type; null (logged) without the prefab.
	/// </summary>
	public static GameObject create(IStatBarType _type)
	{
		GameObject lPrefab = Resources.Load("UI/Prefabs/Panels/CreatureStatsPanel Items/StatBar") as GameObject;
		if (lPrefab == null)
		{
			Debug.TaggedLogError(DebugTags.RESOURCES_TAG, "Resource <color=#ffffff>UI/Prefabs/Panels/CreatureStatsPanel Items/StatBar</color> not found");
			return null;
		}

		GameObject lGO = Object.Instantiate(lPrefab) as GameObject;
		// The component is added when the prefab lacks it, so setUp runs either way.
		if (lGO.GetComponent<StatBar>() == null)
		{
			lGO.AddComponent<StatBar>();
		}
		lGO.GetComponent<StatBar>().setUp(_type);
		return lGO;
	}

	private StatsManager.UIData __uiData()
	{
		// The stat is looked up by its enum name; with no type set, there is no UI data.
		return mType != null ? StatsManager.Instance.getCreatureStatByName(mType.Stat.ToString()) : null;
	}

	private string __format(float _value)
	{
		StatsManager.UIData lData = __uiData();
		// Without UI data the value is shown unscaled and with no suffix.
		float lMultiplier = lData != null ? lData.Multiplier : 1f;
		string lSuffix = lData != null ? lData.Suffix : string.Empty;
		// For example, 0.25 with multiplier 100 and suffix "%" is formatted from 25 and ends in
		// "%".
		return UIUtils.removeUnnecessaryCommas(UIUtils.formatNumber(_value * lMultiplier, UIUtils.eNumberFormatType.E_NONE, true)) + lSuffix;
	}

	private static void __setText(GameObject _go, string _text)
	{
		if (_go != null && _go.GetComponent<Text>() != null)
		{
			_go.GetComponent<Text>().text = _text;
		}
	}

	private static void __setFill(GameObject _go, float _fill, Color _color)
	{
		if (_go != null && _go.GetComponent<Image>() != null)
		{
			// Fills are clamped to 0..1, so a value above the scale shows a full bar.
			_go.GetComponent<Image>().fillAmount = Mathf.Clamp01(_fill);
			_go.GetComponent<Image>().color = _color;
		}
	}

	public void setUp(IStatBarType _type)
	{
		mType = _type;

		// Names must match exactly; if two children share a name, the last one found wins.
		Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();
		foreach (Transform t in lTransforms)
		{
			switch (t.name)
			{
				case "Title":			mGOTitle = t.gameObject; break;
				case "Icon":			mGOIcon = t.gameObject; break;
				case "Value":			mGOValue = t.gameObject; break;
				case "Increment":		mGOIncrement = t.gameObject; break;
				case "Bar":				mGOBar = t.gameObject; break;
				case "BarIncrement":	mGOBarIncrement = t.gameObject; break;
			}
		}

		StatsManager.UIData lData = __uiData();
		if (mGOIcon != null && lData != null)
		{
			UIUtils.loadRawImageKeepingHeightAR(mGOIcon, "UI/Assets/Icons/" + lData.Icon);
		}

		// The texts stay blank until setValue supplies a creature.
		__setText(mGOValue, string.Empty);
		__setText(mGOIncrement, string.Empty);
		translate();
	}

	/// <summary>
	/// Shows the stat of the creature _sku. _primary draws the bar in its own colour; false in the
	/// secondary (incremental) colour.
	/// </summary>
	public void setValue(bool _primary, string _sku, IStatBarType.eIncrementType _incrementType)
	{
		CreatureData lData = CreatureManager.Instance.get(_sku);
		// With no type or an unknown creature, the bar keeps what it showed before.
		if (mType == null || lData == null)
			return;

		string lStat = mType.Stat.ToString();
		mValue = lData.getStat(mType.Stat);
		// The percent bonus is stored under the stat name followed by "%".
		float lPercent = lData.getStatIncrement(lStat + "%");
		// With a value of 200, a flat bonus of 10 and 5 percent, an additive percentage gives
		// 10+5=15; otherwise the result is 10+5*0.01*200=20.
		float lIncrement = lData.getStatIncrement(lStat) + (mType.AdditivePercentage ? lPercent : lPercent * 0.01f * mValue);
		mScale = CreatureManager.getMaxStat(mType.Stat, false) + CreatureManager.getMaxStat(mType.Stat, true);
		if (mScale <= 0f)
			mScale = Mathf.Max(mValue + lIncrement, 1f);

		Color lColor = _primary ? Color.white : SECONDARY_COLOR;
		switch (_incrementType)
		{
			case IStatBarType.eIncrementType.E_NONE:
				__setText(mGOValue, __format(mValue));
				__setText(mGOIncrement, string.Empty);
				__setFill(mGOBar, mValue / mScale, lColor);
				__setFill(mGOBarIncrement, 0f, lColor);
				break;

			case IStatBarType.eIncrementType.E_RUNE_ADDED:
				// The value text includes the runes, while the main bar stays on the bare stat and
				// the increment bar reaches the total.
				__setText(mGOValue, __format(mValue + lIncrement));
				__setText(mGOIncrement, string.Empty);
				__setFill(mGOBar, mValue / mScale, lColor);
				__setFill(mGOBarIncrement, (mValue + lIncrement) / mScale, lColor);
				break;

			case IStatBarType.eIncrementType.E_RUNE_AS_INCREMENT:
				__setText(mGOValue, __format(mValue));
				// A zero increment shows no "+" text.
				__setText(mGOIncrement, lIncrement != 0f ? "+" + __format(lIncrement) : string.Empty);
				__setFill(mGOBar, mValue / mScale, lColor);
				__setFill(mGOBarIncrement, (mValue + lIncrement) / mScale, lColor);
				break;

			case IStatBarType.eIncrementType.E_MAX_LEVEL:
				__setText(mGOValue, __format(mValue));
				__setText(mGOIncrement, TranslationsManager.Instance.get("TID_MAX"));
				__setFill(mGOBar, mValue / mScale, lColor);
				__setFill(mGOBarIncrement, 0f, lColor);
				break;
		}
	}

	/// <summary>
	/// Back to the bare stat last set, without runes.
	/// </summary>
	public void resetValue(bool _primary)
	{
		Color lColor = _primary ? Color.white : SECONDARY_COLOR;
		__setText(mGOValue, __format(mValue));
		__setText(mGOIncrement, string.Empty);
		// A bar that setValue never filled has a zero scale and is drawn empty.
		__setFill(mGOBar, mScale > 0f ? mValue / mScale : 0f, lColor);
		__setFill(mGOBarIncrement, 0f, lColor);
	}

	public void translate()
	{
		StatsManager.UIData lData = __uiData();
		if (lData != null)
		{
			__setText(mGOTitle, TranslationsManager.Instance.get(lData.TID));
		}
	}
}
