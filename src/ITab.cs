/*
 * Abstract base for tabs shown inside a popup. The owner sets the popup through the write-only
 * Parent property, and each subclass reports its scroll directions and implements configure,
 * update and translate.
 */
using UnityEngine;

public abstract class ITab : MonoBehaviour
{
	//------------------------------------------------
	// Attributes
	//------------------------------------------------
	protected IPopup __mBasePopup = null;

	//------------------------------------------------
	// Accessors
	//------------------------------------------------
	public IPopup Parent{ set{ __mBasePopup = value; } }

	public abstract bool VerticalScroll{get;}
	public abstract bool HorizontalScroll{get;}

	//------------------------------------------------
	// Methods
	//------------------------------------------------
	public abstract void configure(string _params = "");
	public abstract void update();
	public abstract void translate();
}
