/// <summary>
/// Shadow settings of the city screenshots; the values are the ones stored in
/// GlobalConfiguration.SHADOW_TYPE and shown by the shadow slider (0, 1, 2).
/// </summary>
public class CityScreenshotManager
{
	public static class ShadowType
	{
		public const int EShadowType_Disable		= 0;
		public const int EShadowType_SimpleShadow	= 1;
		public const int EShadowType_DoubleShadow	= 2;
	}
}
