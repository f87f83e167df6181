/*
 * Met once AvatarManager holds a house sku that is not empty. Null and empty are both treated as
 * having no house.
 */
using System;
using UnityEngine;

internal class TutorialConditionIsAvatarInAHouse : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "isAvatarInAHouse";

	//------------------------------------------------------------------
	public TutorialConditionIsAvatarInAHouse()
	{}

	//------------------------------------------------------------------
	public override bool IsMet()
	{
		return !String.IsNullOrEmpty(AvatarManager.Instance.HouseSku);
	}
}
