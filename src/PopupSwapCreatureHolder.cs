using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holder for one team slot in the swap popup: shows a creature with its stats, tints it by mode
/// (dead, unswappable, normal) and reports whether a dragged card's area is over it.
/// </summary>
public class PopupSwapCreatureHolder : MonoBehaviour {

	//-----------------------------------------------------
	// Members
	//-----------------------------------------------------
	private bool mWithStats = false;												// Flags if this holder contains a creature
	private VisualFXManager mAreaFXs;
	private VisualFXManager mInfoFXs;
	private GameObject mGOCreatureCanvas = null;
	private GameObject mGOParticles = null;
	private GameObject mGODiskAlone = null;
	private GameObject mGODisk = null;
	private GameObject mGOBase = null;
	private GameObject mGOIconDead = null;
	private GameObject mGOForbiddenIcon = null;
	private GameObject mGOInfo = null;
	private string mInfoTID = string.Empty;										// Text displayed when related to a dead/forbidden creature
	private readonly Color AREA_COLOR_OFF = new Color(0.09f, 0.62f, 0.94f, 0.205f);
	private readonly Color AREA_COLOR_ON = new Color(0.25f, 0.98f, 0.22f, 0.205f);
	private string mSku = null;														// Creature sku
	/// <summary>
	/// Only created and cleared in Update; nothing in this class reads it.
	/// </summary>
	private Crono mCrono = null;													// Crono going to prevent of opening dead info panel if a very quick touch
	private eMode mMode;															// Whichever holder is locked or is dead	

	//-----------------------------------------------------
	// Properties
	//-----------------------------------------------------
	public bool TouchingArea {
		// False when no creature canvas was built in Awake, so a holder without a "Canvas" child
		// never accepts drops.
		get { return (mGOCreatureCanvas != null) && mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().TouchingArea; }
	}
	public bool HasCreature {
		get { return mWithStats; }
	}
	/// <summary>
	/// Gets the sku of the creature set up
	/// </summary>
	public string Sku {
		get { return mSku; }
	}
	public eMode Mode {
		get { return mMode; }
	}
	
	//-----------------------------------------------------
	/// <summary>
	/// Shows the info on creature behavior
	/// </summary>
	public void showInfo() {
		// Stop any running animation
		if (mInfoFXs == null) mInfoFXs = new VisualFXManager();
		else mInfoFXs.clear();

		// Sets alpha fully opaque
		mGOInfo.GetComponent<CanvasGroup>().alpha = 1f;
		// Starts the FADEOUT
		mInfoFXs.addAlpha(mGOInfo, 0.25f, 2f, IEaseFunction.eType.E_LINEAL, false, false, 1f, 0f);

		// Checks time to set the correct Info text
		switch (mMode) {
		// E_NORMAL leaves mInfoTID unchanged, so the previous text (or none) stays.
		case eMode.E_DEAD: mInfoTID = "TID_SWAP_CREATURE_DEAD"; break;
		case eMode.E_UNSWAPPABLE: mInfoTID = "TID_SWAP_CREATURE_SWAPPED"; break;
		}
		// Must run after mInfoTID is set; translate() skips the write while the TID is still
		// empty.
		translate();
	}
	
	//-----------------------------------------------------
	/// <summary>
	/// Sets the creature up
	/// </summary>
	/// <param name="_sku">The creature sku</param>
	public void setUp(string _sku, eMode _mode) {
		// If creature is not displayed in any holder, set the creature up
		mMode = _mode;
		// The mode is stored even when setUp bails out below, so Mode can change while the shown
		// creature stays the same.
		CreatureData cData = CreatureManager.Instance.get(_sku);
		// A second setUp on a filled holder is ignored; callers must unSetUp first to replace the
		// creature, as PopupSwap.__addCreature does.
		if(mWithStats == false && cData != null) {
			mWithStats = true;
			mSku = _sku;

			// Setup statistics
			if (mGOCreatureCanvas != null) {
				mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().setUp(cData);
				mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().setCameraLocalPosition (new Vector3 (0f, 3.68f, -6.62f));
				mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().setCameraLocalEulerAngles(new Vector3(19.84f, 0, 0));
				mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().AreaScale = 0.65f;

			}

			// Show icons
			if (mGOIconDead != null) {
				// Both icons start visible; the mode switch below hides the ones that don't apply,
				// so E_DEAD keeps both and E_UNSWAPPABLE keeps the forbidden icon.
				mGOIconDead.GetComponent<CanvasGroup>().alpha = 1f;
			}
			if (mGOForbiddenIcon != null) {
				mGOForbiddenIcon.GetComponent<CanvasGroup>().alpha = 1f;
			}

			// Depending if dead or locked or a creature, update the graphics
			switch (mMode) {
				case eMode.E_DEAD:
					// Particles looks red
					if (mGOParticles != null) {
						mGOParticles.GetComponent<RawImage>().color = Color.red;
					}
					// Platform gives the alone
					if (mGODiskAlone != null) {
						mGODiskAlone.GetComponent<RawImage>().color = Color.red;
					}
					// Platform gives the alone
					if (mGODisk != null) {
						mGODisk.GetComponent<RawImage>().color = Color.red;
					}
					// Base looks gray
					if (mGOBase != null) {
						// 0.647 is about 165/255, a neutral gray tint.
						mGOBase.GetComponent<RawImage>().color = new Color(0.64705884f, 0.64705884f, 0.64705884f);
					}
					break;

				case eMode.E_NORMAL:
					// Skull icon is hidden
					if (mGOIconDead != null) {
						mGOIconDead.GetComponent<CanvasGroup>().alpha = 0f;
					}
					// Forbidden icon is hidden
					if (mGOForbiddenIcon != null) {
						mGOForbiddenIcon.GetComponent<CanvasGroup>().alpha = 0f;
					}
					break;

				case eMode.E_UNSWAPPABLE:
					// Skull icon is hidden
					if (mGOIconDead != null) {
						mGOIconDead.GetComponent<CanvasGroup>().alpha = 0f;
					}
					break;

			}
		}
	}

	//-----------------------------------------------------
	/// <summary>
	/// Unsets the creature up
	/// </summary>
	public void unSetUp() {
		// If creature is set up, remove it from holder
		if (mWithStats) {
			if (mGOCreatureCanvas != null) {
				// mSku is not cleared here, so Sku keeps the old value after unSetUp until the
				// next setUp.
				mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().unSetUp();
			}
			mWithStats = false;
		}
	}

	//-----------------------------------------------------
	void Awake() {
		// Init elements
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform> ();
		foreach (Transform t in transforms) {
			if (t.name == "ParticlesPH") {																// Particles
				mGOParticles = t.gameObject;
			} else if (t.name == "DiskAlone") {															// Disk without creature
				mGODiskAlone = t.gameObject;
			} else if (t.name == "Disk") {																// Disk with creature
				mGODisk = t.gameObject;
			} else if (t.name == "Base") {																// Base
				mGOBase = t.gameObject;
			} else if (t.name == "IconDead") {															// Skull icon
				mGOIconDead = t.gameObject;
			} else if (t.name == "ForbiddenIcon") {														// Forbidden icon
				mGOForbiddenIcon = t.gameObject;
			} else if (t.name == "Canvas") {														// Creature stats
				// Each holder builds its own CreatureCanvas3D instance and parents it under the
				// "Canvas" child without keeping world position.
				mGOCreatureCanvas = (GameObject)Instantiate (Resources.Load ("UI/Prefabs/Screens & Popups/CreatureCanvas3D"));
				mGOCreatureCanvas.transform.SetParent (t, false);
			} else if (t.name == "Info") {																// Popup info text
				mGOInfo = t.gameObject;
			}
		}

		// Info text must be invisible at start
		mGOInfo.GetComponent<CanvasGroup>().alpha = 0f;
	}

	//-----------------------------------------------------
	void Update() {
		// Update disk for area effect
		if (mAreaFXs != null) mAreaFXs.update();

		// Update icon for info
		if (mInfoFXs != null) mInfoFXs.update();

		// If creature setup, check if following button has pressed/released
		if (mGOCreatureCanvas != null) {
			if (mWithStats) {
				// A press on this holder's area starts a one-second Crono; the release clears it.
				if (UIUtils.hasPressed() && UIUtils.getTouchedUIGO() == mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area) {
					if (mCrono == null) {
						mCrono = new Crono(1f);
					}
				}

				if (UIUtils.hasReleased()) {
					if (mCrono != null) {
						mCrono = null;
					}
				}
			}

			// Check if creature area touches any of the holders
			mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area.GetComponent<RawImage>().color = AREA_COLOR_OFF;
			Vector3 lMousePos = Input.mousePosition;

			if(mGODisk != null) {
				if (Input.GetMouseButton (0)) {
					// While the button is held the disk shows blue, and switches to green only
					// when the pointer ray hits this holder's area.
					mGODisk.GetComponent<RawImage> ().texture = (Texture)Resources.Load ("UI/Assets/UI Art Resources/Creature Base/character-circle-persp-blue");

					// Check if creature is touching any holder 
					UnityEngine.EventSystems.PointerEventData lPointerEventData = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
					lPointerEventData.position = lMousePos;
					System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult> lRaycastResults = new System.Collections.Generic.List<UnityEngine.EventSystems.RaycastResult>();
					UnityEngine.EventSystems.EventSystem.current.RaycastAll(lPointerEventData, lRaycastResults);
					foreach(UnityEngine.EventSystems.RaycastResult lRaycastResult in lRaycastResults) {
						if(lRaycastResult.gameObject == mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area) {
							mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area.GetComponent<RawImage>().color = AREA_COLOR_ON;
							mGODisk.GetComponent<RawImage> ().texture = (Texture)Resources.Load ("UI/Assets/UI Art Resources/Creature Base/character-circle-persp-green");
							// Returns at the first hit so the green state is not overwritten in
							// this frame.
							return;
						}
					}
				} else {
					mGODisk.GetComponent<RawImage> ().texture = (Texture)Resources.Load ("UI/Assets/UI Art Resources/Creature Base/character-circle-persp-white");
				}
			}
		}
	}

	//-----------------------------------------------------
	public void setAreaEnabled(bool _enabled) {
		if (mGOCreatureCanvas != null && mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area != null) {
			// A new manager replaces any running area fade; the old one is dropped rather than
			// cleared.
			mAreaFXs = new VisualFXManager();
			// Fades the area alpha to 1 or 0 over 0.5 s with no delay.
			mAreaFXs.addAlpha(mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area, 0.5f, 0f, IEaseFunction.eType.E_LINEAL, false, false, _enabled ? 1f : 0f, ICrono.eType.E_FIXED);
		}
	}

	//-----------------------------------------------------
	public void translate() {
		// Translate TR(TID_SWAP_CREATURE_DEAD)(Creature dead, you can not swap it).
		// Translate TR(TID_SWAP_CREATURE_SWAPPED)(Forbidden! you can not add a creature several times to the swap team)
		if (mGOInfo != null && mInfoTID.Length > 0) {
			mGOInfo.GetComponentInChildren<Text>().text = TranslationsManager.Instance.get(mInfoTID);
		}
	}

	//-----------------------------------------------------
	public enum eMode {
		E_DEAD = 0,
		E_UNSWAPPABLE = 1,
		E_NORMAL = 2
	}
}
