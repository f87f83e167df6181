/*
 * Met when the avatar skill edit screen is present and its MagicHouse equals the avatar's current
 * house sku. Returns false when the canvas or the screen is missing.
 */
using UnityEngine;

internal class TutorialConditionIsInCurrentHouse : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isInCurrentHouse";

	//------------------------------------------------------------------
	public TutorialConditionIsInCurrentHouse()
	{}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI) != null) 
		{
			ScreenAvatarSkillEdit s = UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_NORMAL_UI).GetComponentInChildren<ScreenAvatarSkillEdit>();

			if(s == null)
			{
				return false;
			}

			// String == compares values, so equal skus from different sources still match.
			return s.MagicHouse == AvatarManager.Instance.HouseSku;
		}
		return false;
	}
}
