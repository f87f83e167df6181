/*
 * Thin Scene wrappers that forward turn-order changes to mCreatureSort, pass camera requests to
 * the current scenario, store the ally, target and spell chosen for the update loop, and push one
 * animation time scale to both team managers. Each forwarder first checks that the object it needs
 * exists. If it does not, the forwarder does nothing or returns false or 0, so calls made before a
 * level is loaded have no effect.
 */
using UnityEngine;

public partial class Scene	// Retains all Action logic
{
	public void decCreatureSpeedPercentage(Creature _creature)
	{
		if (mCreatureSort != null)
		{
			// The amount comes from SpeedDecrementAfterAttack, which reads 0 while mSceneConfig is
			// null.
			mCreatureSort.decSpeedPercentage(_creature, SpeedDecrementAfterAttack);
		}
	}

	public void incCreatureSpeedPercentage(Creature _creature, float _percentage)
	{
		if (mCreatureSort != null)
		{
			// An increase is sent as a decrease by the negated amount: passing 0.2 calls
			// decSpeedPercentage with -0.2.
			mCreatureSort.decSpeedPercentage(_creature, -_percentage);
		}
	}

	public void addCreatureToSort(Creature _creature, float _scaleTurnTime, float _initialTurnTime)
	{
		if (mCreatureSort != null)
		{
			mCreatureSort.addCreature(_creature, _scaleTurnTime, _initialTurnTime);
		}
	}

	public void reTurn(Creature _creature)
	{
		if (mCreatureSort != null)
		{
			mCreatureSort.reTurn(_creature);
		}
	}

	public void exchangeSpeedPercentage(Creature _toRemove, Creature _toAdd, float _percentage)
	{
		if (mCreatureSort != null)
		{
			mCreatureSort.exchangeSpeedPercentage(_toRemove, _toAdd, _percentage);
		}
	}

	public void addAvatarToSort(Avatar _avatar, float _initialTurnTime, float _endTurnTime)
	{
		if (mCreatureSort != null)
		{
			mCreatureSort.addAvatar(_avatar, AvatarManager.Instance.Speed, 0);
		}
	}

	public bool avatarIsReady()
	{
		if (mCreatureSort != null)
		{
			Avatar kAvatar = mCreatureSort.NextAvatar;
			// Only an ally-side avatar counts as ready. When the next avatar in turn order is the
			// enemy's, this returns false.
			if (kAvatar != null && !kAvatar.IsEnemy)
			{
				return true;
			}
		}
		return false;
	}

	public float getAvatarProgress()				// Returns how much of the way, avatar has done. This will be the speed of the race.
	{
		if (mCreatureSort != null)
		{
			return mCreatureSort.getAvatarProgress(false);
		}
		return 0.0f;
	}

	public void setAllyTarget(Creature creature)
	{
		mNextAlly = creature;
	}

	public void setCombatTarget(Creature creature)
	{
		// A creature covered by a human shield redirects the choice, so the stored target becomes
		// the shield's target and later spell execution in update is aimed at that creature
		// instead.
		if (creature.hasHumanShield())
		{
			creature = creature.getHumanShieldTarget();
		}
		mNextTarget = creature;
	}

	public void setSpellIdxSelected(int idx)
	{
		mNextSpellIdx = idx;
	}

	public void enableCameraShake()
	{
		if (mGOCameraShake == null)
		{
			mGOCameraShake = (GameObject)GameObject.Instantiate(Resources.Load("Scene/CameraShake"));
		}

		mGOCameraShake.GetComponent<CameraShake>().ExecuteEffect();
	}

	public void playCameraAction(Scenario.eCameraType _camType, float _speed)
	{
		if (mSceneConfig != null && mSceneConfig.CurrentScenario != null)
		{
			mSceneConfig.CurrentScenario.playCameraAction(_camType, _speed);
		}
	}

	public bool isCameraActionPlaying(Scenario.eCameraType _camType)
	{
		if (mSceneConfig != null && mSceneConfig.CurrentScenario != null)
		{
			return mSceneConfig.CurrentScenario.isCameraActionPlaying(_camType);
		}
		return false;
	}

	public void setCamera(Vector3 kCameraPosition, Quaternion kCameraRotation, float fFov)
	{
		Debug.Log("mCurrentState is "  +mCurrentState.ToString());
		if (mSceneConfig != null && mSceneConfig.CurrentScenario != null)
		{
			mSceneConfig.CurrentScenario.setCamera(kCameraPosition, kCameraRotation, fFov);
		}
	}

	public void setTimeForCharacterActions(float time)
	{
		// Stored so that restart, restartCurrentWave, nextWave and every loadLevel can reapply the
		// same multiplier after they rebuild the character managers.
		m_fCharacterActionsMultiplier = time;
		setTimeForType(CharacterActions.eTimmingType.eAttack, time);
		setTimeForType(CharacterActions.eTimmingType.eCastSpell, time);
		setTimeForType(CharacterActions.eTimmingType.eDie, time);
		setTimeForType(CharacterActions.eTimmingType.eMove, time);
		// Receiving spells, idle, summon and victory always run at 1.0. Only the four action types
		// above follow the chosen multiplier.
		setTimeForType(CharacterActions.eTimmingType.eReceiveSpell, 1.0f);
		setTimeForType(CharacterActions.eTimmingType.eIdle, 1.0f);
		setTimeForType(CharacterActions.eTimmingType.eSummon, 1.0f);
		setTimeForType(CharacterActions.eTimmingType.eVictory, 1.0f);
	}

	private void setTimeForType(CharacterActions.eTimmingType _type, float _time)
	{
		if (mAlliesMgr != null)
		{
			mAlliesMgr.setTimeForType(_type, _time);
		}
		if (mEnemiesMgr != null)
		{
			mEnemiesMgr.setTimeForType(_type, _time);
		}
	}
}
