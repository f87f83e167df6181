/*
 * Screen showing one special-dungeon region's map. configure takes the region sku, finds the named
 * children, wires the loot panel's close callback and the lore button, and sets up the map with
 * __openLevelInfo and __centerButton as its callbacks. Picking a level stores its sku, shows the
 * loot panel once through a UI trigger and sets the panel up for that level. The lore button plays
 * a conversation keyed by region and level sku. update keeps the bottom border aligned with the
 * scrolled content. Back changes state to the special-dungeon map, passing __playDone, which
 * closes this screen.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
 
public class ScreenMapSDDetail : IScreen
{
    private GameObject mGOMap;
    private GameObject mGOMapLoot;
    private GameObject mGOContent;
    private GameObject mGODownBorder;
    private GameObject mGOButtonLore;

    /// <summary>
    /// Index of the region in the manager's region list, taken from the map during configure.
    /// </summary>
    private int mCurrentSelected;

    /// <summary>
    /// Whether "OnMapLootDetailEnabled" has been sent and not yet matched by
    /// "OnMapLootDetailDisabled". It keeps the two triggers alternating instead of repeating.
    /// </summary>
    private bool mInfoShown;

    private string mCurrentRegionSku;
    /// <summary>
    /// Sku of the level last opened, used for reloading loot and for the lore key. It stays null
    /// until a level opens, and string concatenation treats null as empty.
    /// </summary>
    private string mCurrentLevelSku;

    public override string NavBar
    {
        get
        {
            return "ScreenNavigationBar";
        }
    }

    public override INavBar.eItem[] RightNavBarComponents
    {
        get
        {
            return new INavBar.eItem[] { INavBar.eItem.E_HOME, INavBar.eItem.E_CURRENCY_ENERGY };
        }
    }

    public override INavBar.eItem[] LeftNavBarComponents
    {
        get
        {
            return new INavBar.eItem[] { INavBar.eItem.E_BACK_BUTTON };
        }
    }

    public override Action BackCallback
    {
        get
        {
            return __back;
        }
    }

    /// <summary>
    /// Stays false until configure has found the "MapLoot" child.
    /// </summary>
    public override bool IsFullyLoaded
    {
        get
        {
            return mGOMapLoot != null && mGOMapLoot.GetComponent<ScreenMapSDDetailMapLoot>().IsFullyLoaded;
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get
        {
            return ManagerBack.eBackSecondaryAction.E_NONE;
        }
    }

    private void __back()
    {
        ManagerGameFlow wManager = ManagerGameFlow.getThis();
        if (wManager != null)
        {
            wManager.changeState(ManagerGameFlow.eGameState.E_SD_MAP, __playDone);
        }
    }

    public GameObject getFirstRewardOfType(IUIReward.eRewardType _type)
    {
        if (mGOMapLoot != null && mGOMapLoot.GetComponent<ScreenMapSDDetailMapLoot>() != null)
        {
            return mGOMapLoot.GetComponent<ScreenMapSDDetailMapLoot>().getFirstRewardOfType(_type);
        }
        return null;
    }

    /// <summary>
    /// Copies the map's list into a new list, or returns an empty list when there is no map
    /// component.
    /// </summary>
    public List<string> Creatures
    {
        get
        {
            List<string> wCreatures = new List<string>();
            if (mGOMap != null && mGOMap.GetComponent<IScreenMapSDDetailMap>() != null)
            {
                List<string> wMapCreatures = mGOMap.GetComponent<IScreenMapSDDetailMap>().PossibleCreaturesSkus;
                foreach (string wCreature in wMapCreatures)
                {
                    wCreatures.Add(wCreature);
                }
            }
            return wCreatures;
        }
    }
    public List<string> Runes
    {
        get
        {
            List<string> wRunes = new List<string>();
            if (mGOMap != null && mGOMap.GetComponent<IScreenMapSDDetailMap>() != null)
            {
                List<string> wMapRunes = mGOMap.GetComponent<IScreenMapSDDetailMap>().PossibleRunesSkus;
                foreach (string wRune in wMapRunes)
                {
                    wRunes.Add(wRune);
                }
            }
            return wRunes;
        }
    }

    /// <summary>
    /// The sku is stored before the loot panel is set up, because setUp reads mCurrentLevelSku. The
    /// enable trigger fires only on the first open after a close.
    /// </summary>
    private void __openLevelInfo(string _levelSku)
    {
        TrackingStatesManager.TrackRuneMapFunnel(TrackingStatesManager.eMapStep.Special_Map , mGOMap.GetComponent<IScreenMapSDDetailMap>().RegionSku) ;

        mCurrentLevelSku = _levelSku;

        if (mGOMapLoot != null)
        {
            if (!mInfoShown)
            {
                UIUtils.uiTrigger("OnMapLootDetailEnabled", mGOMapLoot);
                mInfoShown = true;
            }
            mGOMapLoot.GetComponent<ScreenMapSDDetailMapLoot>().setUp(mCurrentLevelSku);
        }
    }

    /// <summary>
    /// Reparents the button under the loot panel while keeping its world position, so localPosition
    /// is measured in panel space. a is half the scaled button size and b is the full scaled size.
    /// For example, with a button at x 300, width 100, scale 1 and a panel 400 wide: wPos.x is 300
    /// − 50 + 400 = 650, and the content shifts left by 650 + 100 = 750. The button then returns to
    /// its anchor at local zero.
    /// </summary>
    private void __centerButton(GameObject _button)
    {
        if (mGOContent != null && mGOMapLoot != null && _button != null)
        {
            Transform wParent = _button.transform.parent;
            _button.transform.SetParent(mGOMapLoot.transform, true);
            Vector3 a = new Vector3(_button.GetComponent<RectTransform>().rect.width * 0.5f * _button.transform.localScale.x, _button.GetComponent<RectTransform>().rect.height * 0.5f * _button.transform.localScale.y, 0f);
            Vector3 b = new Vector3(_button.GetComponent<RectTransform>().rect.width * _button.transform.localScale.x, _button.GetComponent<RectTransform>().rect.height * _button.transform.localScale.y, 0f);
            float wWidth = mGOMapLoot.GetComponent<RectTransform>().rect.width * mGOMapLoot.transform.localScale.x;
            Vector3 wPos = _button.transform.localPosition - a + new Vector3(wWidth, 0f, 0f);
            if (wPos.x > 0f)
            {
                Vector3 wContentPos = mGOContent.transform.localPosition;
                wContentPos.x -= wPos.x + b.x;
                mGOContent.transform.localPosition = wContentPos;
            }
            _button.transform.SetParent(wParent, true);
            _button.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Called by the loot panel's close callback. It fires the disable trigger only when the panel
    /// is marked shown.
    /// </summary>
    private void __closeLevelInfo()
    {
        if (mGOMapLoot != null && mInfoShown)
        {
            UIUtils.uiTrigger("OnMapLootDetailDisabled", mGOMapLoot);
            mInfoShown = false;
        }
    }

    private void __playDone()
    {
        close();
    }

    /// <summary>
    /// Builds the same key that updateLoreButton checks for.
    /// </summary>
    private void __throwConversation()
    {
        ConversationManager.Instance.Play("opt_lore_" + mCurrentRegionSku + "_" + mCurrentLevelSku);
    }

    public void reloadMapLoot()
    {
        if (mGOMapLoot != null)
        {
            mGOMapLoot.GetComponent<ScreenMapSDDetailMapLoot>().setUp(mCurrentLevelSku);
        }
    }

    /// <summary>
    /// _params is the region sku. The screen's own "MapAnchor" is found again by the child scan
    /// below and set up for that region.
    /// </summary>
    public override void configure(string _params = "")
    {
        // Clearing the reference means a missing "MapAnchor" leaves mGOMap null, and the null
        // checks below then skip the map steps.
        if (mGOMap != null)
        {
            mGOMap = null;
        }

        mCurrentRegionSku = _params;

        // The first pass finds "MapLoot" before the second pass sets up the map. The map's setUp
        // can call __openLevelInfo and __centerButton at once for the last unlocked level, and
        // both of those need mGOMapLoot.
        Transform[] wAllChildren = this.gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform wChild in wAllChildren)
        {
            if (wChild.name == "MapLoot")
            {
                mGOMapLoot = wChild.gameObject;
                mGOMapLoot.GetComponent<ScreenMapSDDetailMapLoot>().setCallbackWhenClose(__closeLevelInfo);
            }
            else if (wChild.name == "ButtonLore")
            {
                mGOButtonLore = wChild.gameObject;
            }
        }

        foreach (Transform wChild in wAllChildren)
        {
            if (wChild.name == "MapAnchor")
            {
                mGOMap = wChild.gameObject;
                mGOMap.GetComponent<IScreenMapSDDetailMap>().setUp(_params, __openLevelInfo, __centerButton);
            }
            else if (wChild.name == "Content")
            {
                mGOContent = wChild.gameObject;
            }
            else if (wChild.name == "DownBorder")
            {
                mGODownBorder = wChild.gameObject;
            }
        }

        if (mGOMap != null && mGOMap.GetComponent<IScreenMapSDDetailMap>() != null)
        {
            TrackingStatesManager.TrackRuneMapFunnel(TrackingStatesManager.eMapStep.Map, mGOMap.GetComponent<IScreenMapSDDetailMap>().RegionSku);
            mCurrentSelected = mGOMap.GetComponent<IScreenMapSDDetailMap>().CurrentSelected;
        }

        if (mGOButtonLore != null)
        {
            // Removing before adding leaves a single listener when configure runs more than once.
            mGOButtonLore.GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__throwConversation);
            mGOButtonLore.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__throwConversation);
        }

        __setBackButtonMode(IBackButton.eType.E_ARROW_BACK);

        translate();

        // Runs last so it can use any level sku that the map's setUp already opened.
        updateLoreButton();
    }

    public override void update()
    {
        if (mGOContent != null && mGODownBorder != null)
        {
            Vector3 wPos = mGODownBorder.transform.localPosition;
            // The border tracks the content's horizontal scroll, held 20 units to its left.
            wPos.x = mGOContent.transform.localPosition.x - 20f;
            mGODownBorder.transform.localPosition = wPos;
        }
    }

    public void updateLoreButton()
    {
        if (mGOButtonLore != null)
        {
            // The button is shown only when a conversation exists for the current region and level
            // pair.
            mGOButtonLore.SetActive(ConversationManager.Instance.Exists("opt_lore_" + mCurrentRegionSku + "_" + mCurrentLevelSku));
        }
    }

    public override void translate()
    {
        // Passes the region's untranslated Name, not TranslatedName.
        __setTitleTID(mGOMap.GetComponent<IScreenMapSDDetailMap>().Name);
    }
}
