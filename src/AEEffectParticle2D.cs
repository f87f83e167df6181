/*
 * Spawns one particle effect for a timeline event through the AEParticlesController on the
 * affected object, and removes it on reset. UpdateEvent makes a single creation attempt on the
 * first call before 95% of the event, reading path, bone, offset, rotation, scale and flags from
 * the event JSON. It then configures the spawned object: it detaches it for StayOnPlace, moves it
 * to a UI layer in popup mode, and sets up its ParticleEffectComposer. IsPopupModel and Layer take
 * effect only if set before that attempt.
 */
using UnityEngine;
using System.Globalization;

public class AEEffectParticle2D : IAEEffect
{
	private AEParticlesController m_pParticlesController;
	private AEParticlesController.AEParticle m_kRelatedParticle;
	
	public static float s_fDefaultParticleSpaceX = 1.5f;
	public static float s_fDefaultParticleSpaceY = 2.0f;
	
	/// <summary>
	/// Latch that stops a failed creation (missing settings, no controller, or a null result from
	/// AddParticle) from being retried every frame.
	/// </summary>
	private  bool m_bTriedToCreate;
	
	private bool m_bIsPopupModel = false;
	private string mLayer;
	
	public AEEffectParticle2D()
	{
	}

	public override string GetEffectName{ get { return "AEEffectParticle2D"; } }
	public override bool IsExecuteOnce{ get { return false; } }
	
	public bool IsPopupModel
	{
		set { m_bIsPopupModel = value; }
	}

	public string Layer
	{
		set { mLayer = value; }
	}

	public override void ConfigureInternals()
	{
		// Taken from the affected object itself; without it no particle is ever created.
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
			// A failed attempt stays latched until ConfigureInternals re-arms it when the event
			// plays again.
			m_bTriedToCreate = false;
		}
	}
	
	public override void UpdateEvent( GameObject pTargetGO )
	{
		double fEventStartingTimeProcessed = m_kAssignedEvent.GetStartingTimeProcessed();
		double fEventElapsedTime = m_kEventsController.m_fCurrentActionsTime - fEventStartingTimeProcessed;
		float fDeltaEventRatio = (float)(fEventElapsedTime / m_kAssignedEvent.GetDurationTimeProcessed());
		if (fDeltaEventRatio < 0.0f)
			fDeltaEventRatio = 0.0f;
		
		if (fDeltaEventRatio > 1.0f)
			fDeltaEventRatio = 1.0f;

		if (m_kRelatedParticle==null && m_bTriedToCreate==false)
		{
			// No attempt is made from 0.95 upward, and the latch stays unset then, so an event
			// first updated that late gets no particle.
			if (fDeltaEventRatio < 0.95f)
			{
				string strSelectedParticle = (string)m_kEventJSONData[ "ParticleSelected" ];
				string strPath = (string)m_kEventJSONData[ "ParticlePath" ];
				if (strSelectedParticle!=null && strSelectedParticle.Length>0 && strPath!=null && strPath.Length>0 && m_pParticlesController!=null)
				{
					// True only when bone attachment is on; it is passed on to SetInitialParent.
					bool bIsSelectingAsInitParent = false;

					bool bIsBonesAttached = m_kEventJSONData[ "IsBonesAttached" ].AsBool;
					
					string strBoneSelected = string.Empty;
					if (bIsBonesAttached == true)
					{
						strBoneSelected = (string)m_kEventJSONData[ "SelectedBone" ];
						bIsSelectingAsInitParent = true;
					}

					// The full resource path is a plain concatenation; for example, "FX/" and
					// "Spark" give "FX/Spark".
					string strParticlePath = strPath+strSelectedParticle;
					
					bool bIsModelAround = m_kEventJSONData[ "IsModelAround" ].AsBool;
					
					float fParticleScale = m_kEventJSONData[ "ParticleScale" ].AsFloat;
					
					bool bIsIgnoringParentRotation = m_kEventJSONData[ "IgnoreParentRotation" ].AsBool;
					
					string strParticleOffset = (string)m_kEventJSONData[ "ParticleOffset" ];
					// ParticleOffset must hold three comma-separated invariant-culture numbers;
					// unlike ParticleRotation, it has no fallback when empty.
					string[] aOffset = strParticleOffset.Split( new char[] { ',' } );
					Vector3 particleOffset = new Vector3( float.Parse(aOffset[0], CultureInfo.InvariantCulture), float.Parse(aOffset[1], CultureInfo.InvariantCulture), float.Parse(aOffset[2], CultureInfo.InvariantCulture) );
					
					string strParticleEulerRot = (string)m_kEventJSONData[ "ParticleRotation" ];
					Vector3 vect3EulerRot = Vector3.zero;
					// An empty or missing rotation leaves zero Euler angles.
					if (strParticleEulerRot != null && strParticleEulerRot.Length>0)
					{
						string[] aRot = strParticleEulerRot.Split( new char[] { ',' } );
						vect3EulerRot = new Vector3( float.Parse(aRot[0], CultureInfo.InvariantCulture), float.Parse(aRot[1], CultureInfo.InvariantCulture), float.Parse(aRot[2], CultureInfo.InvariantCulture) );
					}
					
					bool bFlipX = m_kEventJSONData[ "FlipX" ].AsBool;
					
					bool bFlipY = m_kEventJSONData[ "FlipY" ].AsBool;
					
					bool bPermanent = m_kEventJSONData[ "Permanent" ].AsBool;
					
					bool bStayOnPlace = m_kEventJSONData[ "StayOnPlace" ].AsBool;
					
					m_kRelatedParticle = m_pParticlesController.AddParticle(m_kAffectedGO, strParticlePath, particleOffset, fParticleScale, bIsModelAround, bIsIgnoringParentRotation, strBoneSelected, vect3EulerRot, bPermanent, m_kAssignedEvent.m_kAssignedTimeLineAction.m_kAssignedCharacterAction.m_strAssignedGameAction, bStayOnPlace);

					if (m_kRelatedParticle != null)
					{
						Transform kModelTransform = m_kAssignedEvent.m_kAffectedGO.transform.Find("Model");
						if (bStayOnPlace == true)
						{
							// Unparents while keeping the world pose and clears the stored parent,
							// so the effect stays where it spawned.
							m_kRelatedParticle.m_kParticleGO.transform.SetParent(null, true);
							m_kRelatedParticle.m_kParticleParentGO = null;
						}

						// ########## OVERLAY ##########
						if (m_bIsPopupModel == true)
						{
							// Popup mode moves the effect to the given layer and switches its
							// shaders for the 3D canvas.
							UIUtils.setLayer( m_kRelatedParticle.m_kParticleGO, mLayer, null, -1, false );
							UIUtils.SetShadersForCanvas3D( m_kRelatedParticle.m_kParticleGO );
						}
						// ########## END OF OVERLAY ###
						
						ParticleEffectComposer kParticleEffectcomposer = m_kRelatedParticle.m_kParticleGO.GetComponent<ParticleEffectComposer>();
						if (kParticleEffectcomposer != null)
						{
							// The initial parent is the "Model" child of the event's affected
							// object, and is skipped when there is none.
							if (kModelTransform!=null)
							{
								kParticleEffectcomposer.SetInitialParent( kModelTransform, bIsSelectingAsInitParent );
							}

							kParticleEffectcomposer.m_Permanent = bPermanent;
							kParticleEffectcomposer.TimeScale = m_kAssignedEvent.m_fTimeScale;
							kParticleEffectcomposer.Overlay = m_kEventJSONData[ "Overlay" ].AsBool;

							kParticleEffectcomposer.FlipX = bFlipX;
							kParticleEffectcomposer.FlipY = bFlipY;

							bool bIsShuriken = m_kEventJSONData[ "Shuriken" ].AsBool;
							if (bIsShuriken == true || bPermanent==true)
							{
								// Added only when absent, so a prefab that already has this
								// component keeps its own; a permanent effect receives the new
								// component disabled.
								if (m_kRelatedParticle.m_kParticleGO.GetComponent<CFX_AutoDestructShuriken>()==null)
								{
									CFX_AutoDestructShuriken kShurikenComponent = m_kRelatedParticle.m_kParticleGO.AddComponent<CFX_AutoDestructShuriken>();
									if (bPermanent==true)
										kShurikenComponent.enabled = false;
								}
							}
						}
					}
				}
				
				// Latched after any attempt inside the window, whether or not it succeeded.
				m_bTriedToCreate = true;
			}
		}			
	}
}
