/*
 * Plays the enemies' entrance once the scenario intro has ended. It shows a boss-wave animation, a
 * move-in and wave show for later waves, or plain idle for wave 0. It then polls until the scene's
 * animations finish and sets the enemies, and any enemy avatar, to idle. It uses no timer.
 */
using UnityEngine;


public class EnemiesSummonAnimation : SummonAnimation 
{
	enum EState 
	{
		E_INIT,
		E_STEP_1,
		E_STEP_2,
		E_STEP_3,
		E_STEP_4
	}

	SceneConfig 		mSceneConfig;
	EState				mState;
	
	
	public EnemiesSummonAnimation( Scene kScene, SceneConfig kSceneConfig )
	{
		mScene = kScene;
		mIsFinished = false;
		mSceneConfig = kSceneConfig;
		mState = EState.E_INIT;
	}

	override public void Update()
	{
		switch( mState )
		{
			case EState.E_INIT:
				step1();
				break;
		
			case EState.E_STEP_1:
				step2();
				break;
				
			case EState.E_STEP_2:
				mIsFinished = true;
				break;

			default:
				break;
		}
	}
	
	void step1()
	{
		// Until the intro ends the state stays E_INIT, so this check repeats on every Update.
		if( mSceneConfig.CurrentScenario.FinishedIntro )
		{
			mState = EState.E_STEP_1;
			if ( mScene.IsBossWave )
			{
				mScene.__playBossWaveShowAnim();
			}
			else if ( mSceneConfig.Wave > 0 )
			{
				mScene.__playEnemiesMoveInTransformations();
				mScene.__playWaveShowAnim();
			}
			else // wave 0
			{
				mScene.__playEnemiesIdleAnim();
			}
		}
	}

	void step2()
	{
		if ( mScene.__animationsFinished( false ) )
		{
			mState = EState.E_STEP_2;
			mScene.__playEnemiesIdleAnim();
			if ( mScene.EnemyAvatar )
			{
				mScene.__playAvatarIdleAnim( false, false );
			}
		}
	}
}
