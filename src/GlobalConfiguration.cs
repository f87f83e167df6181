/// <summary>
/// Holds game-wide settings. Three constants give refresh intervals in seconds. The rest are
/// mutable static fields for graphics, power use, online features, frame rate, speed, loading,
/// testing and the tutorial. They have no locking and send no change notice, so any code can change
/// them at runtime and readers see the new value on their next read. SHADOW_TYPE stores an
/// EShadowType value as an int, starting at SIMPLE = 1, and ANTIALIAS stores an AntiAliasType
/// constant. TutorialManager reads TUTORIAL_ENABLED and clears it in its Toggle.
/// </summary>
public class GlobalConfiguration
{
	public const float TIME_TO_UPDATE_LABELS = 0.1f;
	public const float TIME_TO_UPDATE_LIFES = 0.2f;
	public const float TIME_TO_UPDATE_SHIELD = 0.2f;

	public static bool DEBUG_ENABLED					= false;
	public static bool QUALITY_HIGH_SHADOWS				= false;
	public static bool SCREEN_FXS_ENABLED				= false;
	public static int ANTIALIAS							= 0;
	public static bool ANTIALIAS_ENABLED				= false;

	public static bool EXTRA_GEOMETRY_ENABLED			= false;
	public static bool POWER_SAVING_MODE				= false;
	
	public static float SECONDS_TO_APPEAR_HELPER		= 0.5f;
	public static float TIME_TO_WAIT_IN_AUTO_MODE			= 1f;
	
	public static bool ONLINE_GAMEPLAY					= true;
	public static bool GAMECENTER_ENABLED				= true;
	public static bool CHEATS_ENABLED					= true;
	public static bool FIXED_TO_30_FPS					= true;
	public static int QUALITY_SETTINGS_LEVEL			= 1;
	public static bool SCENE_OPTIMISER_ENABLED			= true;
	public static int SHADOW_TYPE						= 1;
	public static bool VSYNC_AVAILABLE					= true;
	public static float UPDATE_FRAME_RATE				= 60;
	public static float SPEED_MULTIPLIER				= 1;
	
	public static bool PRE_LOADING_ENABLED				= true;
	public static bool PERFORMANCE_TEST					= true;
	public static bool TUTORIAL_ENABLED					= true;
	
	// Shadow quality, from plain shadows up to 8x8 PCF; SHADOW_TYPE holds it as an int.
	public enum EShadowType
	{
		SIMPLE = 1,
		NO_PCF,
		PCF_2x,
		PCF_3x,
		PCF_4x,
		PCF_5x,
		PCF_6x,
		PCF_7x,
		PCF_8x
	}

	// Antialias modes as stored in ANTIALIAS.
	public static class AntiAliasType
	{
		public const int NONE = 0;
	}
}
