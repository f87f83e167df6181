/*
 * Slides the parent's local position away from where it started by an eased fraction of a fixed
 * offset vector. setInitialValue must run before any update, because each update adds to the
 * captured start. Change lets one instance be reused with new timing and offsets.
 */
using UnityEngine;

public class VisualFXMovementOffset : IVisualFX
{
	private Vector3 mInitialValue;
	private Vector3 mOffsets=Vector3.zero;
	/// <summary>
	/// Filled in place on each update rather than created anew.
	/// </summary>
	private Vector3 mTempVector=new Vector3 ();

	public VisualFXMovementOffset (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,Vector3 _offsets,ICrono.eType _type) : base(_parent,_time,_offset,_function,_loop,_setInitialValueWhenRestart,_type ) {
		mOffsets=_offsets;
	}

	public override eVisualFXType Type {
		get { return eVisualFXType.E_MOVEMENT_OFFSET; }
	}

	public override void  setInitialValue ()
	{
		mInitialValue=mGOParent.transform.localPosition;
	}
	public override  void  resetValue ()
	{
		mGOParent.transform.localPosition=mInitialValue;
	}
	public  void  Change (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,Vector3 _offsets,ICrono.eType _type=ICrono.eType.E_FIXED)
	{
		Init (_parent, _time, _offset, _function, _loop, _setInitialValueWhenRestart,_type);
		mOffsets = _offsets;
	}

	public override void  updateValue (float _time,float _total) 
	{
		// Example: start (1,0,0), offsets (0,2,0) and an eased value of 0.5 give (1,1,0).
		mTempVector.x=mInitialValue.x + mOffsets.x * mEaseFunction.getValue(_time,_total);
		mTempVector.y=mInitialValue.y + mOffsets.y * mEaseFunction.getValue(_time,_total);
		mTempVector.z=mInitialValue.z + mOffsets.z * mEaseFunction.getValue(_time,_total);
		mGOParent.transform.localPosition=  mTempVector;
	}

}
