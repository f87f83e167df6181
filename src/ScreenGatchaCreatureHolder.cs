/*
 * Runs one gatcha slot on a screen. It loads the 3D model of a chest, stone or stone part into a
 * Canvas3DGatcha, picks which purchase button to show from GatchaManager's counts, timers and
 * prices, and plays the opening animation as a state machine. configure must run first: it finds
 * the buttons and wires them to __open. setUp then resolves the SKU, starts an asynchronous model
 * load and refreshes the buttons. A press queues a ManagerGameFlow action, either directly or
 * after an E_SPEND state for bought items, and its callback stores the creature SKU or the reward
 * JSON. nextState and Update then step the animation until __openGatcha hands that stored result
 * to a reward state; firstState returns the slot to idle.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class ScreenGatchaCreatureHolder : MonoBehaviour
{
    /// <summary>
    /// Animated model built from the loaded prefab, parented under mGOParent; it is the object
    /// handed to the Canvas3DGatcha scene.
    /// </summary>
    private GameObject mGOItem = null;
    private Canvas3DGatcha mCanvas3D = null;
    /// <summary>
    /// Root object that the animation actions are played on and searched for particle composers; it
    /// is replaced when the stone model is swapped.
    /// </summary>
    private GameObject mGOParent = null;
    private Currency.eType mCurrencyType;
    private Action mCallbackWhenPurchased = null;
    /// <summary>
    /// Parent of the "ButtonOpen" child, found in configure; its CanvasGroup locks the whole button
    /// row during the animation, and its ButtonSound gets the click id.
    /// </summary>
    private GameObject mGOButtonGroup = null;
    private GameObject mGOButtonHC = null;
    private GameObject mGOButtonSC = null;
    private GameObject mGOButtonBP = null;
    private GameObject mGOButtonFree = null;
    private GameObject mGOButtonCounter = null;
    private GameObject mGOButtonFreeDisabled = null;
    /// <summary>
    /// Empty when __getSku gets an unknown type; __open then skips the chest, stone and buy paths.
    /// </summary>
    private string mGatchaSku;
    private ScreenGatchaListItem.eType mType;
    private GatchaManager.eRewardSize mSize;
    /// <summary>
    /// Forces the button setters to redraw even when mButtonType already matches. It is set by
    /// setUp and firstState and cleared at the end of every Update.
    /// </summary>
    private bool mDirty = true;

    /// <summary>
    /// Animation stages in order. Update never advances from E_IDLE, so the first nextState must
    /// come from a caller; E_CHANGING_STONE advances only when the swapped stone model has loaded.
    /// </summary>
    public enum eState
    {
        E_IDLE = 0,
        E_APPROACH,
        E_IDLE_2,
        E_WAITING_TOUCH,
        E_OPEN,
        E_CHANGING_STONE,
        E_OPENED
    }

    private eState mState = eState.E_IDLE;
    private VisualFXManager mFXs = null;
    /// <summary>
    /// Camera local position captured on leaving E_IDLE; firstState puts the camera back there.
    /// Before the first nextState it is still the zero vector.
    /// </summary>
    private Vector3 mDefaultCameraPosition;

    /// <summary>
    /// Which button layout is showing. __open reads it to decide whether a press opens for free,
    /// opens an owned item, buys, or does nothing (E_TIMED and E_DISABLED).
    /// </summary>
    private enum eButtonType
    {
        E_FREE,
        E_TIMED,
        E_AMOUNT,
        E_BUYABLE,
        E_DISABLED
    }

    private eButtonType mButtonType = eButtonType.E_FREE;
    private string mCreatureID;
    private string mCreatureSku;
    /// <summary>
    /// Reward array saved as a JSON string by __openChestDone; it is passed to the chest reward
    /// state when the chest opens.
    /// </summary>
    private string mRewards;
    /// <summary>
    /// Seconds the slot waits in E_WAITING_TOUCH for a tap before it opens by itself.
    /// </summary>
    private readonly float TIMER_TO_TAP = 2f;
    private Crono mCrono = null;
    /// <summary>
    /// Prefab folder name; resources load from "Scene/Objects/&lt;mPath&gt;/&lt;mPath&gt;" and the
    /// action data from its ActionsData subfolder.
    /// </summary>
    private string mPath;

    public bool IsIdle
    {
        get { return mState == eState.E_IDLE; }
    }

    /// <summary>
    /// True only while an animation is running and before the result is shown; E_CHANGING_STONE and
    /// E_OPENED are excluded, so skip does nothing during a stone swap or after opening.
    /// </summary>
    public bool CanSkip
    {
        get
        {
            return mState == eState.E_APPROACH
                   || mState == eState.E_IDLE_2
                   || mState == eState.E_WAITING_TOUCH
                   || mState == eState.E_OPEN;
        }
    }

    public bool IsFullyLoaded
    {
        get { return mCanvas3D != null && mCanvas3D.Loaded; }
    }

    /// <summary>
    /// Also true in E_OPENED, so it stays true after the reward is shown until firstState resets
    /// the state.
    /// </summary>
    public bool AnimationInProcess
    {
        get { return mState != eState.E_IDLE; }
    }

    /// <summary>
    /// Click handler for every purchase button. E_FREE sends true as the free flag and E_AMOUNT
    /// sends false. Stone opens first draw a fresh creature ID, which the completion callback uses
    /// when it registers the creature. Only the E_BUYABLE layout goes through __buy. Timed and
    /// disabled layouts do nothing here.
    /// </summary>
    private void __open()
    {
        switch (mType)
        {
            case ScreenGatchaListItem.eType.E_CHEST:
                if (mGatchaSku != string.Empty && mGatchaSku != null)
                {
                    if (mButtonType == eButtonType.E_FREE)
                    {
                        ManagerGameFlow.getThis().addActionGatchaChest(mGatchaSku, true, __openChestDone);
                    }
                    else if (mButtonType == eButtonType.E_AMOUNT)
                    {
                        ManagerGameFlow.getThis().addActionGatchaChest(mGatchaSku, false, __openChestDone);
                    }
                }
                break;
            case ScreenGatchaListItem.eType.E_STONE:
                if (mGatchaSku != string.Empty && mGatchaSku != null)
                {
                    if (mButtonType == eButtonType.E_FREE)
                    {
                        mCreatureID = IDManager.Instance.generateNewID(IDManager.eKeyType.E_CREATURES).ToString();
                        ManagerGameFlow.getThis().addActionGatchaStone(mCreatureID, mGatchaSku, true, false, __openStoneDone);
                    }
                    else if (mButtonType == eButtonType.E_AMOUNT)
                    {
                        mCreatureID = IDManager.Instance.generateNewID(IDManager.eKeyType.E_CREATURES).ToString();
                        ManagerGameFlow.getThis().addActionGatchaStone(mCreatureID, mGatchaSku, false, false, __openStoneDone);
                    }
                }
                break;
            // Stone parts queue the stone action with the part flag set, whatever the button type.
            case ScreenGatchaListItem.eType.E_STONE_PART:
                mCreatureID = IDManager.Instance.generateNewID(IDManager.eKeyType.E_CREATURES).ToString();
                ManagerGameFlow.getThis().addActionGatchaStone(mCreatureID, mGatchaSku, false, true, __openStoneDone);
                break;
        }

        if (mGatchaSku != string.Empty && mGatchaSku != null && mButtonType == eButtonType.E_BUYABLE)
        {
            __buy();
        }
    }

    /// <summary>
    /// Logs the spend with the balance before and after, e.g. a balance of 120 and a price of 50
    /// log 120 and 70. It then enters E_SPEND with a "&lt;currency name&gt;:&lt;price&gt;"
    /// argument, and the done callback queues the open once the spend completes.
    /// </summary>
    private void __buy()
    {
        int price = 0;
        Currency.eType type = Currency.eType.E_HARD;
        switch (mType)
        {
            case ScreenGatchaListItem.eType.E_CHEST:
                GatchaManager.Instance.getChestPrice(mSize, ref price, ref type);
                TrackingStatesManager.TrackRuneEcoSpent(
                    type,
                    TrackingStatesManager.eWhere.Chests,
                    GatchaManager.Instance.getChestSku(mSize),
                    (int)PlayerProfile.Instance.getCurrency(type),
                    (int)PlayerProfile.Instance.getCurrency(type) - price);
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __buyChestDone,
                                                      Currency.nameEnumToStr(type)
                                                      + ":" + price.ToString());
                break;
            case ScreenGatchaListItem.eType.E_STONE:
                GatchaManager.Instance.getStonePrice(mSize, ref price, ref type);
                TrackingStatesManager.TrackRuneEcoSpent(
                    type,
                    TrackingStatesManager.eWhere.Soulstones,
                    GatchaManager.Instance.getChestSku(mSize),
                    (int)PlayerProfile.Instance.getCurrency(type),
                    (int)PlayerProfile.Instance.getCurrency(type) - price);
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __buyStoneDone,
                                                      Currency.nameEnumToStr(type)
                                                      + ":" + price.ToString());
                break;
            case ScreenGatchaListItem.eType.E_STONE_PART:
                // Only the price is read here, so type keeps its E_HARD starting value for the log
                // and the spend string.
                price = GatchaManager.Instance.getStonePartPrice(mSize);
                TrackingStatesManager.TrackRuneEcoSpent(
                    type,
                    TrackingStatesManager.eWhere.Fragments,
                    GatchaManager.Instance.getChestSku(mSize),
                    (int)PlayerProfile.Instance.getCurrency(type),
                    (int)PlayerProfile.Instance.getCurrency(type) - price);
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __buyStoneDone,
                                                      Currency.nameEnumToStr(type)
                                                      + ":" + price.ToString());
                break;
        }
    }

    /// <summary>
    /// Runs after a paid spend. It draws a new creature ID and queues the stone action as not free,
    /// with the part flag set only for stone parts.
    /// </summary>
    private void __buyStoneDone()
    {
        mCreatureID = IDManager.Instance.generateNewID(IDManager.eKeyType.E_CREATURES).ToString();
        ManagerGameFlow.getThis().addActionGatchaStone(mCreatureID, mGatchaSku, false, mType == ScreenGatchaListItem.eType.E_STONE_PART, __openStoneDone);
    }

    private void __buyChestDone()
    {
        ManagerGameFlow.getThis().addActionGatchaChest(mGatchaSku, false, __openChestDone);
    }

    /// <summary>
    /// Shared completion for stone and stone-part opens. It keeps the creature SKU for the reward
    /// state, adds the creature under the ID generated before the action, notifies the owner, then
    /// fires the UI trigger that follows a purchase.
    /// </summary>
    private void __openStoneDone(string _creatureID, string _creatureSku)
    {
        mCreatureSku = _creatureSku;
        CreatureManager.Instance.addCreature(_creatureID, mCreatureSku);
        if (mCallbackWhenPurchased != null)
        {
            mCallbackWhenPurchased();
        }
        UIUtils.uiTrigger("OnTapToOpenChest");
    }

    /// <summary>
    /// Completion for chest opens. It stores the rewards as a string for __openGatcha and logs them
    /// as chest rewards before notifying the owner.
    /// </summary>
    private void __openChestDone(JSONArray _rewards)
    {
        mRewards = _rewards.ToString();
        List<IProcessedReward> a = UIRewardsHelper.jsonToList(_rewards);
        UIRewardsHelper.trackRewards(a, TrackingStatesManager.eWhere.Chests);
        if (mCallbackWhenPurchased != null)
        {
            mCallbackWhenPurchased();
        }
        UIUtils.uiTrigger("OnTapToOpenChest");
    }

    /// <summary>
    /// Hides a button by alpha while also stopping clicks and raycasts, so it stays in the layout.
    /// A null object is ignored, but the object must carry a CanvasGroup or the first access
    /// throws.
    /// </summary>
    private void __enable(GameObject _go, bool _enabled)
    {
        if (_go != null)
        {
            _go.GetComponent<CanvasGroup>().alpha = _enabled ? 1f : 0f;
            _go.GetComponent<CanvasGroup>().interactable = _enabled;
            _go.GetComponent<CanvasGroup>().blocksRaycasts = _enabled;
        }
    }

    /// <summary>
    /// Each layout setter follows the same pattern: it returns early if this layout already shows
    /// and mDirty is false. Otherwise it records the layout, hides every button, shows the one it
    /// needs and picks the click sound.
    /// </summary>
    private void __setFreeButton()
    {
        if (mButtonType != eButtonType.E_FREE || mDirty)
        {
            mButtonType = eButtonType.E_FREE;

            __enable(mGOButtonHC, false);
            __enable(mGOButtonSC, false);
            __enable(mGOButtonBP, false);
            __enable(mGOButtonFree, true);
            __enable(mGOButtonCounter, false);
            __enable(mGOButtonFreeDisabled, false);

            __setButtonSound(true);
        }
    }

    /// <summary>
    /// Reuses the free button with a translated "TID_OPEN" label for items already owned. When
    /// _interactable is false the button stays hidden and the disabled sound is chosen, yet the
    /// layout still counts as E_AMOUNT.
    /// </summary>
    private void __setOpenButton(bool _interactable = true)
    {
        if (mButtonType != eButtonType.E_AMOUNT || mDirty)
        {
            mButtonType = eButtonType.E_AMOUNT;

            __enable(mGOButtonHC, false);
            __enable(mGOButtonSC, false);
            __enable(mGOButtonBP, false);
            __enable(mGOButtonFree, _interactable);
            __enable(mGOButtonCounter, false);
            __enable(mGOButtonFreeDisabled, false);

            __setButtonSound(_interactable);

            mGOButtonFree.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get("TID_OPEN",
                                                                                                 string.Empty,
                                                                                                 string.Empty,
                                                                                                 string.Empty);
        }
    }

    /// <summary>
    /// The timed layout shows none of the buttons, so a press has nothing to hit.
    /// </summary>
    private void __setTimedButton(long _time)
    {
        if (mButtonType != eButtonType.E_TIMED || mDirty)
        {
            mButtonType = eButtonType.E_TIMED;

            __enable(mGOButtonHC, false);
            __enable(mGOButtonSC, false);
            __enable(mGOButtonBP, false);
            __enable(mGOButtonFree, false);
            __enable(mGOButtonCounter, false);
            __enable(mGOButtonFreeDisabled, false);

            __setButtonSound(true);
        }
    }

    /// <summary>
    /// Shows only the disabled button and leaves mButtonType alone. nextState uses it at the start
    /// of the animation, and firstState later redraws the real layout.
    /// </summary>
    private void __setDisabledButtons()
    {
        __enable(mGOButtonHC, false);
        __enable(mGOButtonSC, false);
        __enable(mGOButtonBP, false);
        __enable(mGOButtonFree, false);
        __enable(mGOButtonCounter, false);
        __enable(mGOButtonFreeDisabled, true);

        __setButtonSound(false);
    }

    private void __setDisabledButton()
    {
        if (mButtonType != eButtonType.E_DISABLED || mDirty)
        {
            mButtonType = eButtonType.E_DISABLED;

            __setDisabledButtons();
        }
    }

    /// <summary>
    /// Shows the button for the price currency and writes the price into its descendant named
    /// "Price". Any currency other than hard, soft or buddy points uses the counter button and its
    /// "Amount" text. Each name match is written, so duplicate names all get the value.
    /// </summary>
    private void __setBuyableButton(int _price, Currency.eType _type)
    {
        if (mButtonType != eButtonType.E_BUYABLE || mDirty)
        {
            mButtonType = eButtonType.E_BUYABLE;

            __enable(mGOButtonHC, false);
            __enable(mGOButtonSC, false);
            __enable(mGOButtonBP, false);
            __enable(mGOButtonFree, false);
            __enable(mGOButtonCounter, false);
            __enable(mGOButtonFreeDisabled, false);

            switch (_type)
            {
                case Currency.eType.E_HARD:
                    __enable(mGOButtonHC, true);

                    Transform[] a = mGOButtonHC.GetComponentsInChildren<Transform>();
                    foreach (Transform tran in a)
                    {
                        if (tran.name == "Price")
                        {
                            tran.GetComponent<Text>().text = _price.ToString();
                        }
                    }

                    break;
                case Currency.eType.E_SOFT:
                    __enable(mGOButtonSC, true);

                    Transform[] b = mGOButtonSC.GetComponentsInChildren<Transform>();
                    foreach (Transform tran in b)
                    {
                        if (tran.name == "Price")
                        {
                            tran.GetComponent<Text>().text = _price.ToString();
                        }
                    }
                    break;
                case Currency.eType.E_BUDDY_POINTS:
                    __enable(mGOButtonBP, true);

                    Transform[] c = mGOButtonBP.GetComponentsInChildren<Transform>();
                    foreach (Transform tran in c)
                    {
                        if (tran.name == "Price")
                        {
                            tran.GetComponent<Text>().text = _price.ToString();
                        }
                    }
                    break;
                default:
                    __enable(mGOButtonCounter, true);

                    Transform[] d = mGOButtonCounter.GetComponentsInChildren<Transform>();
                    foreach (Transform tran in d)
                    {
                        if (tran.name == "Amount")
                        {
                            tran.GetComponent<Text>().text = _price.ToString();
                        }
                    }
                    break;
            }

            __setButtonSound(true);
        }
    }

    /// <summary>
    /// Stone-part variant: it always uses the counter button. The button is shown only when
    /// _interactable is true, and the price goes into the "Amount" text either way.
    /// </summary>
    private void __setBuyableButton(int _price, GatchaManager.eRewardSize _size, bool _interactable)
    {
        if (mButtonType != eButtonType.E_BUYABLE || mDirty)
        {
            mButtonType = eButtonType.E_BUYABLE;

            __enable(mGOButtonHC, false);
            __enable(mGOButtonSC, false);
            __enable(mGOButtonBP, false);
            __enable(mGOButtonFree, false);
            __enable(mGOButtonCounter, false);
            __enable(mGOButtonFreeDisabled, false);

            __enable(mGOButtonCounter, _interactable);

            __setButtonSound(_interactable);

            Transform[] e = mGOButtonCounter.GetComponentsInChildren<Transform>();
            foreach (Transform tran in e)
            {
                if (tran.name == "Amount")
                {
                    tran.GetComponent<Text>().text = _price.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Picks the sound id whose entry contains "/click", or "disabled_/click" when disabled. The
    /// loop keeps the last matching index, and 0 if none match. It needs mGOButtonGroup from
    /// configure, since it is dereferenced without a check.
    /// </summary>
    private void __setButtonSound(bool _enabled)
    {
        string a = _enabled ? "/click" : "disabled_/click";
        int sound = 0;
        for (int i = 0; i < ButtonSound.SOUNDS.Length; i++)
        {
            if (ButtonSound.SOUNDS[i].Contains(a))
            {
                sound = i;
            }
        }

        if (mGOButtonGroup.GetComponent<ButtonSound>() != null)
        {
            mGOButtonGroup.GetComponent<ButtonSound>().mSFXId = sound;
        }
    }

    /// <summary>
    /// Maps the slot type to its SKU for the given size; an unknown type yields an empty string.
    /// </summary>
    private string __getSku(ScreenGatchaListItem.eType _type, GatchaManager.eRewardSize _size)
    {
        switch (_type)
        {
            case ScreenGatchaListItem.eType.E_CHEST:
                return GatchaManager.Instance.getChestSku(_size);
            case ScreenGatchaListItem.eType.E_STONE:
                return GatchaManager.Instance.getStoneSku(_size);
            case ScreenGatchaListItem.eType.E_STONE_PART:
                return GatchaManager.Instance.getStonePartSku(_size);
        }

        return string.Empty;
    }

    /// <summary>
    /// Lazy-loader callback for a swapped stone model. The swap runs as a coroutine so it can wait
    /// for the end of the frame.
    /// </summary>
    private void __stoneChanged(GameObject _go)
    {
        StartCoroutine(__loadedStone(_go));
    }

    /// <summary>
    /// Lazy-loader callback for the first model. It builds a fresh parent and animated object,
    /// moves them to the "Canvas3D" layer and replaces any previous Canvas3DGatcha with a new one.
    /// Chests use the "GatchaChest" scene, and stones and parts use the size-specific stone prefab.
    /// The slot then starts idling. A null object leaves everything as it was.
    /// </summary>
    private void __loaded(GameObject _go)
    {
        if (_go != null)
        {
            mGOParent = new GameObject();
            ActionsData kActionsData =
                (ActionsData)
                Resources.Load("Scene/Objects/" + mPath + "/ActionsData/" + AEEditorManager.c_strActionsDataDataFile);
            mGOItem = AnimatedObject.CreateAnimatedObject(_go, kActionsData, "Models", false);
            mGOItem.transform.SetParent(mGOParent.transform, false);
            UIUtils.setLayer(mGOParent, "Canvas3D", null);
            if (mCanvas3D != null)
            {
                Destroy(mCanvas3D);
            }
            mCanvas3D = gameObject.AddComponent<Canvas3DGatcha>();
            if (mType == ScreenGatchaListItem.eType.E_CHEST)
            {
                mCanvas3D.configureScene(mGOItem, "GatchaChest", "GatchaChest", 1);
            }
            else
            {
                mCanvas3D.configureScene(mGOItem, "GatchaStones", __getGatchaStonePrefab(), 1);
            }
            mGOItem.GetComponent<AEEventsController>().CleanActions();
            ActionsManager.SharedInstance.PlayAction(mGOItem, "ACTION_IDLE", false);
        }
    }

    /// <summary>
    /// Builds the replacement model next to the old one and starts its second opening action. After
    /// the frame ends it moves the model to the canvas layer, points the existing canvas at it and
    /// destroys the old parent. It advances only if the state is still E_CHANGING_STONE, so a skip
    /// or reset during the load does not move the animation on.
    /// </summary>
    private System.Collections.IEnumerator __loadedStone(GameObject _go)
    {
        if (_go != null)
        {
            GameObject oldGO = mGOParent;
            mGOParent = new GameObject();
            ActionsData kActionsData =
                (ActionsData)
                Resources.Load("Scene/Objects/" + mPath + "/ActionsData/" + AEEditorManager.c_strActionsDataDataFile);
            mGOItem = AnimatedObject.CreateAnimatedObject(_go, kActionsData, "Models", false);
            mGOItem.transform.SetParent(mGOParent.transform, false);
            mGOParent.GetComponentInChildren<AEEventsController>().CleanActions();
            ActionsManager.SharedInstance.PlayAction(mGOParent, "ACTION_OPEN_CHEST_2", false);
            yield return new WaitForEndOfFrame();
            UIUtils.setLayer(mGOParent, "Canvas3D", null);
            mCanvas3D.configureScene(mGOItem, "GatchaStones", __getGatchaStonePrefab(), 1);

            Destroy(oldGO);

            if (mState == eState.E_CHANGING_STONE)
            {
                nextState();
            }
        }

        yield return null;
    }

    /// <summary>
    /// configure must have run first, because the button setters reached through __setType use the
    /// button objects. When the lazy loader reports it cannot unload, type, SKU, path and callback
    /// stay as before and only the buttons are refreshed.
    /// </summary>
    public void setUp(ScreenGatchaListItem.eType _type, GatchaManager.eRewardSize _size,
                      Action _callbackWhenPurchased)
    {
        if (GameObjectLazyLoader.getThis().CanUnload)
        {
            mType = _type;
            mSize = _size;
            mGatchaSku = __getSku(_type, _size);
            mDirty = true;
            mPath = string.Empty;
            switch (_type)
            {
                case ScreenGatchaListItem.eType.E_CHEST:
                    GatchaManager.TItem chest = GatchaManager.Instance.getChest(mGatchaSku);
                    if (chest != null)
                    {
                        mPath = chest.Prefab;
                    }
                    break;
                case ScreenGatchaListItem.eType.E_STONE:
                    GatchaManager.TCreature stone = GatchaManager.Instance.getStone(mGatchaSku);
                    if (stone != null)
                    {
                        mPath = stone.Prefab;
                    }
                    break;
                case ScreenGatchaListItem.eType.E_STONE_PART:
                    GatchaManager.TCreaturePart part = GatchaManager.Instance.getStonePart(mGatchaSku);
                    if (part != null)
                    {
                        mPath = part.Prefab;
                    }
                    break;
            }

            // An empty path means no chest, stone or part matched the SKU; no model loads and
            // IsFullyLoaded stays false for a new slot.
            if (mPath != string.Empty)
            {
                GameObjectLazyLoader.getThis()
                                    .startLoading("Scene/Objects/" + mPath + "/" + mPath, __loaded, true);
            }

            mCallbackWhenPurchased = _callbackWhenPurchased;
        }

        __setType();
    }

    /// <summary>
    /// Points mPath at the stone or stone-part prefab of the current size and loads it through
    /// __stoneChanged. If the lookup fails, mPath keeps its previous value and that prefab loads
    /// again.
    /// </summary>
    private void __changeStone(ScreenGatchaListItem.eType _type)
    {
        string sku = _type == ScreenGatchaListItem.eType.E_STONE
                         ? GatchaManager.Instance.getStoneSku(mSize)
                         : GatchaManager.Instance.getStonePartSku(mSize);
        switch (_type)
        {
            case ScreenGatchaListItem.eType.E_STONE:
                GatchaManager.TCreature stone = GatchaManager.Instance.getStone(sku);
                if (stone != null)
                {
                    mPath = stone.Prefab;
                }
                break;
            case ScreenGatchaListItem.eType.E_STONE_PART:
                GatchaManager.TCreaturePart part = GatchaManager.Instance.getStonePart(sku);
                if (part != null)
                {
                    mPath = part.Prefab;
                }
                break;
        }
        if (mPath != string.Empty)
        {
            GameObjectLazyLoader.getThis()
                                .startLoading("Scene/Objects/" + mPath + "/" + mPath, __stoneChanged, false);
        }
    }

    /// <summary>
    /// Chooses the layout in priority order: owned items first, then a finished or running timer,
    /// then a purchase price, otherwise disabled. For stone parts an owned count only enables Open
    /// when it covers the part price: price 10 with 12 owned enables it, and 8 owned shows it
    /// disabled.
    /// </summary>
    private void __setType()
    {
        long time = 0L;
        int available = 0;
        bool buyable = false;
        bool timed = false;

        switch (mType)
        {
            case ScreenGatchaListItem.eType.E_CHEST:
                time = GatchaManager.Instance.getChestTime(mSize);
                timed = GatchaManager.Instance.isChestTimed(mSize);
                available = GatchaManager.Instance.getNumOfObtainedChests(mSize);
                buyable = GatchaManager.Instance.isChestBuyable(mSize);
                break;
            case ScreenGatchaListItem.eType.E_STONE:
                time = GatchaManager.Instance.getStoneTime(mSize);
                timed = GatchaManager.Instance.isStoneTimed(mSize);
                available = GatchaManager.Instance.getNumOfObtainedStones(mSize);
                buyable = GatchaManager.Instance.isStoneBuyable(mSize);
                break;
            case ScreenGatchaListItem.eType.E_STONE_PART:
                time = GatchaManager.Instance.getStonePartTime(mSize);
                timed = GatchaManager.Instance.isStonePartTimed(mSize);
                available = GatchaManager.Instance.getNumOfObtainedStoneParts(mSize);
                buyable = GatchaManager.Instance.isStonePartBuyable(mSize);
                break;
        }

        if (available > 0)
        {
            if (mType != ScreenGatchaListItem.eType.E_STONE_PART)
            {
                __setOpenButton(true);
            }
            else
            {
                int price = GatchaManager.Instance.getStonePartPrice(mSize);
                __setOpenButton(price <= available);
            }
        }
        else if (timed)
        {
            // A timer at zero or below means the free open is ready.
            if (time <= 0L)
            {
                __setFreeButton();
            }
            else
            {
                __setTimedButton(time);
            }
        }
        else if (buyable)
        {
            int price = 0;
            Currency.eType type = Currency.eType.E_HARD;
            switch (mType)
            {
                case ScreenGatchaListItem.eType.E_CHEST:
                    GatchaManager.Instance.getChestPrice(mSize, ref price, ref type);
                    __setBuyableButton(price, type);
                    break;
                case ScreenGatchaListItem.eType.E_STONE:
                    GatchaManager.Instance.getStonePrice(mSize, ref price, ref type);
                    __setBuyableButton(price, type);
                    break;
                case ScreenGatchaListItem.eType.E_STONE_PART:
                    price = GatchaManager.Instance.getStonePartPrice(mSize);
                    __setBuyableButton(price, mSize, price <= available);
                    break;
            }
        }
        else
        {
            __setDisabledButton();
        }
    }

    /// <summary>
    /// Destroys the model objects and releases the canvas; each is skipped when not loaded.
    /// </summary>
    public void unSetUp()
    {
        if (mGOItem != null)
        {
            Destroy(mGOItem);
        }
        if (mCanvas3D != null)
        {
            mCanvas3D.deallocate();
        }
        if (mGOParent != null)
        {
            Destroy(mGOParent);
        }
    }

    /// <summary>
    /// Walks every descendant of _parent and matches buttons by exact object name. Removing __open
    /// before adding it keeps repeated configure calls from registering the handler twice.
    /// "ButtonOpenDisabled" gets no handler.
    /// </summary>
    public void configure(GameObject _parent)
    {
        Transform[] array = _parent.GetComponentsInChildren<Transform>();

        foreach (Transform transform in array)
        {
            if (transform.name == "ButtonOpenHC")
            {
                mGOButtonHC = transform.gameObject;
                transform.gameObject.GetComponent<Button>().onClick.RemoveListener(__open);
                transform.gameObject.GetComponent<Button>().onClick.AddListener(__open);
            }
            else if (transform.name == "ButtonOpenSC")
            {
                mGOButtonSC = transform.gameObject;
                transform.gameObject.GetComponent<Button>().onClick.RemoveListener(__open);
                transform.gameObject.GetComponent<Button>().onClick.AddListener(__open);
            }
            else if (transform.name == "ButtonOpenBP")
            {
                mGOButtonBP = transform.gameObject;
                transform.gameObject.GetComponent<Button>().onClick.RemoveListener(__open);
                transform.gameObject.GetComponent<Button>().onClick.AddListener(__open);
            }
            else if (transform.name == "ButtonOpen")
            {
                mGOButtonFree = transform.gameObject;
                mGOButtonGroup = transform.parent.gameObject;
                transform.gameObject.GetComponent<Button>().onClick.RemoveListener(__open);
                transform.gameObject.GetComponent<Button>().onClick.AddListener(__open);
            }
            else if (transform.name == "ButtonOpenCount")
            {
                mGOButtonCounter = transform.gameObject;
                transform.gameObject.GetComponent<Button>().onClick.RemoveListener(__open);
                transform.gameObject.GetComponent<Button>().onClick.AddListener(__open);
            }
            else if (transform.name == "ButtonOpenDisabled")
            {
                mGOButtonFreeDisabled = transform.gameObject;
            }
        }
    }

    /// <summary>
    /// Resets the animation to idle, restores the camera and unlocks the button row. It needs a
    /// loaded model and canvas, because mGOParent and mCanvas3D are used without checks.
    /// __setFreeButton runs first, then __setType settles on the real layout.
    /// </summary>
    public void firstState()
    {
        mState = eState.E_IDLE;
        mGOParent.GetComponentInChildren<AEEventsController>().CleanActions();

        ActionsManager.SharedInstance.PlayAction(mGOParent, "ACTION_IDLE", false);
        mCanvas3D.Camera.transform.localPosition = mDefaultCameraPosition;
        mGOButtonGroup.GetComponent<CanvasGroup>().interactable = true;
        mGOButtonGroup.GetComponent<CanvasGroup>().blocksRaycasts = true;
        // Marking the slot dirty makes the following setters redraw even when the final type is
        // the same as before the animation.
        mDirty = true;
        __setFreeButton();
        __setType();
    }

    /// <summary>
    /// Moves one step through eState, starting the action for the new stage. Update calls it when
    /// an action ends, on a tap, or when the tap timer runs out. A tap during E_APPROACH or
    /// E_IDLE_2 sets E_WAITING_TOUCH first, so the call lands straight in E_OPEN.
    /// </summary>
    public void nextState()
    {
        switch (mState)
        {
            case eState.E_IDLE:
                mState = eState.E_APPROACH;
                mDefaultCameraPosition = mCanvas3D.Camera.transform.localPosition;
                mGOParent.GetComponentInChildren<AEEventsController>().CleanActions();
                ActionsManager.SharedInstance.PlayAction(mGOParent, "ACTION_OPEN_CHEST_1", false);
                // The camera move is a 0.5 second linear tween from the current position to a
                // fixed height and depth per item, keeping x. Chests go to (x, 1.1, -5.31). If no
                // chest or stone matches the SKU, no move is added.
                mFXs = new VisualFXManager();

                if (GatchaManager.Instance.getChest(mGatchaSku) != null)
                {
                    mFXs.addMovement(mCanvas3D.Camera.gameObject, 0.5f, 0f, IEaseFunction.eType.E_LINEAL, false, false,
                                     mCanvas3D.Camera.transform.localPosition,
                                     new Vector3(mCanvas3D.Camera.transform.localPosition.x, 1.1f, -5.31f));
                }
                else
                {
                    GatchaManager.TCreature stone = GatchaManager.Instance.getStone(mGatchaSku);
                    if (stone != null)
                    {
                        switch (stone.StoneType)
                        {
                            case GatchaManager.eRewardSize.E_SMALL:
                            case GatchaManager.eRewardSize.E_BIG:
                                mFXs.addMovement(mCanvas3D.Camera.gameObject, 0.5f, 0f, IEaseFunction.eType.E_LINEAL, false, false,
                                     mCanvas3D.Camera.transform.localPosition,
                                     new Vector3(mCanvas3D.Camera.transform.localPosition.x, 2.54f, -6.38f));
                            break;
                            case GatchaManager.eRewardSize.E_MEDIUM:
                                mFXs.addMovement(mCanvas3D.Camera.gameObject, 0.5f, 0f, IEaseFunction.eType.E_LINEAL, false, false,
                                     mCanvas3D.Camera.transform.localPosition,
                                     new Vector3(mCanvas3D.Camera.transform.localPosition.x, 2.49f, -6.35f));
                            break;
                        }
                    }
                }

                // The disabled look plus a locked group blocks further purchases while the
                // animation plays.
                __setDisabledButtons();

                mGOButtonGroup.GetComponent<CanvasGroup>().interactable = false;
                mGOButtonGroup.GetComponent<CanvasGroup>().blocksRaycasts = false;

                UIUtils.uiTrigger("OnTapChest");

                // Stones switch their permanent particle composers to auto-destroy so that looping
                // effects end as the stone opens.
                if (mType == ScreenGatchaListItem.eType.E_STONE)
                {
                    ParticleEffectComposer[] comps = mGOParent.GetComponentsInChildren<ParticleEffectComposer>();
                    for (int f = 0; f < comps.Length; f++)
                    {
                        if (comps[f].m_Permanent)
                        {
                            comps[f].m_Permanent = false;
                            comps[f].GetComponent<CFX_AutoDestructShuriken>().enabled = true;
                        }
                    }
                }

                break;
            case eState.E_APPROACH:
                // Stone parts first swap to the full stone model; __loadedStone advances to
                // E_IDLE_2 once it has loaded.
                if (mType == ScreenGatchaListItem.eType.E_STONE_PART)
                {
                    mState = eState.E_CHANGING_STONE;
                    __changeStone(ScreenGatchaListItem.eType.E_STONE);
                }
                else
                {
                    mState = eState.E_IDLE_2;
                    mGOParent.GetComponentInChildren<AEEventsController>().CleanActions();
                    ActionsManager.SharedInstance.PlayAction(mGOParent, "ACTION_OPEN_CHEST_2", false);

                    if (mType == ScreenGatchaListItem.eType.E_STONE)
                    {
                        ParticleEffectComposer[] comps = mGOParent.GetComponentsInChildren<ParticleEffectComposer>();
                        for (int f = 0; f < comps.Length; f++)
                        {
                            comps[f].m_Permanent = false;
                            comps[f].GetComponent<CFX_AutoDestructShuriken>().enabled = true;
                        }
                    }
                }
                break;
            case eState.E_CHANGING_STONE:
                mState = eState.E_IDLE_2;
                ParticleEffectComposer[] comps2 = mGOParent.GetComponentsInChildren<ParticleEffectComposer>();
                for (int f = 0; f < comps2.Length; f++)
                {
                    comps2[f].m_Permanent = false;
                    comps2[f].GetComponent<CFX_AutoDestructShuriken>().enabled = true;
                }
                break;
            case eState.E_IDLE_2:
                // The tap timer starts here; Update opens the item on a tap or when the timer
                // finishes.
                mState = eState.E_WAITING_TOUCH;
                mCrono = new Crono(TIMER_TO_TAP);
                break;
            case eState.E_WAITING_TOUCH:
                UIUtils.uiTrigger("OnTapToOpenedChest");
                mState = eState.E_OPEN;
                mGOParent.GetComponentInChildren<AEEventsController>().CleanActions();
                ActionsManager.SharedInstance.PlayAction(mGOParent, "ACTION_OPEN_CHEST_3", false);

                if (mType == ScreenGatchaListItem.eType.E_STONE)
                {
                    ParticleEffectComposer[] comps = mGOParent.GetComponentsInChildren<ParticleEffectComposer>();
                    for (int f = 0; f < comps.Length; f++)
                    {
                        comps[f].m_Permanent = false;
                        comps[f].GetComponent<CFX_AutoDestructShuriken>().enabled = true;
                    }
                }

                break;
            // Once the final action ends the result is shown and the state becomes E_OPENED.
            // Update ignores that state until firstState runs.
            case eState.E_OPEN:
                __openGatcha();
                mState = eState.E_OPENED;
                break;
        }
    }

    /// <summary>
    /// Sends the stored result to the reward state: the reward JSON for chests and the creature SKU
    /// for stones and parts. Parts also swap the model back to the part prefab.
    /// </summary>
    private void __openGatcha()
    {
        switch (mType)
        {
            case ScreenGatchaListItem.eType.E_CHEST:
                ManagerGameFlow.getThis()
                               .changeState(ManagerGameFlow.eGameState.E_GATCHA_ITEM_REWARD, null, mRewards);
                break;
            case ScreenGatchaListItem.eType.E_STONE:
                ManagerGameFlow.getThis()
                               .changeState(ManagerGameFlow.eGameState.E_GATCHA_CREATURE_REWARD, null, mCreatureSku);
                break;
            case ScreenGatchaListItem.eType.E_STONE_PART:
                __changeStone(ScreenGatchaListItem.eType.E_STONE_PART);
                ManagerGameFlow.getThis()
                               .changeState(ManagerGameFlow.eGameState.E_GATCHA_CREATURE_REWARD, null, mCreatureSku);
                break;
        }
    }

    /// <summary>
    /// Skipping resets the slot to idle before showing the result, so the reward state opens with
    /// the slot already idle.
    /// </summary>
    public void skip()
    {
        if (CanSkip)
        {
            firstState();
            __openGatcha();
        }
    }

    /// <summary>
    /// Reconfigures the canvas every frame once it is initialized, steps the camera tween, then
    /// polls the current animation state. Clearing mDirty at the end limits forced redraws to
    /// setters that run before the next Update.
    /// </summary>
    private void Update()
    {
        if (mCanvas3D != null && mCanvas3D.Base != null && mCanvas3D.Initialized)
        {
            mCanvas3D.configure();
        }

        if (mFXs != null)
        {
            mFXs.update();
        }

        switch (mState)
        {
            case eState.E_APPROACH:
                var approachAction = ActionsManager.SharedInstance.GetCurrentPlayingAction(mGOParent);

                if (approachAction == null)
                {
                    nextState();
                }
                else if (UIUtils.hasPressed())
                {
                    mState = eState.E_WAITING_TOUCH;
                    nextState();
                }

                break;
            case eState.E_IDLE_2:
                var idle2Action = ActionsManager.SharedInstance.GetCurrentPlayingAction(mGOParent);

                if (idle2Action == null)
                {
                    nextState();
                }
                else if (UIUtils.hasPressed())
                {
                    mState = eState.E_WAITING_TOUCH;
                    nextState();
                }
                break;
            case eState.E_WAITING_TOUCH:
                if (UIUtils.hasPressed())
                {
                    nextState();
                }
                else if (mCrono != null && mCrono.Finished)
                {
                    mCrono = null;
                    nextState();
                }
                break;
            case eState.E_OPEN:
                var openAction = ActionsManager.SharedInstance.GetCurrentPlayingAction(mGOParent);

                if (openAction == null)
                {
                    nextState();
                }
                break;
        }

        mDirty = false;
    }

    /// <summary>
    /// Builds the stone scene prefab name from the numeric size value, e.g. a size whose int value
    /// is 2 gives "GatchaStones_2".
    /// </summary>
    private string __getGatchaStonePrefab()
    {
        string a = "GatchaStones_" + (int)mSize;
        return a;
    }
}
