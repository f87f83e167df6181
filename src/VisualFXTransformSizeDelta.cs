/*
 * Tweens the sizeDelta of the parent object's RectTransform from one vector to another, using the
 * eased factor from the inherited ease function. setInitialValue stores the current sizeDelta so
 * that resetValue can restore it later, and updateValue writes the blended size at each step. All
 * three skip objects without a RectTransform.
 */
using UnityEngine;

public class VisualFXTransformSizeDelta : IVisualFX
{
	private Vector2 mInitialValue;
	private Vector2 mFrom=Vector2.zero;
	private Vector2 mTo=Vector2.zero;
	/// <summary>
	/// Scratch vector that each update fills and then assigns to sizeDelta.
	/// </summary>
	private Vector2 mTempVector=new Vector2 ();

	public VisualFXTransformSizeDelta (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,Vector2 _from,Vector2 _to,ICrono.eType _type) : base(_parent,_time,_offset,_function,_loop,_setInitialValueWhenRestart,_type ) {
		mTo=_to;
		mFrom=_from;
	}

	public override eVisualFXType Type {
		get { return eVisualFXType.E_SIZE_DELTA; }
	}

	public override void  setInitialValue ()
	{
		// If no RectTransform is present here, mInitialValue keeps its previous value, which is
		// zero until a capture succeeds.
		if (mGOParent.GetComponent<RectTransform>()!=null)
			mInitialValue=mGOParent.GetComponent<RectTransform>().sizeDelta;
	}
	public override  void  resetValue ()
	{
		if (mGOParent.GetComponent<RectTransform>()!=null)
			mGOParent.GetComponent<RectTransform>().sizeDelta=mInitialValue;
	}
	public override void  updateValue (float _time,float _total) 
	{
		// Eased blend of from and to, e.g. from (100,50) to (200,50) at 0.5 gives (150,50).
		mTempVector.x=mFrom.x+ (mTo.x-mFrom.x)*mEaseFunction.getValue(_time,_total);
		// Both axes use the same eased factor, so the size moves along a straight line between the
		// two vectors.
		mTempVector.y=mFrom.y+ (mTo.y-mFrom.y)*mEaseFunction.getValue(_time,_total);
		
		// Without a RectTransform nothing is written.
		if (mGOParent.GetComponent<RectTransform>()!=null)
			mGOParent.GetComponent<RectTransform>().sizeDelta=mTempVector;
	}
}
