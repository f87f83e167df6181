/*
 * Drives a cinematic camera for one timeline event. On the first update it takes over the scene
 * camera, sets its field of view and start position, and then either samples a named clip on the
 * camera's own Animation or instantiates a camera prefab from Resources and reads local offset
 * poses for it. Each later update turns the event's elapsed time into a clip time, samples the
 * clip, and moves the scene camera by the animated displacement: scaled to the battle size for the
 * generic camera, or following a pivot under the prefab's camera bone. ConfigureInternals must run
 * before UpdateEvent, and ResetEffect hands the camera back to CameraManager while this instance
 * still holds the cinematic slot.
 */
using UnityEngine;
using System.Globalization;

public class AEEffectCamera : IAEEffect
{
	/// <summary>
	/// Multiplier applied to the pivot offset in CalculateCameraInitPosition for the generic
	/// camera.
	/// </summary>
	private const float c_fResizeModelAround = 4f;

/// <summary>
/// Reference battle size that measured sizes are divided by, per axis. A battle exactly this size
/// gives 0.75 after the later factor, which is clamped up to 1, so displacements only stretch once
/// a battle is more than a third larger than this.
/// </summary>
public readonly Vector3 c_kDefaultProportionsSize = new Vector3(42.7f, 20.8f, 85.8f);

	private double m_fOffsetAnimationTime;

	/// <summary>
	/// Set after the first UpdateEvent's setup pass, whether or not the camera was taken.
	/// ResetEffect clears it so the next play repeats setup.
	/// </summary>
	private  bool m_bExecutedOnce;
	private GameObject m_kAffectedCameraGO;
	private Animation m_kAffectedCameraAnimation;
	private AnimationState m_kCameraAnimationProcessing;
	/// <summary>
	/// World start position from CalculateCameraInitPosition; the animated displacement is added to
	/// it on every update.
	/// </summary>
	private Vector3 m_kInitCameraPosition;
	private Quaternion m_kInitCameraRotation;
	/// <summary>
	/// Position of the Animation's transform sampled at clip time zero, the baseline that later
	/// sampled positions are measured against.
	/// </summary>
	private Vector3 m_kInitCameraAnimPosition;
	/// <summary>
	/// Local position of the affected object at setup. With an attached model, the camera also
	/// follows the object's later local movement from here.
	/// </summary>
	private Vector3 m_kInitModelPosition;
	/// <summary>
	/// Mean of the targets' positions, raised by half the tallest target collider; used by the
	/// "AtAverageTargets" look-at mode.
	/// </summary>
	private Vector3 m_kAverageTargetsPosition;

	/// <summary>
	/// The four interpolate fields are the prefab's start and end local poses, read from the event
	/// JSON with defaults when missing.
	/// </summary>
	private Vector3 m_kInterpolateInitPosition;
	private Vector3 m_kInterpolateEndPosition;
	private Quaternion m_kInterpolateInitRotation;
	private Quaternion m_kInterpolateEndRotation;

	/// <summary>
	/// Event ratio at which interpolation began; the ease runs over the span left from here to 1.
	/// </summary>
	private float m_fStartedDeltaInterpolation;
	private float m_fDeltaInterpolation;
	/// <summary>
	/// Ratio the prefab pose was last written for. -1 cannot match a ratio clamped to 0..1, so it
	/// forces the next write.
	/// </summary>
	private float m_fLastDeltaInterpolatedProcessed;

	/// <summary>
	/// Event ratio from which interpolation may start, compared with the clamped 0..1 ratio rather
	/// than with a time.
	/// </summary>
	private double m_fCameraOffsetTransformStartTime;
	private  bool m_bInterpolationStarted;
	private CustomEase m_kInterpolationEase;

	/// <summary>
	/// True when CameraPrefabPath is empty or missing: the scene camera's own Animation is sampled
	/// and its displacement scaled. False means an instantiated prefab is used instead.
	/// </summary>
	private bool m_bGenericCamera;
	private bool m_bIsModelAttached;
	/// <summary>
	/// Added to the clip time computed from elapsed event time.
	/// </summary>
	private double m_fInitOffset;
	private double m_fAnimSpeed;
	private float m_fCameraFOV;
	/// <summary>
	/// Pivot factors read from CameraInitPos. CalculateCameraInitPosition multiplies them by a
	/// size, so they are not a world position.
	/// </summary>
	private Vector3 m_kCameraInitPos;
	
	/// <summary>
	/// Instantiated prefab, and a pivot object that setup creates under the prefab's camera bone.
	/// </summary>
	private GameObject m_kBlenderCameraObject;
	private GameObject m_kBlenderCameraPivot;

	/// <summary>
	/// Scratch vector reused for the interpolation delta and for look-at points.
	/// </summary>
	private Vector3 m_kVectorTemp;
	
	public override string GetEffectName{ get { return "AEEffectCamera"; } }
	public override bool IsExecuteOnce{ get { return false; } }

	public AEEffectCamera()
	{
	}

	/// <summary>
	/// Resets the per-play state and reads the event JSON.
	/// </summary>
	public override void ConfigureInternals()
	{
		m_kBlenderCameraObject = null;
		m_kBlenderCameraPivot = null;

		m_bGenericCamera = true;

		m_bExecutedOnce = false;
		m_kInitCameraPosition = new Vector3();

		m_kInterpolateInitPosition = Vector3.zero;
		m_kInterpolateEndPosition = Vector3.zero;
		m_kInterpolateInitRotation = Quaternion.identity;
		m_kInterpolateEndRotation = Quaternion.identity;

		m_fDeltaInterpolation = 0;
		m_fLastDeltaInterpolatedProcessed = -1;

		m_kInitCameraRotation = Quaternion.identity;

		m_kInitCameraAnimPosition = new Vector3();

		m_bIsModelAttached = m_kEventJSONData[ "IsModelAttached" ].AsBool;
		m_fInitOffset = m_kEventJSONData[ "InitOffset" ].AsDouble;
		m_fAnimSpeed = m_kEventJSONData[ "AnimSpeed" ].AsDouble;
		m_fCameraOffsetTransformStartTime = m_kEventJSONData[ "CameraOffsetTransformStartTime" ].AsDouble;

		m_fCameraFOV = m_kEventJSONData[ "FOV" ].AsFloat;
		// Values outside 15..75 fall back to 25; for example 90 becomes 25.
		if (m_fCameraFOV<15.0f || m_fCameraFOV>75.0f)
			m_fCameraFOV=25.0f;

		string strCameraInitPos = (string)m_kEventJSONData[ "CameraInitPos" ];
		if (strCameraInitPos!=null && strCameraInitPos.Length>0)
		{
			// Needs at least three comma-separated invariant-culture numbers such as "0.5,1,-2".
			// Fewer parts throw IndexOutOfRangeException, and non-numeric parts throw
			// FormatException.
			string[] astrCameraInitPos = strCameraInitPos.Split( new char[] { ',' } );
			m_kCameraInitPos = new Vector3( float.Parse(astrCameraInitPos[0], CultureInfo.InvariantCulture), float.Parse(astrCameraInitPos[1], CultureInfo.InvariantCulture), float.Parse(astrCameraInitPos[2], CultureInfo.InvariantCulture) );
		}
		else
		{
			m_kCameraInitPos = Vector3.zero;
		}

		string strCameraPrefabPath = (string)m_kEventJSONData[ "CameraPrefabPath" ];
		// The presence of a prefab path alone chooses between the generic camera and the prefab
		// camera.
		if (strCameraPrefabPath==null || (strCameraPrefabPath!=null && strCameraPrefabPath.Length == 0))
		{
			m_bGenericCamera = true;
		}
		else
		{
			m_bGenericCamera = false;
		}

		m_kVectorTemp = new Vector3();

		m_bInterpolationStarted = false;
	}

	/// <summary>
	/// Destroys the prefab instance and disables the sampled clip state. CameraManager is released
	/// only if it still points to this effect; only then is it given the camera's current position,
	/// rotation and field of view. An effect that has claimed the slot since then is left
	/// untouched.
	/// </summary>
	public override void ResetEffect()
	{
		if (m_kBlenderCameraObject != null)
		{
			GameObject.Destroy( m_kBlenderCameraObject );
			m_kBlenderCameraObject = null;
		}

		if (m_kCameraAnimationProcessing!=null)
			m_kCameraAnimationProcessing.enabled = false;

		if (CameraManager.SharedInstance.CinematicCameraEffect==this)
		{
			CameraManager.SharedInstance.CinematicCameraEffect = null;

			if (m_kAffectedCameraGO!=null)
			{
				var cameraCmp = m_kAffectedCameraGO.GetComponent<Camera>();
				CameraManager.SharedInstance.onCameraCinematicFinished( m_kAffectedCameraGO.transform.position, m_kAffectedCameraGO.transform.rotation, cameraCmp.fieldOfView );
			}
		}

		// Cleared so the next UpdateEvent runs setup again.
		m_bExecutedOnce = false;
	}


	/// <summary>
	/// Chooses a base position, size and rotation, then adds a pivot offset for the generic camera
	/// only. With the model around, it uses the affected object's pose and a fixed size of 3 if the
	/// object's "Model" child has a BoxCollider; otherwise it keeps the origin and a size of 1.
	/// Without it, it uses half the battle bounds, taking the bounds centre as the base only for
	/// the generic camera. Example: size 3 and pivot (0, 0.5, 1) give offset (0, 0, 12) before
	/// rotation.
	/// </summary>
	public Vector3 CalculateCameraInitPosition( bool bIsModelAround, Vector3 kCameraPivot )
	{
		Vector3 kCameraInitPos = Vector3.zero;
		Vector3 kAffectedObjSize = Vector3.one;
		Quaternion kAffectedObjRotation = Quaternion.identity;

		if (bIsModelAround)
		{
			BoxCollider modelBoxCollider = m_kAffectedGO.transform.Find("Model").GetComponent< BoxCollider >();
			if (modelBoxCollider!=null)
			{
				// The size is fixed at 3 regardless of the collider's actual dimensions; the
				// collider only decides whether the object's pose is used.
				kAffectedObjSize = new Vector3( 3, 3, 3 );
				kCameraInitPos = m_kAffectedGO.transform.position;
				kAffectedObjRotation = m_kAffectedGO.transform.rotation;
			}
		}
		else
		{
			kAffectedObjSize = ActionsManager.SharedInstance.GetBattleBounds().size * 0.5f;
			if (m_bGenericCamera==true)
			{
				kCameraInitPos = ActionsManager.SharedInstance.GetBattleBounds().center;
			}
			kAffectedObjRotation = m_kAffectedGO.transform.rotation;
		}

		Vector3 kFinalOffset = Vector3.zero;

		if (m_bGenericCamera==true)
		{
			kFinalOffset.x = kAffectedObjSize.x * kCameraPivot.x * c_fResizeModelAround;
			// The y pivot is centred on 0.5, so 0.5 keeps the camera at the base height, 0 puts it
			// below and 1 above.
			kFinalOffset.y = kAffectedObjSize.y * (kCameraPivot.y - 0.5f) * c_fResizeModelAround;
			kFinalOffset.z = kAffectedObjSize.z * kCameraPivot.z * c_fResizeModelAround;

			// Rotates the offset into the affected object's facing.
			kFinalOffset = kAffectedObjRotation * kFinalOffset;
		}
		else
		{
		}

		// For a prefab camera no offset is added, so the result is the base position, which is
		// zero when the model is not around.
		kCameraInitPos = kCameraInitPos + kFinalOffset;
	
		return kCameraInitPos;
	}

	/// <summary>
	/// Each call converts elapsed time into a ratio clamped to 0..1; for example, 250 elapsed of
	/// 1000 gives 0.25. The first call runs setup. After that, the prefab's local pose is
	/// interpolated, and the clip is then sampled to place and orient the scene camera.
	/// </summary>
	public override void UpdateEvent( GameObject pTargetGO )
	{
		double fEventStartingTimeProcessed = m_kAssignedEvent.GetStartingTimeProcessed();
		double fEventElapsedTime = m_kEventsController.m_fCurrentActionsTime - fEventStartingTimeProcessed;
		float fDeltaEventRatio = (float)(fEventElapsedTime / m_kAssignedEvent.GetDurationTimeProcessed());
		if (fDeltaEventRatio < 0.0f)
			fDeltaEventRatio = 0.0f;

		if (fDeltaEventRatio > 1.0f)
			fDeltaEventRatio = 1.0f;

		if (m_bExecutedOnce == false)
		{
			bool bMustPlay = false;
			// If the action does not play camera events, setup is skipped but still marked done,
			// so this effect never takes the camera during this play.
			bMustPlay = m_kAssignedEvent.m_kAssignedTimeLineAction.m_bMustPlayCameraEvents;
			if (bMustPlay == true)
			{
				m_kAffectedCameraGO = CameraManager.SharedInstance.SceneCam.gameObject;

				if (m_kAffectedCameraGO!=null)
				{
					CameraManager.SharedInstance.SetCameraFOV(m_fCameraFOV, false);

					float fHightTargetsSize = 0;
					m_kAverageTargetsPosition = Vector3.zero;
					// With no targets the average stays at zero.
					if (m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets.Count>0)
					{
						for (int it=0; it<m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets.Count; ++it) 
						{
							m_kAverageTargetsPosition += m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets[it].transform.position;

							BoxCollider kModelBoxCollider = m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets[it].GetComponentInChildren<BoxCollider>();
							if (kModelBoxCollider)
							{
								if (kModelBoxCollider.bounds.size.y > fHightTargetsSize)
									fHightTargetsSize = kModelBoxCollider.bounds.size.y;
							}
						}

						m_kAverageTargetsPosition = m_kAverageTargetsPosition / m_kAssignedEvent.m_kAssignedTimeLineAction.m_kTargets.Count;
						// Lifts the average by half the tallest target; for example, heights of 2
						// and 3 add 1.5.
						m_kAverageTargetsPosition.y += fHightTargetsSize*0.5f;
					}

					m_kInitCameraPosition = CalculateCameraInitPosition( m_bIsModelAttached, m_kCameraInitPos );

					m_kInitModelPosition = m_kAffectedGO.transform.localPosition;
					// Claims the cinematic slot. Per-frame sampling and ResetEffect both check
					// this before touching the camera.
					CameraManager.SharedInstance.CinematicCameraEffect = this;
					if (m_bGenericCamera==true)
					{
						m_kAffectedCameraAnimation = m_kAffectedCameraGO.GetComponent<Animation>();
						if (m_kAffectedCameraAnimation != null)
						{
							if (m_kAffectedCameraAnimation.enabled != true)
								{
								m_kAffectedCameraAnimation.enabled = true;
								}

							string strSelectedCam = (string)m_kEventJSONData[ "CameraSelected" ];
							// The clip state is looked up by the name in CameraSelected; an
							// unknown name leaves it null, and the camera is then never sampled.
							m_kCameraAnimationProcessing = m_kAffectedCameraAnimation[ strSelectedCam ];
							if (m_kCameraAnimationProcessing != null)
							{
								// Samples frame zero at full weight to record the start pose, then
								// disables the state and zeroes its weight so Animation does not
								// apply it on its own. Every frame samples it manually.
								m_kCameraAnimationProcessing.enabled = true;
								m_kCameraAnimationProcessing.weight = 1;
								m_kCameraAnimationProcessing.time = 0;
								m_kAffectedCameraAnimation.Sample();
								m_kInitCameraAnimPosition = m_kAffectedCameraAnimation.transform.position;

								m_kCameraAnimationProcessing.enabled = false;
								m_kCameraAnimationProcessing.weight = 0;
								// Sampling moved the camera, so it is put back at the computed
								// start position.
								m_kAffectedCameraGO.transform.position = m_kInitCameraPosition;
							}
						}
					}
				else
					{
						// loading the blender cameras - start

						string strPrefabPath = (string)m_kEventJSONData[ "CameraPrefabPath" ];
						GameObject kCameraPrefab = Resources.Load( strPrefabPath ) as GameObject;
						if (kCameraPrefab!=null)
						{
							//#################################################################################
							// BLENDERCAMERA
							//#################################################################################

							m_kBlenderCameraObject =  GameObject.Instantiate( kCameraPrefab ) as GameObject;
							if (m_kBlenderCameraObject != null)
							{
								if (m_bIsModelAttached)
								{
									// An attached prefab is parented to the affected object at its
									// origin, turned 90 degrees about Y.
									m_kBlenderCameraObject.transform.SetParent( m_kAffectedGO.transform );
									m_kBlenderCameraObject.transform.localPosition = Vector3.zero;
									m_kBlenderCameraObject.transform.localRotation = Quaternion.Euler( 0.0f, 90.0f, 0.0f );
									m_kBlenderCameraObject.transform.localScale = Vector3.one;
								}

								// Searches the prefab's children for the Animation, and the same
								// frame-zero sampling as the generic branch follows.
								m_kAffectedCameraAnimation = m_kBlenderCameraObject.GetComponentInChildren<Animation>();
								if (m_kAffectedCameraAnimation != null)
								{
									if (m_kAffectedCameraAnimation.enabled != true)
									{
										m_kAffectedCameraAnimation.enabled = true;
									}
										
									string strSelectedCam = (string)m_kEventJSONData[ "CameraSelected" ];
									m_kCameraAnimationProcessing = m_kAffectedCameraAnimation[ strSelectedCam ];
									if (m_kCameraAnimationProcessing != null)
									{
										m_kCameraAnimationProcessing.enabled = true;
										m_kCameraAnimationProcessing.weight = 1;
										m_kCameraAnimationProcessing.time = 0;
										m_kAffectedCameraAnimation.Sample();
										m_kInitCameraAnimPosition = m_kAffectedCameraAnimation.transform.position;
										
										m_kCameraAnimationProcessing.enabled = false;
										m_kCameraAnimationProcessing.weight = 0;
										m_kAffectedCameraGO.transform.position = m_kInitCameraPosition;
									}
								}

								string strCameraOffsetTransformInitPos = (string)m_kEventJSONData[ "CameraOffsetTransformInitPos" ];
								// Missing offset poses default to a zero position and a rotation
								// of 270 degrees about Y.
								if (strCameraOffsetTransformInitPos==null || (strCameraOffsetTransformInitPos!=null && strCameraOffsetTransformInitPos.Length == 0))
								{
									strCameraOffsetTransformInitPos = "0.0,0.0,0.0";
								}
								// Each pose string needs three comma-separated invariant-culture
								// numbers.
								string[] astrCameraOffsetTransformInitPos = strCameraOffsetTransformInitPos.Split( new char[] { ',' } );
								m_kInterpolateInitPosition = new Vector3( float.Parse(astrCameraOffsetTransformInitPos[0], CultureInfo.InvariantCulture), float.Parse(astrCameraOffsetTransformInitPos[1], CultureInfo.InvariantCulture), float.Parse(astrCameraOffsetTransformInitPos[2], CultureInfo.InvariantCulture) );

								string strCameraOffsetTransformInitRot = (string)m_kEventJSONData[ "CameraOffsetTransformInitRot" ];
								if (strCameraOffsetTransformInitRot==null || (strCameraOffsetTransformInitRot!=null && strCameraOffsetTransformInitRot.Length == 0))
								{
									strCameraOffsetTransformInitRot = "0.0,270.0,0.0";
								}
								string[] astrCameraOffsetTransformInitRot = strCameraOffsetTransformInitRot.Split( new char[] { ',' } );
								m_kInterpolateInitRotation = Quaternion.Euler( new Vector3( float.Parse(astrCameraOffsetTransformInitRot[0], CultureInfo.InvariantCulture), float.Parse(astrCameraOffsetTransformInitRot[1], CultureInfo.InvariantCulture), float.Parse(astrCameraOffsetTransformInitRot[2], CultureInfo.InvariantCulture) ) );

								string strCameraOffsetTransformEndPos = (string)m_kEventJSONData[ "CameraOffsetTransformEndPos" ];
								if (strCameraOffsetTransformEndPos==null || (strCameraOffsetTransformEndPos!=null && strCameraOffsetTransformEndPos.Length == 0))
								{
									strCameraOffsetTransformEndPos = "0.0,0.0,0.0";
								}
								string[] astrCameraOffsetTransformEndPos = strCameraOffsetTransformEndPos.Split( new char[] { ',' } );
								m_kInterpolateEndPosition = new Vector3( float.Parse(astrCameraOffsetTransformEndPos[0], CultureInfo.InvariantCulture), float.Parse(astrCameraOffsetTransformEndPos[1], CultureInfo.InvariantCulture), float.Parse(astrCameraOffsetTransformEndPos[2], CultureInfo.InvariantCulture) );

								string strCameraOffsetTransformEndRot = (string)m_kEventJSONData[ "CameraOffsetTransformEndRot" ];
								if (strCameraOffsetTransformEndRot==null || (strCameraOffsetTransformEndRot!=null && strCameraOffsetTransformEndRot.Length == 0))
								{
									strCameraOffsetTransformEndRot = "0.0,270.0,0.0";
								}
								string[] astrCameraOffsetTransformEndRot = strCameraOffsetTransformEndRot.Split( new char[] { ',' } );
								m_kInterpolateEndRotation = Quaternion.Euler( new Vector3( float.Parse(astrCameraOffsetTransformEndRot[0], CultureInfo.InvariantCulture), float.Parse(astrCameraOffsetTransformEndRot[1], CultureInfo.InvariantCulture), float.Parse(astrCameraOffsetTransformEndRot[2], CultureInfo.InvariantCulture) ) );

								// Applies the start pose, replacing the local position and
								// rotation set above for an attached prefab.
								m_kBlenderCameraObject.transform.localPosition = m_kInterpolateInitPosition;
								m_kBlenderCameraObject.transform.localRotation = m_kInterpolateInitRotation;

								// Without this bone no pivot is created, and the prefab branch
								// never moves the scene camera.
								Transform kCameraJointBone = m_kBlenderCameraObject.transform.Find( "Model/Armature/CameraBone" );
								if (kCameraJointBone)
								{
									m_kBlenderCameraPivot = new GameObject( "CameraPivot" );
									m_kBlenderCameraPivot.transform.SetParent( kCameraJointBone );
									m_kBlenderCameraPivot.transform.localPosition = Vector3.zero;
									// Pivot rotation relative to the bone; in "Anim" look-at mode
									// it becomes the camera's rotation.
									m_kBlenderCameraPivot.transform.localRotation = Quaternion.Euler( 0, 180, -90 );
									m_kBlenderCameraPivot.transform.localScale = Vector3.one;
								}

								// loading the blender cameras - end
							}
						}
					}
				}
			}

			m_bExecutedOnce = true;
		}

		// Runs the interpolation phase once the ratio reaches the configured start.
		if (fDeltaEventRatio >= m_fCameraOffsetTransformStartTime)
		{
			// *** Start cinematographic interpolation
			if (m_bInterpolationStarted==false && fDeltaEventRatio<0.95f)
			{
				m_fStartedDeltaInterpolation = fDeltaEventRatio;
				m_kInterpolationEase = new CustomEase( CustomEase.EaseType.sineInOut_01 );
				m_bInterpolationStarted = true;
				m_fLastDeltaInterpolatedProcessed = -1.0f;
			}
		}
		else
		{
			// Before the start ratio, the prefab is held at its start pose and interpolation is
			// re-armed. Moving back before the start and forward again restarts the ease from the
			// new ratio.
			m_fDeltaInterpolation = 0;
			m_bInterpolationStarted = false;
			if (m_kBlenderCameraObject!=null && fDeltaEventRatio!=m_fLastDeltaInterpolatedProcessed)
			{
				m_kBlenderCameraObject.transform.localPosition = m_kInterpolateInitPosition;
				m_kBlenderCameraObject.transform.localRotation = m_kInterpolateInitRotation;

				m_fLastDeltaInterpolatedProcessed = fDeltaEventRatio;
			}
		}

		if (m_bInterpolationStarted==true)
		{
			// The ease spans the remaining ratio. Starting at 0.4 gives a distance of 0.6; at
			// ratio 0.7 the current delta is 0.3, halfway through the span, and the ease value
			// becomes the blend factor.
			float fDeltaDist = 1.0f - m_fStartedDeltaInterpolation;
			if (fDeltaDist<0.0f)
				fDeltaDist = 0.0f;

			float fCurrentDelta = fDeltaEventRatio - m_fStartedDeltaInterpolation;
			if (fCurrentDelta<0.0f)
				fCurrentDelta = 0.0f;

			m_fDeltaInterpolation = m_kInterpolationEase.Get( fCurrentDelta, fDeltaDist );

			m_kVectorTemp = m_kInterpolateEndPosition - m_kInterpolateInitPosition;

			// The write is skipped when the ratio has not changed since the last write.
			if (m_kBlenderCameraObject!=null && fDeltaEventRatio!=m_fLastDeltaInterpolatedProcessed)
			{
				m_kBlenderCameraObject.transform.localPosition = m_kInterpolateInitPosition + (m_kVectorTemp * m_fDeltaInterpolation);
				m_kBlenderCameraObject.transform.localRotation = Quaternion.Slerp( m_kInterpolateInitRotation, m_kInterpolateEndRotation, m_fDeltaInterpolation );

				m_fLastDeltaInterpolatedProcessed = fDeltaEventRatio;
			}
		}

		// Places the camera only while a clip was found and this effect still holds the cinematic
		// slot.
		if (m_kAffectedCameraAnimation!=null && m_kCameraAnimationProcessing!=null && CameraManager.SharedInstance.CinematicCameraEffect==this)
		{
			double fCurrentAnimTime = (double)(m_fInitOffset * m_kCameraAnimationProcessing.length);

			// Clip time is InitOffset + elapsed × AnimSpeed × TimeScale × 0.001. For example,
			// offset 0, elapsed 1500, speed 1 and scale 1 give 1.5.
			double fCurrentEventTime = m_fInitOffset + (m_kEventsController.m_fCurrentActionsTime - fEventStartingTimeProcessed) * m_fAnimSpeed * m_kAssignedEvent.m_fTimeScale * 0.001;

			// A negative time is folded to its absolute value.
			if (fCurrentEventTime<0.0)
			{
				fCurrentEventTime *= -1.0;
			}

			// Same manual sampling as setup: enable at full weight, sample, then disable again.
			m_kCameraAnimationProcessing.enabled = true;
			m_kCameraAnimationProcessing.weight = 1;
			m_kCameraAnimationProcessing.time = (float)fCurrentEventTime;

			m_kAffectedCameraAnimation.Sample();

			m_kCameraAnimationProcessing.enabled = false;
			m_kCameraAnimationProcessing.weight = 0;

			if (m_bGenericCamera==true)
			{
				// Displacement since the clip's first frame, turned by the rotation of the
				// affected object's parent.
				Vector3 kDeltaAnimPosition = m_kAffectedCameraAnimation.transform.position - m_kInitCameraAnimPosition;

				Quaternion kReferenceRotation = m_kAffectedGO.transform.parent.rotation;
				kDeltaAnimPosition = kReferenceRotation * kDeltaAnimPosition;

				if (m_bGenericCamera == true)
				{
					// Per-axis scale from the creature bounds, widened by a quarter of the extra
					// battle space when the model is not attached. Example on x: creatures 60 and
					// battle 100 give 60 + 40 × 0.25 = 70, 70 / 42.7 ≈ 1.64, and × 0.75 ≈ 1.23.
					Vector3 kProportions = ActionsManager.SharedInstance.GetBattleCreaturesBounds().size;
					if (!m_bIsModelAttached)
					{
						kProportions += ( ActionsManager.SharedInstance.GetBattleBounds().size - ActionsManager.SharedInstance.GetBattleCreaturesBounds().size ) * 0.25f;
					}
					kProportions.x = kProportions.x / c_kDefaultProportionsSize.x;
					kProportions.y = kProportions.y / c_kDefaultProportionsSize.y;
					kProportions.z = kProportions.z / c_kDefaultProportionsSize.z;
					kProportions *= 0.75f;

					// Clamping to 1 means the displacement is only ever stretched, never shrunk.
					if (kProportions.x < 1.0f)
						kProportions.x = 1.0f;
					if (kProportions.y < 1.0f)
						kProportions.y = 1.0f;
					if (kProportions.z < 1.0f)
						kProportions.z = 1.0f;

					kDeltaAnimPosition.x *= kProportions.x;
					kDeltaAnimPosition.y *= kProportions.y;
					kDeltaAnimPosition.z *= kProportions.z;

					m_kAffectedCameraGO.transform.position = m_kInitCameraPosition + (kDeltaAnimPosition);
				}
				// An attached model's own local movement is added, rotated the same way as the
				// clip displacement.
				if (m_bIsModelAttached)
				{
					Vector3 kDeltaAnimModel = m_kAffectedGO.transform.localPosition - m_kInitModelPosition;
					kDeltaAnimModel = kReferenceRotation * kDeltaAnimModel;
					m_kAffectedCameraGO.transform.position += kDeltaAnimModel;
				}
			}
			else if (m_kBlenderCameraPivot!=null)
			{
				// An attached prefab camera sits exactly on the pivot. Otherwise, the pivot's
				// offset from the frame-zero Animation position is added to the start position.
				if (m_bIsModelAttached)
				{
					m_kAffectedCameraGO.transform.position = m_kBlenderCameraPivot.transform.position;
				}
				else
				{
					Vector3 kCurrDist = m_kBlenderCameraPivot.transform.position - m_kInitCameraAnimPosition;

					m_kAffectedCameraGO.transform.position = m_kInitCameraPosition + kCurrDist;
				}
			}

			// Unmatched or missing CameraLookAt values leave the rotation as sampling and
			// positioning left it.
			string strCameraLookAt = (string)m_kEventJSONData[ "CameraLookAt" ];
			if ( strCameraLookAt == "Anim" )
			{
				if (m_bGenericCamera==true)
				{
					// Applies the parent rotation on top of the rotation the sampled clip gave the
					// camera.
					m_kAffectedCameraGO.transform.rotation = m_kAffectedGO.transform.parent.rotation * m_kAffectedCameraGO.transform.rotation;
				}
				else if (m_kBlenderCameraPivot!=null)
				{
					// Combines the pivot rotation with the initial rotation, which
					// ConfigureInternals sets to identity.
					m_kAffectedCameraGO.transform.rotation = m_kBlenderCameraPivot.transform.rotation * m_kInitCameraRotation;
				}
			}
			else if ( strCameraLookAt == "AtSelf" )
			{
				// Aims at the affected object raised by half the height of its first child
				// BoxCollider, if it has one.
				m_kVectorTemp = m_kAffectedGO.transform.position;

				BoxCollider kModelBoxCollider = m_kAffectedGO.GetComponentInChildren<BoxCollider>();
				if (kModelBoxCollider)
				{
					m_kVectorTemp.y += kModelBoxCollider.bounds.size.y*0.5f;
				}

				m_kAffectedCameraGO.transform.LookAt( m_kVectorTemp );
			}
			else if ( strCameraLookAt == "AtTarget" )
			{
				// Same as AtSelf, but aimed at the target passed in.
				m_kVectorTemp = pTargetGO.transform.position;

				BoxCollider kModelBoxCollider = pTargetGO.GetComponentInChildren<BoxCollider>();
				if (kModelBoxCollider)
				{
					m_kVectorTemp.y += kModelBoxCollider.bounds.size.y*0.5f;
				}

				m_kAffectedCameraGO.transform.LookAt( m_kVectorTemp );
			}
			else if ( strCameraLookAt == "AtAverageTargets" )
			{
				m_kAffectedCameraGO.transform.LookAt( m_kAverageTargetsPosition );
			}
		}
	}
}
