using UnityEngine;
using System.Runtime.InteropServices;


/// <summary>
/// Owns the "GameContext" host GameObject that every main component is added to.
/// </summary>
public class GameContext
{	
	/// <summary>
	/// Reference to singleton instance holder.
	/// </summary>
	public static GameContext s_pInstance = null;

	/// <summary>
	/// Game object host in heierarchy where all main components will be added.
	/// </summary>
	private GameObject m_pGameContext = null;

	[DllImport("Calety")]
	private static extern void CaletyLib_Initialise();
	
	public static void CreateInstance()
	{	
		if (s_pInstance == null )
		{			
			s_pInstance = new GameContext();
			
			// Recupera la instancia de la escena actual
			GameObject pGameObjectContext = GameObject.Find( "GameContext" );
			if (pGameObjectContext == null)
			{
				// The native and Android initialisation below runs only when the host is created
				// here, never when an existing one is reused.
				pGameObjectContext = new GameObject( "GameContext" );
				// The managers initialised below add their components to this host through SharedInstance.
				s_pInstance.m_pGameContext = pGameObjectContext;

				// DontDestroyOnLoad is only allowed in play mode, so it is skipped in edit mode.
				if( Application.isPlaying )
					GameObject.DontDestroyOnLoad( pGameObjectContext );				
			
				// Start Calety Core
				CaletyLib_Initialise();

				// New Android SDK platform specific initialisations
				using (AndroidJavaClass pAndroidJavaClass = new AndroidJavaClass("org.calety.CaletyLib.CyUnityBridge"))
				{
					pAndroidJavaClass.CallStatic("UnityInitialiseStatics");
				}

				CaletySettings pSettingsInstance = Resources.Load("CaletySettings") as CaletySettings;
				// The market and debug flags reach the Java constants only when a CaletySettings
				// asset loads from Resources.
				if(pSettingsInstance != null)
				{
					using (AndroidJavaClass pConstants = new AndroidJavaClass("org.calety.CoreLib.Common.CyConstants"))
					{
						pConstants.CallStatic("setMarketProviderAndDebug", pSettingsInstance.m_iAndroidMarketSelected, Debug.isDebugBuild);
					}
					Debug.Log("settingsInstance.m_iAndroidMarketSelected : "+pSettingsInstance.m_iAndroidMarketSelected);
				}

				CoreLibInitialiser.Initialise();
				NativeEventsManager.SharedInstance.Initialise();
				DeviceUtilsManager.SharedInstance.Initialise();
				
			}
			s_pInstance.m_pGameContext = pGameObjectContext;
		}
	}
	
	
	/// <summary>
	/// Gets reference to GameContext singleton.
	/// </summary>
	/// <value>
	/// A <see cref="GameContext"/>
	/// </value>
	public static GameContext SharedInstance
	{
		get
		{
			if (s_pInstance == null)
			{
				CreateInstance();		
			}
			return s_pInstance;
		}
	}


	/// <summary>
	/// Add a new main component to the game context
	/// </summary>
	/// <returns>
	/// A <see cref="T"/> instance of type T, a component.
	/// </returns>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T AddMainComponent<T>() where T : Component
	{
		T pComponent = SharedInstance.m_pGameContext.GetComponent<T>();		
		if (pComponent != null){
			return pComponent;
		}
		
		return SharedInstance.m_pGameContext.AddComponent<T>();
	}

	/// <summary>
	/// Clean game context.
	/// </summary>
	public static void Clean()
	{
		// Only the references are dropped; the host object stays, so a later SharedInstance reuses
		// it and skips native initialisation.
		if (s_pInstance != null)
		{
			s_pInstance.m_pGameContext = null;
			s_pInstance = null;
		}
	}
}
