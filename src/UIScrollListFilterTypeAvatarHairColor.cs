/*
 * Fills a ScrollBox with one hair-colour swatch per index, each built synchronously from one
 * prefab at three quarters scale. A swatch is flagged as selected when it matches AvatarManager's
 * TempHairColor. The other overrides are inert stubs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIScrollListFilterTypeAvatarHairColor : IUIScrollListFilterType 
{
	// PROPERTIES -----------------------------------------------------------
	private UIScrollListFilterTypeAvatarHairColor() { }
	/// <summary>
	/// _inverse is ignored; the private parameterless constructor forces callers through this one.
	/// </summary>
	public UIScrollListFilterTypeAvatarHairColor(bool _inverse) { }
	
	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		mLoaded = false;
		
		if (_box != null)
		{			
			// The count comes from CountSkinColors, so getUIHairColorAt and getHairColorAt must
			// accept every index below it.
			for (int index = 0; index < AvatarConfigurations.Instance.CountSkinColors; ++index)
			{
				GameObject resource = Resources.Load<GameObject>("UI/Screens/ScreenAvatarMain Items/ScreenAvatarMainCustomizeItems/ScreenAvatarMainCustomizeItemHairColor");
				
				if (resource != null)
				{
					GameObject itemGO = GameObject.Instantiate<GameObject>(resource);
					// The selected flag compares both colours through Colors.ToHexString, so the
					// match is decided on the hex text rather than on Color equality.
					itemGO.GetComponent<ScreenAvatarMainCustomizeItemHairColor>().configure(AvatarConfigurations.Instance.getUIHairColorAt(index), Colors.ToHexString(AvatarConfigurations.Instance.getHairColorAt(index)) == Colors.ToHexString(AvatarManager.Instance.TempHairColor)); 
					itemGO.transform.localScale = Vector3.one * 0.75f;
					_box.add(itemGO);
				}
			}
		}

		// mLoaded goes true after the single pass, including when _box is null; every item is
		// built before the one yield.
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
