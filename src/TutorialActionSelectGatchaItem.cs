using UnityEngine;

internal class TutorialActionSelectGatchaItem : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "selectGatchaItem";

	//------------------------------------------------------------------
	private int _index;

	//------------------------------------------------------------------
	public TutorialActionSelectGatchaItem(string index)
	{
		_index = int.Parse(index);
	}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// Makes the item at that index of the gacha list the active one; out of range does nothing.
		ScreenGatcha s = TutorialActionShowHighlight.GetScreen<ScreenGatcha>();
		if(s != null)
		{
			s.selectItem(_index);
		}
	}
}
