/*
 * Holds only an initialised flag for the cross-promotion library. Initialise sets it once, and
 * CheckIfInitialised reports it, logging when it is still false. Its config class carries no
 * settings beyond the cross-promotion library type.
 */
using UnityEngine;
using SimpleJSON;

public class CrossPromotionManager : MonoBehaviour
{
	//-----------------------------------------------
	// Attributes
	//-----------------------------------------------
	private bool 						m_bInitialised 					= false;

	// Auxiliar classes
	public class CrossPromotionConfig : MarketingManager.MarketingLibConfig
	{
		public CrossPromotionConfig()
		{
			m_eMarketingLibType 			= MarketingManager.EMarketingLib.E_MARKETING_LIB_CROSS_PROMOTION;
		}
	}

	
	//-----------------------------------------------
	// Singleton
	//-----------------------------------------------
	private static CrossPromotionManager s_pInstance = null;
	public static CrossPromotionManager  SharedInstance
	{
		get
		{
			// Creates the component through GameContext on first access; later calls return the
			// same instance.
			if(s_pInstance == null)
			{
				s_pInstance = GameContext.AddMainComponent<CrossPromotionManager>();
			}
			return s_pInstance;
		}
	}
	
	//-----------------------------------------------
	// Functions
	//-----------------------------------------------
	// Auxiliar functions
	public bool CheckIfInitialised()
	{
		// Only logs; callers decide what to do when this returns false.
		if(!m_bInitialised)
		{
			Debug.Log("CrossPromotionManager is not initialised!");
		}
		return m_bInitialised;
	}


	//////////////////
	// Direct calls //
	//////////////////
	// Initialisers
	public void Initialise()
	{
		// No native setup is done, and repeat calls leave the flag set.
		if(!m_bInitialised)
		{
			// Nothing else to set up
			
			// Mark as initialised
			m_bInitialised = true;
		}
	}
	
	//--------------------------------------------------
	// Unity
	//----------------------------------------------
	void Update()
	{
	}
}
