/*
 * Inspector-set scale effect: a matching trigger creates a fresh VisualFXManager, and UIFXHelper
 * animates the scale from ScaleFrom to ScaleTo.
 */
using UnityEngine;

public class UIFXScaleFromTo : IUIFXTrigger 
{
	[SerializeField] private bool Loop;

	[SerializeField] private IEaseFunction.eType Ease = IEaseFunction.eType.E_LINEAL;
	[SerializeField] private Vector3 ScaleFrom = Vector3.one;
	[SerializeField] private Vector3 ScaleTo = Vector3.one;
	
	public override void execute(string _trigger = "")
	{
		if(_trigger == Trigger){
			mFXs = new VisualFXManager();
			UIFXHelper.applyScaleTo(ref mFXs, this.gameObject, ScaleFrom, ScaleTo, Time, Ease, Delay, Loop);
		}
	}
}
