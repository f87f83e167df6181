/*
 * Shows the player's creatures in a horizontal scrolling list with one element per tab, using a
 * button group as the tabs. Choosing tab index _tab rebuilds the list with a filter for the
 * element that CreatureData maps from that index. Tapping a card, enabled or disabled, sends game
 * flow to the creature viewer with the card's sku. configure finds the "ButtonGroup" child, builds
 * the tabs and forces the first one. Going back asks game flow for character management and closes
 * the screen only when that state change reports done.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScreenCharacterCollection : IScreen
{
    private UIScrollList mScrollList = null;
    private ButtonGroup mButtonGroup = null;

    public override string NavBar { get { return "ScreenNavigationBar"; } }

    public override INavBar.eItem[] RightNavBarComponents
    {
        get
        {
            return new INavBar.eItem[] { INavBar.eItem.E_HOME, INavBar.eItem.E_CURRENCY_HARD, INavBar.eItem.E_CURRENCY_SOFT,};
        }
    }

    public override INavBar.eItem[] LeftNavBarComponents
    {
        get
        {
            return new INavBar.eItem[] { INavBar.eItem.E_BACK_BUTTON };
        }
    }

    public override System.Action BackCallback { get { return __back; } }

    /// <summary>
    /// Before any tab has built a list the screen counts as loaded; after that it follows the
    /// list's Loaded flag.
    /// </summary>
    public override bool IsFullyLoaded { get { return mScrollList != null ? mScrollList.Loaded : true;} }

    #region callbacks

    private void __back()
    {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT, __backDone);
    }

    private void __backDone()
    {
        close();
    }

    private void __select(GameObject _go)
    {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CREATURE_VIEWER, null, _go.GetComponent<ListCreatureCircularCard>().Sku);
    }

    #endregion
    private void __setTab(int _tab, bool _force)
    {
        if (mScrollList != null)
        {
            // The old list is cleaned before the field is overwritten, because its reference is
            // lost once the new list is assigned.
            mScrollList.clean();
        }

        mScrollList = new UIScrollList(ScrollBox.eScrollType.E_HORIZONTAL, gameObject, true, false, false, "", "Box",
            new UIScrollListFilterClass[]
            {
                UIScrollListFilterClass.idCreatureElement(CreatureData.getElementNameFromInt(_tab), true, CreatureStats.eMode.E_NONE, true)
            }
            );
        // Both callbacks go to __select, so disabled cards also open the creature viewer.
        mScrollList.setCallbackTapDisabledElement(__select);
        mScrollList.setCallbackTapElement(__select);
    }

    public override void configure(string _params = "")
    {
        __setTitleTID("TID_COLLECTION");
        __setBackButtonMode(IBackButton.eType.E_ARROW_BACK);

        Transform[] components = gameObject.GetComponentsInChildren<Transform>();

        for (int i = 0; i < components.Length; i++)
        {
            if (components[i].name == "ButtonGroup")
            {
                // If several children are named "ButtonGroup", each one builds a group and the
                // last one found is kept.
                mButtonGroup = new ButtonGroup(__setTab, components[i].gameObject, "UI/Assets/Buttons/Icons");

            }
        }

        if (mButtonGroup != null)
        {
            // With no "ButtonGroup" child nothing is forced, no list is built, and IsFullyLoaded
            // stays true.
            mButtonGroup.forceClick(0);
        }
    }

    public override void update()
    {
    }

    public override void translate()
    {
        if (mScrollList != null)
        {
            mScrollList.translate();
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
}
