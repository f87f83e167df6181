/*
 * Fills a ScrollBox with exactly two genre choices, male then female, from one asynchronously
 * loaded prefab. The one matching AvatarManager's TempGenre is marked as selected. The other
 * overrides are inert stubs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIScrollListFilterTypeAvatarGenre : IUIScrollListFilterType 
{
	// PROPERTIES -----------------------------------------------------------
	private UIScrollListFilterTypeAvatarGenre() { }
	/// <summary>
	/// _inverse is ignored; the private parameterless constructor forces callers through this one.
	/// </summary>
	public UIScrollListFilterTypeAvatarGenre(bool _inverse) { }
	
	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		// mLoaded is false while the coroutine works and true once it ends, including when _box is
		// null.
		mSelected = _selected;
		mLoaded = false;

		if (_box != null)
		{
			ResourceRequest request = Resources.LoadAsync("UI/Screens/ScreenAvatarMain Items/ScreenAvatarMainCustomizeItems/ScreenAvatarMainCustomizeItemGenre");
			
			// Yields one frame at a time until the asynchronous load completes.
			while (!request.isDone)
			{
				yield return 0;
			}
			
			// If the prefab fails to load, nothing is added and the box stays empty.
			if (request.asset != null)
			{
				GameObject male = (GameObject) Instantiate(request.asset);
				// The second argument is the selected flag. At most one of the two items gets it,
				// and neither does when TempGenre holds some other value.
				male.GetComponent<ScreenAvatarMainCustomizeItemGenre>().configure(AvatarManager.eGenre.E_MALE, AvatarManager.Instance.TempGenre == AvatarManager.eGenre.E_MALE);
				_box.add(male);
				
				GameObject female = (GameObject) Instantiate(request.asset);
				female.GetComponent<ScreenAvatarMainCustomizeItemGenre>().configure(AvatarManager.eGenre.E_FEMALE, AvatarManager.Instance.TempGenre == AvatarManager.eGenre.E_FEMALE);
				_box.add(female);
			}
		}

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
