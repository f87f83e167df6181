/*
 * Fills a creature info card: class and element icons loaded from Resources by appending the
 * creature's Class and Element to fixed paths, the level as text, and a new Rank prefab under the
 * Rank child. An unknown sku leaves the card unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenNewCreatureCreatureInfo : MonoBehaviour {

	public void setUp( string _sku )
	{
		CreatureData creature = CreatureManager.Instance.get(_sku);
		if( creature != null )
		{
			Transform[] gameObjectTransforms = gameObject.GetComponentsInChildren<Transform>();
			foreach(Transform gameObjectTransform in gameObjectTransforms){
				if (gameObjectTransform.name == "CreatureInfoClass"){
					gameObjectTransform.GetComponent<RawImage>().texture = (Texture)Resources.Load ("UI/Assets/Icons/icon-class-" + creature.Class);
				} else if (gameObjectTransform.name == "CreatureInfoElement"){
					gameObjectTransform.GetComponent<RawImage>().texture = (Texture)Resources.Load ("UI/Assets/Icons/icon-element-" + creature.Element);
				} else if (gameObjectTransform.name == "CreatureInfoLevel"){
					gameObjectTransform.GetComponent<Text>().text = creature.Level.ToString ();
				} else if (gameObjectTransform.name == "Rank") {

					GameObject goNew = (GameObject)GameObject.Instantiate(Resources.Load ("UI/Prefabs/Screens & Popups/Rank") );
					// The Rank prefab is given 1 here, not the creature's Rank.
					goNew.GetComponent<Rank>().setUp (1);
					goNew.transform.SetParent( gameObjectTransform, false);
				}
			}
		}
	}
}
