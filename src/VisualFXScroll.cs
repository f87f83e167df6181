/*
 * Drives the scroll position of a ScrollBox on the parent from the eased value, clamped to the
 * range 0 to 1, and saves and restores that position around the effect.
 */
using UnityEngine;

public class VisualFXScroll : IVisualFX
{
	private float mInitialValue;
	

	public VisualFXScroll (GameObject _parent,float _time,float _offset,IEaseFunction.eType _function,bool _loop,bool _setInitialValueWhenRestart,ICrono.eType _type) : base(_parent,_time,_offset,_function,_loop,_setInitialValueWhenRestart,ICrono.eType.E_FIXED ) {
	}
	
	public override eVisualFXType Type {
		get { return eVisualFXType.E_SCROLL; }
	}
	
	public override void  setInitialValue ()
	{
		// Only this method checks for the ScrollBox; resetValue and updateValue read it directly
		// and need it present.
		if (mGOParent.GetComponent<ScrollBox>()!=null) mInitialValue=mGOParent.GetComponent<ScrollBox>().ScrollPosition;
	}
	public override  void  resetValue ()
	{
		mGOParent.GetComponent<ScrollBox>().ScrollPosition=mInitialValue;
	}
	public override void  updateValue (float _time,float _total) 
	{
		float _position=mEaseFunction.getValue(_time,_total);
		
		if (_position<0) _position=0;
		else if (_position>1f) _position=1f;
		
		mGOParent.GetComponent<ScrollBox>().ScrollPosition=_position;
	}
	
}
