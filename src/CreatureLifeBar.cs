/*
 * Drives a creature's life, shield and speed bars and the segment marks on the life bar. setUp
 * must run first: it finds the named child objects, sets the totals and builds the segments.
 * addLife, setLife and setShield change the real values at once. Update then moves the shown
 * values toward them a step at a time and redraws through __update. The same Update also pulses
 * the red bar while life is below 30%.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureLifeBar : MonoBehaviour {

    #region members

    private float mTotalLife = 1; 															// The maximum life
    private float mCurrentLife = 1; 														// The current life
    /// <summary>
    /// The amount the shown life moves in each Update call. Each change sets it so the whole gap
    /// closes in about 0.2 * UPDATE_FRAME_RATE calls.
    /// </summary>
    private float mIncrementLife = 1;
	private float mTotalShield = 1;
	private float mCurrentShield = 1;
	private float mIncrementShield = 1;

    private GameObject mGOLifeBarGreen; 													// The life bar healthy
    private GameObject mGOLifeBarRed; 														// The life bar unhealthy
	private GameObject mGOSpeedBar;
	private GameObject mGOLevel;
	private GameObject mGOShieldBar;
	private GameObject mGOShieldBarForeground;
	private GameObject mGOSegment;
	private GameObject mGORootSegments;
	private GameObject mGOLevelBackground;
	private GameObject mGOIconsAnchor;

    /// <summary>
    /// The life value the bar shows. It trails mCurrentLife while the bar animates.
    /// </summary>
    private float mUpdateToLife;
	private float mUpdateToShield;

	private float mCurrentSpeed;

	private VisualFXManager mFXs;

    #endregion

    #region properties

    public float Life {
        get { return mCurrentLife; }
	}
	public float Current {
		get { return mCurrentLife; }
	}
	public float TotalLife {
		get { return mTotalLife; }
	}
	/// <summary>
	/// True while the shown life has not yet caught up with the real life.
	/// </summary>
	public bool Updating {
		get { return mCurrentLife != mUpdateToLife; }
	}

	public float Shield {
		get { return mCurrentShield; }
	}

	public float CurrentShield {
		get { return mCurrentShield; }
	}
	public float TotalShield {
		get { return mTotalShield; }
	}
	public bool UpdatingShield {
		get { return mCurrentShield != mUpdateToShield; }
	}

	public GameObject IconsAnchor {
		get { return mGOIconsAnchor; }
	}
	/// <summary>
	/// Clamps to the range 0 to 1, since the value is used directly as a fill amount. For example,
	/// 1.4 becomes 1 and -0.2 becomes 0. It redraws at once.
	/// </summary>
	public float Speed {
		set { 
			mCurrentSpeed = value; 
			if (mCurrentSpeed > 1) {
				mCurrentSpeed = 1; 
			}
			if (mCurrentSpeed < 0) {
				mCurrentSpeed = 0; 
			}
			__update ();
		}
	}
    #endregion

    #region methods

	/// <summary>
	/// Children are matched by exact name. If two children share a name, the later one in the
	/// hierarchy wins. The level text is written the moment its child is found.
	/// </summary>
	public void setUp(float _lifeBarSizeMultiplier, float _totalLife, int _level, Color _color) {

		Transform[] assets = gameObject.transform.GetComponentsInChildren <Transform> ();

        foreach (Transform asset in assets) {
			
			if (asset.name == "LifeGreen") {
				mGOLifeBarGreen = asset.gameObject;
			}
			else
			if (asset.name == "LifeRed") {
				mGOLifeBarRed = asset.gameObject;
			}
			else
			if (asset.name == "Speed") {
				mGOSpeedBar = asset.gameObject;
			}
			else 
			if (asset.name == "Text") {
				mGOLevel = asset.gameObject;
				mGOLevel.GetComponent<Text> ().text = _level.ToString();
			}
			else
			if (asset.name == "ShieldBar") {
				mGOShieldBar = asset.gameObject;
			}
			else
			if (asset.name == "ShieldForeground") {
				mGOShieldBarForeground = asset.gameObject;
			}
			else 
			if (asset.name == "LifeSplit") {
				mGOSegment = asset.gameObject;
			}
			else 
			if (asset.name == "RootSegments") {
				mGORootSegments = asset.gameObject;
			}
			else 
			if (asset.name == "Level") {
				mGOLevelBackground = asset.gameObject;
			}
			else
			if( asset.name == "EffectsHolder" ) {
				mGOIconsAnchor = asset.gameObject;
			}
		}

		// The shown life starts equal to the total, so a new bar opens full and does not animate.
		mUpdateToLife = mCurrentLife = mTotalLife = _totalLife;

		// SHIELD CHECK!
		mUpdateToShield = mCurrentShield = 0;

		// This has to follow the line above, because the number of splits is worked out from
		// mTotalLife.
		__setSegments ();

		if (mGOLevelBackground != null && mGOLevelBackground.GetComponent<RawImage>()) {
			mGOLevelBackground.GetComponent<RawImage> ().color = _color;
		}

		mCurrentSpeed = 0;
		__update ();
		// Update is called once by hand so the green and red alpha state is right before the first
		// frame.
		Update ();

		mFXs = new VisualFXManager ();
	}

    public void addLife(float _life) {
        mCurrentLife += _life;
        if (mCurrentLife > mTotalLife) mCurrentLife = mTotalLife;
        if (mCurrentLife < 0) mCurrentLife = 0;

        // Worked example: with total 100, addLife(-40) leaves life at 60 while the shown value
        // stays 100. If UPDATE_FRAME_RATE were 60, the step would be 40 / 12 ≈ 3.33, so the bar
        // reaches 60 after about 12 Update calls.
        mIncrementLife = Mathf.Abs(mUpdateToLife - mCurrentLife) / (0.2f * GlobalConfiguration.UPDATE_FRAME_RATE);

        __update ();
    }

	public void setLife(float _life) {
		mCurrentLife = _life;
		if (mCurrentLife > mTotalLife) mCurrentLife = mTotalLife;
		if (mCurrentLife < 0) mCurrentLife = 0;

		mIncrementLife = Mathf.Abs(mUpdateToLife - mCurrentLife) / (0.2f * GlobalConfiguration.UPDATE_FRAME_RATE);

		__update ();
	}

	public void setShield(float _shield) {

		// This compares the raw argument before clamping. A value out of range that clamps to the
		// current shield still goes on and redraws.
		if (mCurrentShield == _shield) {
			return;
		}

		mCurrentShield = _shield;
		if (mCurrentShield > mTotalShield) mCurrentShield = mTotalShield;
		if (mCurrentShield < 0) mCurrentShield = 0;

		mIncrementShield = Mathf.Abs(mUpdateToShield - mCurrentShield) / (0.2f * GlobalConfiguration.UPDATE_FRAME_RATE);

		__update ();
	}

	/// <summary>
	/// Both targets are set before the increments are worked out, so each increment comes out as 0
	/// and the shown values jump at once.
	/// </summary>
	public void reset() {
		mUpdateToLife = mCurrentLife = mTotalLife; 
		mIncrementLife = Mathf.Abs(mUpdateToLife - mCurrentLife) / (0.2f * GlobalConfiguration.UPDATE_FRAME_RATE);
		mUpdateToShield = mCurrentShield = 0; 
		mIncrementShield = Mathf.Abs(mUpdateToShield - mCurrentShield) / (0.2f * GlobalConfiguration.UPDATE_FRAME_RATE);
		__update ();
	}


	private void __setSegments() {

		if (mGORootSegments == null || mGOSegment == null) {
			return;
		} 

		// Unity's Destroy is deferred to the end of the frame. The old segments therefore stay
		// under the root until then, while the new ones are added beside them.
		foreach (Transform segment in mGORootSegments.transform) {
			Destroy (segment.gameObject);
		}

		int splits = BattleManager.Instance.getSplits (Mathf.CeilToInt (mTotalLife));
		for (int a = 0; a < splits; a++) {
			
			RectTransform lRectTransform = mGORootSegments.GetComponent <RectTransform>();
			GameObject lSegment = GameObject.Instantiate (mGOSegment);

			lSegment.GetComponent<CanvasGroup> ().alpha = 1;

			lSegment.transform.SetParent (mGORootSegments.transform);
			lSegment.transform.localScale = Vector3.one;
			lSegment.transform.localRotation = Quaternion.identity;

			// The splits are spaced evenly across the root's width. For example, a width of 300
			// with 2 splits gives a margin of 100, so the marks sit at x = 100 and x = 200.
			float lMargin = lRectTransform.sizeDelta.x / (splits + 1);
			lSegment.GetComponent <RectTransform> ().anchoredPosition = new Vector2 (lMargin * (a + 1), 0);
		}

	}

	/// <summary>
	/// Each value moves one increment toward its target. Once it is within one increment, it snaps
	/// to the target exactly, so it never overshoots.
	/// </summary>
	public void Update() {

		if (mUpdateToLife - mCurrentLife > mIncrementLife) {
			mUpdateToLife -= mIncrementLife;
			__update ();
		}
		else if(mUpdateToLife - mCurrentLife < -mIncrementLife) {
			mUpdateToLife += mIncrementLife;
			__update ();
		}
		else if(mUpdateToLife != mCurrentLife) {
			mUpdateToLife = mCurrentLife;
			__update ();
		}

		if (mUpdateToShield - mCurrentShield > mIncrementShield) {
			mUpdateToShield -= mIncrementShield;
			__update ();
		}
		else if(mUpdateToShield - mCurrentShield < -mIncrementShield) {
			mUpdateToShield += mIncrementShield;
			__update ();
		}
		else if(mUpdateToShield != mCurrentShield) {
			mUpdateToShield = mCurrentShield;
			__update ();
		}

		if (mFXs != null) {
			mFXs.update ();
		}

		// Play a pulsing visual effect when Life is 30% (or less) ( this makes us change alpha values for the bar hence the update necessity)
		if (mCurrentLife < mTotalLife * 0.3f) {

			if (mFXs == null) {
				mFXs = new VisualFXManager ();
			}

			// The pulse is added only while mFXs is idle. This keeps it from being stacked again
			// on every frame the life stays low.
			if (!mFXs.Updating) {
				mFXs.addAlpha (mGOLifeBarRed, 1, 0, IEaseFunction.eType.E_ABS_SIN_2_PI, true, true, 1, 0, ICrono.eType.E_FIXED);
				mGOLifeBarGreen.GetComponent<CanvasGroup> ().alpha = 0;
			}

		} else {
			// At or above 30%, the green bar shows, the red bar is hidden and any pulse is
			// cleared. For example, with a total of 100, life 30 shows green and life 29 pulses
			// red.
			if (mGOLifeBarGreen != null && mGOLifeBarRed != null) {
				mGOLifeBarGreen.GetComponent<CanvasGroup> ().alpha = 1;
				mGOLifeBarRed.GetComponent<CanvasGroup> ().alpha = 0;
			}
			if(mFXs != null) {
				mFXs.clear ();
			}
		}


	}

	private void __update() {

		float lRatio = 1 / mTotalLife;
		float lShieldRatio = 1 / mTotalShield;

		// LIFE BAR
        if (mGOLifeBarGreen != null) {
			// Both bars use the shown value as a fraction of the total. For example, 45 of 100
			// gives a fill of 0.45.
			mGOLifeBarGreen.GetComponent<Image>().fillAmount = mUpdateToLife * lRatio;
		}
		if (mGOLifeBarRed != null) {
			mGOLifeBarRed.GetComponent<Image>().fillAmount = mUpdateToLife * lRatio;
		}

		// SPEED BAR
		if (mGOSpeedBar != null) {
			mGOSpeedBar.GetComponent<Image>().fillAmount = mCurrentSpeed;
		}

		// SHIELD BAR
		if (mGOShieldBar != null) {
			// Unlike life, the shield bar reads mCurrentShield directly. The bar shows whenever
			// any shield is present.
			mGOShieldBar.GetComponent<CanvasGroup> ().alpha = mCurrentShield > 0 ? 1 : 0;
		}

		if (mGOShieldBarForeground != null) {
			mGOShieldBarForeground.GetComponent<Image>().fillAmount = mCurrentShield;
		}

    }

    #endregion
}
