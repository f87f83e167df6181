/*
 * Gathers read-only values shared across the game: a ground collider layer mask, the ground shadow
 * layer name and index, a creature height bound, input length limits, and web pages for legal
 * text, surveys and community inbox entries.
 */
using UnityEngine;

public class GlobalConstants
{
	/// <summary>
	/// A layer mask with only bit 8 set, so it selects layer 8 alone; it is not a layer index.
	/// </summary>
	public static readonly int LAYER_GROUND_COLLIDER 		= 256; //2^8	
	public static readonly string LAYER_GROUND_SHADOW 		= "GroundShadow";
	/// <summary>
	/// Resolved once, when the class's statics are first initialised; LayerMask.NameToLayer gives
	/// -1 if no layer has that name.
	/// </summary>
	public static readonly int LAYER_GROUND_SHADOW_ID 		= LayerMask.NameToLayer(LAYER_GROUND_SHADOW);
	public static readonly float MAX_CREATURE_HEIGHT 		= 4.0f;
	public static readonly string LEGAL_URL					= "https://legal.example/privacypolicy";

	public static readonly string SURVEY_SPLASH				= "https://survey.example/to/tngn0A";
	public static readonly string SURVEY_DAILY				= "https://survey.example/to/G70GB8";
	public static readonly string SURVEY_HARD				= "https://survey.example/to/SjU7lJ";
	public static readonly string SURVEY_OB_1				= "https://survey.example/SE/?SID=SV_bQxGSFqLB2dMkTj&UID=";
	public static readonly string SURVEY_OB_2				= "https://survey.example/SE/?SID=SV_a2USMgJI10Heqzz&UID=";

	/// <summary>
	/// Maximum lengths, in characters, of the avatar name and chat text input fields.
	/// </summary>
	public static readonly int INPUT_FIELD_CHARACTER_LIMIT_AVATAR_NAME = 15;
	public static readonly int INPUT_FIELD_CHARACTER_LIMIT_CHAT_TEXT = 55;

	public static readonly string INBOX_FACEBOOK			= "https://www.facebook.com/MightAndMagicEG";
	public static readonly string INBOX_TWITTER				= "https://twitter.com/MightAndMagicEG";
	public static readonly string INBOX_FORUM				= "http://forums.example/forumdisplay.php/1531";
	public static readonly string INBOX_SUPPORT				= "https://support.example";
	public static readonly string INBOX_YOUTUBE				= "https://www.youtube.com/playlist?list=PL35C3732B3B2F2B73";
	public static readonly string INBOX_FAQ					= "http://support.example/games/5079";
}
