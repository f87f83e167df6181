/*
 * Moves a UI object between its own position and a second anchor. search pairs the objects named
 * "Anchor"+name and "2ndAnchor"+name, and animate then adds a linear movement offset to the first
 * of them through a VisualFXManager.
 */
using UnityEngine;


internal class AnimableUIObject
{

	private GameObject mGOOriginal;
	private GameObject mGOSecondaryAnchor;
	private Vector3 mOriginalPosition;

	private AnimableUIObject()
	{

	}

	private AnimableUIObject(GameObject _go, GameObject _altAnchor) 
	{
		mGOOriginal = _go;
		mGOSecondaryAnchor = _altAnchor;
		// Kept so the backward animation goes back to where the object started, not to wherever it
		// is now.
		mOriginalPosition = mGOOriginal.transform.localPosition;
	
		
	}

	public GameObject GO
	{
		get{
			return mGOOriginal;
		}
	}

	/// <summary>
	/// Forward example: start x 0 and second anchor x 100 give an offset of +100. Backward gives
	/// -(100 - 0) = -100, which returns the object from the anchor to 0. Because _vfx is passed by
	/// ref, a newly made manager goes back to the caller.
	/// </summary>
	public void animate(ref VisualFXManager _vfx, bool _forward, float _time)
	{
		if(mGOOriginal != null && mGOSecondaryAnchor != null)
		{
			Vector3 kOffset = Vector3.zero;
			if(_vfx == null)
			{
				_vfx = new VisualFXManager();
			}
			// The animation is performed by summing the offsets to the one stored in the transform 
			kOffset.x = _forward ? (mGOSecondaryAnchor.transform.localPosition.x - mGOOriginal.transform.localPosition.x) : -	(mGOSecondaryAnchor.transform.localPosition.x - mOriginalPosition.x);
			kOffset.y = _forward ? (mGOSecondaryAnchor.transform.localPosition.y - mGOOriginal.transform.localPosition.y) : -	(mGOSecondaryAnchor.transform.localPosition.y - mOriginalPosition.y);
			_vfx.addMovementOffset(mGOOriginal, _time, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, kOffset, ICrono.eType.E_FIXED);
		}
	}

	public static AnimableUIObject search(string _name, Transform[]  _ts)
	{
		if(_ts != null)
		{
			GameObject goAnchor = null;
			GameObject go2ndAnchor = null;
			foreach(Transform t in _ts)
			{
				if(t.name == "Anchor" + _name)
				{
					goAnchor = t.gameObject;
				}else if(t.name == "2ndAnchor" + _name)
				{
					go2ndAnchor = t.gameObject;
				}	
			}

			if( goAnchor != null && go2ndAnchor != null)
			{
				return new AnimableUIObject(goAnchor, go2ndAnchor);
			}
		}

		return null;
	}

}
