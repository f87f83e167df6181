/*
 * Drives the battle's visual set pieces: victory poses, hiding and showing character models, idle
 * animations with random start values, wave entrance animations and the enemy move-in effect.
 * Models are hidden by moving their Model child 1000 units up rather than by disabling them.
 * Ghost-material swaps made here are collected in savedMaterials so that __restoreMaterials can
 * undo them later.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class Scene	// Retains all gfx methods
{
	#region GFX_METHODS
	private void __playAlliesVictoryAnim()
	{
		for (int i = 0; i < Allies.Count; ++i)
		{
			Allies[i].GetComponent<Creature>().victory();
		}
		
		if (mGOAllyAvatar != null)
		{
			mGOAllyAvatar.GetComponent<Avatar>().victory(0);
		}

		if (mSceneConfig != null && mSceneConfig.CurrentScenario != null)
		{
			playCameraAction (Scenario.eCameraType.E_CAMERA_VICTORY, Scenario.SPEED_FOR_CAMERA_VICTORY);
			mGOUI.GetComponent<ScreenUI>().AudioObject.onEvent("victory", new string[]{});
			// __hide(true) also hides the whole UI, so the victory camera plays with no interface
			// shown.
			__hide(true);
		}
		
		__lifebarsVisible(false);
	}

	private void __hideCharacter(GameObject go)
	{
		// Moving the Model child far above the scene keeps the object and its components alive.
		// __ShowCharacter undoes this by resetting the local position to zero.
		go.transform.parent.FindChild("Model").localPosition = Vector3.up * 1000.0f;
	}

	private void __hideAllyCharacters()								
	{
		for (int i = 0; i < Allies.Count; ++i)
		{
			__hideCharacter(Allies[i]);

			// Each ghost swap returns the materials it replaced. They accumulate in savedMaterials
			// until __restoreMaterials reapplies them.
			savedMaterials.AddRange(ModelsUtils.changeToGhost(Allies[i].GetComponent<Creature>().Anim.Prefab, false));
		}
	}

	private void __hideEnemyCharacters()								
	{
		for (int i = 0; i < Enemies.Count; ++i)
		{
			__hideCharacter(Enemies[i]);
		}
	}
	
	private void __ShowCharacter(GameObject go)
	{
		go.transform.parent.FindChild("Model").localPosition = Vector3.zero;
	}

	public void __showAllyCharacters()								
	{
		for (int i = 0; i < Allies.Count; ++i)
		{
			__ShowCharacter(Allies[i]);
		}
	}

	private void __showEnemyCharacters()								
	{
		for (int i = 0; i < Enemies.Count; ++i)
		{
			__ShowCharacter(Enemies[i]);
		}
	}

	#region ANIMATIONS
	#region IDLE
	public void __playIdleAnimCreatures(List<GameObject> _characters)
	{
		for (int i = 0; i < _characters.Count; ++i)
		{
			__playIdleAnim(_characters[i].GetComponent<Creature>());
		}
	}
	
	public void __playIdleAnim(Creature _creature)
	{
		// The start value is drawn from [-2000, 0], so creatures sent to idle together each
		// receive a different value.
		_creature.idle (-UnityEngine.Random.Range(0.0f, 2000.0f));
	}

	public void __playAvatarIdleAnim(bool _enemy, bool _new = false)
	{
		Avatar _avatar;
		
		if (_enemy)
		{
			_avatar = mGOEnemyAvatar.GetComponent<Avatar>();
		}
		else
		{
			_avatar = mGOAllyAvatar.GetComponent<Avatar>();
		}

		// Only the avatar whose turn is next in mCreatureSort plays the ready-to-attack idle, and
		// _new is passed on to it.
		if (_avatar != null && _avatar == mCreatureSort.NextAvatar)
		{
			_avatar.idleReadyToAttack(_new, 0);
		}
		else
		{
			_avatar.idle(-UnityEngine.Random.Range(0.0f, 2000.0f));
		}
	}

	private void __playAlliesIdleAnim()
	{
		for (int i = 0; i < Allies.Count; ++i)
		{
			Allies[i].GetComponent<Creature>().resetActions();
			Allies[i].GetComponent<Creature>().idle (-UnityEngine.Random.Range(0.0f, 2000.0f));
		}
		if (mGOAllyAvatar != null)
		{
			__playAvatarIdleAnim(false, false);
		}
	}

	public void __playEnemiesIdleAnim()
	{
		for (int i = 0; i < Enemies.Count; ++i)
		{
			Enemies[i].GetComponent<Creature>().idle (UnityEngine.Random.Range(-2000.0f, 0.0f));
		}
		if (mGOEnemyAvatar != null)
		{
			__playAvatarIdleAnim(true, false);
		}
	}
	#endregion
	#region WAVE
	public void __playWaveShowAnim()
	{
		for (int i = 0; i < Enemies.Count; ++i)
		{
			Enemies[i].GetComponent<Creature>().resetActions();
			Enemies[i].GetComponent<Creature>().show (0);
		}
	}
	
	public void __playBossWaveShowAnim()
	{
		for (int i = 0; i < Enemies.Count; ++i)
		{
			Enemies[i].GetComponent<Creature>().resetActions();
			Enemies[i].GetComponent<Creature>().showBoss();
		}
	}

	public void __playEnemiesMoveInTransformations()
	{
		float time = 2.0f;
		List<GameObject> kList = new List<GameObject>();
		kList.AddRange(Enemies);
		// The enemy avatar is appended so it gets the same move-in effect. A null avatar is
		// skipped by the check below.
		kList.Add(mGOEnemyAvatar);
		for (int i = 0; i < kList.Count; ++i)
		{
			GameObject kEnemy = kList[i];

			if (kEnemy == null)
			{
				continue;
			}

			AnimatorManager kAnim = null;
			if (kEnemy.GetComponent<Creature>() != null)
			{
				kAnim = kEnemy.GetComponent<Creature>().Anim;
			}
			else if (kEnemy.GetComponent<Avatar>() != null)
			{
				kAnim = kEnemy.GetComponent<Avatar>().Anim;
			}

			savedMaterials.AddRange(ModelsUtils.changeToGhost(kAnim.Prefab, false));
			// showModel and addScale both get time * 0.5 = 1.0 as their duration argument. The
			// scale runs from half the prefab's local scale to its full value, so a scale of 4
			// grows from 2 to 4.
			kAnim.showModel(time * 0.5f, 0, 1, 0);																				//FX_MANAGER CALL
			mCharacterFXManager.addScale(kAnim.Prefab, time * 0.5f, 0, IEaseFunction.eType.E_LINEAL, false, true, kAnim.Prefab.transform.localScale / 2f, kAnim.Prefab.transform.localScale, ICrono.eType.E_VARIABLE);
		}
	}
	#endregion
	#endregion
	#endregion
}
