/*
 * Met when FreebiesManager's report on whether the gacha chest is free equals the expected value.
 * For example, "false" waits until the chest is not free.
 */
using UnityEngine;

internal class TutorialConditionFreeChestAvailable : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "freeChestAvailable";

	//------------------------------------------------------------------
	private bool _available = true;

	//------------------------------------------------------------------
	public TutorialConditionFreeChestAvailable(string available)
	{
		// The constructor always overwrites the true initializer. Text that is not a boolean
		// throws.
		_available = bool.Parse(available);
	}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		return FreebiesManager.Instance.isFree(FreebiesManager.eType.E_GATCHA_CHEST) == _available;
	}
}
