/*
 * Shows the detail popup for one shop pack and lets the player buy it. configure receives the sku,
 * caches named child objects, and looks the item up through ShopManager. If the item is found,
 * __configureWithDetail fills the pack icon and reward rows. __configButton then prices the two
 * buy buttons and shows the one that matches the item's currency. translate and update only act
 * once mItem is set, so configure has to run first. Buying hands the item to ShopManager, and
 * back, forceClose and buying all end by closing the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PopupShopPurchaseDetail : IPopup
{
	/// <summary>
	/// Child named "PackWithDetail"; the icon and reward rows are only filled when it exists and
	/// the sku resolves to an item.
	/// </summary>
	private GameObject mGOWithDetail;

	private GameObject mGOWithNoDetail;

	private GameObject mGOButtonBuy;

	private GameObject mGOButtonBuyHC;

	/// <summary>
	/// Child named "TitleAnchor"; a hard-currency widget is spawned under it for items priced in
	/// that currency.
	/// </summary>
	private GameObject mGOCurrencyAnchor;

	private string mSku;

	private ShopManager.TItem mItem;

	private GameObject mGOTitle;

	private GameObject mGODescription;

	/// <summary>
	/// One component per child named "Item", filled with rewards in hierarchy order.
	/// </summary>
	private List<PopupShopPurchaseDetailItem> mGODetails;

	/// <summary>
	/// Once true it stays true, because update only asks FreebiesManager again while it is false.
	/// </summary>
	private bool mIsFree;

	public override string NavBar
	{
		get
		{
			return "PopupPointNavigationBar";
		}
	}

	public override INavBar.eItem[] NavBarComponents
	{
		get
		{
			return null;
		}
	}

	public override Action BackCallback
	{
		get
		{
			return new Action(this.__ok);
		}
	}

	public override bool IsFullyLoaded
	{
		get
		{
			return true;
		}
	}

	public override ManagerBack.eBackSecondaryAction BackSecondaryAction
	{
		get
		{
			return ManagerBack.eBackSecondaryAction.E_NONE;
		}
	}

	private void __configureWithDetail()
	{
		this.mGODetails = new List<PopupShopPurchaseDetailItem>();
		// The array includes the container itself as well as its descendants.
		Transform[] children = this.mGOWithDetail.GetComponentsInChildren<Transform>();
		for (int i = 0; i < children.Length; i++)
		{
			Transform child = children[i];
			if (child.name == "PackIcon")
			{
				UIUtils.loadRawImageKeepingHeightAR(child.gameObject, this.mItem.Image);
			}
			else if (child.name == "Title")
			{
				this.mGOTitle = child.gameObject;
			}
			else if (child.name == "Description")
			{
				this.mGODescription = child.gameObject;
			}
			else if (child.name == "Item")
			{
				this.mGODetails.Add(child.gameObject.AddComponent<PopupShopPurchaseDetailItem>());
			}
		}
		// Rewards are paired with rows by index. With 4 rows and 2 rewards, rows 0 and 1 are set
		// up and rows 2 and 3 are hidden. Rewards beyond the row count are not shown.
		int slot = 0;
		List<IProcessedReward> rewardsDict = UIRewardsHelper.getRewardsDict(this.mItem.Rewards, IUIReward.eVictoryType.E_BOTH, 1, 1);
		while (slot < this.mGODetails.Count && slot < rewardsDict.Count)
		{
			this.mGODetails[slot].setUp(rewardsDict[slot]);
			slot++;
		}
		while (slot < this.mGODetails.Count)
		{
			// Each row needs a CanvasGroup; hiding uses alpha only.
			this.mGODetails[slot].GetComponent<CanvasGroup>().alpha = 0f;
			slot++;
		}
		if (this.mItem != null && this.mGOCurrencyAnchor != null && this.mItem.CurrencyType == Currency.eType.E_HARD)
		{
			GameObject hcWidget = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/Prefabs/Currencies/ScrollList/HC"));
			// The world position is kept on reparenting, then the local position, rotation and
			// scale are reset, so the widget sits exactly on the anchor.
			hcWidget.transform.SetParent(this.mGOCurrencyAnchor.transform, true);
			hcWidget.transform.localPosition = Vector3.zero;
			hcWidget.transform.localEulerAngles = Vector3.zero;
			hcWidget.transform.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// Real-money items hide the icon and show the store-localized price once the shop is ready,
	/// otherwise the raw Price. Any other currency loads its texture into the icon and shows Price.
	/// </summary>
	protected void __setPrice(GameObject _goPriceIcon, GameObject _goPriceText)
	{
		if (this.mItem.CurrencyType == Currency.eType.E_REAL)
		{
			if (_goPriceIcon != null && _goPriceIcon.GetComponent<CanvasGroup>() != null)
			{
				_goPriceIcon.GetComponent<CanvasGroup>().alpha = 0f;
			}
			if (_goPriceText != null && _goPriceText.GetComponent<Text>() != null)
			{
				if (this.mItem.CurrencyType == Currency.eType.E_REAL && ShopManager.isShopReady())
				{
					_goPriceText.GetComponent<Text>().text = string.Empty + this.mItem.LocalizedPrice;
				}
				else
				{
					_goPriceText.GetComponent<Text>().text = string.Empty + this.mItem.Price;
				}
			}
		}
		else
		{
			if (_goPriceIcon != null && _goPriceIcon.GetComponent<RawImage>() != null)
			{
				UIUtils.loadRawImageKeepingHeightAR(_goPriceIcon, Currency.getTexture(this.mItem.CurrencyType));
			}
			if (_goPriceText != null && _goPriceText.GetComponent<Text>() != null)
			{
				_goPriceText.GetComponent<Text>().text = string.Empty + this.mItem.Price;
			}
		}
	}

	private void __configButton()
	{
		// Both buttons must exist; otherwise no listener is attached and no price is set.
		if (this.mGOButtonBuy != null && this.mGOButtonBuyHC != null)
		{
			// Only the regular button gets the buy handler here.
			this.mGOButtonBuy.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(this.__buy));
			GameObject goPriceText = null;
			GameObject goPriceIcon = null;
			Transform[] buyChildren = this.mGOButtonBuy.GetComponentsInChildren<Transform>();
			for (int i = 0; i < buyChildren.Length; i++)
			{
				Transform child = buyChildren[i];
				if (child.name == "Icon")
				{
					goPriceIcon = child.gameObject;
				}
				else if (child.name == "Amount")
				{
					goPriceText = child.gameObject;
				}
			}
			this.__setPrice(goPriceIcon, goPriceText);
			// The same icon and text variables are reused for the hard-currency button's children.
			Transform[] buyHCChildren = this.mGOButtonBuyHC.GetComponentsInChildren<Transform>();
			for (int j = 0; j < buyHCChildren.Length; j++)
			{
				Transform child = buyHCChildren[j];
				if (child.name == "Icon")
				{
					goPriceIcon = child.gameObject;
				}
				else if (child.name == "Amount")
				{
					goPriceText = child.gameObject;
				}
			}
			this.__setPrice(goPriceIcon, goPriceText);
			// Only one button is shown. This uses alpha alone, so the hidden one keeps its
			// interactable state.
			if (this.mItem.CurrencyType == Currency.eType.E_HARD)
			{
				this.mGOButtonBuy.GetComponent<CanvasGroup>().alpha = 0f;
				this.mGOButtonBuyHC.GetComponent<CanvasGroup>().alpha = 1f;
			}
			else
			{
				this.mGOButtonBuy.GetComponent<CanvasGroup>().alpha = 1f;
				this.mGOButtonBuyHC.GetComponent<CanvasGroup>().alpha = 0f;
			}
		}
	}

	public override void forceClose()
	{
		this.__ok();
	}

	private void __ok()
	{
		this.close();
	}

	private void __buy()
	{
		// The popup closes right after handing the item over, without waiting for the purchase
		// result.
		ShopManager.Instance.buy(this.mItem);
		this.close();
	}

	public override void configure(string _params = "")
	{
		// The whole parameter string is the sku.
		this.mSku = _params;
		Transform[] children = base.gameObject.GetComponentsInChildren<Transform>();
		for (int i = 0; i < children.Length; i++)
		{
			Transform child = children[i];
			if (child.name == "PackWithDetail")
			{
				this.mGOWithDetail = child.gameObject;
			}
			else if (child.name == "ButtonBuy")
			{
				this.mGOButtonBuy = child.gameObject;
			}
			else if (child.name == "ButtonBuyHC")
			{
				this.mGOButtonBuyHC = child.gameObject;
			}
			else if (child.name == "TitleAnchor")
			{
				this.mGOCurrencyAnchor = child.gameObject;
			}
		}
		// A missing container, or an empty or null sku, leaves mItem null. __configButton still
		// runs afterwards.
		if (this.mGOWithDetail != null && this.mSku != string.Empty && this.mSku != null)
		{
			this.mItem = ShopManager.Instance.get(this.mSku);
			if (this.mItem != null)
			{
				this.__configureWithDetail();
			}
		}
		this.__configButton();
	}

	public override void update()
	{
		if (this.mItem != null && this.mGOButtonBuy != null)
		{
			if (!this.mIsFree)
			{
				this.mIsFree = FreebiesManager.Instance.isFreeShop(this.mItem.Sku);
			}
			// The buy button is only clickable while the item is reported free in the shop.
			this.mGOButtonBuy.GetComponent<Button>().interactable = this.mIsFree;
		}
	}

	public override void translate()
	{
		if (this.mItem != null)
		{
			if (this.mGOTitle != null)
			{
				this.mGOTitle.GetComponent<Text>().text = TranslationsManager.Instance.get(this.mItem.TIDTitle, string.Empty, string.Empty, string.Empty);
			}
			if (this.mGODescription != null)
			{
				this.mGODescription.GetComponent<Text>().text = TranslationsManager.Instance.get(this.mItem.TIDDescription, string.Empty, string.Empty, string.Empty);
			}
		}
	}
}
