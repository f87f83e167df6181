/*
 * Scrolls the texture of a RawImage on the parent by moving the origin of its uvRect while keeping
 * the rect's width and height. The start rect is saved and restored whole.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisualFXTextureAnimateUVs : IVisualFX
{
	private Rect mInitialValue;
	private Vector2 mOffsets=Vector2.zero;
	private Vector2 mTempVector=new Vector2 ();

	public VisualFXTextureAnimateUVs (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,Vector2 _offsets,ICrono.eType _type) : base(_parent,_time,_offset,_function,_loop,_setInitialValueWhenRestart,_type ) {
		mOffsets=_offsets;
	}

	public override eVisualFXType Type {
		get { return eVisualFXType.E_TEXTURE_ANIMATE_UVS; }
	}

	public override void  setInitialValue ()
	{
		mInitialValue=mGOParent.GetComponent<RawImage>().uvRect;
	}
	public override  void  resetValue ()
	{
		mGOParent.GetComponent<RawImage>().uvRect=mInitialValue;
	}
	public override void  updateValue (float _time,float _total) 
	{
		Rect _uvRect=mGOParent.GetComponent<RawImage>().uvRect;
		mTempVector.x=mOffsets.x*mEaseFunction.getValue(_time,_total);
		mTempVector.y=mOffsets.y*mEaseFunction.getValue(_time,_total);
		// The origin is set to an eased fraction of the offsets, not added to the saved rect:
		// offsets (1,0) at an eased value of 0.25 put x at 0.25 wherever it started.
		_uvRect.position=mTempVector;
		mGOParent.GetComponent<RawImage>().uvRect=_uvRect;
	}
}
