/*
 * Keeps at most one tooltip per owner object in a lazily created singleton. add builds a
 * TTooltipInfo, which loads a prefab for the tooltip type, places an instance on the tooltip UI
 * layer and positions it beside an anchor; add also puts a TooltipDestroyer on the owner. Later
 * add calls for the same owner only reconfigure the entry. update must be called regularly. On a
 * press, when no tooltip is showing, it starts the tooltip of each owner that contains the touched
 * UI object. It then moves tooltips after their anchors and drops entries whose anchor is gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class TooltipManager {
	
	public enum eAnchorType {
		E_TOP,
		E_LEFT,
		E_RIGHT,
		E_TOP_RIGHT,
		E_TOP_LEFT,
		E_CENTER
	}

	public enum eOffsetType {
		E_LIST,
		E_NONE
	}

	public enum eTooltipType {
		E_TITLE_AND_TEXT,
		E_SHORT_DESC,
		E_TITLE_AND_TEXT_AND_ICONS
	}
	
	/// <summary>
	/// Wraps one tooltip instance and its anchor. If the prefab is missing or lacks ITooltip,
	/// mGOTooltip stays null, most methods do nothing and Finished reports true.
	/// </summary>
	class TTooltipInfo {
		private eAnchorType mAnchorType;
		private GameObject mGOTooltip;
		private GameObject mGOParent;
		private Vector3 mLastParentPosition;
		private Vector3 mOffsetMultiplier;
		/// <summary>
		/// Scratch vector that __updatePosition reuses for the offset.
		/// </summary>
		private Vector3 mTemp;

		private TTooltipInfo() {
		}
	
		public TTooltipInfo( eAnchorType _anchorType, eTooltipType _tooltipType, GameObject _parent, Vector3 _offsetMultiplier ) {
			this.mAnchorType = _anchorType;

			this.mGOParent = _parent;
			this.mLastParentPosition = _parent.transform.position;
			this.mOffsetMultiplier = _offsetMultiplier;
			this.mTemp = new Vector3( 0.0f, 0.0f, 0.0f );
			GameObject prefab = null;
			switch ( _tooltipType ) {
			case eTooltipType.E_TITLE_AND_TEXT:
				prefab = ( GameObject ) Resources.Load( "UI/Prefabs/Tooltips/TitleTextTooltip" );
				break;
			case eTooltipType.E_SHORT_DESC:
				prefab = ( GameObject ) Resources.Load( "UI/Prefabs/Tooltips/ShortDescTooltip" );
				break;
			case eTooltipType.E_TITLE_AND_TEXT_AND_ICONS:
				prefab = ( GameObject ) Resources.Load( "UI/Prefabs/Tooltips/TitleTextIconsTooltip" );
				break;
			}

			if ( prefab != null && prefab.GetComponent<ITooltip>() != null ) {
                this.mGOTooltip = GameObject.Instantiate(prefab) as GameObject;
				UIManager.Instance.addElementToLayer( this.mGOTooltip, UIManager.eUILayer.E_TOOLTIP_UI, false );
			}
			// Forced because mLastParentPosition was just set to the anchor's position, so an
			// unforced call would not place the new tooltip.
			this.update( true );
		}
		
		public bool Finished {
			get { return this.mGOTooltip == null || this.mGOTooltip.GetComponent<ITooltip>().Finished; }
		}
	
		public GameObject Tooltip {
			get { return this.mGOTooltip; }
		}
	
		/// <summary>
		/// The offset starts as the anchor's scaled size times mOffsetMultiplier. The anchor type
		/// then pushes the tooltip out by half the anchor's size plus half its own, so their edges
		/// meet. Example: an anchor 200 wide at scale 1, a tooltip 100 wide, E_RIGHT and a zero
		/// multiplier give x + 150. Callers check that mGOTooltip exists first.
		/// </summary>
		private void __updatePosition() {
			this.mTemp.x = this.mGOParent.GetComponent<RectTransform>().sizeDelta.x * this.mGOParent.transform.localScale.x * this.mOffsetMultiplier.x;
			this.mTemp.y = this.mGOParent.GetComponent<RectTransform>().sizeDelta.y * this.mGOParent.transform.localScale.y * this.mOffsetMultiplier.y;
			this.mTemp.z = 0.0f;
			switch ( this.mAnchorType ) {
			case eAnchorType.E_TOP:
				this.mTemp.y += this.mGOParent.GetComponent<RectTransform>().sizeDelta.y * this.mGOParent.transform.localScale.y * 0.5f;
				this.mTemp.y += this.mGOTooltip.GetComponent<RectTransform>().sizeDelta.y * this.mGOTooltip.transform.localScale.y * 0.5f;
				break;
			case eAnchorType.E_LEFT:
				this.mTemp.x -= this.mGOParent.GetComponent<RectTransform>().sizeDelta.x * this.mGOParent.transform.localScale.x * 0.5f;
				this.mTemp.x -= this.mGOTooltip.GetComponent<RectTransform>().sizeDelta.x * this.mGOTooltip.transform.localScale.x * 0.5f;
				break;
			case eAnchorType.E_RIGHT:
				this.mTemp.x += this.mGOParent.GetComponent<RectTransform>().sizeDelta.x * this.mGOParent.transform.localScale.x * 0.5f;
				this.mTemp.x += this.mGOTooltip.GetComponent<RectTransform>().sizeDelta.x * this.mGOTooltip.transform.localScale.x * 0.5f;
				break;
			case eAnchorType.E_TOP_RIGHT:
				this.mTemp.x += this.mGOParent.GetComponent<RectTransform>().sizeDelta.x * this.mGOParent.transform.localScale.x * 0.5f;
				this.mTemp.x += this.mGOTooltip.GetComponent<RectTransform>().sizeDelta.x * this.mGOTooltip.transform.localScale.x * 0.5f;
				this.mTemp.y += this.mGOParent.GetComponent<RectTransform>().sizeDelta.y * this.mGOParent.transform.localScale.y * 0.5f;
				this.mTemp.y += this.mGOTooltip.GetComponent<RectTransform>().sizeDelta.y * this.mGOTooltip.transform.localScale.y * 0.5f;
				break;
			case eAnchorType.E_TOP_LEFT:
				this.mTemp.x -= this.mGOParent.GetComponent<RectTransform>().sizeDelta.x * this.mGOParent.transform.localScale.x * 0.5f;
				this.mTemp.x -= this.mGOTooltip.GetComponent<RectTransform>().sizeDelta.x * this.mGOTooltip.transform.localScale.x * 0.5f;
				this.mTemp.y += this.mGOParent.GetComponent<RectTransform>().sizeDelta.y * this.mGOParent.transform.localScale.y * 0.5f;
				this.mTemp.y += this.mGOTooltip.GetComponent<RectTransform>().sizeDelta.y * this.mGOTooltip.transform.localScale.y * 0.5f;
				break;
			case eAnchorType.E_CENTER:
				break;
			}

            this.mGOTooltip.transform.position = this.mGOParent.transform.position + this.mTemp;
            this.mLastParentPosition = this.mGOParent.transform.position;

		}
	
		/// <summary>
		/// Returns false only once the anchor is destroyed, which tells the manager to drop the
		/// entry. It repositions only when the anchor has moved or when forced.
		/// </summary>
		public bool update( bool _force = false ) {
			if ( this.mGOParent != null ) {
				if ( this.mGOTooltip != null && ( this.mGOParent.transform.position != this.mLastParentPosition || _force ) ) {
					this.__updatePosition();
				}
			} else if ( this.mGOParent == null ) {
				return false;
			}
			return true;
		}
	
		public void configure( params string[] _parameters ) {
			if ( this.mGOTooltip != null ) {
				this.mGOTooltip.GetComponent<ITooltip>().configure( _parameters );
				
				// Translating after configure localizes the newly set parameters.
				this.translate();
			}
		}

		public void setIcons( List< string > _icons ) {
			if ( this.mGOTooltip != null ) {
				this.mGOTooltip.GetComponent<ITooltip>().setIcons( _icons );
			}
		}
		
		public void translate() {
			if ( this.mGOTooltip != null ) {
				this.mGOTooltip.GetComponent<ITooltip>().translate();
			}
		}
	
		public void start() {
			if ( this.mGOTooltip != null ) {
				this.__updatePosition();
                this.mGOTooltip.GetComponent<ITooltip>().start();
			}
		}
	
		public void destroy() {
			if ( this.mGOTooltip != null && this.mGOTooltip.GetComponent<ITooltip>() != null ) {
				// Taken off its UI layer before being destroyed.
				UIManager.Instance.removeElementFromLayer( this.mGOTooltip );
				GameObject.Destroy( this.mGOTooltip );
			}
		}
	}
	
	static private TooltipManager sInstance;
	
	/// <summary>
	/// Keys are the owner objects; created on the first add.
	/// </summary>
	private Dictionary< GameObject, TTooltipInfo > mTooltips;
    /// <summary>
    /// Owner whose tooltip was last started; while that tooltip is unfinished, update starts no
    /// others.
    /// </summary>
    private GameObject mLastTouched;
	
	private TooltipManager() {
	}
	
	private bool __TooltipOpen {
		get {
			if ( this.mTooltips == null ) {
				return false;
			}
			if ( this.mLastTouched == null ) {
				return false;
			}
			if ( !this.mTooltips.ContainsKey( mLastTouched ) ) {
				return false;
			}
			if ( this.mTooltips[ mLastTouched ] == null ) {
				return false;
			}
			if ( this.mTooltips[ mLastTouched ].Finished ) {
				return false;
			}
			return true;
		}
	}
	
	static public TooltipManager Instance {
		get {
			if ( sInstance == null ) {
				sInstance = new TooltipManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// A missing anchor falls back to the owner. An existing entry keeps its first anchor, type and
	/// offset; only its parameters change.
	/// </summary>
	public void add( GameObject _object, GameObject _anchor, eAnchorType _anchorType, eTooltipType _tooltipType, Vector3 __offsetMultiplier, params string[] _parameters ) {
		if ( this.mTooltips == null ) {
			this.mTooltips = new Dictionary< GameObject, TTooltipInfo >();
		}
		if ( _anchor == null ) {
			_anchor = _object;
		}
		if ( !this.mTooltips.ContainsKey( _object ) ) {
			this.mTooltips.Add( _object, new TTooltipInfo( _anchorType, _tooltipType, _anchor, __offsetMultiplier ) );
            _object.AddComponent<TooltipDestroyer>();
		}
		this.mTooltips[ _object ].configure( _parameters );
	}

	/// <summary>
	/// E_LIST moves the tooltip by half the anchor's scaled width in +x and half its height in -y;
	/// E_NONE adds no offset.
	/// </summary>
	public void add( GameObject _object, GameObject _anchor, eAnchorType _anchorType, eTooltipType _tooltipType, eOffsetType _offsetType, List< string > _icons, params string[] _parameters ) {
		#region Preconditions
		if ( _anchor == null ) {
			_anchor = _object;
		}
		#endregion
		switch ( _offsetType ) {
		case eOffsetType.E_NONE:
			this.add( _object, _anchor, _anchorType, _tooltipType, Vector3.zero, _icons, _parameters );
			break;

		case eOffsetType.E_LIST:
			this.add( _object, _anchor, _anchorType, _tooltipType, new Vector3( 0.5f, -0.5f, 0.0f ), _icons, _parameters );
			break;
		}

	}

	public void add( GameObject _object, GameObject _anchor, eAnchorType _anchorType, eTooltipType _tooltipType, Vector3 __offsetMultiplier, List< string > _icons, params string[] _parameters ) {
		if ( this.mTooltips == null ) {
			this.mTooltips = new Dictionary< GameObject, TTooltipInfo >();
		}
		if ( _anchor == null ) {
			_anchor = _object;
		}
		if ( !this.mTooltips.ContainsKey( _object ) ) {
			this.mTooltips.Add( _object, new TTooltipInfo( _anchorType, _tooltipType, _anchor, __offsetMultiplier ) );
            _object.AddComponent<TooltipDestroyer>();
		}
		this.mTooltips[ _object ].configure( _parameters );

		// A null or empty list leaves any icons already set in place.
		if ( _icons != null && _icons.Count > 0 ) {
			this.mTooltips[ _object ].setIcons( _icons );
		}
	}

	public void updateParameters( GameObject _object, params string[] _parameters ) {
		if ( _object != null && this.mTooltips != null && this.mTooltips.ContainsKey( _object ) ) {
			this.mTooltips[ _object ].configure( _parameters );
		}
	}

	/// <summary>
	/// Accepts either an owner key or a tooltip object (one carrying ITooltip), which is matched
	/// back to its owner by scanning. The follow-up call on the singleton finds the key already
	/// gone. The break leaves the scan right after the dictionary changes, before its enumerator
	/// moves on.
	/// </summary>
	public void remove( GameObject _object ) {
		if ( _object != null && this.mTooltips != null ) {
			if ( this.mTooltips.ContainsKey( _object ) ) {
				this.mTooltips[ _object ].destroy();
				this.mTooltips.Remove( _object );
				if(sInstance != null )
					sInstance.remove( _object );
			} else if ( _object.GetComponent<ITooltip>() != null ) {
				foreach ( var _data in this.mTooltips ) {
					if ( _data.Value.Tooltip == _object ) {
						this.mTooltips[ _data.Key ].destroy();
						this.mTooltips.Remove( _data.Key );
						if(sInstance != null )
							sInstance.remove( _data.Key );
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// True when _src is _go itself or one of its children found by GetComponentsInChildren.
	/// </summary>
	private bool __isChildOf(GameObject _src, GameObject _go) {
		if ( _src == null || _go == null ) {
			return false;
		}
		Transform[] childTr = _go.GetComponentsInChildren<Transform>();
		foreach ( Transform tr in childTr ) {
			if ( tr.gameObject == _src ) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// If the touched object lies under several owners, each is started, and the last one visited
	/// becomes mLastTouched. Dead entries are collected first and removed after the loop, because
	/// changing a dictionary while enumerating it throws. Removal goes through the tooltip object,
	/// which remove matches back to its owner.
	/// </summary>
	public void update() {
		if ( this.mTooltips != null ) {
            if ( UIUtils.hasPressed() && !this.__TooltipOpen ) {
                GameObject touchedGO = UIUtils.getTouchedUIGO();
				foreach ( var _tooltip in this.mTooltips ) {
					if ( __isChildOf( touchedGO, _tooltip.Key ) && this.mTooltips[ _tooltip.Key ] != null ) {
						this.mLastTouched = _tooltip.Key;
						this.mTooltips[ this.mLastTouched ].start();
					}
				}
			}
			List< TTooltipInfo > l_toRemove = new List< TTooltipInfo >();
			foreach ( var _tooltip in this.mTooltips ) {
				if ( !_tooltip.Value.update() ) {
					l_toRemove.Add( _tooltip.Value );
				}
			}
			foreach ( var _tooltip in l_toRemove ) {
				this.remove( _tooltip.Tooltip );
			}
		}
	}

	/// <summary>
	/// Refreshes the text of every tooltip, for example after the language changes.
	/// </summary>
	public void translate() {
		if ( this.mTooltips != null ) {
			foreach ( var _tooltip in this.mTooltips ) {
				_tooltip.Value.translate();
			}
		}
	}
}
