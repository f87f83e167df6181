/*
 * Debug screen that previews the animations of a creature or avatar placed in a 3D arena against a
 * rival creature. configure builds the arena and the camera, then ConfigureGame fills the
 * dropdowns and creates both models. Dropdown and toggle callbacks change the selection and
 * rebuild. update has two modes. When idle, it replays the selected animation each time the
 * previous one ends and a timer has finished. When playing, it steps through one dropdown's
 * entries in turn, using the TransitionAnimation coroutine for fades and labels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ScreenActionPreview : IScreen
{
    /// <summary>
    /// Substrings that mark an action as common: an assigned game action that contains any of them
    /// goes to the common dropdown instead of the specific one.
    /// </summary>
    public static readonly string[] COMMON_CREATURES_ANIMATIONS = new string[] {"RECEIVE", "SUMMON", "NEW_CREATURE", "RANK_UP"};

    private enum CharacterType
    {
        CHARACTER,
        CREATURE
    }

    /// <summary>
    /// State of the automatic sequence: the next dropdown index to play, which of the two dropdowns
    /// supplies names, and whether a TransitionAnimation coroutine is running.
    /// </summary>
    private struct PlayInfo
    {
        public int currentAnimationIndex;
        public bool specificAnimations;
        public bool isInTransition;
    };

    private Dropdown mCreaturesDropdown;
    private Dropdown mCreatureElementsDropdown;
    private Dropdown mAnimationsDropdown;
    private Dropdown mAnimationsCommonDropdown;
    private GameObject mArenaGO;
    private AnimatorManager mCreatureAnimator;
    private AnimatorManager mCreatureRivalAnimator;
    private CharacterType mCharacterType;
    private int mCreatureIndex;
    private int mCreatureElementIndex;
    private string mAnimationName;
    Button mGOCloseButton;
    Text mCurrentActionNameText;
    /// <summary>
    /// One entry per base creature, linking its name and element to its index, so the two dropdown
    /// choices can be turned back into a creature.
    /// </summary>
    private List<CreatureIndex> mCreatureIndexList = new List<CreatureIndex>();
    /// <summary>
    /// Maps each listed action name to its assigned game action string, which PlayAction receives.
    /// </summary>
    private Dictionary<string, string> mAnimationsDictionary = new Dictionary<string, string>();
    private Image mFadeImg;
    private ICrono mCleanActionsChrono;
    /// <summary>
    /// True while the automatic sequence runs; false means the selected animation is replayed on
    /// its own.
    /// </summary>
    private bool mIsPlaying;
    private PlayInfo mPlayInfo = new PlayInfo();

    #region IScreen

    public override string NavBar
    {
        get
        {
            return string.Empty;
        }
    }

    public override INavBar.eItem[] RightNavBarComponents
    {
        get
        {
            return null;
        }
    }

    public override INavBar.eItem[] LeftNavBarComponents
    {
        get
        {
            return null;
        }
    }

    public override System.Action BackCallback
    {
        get
        {
            return null;
        }
    }

    public override bool IsFullyLoaded
    {
        get
        {
            return true;
        }
    }

    public override ManagerBack.eBackSecondaryAction BackSecondaryAction
    {
        get
        {
            return ManagerBack.eBackSecondaryAction.E_NONE;
        }
    }

    /// <summary>
    /// The steps run in order. The arena and dropdowns must exist before ConfigureGame fills them
    /// and builds the models, and OnCreatureSelected(0) then rebuilds with the first creature and
    /// the first element. Child objects are found by name anywhere below this screen, and the
    /// action label starts hidden.
    /// </summary>
    public override void configure(string _params = "")
    {   
        mCreatureIndex = 0;
        mAnimationName = string.Empty;
        mCharacterType = CharacterType.CREATURE;
        mCleanActionsChrono = ICrono.newFixedCrono(3.0f);

        ConfigureCanvas3D();
        ConfigureTouch();
        ConfigureGame();
        OnCreatureSelected(0);
        OnAnimationSelected(0);

        Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform currTransform in transforms)
        {
            if (currTransform.name == "Close")
            {
                mGOCloseButton = currTransform.gameObject.GetComponent<Button>();

                mGOCloseButton.onClick.AddListener(close);
            }
            else if(currTransform.name == "CurrentActionLabel")
            {
                mCurrentActionNameText = currTransform.gameObject.GetComponent<Text>();
                mCurrentActionNameText.gameObject.SetActive(false);
            }
            else if (currTransform.name == "Fade")
            {
                mFadeImg = currTransform.gameObject.GetComponent<Image>();
            }
        }
    }

    /// <summary>
    /// Does nothing while there is no main animator, for instance when no creature matches the
    /// chosen name and element.
    /// </summary>
    public override void update()
    {
        if(mCreatureAnimator == null)
        {
            return;
        }

        AEEventsController eventsController = mCreatureAnimator.Prefab.GetComponent<AEEventsController>();
        List<CharacterAction> characterActions = eventsController.m_kActionsData.m_kCharacterActions;

        if (mIsPlaying)
        {
            if (!mPlayInfo.isInTransition)
            {
                AEEventsController.AETimeLineAction action = ActionsManager.SharedInstance.GetCurrentPlayingAction(mCreatureAnimator.Prefab, null);
                // A null current action means the previous step has finished, so the next step of
                // the sequence starts.
                if(action == null)
                {
                    // The flag is set before the coroutine starts; later frames still see no
                    // playing action and would otherwise start a second transition.
                    mPlayInfo.isInTransition = true;

                    StartCoroutine(TransitionAnimation());
                }
            }
        }
        else
        {
            AEEventsController.AETimeLineAction action = ActionsManager.SharedInstance.GetCurrentPlayingAction(mCreatureAnimator.Prefab, null);
            // Idle mode replays the selection once nothing is playing and the timer has finished.
            // Leftover actions are cleaned first, and the timer is reset so the next replay waits
            // for it again.
            if(action == null && mCleanActionsChrono.Finished)
            {
                mCreatureAnimator.Prefab.GetComponentInChildren<AEEventsController>().CleanActions();
                mCleanActionsChrono.reset();

                // An empty name, for example after ConfigureOptions cleared a selection that is no
                // longer listed, skips the replay.
                if (!string.IsNullOrEmpty(mAnimationName))
                {
                    ActionsManager.SharedInstance.PlayAction(
                                                mCreatureAnimator.Prefab,
                                                mCreatureRivalAnimator.Prefab,
                                                mAnimationsDictionary[mAnimationName],
                                                false, 1.0f, 0.0f, false, false, -1, "{}");
                }
            }
        }
    }

    public override void close()
    {
        base.close();

        // The arena was instantiated at the scene root, not under this screen, so it has to be
        // destroyed explicitly.
        Destroy( mArenaGO );
    }

    public override void translate()
    {
        
    }

    #endregion

    #region Private functions

    /// <summary>
    /// Links one base creature index to its name and element; Is returns the index only when both
    /// match exactly, and -1 otherwise.
    /// </summary>
    private class CreatureIndex
    {
        private int index;
        private string name;
        private string element;

        public CreatureIndex(int i, string n, string e)
        {
            index = i; name = n; element = e;
        }

        public int Is(string n, string e)
        {
            if (n == name && e == element)
            {
                return index;
            }

            return -1;
        }
    };

    /// <summary>
    /// Instantiates the arena, connects the 3D canvas to its anchor and sets up a touch orbit
    /// camera around the arena. It also caches the four dropdowns that later methods read, so it
    /// must run before ConfigureGame.
    /// </summary>
    private void ConfigureCanvas3D()
    {
        GameObject canvas3dAnchor = this.gameObject.transform.Find("Canvas3D/Anchor").gameObject;
        GameObject canvas3dArea = this.gameObject.transform.Find("Canvas3D/Area").gameObject;
        GameObject prefab = Resources.Load<GameObject>("UI/DebugScreens/ScreenActionsPreview Items/arena");
        mArenaGO = GameObject.Instantiate<GameObject>(prefab);

        this.GetComponentInChildren<Canvas3D>().configure(canvas3dAnchor);

        if (canvas3dArea != null)
        {
            // The orbit component is added only when missing, so it is not stacked.
            if (canvas3dArea.GetComponent<TactileCameraOrbit>() == null)
            {
                canvas3dArea.AddComponent(typeof(TactileCameraOrbit));
            }
        }
        canvas3dArea.GetComponent<TactileCameraOrbit>().configure(this.GetComponentInChildren<Canvas3D>().Camera.GetComponent<Camera>(), mArenaGO.transform, 12f);
        canvas3dArea.GetComponent<TactileCameraOrbit>().SetAngles(180.0f, 20.0f);

        this.GetComponentInChildren<Canvas3D>().Camera.GetComponent<Camera>().fieldOfView = 35f;

        mCreaturesDropdown = transform.Find("BottomPanel/CreaturesDropdown").GetComponent<Dropdown>();
        mCreatureElementsDropdown = transform.Find("BottomPanel/CreatureElementsDropdown").GetComponent<Dropdown>();
        mAnimationsDropdown = transform.Find("BottomPanel/AnimationsDropdown").GetComponent<Dropdown>();
        mAnimationsCommonDropdown = transform.Find("BottomPanel/AnimationsCommonDropdown").GetComponent<Dropdown>();
    }

    /// <summary>
    /// Makes sure the touch area has a TactileController, adding one only when none exists.
    /// </summary>
    private void ConfigureTouch()
    {
        GameObject canvas3dArea = this.gameObject.transform.Find("Canvas3D/Area").gameObject;
        TactileController tactileController = canvas3dArea.GetComponent<TactileController>();
        if (tactileController == null)
        {
            tactileController = canvas3dArea.AddComponent<TactileController>();
        }
    }

    /// <summary>
    /// Options are built twice. The first pass fills the creature and element dropdowns that
    /// ConfigureCharacter1 reads. The second pass runs after the new main animator exists and fills
    /// the animation dropdowns from its actions. The arena is then moved onto the 3D canvas's
    /// layer.
    /// </summary>
    private void ConfigureGame()
    {
        ConfigureOptions();
        ConfigureCharacter1();
        ConfigureCharacter2();
        ConfigureOptions();

        UIUtils.setLayer(mArenaGO, GetComponentInChildren<Canvas3D>().Layer);
    }

    /// <summary>
    /// Builds the main model on anchor1. In character mode the dropdown index is used directly as
    /// the avatar genre; in creature mode the first creature whose name and element both match the
    /// selections is used.
    /// </summary>
    private void ConfigureCharacter1()
    {
        GameObject anchor = mArenaGO.transform.Find("anchor1").gameObject;
        int index = -1;
        if(mCharacterType == CharacterType.CHARACTER)
        {
            index = mCreatureIndex;
        }
        else
        {
            string creatureName = mCreaturesDropdown.options[mCreatureIndex].text;
            string creatureElement = mCreatureElementsDropdown.options[mCreatureElementIndex].text;
            // The loop stops at the first match, because a match makes index non-negative.
            for (int i = 0; index < 0 && i < mCreatureIndexList.Count; ++i)
            {
                index = mCreatureIndexList[i].Is(creatureName, creatureElement);
            }
        }
        // With no match, ConfigureCharacter is skipped, so mCreatureAnimator becomes null and the
        // anchor's children are not replaced.
        mCreatureAnimator = (index < 0) ? null : ConfigureCharacter(anchor, index, mCharacterType == CharacterType.CHARACTER);

        Vector3 eulerAngles = mArenaGO.transform.Find("anchor1").localEulerAngles;
        // Characters are turned to 270 degrees and creatures to 90 degrees around the anchor's
        // vertical axis.
        if(mCharacterType == CharacterType.CHARACTER)
        {
            eulerAngles.y = 270f;
        }
        else
        {
            eulerAngles.y = 90f;
        }
        mArenaGO.transform.Find("anchor1").localEulerAngles = eulerAngles;
    }

    private void ConfigureCharacter2()
    {
        GameObject anchor = mArenaGO.transform.Find("anchor2").gameObject;

        // The rival is always the base creature at index 1.
        mCreatureRivalAnimator = ConfigureCharacter(anchor, 1, false);
    }

    /// <summary>
    /// Replaces whatever sits under anchor with a new model and returns its animator. For
    /// characters, index is cast to a genre, and the avatar gets that genre's first head and first
    /// hair plus the first magic house's name as the location, or an empty name if that house is
    /// not found; any other genre gets no complements.
    /// </summary>
    private static AnimatorManager ConfigureCharacter(GameObject anchor, int index, bool character)
    {
        // Old models are removed first so repeated calls do not pile up under the anchor; Destroy
        // completes at the end of the frame.
        for (int i = anchor.transform.childCount - 1; i >= 0; --i)
        {
            Destroy(anchor.transform.GetChild(i).gameObject);
        }  

        AnimatorManager animator;
        if (character)
        {
            animator = CharacterHelper.CreateAnimatorManager("Scene/Avatar/Avatar", true, true,"");

			AvatarManager.eGenre avatarGenre = (AvatarManager.eGenre)index;
			string locationKey = string.Empty;

			MagicHouseManager.TMagicHouse magicHouse2load = MagicHouseManager.Instance.getMagicHouse( MagicHouseManager.Instance.getMagicHouseAt(0).Sku );
			if (magicHouse2load != null)
			{
				locationKey = magicHouse2load.Name;
			}

			switch(avatarGenre)
			{
			    case AvatarManager.eGenre.E_FEMALE:
				    CharacterHelper.LoadAvatarComplements(animator.Prefab,locationKey, "girl", 1, 
					    AvatarConfigurations.Instance.getHeadAt(AvatarManager.eGenre.E_FEMALE, 0).Model,
					    AvatarConfigurations.Instance.getHairAt(AvatarManager.eGenre.E_FEMALE, 0).Model,
					    true
				    );
        			break;
			    case AvatarManager.eGenre.E_MALE:
				    CharacterHelper.LoadAvatarComplements(animator.Prefab,locationKey, "boy", 1,
					    AvatarConfigurations.Instance.getHeadAt(AvatarManager.eGenre.E_MALE, 0).Model,
					    AvatarConfigurations.Instance.getHairAt(AvatarManager.eGenre.E_MALE, 0).Model,
					    true
					    );
				    break;
			}
        }
        else
        {
            CreatureData data = CreatureManager.Instance.getBaseCreatureAt(index);
            animator = CharacterHelper.CreateAnimatorManager(data, true, true);
        }
        CharacterHelper.PostCreateAnimator(animator.Prefab, true);
        // Passing false keeps the model's local position, rotation and scale, so it sits at the
        // anchor.
        animator.Prefab.transform.SetParent(anchor.transform, false);

        return animator;
    }

    private void ConfigureOptions()
    {
        mCreaturesDropdown.options.Clear();
        mCreatureElementsDropdown.options.Clear();

        List<string> options = new List<string>();
        List<string> elements = new List<string>();
        int numCreatures = CreatureManager.Instance.Count;
        if (mCharacterType == CharacterType.CHARACTER)
        {
            options.Add("Male");
            options.Add("Female");
        }
        else
        {
            for (int i = 0; i < numCreatures; ++i)
            {
                CreatureData creatureData = CreatureManager.Instance.getBaseCreatureAt(i);
                // The creature name is the first path segment of AnimationPath, so
                // dragon/fire/idle gives dragon. Names and elements are each listed once, in the
                // order first seen.
                string name = creatureData.AnimationPath.Split('/')[0];
                if(!options.Contains(name))
                {
                    options.Add(name);
                }

                if(!elements.Contains(creatureData.Element))
                {
                    elements.Add(creatureData.Element);
                }

                CreatureIndex creatureIndex = new CreatureIndex(i, name, creatureData.Element);

                mCreatureIndexList.Add(creatureIndex);
            }
        }
        mCreaturesDropdown.AddOptions(options);
        mCreatureElementsDropdown.AddOptions(elements);


        mAnimationsDropdown.ClearOptions();
        mAnimationsCommonDropdown.ClearOptions();
        List<string> animationList = new List<string>();
        List<string> animationCommonList = new List<string>();
        mAnimationsDictionary.Clear();
        // Animation lists come from the main animator's actions, so both stay empty while no
        // creature is loaded.
        if (mCreatureAnimator != null)
        {
            AEEventsController eventsController = mCreatureAnimator.Prefab.GetComponent<AEEventsController>();
            List<CharacterAction> characterActions = eventsController.m_kActionsData.m_kCharacterActions;
            for (int i = 0, iLimit = characterActions.Count; i < iLimit; ++i)
            {
                CharacterAction action = characterActions[i];
                // Movement actions are left out of both lists.
                if (action.m_strAssignedGameAction.Contains("ACTION_MOVE"))
                {
                    continue;
                }

                if (IsCommonAnimation(action.m_strAssignedGameAction))
                {
                    animationCommonList.Add(action.m_strActionName);
                }
                else
                {
                    animationList.Add(action.m_strActionName);
                }

                // If two actions share a display name, the later one's game action wins.
                mAnimationsDictionary[action.m_strActionName] = action.m_strAssignedGameAction;
            }
        }
        mAnimationsDropdown.AddOptions(animationList);
        mAnimationsCommonDropdown.AddOptions(animationCommonList);
        // A selection that is no longer offered is cleared, so update and TransitionAnimation
        // never look up a key the dictionary lacks.
        if (!string.IsNullOrEmpty(mAnimationName) && !mAnimationsDictionary.ContainsKey(mAnimationName))
        {
            mAnimationName = string.Empty;
        }
    }
    /// <summary>
    /// An index past the end clears the selection, and TransitionAnimation takes that as the end of
    /// the sequence.
    /// </summary>
    public void OnAnimationSelected(int animationIndex)
    {
        if(animationIndex < mAnimationsDropdown.options.Count)
        {
            mAnimationName = mAnimationsDropdown.options[animationIndex].text;
        }
        else
        {
            mAnimationName = string.Empty;
        }
    }

    public void OnAnimationCommonSelected(int animationIndex)
    {
        if(animationIndex < mAnimationsCommonDropdown.options.Count)
        {
            mAnimationName = mAnimationsCommonDropdown.options[animationIndex].text;
        }
        else
        {
            mAnimationName = string.Empty;
        }
    }

    /// <summary>
    /// Toggle callbacks also fire with false, and only true switches the mode; this one rebuilds
    /// even when creature mode is already active.
    /// </summary>
    public void OnCreaturesSelected(bool value)
    {
        if (value)
        {
            mCharacterType = CharacterType.CREATURE;
            ConfigureGame();
        }
    }

    /// <summary>
    /// Switches to characters only on an actual change: it resets the selection to the first entry
    /// and rebuilds through OnCreatureSelected.
    /// </summary>
    public void OnCharactersSelected(bool value)
    {
        if (value == true && mCharacterType != CharacterType.CHARACTER)
        {
            mCharacterType = CharacterType.CHARACTER;
            mCreaturesDropdown.value = 0;
            OnCreatureSelected(0);
            OnAnimationSelected(0);
        }
    }

    /// <summary>
    /// Changing the creature resets the element choice to the first entry before rebuilding.
    /// </summary>
    public void OnCreatureSelected(int creatureIndex)
    {
        mCreatureIndex = creatureIndex;
        mCreatureElementIndex = 0;
        mCreatureElementsDropdown.value = 0;
        ConfigureGame();
    }

    public void OnCreatureElementSelected(int creatureElementIndex)
    {
        mCreatureElementIndex = creatureElementIndex;
        ConfigureGame();
    }

    /// <summary>
    /// Starts the sequence at index 0 of the specific list when true, or of the common list when
    /// false; update starts the first step once nothing is playing.
    /// </summary>
    public void OnPlaySelectedCreature(bool specificAnimations)
    {
        mIsPlaying = true;
        mPlayInfo.specificAnimations = specificAnimations;
        mPlayInfo.currentAnimationIndex = 0;
        mPlayInfo.isInTransition = false;
    }

    /// <summary>
    /// Returns to idle mode, where update replays whatever animation is still selected, if any.
    /// </summary>
    public void OnStopPlaying()
    {
        mCurrentActionNameText.gameObject.SetActive(false);
        mIsPlaying = false;
    }

    /// <summary>
    /// Matches by substring, so any assigned game action that contains one of the common names
    /// counts as common.
    /// </summary>
    private static bool IsCommonAnimation(string animationName)
    {
        foreach(string animation in COMMON_CREATURES_ANIMATIONS)
        {
            if(animationName.Contains(animation))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// One step of the sequence. The pause before it is skipped for the first step. It then fades
    /// out, selects the name at the current index, shows that name, advances the index, fades in,
    /// and then plays the action or stops. With three specific animations, steps 0 to 2 play, and
    /// step 3 finds an empty name and stops.
    /// </summary>
    private IEnumerator TransitionAnimation()
    {
        if (mPlayInfo.currentAnimationIndex > 0)
        {
            yield return new WaitForSeconds(2.0f);
        }

        this.trigger("FadeOut");
        yield return new WaitForSeconds(0.5f);

        if (mPlayInfo.specificAnimations)
        {
            OnAnimationSelected(mPlayInfo.currentAnimationIndex);
        }
        else
        {
            OnAnimationCommonSelected(mPlayInfo.currentAnimationIndex);
        }
        mCurrentActionNameText.text = mAnimationName;
        mCurrentActionNameText.gameObject.SetActive(true);

        ++mPlayInfo.currentAnimationIndex;

        this.trigger("FadeIn");
        yield return new WaitForSeconds(0.5f);

        if (string.IsNullOrEmpty(mAnimationName))
        {
            OnStopPlaying();
        }
        else
        {
            ActionsManager.SharedInstance.PlayAction(
                                        mCreatureAnimator.Prefab,
                                        mCreatureRivalAnimator.Prefab,
                                        mAnimationsDictionary[mAnimationName],
                                        false, 1.0f, 0.0f, false, false, -1, "{}");
        }

        // Clearing the flag lets update start the next step once this action stops playing.
        mPlayInfo.isInTransition = false;
    }
    #endregion
}
