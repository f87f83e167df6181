/*
 * Shows one creature, identified by sku, as an item in a scroll box. setUp looks up the creature's
 * data and fills the children named Background, Portrait and Disk with textures. Background and
 * Disk textures are chosen by element, and stats and rank prefabs are placed under the Stats and
 * Rank children. contains tells callers whether a given object is one of the three image children.
 * clone copies another card by running setUp with that card's sku.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Xml.Serialization;

public class ScreenUIPopupSwapCard : IScrollBoxItem
{
	private GameObject mGOBackground;
    private GameObject mGOPortrait;
    private GameObject mGODisk;
	private string mSku;
	
	public string Sku
	{
		get { return mSku; }
	}
	
	/// <summary>
	/// Before setUp has found the image children, all three fields are null, so passing null here
	/// returns true.
	/// </summary>
	public bool contains(GameObject _go)
	{
		if (_go == mGOBackground || _go == mGOPortrait || _go == mGODisk)
		{
			return true;
		}
		return false;
	}
	
	public void setUp(string _sku)
	{
		mSku = _sku;
		
		// Get creature.
		CreatureData lCreatureData = CreatureManager.Instance.get(_sku);
		// For an unknown sku, the sku is still stored but no child is set up.
		if (lCreatureData != null)
		{
			Transform[] lObjectsToFind = gameObject.transform.GetComponentsInChildren<Transform>();
			foreach (Transform lObjectToFind in lObjectsToFind)
			{
				// Background.
				if (lObjectToFind.name == "Background")
				{
					mGOBackground = lObjectToFind.gameObject;
					// The path is built from the element, for example element "fire" gives
					// "UI/Assets/Lists/Creature Item/creature-item-fire-bg".
					mGOBackground.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Lists/Creature Item/creature-item-" + lCreatureData.Element + "-bg");
				}
				// Portrait.
				else if (lObjectToFind.name == "Portrait")
				{
					mGOPortrait = lObjectToFind.gameObject;
					mGOPortrait.GetComponent<RawImage>().texture = lCreatureData.PortraitTexture;
				}
				// Disk.
				else if (lObjectToFind.name == "Disk")
				{
					mGODisk = lObjectToFind.gameObject;
					mGODisk.GetComponent<RawImage>().texture = (Texture)Resources.Load("UI/Assets/Lists/Creature Item/creature-item-" + lCreatureData.Element + "-frame");
				}
				// Stats.
				else if (lObjectToFind.name == "Stats")
				{
					// A new stats object is instantiated on every setUp call, so calling setUp
					// twice on one card leaves two stats objects under Stats.
					GameObject lGOStats = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/CreatureStats"));
					lGOStats.GetComponent<CreatureStats>().setUp(lCreatureData.Class, lCreatureData.Element, lCreatureData.MagicHouseSku, (int)lCreatureData.Level, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL);
					lGOStats.transform.SetParent(lObjectToFind.transform,false);
				}
                // Rank.
                else if (lObjectToFind.name == "Rank")
                {
                    GameObject lGORank = (GameObject)Instantiate(Resources.Load("UI/Prefabs/Screens & Popups/Rank"));
                    lGORank.GetComponent<Rank>().setUp(1, -1f);
                    lGORank.transform.SetParent(lObjectToFind, false);
                }
            }
		}
	}
	
	public override void clone(GameObject _go)
	{
		if (_go.GetComponent<ScreenUIPopupSwapCard>() != null)
		{
			// Reads the other card's private field directly, which C# allows within the same
			// class.
			setUp(_go.GetComponent<ScreenUIPopupSwapCard>().mSku);
		}
	}

	public override void translate()
	{}
}
