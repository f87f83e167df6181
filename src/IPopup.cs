//----------------------------------------------
// Popup Base Class
//----------------------------------------------
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

//################################################################################

public abstract class IPopup : UIBase {
	//
	// Tabs
	//
	private Dictionary<string, TTab>	mTabs = null;

	//
	// Navigation
	//
	protected GameObject 	mGOCloseNavBar;
	/// <summary>
	/// Holds the bar that loadNavBars creates. It stays null when NavBar is null or empty, and
	/// __setTitleTID then does nothing.
	/// </summary>
	protected GameObject 	mGONavBar;

	//
	// Can Close
	// 
	private bool 	mCanClose = true;
	/// <summary>
	/// The base version only reads and writes the private flag, which starts as true. It is virtual
	/// so a subclass can put its own rule in its place.
	/// </summary>
	public virtual bool CanClose {
		get { return mCanClose; }
		set { mCanClose = value; }
	}
	/// <summary>
	/// Names a prefab under UI/Prefabs/Navigation/NavigationBars/. Null or an empty string means
	/// loadNavBars creates no bar.
	/// </summary>
	public abstract string 		NavBar { get; }
	/// <summary>
	/// Passed to the bar's setRightNavigationItems along with false when the bar is created.
	/// </summary>
	public abstract INavBar.eItem[] NavBarComponents { get; }

	//--------------------------------------------
	//	UIBase
	//--------------------------------------------
	public abstract override System.Action 		BackCallback { get; }
	public abstract override bool 				IsFullyLoaded { get; }
	public abstract override ManagerBack.eBackSecondaryAction BackSecondaryAction { get; }
	public abstract override void 	configure(string _params = "");
	/// <summary>
	/// Forwards the UIBase per-frame hook to the subclass's update. Tabs are driven separately
	/// through updateTabs.
	/// </summary>
	public override void 			updateBase() {
		update();
	}
	public abstract void 			forceClose();
	public abstract void 			update();

	//--------------------------------------------
	//	public methods
	//--------------------------------------------
	public virtual void 			setAction(string _text) {}
	public virtual void 			setTitle(string _title) {}
	/// <summary>
	/// Reads NavBar once, then instantiates that prefab and sets its right-hand items before
	/// __addNavBar places it. It must run before __setTitleTID, or the title call finds no bar.
	/// </summary>
	public void 	loadNavBars() {
		string navBar = NavBar;
		if (navBar != null && navBar != string.Empty) {
			mGONavBar = (GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/Navigation/NavigationBars/" + navBar));
			mGONavBar.GetComponent<INavBar>().setRightNavigationItems(NavBarComponents, false);
			__addNavBar(mGONavBar);
		}
	}
	/// <summary>
	/// Tries three homes in order, and the first match wins. The first is the first Transform named
	/// TitleAnchor anywhere under this object. The second is the parent of the first IBackButton
	/// that has a parent. The last is the popup root. Passing null does nothing.
	/// </summary>
	private void 	__addNavBar(GameObject _navBar) {
		if (_navBar != null) {
			Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();
			foreach (Transform item in allChildren) {
				if (item.name == "TitleAnchor") {
					// Passing false keeps the bar's local values relative to the new parent
					// instead of preserving its world position.
					_navBar.transform.SetParent (item.transform, false);
					// The anchor's own index among its siblings is reused as the bar's index among
					// the anchor's children.
					_navBar.transform.SetSiblingIndex (item.transform.GetSiblingIndex ());
					_navBar.transform.localPosition = Vector3.zero;
					return;
				}
			}

			IBackButton[] allBackButtons = GetComponentsInChildren<IBackButton>();
			foreach (IBackButton item in allBackButtons) {
				if (item != null && item.transform.parent != null) {
					_navBar.transform.SetParent (item.transform.parent, false);
					_navBar.transform.SetSiblingIndex (item.transform.GetSiblingIndex ());
					return;
				}
			}

			_navBar.transform.SetParent (gameObject.transform, false);
		}
	}
	/// <summary>
	/// Silently does nothing when there is no bar or the bar has no INavBar component.
	/// </summary>
	protected void 	__setTitleTID(string _tid) {
		if (mGONavBar != null && mGONavBar.GetComponent<INavBar>() != null) {
			mGONavBar.GetComponent<INavBar>().setTitleTID(_tid);
		}
	}

	//------------------------------------------------------------------------
	//	Tabs
	//------------------------------------------------------------------------
	public GameObject 	addTab(string _placement, string _name, string _path, string _params = "", bool _debug = false) {
		// The area comes from two marker children named after the placement. For "Main", these are
		// MainTopLeft and MainBottomRight. The grid is attached to the TopLeft marker's parent.
		// Returns the new tab, or null when a marker is missing, the key already exists, or the
		// prefab is not found.
		Transform[] allChildren = gameObject.GetComponentsInChildren<Transform>();
		GameObject topLeft = null;
		GameObject bottomRight = null;
		GameObject parent = null;
		foreach (Transform item in allChildren) {
			if (item.name == _placement + "TopLeft") {
				topLeft = item.gameObject;
				// The later size calculation subtracts the two markers' localPosition values. The
				// area it gives is meaningful only when both markers share this parent.
				parent = item.transform.parent.gameObject;
			}
			else if (item.name == _placement + "BottomRight") {
				bottomRight = item.gameObject;
			}

			// Stops at the first moment both markers are known. Any later duplicates of either
			// name are ignored.
			if (topLeft != null && bottomRight != null && parent != null) {
				break;
			}
		}

		// Add Tab
		if (topLeft != null && bottomRight != null && parent != null) {
			// Create Dictionary
			if (mTabs == null) {
				// Created lazily, so popups that never add a tab never allocate the dictionary.
				mTabs = new Dictionary<string, TTab>();
			}

			//
			string key = "__Placement:" + _placement + "__Tab__:" + _name;
			// The key looks like "__Placement:Main__Tab__:Info". Adding the same name twice to a
			// placement returns null and leaves the current tab shown.
			if (!mTabs.ContainsKey(key)) {
				// _path is appended directly, so "Info" loads UI/Tabs/TabInfo.
				GameObject tab = (GameObject)Resources.Load("UI/Tabs/Tab" + _path);
				if (tab != null) {
					// The size worked out next is the distance between the markers. TopLeft at
					// (-200,150) and BottomRight at (200,-150) give a size of (400,300).
					tab = Object.Instantiate(tab);

					// Calc size
					Vector2 size = new Vector2(bottomRight.transform.localPosition.x - topLeft.transform.localPosition.x, topLeft.transform.localPosition.y - bottomRight.transform.localPosition.y);

					// Create Grid
					GameObject grid = new GameObject();
					// Adding a UI component turns the new object's Transform into a RectTransform.
					// That is what lets the next lines fetch RectTransform.
					grid.AddComponent<ScrollRect>();
					// This CanvasGroup is what TTab.hide and TTab.show switch on and off.
					grid.AddComponent<CanvasGroup>();
					grid.AddComponent<CanvasRenderer>();
					grid.GetComponent<RectTransform>().sizeDelta = size;
					grid.AddComponent<Image>();
					// The image is nearly transparent at 4/255 alpha. It still gives the scroll
					// area a graphic that receives pointer raycasts across its whole size.
					grid.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 4f / 255f);
					grid.transform.SetParent(parent.transform, false);
					// The scrollbars below are offset from this same base, so they stay lined up
					// with the grid.
					grid.transform.localPosition = parent.transform.localPosition;
					// Both axes start off. Each is switched on only if the tab component asks for
					// it.
					grid.GetComponent<ScrollRect>().horizontal = false;
					grid.GetComponent<ScrollRect>().vertical = false;

					// VERTICAL SCROLLING
					GameObject vScroll = null;
					// The tab prefab must carry an ITab component, because this check and the
					// configuration below read it.
					if (tab.GetComponent<ITab>().VerticalScroll) {
						// Add Scrollbar on rigth
						vScroll = (GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/Form/ScrollbarVertical"));
						vScroll.transform.SetParent(parent.transform);
						// The x offset is half the width minus the bar's thickness, read before
						// the bar is resized. A width of 400 and a thickness of 20 put the bar at
						// x=180, just inside the right edge.
						vScroll.transform.localPosition = parent.transform.localPosition + new Vector3(size.x * 0.5f - vScroll.GetComponent<RectTransform>().sizeDelta.y, 0, 0);
						grid.GetComponent<ScrollRect>().verticalScrollbar = vScroll.GetComponent<Scrollbar>();

						// Size
						vScroll.GetComponent<RectTransform>().sizeDelta = new Vector2(size.y, vScroll.GetComponent<RectTransform>().sizeDelta.y);
						// SetParent without false keeps the world transform, which can change the
						// bar's scale, so the scale is reset here.
						vScroll.transform.localScale = Vector3.one;
						grid.GetComponent<ScrollRect>().vertical = true;
					}

					// HORIZONTAL SCROLLING
					GameObject hScroll = null;
					if (tab.GetComponent<ITab>().HorizontalScroll) {
						// Add Scrollbar on bottom
						hScroll = (GameObject)Object.Instantiate(Resources.Load("UI/Prefabs/Form/ScrollbarHorizontal"));
						hScroll.transform.SetParent(parent.transform);
						// The y offset is minus half the height plus the thickness. A height of
						// 300 and a thickness of 20 put the bar at y=-130, just inside the bottom
						// edge.
						hScroll.transform.localPosition = parent.transform.localPosition + new Vector3(0, -size.y * 0.5f + hScroll.GetComponent<RectTransform>().sizeDelta.y, 0);
						grid.GetComponent<ScrollRect>().horizontalScrollbar = hScroll.GetComponent<Scrollbar>();

						// Size
						hScroll.GetComponent<RectTransform>().sizeDelta = new Vector2(size.x, hScroll.GetComponent<RectTransform>().sizeDelta.y);
						hScroll.transform.localScale = Vector3.one;
						grid.GetComponent<ScrollRect>().horizontal = true;
					}

					// Add & Reset tab
					tab.transform.SetParent(grid.transform, false);
					// Puts the tab's origin at the grid's top edge, y = size.y/2. A new
					// RectTransform has a centred pivot.
					tab.GetComponent<RectTransform>().localPosition = new Vector3(0, size.y * 0.5f, 0);
					// Making the tab the ScrollRect content is what lets drags move it.
					grid.GetComponent<ScrollRect>().content = tab.GetComponent<RectTransform>();

					// Configure Tab
					tab.GetComponent<ITab>().Parent = GetComponent<IPopup>();
					// Parent is set before configure so that configure can reach the popup.
					// Translation runs only after configure.
					tab.GetComponent<ITab>().configure(_params);
					tab.GetComponent<ITab>().translate();

					// Configure Common Replacements
					if(tab.GetComponent<CommonReplacements>() != null) {
						// An optional CommonReplacements component gets the same
						// configure-then-translate order.
						tab.GetComponent<CommonReplacements>().configure();
						tab.GetComponent<CommonReplacements>().translate();
					}

					// Save
					mTabs.Add(key, new TTab(grid, tab, vScroll, hScroll));
					
					// Close all tabs and show this one
					__hideTabs(_placement);
					// Shows index 0 of the placement rather than the new tab. Adding a second tab
					// therefore leaves the first one visible; use showTab by name to switch.
					showTab(_placement, 0);

					return tab;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Updates every stored tab, hidden ones included. Their scrollbar fades and ITab.update keep
	/// running while hidden.
	/// </summary>
	public override void 	updateTabs() {
		if (mTabs != null) {
			foreach(KeyValuePair<string, TTab> item in mTabs) {
				item.Value.update();
			}
		}
	}

	/// <summary>
	/// Matches the placement as a key prefix. "Main" therefore also hides tabs stored under
	/// "MainSide".
	/// </summary>
	private void 	__hideTabs(string _placement) {
		if (mTabs != null) {
			foreach(KeyValuePair<string, TTab> item in mTabs) {
				if (item.Key.IndexOf("__Placement:" + _placement) == 0) {
					item.Value.hide();
				}
			}
		}
	}
	/// <summary>
	/// _pos counts only entries matching the placement, in dictionary enumeration order. An index
	/// out of range leaves every tab in the placement hidden.
	/// </summary>
	public void 	showTab(string _placement, int _pos) {
		// Close all tabs and show this one
		__hideTabs(_placement);

		if (mTabs != null) {
			int cont = 0;
			foreach(KeyValuePair<string, TTab> item in mTabs) {
				if (item.Key.IndexOf("__Placement:" + _placement) == 0) {
					if (cont == _pos) {
						item.Value.show();
						break;
					}
					cont ++;
				}
			}
		}
	}
	/// <summary>
	/// This is also a prefix match, so the name "Info" would match a tab named "Info2" if that
	/// comes first. An unknown name leaves the placement with nothing shown.
	/// </summary>
	public void 	showTab(string _placement, string _name) {
		// Close all tabs and show this one
		__hideTabs(_placement);

		if (mTabs != null) {
			foreach(KeyValuePair<string, TTab> item in mTabs) {
				if (item.Key.IndexOf("__Placement:" + _placement + "__Tab__:" + _name) == 0) {
					item.Value.show();
					break;
				}
			}
		}
	}

	//------------------------------------------------------------------------
	// Classes
	//------------------------------------------------------------------------
	public class TTab {
		/// <summary>
		/// Each fade manager exists only when its matching scrollbar was created.
		/// </summary>
		private VisualFXManager mVFXs = null;
		private VisualFXManager mHFXs = null;
		private GameObject 	mBox = null;
		private GameObject 	mTab = null;
		private GameObject 	mVerticalScroll = null;
		private GameObject 	mHorizontalScroll = null;

		/// <summary>
		/// Scrollbars start invisible and appear only once update detects scrolling.
		/// </summary>
		public TTab(GameObject _box, GameObject _tab, GameObject _verticalScroll, GameObject _horizontalScroll) {
			mBox = _box;
			mTab = _tab;
			mVerticalScroll = _verticalScroll;
			mHorizontalScroll = _horizontalScroll;

			if (_horizontalScroll != null) {
				mHFXs = new VisualFXManager();
			}

			if (_verticalScroll != null) {
				mVFXs = new VisualFXManager();
			}

			__hideScrollBars();
		}

		/// <summary>
		/// Changes only alpha, and only on bars that carry a CanvasGroup.
		/// </summary>
		private void 	__hideScrollBars() {
			if (mHorizontalScroll != null && mHorizontalScroll.GetComponent<CanvasGroup>() != null) {
				mHorizontalScroll.GetComponent<CanvasGroup>().alpha = 0.0f;
			}
			if (mVerticalScroll != null && mVerticalScroll.GetComponent<CanvasGroup>() != null) {
				mVerticalScroll.GetComponent<CanvasGroup>().alpha = 0.0f;
			}
		}

		/// <summary>
		/// While the ScrollRect's speed on an axis exceeds 0.1, that axis's bar is opaque. Once the
		/// speed falls, a linear alpha effect is queued on it.
		/// </summary>
		public void 	update() {
			//------------------------------------------------------------
			// Vertical Scroll
			//------------------------------------------------------------
			if (mVerticalScroll != null) {
				if (mBox.GetComponent<ScrollRect>() != null) {
					// Scrolling
					if (Mathf.Abs(mBox.GetComponent<ScrollRect>().velocity.y) > 0.1f) {
						// This path requires the scrollbar prefab to carry a CanvasGroup.
						mVerticalScroll.GetComponent<CanvasGroup>().alpha = 1.0f;
						// Dropping any running fade keeps the bar fully visible while content
						// moves.
						mVFXs.clear();
					}
					// No Scrolling
					else if (!mVFXs.Updating && !mVFXs.hasFXs()) {
						// The Updating and hasFXs checks stop a new fade being queued every still
						// frame.
						mVFXs.addAlpha(mVerticalScroll, 0.2f, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, 1.0f, 0.0f, ICrono.eType.E_FIXED);
					}
				}

				// VFXs
				if (mVFXs != null) {
					mVFXs.update();
				}
			}

			//------------------------------------------------------------
			// Horizontal Scroll
			//------------------------------------------------------------
			if (mHorizontalScroll != null) {
				if (mBox.GetComponent<ScrollRect>() != null) {
					// Scrolling
					if (Mathf.Abs(mBox.GetComponent<ScrollRect>().velocity.x) > 0.1f) {
						mHorizontalScroll.GetComponent<CanvasGroup>().alpha = 1.0f;
						mHFXs.clear();
					}
					// No Scrolling
					else if (!mHFXs.Updating && !mHFXs.hasFXs()) {
						mHFXs.addAlpha(mHorizontalScroll, 0.2f, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, 1.0f, 0.0f, ICrono.eType.E_FIXED);
					}
				}

				// VFXs
				if (mHFXs != null) {
					mHFXs.update();
				}
			}

			//------------------------------------------------------------
			// Tab
			//------------------------------------------------------------
			if (mTab != null && mTab.GetComponent<ITab>() != null) {
				mTab.GetComponent<ITab>().update();
			}
		}

		/// <summary>
		/// Turning off raycasts and interaction stops a hidden tab from taking input meant for the
		/// visible tab in the same area.
		/// </summary>
		public void 	hide() {
			mBox.GetComponent<CanvasGroup>().alpha = 0.0f;
			mBox.GetComponent<CanvasGroup>().interactable = false;
			mBox.GetComponent<CanvasGroup>().blocksRaycasts = false;
			__hideScrollBars();
		}

		/// <summary>
		/// Scrollbars are hidden even when showing. They come back only through update.
		/// </summary>
		public void 	show() {
			mBox.GetComponent<CanvasGroup>().alpha = 1.0f;
			mBox.GetComponent<CanvasGroup>().interactable = true;
			mBox.GetComponent<CanvasGroup>().blocksRaycasts = true;
			__hideScrollBars();
		}
	}
}
