/*
 * Rotates the parent by blending local Euler angles between two fixed triples with the eased
 * value; resetValue restores the angles captured by setInitialValue. When shortest is set, the
 * constructor shifts each target angle by 360 degrees if it lies more than 180 degrees from the
 * start.
 */
using UnityEngine;

public class VisualFXTransformRotation : IVisualFX
{
	private Vector3 mInitialValue;
	private Vector3 mFrom=Vector3.zero;
	private Vector3 mTo=Vector3.zero;
	private Vector3 mTempVector;


	public VisualFXTransformRotation (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,Vector3 _from,Vector3 _to,bool shortest,ICrono.eType _type) : base(_parent,_time,_offset,_function,_loop,_setInitialValueWhenRestart,_type ) {
		mFrom=_from;
		if (!shortest) mTo=_to;
		else {		//Find the shortest path
			
			// Negative angles are first wrapped up into non-negative values so target and start
			// can be compared.
			float xShortest=_to.x;
			while(xShortest<0) xShortest+=360;
			
			float xFrom=_from.x;
			while(xFrom<0) xFrom+=360;
			
			if(xShortest-xFrom>180) xShortest-=360;
			// Example: from 350 to 10 gives a gap of 340, so the target becomes 370 and the blend
			// turns 20 degrees instead of 340.
			if(xFrom-xShortest>180) xShortest+=360;
			
			float yShortest=_to.y;
			while(yShortest<0) yShortest+=360;
			float yFrom=_from.y;
			while(yFrom<0) yFrom+=360;
			
			if(yShortest-yFrom>180) yShortest-=360;
			if(yFrom-yShortest>180) yShortest+=360;

			float zShortest=_to.z;
			while(zShortest<0) zShortest+=360;
			float zFrom=_from.z;
			while(zFrom<0) zFrom+=360;
			
			if(zShortest-zFrom>180) zShortest-=360;
			if(zFrom-zShortest>180) zShortest+=360;

			mTo=new Vector3(xShortest,yShortest,zShortest);

		}
	}

	public override eVisualFXType Type {
		get { return eVisualFXType.E_ROTATION; }
	}

	public override void  setInitialValue ()
	{
		mInitialValue=mGOParent.transform.localEulerAngles;
	}
	public override  void  resetValue ()
	{
		mGOParent.transform.localEulerAngles=mInitialValue;
	}
	public override void  updateValue (float _time,float _total) 
	{
		// Each axis is blended on its own, so the rotation follows the Euler triples rather than a
		// quaternion path.
		mTempVector.x= mTo.x * mEaseFunction.getValue(_time,_total) + mFrom.x * (1f- mEaseFunction.getValue(_time,_total));
		mTempVector.y= mTo.y * mEaseFunction.getValue(_time,_total) + mFrom.y * (1f- mEaseFunction.getValue(_time,_total));
		mTempVector.z= mTo.z * mEaseFunction.getValue(_time,_total) + mFrom.z * (1f- mEaseFunction.getValue(_time,_total));
		mGOParent.transform.localEulerAngles = mTempVector;
	}
}
