/*
 * Animates a creature's XP gain on a victory or defeat result, following the same counting scheme
 * as the avatar panel. setUp loads the creature's data by sku, adds a NumericUpdater to the XP
 * label that counts to the gain (0 when the creature cannot level up), loads element textures and
 * instantiates a circular creature card under AvatarAnchor. Each frame, Update feeds the counter's
 * increase into CreatureData.incXP with levelUp as callback and refreshes the fill bar. Updating
 * reports whether XP was applied in the latest frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupVictoryDefeatLootCreaureXP : MonoBehaviour
{
	// XP
	private GameObject mGOLevel;
	private GameObject mGOXP;
	private GameObject mGOXPBar;
	private GameObject mGOLevelUp;
	private GameObject mGOLevelUpBackground;
	/// <summary>
	/// Counter value already added to the creature, so only the difference is applied per frame.
	/// </summary>
	private float mLastValue;
	private CreatureData mData;
	/// <summary>
	/// Gain passed to setUp. Below 1 it is applied whole in one frame.
	/// </summary>
	private float mTo;
	
	// PUBLIC ACCESS PROPERTIES

	private bool mUpdating = true;
	public bool Updating {
		get { return mUpdating; }
	}
	
	// PUBLIC ACCESS METHODS
	
	private bool mIsFirstUpdate = true;
	
	public void setUp(bool _victory, string _sku, float _xpInc)
	{
		mTo = _xpInc;
		mData = CreatureManager.Instance.get(_sku);
		Transform[] t = gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0; i < t.Length; ++i)
		{
			if(t[i].name == "XpAmount")
			{
				mGOXP = t[i].gameObject;
				t[i].gameObject.AddComponent<NumericUpdater>();
				t[i].gameObject.GetComponent<NumericUpdater>().configure(0, 3, UIUtils.eNumberFormatType.E_NONE, false, "+", " "+TranslationsManager.Instance.get("TID_XP"));
				mLastValue = 0;
				// When the creature cannot level up the counter stays at 0, so no XP is fed to it.
				if(mData.CanLevelUp)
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
				mGOLevel.GetComponent<Text>().text = mData.Level.ToString();
			}
			else if(t[i].name == "ItemBG")
			{
				// Textures are chosen by element name, and each one is assigned only when the load
				// succeeds, otherwise the prefab's texture stays.
				Texture tex = (Texture)Resources.Load("UI/Assets/Lists/Creature Item/creature-item-"+mData.Element+"-bg");
				if(tex!=null)
				{
					t[i].GetComponent<RawImage>().texture = tex;
				}
			}
			else if(t[i].name == "ItemFG")
			{
				Texture tex = (Texture)Resources.Load("Scene/Creatures/" + mData.FileName + "/UI/transparent_" + mData.Element + "_");
				if(tex!=null)
				{
					t[i].GetComponent<RawImage>().texture = tex;
				}
			}
			else if(t[i].name == "Frame")
			{
				Texture tex = (Texture)Resources.Load("UI/Assets/Lists/Creature Item/creature-item-"+mData.Element+"-frame");
				if(tex!=null)
				{
					t[i].GetComponent<RawImage>().texture = tex;
				}
			}
			else if(t[i].name == "Foreground")
			{
				mGOXPBar = t[i].gameObject;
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
			else if(t[i].name == "AvatarAnchor")
			{
				// The card has its glow and rank hidden.
				GameObject goAvatar = (GameObject)UnityEngine.GameObject.Instantiate(Resources.Load("UI/Prefabs/Lists/ListCreatureCircularCard"));
				goAvatar.transform.SetParent(t[i], false);
				goAvatar.GetComponent<ListCreatureCircularCard>().setUp(_sku, CreatureStats.eMode.E_NONE, false, false);
				goAvatar.GetComponent<ListCreatureCircularCard>().GlowEnabled = false;
				goAvatar.GetComponent<ListCreatureCircularCard>().setRankVisibility(false);
			}
		}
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
			mGOLevelUp.GetComponent<UIFXScaleTo>().execute("scale");
			mGOLevelUpBackground.GetComponent<CanvasGroup>().alpha = 1;
		}
		// Relies on the Level child having been found in setUp. Unlike the avatar panel, no
		// external callback is raised.
		mGOLevel.GetComponent<Text>().text = mData.Level.ToString();
	}
	
	// UNITY METHODS
	
	void Update()
	{
		// Example: a gain of 0.5 calls incXP(0.5) once and zeroes mTo. With the counter at 40 and
		// 25 applied, 15 is added. A MaxXP of 0 shows a full bar.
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
					mData.incXP (mTo, levelUp);
					mTo = 0;
					if(mData.MaxXP!=0f)
					{
						mGOXPBar.GetComponent<Image>().fillAmount = mData.XPRelative / mData.MaxXPRelative;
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
				float diff = mGOXP.GetComponent<NumericUpdater>().Current-mLastValue;
				if(diff > 0 || mIsFirstUpdate)
				{
					mIsFirstUpdate = false;
					mUpdating = true;
					mLastValue = mGOXP.GetComponent<NumericUpdater>().Current;
					mData.incXP (diff, levelUp);
					if(mData.MaxXP!=0f)
					{
						mGOXPBar.GetComponent<Image>().fillAmount = mData.XPRelative / mData.MaxXPRelative;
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
	}
}
