/*
 * Shows a popup where the player picks which of two runes already on a creature gives way to a new
 * rune being engraved. configure parses a four-part parameter string, resolves the three runes and
 * walks the popup hierarchy by child name to build icons, capture widgets and wire the buttons.
 * update turns taps on either rune panel into __select, which highlights that side and enables OK.
 * OK runs __selected, which queues the destroy and couple actions and refreshes the runes screen.
 * Cancel, back and forceClose all go through __no. The GameObject fields are only filled in
 * configure, so update and translate do nothing useful before it has run with valid input.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupRuneEngrave : IPopup
{
    /// <summary>
    /// The three runes are looked up in configure from the first three parameters and stay null if
    /// the string does not have exactly four parts.
    /// </summary>
    RuneManager.TRune mRuneToEngrave = null;
    RuneManager.TRune mLeftRune = null;
    RuneManager.TRune mRightRune = null;
    GameObject mGOButtonOK = null;
    GameObject mGOLeft = null;
    GameObject mGORight = null;
    GameObject mGORuneLeftName = null;
    GameObject mGORuneRightName = null;
    GameObject mGOLeftArrow = null;
    GameObject mGORightArrow = null;
    GameObject mGOInfoText = null;
    /// <summary>
    /// Only meaningful once __select has run; OK stays non-interactable until then, so the default
    /// true is not what __selected normally reads.
    /// </summary>
    bool mSelectedLeft = true;
    /// <summary>
    /// The raw ids are kept alongside the rune objects because the game-flow actions and addRuneSku
    /// take ids, not runes.
    /// </summary>
    string mLeftID = null;
    string mRightID = null;
    string mEngraveID = null;
    bool mSelectedSomething = false;
    /// <summary>
    /// Creature key from the fourth parameter, used by __selected to fetch the creature data and to
    /// couple the new rune.
    /// </summary>
    string mCreatureSku = string.Empty;

    public PopupRuneEngrave()
    {
    }

    override public string NavBar
    {
        get
        {
            return string.Empty;
        }
    }

    override public INavBar.eItem[] NavBarComponents
    {
        get
        {
            return null;
        }
    }
    /// <summary>
    /// Back is handled exactly like Cancel: return to rune management with nothing changed.
    /// </summary>
    override public System.Action BackCallback
    {
        get
        {
            return __no;
        }
    }

    override public bool IsFullyLoaded
    {
        get
        {
            return true;
        }
    }

    override public ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get
        {
            return ManagerBack.eBackSecondaryAction.E_NONE;
        }
    }

    /// <summary>
    /// Leaves without queuing any action. It is shared by the Cancel button, the back callback and
    /// forceClose.
    /// </summary>
    void __no()
    {
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES);
        close();
    }

    /// <summary>
    /// The rune changes happen only if the creature exists, the CharacterRunes screen can be
    /// enqueued with its component, and all three runes resolved. Whether or not they do, the state
    /// change and close at the end always run.
    /// </summary>
    void __selected()
    {
        CreatureData cdata = CreatureManager.Instance.get(mCreatureSku);
        if (cdata != null && ScreenManager.Instance.exists("CharacterRunes"))
        {
            GameObject go = ScreenManager.Instance.enqueue("CharacterRunes");
            if (go != null)
            {
                ScreenCharacterRunes screen = go.GetComponent<ScreenCharacterRunes>();
                if (screen != null)
                {
                    if (mLeftRune != null && mRightRune != null && mRuneToEngrave != null)
                    {
                        // The id destroyed follows the last side picked in __select; the other
                        // rune is untouched.
                        if (mSelectedLeft)
                        {
                            ManagerGameFlow.getThis().addActionCreatureRuneDestroy(mLeftID);
                        }
                        else
                        {
                            ManagerGameFlow.getThis().addActionCreatureRuneDestroy(mRightID);
                        }
                        // The creature data gets the new sku immediately, while destroy and couple
                        // go through game-flow actions.
                        cdata.addRuneSku(mEngraveID);
                        ManagerGameFlow.getThis().addActionCreatureRuneCouple(mEngraveID, mCreatureSku);
                        screen.engraved();
                        screen.reload();
                    }
                }
            }
        }
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_CHARACTER_MANAGEMENT_RUNES);
        close();
    }
    /// <summary>
    /// Index 0 is the chosen side and 1 the other, so the same code serves both directions.
    /// </summary>
    void __select(bool _left)
    {
        GameObject goArrow0 = null;
        GameObject goArrow1 = null;
        RuneManager.TRune rune0 = null;
        RuneManager.TRune rune1 = null;
        if (_left)
        {
            goArrow0 = mGOLeft;
            goArrow1 = mGORight;
            rune0 = mLeftRune;
            rune1 = mRightRune;
        }
        else
        {
            goArrow0 = mGORight;
            goArrow1 = mGOLeft;
            rune0 = mRightRune;
            rune1 = mLeftRune;
        }
        // If a panel or rune is missing, the highlight steps are skipped, but the arrows, info
        // text and OK button below are still updated.
        if (goArrow0 != null && goArrow1 != null && rune0 != null && rune1 != null)
        {
            // Selected and Check markers are shown on the chosen panel and hidden on the other
            // one.
            Transform[] hijos = goArrow0.GetComponentsInChildren<Transform>();
            foreach (Transform child in hijos)
            {
                if (child.name == "Selected")
                {
                    child.GetComponent<CanvasGroup>().alpha = 1f;
                }
                else if (child.name == "Check")
                {
                    child.GetComponent<CanvasGroup>().alpha = 1f;
                }
            }
            hijos = goArrow1.GetComponentsInChildren<Transform>();
            foreach (Transform child in hijos)
            {
                if (child.name == "Selected")
                {
                    child.GetComponent<CanvasGroup>().alpha = 0f;
                }
                else if (child.name == "Check")
                {
                    child.GetComponent<CanvasGroup>().alpha = 0f;
                }
            }
            // The other rune's hole is reset to white before the chosen one is tinted with the
            // highlight colour from the hex string.
            hijos = goArrow1.GetComponentsInChildren<Transform>();
            foreach (Transform child in hijos)
            {
                if (child.name == "RuneAnchor")
                {
                    rune1.tintIconHole(child.gameObject, Color.white);
                }
            }
            hijos = goArrow0.GetComponentsInChildren<Transform>();
            foreach (Transform child in hijos)
            {
                if (child.name == "RuneAnchor")
                {
                    rune0.tintIconHole(child.gameObject, UIUtils.hexStrtoColor("00ff02"));
                }
            }
        }
        // The info text shown by configure is hidden once a choice has been made.
        if (mGOInfoText != null)
        {
            mGOInfoText.GetComponent<CanvasGroup>().alpha = 0f;
        }
        if (mGOLeftArrow != null && mGORightArrow != null)
        {
            // Exactly one arrow ends up visible, matching the chosen side.
            mGOLeftArrow.GetComponent<CanvasGroup>().alpha = (_left ? 1f : 0f);
            mGORightArrow.GetComponent<CanvasGroup>().alpha = (!_left ? 1f : 0f);
        }
        mSelectedSomething = true;
        mSelectedLeft = _left;
        if (mGOButtonOK != null)
        {
            // This is the only place OK becomes interactable; configure starts it disabled.
            mGOButtonOK.GetComponent<Button>().interactable = true;
        }
    }
    /// <summary>
    /// Only the first descendant named Full is changed; the break stops the search there.
    /// </summary>
    void __setStarVisible(GameObject _star, bool _visible)
    {
        Transform[] hijos = _star.GetComponentsInChildren<Transform>();
        foreach (Transform child in hijos)
        {
            if (child.name == "Full")
            {
                child.GetComponent<CanvasGroup>().alpha = (_visible ? 1f : 0f);
                break;
            }
        }
    }
    /// <summary>
    /// Fills one rune panel: it builds the icon, stores the name label for translate and finds the
    /// rank container for the stars.
    /// </summary>
    void __build(bool _left)
    {
        GameObject go = null;
        RuneManager.TRune rune = null;
        if (_left)
        {
            go = mGOLeft;
            rune = mLeftRune;
        }
        else
        {
            go = mGORight;
            rune = mRightRune;
        }
        GameObject goRank = null;
        if (go != null && rune != null)
        {
            Transform[] hijos = go.GetComponentsInChildren<Transform>();
            foreach (Transform child in hijos)
            {
                if (child.name == "RuneAnchor")
                {
                    rune.buildIcon(child.gameObject, true);
                }
                else if (child.name == "RuneName")
                {
                    if (_left)
                    {
                        mGORuneLeftName = child.gameObject;
                    }
                    else
                    {
                        mGORuneRightName = child.gameObject;
                    }
                }
                else if (child.name == "RuneRank")
                {
                    goRank = child.gameObject;
                }
            }
        }
        // goRank is only set inside the guarded block above, so rune is non-null whenever this
        // runs.
        if (goRank != null)
        {
            Transform[] hijos = goRank.GetComponentsInChildren<Transform>();
            foreach (Transform child in hijos)
            {
                // IndexOf returning 0 means the name starts with Star, so every star is hidden
                // before the right count is turned on.
                if (child.name.IndexOf("Star") == 0)
                {
                    __setStarVisible(child.gameObject, false);
                }
            }
            // Names are matched exactly against Star1 to StarN. With Rank 3, Star1, Star2 and
            // Star3 are shown and Star4 stays hidden. A rank of 0 or below shows none.
            foreach (Transform child in hijos)
            {
                for (int rank = 1; rank <= rune.Rank; ++rank)
                {
                    if (child.name == ("Star" + rank.ToString()))
                    {
                        __setStarVisible(child.gameObject, true);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Expects "engrave;left;right;creature". An empty string or any other part count leaves the
    /// popup unwired, with no button listeners. The ids are stored even when a rune lookup fails,
    /// but the hierarchy is only set up when all three runes resolve.
    /// </summary>
    override public void configure(string _params = "")
    {
        if (_params != string.Empty)
        {
            string[] args = _params.Split(';');
            if (args.Length == 4)
            {
                mEngraveID = args[0];
                mLeftID = args[1];
                mRightID = args[2];
                mRuneToEngrave = RuneManager.Instance.getRune(args[0]);
                mLeftRune = RuneManager.Instance.getRune(args[1]);
                mRightRune = RuneManager.Instance.getRune(args[2]);
                mCreatureSku = args[3];
                if (mRuneToEngrave != null && mLeftRune != null && mRightRune != null)
                {
                    // In this single pass, each panel field is set just before __build is called
                    // for that panel, because __build reads it.
                    Transform[] hijos = gameObject.GetComponentsInChildren<Transform>();
                    foreach (Transform child in hijos)
                    {
                        if (child.name == "RuneToEngraveAnchor")
                        {
                            mRuneToEngrave.buildIcon(child.gameObject, false);
                        }
                        else if (child.name == "EngravedRuneL")
                        {
                            mGOLeft = child.gameObject;
                            __build(true);
                        }
                        else if (child.name == "EngravedRuneR")
                        {
                            mGORight = child.gameObject;
                            __build(false);
                        }
                        else if (child.name == "ButtonCancel")
                        {
                            child.GetComponent<Button>().onClick.AddListener(__no);
                        }
                        else if (child.name == "ButtonOk")
                        {
                            // OK starts disabled so __selected cannot run until a side has been
                            // picked.
                            mGOButtonOK = child.gameObject;
                            mGOButtonOK.GetComponent<Button>().interactable = false;
                            child.GetComponent<Button>().onClick.AddListener(__selected);
                        }
                        else if (child.name == "ArrowL")
                        {
                            mGOLeftArrow = child.gameObject;
                            mGOLeftArrow.GetComponent<CanvasGroup>().alpha = 0f;
                        }
                        else if (child.name == "ArrowR")
                        {
                            mGORightArrow = child.gameObject;
                            mGORightArrow.GetComponent<CanvasGroup>().alpha = 0f;
                        }
                        else if (child.name == "InfoText")
                        {
                            mGOInfoText = child.gameObject;
                            mGOInfoText.GetComponent<CanvasGroup>().alpha = 1f;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// On a press, the touched UI object is tested against the left panel first, then the right; a
    /// tap anywhere else changes nothing.
    /// </summary>
    override public void update()
    {
        if (UIUtils.hasPressed())
        {
            GameObject go = UIUtils.getTouchedUIGO();
            if (go != null)
            {
                if (UIUtils.is1stChildOf2nd(go, mGOLeft))
                {
                    __select(true);
                }
                else if (UIUtils.is1stChildOf2nd(go, mGORight))
                {
                    __select(false);
                }
            }
        }
    }

    /// <summary>
    /// Forced closing still switches the game state back to rune management through __no.
    /// </summary>
    override public void forceClose()
    {
        __no();
    }

    /// <summary>
    /// Each label goes from rune main stat name to main stat, then to stat UI data, then to
    /// translated text. If any link returns null, that label is left as it was. The labels were
    /// captured in __build.
    /// </summary>
    override public void translate()
    {
        if (mGORuneLeftName != null && mLeftRune != null)
        {
            RuneManager.TRuneMainStat stat = RuneManager.Instance.getMainStatByName(mLeftRune.MainStatName);
            if (stat != null)
            {
                StatsManager.UIData data = StatsManager.Instance.getRuneStatByName(stat.StatName);
                if (data != null)
                {
                    mGORuneLeftName.GetComponent<Text>().text = TranslationsManager.Instance.get(data.TID);
                }
            }
        }
        if (mGORuneRightName != null && mRightRune != null)
        {
            RuneManager.TRuneMainStat stat = RuneManager.Instance.getMainStatByName(mRightRune.MainStatName);
            if (stat != null)
            {
                StatsManager.UIData data = StatsManager.Instance.getRuneStatByName(stat.StatName);
                if (data != null)
                {
                    mGORuneRightName.GetComponent<Text>().text = TranslationsManager.Instance.get(data.TID);
                }
            }
        }
    }
}
