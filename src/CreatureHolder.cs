/*
 * Drives one UI slot that shows a 3D creature with its name, XP bar, cancel button and rune holes,
 * and lets the player tap or drag those runes. Awake finds children by name and builds the rune
 * holes from RuneManager's shapes. setUp then looks the creature up by sku, configures a
 * Canvas3DCreature, fills holes from the creature's rune slots and shows or hides widgets by mode;
 * unSetUp undoes most of this. Update polls input each frame: a quick press and release on a rune
 * reports a tap, while a press whose 0.2 s timer runs out clones the rune and drags the clone with
 * the pointer. mWithStats marks a loaded creature and stops setUp from reloading until unSetUp
 * clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CreatureHolder : MonoBehaviour {
	//=============================================================================	
	// Components
	//=============================================================================

	//-----------------------------------------------
	// AUX
	//-----------------------------------------------
	private bool		mWithStats;
	/// <summary>
	/// Sku given to the last successful setUp; unSetUp keeps it, and resetupRunes and
	/// checkIfAvailable use it to look the creature up again.
	/// </summary>
	private	string		mSku;

	//-----------------------------------------------
	// COMPONENTES
	//-----------------------------------------------
	private GameObject		mGODisk;
	/// <summary>
	/// Added to this GameObject by the first successful setUp and reused after that; preload and
	/// replace rely on it already existing.
	/// </summary>
	private	Canvas3DCreature mCanvas3D;
	/// <summary>
	/// Found in Awake as "CancelAlone" and given a CanvasGroup if it lacks one. Management and
	/// viewer modes destroy it, the other modes wire it to cancel, and __moveBackButton reparents
	/// it so it draws in front.
	/// </summary>
	private GameObject		mGOCancelButton;
	/// <summary>
	/// Parent under which each __setXP call instantiates a new SingleBar.
	/// </summary>
	private GameObject		mGOXPAnchor;
	private GameObject		mGORunes;
	/// <summary>
	/// Rune holder that was under the pointer when the tap timer started; cleared when a tap is
	/// reported or when the timer ends.
	/// </summary>
	private	GameObject		mGOTouching;
	/// <summary>
	/// Clone of the touched rune that follows the pointer while dragging.
	/// </summary>
	private	GameObject		mGOHolding;
	/// <summary>
	/// Rune that was cloned for a drag; it stays hidden until the return movement in mFXs ends.
	/// </summary>
	private	GameObject		mGOOriginal;
	private	GameObject		mGOElement;
	private	GameObject		mGOBase;
	/// <summary>
	/// Advanced every frame in Update whenever it is set.
	/// </summary>
	private	VisualFXManager	mAreaFXs;
	/// <summary>
	/// Its UIImageModifier receives the creature render, and checkIfAvailable switches its state
	/// between normal and disabled.
	/// </summary>
	private	GameObject		mGOAnchorRenderQuad;
	/// <summary>
	/// Prompt found as "TextinfoTeamSelection"; setUp hides it, and unSetUp shows it again in
	/// selection popup mode or when forced.
	/// </summary>
	private	GameObject		mGOSelectCreature;

	private	Vector3			mTmp	= Vector3.one;

	//-----------------------------------------------------------
	// Enums
	//-----------------------------------------------------------
	public enum eMode
	{
		/// <summary>
		/// The mode decides the widgets: the name shows only in the selection popup, an XP bar is
		/// built only in management mode, the cancel button is destroyed in management and viewer
		/// modes, and the viewer is the only mode that never stores a close callback.
		/// </summary>
		E_CHARACTER_SELECTION_POPUP = 0,
		E_CHARACTER_MANAGEMENT_SCREEN,
		E_CHARACTER_VIEWER_SCREEN,
		E_CHARACTER_COMPARE_SCREEN
	}
	/// <summary>
	/// Set only when setUp finds creature data, so until then it is 0, E_CHARACTER_SELECTION_POPUP,
	/// which is the mode unSetUp and Update then act on.
	/// </summary>
	private eMode				mMode;

	//-----------------------------------------------
	// FXs
	//-----------------------------------------------
	private VisualFXManager		mStatsFXs;
	/// <summary>
	/// Non-null only while a dragged rune is moving back. Update advances it and starts no new drag
	/// until it ends, then destroys the clone and sets it back to null.
	/// </summary>
	private	VisualFXManager		mFXs;
	private GameObject			mGOName;
	//-----------------------------------------------
	// XP
	//-----------------------------------------------
	private GameObject			mGOXP;
	private Crono				mCrono;
	/// <summary>
	/// 0.2 s timer that starts when a press lands on a rune; null means no press is being tracked.
	/// </summary>
	private Crono				mTapCrono;
	/// <summary>
	/// Set true by setUp in management and viewer modes. On later calls __setXP collapses the bar
	/// instantly instead of with the animated toggle.
	/// </summary>
	private bool				mInitializedOnce;
	//-----------------------------------------------
	// Callbacks
	//-----------------------------------------------
	private Action<string, bool>	mCallWhenClose;
	//-----------------------------------------------
	// Runes
	//-----------------------------------------------

	public class TRuneHole {
		/// <summary>
		/// Shape sku this hole accepts; setUp and resetupRunes only place a rune slot in a hole
		/// whose shape sku matches the slot's.
		/// </summary>
		private	string		mRuneShapeSku;
		private	GameObject	mHole;
		private GameObject	mGORuneHolder;

		//-----------------------------------------------
		// Runes
		//-----------------------------------------------
		private TRuneHole() {
		}

		/// <summary>
		/// Loads the rune prefab on every construction, parents it under the given child with its
		/// local transform kept (false), takes its "HoleEmpty" child as Hole and configures it for
		/// the shape.
		/// </summary>
		public TRuneHole(string _shapeSku, GameObject _go) {
			mRuneShapeSku = _shapeSku;
			mGORuneHolder = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/CreatureHolderRune"));
			mHole = mGORuneHolder.transform.Find("HoleEmpty").gameObject;
			mGORuneHolder.transform.SetParent(_go.transform, false);
			mGORuneHolder.GetComponent<CreatureHolderRune>().configure(_shapeSku);
		}
	
		public	string RuneShapeSku {
			get {
				return mRuneShapeSku;
			}
		}

		public	GameObject Hole {
			get {
				return mHole;
			}
		}

		public	GameObject RuneHolder {
			get {
				return mGORuneHolder;
			}
		}
	}

	/// <summary>
	/// Built once in Awake, in RuneManager shape order and then child order. setUp and
	/// PlusButtonsVisible read mPlusIcons at the same index, so the two lists have to line up one
	/// to one.
	/// </summary>
	private	List<TRuneHole>	mRuneHoles;
	/// <summary>
	/// Also acts as a switch: when it is non-null the runes are filled, shown and tappable in
	/// Update; when it is null they are hidden.
	/// </summary>
	private Action<string>	mCallWhenRuneTapped;
	/// <summary>
	/// Once true, later setUp calls that pass a tap callback no longer force the rune container
	/// visible, so whatever RunesEnabled last set stays in place.
	/// </summary>
	private	bool			mRunesInitialized;

	//-----------------------------------------------
	// Events
	//-----------------------------------------------
	private Action			mCallbackTouchRunes;

	//-------------------------------------------------------
	// PLUS BUTTONS
	//-------------------------------------------------------
	List<GameObject>		mPlusIcons;

	//-------------------------------------------------------
	// TOUCHABLE RECT
	//-------------------------------------------------------
	private	bool			mUseDifferentTouchArea;
	/// <summary>
	/// A width of 0 turns the custom touch area off even after enableTouchableRect.
	/// </summary>
	private	float			mTouchAreaWidth;

	//-------------------------------------------------------
	// BALL
	//-------------------------------------------------------
	private	bool			mCanTouchRunes = true;

	//-------------------------------------------------------
	// Properties
	//-------------------------------------------------------
	public	bool HasCreature {
		get {
			// True from a setUp that finds creature data until the next unSetUp.
			return mWithStats;
		}
	}

	public bool RunesEnabled {
		set {
			// Does nothing when no tap callback was passed to setUp.
			if(mCallWhenRuneTapped != null && mGORunes != null) {
				mGORunes.GetComponent<CanvasGroup>().alpha = value ? 1.0f : 0.0f;
				mGORunes.GetComponent<CanvasGroup>().interactable = value;
				mGORunes.GetComponent<CanvasGroup>().blocksRaycasts = value;
			}
		}
	}

	public	string Sku {
		get {
			return mSku;
		}
	}

	public List<TRuneHole> RuneHoles {
		get {
			return mRuneHoles;
		}
	}

	public bool BaseVisible {
		set {
			if(mGOBase != null) {
				// The glow effect is started or stopped only when the base has a UIFXAlpha; the
				// CanvasGroup is set in either case.
				if(mGOBase.GetComponent<UIFXAlpha>() != null) {
					if(value) {
						mGOBase.GetComponent<UIFXAlpha>().execute("glow");
					} else {
						mGOBase.GetComponent<UIFXAlpha>().stop("glow");
					}
				}
				
				mGOBase.GetComponent<CanvasGroup>().alpha = value ? 1.0f : 0.0f;
				mGOBase.GetComponent<CanvasGroup>().interactable = value;
				mGOBase.GetComponent<CanvasGroup>().blocksRaycasts = value;
			}
		}
	}

	//--------------------------------
	public bool CanTouchRunes {
		set { mCanTouchRunes = value; }
	}

	public GameObject HoldingRune {
		get {
			return mGOHolding;
		}
	}

	public	bool IsFullyLoaded {
		get {
			// Ready when no creature is loaded, or when the render has loaded. For example, just
			// after setUp with mCanvas3D.Loaded still false this returns false.
			return (mWithStats && mCanvas3D != null && mCanvas3D.Loaded) || !mWithStats;
		}
	}

	public bool PlusButtonsVisible {
		set {

			// A filled hole always hides its plus icon, so the value only affects empty holes. The
			// icon is taken at the same index as the hole.
			if (mPlusIcons != null && mRuneHoles != null) {
				for (int i = 0; i < mRuneHoles.Count;++i) {
					if (!mRuneHoles [i].RuneHolder.GetComponent<CreatureHolderRune> ().Empty) {
						mPlusIcons [i].GetComponent<CanvasGroup> ().alpha = 0.0f;
					} else {
						mPlusIcons [i].GetComponent<CanvasGroup> ().alpha = value ? 1.0f : 0.0f;
					}
				}
			}

		}
	}
	
	//-------------------------------------------------------
	// Methods
	//-------------------------------------------------------
	readonly Color	AREA_COLOR_OFF	= new Color(1.0f/255.0f * 23.0f, 1.0f/255.0f * 158.0f, 1.0f/255.0f * 240.0f, 0.205f);
	/// <summary>
	/// Channels are 0–255 values scaled into Unity's 0–1 range, e.g. 63/255 ≈ 0.247, each with
	/// alpha 0.205.
	/// </summary>
	readonly Color	AREA_COLOR_ON	= new Color(1.0f/255.0f * 63.0f, 1.0f/255.0f * 250.0f, 1.0f/255.0f * 56.0f, 0.205f);
	
	/// <summary>
	/// Only stores the width. It takes effect in the next setUp and its __moveBackButton coroutine,
	/// so call it before setUp.
	/// </summary>
	public	void			enableTouchableRect(float _width) {
		mUseDifferentTouchArea = true;
		mTouchAreaWidth = _width;
	}
	/// <summary>
	/// Starts a 0.2 s movement from the clone's current position back to the original rune, and
	/// only when no such movement is running. Update destroys the clone once the movement stops.
	/// </summary>
	public	void			returnHoldingRune() {
		if(mGOHolding != null) {
			if(mFXs == null) {
				if(mFXs == null) {
					mFXs = new VisualFXManager();
				}
				mFXs.addMovement(mGOHolding, 0.2f, 0.0f, IEaseFunction.eType.E_ACCEL_BREAK, false, false, mGOHolding.transform.position, mGOOriginal.transform.position, false, ICrono.eType.E_FIXED);
			}
		}
	}

	/// <summary>
	/// Removes the clone at once, without the return movement, and leaves mGOOriginal and its
	/// Visible flag as they are.
	/// </summary>
	public	void			destroyHoldingRune() {
		if(mGOHolding != null) {
			DestroyImmediate(mGOHolding);
			mGOHolding = null;
		}
	}
	
	//-------------------------------------------------------
	// EVENT HANDLER
	//-------------------------------------------------------
	public	void			cancel() {
		// Viewer mode never closes here, and nothing happens without a close callback. unSetUp
		// runs before the callback, so the handler already sees the holder empty; the callback's
		// flag is always false from this path.
		if(mMode	== eMode.E_CHARACTER_SELECTION_POPUP || mMode == eMode.E_CHARACTER_MANAGEMENT_SCREEN || mMode == eMode.E_CHARACTER_COMPARE_SCREEN) {
			if(mCallWhenClose != null) {
				unSetUp(false);
				mCallWhenClose(mSku, false);
			}
		}
	}

	//-------------------------------------------------------
	// XP
	//-------------------------------------------------------
	private	void			__setXP(bool _asBar, float _xp, float _maxXP) {

		if(mMode == eMode.E_CHARACTER_MANAGEMENT_SCREEN || mMode == eMode.E_CHARACTER_VIEWER_SCREEN) {
			//-- XP
			if(mGOXPAnchor != null) {
				// Each call creates a new bar; unSetUp destroys the current one.
				mGOXP = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Bars/SingleBar"));
				mGOXP.transform.SetParent(mGOXPAnchor.transform, false);
				mGOXP.GetComponent<SingleBar>().setUp(BarTypes.eType.E_NONE);				

				if(mInitializedOnce && !_asBar) {
					// A toggle with zero duration, so the bar collapses without animation.
					mGOXP.GetComponent<SingleBar>().toggle(0.0f);
				}
			}
			if(mGOXP != null && mGOXP.GetComponent<SingleBar>() != null) {
				// The second argument is the fill fraction: 30 XP of 120 gives 0.25.
				mGOXP.GetComponent<SingleBar>().setValue(_xp, _xp/_maxXP);
			}
			// When the bar is not wanted on the first call, it is toggled with the 0.1s duration
			// instead of the instant toggle above. After setUp marks mInitializedOnce, this no longer
			// happens.
			if(!mInitializedOnce && !_asBar) {
				toggleStats();
			}
		}
	}
	
	//-------------------------------------------------------
	public	void			toggleStats() {
		if(mMode == eMode.E_CHARACTER_MANAGEMENT_SCREEN || mMode == eMode.E_CHARACTER_VIEWER_SCREEN) {
			// Animated toggle length in seconds; __setXP uses it only on the first setup when no
			// bar is wanted.
			float	DURATION = 0.1f;
			
			if(mGOXP != null && mGOXP.GetComponent<SingleBar>() != null) {
				mGOXP.GetComponent<SingleBar>().toggle(DURATION);
			}
		}
	}
	
	//-------------------------------------------------------
	public	void			setUp(eMode _mode, bool _asBar, string _sku, Action<string, bool> _callWhenClose, Action<string> _callWhenRuneTapped, bool _showSpells, CreatureStats.eMode _statsMode, string _prefab) {

		// Runs only when no creature is loaded; an unknown sku leaves all state as it was. The
		// plus icon, prompt, touch-area and coroutine steps below run either way.
		if(!mWithStats) {			
			CreatureData cd = CreatureManager.Instance.get(_sku);					
			if(cd != null) {
				mWithStats = true;
				mMode = _mode;

				mCallWhenRuneTapped = _callWhenRuneTapped;
				
				if(mMode == eMode.E_CHARACTER_MANAGEMENT_SCREEN) {
					mCallWhenClose = _callWhenClose;
				}
				if(mMode == eMode.E_CHARACTER_SELECTION_POPUP) {
					mCallWhenClose = _callWhenClose;
				}
				if(mMode == eMode.E_CHARACTER_COMPARE_SCREEN) {
					mCallWhenClose = _callWhenClose;
				}
				
				mSku = _sku;
				if(mCanvas3D == null) {
					mCanvas3D = gameObject.AddComponent<Canvas3DCreature>();
				}
				// The last argument is passed as 1 on every setup.
				mCanvas3D.configureScene(cd, _prefab, 1);

				if(mGOBase != null) {
					// Moves the base one sibling position earlier on each successful setUp.
					mGOBase.transform.SetSiblingIndex(mGOBase.transform.GetSiblingIndex()-1);			
				}	
				mGOAnchorRenderQuad.GetComponent<UIImageModifier>().AddToImageResources(mCanvas3D.gameObject);
				
				if(mMode == eMode.E_CHARACTER_SELECTION_POPUP || mMode == eMode.E_CHARACTER_VIEWER_SCREEN || mMode == eMode.E_CHARACTER_COMPARE_SCREEN) {	
					if(mGOCancelButton != null) {
						mGOCancelButton.GetComponent<CanvasGroup>().alpha = 1.0f;
					}
				}			
				if(mGOName != null && mGOName.GetComponent<Text>() != null) {
					mGOName.GetComponent<Text>().text = cd.Name;
					// Sets the name text in every mode but makes it visible only in the selection
					// popup.
					mGOName.GetComponent<CanvasGroup>().alpha = mMode == eMode.E_CHARACTER_SELECTION_POPUP ? 1.0f : 0.0f;
				}

				if (mMode == eMode.E_CHARACTER_MANAGEMENT_SCREEN) {
					__setXP(_asBar, cd.XPRelative, cd.MaxXPRelative);
					
					// Set after __setXP, so the first call can still use the animated toggle and
					// later setups collapse the bar at once.
					mInitializedOnce = true;
					//-- Make the cancel button dissapear
					Destroy(mGOCancelButton);
				}else if (mMode == eMode.E_CHARACTER_VIEWER_SCREEN) {
					mInitializedOnce = true;
					
					DestroyImmediate(mGOCancelButton);
				} else {
					// Removing before adding keeps a single cancel listener however often setUp
					// runs.
					mGOCancelButton.GetComponent<Button>().onClick.RemoveListener(cancel);
					mGOCancelButton.GetComponent<Button>().onClick.AddListener(cancel);
				}

				//--------------------------------------------------------
				// Rune vessels are only visible when runes can be tapped
				if(mRuneHoles != null) {
					foreach(TRuneHole trh in mRuneHoles) {
						if(trh != null && trh.RuneHolder != null && trh.RuneHolder.GetComponent<CanvasGroup>() != null) {
							// Holes are fully visible only when a tap callback exists.
							trh.RuneHolder.GetComponent<CanvasGroup>().alpha = mCallWhenRuneTapped != null ? 1.0f : 0.0f;
						}
					}
				}

				//-- PAIN
				if(mCallWhenRuneTapped != null) {
					// Each slot goes into the first empty hole of its shape whose rune sku
					// RuneManager knows. For example, two slots of one shape fill two matching
					// holes in order, and a slot with no empty matching hole is not shown.
					for(int i=0, max = cd.CountRuneSlots; i<max; ++i) {		//-- Going Through the Necesary Runes
						CreatureData.TRuneSlot	rs = cd.getRuneSlotAt(i);	
						if(rs != null) {
							foreach(TRuneHole trh in mRuneHoles) {		//-- Finding an empty spot for a specific rune shape
								if(trh != null && trh.RuneHolder.GetComponent<CreatureHolderRune>() != null && trh.RuneHolder.GetComponent<CreatureHolderRune>().Empty && trh.RuneShapeSku == rs.RuneShapeSku) {

									//-- Each empty spot gets filled
									string			runeSku = rs.RuneSku;
									RuneManager.TRune rn = RuneManager.Instance.getRune(runeSku);
									if(rn != null) {
										addRune(trh.RuneHolder, runeSku);
										break;
									}
								}
							}
						}
					}	


					//-- Runes visible 
					if(!mRunesInitialized) {
						mGORunes.GetComponent<CanvasGroup>().alpha = 1.0f;
						mGORunes.GetComponent<CanvasGroup>().interactable = true;
						mGORunes.GetComponent<CanvasGroup>().blocksRaycasts = true;
						mRunesInitialized = true;
					}

				} else {
					
					// Without a tap callback the rune container is hidden and ignores raycasts.
					mGORunes.GetComponent<CanvasGroup>().alpha = 0.0f;
					mGORunes.GetComponent<CanvasGroup>().interactable = false;
					mGORunes.GetComponent<CanvasGroup>().blocksRaycasts = false;
					mRunesInitialized = true;
				}
			}//--
		}


		//-- PLUSICONS
		if(mPlusIcons == null) {
			// Built once. Icons are children whose lowercased name starts with "plusicon" followed
			// by the shape name, collected in shape order.
			mPlusIcons = new List<GameObject>();	
			for(int i = 0, maxShapeCount = RuneManager.Instance.CountShapes; i<maxShapeCount; ++i) {
				RuneManager.TRuneShape rs = RuneManager.Instance.getShapeAt(i);
				if(rs != null) {
					Transform[]		ts1 = gameObject.GetComponentsInChildren<Transform>();
					foreach(Transform t in ts1) {
						if(t.name.ToLower().StartsWith("plusicon" + rs.Name)) {
							mPlusIcons.Add(t.gameObject);
						}
					}
				}
			}
		}
		if (mPlusIcons != null && mRuneHoles != null) {
			for (int i = 0; i < mRuneHoles.Count;++i) {
				// Every setUp resets each icon from its hole: shown when the hole is empty, hidden
				// when it is filled.
				if (mRuneHoles [i].RuneHolder.GetComponent<CreatureHolderRune> ().Empty) {
					mPlusIcons [i].GetComponent<CanvasGroup> ().alpha = 1.0f;
				}else {
					mPlusIcons [i].GetComponent<CanvasGroup> ().alpha = 0.0f;
				}
			}
		}

		
		//-- TEXT INFO
		if(mGOSelectCreature != null) {
			mGOSelectCreature.GetComponent<CanvasGroup>().alpha = 0.0f;
			// Setting BaseVisible to false also stops the base's glow effect.
			BaseVisible = false;
		}

		if(mCanvas3D != null && mUseDifferentTouchArea && mTouchAreaWidth != 0.0f && mCanvas3D != null) {
			mCanvas3D.enableTouchableRect(mTouchAreaWidth);
		}
		// The coroutine waits for the end of the frame before it moves the touch texture and the
		// cancel button.
		StartCoroutine(__moveBackButton());
	}

	private IEnumerator __moveBackButton() {
		// Waiting until the frame ends lets the creature render create its children before they
		// are searched.
		yield return new WaitForEndOfFrame();
		if(mCanvas3D != null && mUseDifferentTouchArea && mTouchAreaWidth != 0.0f) {
	
			// Walks up to the nearest ancestor that has a UIBase; this becomes the new parent for
			// the touch texture.
			Transform	parent = transform;
			while(parent != null) {
				parent = parent.parent;
				if(parent.GetComponent<UIBase>() != null) {
					break;
				}
			}
			
			
			// If several children are named "BottomPanel", the last one found is used.
			Transform[]	ts2 = parent.GetComponentsInChildren<Transform>();
			GameObject	bottomPanel = null;
			foreach(Transform t in ts2) {
				if(t.name == "BottomPanel") {
					bottomPanel = t.gameObject;
				}
			}
			
			ts2 = mCanvas3D.GetComponentsInChildren<Transform>();
			foreach(Transform t in ts2) {
				if(t.name == "TouchableTexture" && parent != null) {
					
					// Moves the touch texture out to that ancestor and places it at BottomPanel's
					// sibling index, so it comes just before the panel in draw order.
					t.gameObject.transform.SetParent(parent);
					t.gameObject.transform.SetSiblingIndex(bottomPanel.transform.GetSiblingIndex());
				}
			}
		}
		
		if(mGOCancelButton != null) {
			//-- Move cancel button back to the front
			Transform	topParent		= transform;
			while(topParent != null) {
				topParent = topParent.parent;
				if(topParent != null && topParent.GetComponent<UIBase>() != null) {
					break;
				}
			}
			
			
			if(topParent != null && mGOCancelButton != null) {
				mGOCancelButton.transform.SetParent(topParent);
				mGOCancelButton.transform.SetAsLastSibling();
			}
		}
	}
	//-----------------------------------------------------------------
	public void resetupRunes() {
		// Empties every hole and refills them from the creature's current rune slots with the same
		// matching as setUp. Nothing happens without a tap callback or with an unknown sku.
		CreatureData cd = CreatureManager.Instance.get(mSku);	

		if(cd != null && mCallWhenRuneTapped != null) {
			foreach(TRuneHole trh in mRuneHoles) {
				if(trh != null && trh.RuneHolder.GetComponent<CreatureHolderRune>() != null) {
					trh.RuneHolder.GetComponent<CreatureHolderRune>().empty();
				}
			}
			//-- PAIN
			for(int i=0, max = cd.CountRuneSlots; i<max; ++i) {		//-- Going Through the Necesary Runes
				CreatureData.TRuneSlot	rs = cd.getRuneSlotAt(i);	
				if(rs != null) {
					foreach(TRuneHole trh in mRuneHoles) {		//-- Finding an empty spot for a specific rune shape
						if(trh != null && trh.RuneHolder.GetComponent<CreatureHolderRune>() != null && trh.RuneHolder.GetComponent<CreatureHolderRune>().Empty && trh.RuneShapeSku == rs.RuneShapeSku) {						

							//-- Each empty spot gets filled
							string			runeSku = rs.RuneSku;
							RuneManager.TRune rn = RuneManager.Instance.getRune(runeSku);
							if(rn != null) {
								addRune(trh.RuneHolder, runeSku);
								break;
							}
						}
					}
				}
			}	
		}
	}
	//-----------------------------------------------------------------
	public	void			addRune(GameObject _holder, string _runeSku) {
		// Assumes the holder has a CreatureHolderRune component.
		_holder.GetComponent<CreatureHolderRune>().setRune(_runeSku);
	}

	//-----------------------------------------------------------------
	public	void			unSetUp(bool _forceShowSelectText = false) {
		if(mWithStats) {
			//-- Hide the cancel button
			if(mGOCancelButton != null) {
				mGOCancelButton.GetComponent<CanvasGroup>().alpha = 0.0f;
			}

			//-- Destroy the LEVEL
			if(mGOXP != null) {
				// Destroyed at once, so the bar built by the next setUp does not sit next to this
				// one.
				DestroyImmediate(mGOXP);
				mGOXP = null;
			}

			//-- Save state
			mWithStats = false;
		}

		//-- Show the creature select text?
		if(mGOSelectCreature != null) {
			mGOSelectCreature.GetComponent<CanvasGroup>().alpha = (_forceShowSelectText || mMode == eMode.E_CHARACTER_SELECTION_POPUP) ? 1.0f : 0.0f;
		}
		
		// Base and prompt are shown together when forced or in selection popup mode.
		BaseVisible = _forceShowSelectText || mMode == eMode.E_CHARACTER_SELECTION_POPUP;
		

		//-- Empty all rune slots
		if(mRuneHoles != null) {
			foreach(TRuneHole trh in mRuneHoles) {
				if(trh != null && trh.RuneHolder.GetComponent<CreatureHolderRune>() != null) {
					trh.RuneHolder.GetComponent<CreatureHolderRune>().empty();
				}
			}
		}

		if(mGOName != null) {
			mGOName.GetComponent<CanvasGroup>().alpha = 0.0f;
		}

		//-- Deallocate the creature
		if(mCanvas3D != null) {
			// The component stays attached and is reused by the next setUp.
			mCanvas3D.deallocate();
		}
	}



	//-----------------------------------------------
	// PRELOADS
	//-----------------------------------------------
	public	void			preload(string _sku) {
		// Goes through mCanvas3D, which exists only after a setUp has loaded a creature.
		CreatureData		chrdata = CreatureManager.Instance.get(_sku);
		if(chrdata != null) {
			mCanvas3D.preload(chrdata);
		}
	}

	//-----------------------------------------------
	// REPLACE
	//-----------------------------------------------
	public	void			replace(string _sku) {
		// Swaps the shown creature through the render, without changing mSku, mWithStats or the
		// runes.
		CreatureData		chrdata = CreatureManager.Instance.get(_sku);
		if(chrdata != null) {
			mCanvas3D.replace(chrdata);
		}
	}

	//-----------------------------------------------
	// ANIMATION
	//-----------------------------------------------
	public	void			playAnimation(string _animationName) {
		if(mCanvas3D != null) {
			mCanvas3D.playAnimation(_animationName);
		}
	}

	//------------------------------------------------
	// Callbacks
	//------------------------------------------------
	public	void			setCallbackClickOnRunes(Action _callbackTouchRunes) {
		// Called once for a press over an object named "HoleEmpty" or "rune".
		mCallbackTouchRunes = _callbackTouchRunes;
	}

	//-----------------------------------------------
	// Monobehaviour
	//-----------------------------------------------
	void					Awake() {
		// Children are matched by exact name; if a name appears twice, the last one found wins.
		Transform[]		ts = gameObject.GetComponentsInChildren<Transform>();
		
		foreach(Transform t in ts) {      
			if(t.name == "Disk") {
				mGODisk = t.gameObject;
			} else if(t.name == "Name") {
				mGOName = t.gameObject;
			} else if(t.name == "Element") {
				mGOElement = t.gameObject;
			} else if(t.name == "AffordanceTemp") {
				mGOBase = t.gameObject;
			} else if(t.name == "CancelAlone") {
				mGOCancelButton = t.gameObject;
				// Ensures a CanvasGroup so the later alpha writes have something to work on.
				if(mGOCancelButton.GetComponent<CanvasGroup>() == null) {
					mGOCancelButton.AddComponent<CanvasGroup>();
				}
			} else if(t.name == "XP") {
				mGOXPAnchor = t.gameObject;
			} else if(t.name == "Runes") {
				mGORunes = t.gameObject;
			} else if(t.name == "AnchorRenderQuad") {
				mGOAnchorRenderQuad = t.gameObject;
			} else if(t.name == "TextinfoTeamSelection") {
				mGOSelectCreature = t.gameObject;
			} 
		}
		
		
		if(mRuneHoles == null) {
			mRuneHoles = new List<TRuneHole>();
			for(int i = 0, maxShapeCount = RuneManager.Instance.CountShapes; i<maxShapeCount; ++i) {
				RuneManager.TRuneShape rs = RuneManager.Instance.getShapeAt(i);
				if(rs != null) {
					//-- Runes
					Transform[]		ts1 = gameObject.GetComponentsInChildren<Transform>();
					foreach(Transform t in ts1) {
						// Each child whose lowercased name starts with the shape name gets its own
						// hole, so a shape with two such children yields two holes.
						if(t.name.ToLower().StartsWith(rs.Name)) {
							mRuneHoles.Add(new TRuneHole(rs.Sku, t.gameObject));
						}
					}
				}
			}
		}
	}
	
	void					OnDestroy() {
	}

	//-------------------------------------------------------
	// Check the child is part of this.
	//-------------------------------------------------------
	private	bool			isChildOfThis(GameObject _go) {
		if(_go != null) {
			// Walks up the parents until it reaches this GameObject or runs past the root.
			for(Transform t=_go.transform; t != null; t=t.transform.parent) {
				if(t.gameObject == gameObject) {
					return true;
				} 
			}			
		}
		return false;
	}





	//-------------------------------------------------------
	void					Update() {
	
		//-------------------------------------------------------
		if(mCanvas3D != null && mCanvas3D.Base != null && mCanvas3D.Initialized) {	
			// Touch input on the render is turned off only in the selection popup; configure runs
			// every frame once the render is initialized and has a base.
			mCanvas3D.AddTactile = (mMode != eMode.E_CHARACTER_SELECTION_POPUP);

			mCanvas3D.configure();
		}

		//-------------------------------------------------------
		if(mAreaFXs != null) {
			mAreaFXs.update();
		}
		//-------------------------------------------------------
		if(mMode == eMode.E_CHARACTER_MANAGEMENT_SCREEN || mMode == eMode.E_CHARACTER_VIEWER_SCREEN) {	
			if(mStatsFXs != null) {
				mStatsFXs.update();
			}
		}
		
		//-----------------------------------------------
		// RUNES
		//-----------------------------------------------
		if(mCanTouchRunes && mCallWhenRuneTapped != null && mRuneHoles != null) {
			if(mTapCrono == null) {
				if(UIUtils.hasPressed()) {
					foreach(TRuneHole trh in mRuneHoles) {
						if(trh != null && trh.RuneHolder != null && trh.RuneHolder.GetComponent<CreatureHolderRune>() != null && trh.RuneHolder.GetComponent<CreatureHolderRune>().Touching){
							// If several runes report Touching, the last one in the list becomes
							// mGOTouching.
							mTapCrono = new Crono(0.2f);
							mGOTouching = trh.RuneHolder.gameObject;		//-- Sólo para que chequee si sigue habiendo algo cuando suelte
						}
					}
				}   
			} else {
				// A tap counts when the release comes before the timer ends, on the same rune,
				// while it still reports Touching and its sku is a known rune.
				if(UIUtils.hasReleased() && mGOTouching != null && mGOTouching.GetComponent<CreatureHolderRune>() != null && mTapCrono != null && !mTapCrono.Finished) {
					if(mGOTouching != null && mGOTouching.GetComponent<CreatureHolderRune>().Touching) {
						string		runeSku	= mGOTouching.GetComponent<CreatureHolderRune>().Sku;
						RuneManager.TRune	r = RuneManager.Instance.getRune(runeSku);
						if(r != null) {
							mCallWhenRuneTapped(runeSku);
							mTapCrono = null;
							mGOTouching = null;
						}
					}
				}
			}
		}
		
		//-----------------------------------------------
		// EVENTS
		//-----------------------------------------------
		if(mCallbackTouchRunes != null && UIUtils.hasPressed()) {
			// The touched object is checked inside the loop, and the loop stops after the first
			// call, so the callback fires once per press.
			foreach(CreatureHolder.TRuneHole trh in mRuneHoles){
				if(trh != null && trh.RuneHolder != null && trh.RuneHolder.GetComponent<CreatureHolderRune>() != null)
				{
					GameObject touchedGO = UIUtils.getTouchedUIGO();
					if(touchedGO.name == "HoleEmpty" || touchedGO.name == "rune") {
						mCallbackTouchRunes();
						break;
					}
				}	
			}
		}

		//-----------------------------------------------
		// Visual FXs for Runes
		//-----------------------------------------------
		if(mFXs == null) {
			//-- Handle the runes first
			if(mTapCrono != null && mTapCrono.Finished) {
				// Once the timer ends without a reported tap, a still-recorded rune becomes a
				// drag: it is cloned, the clone copies its state and the original is hidden.
				if(mGOTouching != null) {
					mGOHolding = Instantiate(mGOTouching) as GameObject;					
					mGOHolding.GetComponent<CreatureHolderRune>().getCloned(mGOTouching.GetComponent<CreatureHolderRune>());
					// The clone goes under this holder's grandparent, with its local transform
					// kept.
					mGOHolding.transform.SetParent(gameObject.transform.parent.parent, false);
					// The clone ignores input and hides its hole, so only the rune follows the
					// pointer.
					mGOHolding.GetComponent<CreatureHolderRune>().Interactable = false;
					mGOHolding.GetComponent<CreatureHolderRune>().HoleVisible = false;
					mGOTouching.GetComponent<CreatureHolderRune>().Visible = false;
					mGOOriginal = mGOTouching;
				}
				// Timer and touched rune are cleared whether or not a clone was made.
				mTapCrono = null;
				mGOTouching = null;	
			}
			
			if(mGOHolding != null) {
				// Screen-pixel pointer coordinates are written straight into the clone's world
				// position each frame.
				mGOHolding.transform.transform.position = Input.mousePosition;
			}
			
		} else {
			mFXs.update();
			if(!mFXs.Updating) {
				// When the return movement ends, the clone is destroyed and the original rune is
				// shown again.
				mFXs = null;
				DestroyImmediate(mGOHolding);
				mGOOriginal.GetComponent<CreatureHolderRune>().Visible = true;
				mGOOriginal = null;
			}
		}
	}
	

	public void hideBase()
	{
		// Hides every child named "Base"; each one must have a CanvasGroup.
		Transform[] ts = gameObject.GetComponentsInChildren<Transform>();
		
		foreach(Transform t in ts) {      
			if(t.name == "Base") {
				t.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
			} 
		}
	}

	public void hideFlag()
	{
		// Hides every child named "Flag"; each one must have a CanvasGroup.
		Transform[] ts = gameObject.GetComponentsInChildren<Transform>();
		
		foreach(Transform t in ts) {      
			if(t.name == "Flag") {
				t.gameObject.GetComponent<CanvasGroup>().alpha = 0f;
			} 
		}
	}


	public void setAreaEnabled(bool _enabled)
	{
	}

	public void setCameraLocalEulerAngles(Vector3 _localPosition)
	{
	}
	
	public void setCameraLocalPosition(Vector3 _localEulerAngles)
	{
	}

	public	void checkIfAvailable(){
		CreatureData cd = CreatureManager.Instance.get(mSku);	
		// Shows the render as disabled when the creature exists but its base is not obtained, and
		// as normal otherwise; neither happens before mCanvas3D exists.
		if(cd != null && !CreatureManager.Instance.isBaseObtained(mSku) && mCanvas3D != null) {
			mGOAnchorRenderQuad.GetComponent<UIImageModifier>().SetState(UIImageModifier.EImageState.E_IMAGE_DISABLED, false, false);
		} else if (mCanvas3D != null) {
			mGOAnchorRenderQuad.GetComponent<UIImageModifier>().SetState(UIImageModifier.EImageState.E_IMAGE_NORMAL, false, false);
		}
	}
}
