/*
 * Animates the avatar's XP gain on a victory or defeat result. setUp finds the named children,
 * adds a NumericUpdater to the XP label that counts up to the gain (or to 0 at max level), tints
 * items for victory or defeat, and looks up the map title from the level sku of the UI screen's
 * current scene. Each frame, Update feeds the counter's increase since the previous frame into
 * AvatarManager.incXP, with levelUp as callback, and refreshes the fill bar. Updating tells
 * callers whether XP was applied in the latest frame. Gains below 1 are applied in a single step.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupVictoryDefeatLootAvatarXP : MonoBehaviour
{
	// XP
	private GameObject mGOLevel;
	private GameObject mGOXP;
	private GameObject mGOXPBar;
	private GameObject mGOLevelUp;
	private GameObject mGOLevelUpBackground;
	/// <summary>
	/// Counter value already added to the avatar, so each frame adds only the difference.
	/// </summary>
	private float mLastValue;
	private GameObject mGOMapTitle;
	private string mMapTitle;
	/// <summary>
	/// Gain passed to setUp. Below 1 it is applied whole and then zeroed.
	/// </summary>
	private float mTo;
	private Action mCallbackWhenAvatarLevelUp;
	
	// PUBLIC ACCESS PROPERTIES

	private bool mUpdating = true;
	/// <summary>
	/// Forces one pass even with nothing to add, so the bar and Updating are set on the first
	/// enabled frame.
	/// </summary>
	private bool mIsFirstUpdate = true;
	/// <summary>
	/// Starts true and turns false on the first frame in which no XP is applied.
	/// </summary>
	public bool Updating {
		get { return mUpdating; }
	}
	
	// PUBLIC ACCESS METHODS
	
	public void setUp(bool _victory, float _xpInc, Action __callbackWhenAvatarLevelUp)
	{
		mTo = _xpInc;
		mCallbackWhenAvatarLevelUp = __callbackWhenAvatarLevelUp;
		Transform[] t = gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0; i < t.Length; ++i)
		{
			if(t[i].name == "XpAmount")
			{
				mGOXP = t[i].gameObject;
				t[i].gameObject.AddComponent<NumericUpdater>();
				t[i].gameObject.GetComponent<NumericUpdater>().configure(0, 3, 
				                                                         UIUtils.eNumberFormatType.E_NONE, false, 
				                                                         "+", " "+TranslationsManager.Instance.get("TID_XP"));
				mLastValue = 0;
				// At max level the counter stays at 0, so Update adds no XP.
				if(AvatarManager.Instance.Level!=AvatarManager.Instance.MaxLevel)
				{
					t[i].gameObject.GetComponent<NumericUpdater>().setValue(_xpInc);
				}
				else
				{
					t[i].gameObject.GetComponent<NumericUpdater>().setValue(0);
				}
			}
			else if(t[i].name == "Level")
			{
				mGOLevel = t[i].gameObject;
				mGOLevel.GetComponent<Text>().text = AvatarManager.Instance.Level.ToString();
			}
			else if(t[i].name == "ItemFG")
			{
				if(_victory)
				{
					t[i].GetComponent<RawImage>().color = new Color(1,1,1,1);
				}
				else
				{
					t[i].GetComponent<RawImage>().color = new Color(1,0,0,1);
				}
			}
			else if(t[i].name == "Foreground")
			{
				mGOXPBar = t[i].gameObject;
			}
			else if(t[i].name == "XPAmount")
			{
				if(_victory)
				{
					t[i].GetComponent<Image>().color = new Color(0,0.71f,1f,1);
				}
				else
				{
					t[i].GetComponent<Image>().color = new Color(1,0,0,1);
				}
			}
			else if(t[i].name == "LevelBG")
			{
			}
			else if(t[i].name == "LevelUp")
			{
				mGOLevelUp = t[i].gameObject;
			}
			else if(t[i].name == "LevelUpBG")
			{
				mGOLevelUpBackground = t[i].gameObject;
			}
			else if(t[i].name == "LevelName")
			{
				// The title key is set only when the UI screen's scene has rewards. The sku is
				// tried as a regular level first, then as a special dungeon level.
				if(ScreenManager.Instance.exists("UI"))
				{
					UnityEngine.GameObject go = ScreenManager.Instance.enqueue("UI", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
					if(go!=null)
					{
						ScreenUI s = go.GetComponent<ScreenUI>();
						if(s!=null && s.GameScene!=null && s.GameScene.Rewards.Length>0)
						{
							string sku = go.GetComponent<ScreenUI>().GameScene.LevelSku;
							if(sku.Length>0)
							{
								if(LevelManager.Instance.existsLevel(sku))
								{
									LevelManager.TLevel level = LevelManager.Instance.getLevel(sku);
									if(level!=null)
									{
										mMapTitle = level.Name;
									}
								}
								else if(SpecialDungeonManager.Instance.existsLevel(sku))
								{
									SpecialDungeonManager.TLevel level = SpecialDungeonManager.Instance.getLevel(sku);
									if(level!=null)
									{
										mMapTitle = level.Name;
									}
								}
							}
						}
					}
				}
				Transform[] t2 = t[i].GetComponentsInChildren<Transform>();
				for(int j = 0; j < t2.Length; ++j)
				{
					if(t2[j].name == "Text")
					{
						mGOMapTitle = t2[j].gameObject;
					}
				}
			}
		}
		// translate fills the XP suffix and title text; the Translator components then refresh any
		// other labels.
		translate();
		Translator[] translators = gameObject.GetComponentsInChildren<Translator>();
		foreach(var t2 in translators)
		{
			t2.translate();
		}
	}
	
	// HELPER METHODS

	private void levelUp()
	{
		if(mGOLevelUp!=null &&
		   mGOLevelUpBackground!=null)
		{
			mGOLevelUp.GetComponent<CanvasGroup>().alpha = 1;
			mGOLevelUpBackground.GetComponent<CanvasGroup>().alpha = 1;
			mGOLevelUp.GetComponent<UIFXScaleTo>().execute("scale");
		}
		// Relies on the Level child having been found in setUp.
		mGOLevel.GetComponent<Text>().text = AvatarManager.Instance.Level.ToString();
		if(mCallbackWhenAvatarLevelUp!=null)
		{
			mCallbackWhenAvatarLevelUp();
		}
	}
	
	// UNITY METHODS
	
	void Update()
	{
		// Example: a gain of 0.5 calls incXP(0.5) once and sets mTo to 0, so later frames apply
		// nothing. Otherwise, with the counter at 40 and 25 applied, 15 is added. The fill is
		// XPRelative / MaxXPRelative, and a MaxXP of 0 shows a full bar.
		if(mTo < 1f)
		{
			mUpdating = false;
			if(mGOXP!=null && mGOXP.GetComponent<NumericUpdater>().Enabled)
			{
				if(mTo > 0 || mIsFirstUpdate)
				{
					mIsFirstUpdate = false;
					mUpdating = true;
					mLastValue = mTo;
					AvatarManager.Instance.incXP(mTo, levelUp);
					mTo = 0;
					if(AvatarManager.Instance.MaxXP!=0f)
					{
						mGOXPBar.GetComponent<Image>().fillAmount = AvatarManager.Instance.XPRelative / AvatarManager.Instance.MaxXPRelative;
					}
					else
					{
						mGOXPBar.GetComponent<Image>().fillAmount = 1f;
					}
				}
			}
		}
		else
		{
			mUpdating = false;
			if(mGOXP!=null && mGOXP.GetComponent<NumericUpdater>().Enabled)
			{
				float diff = mGOXP.GetComponent<NumericUpdater>().Current - mLastValue;
				if(diff > 0 || mIsFirstUpdate)
				{
					mIsFirstUpdate = false;
					mUpdating = true;
					mLastValue = mGOXP.GetComponent<NumericUpdater>().Current;
					AvatarManager.Instance.incXP(diff, levelUp);
					if(AvatarManager.Instance.MaxXP!=0f)
					{
						mGOXPBar.GetComponent<Image>().fillAmount = AvatarManager.Instance.XPRelative / AvatarManager.Instance.MaxXPRelative;
					}
					else
					{
						mGOXPBar.GetComponent<Image>().fillAmount = 1f;
					}
				}
			}
		}
	}
	
	public void translate()
	{
		if(mGOXP)
		{
			mGOXP.GetComponent<NumericUpdater>().Post = " "+TranslationsManager.Instance.get("TID_XP");
		}
		if(mGOMapTitle!=null)
		{
			// mMapTitle holds a translation key, not display text.
			mGOMapTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(mMapTitle);
		}
	}
}
