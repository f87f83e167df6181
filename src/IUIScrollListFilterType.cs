using System.Collections;
using UnityEngine;

/// <summary>
/// Base for list filters: subclasses build, look up, enable and set the state of a ScrollBox's
/// entries, keyed either by item code string or by the entry's GameObject, and fill the box from a
/// selection.
/// </summary>
public abstract class IUIScrollListFilterType : UnityEngine.Object {
	//------------------------------------------------------------------//
	// MEMBERS															//
	//------------------------------------------------------------------//
	// TYPE																//
	//------------------------------------//
	protected int mSelected;
	
	/// <summary>
	/// Read-only to callers; only the filter itself or a subclass can change the selection, since
	/// the field is protected.
	/// </summary>
	public int Selected {
		get { return mSelected; }
	}
	
	/// <summary>
	/// Starts false; nothing in this base class ever sets it, so a subclass must set it once its
	/// data is ready or Loaded stays false.
	/// </summary>
	protected bool mLoaded;
	
	public bool Loaded {
		get { return mLoaded; }
	}

	//------------------------------------------------------------------//
	// GETTERS & SETTERS												//
	//------------------------------------------------------------------//
	/// <summary>
	///  Has to be implemented json extending.
	/// </summary>
	/// <returns>The element value.</returns>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	public virtual GameObject getElement( string _sku, ScrollBox _box ) { return null; }

	/// <summary>
	/// Has to be implemented json extending.
	/// </summary>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	public abstract void setElementEnabled( string _sku, ScrollBox _box, bool _enabled );

	/// <summary>
	/// Has to be implemented json extending.
	/// </summary>
	/// <returns>The element enabled.</returns>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	public abstract bool getElementEnabled( string _sku, ScrollBox _box );

	/// <summary>
	/// Has to be implemented json extending.
	/// </summary>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	public abstract void setElementEnabled( GameObject _sku, ScrollBox _box, bool _enabled );

	/// <summary>
	/// Has to be implemented json extending.
	/// </summary>
	/// <returns>The element enabled.</returns>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	public abstract bool getElementEnabled( GameObject _sku, ScrollBox _box );

	/// <summary>
	/// Sets the element state.
	/// </summary>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	/// <param name="_state">_state.</param>
	public abstract void setElementState( string _sku, ScrollBox _box, EScrollListElementState _state );

	/// <summary>
	/// Gets the element state.
	/// </summary>
	/// <returns>The element state.</returns>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	public abstract EScrollListElementState getElementState( string _sku, ScrollBox _box );

	/// <summary>
	/// Sets the element state.
	/// </summary>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	/// <param name="_state">_state.</param>
	public abstract void setElementState( GameObject _sku, ScrollBox _box, EScrollListElementState _state );

	/// <summary>
	/// Gets the element state.
	/// </summary>
	/// <returns>The element state.</returns>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	public abstract EScrollListElementState getElementState( GameObject _sku, ScrollBox _box );

	/// <summary>
	/// Exists the element.
	/// </summary>
	/// <returns>The element.</returns>
	/// <param name="_sku">_sku.</param>
	/// <param name="_box">_box.</param>
	public abstract bool existsElement( string _sku, ScrollBox _box );

	/// <summary>
	/// This method is called when the box is updated (after filling with new values).
	/// </summary>
	public abstract void update();

	/// <summary>
	/// Recreates an element.
	/// </summary>
	/// <param name="_go"></param>
	/// <param name="_box"></param>
	public abstract void recreateElement( GameObject _go, ScrollBox _box );

	//------------------------------------------------------------------//
	// METHODS      													//
	//------------------------------------------------------------------//
	/// <summary>
	/// Fills up box's scroll element with the values got from the filter's state
	/// </summary>
	/// <param name="_box">_box.</param>
	public abstract IEnumerator fill( ScrollBox _box, int _selected );
}
