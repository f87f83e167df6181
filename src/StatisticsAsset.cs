using UnityEngine;

///<summary>
///One statistics metric asset, listed by the platform report components
///(GetScreensReportStatistics, GetAchievementStatistics). Nothing in the game reads its content.
///</summary>
public class StatisticsAsset : ScriptableObject
{
}
