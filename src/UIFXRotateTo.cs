/*
 * Inspector-set rotation effect: a matching trigger creates a fresh VisualFXManager that
 * UIFXHelper uses to rotate this object to To.
 */
using UnityEngine;

public class UIFXRotateTo : IUIFXTrigger 
{
	[SerializeField][Range(-360f, 360f)] public float To = 0f;
	[SerializeField] public bool Loop;

	[SerializeField] private IEaseFunction.eType Ease = IEaseFunction.eType.E_LINEAL;
	
	public override void execute(string _trigger = "")
	{
		if(_trigger == Trigger){
			mFXs = new VisualFXManager();
			UIFXHelper.applyRotateTo(ref mFXs, this.gameObject, Time, Ease, Delay, To, Loop);
		}
	}
}
