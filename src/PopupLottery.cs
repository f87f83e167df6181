/*
 * Runs a scratch-card lottery popup that moves between a start view, a scratch view and a reward
 * view. configure finds the three views and the close button by child name, wires the play buttons
 * and leaves the state machine in E_FIRST_TRY. A play click goes through __play, a hard-currency
 * spend when not free, and then a lottery start action whose sku feeds __init, which expands that
 * sku's pattern into a reward list and deals it at random onto ScratchImage slots. update drives
 * each scratch image, refreshes free status and timers, and advances mState: once three scratched
 * images share a type and amount, the win goes to the game flow, and after its callback the other
 * images hide, the winner is shown large and the reward view opens. mCanCloseThis, set in each
 * state, gates both the close button and __cancel.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PopupLottery : IPopup
{
    #region class TReward

    /// <summary>
    /// Holds a reward type and amount; the only constructor that sets values takes both, and
    /// nothing changes them afterwards.
    /// </summary>
    private class TReward
    {
        private int mAmount = 0;
        private IUIReward.eRewardType mRewardType = IUIReward.eRewardType.E_RUNE;

        private TReward() { }

        public TReward(int _amount, IUIReward.eRewardType _rewardType)
        {
            mAmount = _amount;
            mRewardType = _rewardType;
        }

        public int Amount { get { return mAmount; } }
        public IUIReward.eRewardType RewardType { get { return mRewardType; } }

        /// <summary>
        /// Used to fill a throwaway pool that random draws remove from, so mRewards itself keeps
        /// every entry for the next deal.
        /// </summary>
        public TReward clone()
        {
            return new TReward(mAmount, mRewardType);
        }
    }

    #endregion


    /// <summary>
    /// Play flows E_FIRST_TRY, then E_INITIALIZING, E_PRESCRATCHING, E_SCRATCHING, E_ASK_SERVER,
    /// E_START_ANIMS, E_CENTER and E_SHOW_REWARD; each move is made either in update or in a
    /// callback.
    /// </summary>
    private enum eState
    {
        E_INITIALIZING = 0,
        E_PRESCRATCHING ,
        E_SCRATCHING,
        E_ASK_SERVER,            
        E_START_ANIMS,
        E_HIDE_NOT_REWARDED,
        E_CENTER,
        E_SHOW_REWARD,        
        E_IDLE,
        E_FIRST_TRY
    }

    private enum eViewType
    {
        E_START_VIEW = 0,
        E_SCRATCH_VIEW,
        E_REWARD_VIEW
    }


    override public string NavBar { get { return "PopupPointNavigationBar"; } }


    override public INavBar.eItem[] NavBarComponents
    {
        get
        {
            return new INavBar.eItem[] {
                INavBar.eItem.E_CURRENCY_HARD
            };
        }
    }

    override public System.Action BackCallback { get { return __cancel; } }
    /// <summary>
    /// With no scroll list built yet, the popup counts as loaded, so loading only waits on the loot
    /// list that configure creates.
    /// </summary>
    override public bool IsFullyLoaded                                                            { get { return mScrollList != null ? mScrollList.Loaded : true; } }

    override public ManagerBack.eBackSecondaryAction                     BackSecondaryAction      { get { return ManagerBack.eBackSecondaryAction.E_NONE; } }
    



    /// <summary>
    /// Closes only when the close button exists, has a Button that is currently interactable, and
    /// the state machine allows closing; otherwise the request is ignored.
    /// </summary>
    override public void forceClose()
    {
        if (mGOCloseButton != null && mGOCloseButton.GetComponent<UnityEngine.UI.Button>() != null && mGOCloseButton.GetComponent<UnityEngine.UI.Button>().interactable && mCanCloseThis)
        {
            __cancel();
        }
    }

    /// <summary>
    /// Keeps the current mRewards and images, redeals the rewards onto them, and returns to the
    /// scratch view.
    /// </summary>
    private void __shuffle()
    {
        __setView(eViewType.E_SCRATCH_VIEW);

        mState = eState.E_INITIALIZING;
        __reinit();
    }

    private void __retry()
    {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __shuffle, Currency.nameEnumToStr(Currency.eType.E_HARD) + ":" + mAmountToRetry, string.Empty);
    }


    /// <summary>
    /// Ignored while a round is running, because update sets mCanCloseThis to false from
    /// pre-scratch through centering.
    /// </summary>
    private void __cancel()
    {
        if (mCanCloseThis)
        {
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CITY_BUILDING, __cancelDone);
        }
    }


    /// <summary>
    /// Runs after the game flow has moved back to city building: it logs the finish, asks the inbox
    /// to be called, and only then closes the popup.
    /// </summary>
    private void __cancelDone()
    {
        TrackingStatesManager.TrackLottery(TrackingStatesManager.eLotteryAction.Finish, false);
        InboxManager.Instance.Timer.needCallInbox();
        InboxManager.Instance.Timer.callInbox();

        close();
    }


    /// <summary>
    /// A free lottery skips the spend; otherwise the game flow's spend state charges mAmountToRetry
    /// hard currency and calls __playDone when it finishes.
    /// </summary>
    private void __play()
    {
        if (FreebiesManager.Instance.isFree(FreebiesManager.eType.E_LOTTERY))
        {
            __playDone();
        }
        else
        {
            ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __playDone, Currency.nameEnumToStr(Currency.eType.E_HARD) + ":" + mAmountToRetry, string.Empty);
        }
    }

    private void __playDone()
    {
        // The spend has already happened here, so the balance before is rebuilt as the current
        // balance plus mAmountToRetry. For example, with 90 left after a 10 spend, 100 and 90 are
        // logged.
        if (!FreebiesManager.Instance.isFree(FreebiesManager.eType.E_LOTTERY))
        {
            TrackingStatesManager.TrackRuneEcoSpent(TrackingStatesManager.eCurrency.HC, TrackingStatesManager.eWhere.Lottery, string.Empty, ((int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD)) + mAmountToRetry, (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_HARD));
        }

        // Only the first play of this popup is logged as Play, with the paid flag taken from
        // mIsFree; every later play is logged as Re_Play with the paid flag set.
        if (mFirstPlay)
        {
            mFirstPlay = false;
            TrackingStatesManager.TrackLottery(TrackingStatesManager.eLotteryAction.Play, !mIsFree);
        }
        else
        {
            TrackingStatesManager.TrackLottery(TrackingStatesManager.eLotteryAction.Re_Play, true);
        }

        ManagerGameFlow.getThis().addActionLotteryStart(mIsFree, __playDoneDone);
    }

    /// <summary>
    /// The game flow returns the sku of the drawn lottery; __init builds the rewards and images for
    /// it before __reinit deals them and starts the pre-scratch wait.
    /// </summary>
    private void __playDoneDone(string _sku)
    {
        __init(_sku);
        __setView(eViewType.E_SCRATCH_VIEW);

        mState = eState.E_INITIALIZING;

        __reinit();
    }

    /// <summary>
    /// Expects a CanvasGroup on the view. Hiding sets alpha to 0 and also turns off interaction and
    /// raycasts, so a hidden view cannot catch clicks meant for the visible one.
    /// </summary>
    private void __setView(GameObject _view, bool _enabled)
    {
        if (_view != null)
        {
            _view.GetComponent<CanvasGroup>().alpha = _enabled ? 1f : 0f;
            _view.GetComponent<CanvasGroup>().interactable = _enabled;
            _view.GetComponent<CanvasGroup>().blocksRaycasts = _enabled;
        }
    }

    /// <summary>
    /// mViewType is recorded even when a view object is missing, so isViewStart and the other
    /// checks report the requested view whether or not anything could be drawn.
    /// </summary>
    private void __setView(eViewType _viewType)
    {
        mViewType = _viewType;

        // Views are switched only when all three were found by configure; this guarantees exactly
        // one is visible.
        if (mGOStartView != null && mGOScratchView != null && mGORewardView != null)
        {
            switch (_viewType)
            {
                case eViewType.E_START_VIEW:
                    __setView(mGOStartView, true);
                    __setView(mGOScratchView, false);
                    __setView(mGORewardView, false);
                    break;

                case eViewType.E_SCRATCH_VIEW:
                    __setView(mGOStartView, false);
                    __setView(mGOScratchView, true);
                    __setView(mGORewardView, false);
                    break;

                case eViewType.E_REWARD_VIEW:
                    __setView(mGOStartView, false);
                    __setView(mGOScratchView, false);
                    __setView(mGORewardView, true);
                    break;
            }
        }
    }


    public bool isViewStart()
    {
        return mViewType == eViewType.E_START_VIEW;
    }


    public bool isViewScratch()
    {
        return mViewType == eViewType.E_SCRATCH_VIEW;
    }

    public bool isViewReward()
    {
        return mViewType == eViewType.E_REWARD_VIEW;
    }


    /// <summary>
    /// Same toggle as __setView for a single element, but silently skipped when the element has no
    /// CanvasGroup.
    /// </summary>
    private void __configElement(Transform _t, bool _enabled)
    {
        if (_t != null && _t.GetComponent<CanvasGroup>() != null)
        {
            _t.GetComponent<CanvasGroup>().alpha = _enabled ? 1f : 0f;
            _t.GetComponent<CanvasGroup>().interactable = _enabled;
            _t.GetComponent<CanvasGroup>().blocksRaycasts = _enabled;
        }
    }


    /// <summary>
    /// Passed to addActionLotteryEnd; the reveal animations wait in E_ASK_SERVER until this
    /// callback runs.
    /// </summary>
    private void __serverDone()
    {
        mState = eState.E_START_ANIMS;
    }

    /// <summary>
    /// Can run several times (from configure, from a retry entry in __init, and whenever the free
    /// status changes in update), so each button listener is removed before it is added, which
    /// keeps one click from calling __play more than once.
    /// </summary>
    private void __configStart(bool _isFree)
    {
        if (mGOStartView != null)
        {
            Transform[] lChildren = mGOStartView.GetComponentsInChildren<Transform>();
            for (int i = 0, lenChilds = lChildren.Length; i < lenChilds; i++)
            {
                // Both play buttons call __play; only their visibility differs, so __play itself
                // rechecks whether the lottery is free.
                if (lChildren[i].name == "ButtonPlayFree")
                {
                    __configElement(lChildren[i], _isFree);

                    lChildren[i].GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__play);
                    lChildren[i].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__play);
                }
                else if (lChildren[i].name == "ButtonPlayAndPay")
                {
                    __configElement(lChildren[i], !_isFree);

                    lChildren[i].GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__play);
                    lChildren[i].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__play);

                    if (!_isFree)
                    {
                        var lPields = lChildren[i].GetComponentsInChildren<Transform>();
                        for (int j = 0, lenPieces = lPields.Length; j < lenPieces; j++)
                        {
                            if (lPields[j].name == "Price")
                            {
                                lPields[j].GetComponent<UnityEngine.UI.Text>().text = mAmountToRetry.ToString();
                            }
                        }
                    }
                }
                else if (lChildren[i].name == "TimeLeft")
                {
                    __configElement(lChildren[i], !_isFree);

                    // Clearing the timer reference while free stops update from writing a
                    // countdown into a hidden label.
                    if (_isFree)
                    {
                        mGOTimeToBeFree = null;
                    }
                    else
                    {
                        var lPields = lChildren[i].GetComponentsInChildren<Transform>();
                        for (int j = 0, lenPieces = lPields.Length; j < lenPieces; j++)
                        {
                            if (lPields[j].name == "TimeLeftData")
                            {
                                mGOTimeToBeFree = lPields[j].gameObject;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Mirrors __configStart for the reward view and also stores RewardAnchor, which E_CENTER needs
    /// in order to parent the big reward widget.
    /// </summary>
    private void __configReward(bool _isFree)
    {
        if (mGORewardView != null)
        {
            Transform[] lChildren = mGORewardView.GetComponentsInChildren<Transform>();
            for (int i = 0, lenChilds = lChildren.Length; i < lenChilds; i++)
            {
                if (lChildren[i].name == "ButtonPlayFree")
                {
                    __configElement(lChildren[i], _isFree);

                    lChildren[i].GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__play);
                    lChildren[i].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__play);
                }
                else if (lChildren[i].name == "ButtonPlayAndPay")
                {
                    __configElement(lChildren[i], !_isFree);

                    lChildren[i].GetComponent<UnityEngine.UI.Button>().onClick.RemoveListener(__play);
                    lChildren[i].GetComponent<UnityEngine.UI.Button>().onClick.AddListener(__play);

                    if (!_isFree)
                    {
                        var lPields = lChildren[i].GetComponentsInChildren<Transform>();
                        for (int j = 0, lenPieces = lPields.Length; j < lenPieces; j++)
                        {
                            if (lPields[j].name == "Price")
                            {
                                lPields[j].GetComponent<UnityEngine.UI.Text>().text = mAmountToRetry.ToString();
                            }
                        }
                    }
                }
                else if (lChildren[i].name == "TimeLeft")
                {
                    __configElement(lChildren[i], !_isFree);

                    if (_isFree)
                    {
                        mGOTimeToBeFree2 = null;
                    }
                    else
                    {
                        var lPields = lChildren[i].GetComponentsInChildren<Transform>();
                        for (int j = 0, lenPieces = lPields.Length; j < lenPieces; j++)
                        {
                            if (lPields[j].name == "TimeLeftData")
                            {
                                mGOTimeToBeFree2 = lPields[j].gameObject;
                            }
                        }
                    }
                }
                else if (lChildren[i].name == "RewardAnchor")
                {
                    mGORewardAnchor = lChildren[i].gameObject;
                }
            }
        }
    }





    /// <summary>
    /// Recomputed in update from mState on every call and copied to the close button's interactable
    /// flag at the end of update.
    /// </summary>
    private bool       mCanCloseThis = true;
    /// <summary>
    /// Scratch image objects instantiated by __init, one per ScratchImage slot; __reinit and update
    /// rely on each one carrying a PopupLotteryScratchImage.
    /// </summary>
    private List<GameObject>    mImages = null;
    /// <summary>
    /// Reward list expanded from the sku pattern, with one entry per image; for example a piece
    /// "image:3,T,50" adds three entries of amount 50 with the type parsed from T.
    /// </summary>
    private List<TReward>       mRewards = null;
    private eState              mState   = eState.E_INITIALIZING;
    /// <summary>
    /// Hard-currency price shown on the pay buttons and charged by __play; it starts from a random
    /// lottery reward's HC value and can be replaced by a retry entry in the pattern.
    /// </summary>
    private int mAmountToRetry = 0;
    private GameObject mGOCloseButton = null;
    private GameObject mGORewardAnchor = null;
    private GameObject mGOReward = null;
    private GameObject mGOStartView     = null;
    private GameObject mGOScratchView   = null;
    private GameObject mGORewardView    = null;
    /// <summary>
    /// Countdown labels in the start view and the reward view; null while the lottery is free.
    /// </summary>
    private GameObject mGOTimeToBeFree = null;
    private GameObject mGOTimeToBeFree2 = null;
    private bool mFirstPlay = true;
    private bool mIsFree = false;
    private Crono mCrono = null;
    private UIScrollList mScrollList = null;
    private eViewType mViewType = eViewType.E_START_VIEW;

    /// <summary>
    /// Free status is read once here and later tracked in update, so the buttons switch on their
    /// own when the free timer runs out.
    /// </summary>
    public override void configure(string _params = "")
    {
        mIsFree = FreebiesManager.Instance.isFree(FreebiesManager.eType.E_LOTTERY);
        TrackingStatesManager.TrackLottery(TrackingStatesManager.eLotteryAction.Open, !mIsFree);

        __setTitleTID("TID_LOTTERY");
        
        if (mImages == null)
        {
            mImages = new List<GameObject>();
        }

        // The price is taken from a random lottery reward before any sku is known; if none is
        // returned, the previous price (0 at first) stays.
        DailyRewardsManager.TLotteryReward lTLotteryReward = DailyRewardsManager.Instance.getRandomLotteryReward();
        if (lTLotteryReward != null)
        {
            mAmountToRetry = lTLotteryReward.HC;
        }

        // Children are matched by exact GameObject name; if several share a name, the last one
        // found wins.
        Transform[] lChildren = gameObject.GetComponentsInChildren<Transform>();
        for (int i = 0, lenChilds = lChildren.Length; i < lenChilds; i++)
        {
            if (lChildren[i].name == "StartView")
            {
                mGOStartView = lChildren[i].gameObject;
            }
            else if (lChildren[i].name == "ScratchView")
            {
                mGOScratchView = lChildren[i].gameObject;
            }
            else if (lChildren[i].name == "RewardView")
            {
                mGORewardView = lChildren[i].gameObject;
            }
            else if (lChildren[i].name == "ButtonClosePopup")
            {
                mGOCloseButton = lChildren[i].gameObject;
            }
            
        }

        __configStart(mIsFree);
        __configReward(mIsFree);

        // The first update then shows the start view and disables scratching until play is
        // pressed.
        mState = eState.E_FIRST_TRY;

        // A repeated configure cleans the old loot list before replacing it.
        if (mScrollList != null)
        {
            mScrollList.clean();
        }
        
        mScrollList = new UIScrollList
        (
            ScrollBox.eScrollType.E_HORIZONTAL,
            gameObject,
            true,
            true,
            false,
            string.Empty,
            "Loot",
            new UIScrollListFilterClass[] {
                            UIScrollListFilterClass.idLotteryLoot()                
            }
        );
    }



    /// <summary>
    /// Builds mRewards from the sku's pattern, a ';'-separated list of "key:value" pieces. Pieces
    /// without exactly one ':' or with unknown keys are skipped, and an "image" value must hold
    /// exactly three comma parts, count, type and amount, to be used.
    /// </summary>
    private void __init(string _sku)
    {
        if (mRewards == null)
        {
            mRewards = new List<TReward>();
        }
        mRewards.Clear();

        DailyRewardsManager.TLotteryReward lTLotteryReward = DailyRewardsManager.Instance.getLotteryReward(_sku);
        if (lTLotteryReward != null)
        {
            string lPatternData = lTLotteryReward.Pattern;
            string[] lPatternPieces = lPatternData.Split(';');

            for (int i = 0, len = lPatternPieces.Length; i < len; i++)
            {
                string[] lCurrentPattern = lPatternPieces[i].Split(':');
                // int.Parse throws on non-numeric count, amount or retry values, so the pattern
                // must hold plain integers there.
                if (lCurrentPattern.Length == 2)
                {
                    if (lCurrentPattern[0] == "image")
                    {
                        string[] lImagesInfo = lCurrentPattern[1].Split(',');
                        if (lImagesInfo.Length == 3)
                        {                            
                            for (int j=0, lenImages = int.Parse(lImagesInfo[0]); j< lenImages; j++)
                            {                                
                                mRewards.Add(new TReward(int.Parse(lImagesInfo[2]), IUIReward.rewardTypeStrToEnum(lImagesInfo[1])));
                            }
                        }
                    }
                    else if (lCurrentPattern[0] == "retry")
                    {
                        // A retry entry updates the price and reconfigures both views at once, so
                        // the buttons show the new amount.
                        mAmountToRetry = int.Parse(lCurrentPattern[1]);
                        __configStart(mIsFree);
                        __configReward(mIsFree);
                    }
                }
            }

            // Counts down one per ScratchImage slot; images are rebuilt only when the slot count
            // equals the reward count exactly. With 9 rewards and 9 slots, lCountPositions ends at
            // 0; with 8 slots it ends at 1 and mImages is left as it was.
            int lCountPositions = mRewards.Count;
            Transform[] lChildren = gameObject.GetComponentsInChildren<Transform>();
            for (int i = 0, lenChilds = lChildren.Length; i < lenChilds; i++)
            {
                if (lChildren[i].name == "ScratchImage")
                {
                    lCountPositions--;
                }
            }

            if (lCountPositions == 0)
            {
                List<TReward> lRewardsToUse = new List<TReward>();

                foreach (TReward lElement in mRewards)
                {
                    lRewardsToUse.Add(lElement.clone());
                }

                // Old images are destroyed before the new deal so mImages holds only the current
                // set.
                foreach (GameObject lElement in mImages)
                {
                    Destroy(lElement);
                }

                mImages.Clear();
                for (int i = 0, lenChilds = lChildren.Length; i < lenChilds; i++)
                {
                    if (lChildren[i].name == "ScratchImage")
                    {
                        // Random.Range with integers excludes the upper bound, and each used
                        // reward is removed, so every reward is dealt exactly once. For example a
                        // pool of 9 gives indices 0 to 8, then 0 to 7, and so on.
                        int lIndex = UnityEngine.Random.Range(0, lRewardsToUse.Count);
                        GameObject lGo = Instantiate(__getPrefab("UI/Popups/PopupLottery Items/PopupLotteryScratchImage", true)) as GameObject;
                        lGo.transform.SetParent(lChildren[i], false);
                        lGo.GetComponent<PopupLotteryScratchImage>().setUp(lRewardsToUse[lIndex].RewardType, lRewardsToUse[lIndex].Amount);
                        mImages.Add(lGo);
                        lRewardsToUse.RemoveAt(lIndex);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Redeals the same rewards onto the existing images by drawing without replacement; this
    /// relies on there being at least as many rewards as images, since Range(0, 0) returns 0 and
    /// indexing an empty pool throws.
    /// </summary>
    private void __reinit()
    {
        List<TReward> lRewardsToUse = new List<TReward>();

        foreach (TReward lElement in mRewards)
        {
            lRewardsToUse.Add(lElement.clone());
        }

        foreach (GameObject lElement in mImages)
        {
            int lIndex = UnityEngine.Random.Range(0, lRewardsToUse.Count);
            lElement.GetComponent<PopupLotteryScratchImage>().reInit(lRewardsToUse[lIndex].RewardType, lRewardsToUse[lIndex].Amount);
            lRewardsToUse.RemoveAt(lIndex);
        }

        mState = eState.E_PRESCRATCHING;
        // The new Crono holds the images in E_PRESCRATCHING, with scratching disabled, until it
        // reports Finished.
        mCrono = new Crono(1f);
    }


    /// <summary>
    /// Reveals every scratched image whose type and amount match the win and marks it Rewarded,
    /// which keeps it out of showAndHide and into centering later; then it disables scratching on
    /// all images.
    /// </summary>
    public void __showRewardedScratchedImages(int _amount, IUIReward.eRewardType _reward)
    {
        foreach (GameObject lElement in mImages)
        {
            if (lElement.GetComponent<PopupLotteryScratchImage>().Scratched &&
                lElement.GetComponent<PopupLotteryScratchImage>().RewardStruct.RewardStruct == _reward && 
                lElement.GetComponent<PopupLotteryScratchImage>().RewardStruct.Amount == _amount)
            {
                lElement.GetComponent<PopupLotteryScratchImage>().show();
                lElement.GetComponent<PopupLotteryScratchImage>().Rewarded = true;
            }
        }

        foreach (GameObject lElement in mImages)
        {
            lElement.GetComponent<PopupLotteryScratchImage>().Enabled = false;
        }

        
    }




    /// <summary>
    /// Called repeatedly by the popup host; it ticks every image, reacts to changes in free status,
    /// refreshes both countdowns, then advances the state machine.
    /// </summary>
    public override void update()
    {
        foreach (GameObject lElement in mImages)
        {
            if (lElement != null && lElement.GetComponent<PopupLotteryScratchImage>() != null)
            {
                lElement.GetComponent<PopupLotteryScratchImage>().update();
            }
        }

        // A change in free status, such as the timer expiring while the popup is open, swaps the
        // pay and free buttons in both views.
        if (mIsFree != FreebiesManager.Instance.isFree(FreebiesManager.eType.E_LOTTERY))
        {
            mIsFree = FreebiesManager.Instance.isFree(FreebiesManager.eType.E_LOTTERY);
            __configStart(mIsFree);
            __configReward(mIsFree);
        }

        if (mGOTimeToBeFree != null)
        {
            mGOTimeToBeFree.GetComponent<UnityEngine.UI.Text>().text = TimeUtils.GetHMS(FreebiesManager.Instance.getRemainingTime(FreebiesManager.eType.E_LOTTERY));
        }
        if (mGOTimeToBeFree2 != null)
        {
            mGOTimeToBeFree2.GetComponent<UnityEngine.UI.Text>().text = TimeUtils.GetHMS(FreebiesManager.Instance.getRemainingTime(FreebiesManager.eType.E_LOTTERY));
        }

        switch (mState)
        {
            case eState.E_INITIALIZING:
                break;

            case eState.E_PRESCRATCHING:
                {
                    mCanCloseThis = false;

                    // A null Crono counts as finished, so scratching is enabled at once in that
                    // case.
                    if (mCrono == null || (mCrono != null && mCrono.Finished))
                    {
                        foreach (GameObject lElement in mImages)
                        {
                            lElement.GetComponent<PopupLotteryScratchImage>().Enabled = true;
                        }
                        mState = eState.E_SCRATCHING;
                    }
                }
                break;

            case eState.E_SCRATCHING:
                {
                    mCanCloseThis = false;

                    // Counts scratched images per type and amount. Keys are compared by their
                    // Amount and RewardStruct fields instead of by dictionary key equality, so two
                    // separate structs with equal values share one counter.
                    Dictionary<PopupLotteryScratchImage.TReward, int> lSimilarElements = new Dictionary<PopupLotteryScratchImage.TReward, int>();
                    foreach (GameObject lElement in mImages)
                    {
                        if (lElement != null && lElement.GetComponent<PopupLotteryScratchImage>() != null && lElement.GetComponent<PopupLotteryScratchImage>().Scratched)
                        {
                            PopupLotteryScratchImage.TReward lTReward = lElement.GetComponent<PopupLotteryScratchImage>().RewardStruct;

                            bool lFound = false;
                            List<PopupLotteryScratchImage.TReward> lListKeys = lSimilarElements.Keys.ToList();
                            for (int i=0, len = lListKeys.Count; i < len; i++)
                            {
                                if (lListKeys[i].Amount == lTReward.Amount && lListKeys[i].RewardStruct == lTReward.RewardStruct)
                                {
                                    lSimilarElements[lListKeys[i]]++;
                                    lFound = true;
                                    break;
                                }
                            }

                            if (!lFound)
                            {
                                lSimilarElements.Add(lTReward, 1);
                            }
                        }
                    }

                    foreach (KeyValuePair<PopupLotteryScratchImage.TReward, int> lPair in lSimilarElements)
                    {
                        // A count of exactly 3 is the win. For example, scratched (A,10), (B,5),
                        // (A,10), (A,10) gives A,10 a count of 3, which sends that reward to the
                        // game flow and reveals those three images.
                        if (lPair.Value == 3)
                        {
                            // The state is set before the game-flow call, so the next update waits
                            // in E_ASK_SERVER instead of counting again; __serverDone releases it.
                            mState = eState.E_ASK_SERVER;

                            ManagerGameFlow.getThis().addActionLotteryEnd(lPair.Key.RewardStruct, lPair.Key.Amount, __serverDone);

                            __showRewardedScratchedImages(lPair.Key.Amount, lPair.Key.RewardStruct);
                        }
                    }
                }
                break;

            case eState.E_ASK_SERVER:
                {
                    mCanCloseThis = false;
                }
                break;

            // Waits until no image reports Updating, then plays showAndHide on every image that is
            // not Rewarded.
            case eState.E_START_ANIMS:
                {
                    mCanCloseThis = false;

                    bool lUpdating = false;
                    foreach (GameObject lElement in mImages)
                    {
                        lUpdating |= lElement.GetComponent<PopupLotteryScratchImage>().Updating;
                    }

                    if (!lUpdating)
                    {
                        foreach (GameObject lElement in mImages)
                        {
                            if (!lElement.GetComponent<PopupLotteryScratchImage>().Rewarded)
                            {
                                lElement.GetComponent<PopupLotteryScratchImage>().showAndHide();
                            }
                        }

                        mState = eState.E_CENTER;
                    }
                }
                break;

            case eState.E_CENTER:
                {
                    mCanCloseThis = false;

                    bool lUpdating = false;
                    foreach (GameObject lElement in mImages)
                    {
                        lUpdating |= lElement.GetComponent<PopupLotteryScratchImage>().Updating;
                    }

                    // Runs only after the hide animations finish. The first Rewarded image
                    // supplies the type and amount for one big reward widget, while every Rewarded
                    // image is centered.
                    if (!lUpdating)
                    {
                        bool lSet = false;
                        foreach (GameObject lElement in mImages)
                        {
                            if (lElement.GetComponent<PopupLotteryScratchImage>().Rewarded)
                            {
                                if (!lSet)
                                {
                                    lSet = true;
                                    IUIReward.eRewardType lType = lElement.GetComponent<PopupLotteryScratchImage>().RewardStruct.RewardStruct;
                                    int lAmount = (int)lElement.GetComponent<PopupLotteryScratchImage>().RewardStruct.Amount;

                                    // Any widget left from an earlier round is destroyed
                                    // immediately so only one sits under the anchor.
                                    if (mGOReward != null)
                                    {
                                        DestroyImmediate(mGOReward);
                                        mGOReward = null;
                                    }

                                    mGOReward = UIRewardsHelper.create(UIRewardsHelper.eUIType.E_BIG, lType, lAmount, string.Empty, string.Empty);
                                    // mGORewardAnchor comes from __configReward, so it is set only
                                    // when the reward view holds a child named RewardAnchor.
                                    mGOReward.transform.SetParent(mGORewardAnchor.transform, false);

                                    Reward.configureExternal(mGOReward, lType, lAmount, string.Empty, string.Empty);
                                }
                                lElement.GetComponent<PopupLotteryScratchImage>().center();
                            }
                        }

                        mState = eState.E_SHOW_REWARD;

                        __setView(eViewType.E_REWARD_VIEW);
                    }
                }
                break;

            // The round is over; closing is allowed and the reward view's play buttons start the
            // next round through __play.
            case eState.E_SHOW_REWARD:
                {
                    mCanCloseThis = true;
                }
                break;

            case eState.E_IDLE:
                {
                    mCanCloseThis = true;
                }
                break;

            // Reapplied on every update while waiting for the first play, keeping the start view
            // visible and every image inert.
            case eState.E_FIRST_TRY:
                {
                    mCanCloseThis = true;

                    __setView(eViewType.E_START_VIEW);

                    foreach (GameObject lElement in mImages)
                    {
                        lElement.GetComponent<PopupLotteryScratchImage>().Enabled = false;
                    }
                }
                break;
        }

        // Applies the closing permission decided above, so the button can't be pressed mid-round.
        if (mGOCloseButton != null && mGOCloseButton.GetComponent<UnityEngine.UI.Button>() != null)
        {
            mGOCloseButton.GetComponent<UnityEngine.UI.Button>().interactable = mCanCloseThis;
        }
    }



    /// <summary>
    /// Left empty, so these calls from the popup base have no effect here; the title comes from
    /// __setTitleTID in configure.
    /// </summary>
    public override void setAction(string _text) { }

    public override void setTitle(string _title) { }

    public override void translate() { }
}
