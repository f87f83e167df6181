/*
 * Turn-level routines for the current attacker. They fire its passive spell at the start or end of
 * a turn, stop funny idle animations once the turn moves on, and report whether anything spell- or
 * hit-related is still running.
 */
using UnityEngine;

public partial class Scene	// Retains team routines
{
	#region TEAM_ROUTINES
	private void __launchPassiveSpells(Spell.eLaunchCondition launchCondition)
	{
		CreaturePassiveSpell passiveSpell = mNextAttacker.getPassiveSpell();
		if (passiveSpell != null)
		{
			if (passiveSpell.isExecutable(launchCondition, mNextAttacker, null))
			{
				// Only the attacker's own passive is tried. The stored ally and target go through
				// Unity's object truth test, so a missing or destroyed creature is passed as null.
				passiveSpell.execute(mNextAttacker, mNextAlly ? (GameObject)mNextAlly.gameObject : null, mNextTarget ? (GameObject)mNextTarget.gameObject : null, true);
			}
		}
	}

	private void __stopRandomFunnyAnimation()
	{
		Creature kCreature;
		
		foreach (GameObject o in Allies) 
		{
			kCreature = o.GetComponent<Creature> ();
			if (kCreature != null && !kCreature.IsDead)
			{
				AEEventsController.AETimeLineAction kAction = ActionsManager.SharedInstance.GetCurrentPlayingAction(o.transform.parent.gameObject, null);
				if (kAction != null && kAction.m_kAssignedCharacterAction.m_strAssignedGameAction.Contains ("ACTION_FUNNY_IDLE"))
				{
					// The action is matched by substring. Its queued actions are dropped before a
					// new idle starts from a random value in [-1000, 0].
					kCreature.Anim.Prefab.GetComponent<AEEventsController>().CleanActions();
					kCreature.idle (UnityEngine.Random.Range(-1000.0f, 0.0f));
				}
			}
		}
		
		foreach (GameObject o in Enemies) 
		{
			kCreature = o.GetComponent<Creature> ();
			if (kCreature != null && !kCreature.IsDead)
			{
				AEEventsController.AETimeLineAction kAction = ActionsManager.SharedInstance.GetCurrentPlayingAction(o.transform.parent.gameObject, null);
				if (kAction != null && kAction.m_kAssignedCharacterAction.m_strAssignedGameAction.Contains ("ACTION_FUNNY_IDLE"))
				{
					kCreature.Anim.Prefab.GetComponent<AEEventsController>().CleanActions();
					kCreature.idle (UnityEngine.Random.Range(-1000.0f, 0.0f));
				}
			}
		}
	}
	
	private bool __isGameStateUpdating()
	{
		bool isUpdating = false;
		
		if (mNextAttacker != null)
		{
			isUpdating |= mNextAttacker.GetComponent<Creature>().hasSpellAbilitiesUpdating();
		}
		if (mGOAllyAvatar != null && mGOAllyAvatar.GetComponent<Avatar>() != null) 
		{
			isUpdating |= mGOAllyAvatar.GetComponent<Avatar>().hasSpellIngredientsUpdating();
		}
		
		isUpdating |= CharacterHitManager.Instance.isUpdating();					// Checks if there are still animations in the queue
		if (!isUpdating)
		{
			// hasPending is checked only when nothing else is running, so the method stays true
			// until both queued hits and their pending events are done.
			isUpdating = CharacterHitManager.Instance.hasPending();					// Waits until all animation events are totally processed.
		}
		return isUpdating;
	}
	#endregion
}
