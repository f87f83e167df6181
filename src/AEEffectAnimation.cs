using UnityEngine;

/// <summary>
/// Plays and blends the animations of the affected object following the timeline events
/// </summary>
public class AEEffectAnimation : IAEEffect
{
	private const int c_iAnimationSamplingRate = 40;

	private Animation[] m_pAnimationComponents = null;
	private bool m_bBlendingNeeded = false;
	private double m_fOffsetAnimationTime = 0f;
	private double m_fOffsetBlendingAnimationTime = 0f;
	private AEEffectCurveModifier m_kAnimationCurveModifier = null;
	private string m_strAnimCurrentName = null;
	private float m_fBlendingTime = 0f;
	private double m_fInitOffset = 0f;
	private double m_fAnimSpeed = 0f;

	private double m_fRelatedEventInitOffset = 0f;
	private double m_fRelatedEventAnimSpeed = 0f;

	/// <summary>
	/// Constructor. 
	/// </summary>
	public AEEffectAnimation () : base ()
	{
	}
	
	/// <summary>
	/// This method will be invoked by inner call when it needs to identify this effect
	/// </summary>
	/// <returns>Effect name</returns>
	public override string GetEffectName {
		get {
			return "AEEffectAnimation";	
		}
	}
	
	/// <summary>
	/// Acccesor to know if this effect needs to be executed only once for a certain configuration
	/// </summary>
	public override bool IsExecuteOnce {
		get {
			return false;	
		}
	}

	/// <summary>
	/// This method will be invoked when LUA sends us creation params for a certain event with this effect.
	/// So, every single param will be send in "GetJSONParams" and we have to implement each param wanted control.
	/// </summary>
	public override void ConfigureInternals ()
	{
		// The animation components are looked up under the child named "Model". Without that child
		// the array stays null, and ResetEffect and UpdateEvent then do nothing.
		if (m_kAffectedGO.transform.Find("Model") != null)
		{
			m_pAnimationComponents = m_kAffectedGO.transform.Find("Model").GetComponentsInChildren<Animation>();
			if (m_pAnimationComponents != null)
			{
				for (int i = 0; i < m_pAnimationComponents.Length; ++i)
				{
					if (!m_pAnimationComponents[i].enabled)
					{
						m_pAnimationComponents[i].enabled = true;
					}
				}	
			}
		}

		int iCurveModifierType = m_kEventJSONData["CurveIndex"].AsInt;
		m_kAnimationCurveModifier = new AEEffectCurveModifier((AEEffectCurveModifier.ECurveModifierType)iCurveModifierType);
		m_strAnimCurrentName = (string)m_kEventJSONData["AnimSelected"];
		m_fBlendingTime = m_kEventJSONData["BlendingTime"].AsFloat;
		m_fAnimSpeed = m_kEventJSONData["AnimSpeed"].AsDouble;
		m_fInitOffset = m_kEventJSONData["InitOffset"].AsDouble;
	}

	/// <summary>
	/// Calculate the current animation moment using the samplingRate and other anim params
	/// </summary>
	/// <returns>The current animation moment.</returns>
	public double CalculateAnimationMoment(AEEventsController.AETimeLineEvent kRelatedEvent, 
														double fCurrentAnimSpeed, double fSamplingTime)
	{
		double fAnimationMoment = 0d;
		AEEffectCurveModifier.ECurveModifierType eCurveType = 
						(AEEffectCurveModifier.ECurveModifierType)kRelatedEvent.m_kAEEffect.GetJSONParams["CurveIndex"].AsInt;
		if (eCurveType == AEEffectCurveModifier.ECurveModifierType.E_CURVE_MODIFIER_LINEAR)
		{
			// A linear curve needs no sampling: moment = seconds elapsed times speed, e.g. 1.5 s
			// at speed 2 gives 3 s of clip time.
			fAnimationMoment = fSamplingTime * fCurrentAnimSpeed;
		}
		else
		{
			// This value is never read; only the event duration is used to normalise time along
			// the curve.
			double fEventStartTime = kRelatedEvent.GetStartingTimeProcessed();

			// Sampling the animation moment to obtain best results
			int iSamplingRate = (int)(fSamplingTime * c_iAnimationSamplingRate);
			if (iSamplingRate > c_iAnimationSamplingRate)
			{
				iSamplingRate = c_iAnimationSamplingRate;
			}

			double fAnimationMomentMS = fSamplingTime * 1000d;
			double fSamplingRateStep = fAnimationMomentMS / iSamplingRate;
			double fAnimSpeedNormalized = 0d;
			for (int j = 0; j < iSamplingRate; ++j)
			{
				double fCurrentLocalEventTime = fSamplingRateStep * j;
				float fNormalizedTime = (float)(fCurrentLocalEventTime / kRelatedEvent.GetDurationTimeProcessed());
				fAnimSpeedNormalized = AEEffectCurveModifier.GetDeltaProcessedFor(eCurveType, fNormalizedTime);
				if (eCurveType == AEEffectCurveModifier.ECurveModifierType.E_CURVE_MODIFIER_SLOW_FINISHING)
				{
					// For this curve type the value from GetDeltaProcessedFor is inverted before
					// being used as a speed factor.
					fAnimSpeedNormalized = 1d - fAnimSpeedNormalized;
				}
				// Each step adds its length in seconds times the speed times the curve value at
				// the step start, a left Riemann sum. Example: 25 ms at speed 2 with a curve value
				// of 0.5 adds 0.025 s.
				double fDeltaMoment = (fSamplingRateStep * 0.001d) * fCurrentAnimSpeed * fAnimSpeedNormalized;
				fAnimationMoment += fDeltaMoment;
			}
		}
		return fAnimationMoment;
	}

	/// <summary>
	///  This method will be used by blending animations in order to notificate that an event has been overriden by other.
	///  We need to know how much "animation moment" need to be introduced as an offset in blending event.
	///  Surely, it must be same amount as both animations are calculated exactly during the same length, but, if its a
	///  Speed curve like "fast at first" or similar, it could have variations and its better to sample the curve for each
	///  event and check the appropiate behaviour.
	/// </summary>
	/// <param name="kRelatedEvent">K related event.</param>
	public override void SetEventRelatedToThis (AEEventsController.AETimeLineEvent kRelatedEvent)
	{
		m_kRelatedEventWithThis = kRelatedEvent;
		m_bBlendingNeeded = true;
		// Offsets restart from zero on every call; passing null leaves them at zero, yet blending
		// is still flagged as needed.
		m_fOffsetAnimationTime = 0f;
		m_fOffsetBlendingAnimationTime = 0f;
		if (m_kRelatedEventWithThis != null)
		{
			string strRelatedEventAnimSelected = (string)m_kRelatedEventWithThis.m_kAEEffect.GetJSONParams["AnimSelected"];
			m_fRelatedEventAnimSpeed = m_kRelatedEventWithThis.m_kAEEffect.GetJSONParams["AnimSpeed"].AsDouble;
			m_fRelatedEventInitOffset = m_kRelatedEventWithThis.m_kAEEffect.GetJSONParams["InitOffset"].AsDouble;

			// If the _kRelatedEvent is from the same animation, we don't need to create an offset
			// because the offset for this animation will be the same because both points are calculated
			// to be equal at the end of _kRelatedEvent (at this time)
			if (strRelatedEventAnimSelected == m_strAnimCurrentName)
			{
				// Walks backwards through the chain of consecutive events that play this same
				// clip, adding each one's clip time up to the start of the event after it. The
				// walk ends at the first earlier event with another clip, or when none is left.
				AEEventsController.AETimeLineEvent kCurrentEvent = kRelatedEvent;
				AEEventsController.AETimeLineEvent kNextEvent = m_kAssignedEvent;
				bool bIsSearchingFinished = false;
				while (!bIsSearchingFinished)
				{
					double fEventRelatedStartTime = kCurrentEvent.GetStartingTimeProcessed();
					double fCurrentAnimSpeed = kCurrentEvent.m_kAEEffect.GetJSONParams["AnimSpeed"].AsDouble;
					m_fOffsetAnimationTime += CalculateAnimationMoment(kCurrentEvent, fCurrentAnimSpeed * kCurrentEvent.m_fTimeScale,
																			(kNextEvent.GetStartingTimeProcessed() - fEventRelatedStartTime) * 0.001d);
					
					kNextEvent = kCurrentEvent;
					kCurrentEvent = m_kEventsController.FindTypeEventPreviousToThis(kCurrentEvent, "AnimSelected", 
																					AEEditorManager.IsInActionsEditor(), false);
					if (kCurrentEvent == null)
					{
						bIsSearchingFinished = true;
					}
					else
					{
						string strRelatedEventAnimSelected2 = (string)kCurrentEvent.m_kAEEffect.GetJSONParams["AnimSelected"];
						if (strRelatedEventAnimSelected2 != m_strAnimCurrentName)
						{
							// If the prev event has from other animation, we need (for offset) the state of the 
							// animation at the end of that event
							bIsSearchingFinished = true;
						}
					}
				}
				// The same clip simply continues from the accumulated time, so no cross-fade is
				// done.
				m_bBlendingNeeded = false;
			}
			else
			{
				AEEventsController.AETimeLineEvent kCurrentEventBlending = kRelatedEvent;
				AEEventsController.AETimeLineEvent kNextEventBlending = m_kAssignedEvent;
				// The first pass only moves onto the related event's predecessor. The related
				// event's own clip time is computed live in ProcessAnimationClip, so here only the
				// events before it, playing the related clip, are added.
				bool bIsFirstTime = true;
				bool bIsSearchingFinishedBlending = false;
				while (!bIsSearchingFinishedBlending)
				{
					if (!bIsFirstTime)
					{
						double fEventRelatedStartTime = kCurrentEventBlending.GetStartingTimeProcessed();
						double fCurrentAnimSpeed = kCurrentEventBlending.m_kAEEffect.GetJSONParams["AnimSpeed"].AsDouble;
						m_fOffsetBlendingAnimationTime += CalculateAnimationMoment(	kCurrentEventBlending, 
																					fCurrentAnimSpeed * kCurrentEventBlending.m_fTimeScale,
																					(kNextEventBlending.GetStartingTimeProcessed() - 0.001d - fEventRelatedStartTime) * 0.001d);
					}
					else
					{
						bIsFirstTime = false;
					}
					
					kNextEventBlending = kCurrentEventBlending;
					kCurrentEventBlending = m_kEventsController.FindTypeEventPreviousToThis(kCurrentEventBlending, "AnimSelected", 
																							AEEditorManager.IsInActionsEditor(), false);
					if (kCurrentEventBlending == null)
					{
						bIsSearchingFinishedBlending = true;
					}
					else
					{
						string strRelatedEventAnimSelected3 = (string)kCurrentEventBlending.m_kAEEffect.GetJSONParams["AnimSelected"];
						// This walk compares against the related event's clip, not this event's
						// clip.
						if (strRelatedEventAnimSelected3 != strRelatedEventAnimSelected)
						{
							// If the prev event has from other animation, we need (for offset) the state of the 
							// animation at the end of that event
							bIsSearchingFinishedBlending = true;
						}
					}
				}
			}
		}
	}

	/// <summary>
	///  This method will be invoked when AE must reset itself to it's initial state for only do something.
	/// </summary>
	public override void ResetEffect ()
	{
		if (m_pAnimationComponents == null)
		{
			return;
		}

		for (int i = 0; i < m_pAnimationComponents.Length; ++i)
		{
			// Clears every state's weight, not only the two clips this effect drives, so other
			// clips do not bleed into the pose.
			foreach(AnimationState pAnimStateIt in m_pAnimationComponents[i])
			{
				pAnimStateIt.weight = 0f;
			}
		}

		AnimationState pAnimStateRelatedEvent = null;
		AnimationState pAnimStateCurrentEvent = null;
		// Disabling both if are related
		if (m_kRelatedEventWithThis != null)
		{
			string strRelatedEventAnimSelected = (string)m_kRelatedEventWithThis.m_kAEEffect.GetJSONParams["AnimSelected"];
			for (int i = 0; i < m_pAnimationComponents.Length; ++i)
			{
				pAnimStateRelatedEvent = m_pAnimationComponents[i][strRelatedEventAnimSelected];
				if (pAnimStateRelatedEvent != null)
				{
					pAnimStateRelatedEvent.enabled = false;
				}
			}
		}
		
		for (int i = 0; i < m_pAnimationComponents.Length; ++i)
		{
			// Current
			pAnimStateCurrentEvent = m_pAnimationComponents[i][m_strAnimCurrentName];
			if (pAnimStateCurrentEvent != null)
			{
				pAnimStateCurrentEvent.enabled = false;
			}
		}
	}

	/// <summary>
	/// Processe the animation properly for any given event and offset (OffsetTime)
	/// </summary>
	public void ProcessAnimationClip(AnimationState pAnimState, AEEventsController.AETimeLineEvent kAssignedEvent, 
														float fBlendingWeight, double fOffsetTime)
	{
		float f3DeviceBlendingAnimWeight = 0f;
		// The related event fades out as this event fades in, so their two weights always sum to
		// 1.
		if (kAssignedEvent == m_kRelatedEventWithThis)
		{
			f3DeviceBlendingAnimWeight = 1f - fBlendingWeight;
		}
		else
		{
			f3DeviceBlendingAnimWeight = fBlendingWeight;
		}
		pAnimState.weight = f3DeviceBlendingAnimWeight;

		// Obtaining the animation moment
		double fEventStartTime = kAssignedEvent.GetStartingTimeProcessed();
		double fCurrentTime = m_kEventsController.m_fCurrentActionsTime;
		double fCurrentTimeSeconds = (fCurrentTime - fEventStartTime) * 0.001d;
		
		// Having the current animation speed (for this event and clip)
		double fCurrentAnimSpeed = 0d;
		// For this event and the related event, speed and init offset come from the values cached
		// in ConfigureInternals and SetEventRelatedToThis. Other events read their JSON parameters
		// each call.
		if (kAssignedEvent == m_kAssignedEvent)
		{
			fCurrentAnimSpeed = m_fAnimSpeed;
		}
		else if (kAssignedEvent == GetEventRelatedToThis())
		{
			fCurrentAnimSpeed = m_fRelatedEventAnimSpeed;
		}
		else
		{
			fCurrentAnimSpeed = kAssignedEvent.m_kAEEffect.GetJSONParams["AnimSpeed"].AsDouble;
		}

		// The animation time offset (init)
		double fAnimInitTimeOffset = 0d;
		if (kAssignedEvent == m_kAssignedEvent)
		{
			fAnimInitTimeOffset = m_fInitOffset;
		}
		else if (kAssignedEvent == GetEventRelatedToThis())
		{
			fAnimInitTimeOffset = m_fRelatedEventInitOffset;
		}
		else
		{
			fAnimInitTimeOffset = kAssignedEvent.m_kAEEffect.GetJSONParams["InitOffset"].AsDouble;
		}
		// InitOffset is a fraction of the clip length, e.g. 0.25 on a 2 s clip starts it 0.5 s in.
		double fInitOffset = fAnimInitTimeOffset * pAnimState.length;

		// Setting the animation moment in seconds
		pAnimState.time = (float)(fInitOffset + fOffsetTime + 
						CalculateAnimationMoment(kAssignedEvent, fCurrentAnimSpeed * kAssignedEvent.m_fTimeScale, fCurrentTimeSeconds));

		// A negative time, for example from a negative speed, is mirrored to its positive value
		// rather than clamped.
		if (pAnimState.time < 0f)
		{
			pAnimState.time *= -1f;	
		}
	}

	/// <summary>
	///  This method will be invoked to ask the effect to update it's internals and show the updated result in it's GO.
	/// </summary>
	/// <param name="pTargetGO">GameObject that changes by effect</param>
	public override void UpdateEvent(GameObject pTargetGO)
	{
		if (m_pAnimationComponents != null)
		{
			for (int i = 0; i < m_pAnimationComponents.Length; ++i)
			{
				AnimationState pAnimStateRelatedEvent = null;
				AnimationState pAnimStateCurrentEvent = null;
				// Enabling both if are related
				if (m_kRelatedEventWithThis != null)
				{
					string strRelatedEventAnimSelected = (string)m_kRelatedEventWithThis.m_kAEEffect.GetJSONParams["AnimSelected"];
					pAnimStateRelatedEvent = m_pAnimationComponents[i][strRelatedEventAnimSelected];
					if (pAnimStateRelatedEvent != null)
					{
						pAnimStateRelatedEvent.enabled = true;
					}
				}

				// Current
				pAnimStateCurrentEvent = m_pAnimationComponents[i][m_strAnimCurrentName];
				if (pAnimStateCurrentEvent != null)
				{
					pAnimStateCurrentEvent.enabled = true;
					float fAnimBlendingWeight = 1f;
					double fEventStartTime = m_kAssignedEvent.GetStartingTimeProcessed();
					double fCurrentTime = m_kEventsController.m_fCurrentActionsTime;

					// Needed for fade out and fade in animations transitions
					if (m_bBlendingNeeded)
					{
						// BlendingTime is a fraction of the event duration, in the same
						// milliseconds as the timeline. Example: 0.2 on a 1000 ms event blends
						// over 200 ms, so 50 ms into the event the weight is 0.25. A BlendingTime
						// of 0 divides by zero; the positive result is clamped to 1.
						double fCurrentNormBlendTime = m_fBlendingTime * m_kAssignedEvent.GetDurationTimeProcessed();
						fAnimBlendingWeight = (float)((double)(fCurrentTime - fEventStartTime) / fCurrentNormBlendTime);
						if (fAnimBlendingWeight > 1f)
						{
							fAnimBlendingWeight = 1f;
						}
						
						// Without a related clip state the current clip still gets the partial
						// fade-in weight.
						if (pAnimStateRelatedEvent != null)
						{
							ProcessAnimationClip(pAnimStateRelatedEvent, GetEventRelatedToThis(), 
												fAnimBlendingWeight, m_fOffsetBlendingAnimationTime);
						}
					}
					
					ProcessAnimationClip(pAnimStateCurrentEvent, m_kAssignedEvent, 
										fAnimBlendingWeight, m_fOffsetAnimationTime);
										
					// Sample applies the weights and times that were just set, all in one
					// evaluation.
					m_pAnimationComponents[i].Sample();

					// WARNING: Probably an Unity bug, when weight=1, animation doesn't work. So we change it manually
					if (pAnimStateRelatedEvent != null)
					{
						// States are reset right after sampling, so the pose is driven only by the
						// explicit Sample call and not by the component's own playback. Each
						// UpdateEvent call enables them again.
						pAnimStateRelatedEvent.weight = 0f;
						pAnimStateRelatedEvent.enabled = false;
					}
					
					pAnimStateCurrentEvent.weight = 0f;
					pAnimStateCurrentEvent.enabled = false;
				}
			}
		}
	}
}
