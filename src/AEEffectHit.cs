/*
 * Runs once per event, and on update passes the affected object to CharacterHitManager's consume.
 * Configuring and resetting do nothing.
 */
using UnityEngine;

public class AEEffectHit : IAEEffect
{
	public AEEffectHit()
	{
	}

	public override string GetEffectName{ get { return "AEEffectHit"; } }
	public override bool IsExecuteOnce{ get { return true; } }

	public override void ConfigureInternals()
	{
	}

	public override void ResetEffect()
	{
	}

	public override void UpdateEvent( GameObject pTargetGO )
	{
		CharacterHitManager.Instance.consume( m_kAffectedGO );
	}
}
