/*
 * Met while the lottery popup shows its scratch view.
 */
using UnityEngine;

internal class TutorialConditionLotteryIsScratch : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "lotteryIsScratch";

	//------------------------------------------------------------------
	private PopupLottery _popup;

	//------------------------------------------------------------------
	public TutorialConditionLotteryIsScratch()
	{}

	//------------------------------------------------------------------
	public override void Activate()
	{
		// The popup reference is fetched only here. Activate must therefore run before IsMet, and
		// the "Lottery" popup must already exist at that moment.
		_popup = PopupManager.Instance.get("Lottery").GetComponent<PopupLottery>();
	}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		return _popup.isViewScratch();
	}
}
