/*
 * Met once more than the given number of seconds have passed since Activate was called.
 */
using UnityEngine;

internal class TutorialConditionWaitForSeconds : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "waitForSeconds";
	
	//------------------------------------------------------------------
	private float _seconds;
	/// <summary>
	/// Starting at float.MaxValue makes the difference negative, so IsMet stays false until
	/// Activate records a time.
	/// </summary>
	private float _activatedTime = float.MaxValue;
	
	//------------------------------------------------------------------
	public TutorialConditionWaitForSeconds(string seconds)
	{
		// The invariant culture makes "1.5" parse as one and a half seconds whatever the device
		// locale.
		_seconds = float.Parse(seconds, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	//------------------------------------------------------------------
	public override void Activate()
	{
		_activatedTime = Time.time;
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		// The test is strictly greater: with 2 seconds and activation at 10.0, the condition is
		// met only after 12.0.
		return Time.time - _activatedTime > _seconds;
	}
}
