/*
 * Runs the ally summon sequence as a state machine that Update advances once per frame. It waits
 * one second, summons the ally avatar, and after a fixed delay reveals every ally creature with a
 * random stagger. It then restores scene materials and finishes. Each step replaces mCrono, and
 * the next step runs only once that timer reports Finished.
 */
using UnityEngine;

public class AlliesSummonAnimation : SummonAnimation
{
	enum EState
	{
		E_INIT,
		E_STEP_1,
		E_STEP_2,
		E_STEP_3,
		E_STEP_4
	}

	static float fixedOffset = 1.100f;

	static float timeToComplete = 0.400f;

	EState mState;
	
	public AlliesSummonAnimation( Scene kScene )
	{
		mScene 		= kScene;
		mIsFinished = false;
		mState		= EState.E_INIT;
	}
	
	override public void Update() 
	{
		switch( mState )
		{
			case EState.E_INIT:
				step1();
				break;

			case EState.E_STEP_1:
				if(mCrono.Finished)
				{
					step2();
				}
				break;

			case EState.E_STEP_2:
				if(mCrono.Finished)
				{
					step3();
				}
				break;

			case EState.E_STEP_3:
				if(mCrono.Finished)
				{
					step4();
				}
				break;
			
			case EState.E_STEP_4:
				if(mCrono.Finished)
				{
					mIsFinished = true;
				}
				break;

			default:
				break;
		}
	}


	void step1()
	{
		mCrono = ICrono.newVariableCrono(1.0f);

		mState = EState.E_STEP_1;
	}

	void step2()
	{		
		if(mScene.AllyAvatar != null)
		{	
			mScene.AllyAvatar.GetComponent<Avatar>().resetActions();
			mScene.AllyAvatar.GetComponent<Avatar>().summoned(0);

			// With no ally avatar, mCrono keeps the already finished one-second timer, so step 3
			// runs on the next frame.
			mCrono = ICrono.newVariableCrono(fixedOffset);
		}
		mState = EState.E_STEP_2;
	}

	void step3()
	{
		if(mCrono.Finished)
		{
			mScene.__showAllyCharacters();
			float extraWaitTime = 1.0f;
			for (int i = 0; i < mScene.Allies.Count; i++) 
			{
				float randomTime = UnityEngine.Random.Range (0.0f, 1.0f);
				Creature creature = mScene.Allies[i].GetComponent<Creature>();
				creature.resetActions();

				// This is in milliseconds: a randomTime of 0.25 gives (0.25 + 0.4) * 1000 = 650.
				float summonTime = ((randomTime) + timeToComplete) * 1000;

				creature.idle(-(randomTime * 1000));
				creature.summoned( summonTime );
				creature.Anim.showModel( timeToComplete, 0, 1.0f, randomTime );
			}
			// The 1.4 s wait matches the longest stagger (1.0 s) plus the 0.4 s reveal.
			mCrono = ICrono.newVariableCrono(timeToComplete+ extraWaitTime);
			mState = EState.E_STEP_3;
		}
	}

	void step4()
	{
		mScene.__restoreMaterials();
		mState = EState.E_STEP_4;
	}
}
