/*
 * Shows a 3D character model inside a UI element and lets the user rotate it and tap it through
 * the object's "Area" child. Awake finds the "Area" and "Anchor" children, so any setUp overload
 * must run after it. Each setup takes a render layer from Canvas3D.UnusedLayer, attaches the model
 * to the Anchor through a Canvas3D component, and configures a TactileController on the Area. When
 * the model has an action list, Update plays the next action on a tap, a greeting after a random
 * wait, dizzy when the controller reports it, and idle when nothing is playing. unSetUp releases
 * the model, ground plane and layer, and replace swaps in a model built earlier by preload.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;


public class CreatureCanvas3D : MonoBehaviour
{
	/// <summary>
	/// Action names that a tap steps through. This list is null until setUp(CreatureData) or the
	/// avatar setUp runs, and Update's tap, greeting and idle logic only runs while both this and
	/// mAnimator are non-null.
	/// </summary>
	private List<string> mActions;
	/// <summary>
	/// Index into mActions. It is not reset when a new list is built, so __playCurrentAnimation
	/// checks it against the list's Count before using it.
	/// </summary>
	private int mCurrentAction;

    private AnimatorManager mAnimator;
	private GameObject mGroundPlane;

    private GameObject mGOArea;
    private GameObject mGOAnchor;

	/// <summary>
	/// Tap timer, started on mouse down and dropped once its 0.2 s run out. A release only counts
	/// as a tap while it still exists, so holding longer than about 0.2 s does not advance the
	/// action.
	/// </summary>
	private Crono mCrono;

	/// <summary>
	/// Countdown to the next greeting animation. It is null while the area spins with inertia, and
	/// Update arms it on the next still frame.
	/// </summary>
	private Crono mHelloCrono;

    /// <summary>
    /// Models built by preload, keyed by their CreatureData, for replace to attach later.
    /// </summary>
    private Dictionary<CreatureData, AnimatorManager> mModelsPreloaded;

	/// <summary>
	/// Set whenever an action is requested, so Update asks for idle only once rather than on every
	/// frame with nothing playing.
	/// </summary>
	private bool mLastWasIdle;

    /// <summary>
    /// Layer taken from Canvas3D.UnusedLayer during setup and handed back in unSetUp.
    /// </summary>
    private string mLayer;

    /// <summary>
    /// Raycasts every UI target under the mouse and is true only when one hit is the Area object
    /// itself, so a hit that lands on one of its children alone does not count.
    /// </summary>
    public bool TouchingArea {
        get {
            Vector3 _point = Input.mousePosition;
            PointerEventData _data = new PointerEventData(EventSystem.current);
            _data.position = _point;
            List<RaycastResult> _result = new List<RaycastResult>();
            EventSystem.current.RaycastAll(_data, _result);
            foreach (RaycastResult _rr in _result)
            {
                if (_rr.gameObject == mGOArea)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public GameObject Area {
        get {
            return mGOArea;
        }
    }

    public GameObject Camera {
        get {
            return GetComponent<Canvas3D> ().Camera;
        }
    }

	public bool AutoRotationBlocked {
		set {
			if (mGOArea != null && mGOArea.GetComponent<TactileController>() != null)
			{
				mGOArea.GetComponent<TactileController> ().AutoRotationBlocked = value;
			}
		}
	}

    /// <summary>
    /// Vector2 converts implicitly to Vector3 with z = 0, so a value of 2 gives a scale of (2, 2,
    /// 0).
    /// </summary>
    public float AreaScale {
        set {
            if (mGOArea != null) {
                mGOArea.transform.localScale = Vector2.one * value;
            }
        }
    }

	/// <summary>
	/// front and back45 forward to the Area's TactileController and do nothing before it has been
	/// added.
	/// </summary>
	public void front() {
		if (mGOArea != null && mGOArea.GetComponent<TactileController> () != null) {
			mGOArea.GetComponent<TactileController> ().front ();
		}
	}

    public void back45() {
		if (mGOArea != null && mGOArea.GetComponent<TactileController> () != null) {
			mGOArea.GetComponent<TactileController> ().back45 ();
		}
	}

    public void center(Vector3 _localPosition, float _time) {
        if (GetComponent<Canvas3D> () != null) {
            GetComponent<Canvas3D> ().center (_localPosition, _time);
        }
    }

    /// <summary>
    /// The colour and part setters forward to the current model and do nothing before setup or
    /// after unSetUp.
    /// </summary>
    public void setEyesColor(Color _eyesColor) {
        if (mAnimator != null) {
            mAnimator.setEyesColor (_eyesColor);
        }
    }

    public void setSkinColor(Color _skinColor) {
        if (mAnimator != null) {
            mAnimator.setSkinColor (_skinColor);
        }
    }
    
    public void setHairColor(Color _hairColor) {
        if (mAnimator != null) {
            mAnimator.setHairColor (_hairColor);
        }
    }

    public void setSecondaryColor(Color _skinColor) {
        if (mAnimator != null) {
            mAnimator.setSecondaryColor (_skinColor);
        }
    }

    public void showPart(AnimatorManager.ePartToShow _part, float _time) {
        if (mAnimator != null) {
            mAnimator.showPart (_part, _time);
        }
    }

	/// <summary>
	/// Plays the action at mCurrentAction, and skips it when the list is null or empty or the index
	/// is past its end. By default it first clears the actions queued on the model's
	/// AEEventsController. It does not check mAnimator, so callers must have assigned it first.
	/// </summary>
	private void __playCurrentAnimation(bool _cleanning = true) {
        if (mActions != null && mActions.Count > 0 && mCurrentAction < mActions.Count) {
			if (_cleanning) {
				mAnimator.Prefab.GetComponent<AEEventsController>().CleanActions();
			}

            ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, mActions [mCurrentAction], false, 1f, 0f, false, false, -1, "{}");

			if (mActions[mCurrentAction] == "ACTION_IDLE")
			{
				mLastWasIdle = true;
			}else{
				mLastWasIdle = false;
			}
        }
    }

    private void __playNextAnimation() {
        // Wraps around the list: with three actions and index 2 the next index is 0. The lists
        // built by setUp always have at least two entries, so the divisor is never zero.
        mCurrentAction = (mCurrentAction + 1) % mActions.Count;
        __playCurrentAnimation ();
    }

    /// <summary>
    /// Returns the duration of the action playing right after the greeting starts, or 0 when there
    /// is no model or no playing action. Update scales this by 0.001 before adding it to the next
    /// wait, so a duration of 2000 adds 2.
    /// </summary>
    private float __playHelloAnimation() {
		if (mAnimator != null) {
			mAnimator.Prefab.GetComponent<AEEventsController>().CleanActions();
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, "ACTION_FUNNY_IDLE", false, 1f, 0f, false, false, -1, "{}");
			mLastWasIdle = false;
            AEEventsController.AETimeLineAction _action = ActionsManager.SharedInstance.GetCurrentPlayingAction(mAnimator.Prefab, null);
            if (_action != null) {
                return _action.m_fDurationTime;
            }
		}
        return 0;
    }

	private void __playDizzyAnimation() {
		if (mAnimator != null) {
			mAnimator.Prefab.GetComponent<AEEventsController>().CleanActions();
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, "ACTION_DIZZY", false, 1f, 0f, false, false, -1, "{}");
			mLastWasIdle = false;
		}
	}
	
	private void __playVictoryAnimation() {
		if (mAnimator != null) {
			mAnimator.Prefab.GetComponent<AEEventsController>().CleanActions();
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, "ACTION_VICTORY", false, 1f, 0f, false, false, -1, "{}");
			mLastWasIdle = false;
		}
	}

    /// <summary>
    /// Unlike the other players, this one does not clear queued actions first.
    /// </summary>
    private void __playIdleAnimation() {
        if (mAnimator != null) {
			ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, "ACTION_IDLE", false, 1f, 0f, false, false, -1, "{}");
			mLastWasIdle = true;
		}
    }

    /// <summary>
    /// Plays any named action after clearing queued ones, and keeps mLastWasIdle consistent so
    /// Update's idle fallback still works.
    /// </summary>
    public void playAnimation(string _animationName) {
        if (mAnimator != null) {
            mAnimator.Prefab.GetComponent<AEEventsController>().CleanActions();
            ActionsManager.SharedInstance.PlayAction (mAnimator.Prefab, _animationName, false, 1f, 0f, false, false, -1, "{}");
            if (_animationName == "ACTION_IDLE")
            {
                mLastWasIdle = true;
            }else{
                mLastWasIdle = false;
            }
        }
    }


    /// <summary>
    /// Searches this object and its active descendants by name. If several share a name, the last
    /// one found wins.
    /// </summary>
    private void Awake()
    {
        Transform[] _childs = gameObject.GetComponentsInChildren<Transform>();
        foreach (Transform _t in _childs) {
            if (_t.name == "Area") {
                mGOArea = _t.gameObject;
            } else if (_t.name == "Anchor") {
                mGOAnchor = _t.gameObject;
            }
        }
    }

	// Update is called once per frame
	private void Update () {
		//Check if it has actions
		if (mActions != null && mAnimator != null)
		{
			// Starts the tap timer only if none is already running.
			if (Input.GetMouseButtonDown(0) && mCrono == null)
			{
				mCrono = new Crono(0.2f);
			}


			// A release over the Area while the timer is still alive steps to the next action.
			if (Input.GetMouseButtonUp(0) && mCrono != null)
			{
				GameObject _go = UIUtils.getUnderMouseUIGO();				
				if (_go == mGOArea)
				{
					__playNextAnimation();
				}
			}

			// Dropped after the release check, so a release in the same frame the timer ends still
			// counts.
			if (mCrono != null && mCrono.Finished)
			{
				mCrono = null;
			}

            bool _playedAnimation = false;
			//Hello player if not locked
            AEEventsController.AETimeLineAction _action = ActionsManager.SharedInstance.GetCurrentPlayingAction(mAnimator.Prefab, null);
			// Automatic animations run only when nothing is playing and the Area has a
			// TactileController.
			if (_action == null && mGOArea != null && mGOArea.GetComponent<TactileController>() != null)
			{
				if (!mGOArea.GetComponent<TactileController>().HasIntertia)
				{
					// The first still frame arms a 6–8 s wait. When it ends the greeting plays and
					// the timer is re-armed for the greeting's scaled length plus a new 6–8 s.
					if (mHelloCrono == null)
					{
						mHelloCrono = new Crono(UnityEngine.Random.Range(6f, 8f));
						
					}else if (mHelloCrono.Finished)
					{
                        float _time = __playHelloAnimation();
						_playedAnimation = true;
                        mHelloCrono = new Crono(_time * 0.001f + UnityEngine.Random.Range(6f, 8f));
                    }
				}else
				{
					// Any inertia cancels the countdown, so the wait starts over once the rotation
					// settles.
					mHelloCrono = null;
				}

				// Reached only when no action is playing, so a dizzy state shows once the current
				// action ends. The controller is stopped before the dizzy animation starts.
				if (mGOArea.GetComponent<TactileController>().IsDizzy)
				{
					mGOArea.GetComponent<TactileController>().stop();
					__playDizzyAnimation();
					_playedAnimation = true;
				}
			}

            // Queried again because a greeting or dizzy animation may have started above. Idle is
            // requested only if nothing was played this frame, nothing is playing and idle was not
            // the last request.
            _action = ActionsManager.SharedInstance.GetCurrentPlayingAction(mAnimator.Prefab, null);
			if (!_playedAnimation && _action == null && !mLastWasIdle)
            {
				__playIdleAnimation();
			}


		}

        // Runs even without an action list, so models attached through replace or the battle setup
        // still get their per-frame update.
        if (mAnimator != null) {
            mAnimator.update ();
        }
	}

    #region SETUP

    /// <summary>
    /// Climbs from this object to the nearest ancestor with an IPopup, or failing that one with an
    /// IScreen. It then reconfigures that object's CreatureCanvas3DExtractFX, so the Area and
    /// render texture set up here join its list.
    /// </summary>
    private void __configCreatureCanvas3DExtractFX() {
        Transform _popup = gameObject.transform;
        while (_popup != null && _popup.GetComponent<IPopup>() == null) {
            _popup = _popup.parent;
        }
        if (_popup == null) {
            _popup = gameObject.transform; 
            while (_popup != null && _popup.GetComponent<IScreen>() == null) {
                _popup = _popup.parent;
            }
        }
        if (_popup != null && _popup.GetComponent<CreatureCanvas3DExtractFX>() != null) {
            _popup.GetComponent<CreatureCanvas3DExtractFX>().configure();
        }
    }

    /// <summary>
    /// Builds a model the way setUp(CreatureData) does, but without a ground plane, layer or
    /// attachment, and stores it for replace. Dictionary.Add throws if the same CreatureData is
    /// preloaded twice.
    /// </summary>
    public void preload(CreatureData _cd) {
        if (mModelsPreloaded == null) {
            mModelsPreloaded = new Dictionary<CreatureData, AnimatorManager>();
        }

        AnimatorManager _animMgr = CharacterHelper.CreateAnimatorManager(_cd, false, true);
        CharacterHelper.PostCreateAnimator(_animMgr.Prefab, true, null);
        _animMgr.setPositionAndScale (1f);
        CharacterHeightModifier[] _components = _animMgr.Prefab.GetComponentsInChildren<CharacterHeightModifier>();
        foreach (CharacterHeightModifier _c in _components)
        {
            // Destroy takes effect at the end of the frame, so these components still exist for
            // the rest of this call.
            Destroy(_c);
        }

        mModelsPreloaded.Add(_cd, _animMgr);

    }

    /// <summary>
    /// Does nothing for data that was never preloaded. Otherwise it tears down the current model,
    /// which also nulls mActions, and attaches the stored one.
    /// </summary>
    public void replace(CreatureData _cd) {
        if (mModelsPreloaded != null && mModelsPreloaded.ContainsKey(_cd)) {
            unSetUp();
            __setUp(mModelsPreloaded[_cd]);
        }
    }


    /// <summary>
    /// Attaches an already built model: a fresh layer, a victory animation, the Canvas3D anchor and
    /// a TactileController configured with a last argument of 0 rather than 180. It sets no action
    /// list, so Update's tap and automatic animations stay off.
    /// </summary>
    public void __setUp(AnimatorManager _animMgr)
    {
        mLayer = Canvas3D.UnusedLayer();

        //Crear el model animatiu
        mAnimator = _animMgr;
        UIUtils.setLayer(mAnimator.Prefab, mLayer);
        __playVictoryAnimation();

        //Invocar al prefab Canvas3D
        if(GetComponent<Canvas3D>() == null)
        {
            gameObject.AddComponent<Canvas3D>();
        }

        //Anclar el model a l'objecte buit
        GetComponent<Canvas3D>().configure(mGOAnchor);
        GetComponent<Canvas3D>().attachModel(mAnimator.Prefab);

        //Control tacil

        if (mGOArea != null)
        {
            if(mGOArea.GetComponent<TactileController>() == null)
            {
                mGOArea.AddComponent<TactileController>();
            }
			mGOArea.GetComponent<TactileController>().configure(mAnimator.Prefab, true, false, 30, 0);
        }

         __configCreatureCanvas3DExtractFX();

    }


    /// <summary>
    /// Creature setup with three tappable actions. It starts with victory, after which Update falls
    /// back to idle once nothing is playing.
    /// </summary>
    public void setUp(CreatureData _cd) {
        mLayer = Canvas3D.UnusedLayer();

        mActions = new List<string>();
        mActions.Add("ACTION_IDLE");
        mActions.Add("ACTION_FUNNY_IDLE");
        mActions.Add("ACTION_VICTORY");

        //Crear el model animatiu
        mAnimator = CharacterHelper.CreateAnimatorManager(_cd, false, true);
        CharacterHelper.PostCreateAnimator(mAnimator.Prefab, true, null);
        mAnimator.setPositionAndScale (1f);
        CharacterHeightModifier[] _components = mAnimator.Prefab.GetComponentsInChildren<CharacterHeightModifier>();
        foreach (CharacterHeightModifier _c in _components)
        {
            Destroy(_c);
        }
        
        // An earlier ground plane is removed immediately, so two planes never sit under the models
        // at once.
        if (mGroundPlane != null) {
            DestroyImmediate(mGroundPlane);            
        }
        // The plane is a child of the model at its origin, so it moves and rotates with the model.
        mGroundPlane = Instantiate(Resources.Load<GameObject>("Utils/Meshes/Plane")) as GameObject;
        mGroundPlane.transform.SetParent(mAnimator.Prefab.transform, false);
        mGroundPlane.transform.localPosition = Vector3.zero; 

        UIUtils.setLayer(mAnimator.Prefab, mLayer);
        __playVictoryAnimation();

        //Invocar al prefab Canvas3D
        if(GetComponent<Canvas3D>() == null)
        {
            gameObject.AddComponent<Canvas3D>();
        }

        //Anclar el model a l'objecte buit
        GetComponent<Canvas3D>().configure(mGOAnchor);
        GetComponent<Canvas3D>().attachModel(mAnimator.Prefab);



        //Control tacil
        
        if (mGOArea != null)
        {
            if(mGOArea.GetComponent<TactileController>() == null)
            {
                mGOArea.AddComponent<TactileController>();
            }
            mGOArea.GetComponent<TactileController>().configure(mAnimator.Prefab, true, false, 30, 180);
        }


        __configCreatureCanvas3DExtractFX();
    }

    /// <summary>
    /// Avatar setup with two tappable actions. The house name comes from the avatar's current magic
    /// house, or is empty when there is none.
    /// </summary>
    public void setUp(AvatarManager.eGenre _genre, string _headType, string _hairType, Color _skin, Color _hairColor, Color _eyesColor, Color __secondaryColor)
    {
        mLayer = Canvas3D.UnusedLayer();

        mActions = new List<string>();
        mActions.Add("ACTION_IDLE");
        mActions.Add("ACTION_FUNNY_IDLE");

        string _houseName = string.Empty;
        MagicHouseManager.TMagicHouse _mh = MagicHouseManager.Instance.getMagicHouse(AvatarManager.Instance.HouseSku);
        if (_mh != null) {
            _houseName = _mh.Name;
        }

        //Crear el model animatiu
        mAnimator = CharacterHelper.CreateAnimatorManager("Scene/Avatar/Avatar", false, true, string.Empty);
        // Only the female and male values load complements; any other genre leaves the base avatar
        // prefab bare.
        switch (_genre) {
            case AvatarManager.eGenre.E_FEMALE:
                CharacterHelper.LoadAvatarComplements(mAnimator.Prefab, _houseName, "girl", AvatarManager.Instance.Level, _headType, _hairType, true);
                break;
            case AvatarManager.eGenre.E_MALE:
                CharacterHelper.LoadAvatarComplements(mAnimator.Prefab, _houseName, "boy", AvatarManager.Instance.Level, _headType, _hairType, true);
                break;
        }

        mAnimator.setPositionAndScale (1f);
        CharacterHeightModifier[] _components = mAnimator.Prefab.GetComponentsInChildren<CharacterHeightModifier>();
        foreach (CharacterHeightModifier _c in _components)
        {
            Destroy(_c);
        }
        
        UIUtils.setLayer(mAnimator.Prefab, mLayer);
        // Starts the action at the current index rather than victory.
        __playCurrentAnimation ();

        //Invocar al prefab Canvas3D
        if(GetComponent<Canvas3D>() == null)
        {
            gameObject.AddComponent<Canvas3D>();
        }

        //Anclar el model a l'objecte buit
        GetComponent<Canvas3D>().configure(mGOAnchor);
        GetComponent<Canvas3D>().attachModel(mAnimator.Prefab);



        //Control tacil
        
        if (mGOArea != null)
        {
            if(mGOArea.GetComponent<TactileController>() == null)
            {
				mGOArea.AddComponent<TactileController>();
            }
			mGOArea.GetComponent<TactileController>().configure(mAnimator.Prefab, true, false, 30, 180);
        }

        GetComponent<Canvas3D> ().setCameraLocalPosition (new Vector3 (0f, 1.3f, -1.7f));
        GetComponent<Canvas3D> ().setCameraLocalEulerAngles (new Vector3 (12.35f, 0f, 0f));

        __configCreatureCanvas3DExtractFX();
    }

	/// <summary>
	/// Loads the arena under the Anchor and parents the two characters to its "anchor1" and
	/// "anchor2" children, which must exist or .gameObject throws. The arena becomes the rotated
	/// and attached model, and mAnimator stays unset, so Update does nothing here.
	/// </summary>
	public void setUpForBattle(AnimatorManager ch1, AnimatorManager ch2) {
		mLayer = Canvas3D.UnusedLayer();

		mGroundPlane = Instantiate(Resources.Load<GameObject> ("UI/DebugScreens/ScreenActionsPreview Items/arena")) as GameObject;
		mGroundPlane.transform.SetParent(mGOAnchor.transform, false);

		GameObject _anchor1 = mGroundPlane.transform.Find ("anchor1").gameObject;
		GameObject _anchor2 = mGroundPlane.transform.Find ("anchor2").gameObject;

		ch1.Prefab.transform.SetParent (_anchor1.transform, false);
		ch2.Prefab.transform.SetParent (_anchor2.transform, false);

		UIUtils.setLayer(mGroundPlane, mLayer);

		//Invocar al prefab Canvas3D
		if(GetComponent<Canvas3D>() == null)
		{
			gameObject.AddComponent<Canvas3D>();
		}

		//Anclar el model a l'objecte buit
		GetComponent<Canvas3D>().configure(mGOAnchor);
		GetComponent<Canvas3D>().attachModel(mGroundPlane);



		//Control tacil

		if (mGOArea != null)
		{
			if(mGOArea.GetComponent<TactileController>() == null)
			{
				mGOArea.AddComponent<TactileController>();
			}
			mGOArea.GetComponent<TactileController>().configure(mGroundPlane, true, true, 0, 0);
		}

		GetComponent<Canvas3D> ().setCameraLocalPosition (new Vector3 (0f, 1.3f, -1.7f));
		GetComponent<Canvas3D> ().setCameraLocalEulerAngles (new Vector3 (12.35f, 0f, 0f));
        // Overrides the camera position set two lines above; (0, 3, -7.5) is the one that takes
        // effect.
        setCameraLocalPosition(new Vector3(0, 3, -7.5f));
        __configCreatureCanvas3DExtractFX();

    }

    public void changeToGhost() {
        if (mAnimator != null) {
            mAnimator.changeToGhost();
        }
    }

    /// <summary>
    /// Shows an arbitrary given object with a fixed camera (field of view 25), and takes no layer,
    /// model or action list.
    /// </summary>
    public void setUp(GameObject _goParent)
    {
        //Invocar al prefab Canvas3D
        if (GetComponent<Canvas3D>() == null)
        {
            gameObject.AddComponent<Canvas3D>();
        }

        //Anclar el model a l'objecte buit
        GetComponent<Canvas3D>().configure(mGOAnchor);
        GetComponent<Canvas3D>().attachModel(_goParent);

        GetComponent<Canvas3D>().setCameraLocalPosition(new Vector3(0f, 0.5f, -9f));
		GetComponent<Canvas3D>().setCameraLocalEulerAngles(Vector3.zero);
		GetComponent<Canvas3D>().setFieldOfView(25f);
		if (mGOArea != null)
		{
			if(mGOArea.GetComponent<TactileController>() == null)
			{
				mGOArea.AddComponent<TactileController>();
			}
			mGOArea.GetComponent<TactileController>().configure(_goParent, false, false, 0, 0);
		}

        __configCreatureCanvas3DExtractFX();
    }

    /// <summary>
    /// Clears the list, model and ground plane and returns the layer. The tap timers and
    /// mCurrentAction are left as they are.
    /// </summary>
    public void unSetUp()
    {
        if (mActions != null)
        {
            mActions.Clear();
            mActions = null;
        }

        if (mAnimator != null)
        {
            mAnimator.destroy();
            mAnimator = null;
        }

		if (mGroundPlane != null) {
			Destroy (mGroundPlane);
			mGroundPlane = null;
		}

        Canvas3D.UnuseLayer(mLayer);
    }

    /// <summary>
    /// Also removes the Canvas3D and TactileController components that the setups add.
    /// </summary>
    void OnDestroy()
    {

        unSetUp();

        if (GetComponent<Canvas3D>() != null)
        {
            Destroy(GetComponent<Canvas3D>());
        }

        if (mGOArea != null && mGOArea.GetComponent<TactileController>() != null)
        {
            Destroy(mGOArea.GetComponent<TactileController>());
        }
    }
    #endregion

    /// <summary>
    /// Both camera wrappers need the Canvas3D component that the setUp overloads add.
    /// </summary>
    public void setCameraLocalPosition(Vector3 _localPosition) {
        GetComponent<Canvas3D> ().setCameraLocalPosition (_localPosition);
    }

    public void setCameraLocalEulerAngles(Vector3 _localEulerAngles) {
        GetComponent<Canvas3D> ().setCameraLocalEulerAngles (_localEulerAngles);
    }
	
}
