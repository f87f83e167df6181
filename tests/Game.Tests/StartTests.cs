using UnityEngine;
using Xunit;

public class StartTests
{
	// Init scene -> init flow -> Main -> GameLoop (definitions parsed, server configured,
	// managers created) -> quality settings answered by the server -> the splash screen is asked for.
	[Fact]
	public void StartReachesTheSplashWithDefinitionsAndQualitySettings()
	{
		GameBoot.Ensure();
		Assert.NotEmpty(DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_CREATURES));
		// The animated scene objects the loaders ask for (chest, gatcha packs and creatures) are defined.
		Assert.DoesNotContain("animatedObjectsDefinitions", GameBoot.Log);
		foreach (string sku in new[] { "animated_object_0000", "animated_object_0003", "animated_object_0004", "animated_object_0005", "animated_object_0006" })
			Assert.Equal(sku, AnimatedObjectCollection.Instance.get(sku).FileName);
		Assert.Contains("UPLOAD PACKET [200] Response: {\"qualitySettings\"", GameBoot.Log);
		Assert.Contains("Changing to state <color=#ffffff>E_SPLASH</color>", GameBoot.Log);
	}
}
