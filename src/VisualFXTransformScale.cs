/*
 * Scales the parent between two fixed local scales by blending each axis with the eased value, and
 * restores the scale captured by setInitialValue on reset.
 */
using UnityEngine;

public class VisualFXTransformScale : IVisualFX
{
	private Vector3 mInitialValue;
	private Vector3 mFrom=Vector3.zero;
	private Vector3 mTo=Vector3.zero;
	private Vector3 mTempVector=new Vector3 ();

	public VisualFXTransformScale (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,Vector3 _from,Vector3 _to,ICrono.eType _type) : base(_parent,_time,_offset,_function,_loop,_setInitialValueWhenRestart,_type ) {
		mTo=_to;
		mFrom=_from;
	}

	public override eVisualFXType Type {
		get { return eVisualFXType.E_SCALE; }
	}

	public override void  setInitialValue ()
	{
		mInitialValue=mGOParent.transform.localScale;
	}
	public override  void  resetValue ()
	{
		mGOParent.transform.localScale=mInitialValue;
	}
	public override void  updateValue (float _time,float _total) 
	{
		// The captured scale plays no part here: from (1,1,1) to (2,2,2) at an eased value of 0.5
		// gives (1.5,1.5,1.5) whatever the object started at.
		mTempVector.x= mTo.x * mEaseFunction.getValue(_time,_total) + mFrom.x * (1f- mEaseFunction.getValue(_time,_total));
		mTempVector.y= mTo.y * mEaseFunction.getValue(_time,_total) + mFrom.y * (1f- mEaseFunction.getValue(_time,_total));
		mTempVector.z= mTo.z * mEaseFunction.getValue(_time,_total) + mFrom.z * (1f- mEaseFunction.getValue(_time,_total));
		mGOParent.transform.localScale = mTempVector;
	}

}
