/*
 * Fills a ScrollBox with one head item per head entry for the genre given at construction. Each
 * item is configured with that entry's model and UI image, and is flagged as selected when it
 * matches AvatarManager's TempHead. Items come from a prefab requested asynchronously; the other
 * overrides are inert stubs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIScrollListFilterTypeAvatarHead : IUIScrollListFilterType 
{
	// PROPERTIES -----------------------------------------------------------
	private AvatarManager.eGenre mGenre;
	private UIScrollListFilterTypeAvatarHead() { }
	/// <summary>
	/// The genre is fixed per instance, so a list for another genre needs a new instance.
	/// </summary>
	public UIScrollListFilterTypeAvatarHead(AvatarManager.eGenre _genre) { mGenre = _genre; }
	
	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		mLoaded = false;
		
		if (_box != null)
		{			
			// countHeadsForGenre is re-evaluated on each pass, and a new LoadAsync request is
			// issued per index, yielding frame by frame until each one completes.
			for (int index = 0; index < AvatarConfigurations.Instance.countHeadsForGenre(mGenre); ++index)
			{
				ResourceRequest request = Resources.LoadAsync("UI/Screens/ScreenAvatarMain Items/ScreenAvatarMainCustomizeItems/ScreenAvatarMainCustomizeItemHead");
				
				while (!request.isDone)
				{
					yield return 0;
				}
				
				if (request.asset != null)
				{
					GameObject itemGO = (GameObject) Instantiate(request.asset);
					// TempHead is compared with a 1-based index as a string: index 0 is selected
					// when it is "1", and index 4 when it is "5".
					itemGO.GetComponent<ScreenAvatarMainCustomizeItemHead>().configure(AvatarConfigurations.Instance.getHeadAt(mGenre, index).Model, AvatarConfigurations.Instance.getHeadAt(mGenre, index).UIImage, AvatarManager.Instance.TempHead == (index + 1).ToString());
					_box.add(itemGO);
				}
			}
		}

		// Set even when _box is null, so the flag marks the end of the coroutine, not a filled
		// box.
		mLoaded = true;
		
		yield return null;
	}

	public override void recreateElement(GameObject _go, ScrollBox _box)
	{
	}
	
	public override void setElementEnabled (string _sku, ScrollBox _box, bool _enabled) 
	{
	}

	public override bool getElementEnabled (string _sku, ScrollBox _box)
	{
		return false;
	}
		
	public override void setElementEnabled (GameObject _go, ScrollBox _box, bool _enabled) 
	{
	}

	public override bool getElementEnabled (GameObject _go, ScrollBox _box)
	{
		return false;
	}

	public override bool existsElement (string _sku, ScrollBox _box)
	{
		return false;
	}

	public override void setElementState (string _sku, ScrollBox _box, EScrollListElementState _state) 
	{
	}

	public override EScrollListElementState getElementState (string _sku, ScrollBox _box) 
	{
		return EScrollListElementState.E_NORMAL;
	}

	public override void setElementState (GameObject _go, ScrollBox _box, EScrollListElementState _state) 
	{
	}

	public override EScrollListElementState getElementState (GameObject _go, ScrollBox _box) 
	{
		return EScrollListElementState.E_NORMAL;
	}

	public override void update()
	{
	}
}
