using System.Collections.Generic;

/// <summary>
/// Game-wide set-up at start: hands the platform achievements and leaderboards defined in content
/// (ACHIEVEMENTS, LEADERBOARDS) to the GameCenterManager, and reports achievements reached in play.
/// </summary>
public class GameManager
{
	// Achievement skus, as defined in ACHIEVEMENTS.
	public static readonly string COMPLETE_FLOATING_ISLANDS	= "complete_floating_islands";
	public static readonly string COMPLETE_ICE_CAVES		= "complete_ice_caves";
	public static readonly string COMPLETE_VOLCANO			= "complete_volcano";
	public static readonly string COMPLETE_MYSTIC_FOREST	= "complete_mystic_forest";
	public static readonly string COMPLETE_SUNKEN_CITY		= "complete_sunken_city";

	public static void Initialise()
	{
		GameCenterManager.GameCenterItemData[] kAchievements = __itemsOf(ContentManager.CATEGORY_ACHIEVEMENTS);
		GameCenterManager.GameCenterItemData[] kLeaderboards = __itemsOf(ContentManager.CATEGORY_LEADEBOARDS);
		GameCenterManager.SharedInstance.Initialise(ref kAchievements, ref kLeaderboards);
	}

	/// <summary>
	/// Reported only once the player is signed in to the platform (GameCenterManager checks).
	/// </summary>
	public static void achievementFinished(string strAchievementSKU)
	{
		GameCenterManager.SharedInstance.ReportAchievement(strAchievementSKU);
	}

	/// <summary>
	/// One entry per definition: sku, appleID, googleID, amazonID and amount (1 when absent).
	/// </summary>
	private static GameCenterManager.GameCenterItemData[] __itemsOf(string strCategory)
	{
		List<DefinitionNode> kDefinitions = new List<DefinitionNode>();
		DefinitionsManager.SharedInstance.GetDefinitions(strCategory, ref kDefinitions);
		GameCenterManager.GameCenterItemData[] kItems = new GameCenterManager.GameCenterItemData[kDefinitions.Count];
		for (int i = 0; i < kItems.Length; ++i)
		{
			kItems[i] = new GameCenterManager.GameCenterItemData();
			kItems[i].m_strSKU = kDefinitions[i].sku;
			kItems[i].m_strAppleID = kDefinitions[i].GetAsString("appleID", kItems[i].m_strAppleID);
			kItems[i].m_strGoogleID = kDefinitions[i].GetAsString("googleID", kItems[i].m_strGoogleID);
			kItems[i].m_strAmazonID = kDefinitions[i].GetAsString("amazonID", kItems[i].m_strAmazonID);
			kItems[i].m_iAmount = kDefinitions[i].GetAsInt("amount", 1);
		}
		return kItems;
	}
}
