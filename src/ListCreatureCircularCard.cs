/*
 * Builds one creature card in a scroll list from a sku. setUp looks the creature up, then walks
 * the card's named children to fill the portrait, level text, rank badge, class icon, stats panel
 * and social and locked flags. It also gathers every UIImageModifier it meets into a list, which
 * the overridden state hooks later fade between normal, selected and disabled looks, while
 * GlowEnabled toggles the selection glow. Until setUp has run, that list is empty and the hooks
 * change nothing; clone re-runs setUp with another card's sku and stats mode.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// A creature card in a scroll list, showing portrait, level, rank, class and the selection glow.
/// </summary>
public class ListCreatureCircularCard : IScrollBoxItem {

    #region members

    private GameObject mGOPortrait;
    private GameObject mGOGlowParent;
    private GameObject mGOGlow;
    private GameObject mGORank;
    private GameObject mGOStats;
    private GameObject mGOCreatureStats;
    private CreatureStats.eMode mStatsMode;
    private string mElement;
    private string mClass;
    private string mSku;
    private int mLevel;
    private int mRank;
    private CreatureData mCreatureData;
    private bool mShowSocial;
    private bool mShowLocked;
    /// <summary>
    /// Starts empty, so the state hooks loop over nothing until setUp fills the list.
    /// </summary>
    private List<UIImageModifier> mUIImageModifiers = new List<UIImageModifier>();

    #endregion

    #region properties

    public string Element {
        get { return mElement; }
    }

    public string Class {
        get { return mClass; }
    }

    public string Sku {
        get { return mSku; }
    }

    public int Level {
        get { return mLevel; }
    }

    public CreatureData CreatureData {
        get { return mCreatureData; }
    }

	public bool GlowEnabled {
		set { 
			if( mGOGlow != null && mGOGlow.GetComponent<CanvasGroup>() != null)
			{
				// Turning the glow on starts the glow's UIFXAlpha effect and turning it off stops
				// it. Both calls pass an empty string.
				if ( value ){
					if( mGOGlow.GetComponent<UIFXAlpha>() != null)
						mGOGlow.GetComponent<UIFXAlpha>().execute(string.Empty);
				} 
				else {
					if( mGOGlow.GetComponent<UIFXAlpha>() != null)
						mGOGlow.GetComponent<UIFXAlpha>().stop(string.Empty);
				}
				// What actually shows or hides the glow is the SelectedFX parent's alpha. Nothing
				// here happens unless a Glow child with a CanvasGroup was found.
				if (mGOGlowParent != null){
					mGOGlowParent.GetComponent<CanvasGroup>().alpha = value ? 1 : 0;
				}
			}
		}
	}

	public Color GlowColor { 
		set {
			if (mGOGlow != null) {
				mGOGlow.GetComponent<Image>().color = value;
			}
		}
	}

	public bool StatsVisible { 
		set {
			if (mGOStats != null && mGOStats.GetComponent<CanvasGroup>()) {
				mGOStats.GetComponent<CanvasGroup>()  .alpha = value ? 1 : 0;
				// Interactable follows visibility, so a hidden stats panel can't be used.
				mGOStats.GetComponent<CanvasGroup>()  .interactable = value;
            }
		}
	}

	public bool Interactable { 
		set {
			// Turning off blocksRaycasts as well lets clicks pass through the card, not just stop
			// it reacting.
			GetComponent<CanvasGroup>().interactable = value;
			GetComponent<CanvasGroup>().blocksRaycasts = value;
		}
	}

    public bool Hidden
    {
        set
        {
            if (GetComponent<CanvasGroup>()) {
                // The value is inverted: true sets alpha 0. Interactivity is left unchanged, so a
                // hidden card can still take clicks.
                GetComponent<CanvasGroup>().alpha = value ? 0 : 1;
            }
        }
    }

	#endregion

	#region methods
	/// <summary>
	/// An unknown sku leaves the card unchanged, because every field is only set inside the null
	/// check.
	/// </summary>
	public void setUp( string _sku, CreatureStats.eMode _statsMode, bool _showSocial = false, bool _showLocked = false) {

		mCreatureData = CreatureManager.Instance.get( _sku );
		if (mCreatureData != null)
		{
            mStatsMode = _statsMode;
			mSku = _sku;
			mElement = mCreatureData.Element;
			mClass = mCreatureData.Class;
			mLevel = (int)mCreatureData.Level;
            mRank = mCreatureData.Rank;
			// The list is replaced on each setUp, so a repeat call such as clone doesn't keep
			// modifiers from an earlier setup.
			mUIImageModifiers = new List<UIImageModifier>();
			mShowSocial = _showSocial;
			mShowLocked = _showLocked;

			// Without an argument this includes the card's own transform but skips inactive
			// children, so a deactivated child named, for example, "Rank" is not set up.
			Transform[] assets = gameObject.transform.GetComponentsInChildren <Transform> ();

			foreach (Transform asset in assets) {

				// The portrait's modifier is added here and again in the "Portrait" branch, so it
				// sits in the list twice.
				if (asset.GetComponent<UIImageModifier>() != null) {
					mUIImageModifiers.Add(asset.GetComponent<UIImageModifier>());
				}

				if (asset.name == "Portrait") {
					mGOPortrait = asset.gameObject;

					Texture lPortraitTexture = mCreatureData.PortraitTexture;
					mGOPortrait.GetComponent<RawImage> ().texture = lPortraitTexture;
					if (asset.GetComponent<UIImageModifier> () != null) {
						mUIImageModifiers.Add (asset.GetComponent<UIImageModifier> ());
					}
				} else if (asset.name == "SelectedFX") {
					mGOGlowParent = asset.gameObject;
				} else if (asset.name == "Glow") {
					mGOGlow = asset.gameObject;
				} else if (asset.name == "Rank") {

					// If there's a rank component, we instantiate it
					if (mGORank != null) {
						// The previous badge is removed so that calling setUp again doesn't leave
						// two rank badges under the card.
						Destroy (mGORank);
					}
					mGORank = (GameObject)Instantiate (Resources.Load (
                        "UI/Prefabs/Screens & Popups/RankCircular"));
					mGORank.GetComponent<RankCircular>().setUp(mRank);
					// Passing false keeps the prefab's local position and scale under the new
					// parent instead of its world placement.
					mGORank.transform.SetParent (asset, false);

				} else if (asset.name == "Stats") {
					mGOStats = asset.gameObject;
					if (mGOStats.GetComponent<CanvasGroup> () != null) {
						// Stats show for every mode except E_NONE. StatsVisible can change this
						// later.
						mGOStats.GetComponent<CanvasGroup> ().alpha = _statsMode != CreatureStats.eMode.E_NONE ? 1 : 0;
					}
				}
                else if (asset.name == "LevelText") {
					asset.GetComponent<Text> ().text = mLevel.ToString();
				}
                else if (asset.name == "Class") {
                    // The class icon path is built from the creature's class string, so each class
                    // needs a matching resource.
                    UIUtils.loadRawImageKeepingHeightAR(asset.gameObject, "UI/Assets/Lists/Creature Item/Info/creature-item-class-" + mClass);
				}
				else if( asset.name == "State" ) {
					if(asset.GetComponent<CanvasGroup>() != null)
					{
						asset.GetComponent<CanvasGroup>().alpha = _showSocial ? 1 : 0;
					}
				} 
				else if( asset.name == "LockedIcon" ) {
					if(asset.GetComponent<CanvasGroup>() != null)
					{
						asset.GetComponent<CanvasGroup>().alpha = _showLocked ? 1 : 0;
					}
				}
			}

			// Every gathered modifier is registered and snapped straight to its normal state, so a
			// reused card starts unselected.
			foreach (UIImageModifier asset in mUIImageModifiers) {
				asset.AddToImageResources (asset.gameObject);
				asset.SetState (UIImageModifier.EImageState.E_IMAGE_NORMAL, false, false);
			}
		}
	}

    public override void clone(GameObject _go) {
        // A source object without this component leaves the card as it is.
        if (_go.GetComponent<ListCreatureCircularCard>() != null) {
            // Only the sku and stats mode come from the source; the social and locked flags stay
            // as this card's own.
            setUp(_go.GetComponent<ListCreatureCircularCard>().mSku, _go.GetComponent<ListCreatureCircularCard>().mStatsMode, mShowSocial, mShowLocked);
        }
    }

    protected override void __disable() {
        foreach (UIImageModifier asset in mUIImageModifiers) {
			// Disabling fades the images to the selected look over 100, not to the disabled one,
			// and leaves the glow alone.
			asset.SetStateProgressive (UIImageModifier.EImageState.E_IMAGE_SELECTED, false, 100);
		} 
    }

    protected override void __enable() {
		foreach (UIImageModifier asset in mUIImageModifiers) {
			asset.SetStateProgressive (UIImageModifier.EImageState.E_IMAGE_NORMAL, false, 100);
		}
    }

    protected override void __setNormal() {
		foreach (UIImageModifier asset in mUIImageModifiers) {
			asset.SetStateProgressive (UIImageModifier.EImageState.E_IMAGE_NORMAL, false, 100);
		}
        GlowEnabled = false;
    }

    /// <summary>
    /// This is the only hook that switches the glow on; __setNormal and __setDisabled switch it
    /// off.
    /// </summary>
    protected override void __setActive() {
		foreach (UIImageModifier asset in mUIImageModifiers) {
			asset.SetStateProgressive (UIImageModifier.EImageState.E_IMAGE_SELECTED, false, 100);
		}
        GlowEnabled = true;
    }

    protected override void __setDisabled() {
		foreach (UIImageModifier asset in mUIImageModifiers) {
			asset.SetStateProgressive (UIImageModifier.EImageState.E_IMAGE_DISABLED, false, 100);
		} 
        GlowEnabled = false;
    }

    public override void translate() {
    }

    /// <summary>
    /// This needs setUp to have found a "Rank" child, otherwise mGORank is null.
    /// </summary>
    public void setRankVisibility(bool b) {
        // The CanvasGroup is added on first use so the badge can be faded; later calls reuse it.
        if (mGORank.GetComponent<CanvasGroup>() == null) {
            mGORank.AddComponent<CanvasGroup>();
        }
        mGORank.GetComponent<CanvasGroup>().alpha = b ? 1 : 0;
    }
	#endregion
}
