/*
 * Merges registered point lights into one shared point light. Each registration becomes an
 * InterpolatedLight that copies its source light's values and fades range and intensity in after
 * being added and out after being removed. Every LateUpdate updates those entries,
 * RecalculateDestinations derives one position, range, color and intensity from them, the result
 * is written straight onto the shared light, and entries that have faded out are dropped. The
 * shared light's culling mask is the union of the registered lights' masks and returns to zero
 * when no entry remains.
 */
using UnityEngine;
using System.Collections.Generic;

public class SecondaryLightManager : MonoBehaviour {

	public static SecondaryLightManager s_pInstance	= null;
	
	/// <summary>
	/// Fade-in length passed to DeltaTimer.Start, in that timer's units.
	/// </summary>
	public static readonly float c_fDefaultAppearingLightTime = 400f;
	
	/// <summary>
	/// Tracks one source light and the values it currently contributes to the merged light.
	/// </summary>
	public class InterpolatedLight 
	{
		public Light m_kLight;
		
		public bool			m_bAppearing;
		public DeltaTimer 	m_kAppearingTimer;
		
		public bool 		m_bDestroying;
		public DeltaTimer 	m_kDyingTimer;
		
		public bool m_bNeedsToBeDestroyed;
		
		public float m_fStartingRange;
		public float m_fStartingIntensity;
		
		public Vector3 m_kCurrentLightPosition;
		public Color m_kCurrentLightColor;
		public float m_fCurrentLightRange;
		public float m_fCurrentLightIntensity;
		
		public InterpolatedLight() 
		{
			m_bAppearing = true;
			m_kAppearingTimer = new DeltaTimer(false);
			m_kAppearingTimer.Start(c_fDefaultAppearingLightTime, false);
			
			
			m_bDestroying = false;
			m_kDyingTimer = new DeltaTimer(false);
			
			m_bNeedsToBeDestroyed = false;
			
			m_kCurrentLightPosition = Vector3.zero;
			m_kCurrentLightColor = Color.white;
			m_fCurrentLightRange = 0f;
			m_fCurrentLightIntensity = 0f;
		}
		
		/// <summary>
		/// Copies the source light's live values, then scales range and intensity while fading;
		/// once the source is gone the last copied values are kept.
		/// </summary>
		public void Update() 
		{
			if (m_kLight != null) 
			{
				m_kCurrentLightPosition = m_kLight.transform.position;
				m_kCurrentLightColor = m_kLight.color;
				m_fCurrentLightRange = m_kLight.range;
				m_fCurrentLightIntensity = m_kLight.intensity;
			}
			
			if (m_bAppearing && !m_bDestroying) 
			{
				// Scales from zero up to the starting values; with starting range 10 and delta
				// 0.25 the range is 2.5.
				float fDeltaCurve = m_kAppearingTimer.GetDelta(CustomEase.EaseType.linear_01);
				
				m_fCurrentLightRange = m_fStartingRange * fDeltaCurve;
				m_fCurrentLightIntensity = m_fStartingIntensity * fDeltaCurve;
				
				if (m_kAppearingTimer.IsFinished() ) 
				{
					m_bAppearing = false;
				}
			}
			
			// Fading out overrides fading in, because the fade-in branch is skipped once
			// destroying.
			if (m_bDestroying) 
			{
				float fDeltaCurve = 1-m_kDyingTimer.GetDelta(CustomEase.EaseType.linear_01);
				
				m_fCurrentLightRange = m_fStartingRange * fDeltaCurve;
				m_fCurrentLightIntensity = m_fStartingIntensity * fDeltaCurve;
				
				if (m_kDyingTimer.IsFinished() ) 
				{
					// LateUpdate removes the entry once this is set.
					m_bNeedsToBeDestroyed = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Created in Initialise, so any access before that relies on CheckIfInitialised.
	/// </summary>
	private List<InterpolatedLight> m_kInterpolatedLights = null;
	
	private GameObject m_kSharedLightObject	= null;
	private Light m_kSharedLight				= null;
	
	/// <summary>
	/// False when there are no entries or every entry is fading out; when it turns true with no
	/// current light output, the current values snap to the destination.
	/// </summary>
	private bool m_bProcessingLights	= false;
	
	private bool m_bInitialised 	= false;
	
	
	/////////////////////////////////////		SHARED LIGHT
	
	private Vector3 m_kCurrentPosition	= new Vector3();
	private Vector3 m_kCurrentColor		= new Vector3();
	private float m_fCurrentIntensity	= 0f;
	private float m_fCurrentRange		= 0f;
	
	/// <summary>
	/// Targets computed by RecalculateDestinations; LateUpdate copies them into the current values
	/// every frame.
	/// </summary>
	private Vector3 m_kDestPosition	= new Vector3();
	private Vector3 m_kDestColor	= new Vector3();
	private float m_fDestIntensity	= 0f;
	private float m_fDestRange		= 0f;
	
	/// <summary>
	/// Scratch vectors reused by the calculations below.
	/// </summary>
	private Vector3 m_kNewPositionTemp1 = new Vector3();
	private Vector3 m_kNewPositionTemp2 = new Vector3();
	private Vector3 m_kNewPositionTemp3 = new Vector3();
	private Vector3 m_kNewPositionTemp4 = new Vector3();
	private Color m_kNewColor = new Color();
	
	/// <summary>
	/// Ground height under the lights' average position, or float.MinValue when the ground raycast
	/// misses.
	/// </summary>
	private float m_fMinHeightY = 0f;
	
	private readonly float c_fDefaultKillingLightTime = 400f;
	
	////////////////////////////////////		
	
	public static SecondaryLightManager SharedInstance {
		get {
			if (s_pInstance == null) {
				s_pInstance     = GameContext.AddMainComponent<SecondaryLightManager>();
			}
			return s_pInstance;
		}
	}
	
	/// <summary>
	/// Linear search by reference; returns the entry for this light or null, so a light is never
	/// registered twice.
	/// </summary>
	private InterpolatedLight IsLightInterpolated(Light kLight) 
	{
		for (int index=0; index<m_kInterpolatedLights.Count; ++index) 
		{
			if (m_kInterpolatedLights[index].m_kLight != null &&
				kLight == m_kInterpolatedLights[index].m_kLight) 
			{
				return m_kInterpolatedLights[index];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Creates the disabled, shadowless shared point light under the "Arena" object when one
	/// exists.
	/// </summary>
	private void InitialiseSharedLight() 
	{
		m_kSharedLightObject = new GameObject("light_secondary");
		
		m_kSharedLight = m_kSharedLightObject.AddComponent<Light>();

		if (m_kSharedLight != null) {
			m_kSharedLight.type = LightType.Point;
			m_kSharedLight.enabled = false;
			m_kSharedLight.shadows = LightShadows.None;
			// A mask of zero lights nothing until AddPointLight merges in a source mask.
			m_kSharedLight.cullingMask = 0;

			GameObject kArenaNode = GameObject.Find( "Arena" );
			if (kArenaNode != null) {
				m_kSharedLight.transform.SetParent(kArenaNode.transform);
			}
		}
	}
	
	/// <summary>
	/// Counts entries that are not fading out.
	/// </summary>
	private int CountEffectiveLights() 
	{
		int iReturnValue = 0;
		
		for (int index=0; index<m_kInterpolatedLights.Count; ++index) 
		{
			if (!m_kInterpolatedLights[index].m_bDestroying ) 
			{
				iReturnValue++;
			}
		}
		
		return iReturnValue;
	}
	
	/// <summary>
	/// Position uses only entries not fading out, while range, color and intensity use every entry.
	/// With no entries it only clears m_bProcessingLights and leaves the destinations as they were.
	/// </summary>
	private void RecalculateDestinations() 
	{
		if (m_kInterpolatedLights.Count > 0) 
		{
			// DESTINATION POSITION
			
			int iValidLights = 0;
			
			m_kNewPositionTemp1 = Vector3.zero;
			
			for (int index=0; index<m_kInterpolatedLights.Count; ++index) 
			{
				if (!m_kInterpolatedLights[index].m_bDestroying ) 
				{
					// Sums positions to get their average.
					m_kNewPositionTemp1 += m_kInterpolatedLights[index].m_kCurrentLightPosition;
					
					iValidLights++;
				}
			}
			
			if (iValidLights > 0) 
			{
				m_kNewPositionTemp1 /= iValidLights;
				
				// Find the min height
				
				m_fMinHeightY = System.Single.MinValue;
				
				m_kNewPositionTemp2 = m_kNewPositionTemp1;
				m_kNewPositionTemp2.y += 1000f;
				
				// Casts 2000 units down from 1000 above the average against the ground layer to
				// find the floor.
				Ray shootingRay = new Ray(m_kNewPositionTemp2, Vector3.down);
				RaycastHit hit; 
				if (Physics.Raycast(shootingRay, out hit, 2000f, GlobalConstants.LAYER_GROUND_COLLIDER)) 
				{
					Vector3 kWorldPosition = shootingRay.GetPoint(hit.distance);

					m_fMinHeightY = kWorldPosition.y;
				}
				
				///////
				
				m_kNewPositionTemp4 = Vector3.zero;
				int iSummedLights = 0;

				for (int index=0; index<m_kInterpolatedLights.Count; ++index) 
				{
					if (!m_kInterpolatedLights[index].m_bDestroying ) 
					{
						m_kNewPositionTemp2 = m_kInterpolatedLights[index].m_kCurrentLightPosition - m_kNewPositionTemp1;
						m_kNewPositionTemp2.Normalize();

						// Pushes each light away from the average by half its range; lights at
						// (0,5,0) and (4,5,0) with range 4 average to (2,5,0) and move to (-2,5,0)
						// and (6,5,0).
						m_kNewPositionTemp3 = m_kInterpolatedLights[index].m_kCurrentLightPosition + m_kNewPositionTemp2 * m_kInterpolatedLights[index].m_fCurrentLightRange*0.5f; 

						// Check if we're too close to the floor
						if (m_kNewPositionTemp3.y >= m_fMinHeightY - m_kInterpolatedLights[index].m_fCurrentLightRange*0.5f) 
						{
							iSummedLights++;
							if (index == 0) 
							{
								m_kNewPositionTemp4 = m_kNewPositionTemp3;
							}
							else 
							{
								m_kNewPositionTemp4 += m_kNewPositionTemp3;
							}
						}
					}
				}

				m_kDestPosition = m_kNewPositionTemp4;
				// Divides by the lights that passed the floor test.
				m_kDestPosition /= Mathf.Max(iSummedLights, 1);
				
				// Keeps the merged light at least 2 units above the floor.
				if (m_kDestPosition.y < m_fMinHeightY + 2f) {
					m_kDestPosition.y = m_fMinHeightY + 2f;
				}
				
			}
			else 
			{
				// Every entry is fading out, so the position target keeps its last value.
				m_bProcessingLights = false;
			}
		
			// DESTINATION RANGE
			
			float fMaxRange = 0f;
			float fRangeMeans = 0f;
			
			// Range reaches the farthest light plus half its range, times 1.5; in the example each
			// light is 2 away with half range 2, so the range is 4 × 1.5 = 6.
			for (int index=0; index<m_kInterpolatedLights.Count; ++index) 
			{
				m_kNewPositionTemp2 = m_kInterpolatedLights[index].m_kCurrentLightPosition - m_kDestPosition;
				
				float fRange = m_kNewPositionTemp2.magnitude;
				
				fRange += m_kInterpolatedLights[index].m_fCurrentLightRange*0.5f;
				fRangeMeans += m_kInterpolatedLights[index].m_fCurrentLightRange*0.5f;
				
				if (fRange > fMaxRange) 
				{
					fMaxRange = fRange;
				}
			}
			
			m_fDestRange = fMaxRange*1.5f;
			fRangeMeans /= m_kInterpolatedLights.Count;
			
			// DESTINATION COLOR & INTENSITY
			
			float fIntensityMeans = 0f;
			
			m_kNewPositionTemp1 = Vector3.zero;
			
			for (int index=0; index<m_kInterpolatedLights.Count; ++index) 
			{
				// Weights by half range over the mean half range, so weights sum to the entry
				// count; ranges 4 and 12 give weights 0.5 and 1.5.
				float fPower = m_kInterpolatedLights[index].m_fCurrentLightRange*0.5f/fRangeMeans;
				
				m_kNewPositionTemp2.x =  m_kInterpolatedLights[index].m_kCurrentLightColor.r;
				m_kNewPositionTemp2.y =  m_kInterpolatedLights[index].m_kCurrentLightColor.g;
				m_kNewPositionTemp2.z =  m_kInterpolatedLights[index].m_kCurrentLightColor.b;
				
				m_kNewPositionTemp1 += m_kNewPositionTemp2 * fPower;
				
				fIntensityMeans += m_kInterpolatedLights[index].m_fCurrentLightIntensity * fPower;
			}
			
			// Red (1,0,0) and blue (0,0,1) with weights 0.5 and 1.5 give (0.25,0,0.75);
			// intensities 1 and 2 give 1.75.
			m_kDestColor = m_kNewPositionTemp1 / m_kInterpolatedLights.Count;
			m_fDestIntensity = fIntensityMeans / m_kInterpolatedLights.Count;
			
			///////
			
			if (!m_bProcessingLights) 
			{
				// We are entering.
				
				if (m_fCurrentIntensity <= 0f ||
					m_fCurrentRange <= 0f) 
				{
					// Starting from no output, the light appears at the destination with zero
					// intensity and range.
					m_kCurrentPosition 	= m_kDestPosition;
					m_kCurrentColor 	= m_kDestColor;
					m_fCurrentIntensity = 0f;
					m_fCurrentRange 	= 0f;
				}
			}
			
			m_bProcessingLights = true;
		}
		else 
		{
			m_bProcessingLights = false;
		}
	}
	
	bool CheckIfInitialised() {
		if (!m_bInitialised) {
			Initialise();
		}
		return m_bInitialised;
	}
	
	/// <summary>
	/// Builds the entry list and the shared light; CheckIfInitialised calls this on first use.
	/// </summary>
	public void Initialise() {
		m_kNewPositionTemp1 = new Vector3();
		m_kNewPositionTemp2 = new Vector3();
		m_kNewPositionTemp3 = new Vector3();
		m_kNewPositionTemp4 = new Vector3();
		m_kNewColor = new Color();
		
		m_kInterpolatedLights = new List<InterpolatedLight>();
		
		InitialiseSharedLight();
		
		m_bInitialised = true;
	}

	/// <summary>
	/// Registers a light once, recording its current range and intensity as the fade-in targets and
	/// merging its culling mask into the shared light's.
	/// </summary>
	public void AddPointLight(Light pLight) {
		if (CheckIfInitialised()) {
			InterpolatedLight kInterpolatedLight = IsLightInterpolated(pLight);
			
			if (kInterpolatedLight == null) 
			{			
				InterpolatedLight kNewLight = new InterpolatedLight();
				kNewLight.m_kLight = pLight;
				kNewLight.m_fStartingRange = pLight.range;
				kNewLight.m_fStartingIntensity = pLight.intensity;

				// Fills the current values before the entry is used in any calculation.
				kNewLight.Update();
				
				m_kInterpolatedLights.Add(kNewLight);
				
				if (m_kSharedLight == null) 
				{
					InitialiseSharedLight();
				}
				
				// With a single active entry, the shared light jumps to the first entry's position
				// instead of moving from an old one.
				if (CountEffectiveLights() == 1) 
				{
					m_kCurrentPosition = m_kInterpolatedLights[0].m_kCurrentLightPosition;
					m_kDestPosition = m_kCurrentPosition;
					
					m_kSharedLight.transform.position = m_kCurrentPosition;
				}
				
				m_kSharedLight.cullingMask |= pLight.cullingMask;
			}
			
			// Runs for duplicates too, so the targets always reflect the latest values.
			RecalculateDestinations();
		}
	}
	
	/// <summary>
	/// Starts the fade-out from the entry's current range and intensity rather than its original
	/// values; unknown lights are ignored.
	/// </summary>
	public void RemovePointLight(Light pLight) {
		if (CheckIfInitialised()) {
			InterpolatedLight kInterpolatedLight = IsLightInterpolated(pLight);
			
			if (kInterpolatedLight != null) 
			{
				kInterpolatedLight.m_bDestroying = true;
				kInterpolatedLight.m_fStartingRange = kInterpolatedLight.m_fCurrentLightRange;
				kInterpolatedLight.m_fStartingIntensity = kInterpolatedLight.m_fCurrentLightIntensity;
				kInterpolatedLight.m_kDyingTimer.Start(c_fDefaultKillingLightTime, false);
			}
		}
	}
	
	
	public bool IsEnabled() 
	{
		if (m_kSharedLight != null) 
		{
			return m_kSharedLight.enabled;
		}
		
		return false;
	}
	
	/// <summary>
	/// Updates entries, derives the targets, applies them to the shared light, then drops entries
	/// whose fade-out has finished.
	/// </summary>
	void LateUpdate () 
	{
		if (m_kInterpolatedLights != null) 
		{
			for (int index=0; index<m_kInterpolatedLights.Count; ++index) 
			{
				m_kInterpolatedLights[index].Update();
			}

			if (m_kSharedLight != null)
			{
				RecalculateDestinations();
				

				// With no entries the last targets would remain, so intensity and range are zeroed
				// to switch the light off.
				if (m_kInterpolatedLights.Count == 0) {
					m_fDestIntensity = 0f;
					m_fDestRange = 0f;
				}

				// Targets are applied directly with no smoothing.
				m_kCurrentPosition 	= m_kDestPosition;
				m_kCurrentColor 	= m_kDestColor;
				m_fCurrentIntensity = m_fDestIntensity;
				m_fCurrentRange 	= m_fDestRange;
				
				m_kSharedLight.transform.position 		= m_kCurrentPosition;
				m_kSharedLight.range 					= m_fCurrentRange;
				m_kSharedLight.intensity 				= m_fCurrentIntensity;
				
				// Color is kept as an RGB vector; only r, g and b are written to the light's
				// color.
				m_kNewColor.r = m_kCurrentColor.x;
				m_kNewColor.g = m_kCurrentColor.y;
				m_kNewColor.b = m_kCurrentColor.z;
				
				m_kSharedLight.color = m_kNewColor;

				// The light is on while either intensity or range is positive.
				m_kSharedLight.enabled = (m_fCurrentIntensity > 0f) || (m_fCurrentRange > 0f);
			}
			
			// Iterates backwards so RemoveAt does not skip entries; finished entries still counted
			// in this frame's values.
			for (int index=m_kInterpolatedLights.Count-1; index>=0; --index) 
			{
				if (m_kInterpolatedLights[index].m_bNeedsToBeDestroyed) 
				{
					m_kInterpolatedLights.RemoveAt(index);
				}
			}
			
			if (m_kSharedLight != null) 
			{
				if (m_kInterpolatedLights.Count == 0) {
					// Once empty the shared light lights nothing until a new light is added.
					m_kSharedLight.cullingMask = 0;
				}
			}
		}
	}
}
