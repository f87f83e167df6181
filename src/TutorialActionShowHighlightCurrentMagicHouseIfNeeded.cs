using UnityEngine;

internal class TutorialActionShowHighlightCurrentMagicHouseIfNeeded : TutorialAction
{
	//------------------------------------------------------------------
	public static readonly string NAME = "showHighlightCurrentMagicHouseIfNeeded";

	//------------------------------------------------------------------
	public TutorialActionShowHighlightCurrentMagicHouseIfNeeded()
	{}

	//------------------------------------------------------------------
	public override void Execute()
	{
		// While the skill screen shows another house, the tab of the avatar's own house is
		// highlighted (the opposite of "isInCurrentHouse").
		ScreenAvatarSkillEdit s = TutorialActionShowHighlight.GetScreen<ScreenAvatarSkillEdit>();
		if(s != null && s.MagicHouse != AvatarManager.Instance.HouseSku)
		{
			TutorialActionShowHighlight.Highlight(s.MagicHouseButton);
		}
	}
}
