/// <summary>
/// Holds fixed tag strings that label log messages by area, such as gameplay, resources, audio or
/// shop. DebugHelper passes GAMEPLAY_TAG to Debug.TaggedLog.
/// </summary>
public class DebugTags
{
 	public static readonly string GAMEPLAY_TAG          	= "Gameplay";
 	public static readonly string DEBUG_CONSOLE_TAG     	= "Debug";
 	public static readonly string RESOURCES_TAG         	= "Resources";
	public static readonly string TRANSLATIONS_TAG			= "Translations";
	public static readonly string AUDIO_MANAGER_TAG			= "AudioManager";
	public static readonly string CHAT_TAG					= "Chat";
	public static readonly string PERSISTENCE				= "Persistence";
	public static readonly string SHOP						= "Shop";

}
