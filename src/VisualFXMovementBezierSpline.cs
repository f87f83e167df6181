/*
 * Moves the parent along a Bezier spline: each update turns the eased value into a spline point,
 * writes it as the local position and then turns the object toward the world origin.
 * setInitialValue and resetValue capture and restore the local position.
 */
using UnityEngine;

public class VisualFXMovementBezierSpline : IVisualFX
{
	private Vector3 mInitialValue;
	private BezierSpline mSpline;

	public VisualFXMovementBezierSpline (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,BezierSpline _spline,ICrono.eType _type) : base(_parent,_time,_offset,_function,_loop,_setInitialValueWhenRestart,_type ) {
		mSpline=_spline;
	}

	public override eVisualFXType Type {
		get { return eVisualFXType.E_MOVEMENT_BEZIER_SPLINE; }
	}

	public override void  setInitialValue ()
	{
		mInitialValue=mGOParent.transform.localPosition;
	}
	public override  void  resetValue ()
	{
		mGOParent.transform.localPosition=mInitialValue;
	}
	public override void  updateValue (float _time,float _total) 
	{
		// The spline point replaces the position outright, so the saved start is only used by
		// resetValue.
		mGOParent.transform.localPosition=  mSpline.GetPoint(mEaseFunction.getValue(_time,_total));
		mGOParent.transform.LookAt(Vector3.zero); // Allways Look At The Center
	}

}
