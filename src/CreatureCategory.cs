/*
 * Tints every RawImage under this object with the life bar colour of the creature's element. setUp
 * looks the creature up by sku, then looks up that creature's element configuration, and changes
 * nothing if either lookup returns null.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreatureCategory : MonoBehaviour {

	#region members

	private GameObject mGOGlow;
	private CreatureData mCreatureData;

	#endregion

	#region properties

	public bool GlowEnabled 
	{
		set 
		{
		}
	}

	#endregion
	#region methods

	public void setUp( string _sku) {

		mCreatureData = CreatureManager.Instance.get( _sku );
		if (mCreatureData != null)
		{
			CreatureConfigurations.SingleElement singleElement = CreatureConfigurations.Instance.getElement (mCreatureData.Element);
			if(singleElement != null)
			{
				// Apply color to any element that uses the color to paint
				RawImage[] rawImages = GetComponentsInChildren<RawImage>();
				// GetComponentsInChildren also returns a RawImage on this object itself, so its
				// own image is tinted along with all its descendants.
				foreach(RawImage rawImage in rawImages)
				{
					rawImage.color = singleElement.LifeBarColor;
				}
			}
		}
	}
	#endregion
}
