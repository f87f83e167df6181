/*
 * Popup that feeds potions to one creature, given its sku in the params. configure finds the
 * widgets by name and sets up three potion tabs (small, medium, big), then selects the first tab
 * that has stock. The slider picks a count, and __sliderChanged previews the XP, the resulting
 * level and the soft currency cost. Upgrading runs as a chain of callbacks: __levelUp asks for the
 * spend, __levelUpPayed records tracking and queues the potion consume, and __levelUpDone starts
 * an XP animation. While that animation runs, update feeds the XP into mData a step at a time; at
 * the end __reload rebuilds the popup, or closes it if no potions remain.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopupGodAltarLevelUp : IPopup {
    List<GameObject> mPotionTabs;

    PotionsManager.eSize mSizeSelected;

    /// <summary>
    /// E_USER lets the player interact. E_COMPUTER means the XP animation is running: update drives
    /// it and the controls are locked.
    /// </summary>
    enum ePopupState {
        E_USER = 0,
        E_COMPUTER = 1
    }

    ePopupState mPopupState;

    Vector3 mTmpVector3 = new Vector3(1, 1, 1);

    CreatureData mData;

    int mAmountSelected;

    bool mIsMaxLevel;

    bool mUpdating;

    /// <summary>
    /// Set to false during the XP animation so __no ignores back and close requests. __reload sets
    /// it back to true.
    /// </summary>
    bool mUserCanClose = true;

    /// <summary>
    /// mAmountXP is the previewed XP that translate shows. mLastValue is the animated XP already
    /// applied to mData, so update adds only the change since then.
    /// </summary>
    float mAmountXP;
    float mLastValue;
    string mCreatureSku;

    float SCALE_WHEN_UNSELECTED = 0.8f;
    float SCALE_WHEN_SELECTED = 1.0f;
    Vector3 POSITION_ICON_WHEN_UNSELECTED = new Vector3(-5.0f, -8.0f, 0.0f);
    Vector3 POSITION_ICON_WHEN_SELECTED = new Vector3(0.0f, -30.0f, 0.0f);
    Vector3 POSITION_SHAD_WHEN_UNSELECTED = new Vector3(48.0f, -48.5f, 0);
    Vector3 POSITION_SHAD_WHEN_SELECTED = new Vector3(47.0f, -71.5f, 0);

    Vector3 POSITION_GLOBE_WHEN_UNSELECTED = new Vector3(49.0f, -36.5f, 0);
    Vector3 POSITION_GLOBE_WHEN_SELECTED = new Vector3(48.0f, -59.5f, 0);

    Color COLOR_WHEN_TAB_ENABLED = Color.white;
    /// <summary>
    /// The selected tab is tinted orange (1, 162/255, 0).
    /// </summary>
    Color COLOR_WHEN_TAB_SELECTED = new Color(1.0f, 162.0f / 255.0f, 0.0f, 1.0f);
    Color COLOR_WHEN_TAB_DISABLED = new Color(126.0f / 255.0f, 104.0f / 255.0f, 104.0f / 255.0f);

    GameObject mGOMaxData;
    GameObject mGOSlider;
    GameObject mGOPotionsAmountText;
    GameObject mGOXPObtained;
    GameObject mGOLevelsAmount;
    GameObject mGOSCAmount;
    GameObject mGOXPTemp;
    GameObject mGOXPBar;
    GameObject mGOCurrentLevel;
    GameObject mGOButtonUpgrade;
    GameObject mGOCloseButton;
    GameObject mGOLevelMax;
    GameObject mGOSliderPotions;

    public override string NavBar {
        get {
            return "PopupPointNavigationBar";
        }
    }

    public override INavBar.eItem[] NavBarComponents {
        get {
            return new INavBar.eItem[] {
                INavBar.eItem.E_CURRENCY_SOFT
            };
        }
    }

    public override System.Action BackCallback {
        get {
            return __no;
        }
    }

    public override bool IsFullyLoaded {
        get {
            return true;
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction {
        get {
            return ManagerBack.eBackSecondaryAction.E_NONE;
        }
    }

    /// <summary>
    /// Does nothing while mUserCanClose is false, so back and forceClose are ignored during the
    /// animation.
    /// </summary>
    void __no() {
        if(mUserCanClose) {
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GOD_ALTAR);
            close();
        }
    }

    public override void forceClose() {
        __no();
    }

    /// <summary>
    /// Selects a potion size and caps the slider at the smaller of the potions owned and the
    /// potions needed to reach the rank's maximum XP. Example: MaxXPForRank 1000, XP 250 and potion
    /// XP 100 give 1 + (int)7.5 = 8 needed; owning 12 gives a maximum of 8. The cast truncates, and
    /// the +1 makes sure the count covers the leftover.
    /// </summary>
    void __selected(PotionsManager.eSize _size) {
        if (mData != null) {
            mSizeSelected = _size;
            __setTabEnabled(mPotionTabs[0], _size == PotionsManager.eSize.E_SMALL, PotionsManager.eSize.E_SMALL);
            __setTabEnabled(mPotionTabs[1], _size == PotionsManager.eSize.E_MEDIUM, PotionsManager.eSize.E_MEDIUM);
            __setTabEnabled(mPotionTabs[2], _size == PotionsManager.eSize.E_BIG, PotionsManager.eSize.E_BIG);
            int lAmountCanTake = PotionsManager.Instance.countObtained(PotionsManager.Instance.getSkuForSize(_size));
            PotionsManager.TPotionUsage lP = PotionsManager.Instance.get(PotionsManager.Instance.getSkuForSize(_size));
            if (lP != null) {
                int lMaximumNeeded = 1 + (int)((mData.MaxXPForRank - mData.XP) / lP.XP);
                if (lMaximumNeeded < lAmountCanTake) {
                    lAmountCanTake = lMaximumNeeded;
                }
            }



            mGOMaxData.GetComponent<Text>().text = lAmountCanTake.ToString();
            mGOSlider.GetComponent<Slider>().maxValue = lAmountCanTake;
            // Setting the same value again does not fire onValueChanged, so the preview is
            // refreshed by an explicit call below.
            mGOSlider.GetComponent<Slider>().value = 1;
            mGOSlider.GetComponent<Slider>().value = 1;
            __sliderChanged(1);
        }
    }



    /// <summary>
    /// Works on a clone, so mData is unchanged. Example: potion XP 100, SC 50 and a slider at 3
    /// give +300 XP and a cost of 150. The level text is written only below the maximum level;
    /// translate writes the MAX label otherwise.
    /// </summary>
    void __sliderChanged(float _value) {
        mAmountSelected = (int)_value;
        mGOPotionsAmountText.GetComponent<Text>().text = ((int)_value).ToString();

        PotionsManager.TPotionUsage lP = PotionsManager.Instance.get(PotionsManager.Instance.getSkuForSize(mSizeSelected));
        if (lP != null) {
            mAmountXP = lP.XP * _value;

            CreatureData lCreatureData = mData.clone();
            lCreatureData.incXP(lP.XP * _value);

            if (!lCreatureData.IsMaxLevel) {
                mIsMaxLevel = false;
                mGOLevelsAmount.GetComponent<Text>().text = lCreatureData.Level.ToString();
            } else {
                mIsMaxLevel = true;
            }

            mGOSCAmount.GetComponent<Text>().text = (lP.SC * _value).ToString();
        }


        translate();
    }

    /// <summary>
    /// Asks for a spend in the form "&lt;soft currency name&gt;:&lt;cost&gt;", with __levelUpPayed
    /// as the callback. Nothing happens if no potion data exists for the selected size.
    /// </summary>
    void __levelUp() {
        PotionsManager.TPotionUsage lP = PotionsManager.Instance.get(
            PotionsManager.Instance.getSkuForSize(mSizeSelected)
        );

        if (lP != null) {
            ManagerGameFlow.getThis().changeState(
                ManagerGameFlow.eGameState.E_SPEND,
                __levelUpPayed,
                Currency.nameEnumToStr(Currency.eType.E_SOFT)+":"+(lP.SC * mAmountSelected)
            );
            
        }
    }

    /// <summary>
    /// The tracking rebuilds the balance before the spend as the current balance plus the cost, and
    /// uses the current balance as the balance after it.
    /// </summary>
    void __levelUpPayed() {
        PotionsManager.TPotionUsage lP = PotionsManager.Instance.get(
            PotionsManager.Instance.getSkuForSize(mSizeSelected)
        );
        if (lP != null) {
            TrackingStatesManager.TrackRuneEcoSpent(
                TrackingStatesManager.eCurrency.SC,
                TrackingStatesManager.eWhere.Level_Up,
                PotionsManager.Instance.getSkuForSize(mSizeSelected),
                (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT) + lP.SC * mAmountSelected,
                (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_SOFT)
            );
        }
        // Queues the potion consume for this creature, with __levelUpDone as the callback.
        ManagerGameFlow.getThis().addActionCreaturePotionConsume(
            mCreatureSku,
            PotionsManager.Instance.getSkuForSize(mSizeSelected),
            mAmountSelected,
            __levelUpDone
        );
    }

    /// <summary>
    /// Only starts the animation toward mData.XP plus the gained XP over 2; mData itself is changed
    /// step by step in update. The slider, the upgrade button and the close button are locked until
    /// __reload runs.
    /// </summary>
    void __levelUpDone() {
        PotionsManager.TPotionUsage lP = PotionsManager.Instance.get(
            PotionsManager.Instance.getSkuForSize(mSizeSelected)
        );
        if (lP != null) {
            mPopupState = ePopupState.E_COMPUTER;

            mGOXPTemp.gameObject.GetComponent<NumericUpdater>().setTime(2);
            mGOXPTemp.gameObject.GetComponent<NumericUpdater>().setValue(mData.XP + mAmountSelected * lP.XP);

            mGOSlider.GetComponent<Slider>().interactable = false;
            mGOButtonUpgrade.GetComponent<Button>().interactable = false;
            mGOCloseButton.GetComponent<Button>().interactable = false;

            mUserCanClose = false;
        }
    }

    /// <summary>
    /// Removes all listeners before adding a new one, so repeated calls from __reload do not stack
    /// them. A tab is clickable only if potions of that size are owned, and each tab ends up
    /// unselected.
    /// </summary>
    void __configurePotionTab(GameObject _tab, PotionsManager.eSize _size) {
        if(_tab != null) {
            int loaded = PotionsManager.Instance.countObtained(PotionsManager.Instance.getSkuForSize(_size));
            _tab.GetComponent<Button>().onClick.RemoveAllListeners();
            _tab.GetComponent<Button>().onClick.AddListener(() => __selected(_size));
            _tab.GetComponent<Button>().interactable = loaded > 0;


            Transform[] lChilds = _tab.GetComponentsInChildren<Transform>();
            foreach (Transform child in lChilds) {
                if (child.name == "Amount") {
                    child.GetComponent<Text>().text = loaded.ToString();
                } else if (child.name == "FXRays") {
                    UIUtils.uiTrigger("", child.gameObject);
                } else if(child.name == "FXRays2") {
                    UIUtils.uiTrigger("", child.gameObject);
                }
            }

            __setTabEnabled(_tab, false, _size);
        }
    }

    /// <summary>
    /// The background is orange when selected, otherwise white if potions of that size are owned
    /// and grey if none are. The ray effects are tinted for the size and are visible only on the
    /// selected tab.
    /// </summary>
    void __setTabEnabled(GameObject _tab, bool __selected, PotionsManager.eSize _size) {
        if(_tab != null) {
            Transform[] lChilds = _tab.GetComponentsInChildren<Transform>();
            foreach (Transform child in lChilds) {
                if (child.name == "PotionIcon") {
                    mTmpVector3.x = __selected ? SCALE_WHEN_SELECTED : SCALE_WHEN_UNSELECTED;
                    mTmpVector3.y = __selected ? SCALE_WHEN_SELECTED : SCALE_WHEN_UNSELECTED;
                    mTmpVector3.z = 1;
                } else if (child.name == "BG") {
                    if (__selected) {
                        child.GetComponent<Image>().color = COLOR_WHEN_TAB_SELECTED;    
                    } else { 
                        child.GetComponent<Image>().color = PotionsManager.Instance.countObtained(PotionsManager.Instance.getSkuForSize(_size)) > 0 ? COLOR_WHEN_TAB_ENABLED : COLOR_WHEN_TAB_DISABLED;
                    }
                } else if (child.name == "FXRays") {
                    Reward.tintMainRays(IUIReward.eRewardType.E_POTION, child.gameObject, PotionsManager.Instance.getSkuForSize(_size));
                    child.GetComponent<CanvasGroup>().alpha = __selected ? 1 : 0;
                } else if (child.name == "FXRays2") {
                    Reward.tintSecondaryRays(IUIReward.eRewardType.E_POTION, child.gameObject, PotionsManager.Instance.getSkuForSize(_size));
                    child.GetComponent<CanvasGroup>().alpha = __selected ? 1 : 0;
                }
            }
        }
    }

    /// <summary>
    /// Takes the sizes in enum order and uses each size's integer value as the index into
    /// mPotionTabs. If no tab has stock, nothing is selected and mSizeSelected keeps its earlier
    /// value.
    /// </summary>
    void __selectFirstTab() {
        if (mPotionTabs.Count == 3) {
            foreach (PotionsManager.eSize _size in System.Enum.GetValues(typeof(PotionsManager.eSize))) {
                if (mPotionTabs[(int)_size] != null && PotionsManager.Instance.countObtained(PotionsManager.Instance.getSkuForSize(_size)) > 0) {
                    __selected(_size);
                    return;
                }
            }
        }
    }


    /// <summary>
    /// A non-empty _params is the creature sku. The widgets that use mData are set from it during
    /// the scan.
    /// </summary>
    public override void configure(string _params = "") {
        if (_params.Length > 0) {
            mCreatureSku = _params;
            mData = CreatureManager.Instance.get(mCreatureSku);



            mPotionTabs = new List<GameObject>() { null, null, null};

            Transform[] lChilds = gameObject.GetComponentsInChildren<Transform>();
            foreach (Transform child in lChilds) {
                if (child.name == "PotionsL1") {
                    mPotionTabs[0] = child.gameObject;
                } else if (child.name == "PotionsL2") {
                    mPotionTabs[1] = child.gameObject;
                } else if (child.name == "PotionsL3") {
                    mPotionTabs[2] = child.gameObject;
                } else if (child.name == "Data1") {
                    child.gameObject.GetComponent<Text>().text = "1";
                } else if (child.name == "Data2") {
                    mGOMaxData = child.gameObject;                  
                } else  if (child.name == "SliderPotions") {
                    mGOSliderPotions = child.gameObject;
                } else if (child.name == "Slider") {
                    mGOSlider = child.gameObject;
                    // A minimum of 1 means at least one potion is always chosen.
                    mGOSlider.GetComponent<Slider>().minValue = 1;
                    mGOSlider.GetComponent<Slider>().onValueChanged.AddListener(__sliderChanged);
                    mGOSlider.GetComponent<Slider>().value = 1;
                } else if (child.name == "PotionsAmountText") {
                    mGOPotionsAmountText = child.gameObject;
                } else if (child.name == "XPObtained") {
                    mGOXPObtained = child.gameObject;
                } else if (child.name == "LevelsAmount") {
                    mGOLevelsAmount = child.gameObject;
                } else if (child.name == "LevelValue") {
                    mGOCurrentLevel = child.gameObject;
                    mGOCurrentLevel.GetComponent<Text>().text = mData.Level.ToString();
                } else if (child.name == "SCAmount") {
                    mGOSCAmount = child.gameObject;
                } else if (child.name == "ButtonUpgrade") {
                    child.GetComponent<Button>().onClick.RemoveListener(__levelUp);
                    child.GetComponent<Button>().onClick.AddListener(__levelUp);
                    mGOButtonUpgrade = child.gameObject;
                } else if (child.name == "XPTemp") {
                    mGOXPTemp = child.gameObject;
                    mLastValue = mData.XP;
                    mGOXPTemp.gameObject.AddComponent<NumericUpdater>();
                    mGOXPTemp.gameObject.GetComponent<NumericUpdater>().configure(mData.XP, 2, UIUtils.eNumberFormatType.E_NONE, true, "", "");
                } else if (child.name == "XPForeground") {
                    mGOXPBar = child.gameObject;
                    // The bar shows progress within the current level as XPRelative /
                    // MaxXPRelative.
                    mGOXPBar.GetComponent<Image>().fillAmount = mData.XPRelative / mData.MaxXPRelative;
                } else if (child.name == "ButtonClosePopup") {
                    mGOCloseButton = child.gameObject;
                } else if (child.name == "LevelMax") {
                    mGOLevelMax = child.gameObject;
                    // LevelMax starts hidden; __reload shows it once the creature can no longer
                    // level up.
                    mGOLevelMax.GetComponent<CanvasGroup>().alpha = 0;
                    mGOLevelMax.GetComponent<CanvasGroup>().interactable = false;
                    mGOLevelMax.GetComponent<CanvasGroup>().blocksRaycasts = false;
                }
            }

            // Tabs are configured only after the scan has filled mPotionTabs. The first tab with
            // stock is then selected and the preview is refreshed for one potion.
            __configurePotionTab(mPotionTabs[0], PotionsManager.eSize.E_SMALL);
            __configurePotionTab(mPotionTabs[1], PotionsManager.eSize.E_MEDIUM);
            __configurePotionTab(mPotionTabs[2], PotionsManager.eSize.E_BIG);

            __selectFirstTab();
            __sliderChanged(1);
        }
    }

    /// <summary>
    /// Runs when the XP animation ends. It refreshes the god altar screen if it exists, and clears
    /// the close lock first so that the __no branch can close the popup when no potions remain.
    /// </summary>
    void __reload() {
        mUserCanClose = true;
        if(ScreenManager.Instance.exists("GodAltar")) {
            ScreenManager.Instance.enqueue("GodAltar", "", UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenGodAltar>().reload();
        }

        if (mData != null) {
            if (PotionsManager.Instance.CountObtained > 0) {
                mGOSlider.GetComponent<Slider>().value = 1;
                mGOCurrentLevel.GetComponent<Text>().text = mData.Level.ToString();

                mLastValue = mData.XP;
                mGOXPTemp.gameObject.GetComponent<NumericUpdater>().configure(mData.XP, 2, UIUtils.eNumberFormatType.E_NONE, true, "", "");
                mGOXPBar.GetComponent<Image>().fillAmount = mData.XPRelative / mData.MaxXPRelative;

                // __selectFirstTab runs both before and after the tabs are reconfigured, because
                // __configurePotionTab resets every tab to unselected and the second call restores
                // the highlight.
                __selectFirstTab();
                __sliderChanged(1);


                __configurePotionTab(mPotionTabs[0], PotionsManager.eSize.E_SMALL);
                __configurePotionTab(mPotionTabs[1], PotionsManager.eSize.E_MEDIUM);
                __configurePotionTab(mPotionTabs[2], PotionsManager.eSize.E_BIG);

                __selectFirstTab();


                mGOSlider.GetComponent<Slider>().interactable = true;
                mGOButtonUpgrade.GetComponent<Button>().interactable = mData.CanLevelUp;
                mGOCloseButton.GetComponent<Button>().interactable = true;


                // The slider panel and the LevelMax panel are mutually exclusive, and CanLevelUp
                // decides which one is shown.
                mGOSliderPotions.GetComponent<CanvasGroup>().alpha = mData.CanLevelUp ? 1 : 0;
                mGOSliderPotions.GetComponent<CanvasGroup>().interactable = mData.CanLevelUp;
                mGOSliderPotions.GetComponent<CanvasGroup>().blocksRaycasts = mData.CanLevelUp;



                mGOLevelMax.GetComponent<CanvasGroup>().alpha = mData.CanLevelUp ? 0 : 1;
                mGOLevelMax.GetComponent<CanvasGroup>().interactable = !mData.CanLevelUp;
                mGOLevelMax.GetComponent<CanvasGroup>().blocksRaycasts = !mData.CanLevelUp;

                mPopupState = ePopupState.E_USER;
            } else {
                __no();
            }
        }
    }

    void __onLevelUp() {
        if(mData != null) {
            mGOCurrentLevel.GetComponent<Text>().text = ((int)mData.Level).ToString();
        }
    }

    /// <summary>
    /// Each frame in E_COMPUTER, this adds the rise of the animated value since mLastValue to
    /// mData. Example: mLastValue 250 and Current 310 call incXP(60), and a level-up fires
    /// __onLevelUp. When MaxXP is 0 the bar is filled completely.
    /// </summary>
    public override void update() {
        if(mPopupState == ePopupState.E_COMPUTER) {
            mUpdating = false;
            if(mGOXPTemp != null && mGOXPTemp.GetComponent<NumericUpdater>().Enabled) {
                float value = mGOXPTemp.GetComponent<NumericUpdater>().Current - mLastValue;
                if (value > 0) {
                    mUpdating = true;
                    mLastValue = mGOXPTemp.GetComponent<NumericUpdater>().Current;
                    mData.incXP(value, __onLevelUp);

                    if (mData.MaxXP != 0) {
                        mGOXPBar.GetComponent<Image>().fillAmount = mData.XPRelative / mData.MaxXPRelative;
                    } else {
                        mGOXPBar.GetComponent<Image>().fillAmount = 1;
                    }
                }
            }

            // When the animation stops, the popup reloads. If the player presses first, the rest
            // (Final − Current) is added at once and the popup reloads straight away.
            if (mGOXPTemp != null) {
                if(!mGOXPTemp.GetComponent<NumericUpdater>().Updating) {
                    __reload();
                } else if(UIUtils.hasPressed()) {
                    mData.incXP(mGOXPTemp.GetComponent<NumericUpdater>().Final - mGOXPTemp.GetComponent<NumericUpdater>().Current);
                    __reload();
                }
            }
        }
    }

    /// <summary>
    /// At the maximum level the MAX label replaces the previewed level. The XP line reads
    /// "+&lt;mAmountXP&gt; " followed by the translated XP label.
    /// </summary>
    public override void translate() {  
        if(mIsMaxLevel && mGOLevelsAmount != null) {
            mGOLevelsAmount.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_MAX");
        }

        if (mGOXPObtained != null) {
            mGOXPObtained.GetComponent<Text>().text = "+" + mAmountXP.ToString() + " " + TranslationsManager.Instance.get("TID_XP");
        }
    }
}
