/*
 * Moves the parent between two points while pushing it sideways by a sine bump, in local or world
 * space as mLocal chooses. The sideways push is the current line point turned a quarter turn about
 * z, normalized, and scaled by the sine and mHeigh.
 */
using UnityEngine;

public class VisualFXTransformSinMovement : IVisualFX
{
	private Vector3 mInitialValue;
	private Vector3 mFrom=Vector3.zero;
	private Vector3 mTo=Vector3.zero;
	private bool mLocal;
	private float mAmplitude=Mathf.PI;
	private float mHeigh=1f;
	private Vector3 mTempVector;

	public VisualFXTransformSinMovement (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,Vector3 _from,Vector3 _to,float _amplitude,float _height,bool _local,ICrono.eType _type) : base(_parent,_time,_offset,_function,_loop,_setInitialValueWhenRestart,_type ) {
		mTo=_to;
		mFrom=_from;
		mLocal=_local;
		mAmplitude=_amplitude;
		mHeigh=_height;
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
		// With the default mAmplitude of PI the bump rises from 0 to 1 at an eased value of 0.5
		// and falls back to about 0 at 1, so the path ends near mTo.
		float _heigh=Mathf.Sin(_position*mAmplitude);
		mTempVector=Vector3.Lerp (mFrom,mTo,_position);

		// The side direction comes from the point itself, not from the line between mFrom and mTo.
		Vector3 forward=Quaternion.Euler(0,0,-90)*mTempVector;
		forward.Normalize(); // No estoy seguro que haga falta

		if (mLocal) mGOParent.transform.localPosition=mTempVector+forward*_heigh*mHeigh;
		else mGOParent.transform.position=mTempVector+forward*_heigh*mHeigh;

	}

}
