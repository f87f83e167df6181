/*
 * Shows one creature offered in a trade. Awake finds named children and builds a 3D creature view
 * under the "Canvas" child. setUp fills that view, the rank and the name from a trade offer, and
 * unSetUp releases the view so a later setUp can run again. Each frame Update advances any area
 * fade started by setAreaEnabled, and tints the touch area and the base disk from the pointer
 * state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ScreenTradeSystemCreatureHolder : MonoBehaviour 
{
	//--------------------------------------------------------------
	// Attributes
	//--------------------------------------------------------------
	private bool mWithStats;
	private VisualFXManager mAreaFXs;

	private GameObject mGORank;
	private GameObject mGODisk;
	private GameObject mGOCreatureCanvas;

	private string mSku;
	private GameObject mGOName;
	private GameObject mGOWantedCreature1;
	private GameObject mGOWantedCreature2;
	private GameObject mGOWantedCreature3;

	/// <summary>
	/// Both tints share the same alpha. Update applies OFF every frame and switches to ON only
	/// while the pointer is held over the area.
	/// </summary>
	private readonly Color AREA_COLOR_OFF = new Color(0.09f, 0.62f, 0.94f, 0.205f);
	private readonly Color AREA_COLOR_ON = new Color(0.25f, 0.98f, 0.22f, 0.205f);

	//--------------------------------------------------------------
	// Methods
	//--------------------------------------------------------------
	public bool TouchingArea { get { return mGOCreatureCanvas != null ? mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().TouchingArea : false; } }
	
	/// <summary>
	/// True only between a setUp that found the creature and the next unSetUp.
	/// </summary>
	public bool HasCreature { get { return mWithStats; } }

	public string Sku { get { return mSku; } }

	public void setUp(ManagerTrades.TTradeOffer _tradeOffer)
	{
		// This guard makes setUp do nothing once a creature is shown, so call unSetUp first to
		// show another. An sku unknown to CreatureManager leaves everything unchanged and
		// mWithStats false.
		if(!mWithStats)
		{
			CreatureData temp = CreatureManager.Instance.get(_tradeOffer.OfferedCreatureSku);

			if(temp != null)
			{
				mWithStats = true;

				mSku = _tradeOffer.OfferedCreatureSku;

				if(mGOCreatureCanvas != null)
				{
					mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().setUp (temp);
					mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().setCameraLocalPosition (new Vector3(0.0f, 2.1f, -4.19f));
					mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().setCameraLocalEulerAngles (new Vector3(19.84f, 0.0f, 0.0f));
				}

				if(mGORank != null)
				{
					// The rank widget is instantiated only the first time, then found again by the
					// name set below, so repeated setUp calls reuse one instance.
					if(mGORank.transform.Find("Rank") == null)
					{
						GameObject levelObj = (GameObject)Instantiate (Resources.Load ("UI/Prefabs/Screens & Popups/Rank"));
						
						levelObj.transform.SetParent (mGORank.transform, false);
						
						levelObj.name = "Rank";
					}
					
					mGORank.transform.Find ("Rank").GetComponent<Rank>().setUp(1);
				}

				if(mGOName != null && mGOName.GetComponent<Text>() != null)
				{
					mGOName.GetComponent<Text>().text = temp.Name;
				}

				__setWantedCreatures (_tradeOffer);
			}
		}
	}

	public void unSetUp()
	{
		if(mWithStats)
		{
			if(mGOCreatureCanvas != null)
			{
				mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().unSetUp ();
			}

			// Only the 3D view is released. The name text, rank and wanted slots keep their last
			// values until the next setUp overwrites them.
			mWithStats = false;
		}
	}

	private void __setWantedCreatures(ManagerTrades.TTradeOffer _tradeOffer)
	{
		if(_tradeOffer != null && _tradeOffer.WantedCreatureSkus != null)
		{
			// Slot i maps to WantedCreature{i+1}. Each slot that exists is made visible and
			// clickable, whether or not the offer lists a creature for it.
			for(int i = 0; i < 3; i++)
			{
				GameObject GOwantedCreature = null;
				
				switch(i)
				{
					case 0:
					{
						GOwantedCreature = mGOWantedCreature1;
					}break;
					
					case 1:
					{
						GOwantedCreature = mGOWantedCreature2;
					}break;
					
					case 2:
					{
						GOwantedCreature = mGOWantedCreature3;
					}break;
				}
				
				if(GOwantedCreature != null)
				{
					GOwantedCreature.GetComponent<CanvasGroup>().alpha = 1.0f;
					GOwantedCreature.GetComponent<CanvasGroup>().interactable = true;
					GOwantedCreature.GetComponent<CanvasGroup>().blocksRaycasts = true;
					
					if(i < _tradeOffer.WantedCreatureSkus.Length && _tradeOffer.WantedCreatureSkus[i] != null)
					{
						var sku = _tradeOffer.WantedCreatureSkus[i];
						if(sku != string.Empty && sku != null && SpellManager.Instance.existsCreatureSpell (sku))
						{
						}
					}
				}
			}
		}
	}

	private void Awake()
	{	
		// This includes this object itself and only active descendants. With duplicate names the
		// last match in hierarchy order wins, and every "Canvas" child gets its own 3D view
		// instance.
		Transform[] childs = base.gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0; i < childs.Length; i++)
		{
			if(childs[i].name == "Disk")
			{
				mGODisk = childs[i].gameObject;
			}
			else if(childs[i].name == "Rank")
			{
				mGORank = childs[i].gameObject;
			}
			else if(childs[i].name == "Canvas")
			{
				// worldPositionStays is false, so the loaded view keeps the prefab's local layout
				// under its Canvas parent.
				mGOCreatureCanvas = (GameObject)Instantiate(Resources.Load ("UI/Prefabs/Screens & Popups/CreatureCanvas3D"));
				mGOCreatureCanvas.transform.SetParent(childs[i], false);
			}
			else if(childs[i].name == "Name")
			{
				mGOName = childs[i].gameObject;
			}
			else if(childs[i].name == "WantedCreature1")
			{		
				mGOWantedCreature1 = childs[i].gameObject;
			}
			else if(childs[i].name == "WantedCreature2")
			{		
				mGOWantedCreature2 = childs[i].gameObject;
			}
			else if(childs[i].name == "WantedCreature3")
			{		
				mGOWantedCreature3 = childs[i].gameObject;
			}
		}
	}

	private bool isChildOfThis(GameObject _go)
	{
		if(_go != null)
		{
			Transform currentParent = _go.transform;
			while(currentParent != null)
			{
				if(currentParent.gameObject == base.gameObject)
				{
					return true;
				}

				currentParent = currentParent.transform.parent;
			}
		}

		return false;
	}

	private void Update()
	{
		if(mAreaFXs != null)
		{
			mAreaFXs.update ();
		}

		if(mGOCreatureCanvas != null)
		{
			var mousePos = Input.mousePosition;

			// The area is reset to the off tint every frame. The raycast below can only raise it
			// for the current frame, so the area never stays lit after release.
			mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area.GetComponent<RawImage>().color = AREA_COLOR_OFF;

			// While both the view and the disk exist, this block sets the disk texture every
			// frame, so it overrides the texture chosen by setAreaEnabled.
			if(mGODisk != null)
			{
				if(Input.GetMouseButton(0))
				{
					mGODisk.GetComponent<RawImage>().texture = (Texture)Resources.Load ("UI/Assets/UI Art Resources/Creature Base/character-circle-persp-blue");

					var pe = new PointerEventData(EventSystem.current);
					pe.position = mousePos;

					var hits = new List<RaycastResult>();
					EventSystem.current.RaycastAll(pe, hits);

					foreach (var hit in hits)
					{
						if(hit.gameObject == mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area)
						{
							mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area.GetComponent<RawImage>().color = AREA_COLOR_ON;

							mGODisk.GetComponent<RawImage>().texture = (Texture)Resources.Load ("UI/Assets/UI Art Resources/Creature Base/character-circle-persp-green");

							break;
						}
					}
				}
				else
				{
					mGODisk.GetComponent<RawImage>().texture = (Texture)Resources.Load ("UI/Assets/UI Art Resources/Creature Base/character-circle-persp-white");
				}
			}
		}
	}

	public void hideBase()
	{
		// Every active descendant named "Base" is made fully transparent. Its interactable and
		// raycast flags are left as they are.
		Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0; i < childs.Length; i++)
		{
			if(childs[i].name == "Base")
			{
				childs[i].gameObject.GetComponent<CanvasGroup>().alpha = 0.0f;
			}
		}
	}

	public void setAreaEnabled(bool _enabled)
	{
		if(mGOCreatureCanvas != null && mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area != null)
		{
			// Each call replaces any running fade with a new manager. The last addAlpha argument
			// is 1 when enabling and 0 when disabling, and Update drives the effect each frame.
			mAreaFXs = new VisualFXManager ();
			mAreaFXs.addAlpha (mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().Area, 0.5f, 0.0f, IEaseFunction.eType.E_LINEAL, false, false, _enabled ? 1.0f : 0.0f);
		}

		if(mGODisk != null && mGODisk.GetComponent<RawImage>() != null)
		{
			mGODisk.GetComponent<RawImage>().texture = (Texture)Resources.Load ("UI/Assets/UI Art Resources/Creature Base/character-circle-persp-" + (_enabled ? "blue" : "white"));
		}
	}

	public void setCameraLocalEulerAngles(Vector3 _localPosition)
	{
		mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().setCameraLocalEulerAngles(_localPosition);
	}
	
	public void setCameraLocalPosition(Vector3 _localEulerAngles)
	{
		mGOCreatureCanvas.GetComponent<CreatureCanvas3D>().setCameraLocalPosition(_localEulerAngles);
	}
}
