/*
 * Helpers the turn loop uses around spells. They check that every character of one team has
 * stopped animating, play a random funny idle on one creature while the player waits, and pass the
 * boss and its companions to the UI's boss spell display.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Scene	// Retains spell logic
{
	#region SPELLS
	public bool __animationsFinished(bool allies)
	{
		List<GameObject> kChars = allies ? Allies : Enemies; 
		GameObject goAvatar = allies ? mGOAllyAvatar : mGOEnemyAvatar;
		
		for (int i = 0; i < kChars.Count; ++i)
		{
			AEEventsController.AETimeLineAction kAction = ActionsManager.SharedInstance.GetCurrentPlayingAction(kChars[i].GetComponent<Creature>().Anim.Prefab, null);
			// A creature still in its idle action counts as finished. The avatar counts as busy
			// while any action is playing, idle or not.
			if (kAction != null && !kAction.m_kAssignedCharacterAction.m_strAssignedGameAction.Equals("ACTION_IDLE"))
			{
				return false;
			}
		}
		
		if (goAvatar != null)
		{
			AEEventsController.AETimeLineAction kAction = ActionsManager.SharedInstance.GetCurrentPlayingAction(goAvatar.GetComponent<Avatar>().Anim.Prefab, null);
			if (kAction != null)
			{
				return false;
			}
		}
		
		// Even with every character still, the team is not finished until the scenario's intro has
		// ended.
		return mSceneConfig.CurrentScenario.FinishedIntro;
	}
	
	private void __showRandomFunnyAnimation()
	{
		List<Creature> validCreatures = new List<Creature> ();
		Creature kCreature;

		foreach (GameObject o in Allies) 
		{
			kCreature = o.GetComponent<Creature> ();
			if (kCreature != null && !kCreature.IsDead && !kCreature.isFrozen() && kCreature.CanDoFunnyAnimInGame)
			{
				validCreatures.Add(kCreature);
			}
		}
		
		foreach (GameObject o in Enemies) 
		{
			kCreature = o.GetComponent<Creature> ();
			// Bosses and minibosses never play the funny idle. Dead, frozen or opted-out creatures
			// on either side are left out too.
			if (kCreature != null && !kCreature.IsDead && !kCreature.isFrozen() && !kCreature.IsBoss && !kCreature.IsMiniBoss && kCreature.CanDoFunnyAnimInGame)
			{
				validCreatures.Add(kCreature);
			}
		}
		
		if(validCreatures.Count > 0)
		{
			int i = UnityEngine.Random.Range(0, validCreatures.Count);
			validCreatures[i].playAction(null, "ACTION_FUNNY_IDLE", false, 1.0f, 1.0f, false, false);
		}
	}

	private void __setBossSpells()
	{
		Creature kBoss = null;
		List<Creature> kOthers = new List<Creature>();
		foreach (GameObject go in Enemies)
		{
			if (go != null && go.GetComponent<Creature>() != null)
			{
				if (go.GetComponent<Creature>().IsBoss)
				{
					// If several enemies are flagged as boss, the last one found is used and the
					// earlier ones go into neither list.
					kBoss = go.GetComponent<Creature>();
				}
				else
				{
					kOthers.Add(go.GetComponent<Creature>());
				}
			}
		}
		if (kBoss != null)
		{
			mGOUI.GetComponent<ScreenUI>().configureBossSpells(kBoss, kOthers);
		}
	}
	
	static readonly float 							MAX_FUNNY_IDLE_TIME = 10.0f;
	#endregion
}
