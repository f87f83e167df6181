using UnityEngine;

/// <summary>
/// Base for items in a scroll box. Subclasses override the protected hooks, which the Enabled and
/// State setters call on each assignment.
/// </summary>
public abstract class IScrollBoxItem : MonoBehaviour {

	#region properties

	public bool Enabled {
		get { return mEnabled; }
		set { 
			// The hook runs on every set, even when the value does not change.
			mEnabled = value;
			if (value) {
				__enable ();
			}
			else {
				__disable ();
			}
		}
	}

	public bool Clickable {
		// Only the E_NORMAL state counts as clickable, so both E_ACTIVE and E_DISABLED block
		// clicks.
		get { return mState == EScrollListElementState.E_NORMAL; }
	}

	public EScrollListElementState State {
		get { return mState; }
		set {
			mState = value;
			// Any state outside the three listed cases is stored, but no hook is called for it.
			switch (mState) {
				case EScrollListElementState.E_NORMAL:
					__setNormal ();
					break;
				case EScrollListElementState.E_ACTIVE:
					__setActive ();
					break;
				case EScrollListElementState.E_DISABLED:
					__setDisabled ();
					break;
			}
		}
	}
	#endregion

	#region methods

	public abstract void clone(GameObject _go);
	protected virtual void __enable() {
	}
	protected virtual void __disable() {
	}

	protected virtual void __setActive() {
	}
	protected virtual void __setNormal() {
	}
	protected virtual void __setDisabled() {
	}

	public abstract void translate();

	#endregion

	#region members

	private bool mEnabled = true;

	private EScrollListElementState mState;

	#endregion
}
