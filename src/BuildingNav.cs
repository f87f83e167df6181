/*
 * Drives one building entry on a city map: configure finds four state panels among its children by
 * name, shows one of them through CanvasGroup alpha and raycast settings, then wires the buttons
 * and text references found inside that panel. Which panel shows depends on AvatarManager: coming
 * soon is checked first, then locked when the building is not obtained, then a timer panel for the
 * hard and soft currency buildings, and otherwise the unlocked panel. translate fills the name and
 * status text, Update refreshes the timer each frame from the matching RateCurrency, and the
 * pointer handlers keep a hover flag for callers.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Building nav. class.
/// </summary>
public class BuildingNav : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Child references captured by __configure from the panel that is shown; they are only
    /// overwritten when that panel has a child with the matching name, so a repeat configure can
    /// keep a reference found in an earlier panel.
    /// </summary>
    private GameObject mGOName;
    private GameObject mGOText;
    private GameObject mGOTimer;
    private CityBuildingManager.eBuildingType mType;
    private Action mCloseCallback;

    /// <summary>
    /// Set by the event system's enter and exit callbacks; it starts false and stays false until
    /// the pointer first enters this object's raycast area.
    /// </summary>
    private bool mIsOver;

    public bool IsMouseOver
    {
        get { return mIsOver; }
    }

    #region PointerEvents
    public void OnPointerEnter(PointerEventData _eventData)
    {
        mIsOver = true;
    }

    public void OnPointerExit(PointerEventData _eventData)
    {
        mIsOver = false;
    }
    #endregion

    #region configure
    /// <summary>
    /// Panel roots found by configure; any of them stays null if the prefab has no child with that
    /// name, and __enable then skips it.
    /// </summary>
    GameObject mGOUnlocked;
    GameObject mGOLocked;
    GameObject mGOComingSoon;
    GameObject mGOCurrencyBuildingTimer;
    /// <summary>
    /// Source of the countdown read in Update; assigned only for obtained hard or soft buildings,
    /// and null when the profile holds no matching building object.
    /// </summary>
    RateCurrency mRateCurrency;

    /// <summary>
    /// Handler for ButtonEnter: each handled type closes the CityBuilding screen if it exists
    /// before switching game state; types without a case do nothing.
    /// </summary>
    void __goTo()
    {
        switch (mType)
        {
            case CityBuildingManager.eBuildingType.gatcha:
                if (ScreenManager.Instance.exists("CityBuilding"))
                    ScreenManager.Instance.enqueue("CityBuilding").GetComponent<ScreenCityBuilding>().close();
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_GATCHA, null);
                break;

            case CityBuildingManager.eBuildingType.arena:
                if (ScreenManager.Instance.exists("CityBuilding"))
                    ScreenManager.Instance.enqueue("CityBuilding").GetComponent<ScreenCityBuilding>().close();
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_ARENA, null, "level_pvp", "difficulty_level_pvp", "true");

                break;

            case CityBuildingManager.eBuildingType.school:
                if (ScreenManager.Instance.exists("CityBuilding"))
                    ScreenManager.Instance.enqueue("CityBuilding").GetComponent<ScreenCityBuilding>().close();
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_AVATAR, null);
                break;
        }
    }

    /// <summary>
    /// Handler for ButtonInfo: passes the building type name, e.g. "arena", as the state argument,
    /// then runs the close callback so the caller can dismiss this entry.
    /// </summary>
    void __info()
    {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING_INFO, null, mType.ToString());

        if (mCloseCallback != null)
        {
            mCloseCallback();
        }
    }

    void __close()
    {
        if (mCloseCallback != null)
        {
            mCloseCallback();
        }
    }

    /// <summary>
    /// Shows or hides a panel without deactivating it: alpha 1 or 0 together with interactable and
    /// raycast blocking, so a hidden panel cannot catch clicks. An object with no CanvasGroup is
    /// left unchanged.
    /// </summary>
    void __enable(GameObject _go, bool _enabled)
    {
        if (_go != null && _go.GetComponent<CanvasGroup>() != null)
        {
            CanvasGroup _group = _go.GetComponent<CanvasGroup>();

            _group.alpha = _enabled ? 1f : 0f;
            _group.interactable = _enabled;
            _group.blocksRaycasts = _enabled;
        }
    }

    /// <summary>
    /// Scans the shown panel's descendants for named children; each button listener is removed
    /// before it is added, so calling configure again does not make one click fire twice.
    /// </summary>
    void __configure(GameObject _go)
    {
        if (_go != null)
        {
            Transform[] _array = _go.GetComponentsInChildren<Transform>();

            foreach (Transform _t in _array)
            {
                if (_t.name == "BuildingName")
                {
                    mGOName = _t.gameObject;
                }
                else if (_t.name == "Text")
                {
                    mGOText = _t.gameObject;
                }
                else if (_t.name == "TimerText")
                {
                    mGOTimer = _t.gameObject;
                }
                else if (_t.name == "ButtonEnter")
                {
                    _t.GetComponent<Button>().onClick.RemoveListener(__goTo);
                    _t.GetComponent<Button>().onClick.AddListener(__goTo);
                }
                else if (_t.name == "ButtonInfo")
                {
                    _t.GetComponent<Button>().onClick.RemoveListener(__info);
                    _t.GetComponent<Button>().onClick.AddListener(__info);
                }
            }
        }
    }

    public void configure(CityBuildingManager.eBuildingType _buildingType, Action _close)
    {
        mType = _buildingType;
        mCloseCallback = _close;

        // GetComponentsInChildren includes this object itself and, by default, only active
        // descendants; hidden panels are still found because __enable changes alpha, not the
        // active flag.
        Transform[] _array = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform _t in _array)
        {
            if (_t.name == "UnlockedBuilding")
            {
                mGOUnlocked = _t.gameObject;
            }
            else if (_t.name == "LockedBuilding")
            {
                mGOLocked = _t.gameObject;
            }
            else if (_t.name == "ComingSoon")
            {
                mGOComingSoon = _t.gameObject;
            }
            else if (_t.name == "CurrencyBuildingTimer")
            {
                mGOCurrencyBuildingTimer = _t.gameObject;
            }
        }

        // Order matters: coming soon takes precedence over ownership, and only obtained buildings
        // reach the currency check.
        if (AvatarManager.Instance.isBuildingCommingSoon(mType))
        {
            __enable(mGOComingSoon, true);
            __enable(mGOUnlocked, false);
            __enable(mGOLocked, false);
            __enable(mGOCurrencyBuildingTimer, false);

            __configure(mGOComingSoon);
        }
        else if (!AvatarManager.Instance.isBuildingObtained(mType))
        {
            __enable(mGOComingSoon, false);
            __enable(mGOUnlocked, false);
            __enable(mGOLocked, true);
            __enable(mGOCurrencyBuildingTimer, false);

            __configure(mGOLocked);
        }
        else
        {
            // Currency buildings show the timer panel and bind to the profile's matching building
            // object; e.g. the hard type reads the RateCurrency on HCBuilding.
            if (_buildingType == CityBuildingManager.eBuildingType.hard || _buildingType == CityBuildingManager.eBuildingType.soft)
            {
                __enable(mGOComingSoon, false);
                __enable(mGOUnlocked, false);
                __enable(mGOLocked, false);
                __enable(mGOCurrencyBuildingTimer, true);

                __configure(mGOCurrencyBuildingTimer);

                if (_buildingType == CityBuildingManager.eBuildingType.hard)
                {
                    mRateCurrency = (PlayerProfile.Instance.HCBuilding != null ? PlayerProfile.Instance.HCBuilding.GetComponent<RateCurrency>() : null);
                }
                else
                {
                    mRateCurrency = (PlayerProfile.Instance.SCBuilding != null ? PlayerProfile.Instance.SCBuilding.GetComponent<RateCurrency>() : null);
                }
            }
            else
            {
                __enable(mGOComingSoon, false);
                __enable(mGOUnlocked, true);
                __enable(mGOLocked, false);
                __enable(mGOCurrencyBuildingTimer, false);

                __configure(mGOUnlocked);
            }
        }

        // Runs after the panel's references are captured, since translate writes only to
        // references that __configure found.
        translate();
    }
    #endregion

    #region overrides
    public void translate()
    {
        if (mGOName != null)
        {
            mGOName.GetComponent<Text>().text = TranslationsManager.Instance.get(CityBuildingManager.TID(mType, false));

            if (mGOName.GetComponent<TextModifier>() != null)
                mGOName.GetComponent<TextModifier>().update();
        }

        if (mGOText != null)
        {
            // Currency buildings keep the prefab's text; for other types the status is either the
            // coming soon label or the unlock level, e.g. a level of 5 passed as "5" to
            // TID_UNLOCKS_AT.
            if (mType != CityBuildingManager.eBuildingType.hard && mType != CityBuildingManager.eBuildingType.soft)
            {
                if (AvatarManager.Instance.isBuildingCommingSoon(mType))
                {
                    mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_COMING_SOON");

                    if (mGOText.GetComponent<TextModifier>() != null)
                        mGOText.GetComponent<TextModifier>().update();
                }
                else
                {
                    mGOText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_UNLOCKS_AT", AvatarManager.Instance.unlockLevel(mType).ToString());

                    if (mGOText.GetComponent<TextModifier>() != null)
                        mGOText.GetComponent<TextModifier>().update();
                }
            }
        }
    }
    #endregion

    #region MonoBehaviour
    void Update()
    {
        // Runs every frame while both the timer text and a rate source exist; the cast truncates
        // SecondsLeft, so 59.9 seconds is formatted as 59.
        if (mGOTimer != null && mRateCurrency != null)
        {
            mGOTimer.GetComponent<Text>().text = TimeUtils.GetHMS((long)mRateCurrency.SecondsLeft);
        }
    }
    #endregion
}
