/*
 * Spawns a particle for an action event through the affected object's AEParticlesController and
 * removes it again on reset. ConfigureInternals looks up the controller and arms creation; each
 * UpdateEvent turns the controller's clock into a 0..1 ratio of the event and, while armed and
 * below 0.95, reads the event's JSON settings and makes one AddParticle attempt. ResetEffect
 * removes a particle that was made and re-arms creation only in that case. The three fields are
 * shared by these calls, so ConfigureInternals must run before UpdateEvent.
 */
using UnityEngine;
using System.Globalization;

/// <summary>
/// Spawns one 3D particle on the affected character through its AEParticlesController: on a bone,
/// around the model, or along the path to the action's target. The settings come from the
/// AEEffectParticleUILogic panel. Creation is tried only once per reset, even if it fails.
/// </summary>
public class AEEffectParticle : IAEEffect
{
	private AEParticlesController m_pParticlesController;
	private AEParticlesController.AEParticle m_kRelatedParticle;

	/// <summary>
	/// Set after the first attempt whether or not AddParticle returned a particle; cleared by
	/// ConfigureInternals, and by ResetEffect only when a particle existed.
	/// </summary>
	private bool m_bTriedToCreate;

	public AEEffectParticle()
	{
	}

	public override string GetEffectName{ get { return "AEEffectParticle"; } }
	public override bool IsExecuteOnce{ get { return false; } }

	public override void ConfigureInternals()
	{
		m_pParticlesController = m_kAffectedGO.transform.GetComponent<AEParticlesController>();
		m_bTriedToCreate = false;
	}

	public override void ResetEffect()
	{
		if (m_kRelatedParticle!=null)
		{
			if (m_pParticlesController!=null)
			{
				m_pParticlesController.RemoveParticle(m_kRelatedParticle);
			}
			m_kRelatedParticle = null;
			m_bTriedToCreate = false;
		}
	}

	public override void UpdateEvent( GameObject pTargetGO )
	{
		double fEventStartingTimeProcessed = m_kAssignedEvent.GetStartingTimeProcessed();
		double fEventElapsedTime = m_kEventsController.m_fCurrentActionsTime - fEventStartingTimeProcessed;
		// Example: event starting at 1000, lasting 500, clock at 1250 gives 0.5; times before the
		// start give 0 and past the end give 1.
		float fDeltaEventRatio = (float)(fEventElapsedTime / m_kAssignedEvent.GetDurationTimeProcessed());
		if (fDeltaEventRatio < 0.0f)
			fDeltaEventRatio = 0.0f;

		if (fDeltaEventRatio > 1.0f)
			fDeltaEventRatio = 1.0f;

		if (m_kRelatedParticle==null && m_bTriedToCreate==false)
		{
			// From 0.95 on, no attempt is made and the flag stays unset, so a later frame with an
			// earlier clock can still create it.
			if (fDeltaEventRatio < 0.95f)
			{
				string strSelectedParticle = (string)m_kEventJSONData[ "ParticleSelected" ];
				string strPath = (string)m_kEventJSONData[ "ParticlePath" ];
				// When a setting or the controller is missing, the flag is still set below, so
				// this event makes no further attempt.
				if (strSelectedParticle!=null && strSelectedParticle.Length>0 && strPath!=null && strPath.Length>0 && m_pParticlesController!=null)
				{
					bool bIsSelectingAsInitParent = false;

					bool bIsBonesAttached = m_kEventJSONData[ "IsBonesAttached" ].AsBool;

					string strBoneSelected = string.Empty;
					if (bIsBonesAttached == true)
					{
						strBoneSelected = (string)m_kEventJSONData[ "SelectedBone" ];
						// Bone attachment also makes the composer take the Model child as its
						// initial parent with the flag true.
						bIsSelectingAsInitParent = true;
					}

					// The picker stores the folder with its trailing separator, so folder and name
					// are joined directly.
					string strParticlePath = strPath+strSelectedParticle;

					bool bIsModelAround = m_kEventJSONData[ "IsModelAround" ].AsBool;

					float fParticleScale = m_kEventJSONData[ "ParticleScale" ].AsFloat;

					bool bIsIgnoringParentRotation = m_kEventJSONData[ "IgnoreParentRotation" ].AsBool;

					// The panel always writes the offset as "x,y,z".
					string strParticleOffset = (string)m_kEventJSONData[ "ParticleOffset" ];
					// Needs three comma-separated parts; invariant parsing reads "1.5,0,-2" the
					// same in every locale.
					string[] aOffset = strParticleOffset.Split( new char[] { ',' } );
					Vector3 particleOffset = new Vector3( float.Parse(aOffset[0], CultureInfo.InvariantCulture), float.Parse(aOffset[1], CultureInfo.InvariantCulture), float.Parse(aOffset[2], CultureInfo.InvariantCulture) );

					m_kRelatedParticle = m_pParticlesController.AddParticle(m_kAffectedGO, strParticlePath, particleOffset, fParticleScale, bIsModelAround, bIsIgnoringParentRotation, strBoneSelected, Vector3.zero, false, m_kAssignedEvent.m_kAssignedTimeLineAction.m_kAssignedCharacterAction.m_strAssignedGameAction);

					if (m_kRelatedParticle != null)
					{
						ParticleEffectComposer kParticleEffectcomposer = m_kRelatedParticle.m_kParticleGO.GetComponent<ParticleEffectComposer>();
						if (kParticleEffectcomposer != null)
						{
							Transform kModelTransform = m_kAssignedEvent.m_kAffectedGO.transform.Find("Model");
							if (kModelTransform!=null)
							{
								kParticleEffectcomposer.SetInitialParent( kModelTransform, bIsSelectingAsInitParent );
							}

							// The particle plays at the event's time scale.
							kParticleEffectcomposer.TimeScale = m_kAssignedEvent.m_fTimeScale;
						}
					}
				}

				m_bTriedToCreate = true;
			}
		}
	}
}
