/*
 * Runs the in-battle HUD screen. configure binds named child objects, and the class owns a Scene
 * that it creates on demand, loads through the loadLevel family and advances from update. Spell
 * widgets are built from prefabs under their anchors and filled from the ally and avatar passed to
 * configureSpells. Tapping a widget shows a tooltip and, when allowed, stores mSelected and
 * mAction, which enableSelected turns into highlights, arrows and counter arrows. Boss and minion
 * widgets are built by configureBossSpellsAnchors and then filled by configureBossSpells, so that
 * order is required. The screen also animates the latest chat line, eases the avatar progress bar,
 * shows swap counts and shows the level and wave flag for regular or special-dungeon levels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenUI : IScreen
{
    public const string SCREEN_NAME = "UI";
    /// <summary>
    /// Minion spell widgets, one per "SpellMinion1"/"SpellMinion2" anchor found, kept in the same
    /// order as mGOMinionSpellsAnchors; configureBossSpells pairs entry i with minion i.
    /// </summary>
    private List<GameObject> mGOMinionSpells = new List<GameObject>();
    private List<GameObject> mGOMinionSpellsAnchors = new List<GameObject>();

    /// <summary>
    /// The one tooltip instance on screen; each __showPopup destroys the previous one before
    /// creating a new one, so at most one exists.
    /// </summary>
    private GameObject mGOTooltip = null;
    private GameObject mGOAutoButton = null;
    private GameObject mGOSwapButton = null;
    private GameObject mGOProgress = null;
    private GameObject mGOSpeedButton = null;
    private GameObject mGOAvatarSpell = null;

    /// <summary>
    /// Anchors found by name in configure; spell widgets are instantiated under them by
    /// __configureSpells.
    /// </summary>
    private GameObject mGOAvatarSpellAnchor = null;
    private GameObject mGOCreatureSpell1Anchor = null;
    private GameObject mGOCreatureSpell2Anchor = null;
    private GameObject mGOCreatureSpell3Anchor = null;
    private GameObject mGOCreatureSpell1 = null;
    private GameObject mGOCreatureSpell2 = null;
    private GameObject mGOCreatureSpell3 = null;
    private GameObject mGOCreature = null;
    /// <summary>
    /// Selection arrows above the three creature slots; enableSelected drives them through their
    /// CanvasGroup alpha, and CreatureSpells counts how many were found.
    /// </summary>
    private GameObject mGOArrowSpell1 = null;
    private GameObject mGOArrowSpell2 = null;
    private GameObject mGOArrowSpell3 = null;
    /// <summary>
    /// Tooltip anchors, matched to slots in reverse order by __showPopup (slot index 2 uses the "1"
    /// anchor, index 0 uses the "3" anchor).
    /// </summary>
    private GameObject mGOTooltipCreatureSpell1Anchor = null;
    private GameObject mGOTooltipCreatureSpell2Anchor = null;
    private GameObject mGOTooltipCreatureSpell3Anchor = null;
    private GameObject mGOTooltipAvatarAnchor = null;

    /// <summary>
    /// Boss slot widgets are created hidden (alpha 0) and only shown by __configureBossSpell when
    /// their spell has ingredients.
    /// </summary>
    private GameObject mGOBossSpell1 = null;
    private GameObject mGOBossSpell2 = null;
    private GameObject mGOBossSpell3 = null;
    private GameObject mGOBossMinion1Spell = null;

    private GameObject mGOBossSpell1Anchor = null;
    private GameObject mGOBossSpell2Anchor = null;
    private GameObject mGOBossSpell3Anchor = null;

    private GameObject mGOTooltipBossAnchor = null;

    /// <summary>
    /// Root of the player controls; its CanvasGroup alpha decides Visible, and setVisibility
    /// toggles it.
    /// </summary>
    private GameObject mGOPlayerUI;

    /// <summary>
    /// The ally and avatar object whose spells the slots display; set together by configureSpells
    /// and read by __configureSpells, the tap handlers and update.
    /// </summary>
    private Creature mCurrentCharacter = null;
    private GameObject mCurrentAvatar = null;

    /// <summary>
    /// Index of the selected spell slot, -1 for none; its meaning depends on mAction (creature slot
    /// 0..2 or avatar spell index).
    /// </summary>
    private int mSelected = -1;
    /// <summary>
    /// Level info panels for regular levels and their special-dungeon (SD) copies; __configFlag and
    /// __configFlagSD fill the child references, and mIsSD decides which panel setVisibility shows.
    /// </summary>
    private GameObject mGOLevelInfo = null;
    private GameObject mGOFlag = null;
    private GameObject mGORegionName = null;
    private GameObject mGOLevelNumber = null;
    private GameObject mGOWave = null;
    private GameObject mGOLevelInfoSD = null;
    private GameObject mGOFlagSD = null;
    private GameObject mGORegionNameSD = null;
    private GameObject mGOLevelNumberSD = null;
    private GameObject mGOWaveSD = null;

    /// <summary>
    /// Recreated on every __configureSpells call and advanced in update.
    /// </summary>
    private VisualFXManager mFXs = null;

    private Scene mScene = null;
    public Scene GameScene { get { return (mScene); } }

    public static readonly float SCREEN_CITY_BUILDING_CANVAS = 25f;


    //-------------------------------------------------------------------------------------------------------------------
    public bool Visible
    {
        // Reads the PlayerUI CanvasGroup found by configure, so it needs configure to have run and
        // found "PlayerUI".
        get { return (mGOPlayerUI.GetComponent<CanvasGroup>().alpha != 0f); }
    }
    //-------------------------------------------------------------------------------------------------------------------
    public bool Updating
    {
        get { return (false); }
    }

    /// <summary>
    /// Value currently drawn on the progress bar; update eases it toward the scene's avatar
    /// progress rather than jumping.
    /// </summary>
    private float mProgressLastValue = 0f;

    /// <summary>
    /// Set only when a tap actually selects a spell and cleared by unselect; until then the
    /// Selected setter ignores writes.
    /// </summary>
    bool mHasSelectedSpell = false;
    /// <summary>
    /// Which kind of spell mSelected refers to; enableSelected and AvatarEnabled branch on it.
    /// </summary>
    eAction mAction = eAction.E_CREATURE_SPELL;
    //-------------------------------------------------------------------------------------------------------------------
    private enum eAction
    {
        E_CREATURE_SPELL = 0,
        E_AVATAR_SPELL
    };
    //-------------------------------------------------------------------------------------------------------------------
    public bool AvatarEnabled
    {
        get { return (mAction == eAction.E_AVATAR_SPELL); }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public int CreatureSpells
    {
        get
        {
            int total = 0;

            // Counts found arrows rather than configured spells, so the result is 0 to 3 depending
            // on which "ArrowSpell" children existed at configure.
            if (mGOArrowSpell1 != null)
            {
                total++;
            }
            if (mGOArrowSpell2 != null)
            {
                total++;
            }
            if (mGOArrowSpell3 != null)
            {
                total++;
            }

            return (total);
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public bool AutoMode
    {
        // A performance-test scene reports auto mode on even without an auto button; the setter
        // does nothing when no button was found.
        get { return (((mGOAutoButton != null) && (mGOAutoButton.GetComponent<ScreenUIAuto>().Enabled)) || mIsPerformanceTestScene == true); }
        set { if (mGOAutoButton != null) { mGOAutoButton.GetComponent<ScreenUIAuto>().Enabled = value; } }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public int Speed
    {
        // Falls back to multiplier 1 when no speed button was found; the setter is likewise a
        // no-op then.
        get { return ((mGOSpeedButton != null) ? mGOSpeedButton.GetComponent<ScreenUISpeed>().Multiplier : 1); }
        set { if (mGOSpeedButton != null) { mGOSpeedButton.GetComponent<ScreenUISpeed>().setSpeed(value); } }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public int Selected
    {
        get { return (mSelected); }
        set
        {
            // Writes are dropped unless a spell has been tapped since the last unselect, so
            // outside code cannot select a slot before the player does.
            if (mHasSelectedSpell == true)
            {
                mSelected = value;
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public bool IsPerformanceTestScene
    {
        get
        {
            return mIsPerformanceTestScene;
        }
        set
        {
            // New test results are prepared only on the false-to-true change, so setting true
            // twice does not reset results a second time.
            if (IsPerformanceTestScene == false && value == true)
            {
                PerformanceTestManager.Instance.PrepareNewTestResults();
            }

            mIsPerformanceTestScene = value;
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public override string NavBar
    {
        get { return string.Empty; }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public override INavBar.eItem[] RightNavBarComponents
    {
        get { return null; }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public override INavBar.eItem[] LeftNavBarComponents
    {
        get { return null; }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public override System.Action BackCallback
    {
        // The back action opens settings, the same handler configure wires to the "Settings"
        // button.
        get { return this.openSettings; }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public override bool IsFullyLoaded
    {
        // Same test as levelLoaded: false until a Scene exists and reports its level loaded.
        get { return (mScene != null && mScene.levelLoaded() == true); }
    }

    //-------------------------------------------------------------------------------------------------------------------  
    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get { return ManagerBack.eBackSecondaryAction.E_NONE; }
    }

    //-------------------------------------------------------------------------------------------------------------------  
    readonly float CHAT_TEXT_FX_TIME = 0.1f;

    //-------------------------------------------------------------------------------------------------------------------  
    private void openSettings()
    {
        // Moves the game flow to the settings state with no callback and empty parameters.
        ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SETTINGS, null, string.Empty);
    }

    //-------------------------------------------------------------------------------------------------------------------
    public override void configure(string _params = "")
    {
        // When the GameLoop object carries a GDCManager, two alpha effects keyed "GDCUIOff" (alpha
        // 0) and "GDCUIOn" (alpha 1) are added to this screen's object.
        TrackingStatesManager.Instance.MapSource = TrackingStatesManager.eMapSource.Dungeon;

        GameObject go = GameLoop.getThis().gameObject;

        if (go != null && go.GetComponent<GDCManager>() != null)
        {
            UIFXAlpha gdc;

            gdc = gameObject.AddComponent<UIFXAlpha>();
            gdc.setGDC(0f, "GDCUIOff");

            gdc = gameObject.AddComponent<UIFXAlpha>();
            gdc.setGDC(1f, "GDCUIOn");
        }

        // Keeps an existing Scene, so calling configure again does not discard a loaded level.
        if (mScene == null)
        {
            mScene = new Scene();
        }

        // Binds fields by exact object name across all descendants; GetComponentsInChildren skips
        // inactive objects by default, so a child that is inactive at this point stays unbound and
        // its field stays null.
        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();

        foreach (Transform t in transforms)
        {
            if (t.name == "Auto")
            {
                mGOAutoButton = t.gameObject;
                // The auto button's label is set here once; translate re-translates it later.
                mGOAutoButton.GetComponent<ScreenUIAuto>().setText(TranslationsManager.Instance.get("TID_AUTO"));
            }
            else if (t.name == "Progress")
            {
                mGOProgress = t.gameObject;
            }
            else if (t.name == "Speed")
            {
                mGOSpeedButton = t.gameObject;
            }
            else if (t.name == "PlayerUI")
            {
                mGOPlayerUI = t.gameObject;
            }
            else if (t.name == "ChatText")
            {
                mGOChatText = t.gameObject;
            }
            else if (t.name == "ChatBackground")
            {
                mGOChatBackground = t.gameObject;
            }
            else if (t.name == "Settings")
            {
                t.GetComponent<Button>().onClick.AddListener(openSettings);
            }
            else if (t.name == "AvatarSpellAnchor")
            {
                mGOAvatarSpellAnchor = t.gameObject;
            }
            else if (t.name == "CreatureSpell1")
            {
                mGOCreatureSpell1Anchor = t.gameObject;
            }
            else if (t.name == "CreatureSpell2")
            {
                mGOCreatureSpell2Anchor = t.gameObject;
            }
            else if (t.name == "CreatureSpell3")
            {
                mGOCreatureSpell3Anchor = t.gameObject;
            }
            else if (t.name == "Creature")
            {
                mGOCreature = t.gameObject;
            }
            else if (t.name == "ArrowSpell1")
            {
                mGOArrowSpell1 = t.gameObject;
            }
            else if (t.name == "ArrowSpell2")
            {
                mGOArrowSpell2 = t.gameObject;
            }
            else if (t.name == "ArrowSpell3")
            {
                mGOArrowSpell3 = t.gameObject;
            }
            else if (t.name == "TooltipSpellCreature1Anchor")
            {
                mGOTooltipCreatureSpell1Anchor = t.gameObject;
            }
            else if (t.name == "TooltipSpellCreature2Anchor")
            {
                mGOTooltipCreatureSpell2Anchor = t.gameObject;
            }
            else if (t.name == "TooltipSpellCreature3Anchor")
            {
                mGOTooltipCreatureSpell3Anchor = t.gameObject;
            }
            else if (t.name == "TooltopAvatarAnchor")
            {
                // The child name is matched exactly as spelled here, so the hierarchy object must
                // carry this name for the avatar tooltip anchor to be found.
                mGOTooltipAvatarAnchor = t.gameObject;
            }
            else if (t.name == "LevelInfo")
            {
                mGOLevelInfo = t.gameObject;
                // The panel's own children ("Flag", "LevelNumber", "LevelName", "Wave") are bound
                // by the helper, not by this loop.
                __configFlag(t);
            }
            else if (t.name == "LevelInfoSD")
            {
                mGOLevelInfoSD = t.gameObject;
                __configFlagSD(t);
            }
        }

        // Hides only PlayerUI here because fullUI defaults to false; auto, speed and level info
        // keep their state. The update call then runs one frame of chat and scene work, skipping
        // the progress bar because no avatar is set yet.
        setVisibility(false);
        update();

        // Subscribes to new chat messages; __addMessage only flags the state, and the text is
        // shown later from update.
        mGOChat = GameLoop.getThis().ChatManager;
        mGOChat.GetComponent<ManagerChat>().addCallbackFroNewMessage(this.__addMessage);
    }

    //-------------------------------------------------------------------------------------------------------------------
    void OnDestroy()
    {
        // Drops the auto button reference so AutoMode and its setter take their no-button paths
        // afterwards.
        mGOAutoButton = null;
    }

    /// <summary>
    /// Completion callback for the map transition in exitBattle: tears down the scene, restores
    /// normal time scale (speed controls may have changed it) and closes this screen.
    /// </summary>
    private void __okDone()
    {
        mScene.destroy();

        Time.timeScale = 1f;
        close();
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void exitBattle()
    {
        // Picks the map by where the difficulty sku is registered: regular levels return to E_MAP,
        // special dungeons to E_SD_MAP; an sku found in neither, or no scene config, leaves the
        // battle open.
        if (mScene != null && mScene.CurrentSceneConfig != null)
        {
            if (LevelManager.Instance.existsDifficultyLevel(mScene.CurrentSceneConfig.DifficultyLevelSku))
            {
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MAP, this.__okDone);
            }
            else if (SpecialDungeonManager.Instance.existsDifficultyLevel(mScene.CurrentSceneConfig.DifficultyLevelSku))
            {
                ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SD_MAP, this.__okDone);
            }
        }
    }

    /// <summary>
    /// E_NO_VISIBLE means a message is waiting to be shown; E_VISIBLE means the last one has
    /// already been animated.
    /// </summary>
    private enum eChatState
    {
        E_VISIBLE = 0,
        E_NO_VISIBLE
    };


    /// <summary>
    /// Creates the chat effect manager on the first message, which also enables __emulateChat. The
    /// state is only flagged while no animation runs; a message arriving mid-animation leaves the
    /// state as it is.
    /// </summary>
    private void __addMessage()
    {
        if ((mGOChatText != null && mGOChatText.GetComponent<Text>() != null))
        {
            if (mChatFXs == null)
            {
                mChatFXs = new VisualFXManager();
            }

            if (mChatFXs.Updating == false)
            {
                mChatState = eChatState.E_NO_VISIBLE;
            }
        }
    }

    /// <summary>
    /// Shows the latest message and queues two scale steps on the chat background: Y grows from 0
    /// to 1 over CHAT_TEXT_FX_TIME, then a second entry, passed 2f where the first passes 0f,
    /// scales it back to Y 0. Setting E_VISIBLE stops update from restarting this until
    /// __addMessage flags a new message.
    /// </summary>
    private void __setChatLastMessage()
    {
        if ((mChatFXs != null && mChatFXs.Updating == false) && (mGOChatText != null && mGOChatText.GetComponent<Text>() != null))
        {
            if (ManagerChat.getThis().CountMessages > 0)
            {
                mGOChatText.GetComponent<Text>().text = ManagerChat.getThis().LastMessage.mText;
            }

            if (mChatFXs == null)
            {
                mChatFXs = new VisualFXManager();
            }
            mChatFXs.clear();
            mChatFXs.addScale(mGOChatBackground, CHAT_TEXT_FX_TIME, 0f, IEaseFunction.eType.E_LINEAL, false, false, new Vector3(1f, 0f, 1f), new Vector3(1f, 1f, 1f), ICrono.eType.E_FIXED);
            mChatFXs.addScale(mGOChatBackground, CHAT_TEXT_FX_TIME, 2f, IEaseFunction.eType.E_LINEAL, false, false, new Vector3(1f, 1f, 1f), new Vector3(1f, 0f, 0f), ICrono.eType.E_FIXED);
            mChatState = eChatState.E_VISIBLE;
        }
    }

    /// <summary>
    /// Called every update; does nothing before the first chat message because mChatFXs is still
    /// null.
    /// </summary>
    private void __emulateChat()
    {
        if (mChatFXs != null)
        {
            mChatFXs.update();
            if (mChatFXs.Updating == false && mChatState == eChatState.E_NO_VISIBLE)
            {
                __setChatLastMessage();
            }
        }
    }

    /// <summary>
    /// Looks up both the active spell at the tapped slot's index and the passive spell; the active
    /// one wins when present, otherwise the passive one is shown with 0 turns. For example, tapping
    /// slot index 2 on an ally without a third active spell shows its passive spell.
    /// </summary>
    private void __showPopup(GameObject _spell, Creature _ally, bool _isBoss)
    {
        if (_ally != null)
        {
            CreatureActiveSpell spell = _ally.getSpellAt(_spell.GetComponent<ScreenUISpell>().Index);
            CreaturePassiveSpell passiveSpell = _ally.getPassiveSpell();

            if (spell != null || passiveSpell != null)
            {
                // The old tooltip is destroyed even when no anchor is found below, so a tap can
                // close the tooltip without opening a new one.
                if (mGOTooltip != null)
                {
                    GameObject.DestroyImmediate(mGOTooltip);
                }

                GameObject mGOTooltipAnchor = null;
                // Boss and minion widgets share one boss anchor; creature slots map in reverse:
                // index 2 goes to the "1" anchor and index 0 to the "3" anchor.
                if (_isBoss)
                {
                    mGOTooltipAnchor = mGOTooltipBossAnchor;
                }
                else if (_spell.GetComponent<ScreenUISpell>().Index == 2)
                {
                    mGOTooltipAnchor = mGOTooltipCreatureSpell1Anchor;
                }
                else if (_spell.GetComponent<ScreenUISpell>().Index == 1)
                {
                    mGOTooltipAnchor = mGOTooltipCreatureSpell2Anchor;
                }
                else if (_spell.GetComponent<ScreenUISpell>().Index == 0)
                {
                    mGOTooltipAnchor = mGOTooltipCreatureSpell3Anchor;
                }

                if (mGOTooltipAnchor != null)
                {
                    mGOTooltip = GameObject.Instantiate(__getPrefab("UI/Prefabs/Tooltips/IngameTooltip", true));

                    if (spell != null)
                    {
                        mGOTooltip.GetComponent<InGameTooltip>().configure(spell.NameTID, spell.DescriptionTID, InGameTooltip.eAnchorType.E_NONE, spell.Turns, spell);
                    }
                    else
                    {
                        mGOTooltip.GetComponent<InGameTooltip>().configure(passiveSpell.NameTID, passiveSpell.DescriptionTID, InGameTooltip.eAnchorType.E_NONE, 0, passiveSpell);
                    }

                    mGOTooltip.GetComponent<InGameTooltip>().translate();

                    // Parented without keeping world position and then zeroed, so the tooltip sits
                    // exactly on the anchor.
                    mGOTooltip.transform.SetParent(mGOTooltipAnchor.transform, false);
                    mGOTooltip.transform.localPosition = Vector3.zero;
                }
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    private void __showPopup(GameObject _spell, Avatar _ally)
    {
        if (mGOTooltipAvatarAnchor != null && _ally != null)
        {
            AvatarSpell spell = AvatarManager.Instance.getSpell(AvatarManager.Instance.HouseSku);

            if (spell != null)
            {
                if (mGOTooltip != null)
                {
                    GameObject.DestroyImmediate(mGOTooltip);
                }

                mGOTooltip = GameObject.Instantiate(__getPrefab("UI/Prefabs/Tooltips/IngameTooltip", true));

                // The description list starts with the spell's own text and then gets the
                // manager's battle texts appended; -1 is passed as the turn count.
                List<string> lTIDs = new List<string>();
                lTIDs.Add(spell.DescriptionTID);
                AvatarManager.Instance.addBattleTIDs(ref lTIDs);
                mGOTooltip.GetComponent<InGameTooltip>().configure(spell.NameTID, lTIDs, InGameTooltip.eAnchorType.E_NONE, -1, spell);
                mGOTooltip.GetComponent<InGameTooltip>().translate();
                mGOTooltip.transform.SetParent(mGOTooltipAvatarAnchor.transform, false);
                mGOTooltip.transform.localPosition = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Maps index 0..2 to slots 1..3; any other index, or a slot that was never created, reports
    /// false.
    /// </summary>
    public bool isCreatureSpellEnabled(int _idx)
    {
        if (_idx == 0 && mGOCreatureSpell1 != null && mGOCreatureSpell1.GetComponent<ScreenUISpell>() != null)
        {
            return (mGOCreatureSpell1.GetComponent<ScreenUISpell>().IsEnabled);
        }
        else if (_idx == 1 && mGOCreatureSpell2 != null && mGOCreatureSpell2.GetComponent<ScreenUISpell>() != null)
        {
            return (mGOCreatureSpell2.GetComponent<ScreenUISpell>().IsEnabled);
        }
        else if (_idx == 2 && mGOCreatureSpell3 != null && mGOCreatureSpell3.GetComponent<ScreenUISpell>() != null)
        {
            return (mGOCreatureSpell3.GetComponent<ScreenUISpell>().IsEnabled);
        }
        return false;
    }

    /// <summary>
    /// Every tap shows a tooltip, but selection needs the slot to be enabled and the current ally
    /// to have an active spell at that index, so a passive slot can be inspected but never
    /// selected.
    /// </summary>
    private void __spellTapped(GameObject _spell, Creature _creature)
    {
        __showPopup(_spell, _creature, false);

        if (_spell.GetComponent<ScreenUISpell>().IsEnabled && mCurrentCharacter.getSpellAt(_spell.GetComponent<ScreenUISpell>().Index) != null)
        {
            mAction = eAction.E_CREATURE_SPELL;

            // mSelected is written directly because the Selected setter would ignore it while
            // mHasSelectedSpell is still false.
            mSelected = _spell.GetComponent<ScreenUISpell>().Index;
            enableSelected(_creature);
            mHasSelectedSpell = true;
        }


    }

    /// <summary>
    /// Boss and minion slots only show a tooltip; they never change the selection.
    /// </summary>
    private void __bossSpellTapped(GameObject _spell, Creature _creature)
    {
        __showPopup(_spell, _creature, true);
    }

    //-------------------------------------------------------------------------------------------------------------------
    private void __avatarSpellTapped(GameObject _spell, Creature _creature)
    {
        // The _creature argument is unused here; the registered callback passes null, so the
        // current avatar and ally are used instead.
        __showPopup(_spell, mCurrentAvatar.GetComponent<Avatar>());
        if (_spell.GetComponent<ScreenUISpell>().IsEnabled)
        {
            mAction = eAction.E_AVATAR_SPELL;

            mSelected = _spell.GetComponent<ScreenUISpell>().Index;
            // Highlighting goes through the current ally because enableSelected(Creature) routes
            // counter arrows to the avatar when mAction is E_AVATAR_SPELL.
            enableSelected(mCurrentCharacter);
            mHasSelectedSpell = true;
        }

    }

    //-------------------------------------------------------------------------------------------------------------------
    public void __configureSpells()
    {
        mFXs = new VisualFXManager();

        if (mGOCreatureSpell1Anchor != null && mGOCreatureSpell1 == null)
        {
            GameObject prefab = Resources.Load("UI/Prefabs/Lists/ListBattleCreatureSpell") as GameObject;
            if (prefab != null)
            {
                mGOCreatureSpell1 = GameObject.Instantiate(prefab);

                mGOCreatureSpell1.transform.SetParent(mGOCreatureSpell1Anchor.transform, false);

                mGOCreatureSpell1.GetComponent<ScreenUISpell>().setType(ScreenUISpell.eType.E_CREATURE);
            }
        }
        if (mGOCreatureSpell2Anchor != null && mGOCreatureSpell2 == null)
        {
            GameObject prefab = Resources.Load("UI/Prefabs/Lists/ListBattleCreatureSpell") as GameObject;
            if (prefab != null)
            {
                mGOCreatureSpell2 = GameObject.Instantiate(prefab);

                mGOCreatureSpell2.transform.SetParent(mGOCreatureSpell2Anchor.transform, false);

                mGOCreatureSpell2.GetComponent<ScreenUISpell>().setType(ScreenUISpell.eType.E_CREATURE);
            }
        }
        if (mGOCreatureSpell3Anchor != null && mGOCreatureSpell3 == null)
        {
            GameObject prefab = Resources.Load("UI/Prefabs/Lists/ListBattleCreatureSpell") as GameObject;
            if (prefab != null)
            {
                mGOCreatureSpell3 = GameObject.Instantiate(prefab);

                mGOCreatureSpell3.transform.SetParent(mGOCreatureSpell3Anchor.transform, false);

                mGOCreatureSpell3.GetComponent<ScreenUISpell>().setType(ScreenUISpell.eType.E_CREATURE);
            }
        }

        // Slot n shows active spell n-1 and only spells with ingredients. With an override image,
        // the creature file name and override path are passed with true; otherwise the spell image
        // and the element's spell background are passed with false.
        if (mGOCreatureSpell1 != null)
        {
            CreatureActiveSpell spell = mCurrentCharacter.getSpellAt(0);

            if (spell != null && spell.CountIngredients > 0)
            {
                mGOCreatureSpell1.GetComponent<ScreenUISpell>().setTappedCallback(this.__spellTapped, mCurrentCharacter);
                if (spell.OverrideImagePath != null && spell.OverrideImagePath != string.Empty)
                {
                    mGOCreatureSpell1.GetComponent<ScreenUISpell>().configSpell(spell.RemainingTurns, spell.Turns, mCurrentCharacter.CreatureFileName, spell.OverrideImagePath, true, 0);
                }
                else
                {
                    mGOCreatureSpell1.GetComponent<ScreenUISpell>().configSpell(spell.RemainingTurns, spell.Turns, spell.ImagePath, CreatureConfigurations.Instance.getElement(mCurrentCharacter.Element).SpellBackground, false, 0);
                }
            }
        }
        if (mGOCreatureSpell2 != null)
        {
            CreatureActiveSpell spell = mCurrentCharacter.getSpellAt(1);

            if (spell != null && spell.CountIngredients > 0)
            {
                mGOCreatureSpell2.GetComponent<ScreenUISpell>().setTappedCallback(this.__spellTapped, mCurrentCharacter);
                if (spell.OverrideImagePath != null && spell.OverrideImagePath != string.Empty)
                {
                    mGOCreatureSpell2.GetComponent<ScreenUISpell>().configSpell(spell.RemainingTurns, spell.Turns, mCurrentCharacter.CreatureFileName, spell.OverrideImagePath, true, 1);
                }
                else
                {
                    mGOCreatureSpell2.GetComponent<ScreenUISpell>().configSpell(spell.RemainingTurns, spell.Turns, spell.ImagePath, CreatureConfigurations.Instance.getElement(mCurrentCharacter.Element).SpellBackground, false, 1);
                }

                // Mute state is applied to slots 2 and 3 only.
                mGOCreatureSpell2.GetComponent<ScreenUISpell>().mute(mCurrentCharacter.hasMute());
            }
        }

        if (mGOCreatureSpell3 != null)
        {
            CreatureActiveSpell spell = mCurrentCharacter.getSpellAt(2);

            // Slot 3 falls back to the passive spell when there is no third active spell; the
            // passive is shown with 0 turns and an extra true argument. Its mute call runs
            // whenever an active spell exists, even one without ingredients.
            if (spell != null)
            {
                if (spell.CountIngredients > 0)
                {
                    mGOCreatureSpell3.GetComponent<ScreenUISpell>().setTappedCallback(this.__spellTapped, mCurrentCharacter);
                    if (spell.OverrideImagePath != null && spell.OverrideImagePath != string.Empty)
                    {
                        mGOCreatureSpell3.GetComponent<ScreenUISpell>().configSpell(spell.RemainingTurns, spell.Turns, mCurrentCharacter.CreatureFileName, spell.OverrideImagePath, true, 2);
                    }
                    else
                    {
                        mGOCreatureSpell3.GetComponent<ScreenUISpell>().configSpell(spell.RemainingTurns, spell.Turns, spell.ImagePath, CreatureConfigurations.Instance.getElement(mCurrentCharacter.Element).SpellBackground, false, 2);
                    }
                }

                mGOCreatureSpell3.GetComponent<ScreenUISpell>().mute(mCurrentCharacter.hasMute());
            }
            else
            {
                CreaturePassiveSpell passiveSpell = mCurrentCharacter.getPassiveSpell();

                if (passiveSpell != null)
                {
                    mGOCreatureSpell3.GetComponent<ScreenUISpell>().setTappedCallback(this.__spellTapped, mCurrentCharacter);
                    if (passiveSpell.OverrideImagePath != null && passiveSpell.OverrideImagePath != string.Empty)
                    {
                        mGOCreatureSpell3.GetComponent<ScreenUISpell>().configSpell(0, 0, mCurrentCharacter.CreatureFileName, passiveSpell.OverrideImagePath, true, 2, true);
                    }
                    else
                    {

                        mGOCreatureSpell3.GetComponent<ScreenUISpell>().configSpell(0, 0, passiveSpell.ImagePath, CreatureConfigurations.Instance.getElement(mCurrentCharacter.Element).SpellBackground, false, 2, true);
                    }
                }
            }
        }

        // The avatar widget's callback carries a null creature; __avatarSpellTapped reads the
        // current avatar and ally instead.
        if (mGOAvatarSpellAnchor != null && mGOAvatarSpell == null)
        {
            GameObject prefab = Resources.Load("UI/Screens/ScreenUI Items/ScreenUISpellAvatar") as GameObject;
            if (prefab != null)
            {
                mGOAvatarSpell = GameObject.Instantiate(prefab);

                mGOAvatarSpell.transform.SetParent(mGOAvatarSpellAnchor.transform, false);

                mGOAvatarSpell.GetComponent<ScreenUISpell>().setTappedCallback(this.__avatarSpellTapped, null);
                mGOAvatarSpell.GetComponent<ScreenUISpell>().setType(ScreenUISpell.eType.E_AVATAR);
            }
        }
        if (mGOAvatarSpell != null)
        {
            // Requires mCurrentAvatar to be set whenever the avatar widget exists, since its
            // Avatar component is read here without a null check.
            AvatarSpell spell = mCurrentAvatar.GetComponent<Avatar>().getSpellAt(0);

            if (spell != null && spell.CountIngredients > 0)
            {
                // The avatar widget takes the scene's avatar progress instead of turn counts.
                mGOAvatarSpell.GetComponent<ScreenUISpell>().configSpell(GameScene.getAvatarProgress(), spell.ImagePath, 0, true);
            }
        }

        if (mGOCreature != null)
        {
            mGOCreature.GetComponent<ListCreatureCircularCard>().setUp(mCurrentCharacter.CreatureSku, CreatureStats.eMode.E_NONE, false, false);
        }

    }

    //-------------------------------------------------------------------------------------------------------------------
    public void configureSpells(Creature _ally, GameObject _avatar)
    {
        mCurrentCharacter = _ally;
        mCurrentAvatar = _avatar;

        __configureSpells();
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void enableSelected(int _selected)
    {
        if (mAction == eAction.E_CREATURE_SPELL)
        {
            if (mGOArrowSpell1 != null && mGOArrowSpell2 != null && mGOArrowSpell3 != null)
            {
                mGOArrowSpell1.GetComponent<CanvasGroup>().alpha = 0f;
                mGOArrowSpell2.GetComponent<CanvasGroup>().alpha = 0f;
                mGOArrowSpell3.GetComponent<CanvasGroup>().alpha = 0f;

                // Only the arrow matching the index is shown; an index outside 0..2 leaves all
                // three hidden.
                if (_selected == 0)
                {
                    mGOArrowSpell1.GetComponent<CanvasGroup>().alpha = 1f;
                }
                if (_selected == 1)
                {
                    mGOArrowSpell2.GetComponent<CanvasGroup>().alpha = 1f;
                }
                if (_selected == 2)
                {
                    mGOArrowSpell3.GetComponent<CanvasGroup>().alpha = 1f;
                }

                if (mGOCreatureSpell1 != null)
                {
                    mGOCreatureSpell1.GetComponent<ScreenUISpell>().select(_selected == 0);
                }
                if (mGOCreatureSpell2 != null)
                {
                    mGOCreatureSpell2.GetComponent<ScreenUISpell>().select(_selected == 1);
                }
                if (mGOCreatureSpell3 != null)
                {
                    mGOCreatureSpell3.GetComponent<ScreenUISpell>().select(_selected == 2);
                }
                if (mGOAvatarSpell != null)
                {
                    mGOAvatarSpell.GetComponent<ScreenUISpell>().select(false);
                }
            }
        }
        else
        {
            if (mGOCreatureSpell1 != null)
            {
                mGOCreatureSpell1.GetComponent<ScreenUISpell>().select(false);
            }
            if (mGOCreatureSpell2 != null)
            {
                mGOCreatureSpell2.GetComponent<ScreenUISpell>().select(false);
            }
            if (mGOCreatureSpell3 != null)
            {
                mGOCreatureSpell3.GetComponent<ScreenUISpell>().select(false);
            }
            if (mGOAvatarSpell != null)
            {
                mGOAvatarSpell.GetComponent<ScreenUISpell>().select(true);
            }

            if (mGOArrowSpell1 != null && mGOArrowSpell2 != null && mGOArrowSpell3 != null)
            {
                mGOArrowSpell1.GetComponent<CanvasGroup>().alpha = 0f;
                mGOArrowSpell2.GetComponent<CanvasGroup>().alpha = 0f;
                mGOArrowSpell3.GetComponent<CanvasGroup>().alpha = 0f;
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void unselect()
    {
        mSelected = -1;
        mHasSelectedSpell = false;

        enableSelected(mSelected);

        if (mGOTooltip != null)
        {
            mGOTooltip.GetComponent<InGameTooltip>().destroy();
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void configureBossSpellsAnchors(GameObject _goBar)
    {
        Transform[] transforms = _goBar.GetComponentsInChildren<Transform>();

        foreach (Transform t in transforms)
        {
            if (t.name == "SpellBoss1")
            {
                mGOBossSpell1Anchor = t.gameObject;
                mGOBossSpell1 = __createBossSpell(mGOBossSpell1Anchor);
            }
            else if (t.name == "SpellBoss2")
            {
                mGOBossSpell2Anchor = t.gameObject;
                mGOBossSpell2 = __createBossSpell(mGOBossSpell2Anchor);
            }
            else if (t.name == "SpellBoss3")
            {
                mGOBossSpell3Anchor = t.gameObject;
                mGOBossSpell3 = __createBossSpell(mGOBossSpell3Anchor);
            }
            else if (t.name == "SpellMinion1")
            {
                mGOMinionSpellsAnchors.Add(t.gameObject);
                mGOMinionSpells.Add(__createBossSpell(t.gameObject));
            }
            else if (t.name == "SpellMinion2")
            {
                mGOMinionSpellsAnchors.Add(t.gameObject);
                mGOMinionSpells.Add(__createBossSpell(t.gameObject));
            }
            else if (t.name == "BossTooltipAnchor")
            {
                mGOTooltipBossAnchor = t.gameObject;
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    private GameObject __createBossSpell(GameObject _anchor)
    {
        GameObject go = null;

        GameObject prefab = Resources.Load("UI/Prefabs/Lists/ListBattleCreatureSpell") as GameObject;

        if (prefab != null)
        {
            go = GameObject.Instantiate(prefab);

            if (go != null)
            {
                go.transform.SetParent(_anchor.transform, false);
                go.GetComponent<ScreenUISpell>().setType(ScreenUISpell.eType.E_BOSS);
                go.GetComponent<CanvasGroup>().alpha = 0f;
            }
        }

        return go;
    }

    /// <summary>
    /// Shows and fills a boss or minion widget only when the widget exists and the spell has
    /// ingredients; otherwise it stays hidden from creation. The creature's dead flag is passed so
    /// the widget can reflect it.
    /// </summary>
    private void __configureBossSpell(CreatureSpell _spell, Creature _creature, GameObject _goSpell, int _remainingTurns, int _turns, int _idx, bool _passive)
    {
        if (_goSpell != null && _spell != null && _spell.CountIngredients > 0)
        {
            _goSpell.GetComponent<CanvasGroup>().alpha = 1f;

            if (_spell.OverrideImagePath != null && _spell.OverrideImagePath != string.Empty)
            {
                _goSpell.GetComponent<ScreenUISpell>().setTappedCallback(this.__bossSpellTapped, _creature);
                _goSpell.GetComponent<ScreenUISpell>().configSpellBoss(_remainingTurns, _turns, _creature.CreatureFileName, _spell.OverrideImagePath, true, _idx, _passive, _creature.IsDead);
            }
            else
            {
                _goSpell.GetComponent<ScreenUISpell>().setTappedCallback(this.__bossSpellTapped, _creature);

                _goSpell.GetComponent<ScreenUISpell>().configSpellBoss(_remainingTurns, _turns, _spell.ImagePath, CreatureConfigurations.Instance.getElement(_creature.Element).SpellBackground, false, _idx, _passive, _creature.IsDead);
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void configureBossSpells(Creature creatureBoss, List<Creature> minions)
    {
        // The boss must have active spells at slots 0 and 1, since their turn counts are read here
        // before any null check.
        CreatureActiveSpell spell0 = creatureBoss.getSpellAt(0);
        __configureBossSpell(spell0, creatureBoss, mGOBossSpell1, spell0.RemainingTurns, spell0.Turns, 0, false);

        CreatureActiveSpell spell1 = creatureBoss.getSpellAt(1);
        __configureBossSpell(spell1, creatureBoss, mGOBossSpell2, spell1.RemainingTurns, spell1.Turns, 1, false);

        // The third boss slot falls back to the passive spell with 0 remaining and 0 total turns,
        // flagged as passive.
        CreatureActiveSpell spell2 = creatureBoss.getSpellAt(2);
        if (spell2 != null)
        {
            __configureBossSpell(spell2, creatureBoss, mGOBossSpell3, spell2.RemainingTurns, spell2.Turns, 2, false);
        }
        else
        {
            CreaturePassiveSpell passiveSpell = creatureBoss.getPassiveSpell();

            __configureBossSpell(passiveSpell, creatureBoss, mGOBossSpell3, 0, 0, 2, true);
        }

        // Pairs minions with widgets by index up to the shorter list: with 3 minions and 2 widgets
        // only the first two are shown. Each paired minion must have an active spell at slot 0.
        for (int i = 0; i < minions.Count && i < mGOMinionSpells.Count; i++)
        {
            Creature minion = minions[i];

            CreatureActiveSpell spellMinion0 = minion.getSpellAt(0);

            __configureBossSpell(spellMinion0, minion, mGOMinionSpells[i], spellMinion0.RemainingTurns, spellMinion0.Turns, 0, false);
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void setVisibility(bool _visible, bool fullUI = false)
    {
        if (mGOPlayerUI != null)
        {
            mGOPlayerUI.GetComponent<CanvasGroup>().alpha = (_visible) ? 1f : 0f;
            mGOPlayerUI.GetComponent<CanvasGroup>().interactable = (_visible);
            mGOPlayerUI.GetComponent<CanvasGroup>().blocksRaycasts = (_visible);
        }

        if (mGOAutoButton != null && fullUI)
        {
            mGOAutoButton.GetComponent<CanvasGroup>().alpha = (_visible) ? 1f : 0f;
            mGOAutoButton.GetComponent<CanvasGroup>().interactable = (_visible);
            mGOAutoButton.GetComponent<CanvasGroup>().blocksRaycasts = (_visible);
        }

        if (mGOSpeedButton != null && fullUI)
        {
            mGOSpeedButton.GetComponent<CanvasGroup>().alpha = (_visible) ? 1f : 0f;
            mGOSpeedButton.GetComponent<CanvasGroup>().interactable = (_visible);
            mGOSpeedButton.GetComponent<CanvasGroup>().blocksRaycasts = (_visible);
        }

        // Hiding also destroys any open tooltip so it does not linger over a hidden HUD.
        if (!_visible && mGOTooltip != null)
        {
            mGOTooltip.GetComponent<InGameTooltip>().destroy();
        }

        if (mGOLevelInfo != null && fullUI && !mIsSD)
        {
            mGOLevelInfo.GetComponent<CanvasGroup>().alpha = (_visible) ? 1f : 0f;
        }
        if (mGOLevelInfoSD != null && fullUI && mIsSD)
        {
            mGOLevelInfoSD.GetComponent<CanvasGroup>().alpha = (_visible) ? 1f : 0f;
        }
    }


    //-------------------------------------------------------------------------------------------------------------------
    public void enableSelected(Creature _ally)
    {
        if (mScene != null)
        {
            enableSelected(mSelected);

            mScene.hideCounters();
            if (mCurrentAvatar != null && mCurrentAvatar.GetComponent<Avatar>() != null && mAction == eAction.E_AVATAR_SPELL)
            {
                mCurrentAvatar.GetComponent<Avatar>().configSpellCounterArrows(mSelected);
            }
            else
            {
                _ally.configSpellCounterArrows(mSelected);
            }

            // Clears every ally's Selected flag first so exactly one ally ends up selected.
            for (int i = 0; i < mScene.Allies.Count; i++)
            {
                mScene.Allies[i].GetComponent<Creature>().Selected = false;
            }

            _ally.Selected = true;
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void resetToCreatureSpell(int _spell)
    {
        mAction = eAction.E_CREATURE_SPELL;

        if (_spell >= 0 && _spell < 3)
        {
            mSelected = _spell;
        }

        enableSelected(mSelected);
    }

    /// <summary>
    /// Finds the level among regular levels first, then special dungeons, and loads
    /// "Scene/Backgrounds/&lt;Path&gt;/Music/Audio" as the audio composer. If neither knows the
    /// sku, AudioObject keeps its previous value and loadMusic still runs.
    /// </summary>
    private void __loadLevelMusic(string _levelSku)
    {
        if (LevelManager.Instance.existsLevel(_levelSku))
        {
            LevelManager.TLevel level = LevelManager.Instance.getLevel(_levelSku);
            AudioObject = Resources.Load("Scene/Backgrounds/" + level.Path + "/Music/Audio") as GameAudioComposer;
        }
        else if (SpecialDungeonManager.Instance.existsLevel(_levelSku))
        {
            SpecialDungeonManager.TLevel level = SpecialDungeonManager.Instance.getLevel(_levelSku);
            AudioObject = Resources.Load("Scene/Backgrounds/" + level.Path + "/Music/Audio") as GameAudioComposer;
        }

        loadMusic();
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void loadLevel(string _levelSku, string _difficultyLevelSku, List<string> _allySkus, bool _allyAvatar, bool _enemyAvatar, bool _performanceTest = false)
    {
        // Each loader creates the Scene on demand, delegates loading to it, then loads music for
        // the level sku.
        if (mScene == null)
        {
            mScene = new Scene();
        }

        // The null argument stands for no simulation data; loadLevelSimulator passes its data in
        // that position.
        mScene.loadLevel(_levelSku, _difficultyLevelSku, _allySkus, _allyAvatar, _enemyAvatar, null, _performanceTest);
        __loadLevelMusic(_levelSku);
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void loadLevelSimulator(string _levelSku, string _difficultyLevelSku, List<string> _allySkus, bool _allyAvatar, bool _enemyAvatar, Scene.SceneSimulationData _simulationData)
    {
        if (mScene == null)
        {
            mScene = new Scene();
        }

        mScene.loadLevel(_levelSku, _difficultyLevelSku, _allySkus, _allyAvatar, _enemyAvatar, _simulationData);
        __loadLevelMusic(_levelSku);
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void loadLevel(string _levelSku, string _difficultyLevelSku, List<string> _allySkus, string _enemySkus, bool _enemyAvatar)
    {
        if (mScene == null)
        {
            mScene = new Scene();
        }

        mScene.loadLevel(_levelSku, _difficultyLevelSku, _allySkus, _enemySkus, _enemyAvatar);
        __loadLevelMusic(_levelSku);
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void loadLevelPVPBattle(List<string> _allySkus, bool _autoBattle)
    {
        if (mScene == null)
        {
            mScene = new Scene();
        }

        mScene.loadLevelPVPBattle(_allySkus, _autoBattle);
        // PVP battles take their music from the fixed PVP level sku rather than a per-battle sku.
        __loadLevelMusic(PVPManager.LEVEL_SKU);
    }

    //-------------------------------------------------------------------------------------------------------------------
    public bool levelLoaded()
    {
        if (mScene != null)
        {
            if (mScene.levelLoaded() == true)
            {
                return (true);
            }
        }
        return (false);
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void updateAlly(Creature _ally)
    {
    }

    //-------------------------------------------------------------------------------------------------------------------
    public override void update()
    {
        // Per-frame order: chat animation, then avatar progress easing, then HUD effects, then the
        // scene itself.
        __emulateChat();

        // The progress bar needs an avatar set by configureSpells and a found "Progress" image;
        // mScene must exist here because it is read without a check.
        if (mCurrentAvatar != null && mCurrentAvatar.GetComponent<Avatar>() && mGOProgress != null)
        {
            float progress = mScene.getAvatarProgress();

            float a = 0f;

            if (progress != mProgressLastValue)
            {
                // Moves a fixed fraction of the remaining gap each update, 1/(0.2 ×
                // UPDATE_FRAME_RATE). With a divisor of 10, going from 0 toward 0.5 gives 0.05,
                // then 0.095, and so on. It approaches the target without overshooting, and the
                // result is clamped to 0..1 before it goes to both the bar and the avatar.
                a = (progress - mProgressLastValue) / (0.2f * GlobalConfiguration.UPDATE_FRAME_RATE);
                mProgressLastValue += a;
                if (mProgressLastValue > 1f)
                {
                    mProgressLastValue = 1f;
                }
                if (mProgressLastValue < 0f)
                {
                    mProgressLastValue = 0f;
                }

                mGOProgress.GetComponent<Image>().fillAmount = mProgressLastValue;
                mCurrentAvatar.GetComponent<Avatar>().Progress = mProgressLastValue;
            }
        }

        if (mFXs != null)
        {
            mFXs.update();
        }

        if (mScene != null)
        {
            mScene.update();
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void swapAllies(string _newSku, string _oldSku)
    {
        if (GameScene != null)
        {
            GameScene.swapAllies(_newSku, _oldSku);

            __removeActiveSwap();

            unselect();
            __configureSpells();
        }
    }

    /// <summary>
    /// Number of swaps still available, drawn by __reconfigureSwapLights.
    /// </summary>
    private int mSwapsActive = 0;

    //-------------------------------------------------------------------------------------------------------------------
    public void configureSwaps(int _numSwaps)
    {
        this.mSwapsActive = _numSwaps;
        __reconfigureSwapLights();
    }

    //-------------------------------------------------------------------------------------------------------------------
    private void __reconfigureSwapLights()
    {
        if (mGOSwapButton != null)
        {
            if (mSwapsActive == 0)
            {
                mGOSwapButton.GetComponent<RawImage>().texture = Resources.Load("UI/Assets/InGame/btn-swap-empity") as Texture;
            }
            else if (mSwapsActive == 1)
            {
                mGOSwapButton.GetComponent<RawImage>().texture = Resources.Load("UI/Assets/InGame/btn-swap-half") as Texture;
            }
            else if (mSwapsActive == 2)
            {
                mGOSwapButton.GetComponent<RawImage>().texture = Resources.Load("UI/Assets/InGame/btn-swap-full") as Texture;
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    private void __removeActiveSwap()
    {
        // Never goes below zero, so extra swaps at 0 keep the empty texture.
        if (mSwapsActive > 0)
        {
            mSwapsActive--;
        }

        __reconfigureSwapLights();
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void setNormalSpeed()
    {
        // Both helpers do nothing when the button or its component is missing.
        if (mGOSpeedButton != null && mGOSpeedButton.GetComponent<ScreenUISpeed>())
        {
            mGOSpeedButton.GetComponent<ScreenUISpeed>().setNormalSpeed();
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public void setAutoMode()
    {
        if (mGOAutoButton != null && mGOAutoButton.GetComponent<ScreenUIAuto>())
        {
            mGOAutoButton.GetComponent<ScreenUIAuto>().Enabled = true;
        }
    }

    private GameObject mGOChatText = null;
    private eChatState mChatState = eChatState.E_NO_VISIBLE;
    private GameObject mGOChatPanel = null;
    private GameObject mGOChatBackground = null;
    private GameObject mGOChatInputField = null;
    private GameObject mGOChat = null;
    private VisualFXManager mChatFXs = null;
    /// <summary>
    /// True while the current level is a special dungeon; set by setFlag and read by setVisibility
    /// to pick the level panel.
    /// </summary>
    private bool mIsSD = false;

    //-------------------------------------------------------------------------------------------------------------------
    public void setFlag(int _currentWave, int _totalWaves)
    {
        string levelSku = GameScene.LevelSku;
        string difficultyLevelSku = GameScene.DifficultyLevelSku;

        bool levelFound = false;
        // Default flag color, identical to the hard color, so a difficulty matching none of easy,
        // medium or hard shows it; special dungeons always use it.
        Color flagColor = new Color(1.0f, 0.0f, 0.9647059f);
        string difficultytid = string.Empty;

        string regionName = string.Empty;
        string levelNumber = string.Empty;
        string wave = string.Empty;

        if (LevelManager.Instance.existsLevel(levelSku) && difficultyLevelSku.Length != 0 && LevelManager.Instance.existsDifficultyLevel(difficultyLevelSku) == true)
        {
            if (mGOLevelInfo != null)
            {
                mGOLevelInfo.GetComponent<CanvasGroup>().alpha = 0f;
                mGOLevelInfo.GetComponent<UIFXAlpha>().execute("show");
            }

            mIsSD = false;
            LevelManager.TDifficultyLevel difficultyLevel = LevelManager.Instance.getDifficultyLevel(difficultyLevelSku);
            LevelManager.TLevel level = LevelManager.Instance.getLevel(levelSku);
            LevelManager.TRegion region = LevelManager.Instance.getRegionWithLevel(levelSku);

            // A region missing for a regular level is shown as "UNKNOWN" (passed through
            // translation like a real name).
            if (region != null)
            {
                regionName = region.Name;
            }
            else
            {
                regionName = "UNKNOWN";
            }

            // Shown number is the played level number plus one, so a playedLevelNumber of 0
            // displays "1".
            levelNumber = (LevelManager.Instance.playedLevelNumber(levelSku) + 1).ToString();

            // The color comes from which of the level's three difficulty skus equals the current
            // one.
            if (level.EasyLevel == difficultyLevelSku)
            {
                difficultytid = "TID_EASY";
                flagColor = new Color(0.0f, 0.9882353f, 1.0f);
            }
            else if (level.MediumLevel == difficultyLevelSku)
            {
                difficultytid = "TID_NORMAL";
                flagColor = new Color(1.0f, 0.7058824f, 0.0f);
            }
            else if (level.HardLevel == difficultyLevelSku)
            {
                difficultytid = "TID_HARD";
                flagColor = new Color(1.0f, 0.0f, 0.9647059f);
            }

            levelFound = true;

            if (mGOFlag != null)
            {
                mGOFlag.GetComponent<Image>().color = flagColor;
            }

            if (mGOLevelNumber != null)
            {
                mGOLevelNumber.GetComponent<Text>().text = levelNumber.ToString();
            }

            if (mGORegionName != null)
            {
                mGORegionName.GetComponent<Text>().text = TranslationsManager.Instance.get(regionName);
            }

            if (mGOWave != null)
            {
                // The wave text comes from the "TID_BATTLE_WAVE" translation with the current and
                // total wave as its two arguments.
                mGOWave.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_BATTLE_WAVE", _currentWave.ToString(), _totalWaves.ToString());
            }
        }
        else if (SpecialDungeonManager.Instance.existsLevel(levelSku) && difficultyLevelSku.Length != 0 && SpecialDungeonManager.Instance.existsDifficultyLevel(difficultyLevelSku) == true)
        {
            if (mGOLevelInfoSD != null)
            {
                mGOLevelInfoSD.GetComponent<CanvasGroup>().alpha = 0f;
                mGOLevelInfoSD.GetComponent<UIFXAlpha>().execute("show");
            }

            mIsSD = true;

            // Special-dungeon levels must belong to a region, since its name is read without a
            // null check.
            SpecialDungeonManager.TRegion region = SpecialDungeonManager.Instance.getRegionWithLevel(levelSku);
            regionName = region.Name;
            levelNumber = (SpecialDungeonManager.Instance.playedLevelNumber(levelSku) + 1).ToString();

            if (mGOFlagSD != null)
            {
                mGOFlagSD.GetComponent<Image>().color = flagColor;
            }

            if (mGOLevelNumberSD != null)
            {
                mGOLevelNumberSD.GetComponent<Text>().text = levelNumber.ToString();
            }

            if (mGORegionNameSD != null)
            {
                mGORegionNameSD.GetComponent<Text>().text = TranslationsManager.Instance.get(regionName);
            }

            if (mGOWaveSD != null)
            {
                mGOWaveSD.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_BATTLE_WAVE", _currentWave.ToString(), _totalWaves.ToString());
            }
        }
    }

    /// <summary>
    /// Binds the regular panel's parts by child name; GetComponentsInChildren also includes the
    /// panel itself and skips inactive children.
    /// </summary>
    private void __configFlag(Transform parent)
    {
        Transform[] childs = parent.GetComponentsInChildren<Transform>();

        foreach (Transform child in childs)
        {
            if (child.name == "Flag")
            {
                mGOFlag = child.gameObject;
            }
            else if (child.name == "LevelNumber")
            {
                mGOLevelNumber = child.gameObject;
            }
            else if (child.name == "LevelName")
            {
                mGORegionName = child.gameObject;
            }
            else if (child.name == "Wave")
            {
                mGOWave = child.gameObject;
            }
        }
    }

    /// <summary>
    /// Same name lookup as __configFlag, but into the special-dungeon fields, so both panels can
    /// use identical child names.
    /// </summary>
    private void __configFlagSD(Transform parent)
    {
        Transform[] childs = parent.GetComponentsInChildren<Transform>();

        foreach (Transform child in childs)
        {
            if (child.name == "Flag")
            {
                mGOFlagSD = child.gameObject;
            }
            else if (child.name == "LevelNumber")
            {
                mGOLevelNumberSD = child.gameObject;
            }
            else if (child.name == "LevelName")
            {
                mGORegionNameSD = child.gameObject;
            }
            else if (child.name == "Wave")
            {
                mGOWaveSD = child.gameObject;
            }
        }
    }

    //-------------------------------------------------------------------------------------------------------------------
    public override void translate()
    {
        if (mGOTooltip != null && mGOTooltip.GetComponent<InGameTooltip>() != null)
        {
            mGOTooltip.GetComponent<InGameTooltip>().translate();
        }
        if (mGOAutoButton != null && mGOAutoButton.GetComponent<ScreenUIAuto>() != null)
        {
            mGOAutoButton.GetComponent<ScreenUIAuto>().translate();
        }
    }

    /// <summary>
    /// Backing field for IsPerformanceTestScene; AutoMode also reads it directly.
    /// </summary>
    private bool mIsPerformanceTestScene = false;
}
