/*
 * Like a from-to scale effect, except that the start is this object's localScale, read each time
 * the trigger fires.
 */
using UnityEngine;

public class UIFXScaleTo : IUIFXTrigger 
{
	[SerializeField] private bool Loop;

	[SerializeField] private IEaseFunction.eType Ease = IEaseFunction.eType.E_LINEAL;
	[SerializeField] private Vector3 ScaleTo = Vector3.one;
	
	public override void execute(string _trigger = "")
	{
		if(_trigger == Trigger){
			mFXs = new VisualFXManager();
			UIFXHelper.applyScaleTo(ref mFXs, this.gameObject, gameObject.transform.localScale, ScaleTo, Time, Ease, Delay, Loop);
		}
	}
}
