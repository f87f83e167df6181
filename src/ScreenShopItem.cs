/*
 * Shop item cells, each bound to one ShopManager.TItem. The abstract base finds its child widgets
 * by name and fills the name, description, price and pack image from the item. It also wires the
 * cell's Button to __doAction, which buys directly when an amount was shown and otherwise opens
 * the purchase detail popup. Subclasses call base.configure first and then add their own parts: a
 * currency or ticket amount, or a countdown that Update polls from FreebiesManager every frame.
 * Name and description are stored as translation keys and resolved in translate, so running
 * translate again refreshes the language.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

///////
public abstract class IScreenShopItem : IScrollBoxItem
{
    // ITEM //////////////////
	protected ShopManager.TItem mItem;

    // GO //////////////////
    GameObject mGOItemName;
	/// <summary>
	/// Translation key rather than display text; __translate resolves it.
	/// </summary>
	string mItemName;

	GameObject mGOAmount;
	/// <summary>
	/// Becomes true only when __setAmount finds an AmountText child. __doAction uses it to choose
	/// between a direct purchase and the detail popup.
	/// </summary>
	bool mAmountSet = false;
	GameObject mGOPriceText;
	GameObject mGOPriceIcon;
    GameObject mGOIcon;
    GameObject mGOPackImage;

	GameObject mGOItemDescription;
    string mItemDescription;

    ////////////////////////////////////////
    // GET/SET
    public string Sku
    {
        // Empty when no item has been configured.
        get { return mItem != null ? mItem.Sku : string.Empty; }
    }

    ////////////////////////////////////////
    /// ACTIONS
    /// 
    /// 
    /// 

    protected void __doAction()
    {
        if (mItem != null)
        {
            // Cells that showed an amount, such as currency packs, buy straight away. Cells
            // without one, such as limited and special offers, open ShopPurchaseDetail keyed by
            // the Sku.
            bool gotoDetails = !mAmountSet;
            if(gotoDetails)
            {
                PopupManager.Instance.enqueue("ShopPurchaseDetail", "ShopPurchaseDetail", mItem.Sku);
            }
            else
            {
                ShopManager.Instance.buy(mItem);                
            }
        }
    }

    // METHODS
    public override void clone(GameObject _go)
    {
    }

    public virtual void configure(ShopManager.TItem _item)
    {
        mItem = _item;
        
        if (gameObject.GetComponent<Button>() != null)
        {
            // The click handler is attached even when _item is null; __doAction then does nothing.
            gameObject.GetComponent<Button>().onClick.AddListener(__doAction);
        }
        
        if (mItem != null)
        {
			// Widgets are looked up only when there is an item. With a null item every widget
			// field stays null, and the setters that null-check do nothing.
			Transform[] children = GetComponentsInChildren<Transform>();
		
			foreach (Transform child in children)
			{
				if (child.name.Equals("ItemName"))
					mGOItemName = child.gameObject;
				else if (child.name.Equals("AmountText"))
					mGOAmount = child.gameObject;
				else if (child.name.Equals("PriceText"))
					mGOPriceText = child.gameObject;
				else if (child.name.Equals("PriceIcon"))
					mGOPriceIcon = child.gameObject;
                else if (child.name.Equals("PackImage"))
                    mGOPackImage = child.gameObject;
                else if (child.name.Equals("Description"))
                    mGOItemDescription = child.gameObject;
                else if (child.name.Equals("Icon"))
                    mGOIcon = child.gameObject;
            }

			// Each setter stores its key and calls the subclass translate. This can run before a
			// subclass has found its own widgets, and those paths null-check.
			__setName(_item.TIDTitle);
            __setDescription(_item.TIDDescription);

            // If shop not Ready means its in database, we use price not localized price
            if (mItem.CurrencyType == Currency.eType.E_REAL && ShopManager.isShopReady())
            {
                __setPrice(mItem.LocalizedPrice, mItem.CurrencyType);
            }
            else
            {
                // Every in-game currency also takes this branch and prints the raw Price number,
                // e.g. 500.
                __setPrice(mItem.Price.ToString(), mItem.CurrencyType);
            }

			// Skipped when Image is empty, so the prefab keeps its current texture.
			if (mItem.Image != string.Empty)
			{
				__setImage(mItem.Image);
			}
		}
	}

	protected void __setName(string _itemName)
	{
		mItemName = _itemName;
		translate();
	}

	protected void __setDescription(string _itemDescription)
	{
		mItemDescription = _itemDescription;
		translate();
	}

	protected void __setAmount(string _amount)
	{
		if (mGOAmount != null)
		{
			mGOAmount.GetComponent<Text>().text = _amount;
			// Set only after the text is written, so cells without an AmountText child keep the
			// popup behaviour on click.
			mAmountSet = true;
		}
	}

    protected void __setPrice(string _price, Currency.eType _currencyType)
	{
		// Hide icon if its real
		if (_currencyType == Currency.eType.E_REAL)
		{
			// Real-money prices show no currency icon. The icon is faded out through its
			// CanvasGroup, and nothing happens when it has no CanvasGroup.
			if (mGOPriceIcon != null && mGOPriceIcon.GetComponent<CanvasGroup>() != null)
				mGOPriceIcon.GetComponent<CanvasGroup>().alpha       = 0.0f;

			if (mGOPriceText != null && mGOPriceText.GetComponent<Text>() != null)
				mGOPriceText.GetComponent<Text>().text	= _price;
		}
		else
		{
			if (mGOPriceIcon != null && mGOPriceIcon.GetComponent<RawImage>() != null)
            {
				// Other currencies show their currency texture, scaled to the icon's height while
				// keeping its aspect ratio.
				UIUtils.loadRawImageKeepingHeightAR(mGOPriceIcon, Currency.getTexture(_currencyType));
            }

			if (mGOPriceText != null && mGOPriceText.GetComponent<Text>() != null)
				mGOPriceText.GetComponent<Text>().text     = _price;
		}
	}

    protected void __setImage(string _image)
    {
        if (mGOPackImage != null && mGOPackImage.GetComponent<RawImage>() != null)
        {
            // Loaded from Resources by path; the cast expects the asset to be a Texture2D.
            mGOPackImage.GetComponent<RawImage>().texture = (Texture2D)Resources.Load(_image);
        }
    }

    protected void __setIcon(string _image)
    {
        if (mGOIcon != null && mGOIcon.GetComponent<RawImage>() != null)
        {
            UIUtils.loadRawImageKeepingHeightAR(mGOIcon, _image);
        }
    }

    protected void __translate()
	{
		// Each label shows its stored key passed through TranslationsManager; a widget that was
		// not found is skipped.
		if (mGOItemName != null)
			mGOItemName.GetComponent<Text>().text = TranslationsManager.Instance.get(mItemName);

		if (mGOItemDescription != null)
			mGOItemDescription.GetComponent<Text>().text = TranslationsManager.Instance.get(mItemDescription);
	}

	public abstract override void translate();
}


///////////
public class ScreenShopItemHCPack : IScreenShopItem
{
    // METHODS
    public override void configure(ShopManager.TItem _item)
    {
        base.configure(_item);

        if (mItem != null)
        {
            // Shows the hard-currency quantity parsed from the reward string. Setting it makes a
            // click buy directly.
            __setAmount(ShopManager.getAmountFromStr(mItem.Rewards, Currency.eType.E_HARD).ToString());
            translate();
        }
    }

    public override void translate()
    {
        __translate();
    }
}

///////////
public class ScreenShopItemLimitedOffer : IScreenShopItem
{
	/// <summary>
	/// Last free state read from FreebiesManager. mIsFirst forces the first Update to apply it even
	/// when it is still false.
	/// </summary>
	bool mIsFree;
    bool mIsFirst = true;
    GameObject mGOTimeLeft;
    GameObject mGOTimeLeftTime;
    GameObject mGOTimeLeftText;
    GameObject mGOTimeLeftIcon;
	/// <summary>
	/// Last countdown text written, so the Text is only touched when the formatted value changes.
	/// </summary>
	string mLastTime = string.Empty;

    // METHODS
    public override void configure(ShopManager.TItem _item)
    {
        base.configure(_item);

		Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();

		foreach (Transform transform in lTransforms)
        {
			// Name matching is case-sensitive: this finds 'Timeleft', while the inner scan below
			// looks for 'TimeLeft', which is a different name.
			if (transform.name.Equals("Timeleft"))
            {
                mGOTimeLeft = transform.gameObject;
            }
        }
    
        if (mGOTimeLeft != null )
		{
			// The scan includes the container itself. A descendant named TimeLeft replaces
			// mGOTimeLeft as the object whose CanvasGroup is faded.
			lTransforms = mGOTimeLeft.GetComponentsInChildren<Transform>();

			foreach (Transform transform in lTransforms)
			{
				if (transform.name.Equals("Title"))
                {
                    mGOTimeLeftText = transform.gameObject;
				}
                else if (transform.name.Equals("Icon"))
				{
                    mGOTimeLeftIcon = transform.gameObject;
                }
                else if (transform.name.Equals("Timer"))
	            {
                    mGOTimeLeftTime = transform.gameObject;
		        }
				else if (transform.name.Equals("TimeLeft"))
				{
                    mGOTimeLeft = transform.gameObject;
				}
			}
        }
        
		if (mItem != null )
        {
			translate();
		}
	}

    public override void translate()
    {
        if (mGOTimeLeftText != null)
        {
			if (mIsFree)
            {
				// mIsFree changes only in Update, so a translate that runs before the first frame
				// shows the TID_TIME_LEFT label.
				mGOTimeLeftText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_TAKE");
			}
			else
			{
				mGOTimeLeftText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_TIME_LEFT");
            }
        }
        
		// Unlike ScreenShopItemSpecialPack, this cell also retranslates every Translator component
		// beneath it.
		Translator[] lTranslators = gameObject.GetComponentsInChildren<Translator>();
        foreach (Translator translator in lTranslators)
        {
            translator.translate();
        }
        
		__translate();
	}
   
    void Update()
    {
        // Polled every frame. A change in free state is applied once per transition, and also on
        // the first frame.
        bool lIsFree = FreebiesManager.Instance.isFreeShop(mItem.Sku);

		if (mIsFree != lIsFree || mIsFirst)
        {
			mIsFirst = false;

			mIsFree = lIsFree;

            // Visibility changes only when the item and all four countdown widgets exist; the free
            // flag is recorded either way.
            if (mItem != null && mGOTimeLeftText != null && mGOTimeLeftIcon != null && mGOTimeLeftTime != null && mGOTimeLeft != null)
            {
				if (mIsFree)
                {
                    // Show Free
                    mGOTimeLeft.GetComponent<CanvasGroup>().alpha       = 0.0f;   //Hide TIME LEFT
                }
                else
                {
                    mGOTimeLeft.GetComponent<CanvasGroup>().alpha       = 1.0f;   //Show TIME LEFT
                }
                
				translate();
            }
        }

        // Counting...
		if (!mIsFree && mGOTimeLeftTime != null)
		{
			// While the offer is not free, the remaining seconds are formatted every frame, and
			// the label is written only when the string differs from mLastTime.
			long lSecondsleft = FreebiesManager.Instance.getRemainingTimeShop(mItem.Sku);
			
			string lTimeArray = TimeUtils.GetDHMS(lSecondsleft);
			
			if (lTimeArray != mLastTime)
			{
				mLastTime = lTimeArray;
				mGOTimeLeftTime.GetComponent<Text>().text = lTimeArray;
				mLastTime = lTimeArray;
			}
        }
    }
}

///////////
public class ScreenShopItemSCPack : IScreenShopItem
{
    // METHODS
    public override void configure(ShopManager.TItem _item)
    {
        base.configure(_item);

        if (mItem != null)
        {
            // Same as the hard-currency pack, but reads the soft-currency amount.
            __setAmount(ShopManager.getAmountFromStr(mItem.Rewards, Currency.eType.E_SOFT).ToString());
            translate();
        }
    }

    public override void translate()
    {
        __translate();
    }
}

///////////
public class ScreenShopItemSpecialOffer : IScreenShopItem
{
    // METHODS
    public override void configure(ShopManager.TItem _item)
    {
        base.configure(_item);

        if (mItem != null)
        {
            // No amount is ever set, so a click always opens the purchase detail popup.
            translate();
        }
    }

    public override void translate()
    {
		__translate();
	}

    void Update()
    {
    }
}

///////////
public class ScreenShopItemSpecialPack : IScreenShopItem
{
	bool mIsFree;
    bool mIsFirst = true;
    GameObject mGOTimeLeft;
    GameObject mGOTimeLeftTime;
    GameObject mGOTimeLeftText;
    GameObject mGOTimeLeftIcon;
	string mLastTime = string.Empty;

    // METHODS
    public override void configure(ShopManager.TItem _item)
    {
        base.configure(_item);

		Transform[] lTransforms = gameObject.GetComponentsInChildren<Transform>();

		foreach (Transform transform in lTransforms)
        {
			// Same two-step lookup as ScreenShopItemLimitedOffer: 'Timeleft' first, then its
			// children, where 'TimeLeft' can replace it.
			if (transform.name.Equals("Timeleft"))
            {
                mGOTimeLeft = transform.gameObject;
            }
        }
    
        if (mGOTimeLeft != null )
		{
			lTransforms = mGOTimeLeft.GetComponentsInChildren<Transform>();

			foreach (Transform transform in lTransforms)
			{
				if (transform.name.Equals("Title"))
                {
                    mGOTimeLeftText = transform.gameObject;
				}
                else if (transform.name.Equals("Icon"))
				{
                    mGOTimeLeftIcon = transform.gameObject;
                }
                else if (transform.name.Equals("Timer"))
	            {
                    mGOTimeLeftTime = transform.gameObject;
		        }
				else if (transform.name.Equals("TimeLeft"))
				{
                    mGOTimeLeft = transform.gameObject;
				}
			}
        }
        
		if (mItem != null )
        {
			translate();
		}
	}

    public override void translate()
    {
        if (mGOTimeLeftText != null)
        {
			if (mIsFree)
            {
				mGOTimeLeftText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_TAKE");
			}
			else
			{
				mGOTimeLeftText.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_TIME_LEFT");
            }
        }
        
		__translate();
	}
    
    void Update()
    {
        // Same free-state and countdown handling as ScreenShopItemLimitedOffer, without the
        // Translator pass in translate.
        bool lIsFree = FreebiesManager.Instance.isFreeShop(mItem.Sku);
        
        if (mIsFree != lIsFree || mIsFirst)
        {
			mIsFirst = false;
            mIsFree = lIsFree;

            if (mItem != null && mGOTimeLeftText != null && mGOTimeLeftIcon != null && mGOTimeLeftTime != null && mGOTimeLeft != null)
            {
                if (mIsFree)
                {
                    // Show Free
                    mGOTimeLeft.GetComponent<CanvasGroup>().alpha       = 0.0f;   //Hide TIME LEFT
                }
                else
                {
                    mGOTimeLeft.GetComponent<CanvasGroup>().alpha       = 1.0f;   //Show TIME LEFT
                }
                
                translate();
            }
        }

        // Counting...
		if (!mIsFree && mGOTimeLeftTime != null)
		{
			long lSecondsleft = FreebiesManager.Instance.getRemainingTimeShop(mItem.Sku);
			
			string lTimeArray = TimeUtils.GetDHMS(lSecondsleft);
			
			if (lTimeArray != mLastTime)
			{
				mLastTime = lTimeArray;
				mGOTimeLeftTime.GetComponent<Text>().text = lTimeArray;
				mLastTime = lTimeArray;
			}
        }
    }
}

///////////
public class ScreenShopItemTicketPack : IScreenShopItem
{
    // METHODS
    public override void configure(ShopManager.TItem _item)
    {
        base.configure(_item);

        if (mItem != null)
        {
            // Only the first parsed reward decides what the cell shows.
            List <IProcessedReward> lRewardDict = UIRewardsHelper.getRewardsDict(mItem.Rewards, IUIReward.eVictoryType.E_BOTH, 1);

            if (lRewardDict[0] != null)
            {
                if (lRewardDict[0].Type == IUIReward.eRewardType.E_INSTANT_TICKET)
                {
                    // Instant tickets: the amount is the ticket count parsed from the reward
                    // string.
                    __setAmount(ShopManager.getAmountFromStr(mItem.Rewards, Currency.eType.E_TICKETS).ToString());
                }
                else if (lRewardDict[0].Type == IUIReward.eRewardType.E_ENERGY_MAX)
                {
                    // Max energy: the amount is the avatar's MaxRefillEnergy cast to int, and the
                    // icon becomes the energy texture. Any other first reward sets no amount, so a
                    // click opens the detail popup.
                    __setAmount(((int)((int)AvatarManager.Instance.MaxRefillEnergy)).ToString());      // Max Refill
                    __setIcon(Currency.getTexture(Currency.eType.E_ENERGY));
                }
            }

            translate();
        }
    }

    public override void translate()
    {
        __translate();
    }
}
