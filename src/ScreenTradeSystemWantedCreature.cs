/*
 * Shows the portrait of one wanted creature. configure looks up the sku and sets every active
 * descendant named "Image" to that creature's transparent texture from Resources. An unknown sku
 * leaves the images unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenTradeSystemWantedCreature : MonoBehaviour 
{
	//--------------------------------------------------------------
	// Methods
	//--------------------------------------------------------------
	public void configure(string _creatureSku)
	{
		CreatureData temp = CreatureManager.Instance.get(_creatureSku);

		if(temp != null)
		{
			Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
			for(int i = 0; i < childs.Length; i++)
			{
				if(childs[i].name == "Image")
				{ 
					childs[i].gameObject.GetComponent<RawImage>().texture = Resources.Load ("Scene/Creatures/" + temp.FileName + "/UI/transparent_" + temp.Element + "_") as Texture2D;
				}
			}
		}
	}
}
