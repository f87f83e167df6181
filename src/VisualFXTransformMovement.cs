/*
 * Moves the parent on a straight line between two fixed points by blending them with the eased
 * value. mLocal picks local or world space for the capture, the reset and each update alike, so
 * all three act on the same coordinates.
 */
using UnityEngine;

public class VisualFXTransformMovement : IVisualFX
{
	private Vector3 mInitialValue;
	private Vector3 mFrom=Vector3.zero;
	private Vector3 mTo=Vector3.zero;
	private bool mLocal;
	private Vector3 mTempVector=new Vector3 ();

	public VisualFXTransformMovement (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,Vector3 _from,Vector3 _to,bool _local,ICrono.eType _type) : base(_parent,_time,_offset,_function,_loop,_setInitialValueWhenRestart,_type ) {
		mTo=_to;
		mFrom=_from;
		mLocal=_local;
	}

	public override eVisualFXType Type {
		get { return eVisualFXType.E_MOVEMENT; }
	}

	public override void  setInitialValue ()
	{
		if (mLocal) mInitialValue=mGOParent.transform.localPosition;
		else mInitialValue=mGOParent.transform.position;
	}
	public override  void  resetValue ()
	{
		if (mLocal) mGOParent.transform.localPosition=mInitialValue;
		else mGOParent.transform.position=mInitialValue;
	}
	public override void  updateValue (float _time,float _total) 
	{
		float _position=mEaseFunction.getValue(_time,_total);
		// The eased value weights the target and its complement weights the start: from (0,0,0) to
		// (10,0,0) at 0.3 gives (3,0,0).
		float _invPosition= (1-_position);
		mTempVector.x=mTo.x*_position+mFrom.x*_invPosition;
		mTempVector.y=mTo.y*_position+mFrom.y*_invPosition;
		mTempVector.z=mTo.z*_position+mFrom.z*_invPosition;
		if (mLocal) mGOParent.transform.localPosition=mTempVector;
		else mGOParent.transform.position=mTempVector;
	}

}
