// Stand-in for the SmartLocalizer localisation plugin: only the reading direction is asked for,
// and no language the game ships reads right to left.
public static class SmartLocalizer
{
	public static bool isRightToLeft { get { return false; } }
}
