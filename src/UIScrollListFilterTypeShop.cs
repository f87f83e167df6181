/*
 * Fills a ScrollBox with shop item prefabs for one shop group. It runs as a coroutine that loads
 * each prefab with Resources.LoadAsync and yields once per frame until the load is done. Each
 * enabled item gets a prefab chosen by its type and is configured with the item. Its Sku is
 * reported to TrackingStatesManager and it is added to the box, with a gap prefab in front
 * whenever the box is not empty. The other list overrides return fixed defaults.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIScrollListFilterTypeShop : IUIScrollListFilterType
{
	/// <summary>
	/// Group index handed to ShopManager.getItemsForGroup; it is set only by the public
	/// constructor.
	/// </summary>
	private int mTab;
	
	/// <summary>
	/// Kept private so every instance is built with a tab.
	/// </summary>
	private UIScrollListFilterTypeShop() { }
	public UIScrollListFilterTypeShop(int _tab) { mTab = _tab; }
	
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		mSelected = _selected;
		// mLoaded stays false for the whole fill and turns true only at the end, so a caller
		// polling it sees false until every element is added. A null box or a null item list still
		// ends with true and nothing added.
		mLoaded = false;
		
		if(_box != null)
		{
			List<ShopManager.TItem> __items = ShopManager.Instance.getItemsForGroup(mTab);
			
			if(__items != null)
			{
				foreach(ShopManager.TItem it in __items)
				{
					if(!it.Enabled)
						continue;
					
					// Base folder for all item prefabs; the switch below appends the file name
					// taken from the item type.
					string __path = "UI/Screens/ScreenShop Items/";
					switch(it.Type)
					{
					case ShopManager.TItem.eType.E_HC_PACK:
						__path += "ScreenShopItemHCPack";
						break;
						
					case ShopManager.TItem.eType.E_SC_PACK:
						__path += "ScreenShopItemSCPack";
						break;
						
					case ShopManager.TItem.eType.E_LIMITED_OFFER:
						__path += "ScreenShopItemLimitedOffer";
						break;
						
					case ShopManager.TItem.eType.E_SPECIAL_OFFER:
						__path += "ScreenShopItemSpecialOffer";
						break;
						
					case ShopManager.TItem.eType.E_SPECIAL_PACK:
						__path += "ScreenShopItemSpecialPack";
						break;
						
					case ShopManager.TItem.eType.E_STARTER_PACK:
						break;
						
					case ShopManager.TItem.eType.E_TICKET_PACK:
						__path += "ScreenShopItemTicketPack";
						break;
					}
					
					ResourceRequest __request = null;
					// The gap depends on the box count, not the loop index. With an empty box the
					// first item gets none and each later item is preceded by a gap, so three
					// items give item, gap, item, gap, item. A box that already held elements
					// before fill also gets a gap before its first item.
					if(_box.Count > 0)
					{
						__request = Resources.LoadAsync("UI/Screens/ScreenShop Items/ScreenShopGap");
						
						// Yields one frame per check so the load does not block; loads run one
						// after another, never in parallel.
						while(!__request.isDone) 
							yield return 0;
						
						if(__request.asset != null)
						{
							GameObject __gap = Instantiate(__request.asset) as GameObject;
							_box.add(__gap);
						}
					}
					
					__request = Resources.LoadAsync(__path);
					
					while(!__request.isDone) 
						yield return 0;
					
					if(__request.asset != null)
					{
						GameObject __element = Instantiate(__request.asset) as GameObject;
						
						// A second switch on the same type picks the matching component, which
						// must be on the loaded prefab, and hands it the item to display.
						switch(it.Type)
						{
						case ShopManager.TItem.eType.E_HC_PACK:
							__element.GetComponent<ScreenShopItemHCPack>().configure(it);
							break;
							
						case ShopManager.TItem.eType.E_SC_PACK:
							__element.GetComponent<ScreenShopItemSCPack>().configure(it);
							break;
							
						case ShopManager.TItem.eType.E_LIMITED_OFFER:
							__element.GetComponent<ScreenShopItemLimitedOffer>().configure(it);
							break;
							
						case ShopManager.TItem.eType.E_SPECIAL_OFFER:
							__element.GetComponent<ScreenShopItemSpecialOffer>().configure(it);
							break;
							
						case ShopManager.TItem.eType.E_SPECIAL_PACK:
							__element.GetComponent<ScreenShopItemSpecialPack>().configure(it);
							break;
							
						case ShopManager.TItem.eType.E_STARTER_PACK:
							break;
							
						case ShopManager.TItem.eType.E_TICKET_PACK:
							__element.GetComponent<ScreenShopItemTicketPack>().configure(it);
							break;
						}
						
						// Any element exposing IScreenShopItem, whatever its type, has its Sku
						// recorded as shown in the shop.
						if(__element.GetComponent<IScreenShopItem>() != null)
						{
							TrackingStatesManager.Instance.addSkuShownOnShop(__element.GetComponent<IScreenShopItem>().Sku);
						}
						
						// A failed load with a null asset skips both the element and its tracking,
						// but a gap already added for it stays in the box.
						_box.add(__element);
					}
				}
			}
		}
		
		mLoaded = true;
		
		yield return null;
	}

	/// <summary>
	/// The remaining overrides ignore their arguments: setters are empty, and getters return false
	/// or E_NORMAL whatever the sku or object.
	/// </summary>
	public override void recreateElement (GameObject _go, ScrollBox _box){}
	public override void setElementEnabled(string _sku, ScrollBox _box, bool _enabled){}
	public override bool getElementEnabled(string _sku, ScrollBox _box){ return false; }
	public override void setElementEnabled (GameObject _go, ScrollBox _box, bool _enabled){}
	public override bool getElementEnabled (GameObject _go, ScrollBox _box){ return false; }
	public override void setElementState(string _sku, ScrollBox _box, EScrollListElementState _state){}
	public override EScrollListElementState getElementState(string _sku, ScrollBox _box){ return EScrollListElementState.E_NORMAL; }
	public override void setElementState (GameObject _go, ScrollBox _box, EScrollListElementState _state){}
	public override EScrollListElementState getElementState (GameObject _go, ScrollBox _box){ return EScrollListElementState.E_NORMAL; }
	public override bool existsElement(string _sku, ScrollBox _box){ return false; }
	
	/// <summary>
	/// No per-frame work for this list.
	/// </summary>
	public override void update()
	{
	}
}
