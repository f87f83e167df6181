/*
 * Met once CreatureManager's count of obtained creatures reaches the number given as text. For
 * example, "3" is met at 3 or more creatures.
 */
using UnityEngine;

internal class TutorialConditionCreatureCount : TutorialCondition
{
	//------------------------------------------------------------------
	public static readonly string NAME = "creatureCount";
	
	//------------------------------------------------------------------
	private int _count;
	
	//------------------------------------------------------------------
	public TutorialConditionCreatureCount(string count)
	{
		_count = int.Parse(count);
	}
	
	//------------------------------------------------------------------
	public override bool IsMet()
	{
		return CreatureManager.Instance.CountObtained >= _count;
	}
}
