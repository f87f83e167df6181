/*
 * Keeps the shop catalogue built from the shop definitions and routes each purchase either to the
 * platform store or to an in-game currency spend. reloadContent turns definition nodes into TItem
 * entries keyed by SKU, and the SKUs priced in real money are registered with StoreManager when
 * the singleton is first built. Real-money purchases go through StoreManager, and the private
 * StoreListener reports the outcome and copies store prices back into the items. In-game purchases
 * hand a "currency:price" string to the game flow's spend state, which later calls back into
 * __inGameBuyDone. The Blocked flag stops a second real-money purchase from starting while one is
 * in progress.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class ShopManager : IContentManager
{
	/// <summary>
	/// A repeat interval read from a "amount,unit" string such as "2,weeks". An instance counts as
	/// usable only when IsValid is true.
	/// </summary>
	public class TFrequency
	{
		public enum eType
		{
			E_DAY = 0,
			E_WEEK,
			E_MONTH
		}
		
		eType mType;
		int mAmount;
		bool mValid;
		
		private TFrequency() {}
		
		public TFrequency(string _config)
		{
			string[] parsed = _config.Split(',');
			// Any string that does not split into exactly two parts leaves mValid false, so TItem
			// drops the frequency. This includes the empty string used when a definition has no
			// frequency.
			if(parsed.Length == 2)
			{
				mValid = true;
				if(parsed[1] == "days")
				{
					mType = eType.E_DAY;
				}
				else if(parsed[1] == "weeks")
				{
					mType = eType.E_WEEK;
				}
				else if(parsed[1] == "months")
				{
					mType = eType.E_MONTH;
				}
				else
				{
					mValid = false;
					return;
				}
				// The amount is parsed only after the unit is accepted. A non-numeric amount such
				// as "x,days" makes int.Parse throw out of the constructor.
				mAmount = int.Parse(parsed[0]);
			}
		}
		
		public eType Type
		{ get { return mType; } }
		public int Amount
		{ get { return mAmount; } }
		public bool IsValid
		{ get { return mValid; } }
	}
	
	/// <summary>
	/// One shop entry built from a definition node, keyed by SKU. The localized price fields start
	/// empty and are filled in by setLocalizedPrice once the store reports real-money products.
	/// </summary>
	public class TItem
	{
		public enum eType
		{
			E_HC_PACK = 0,
			E_SC_PACK,
			E_LIMITED_OFFER,
			E_SPECIAL_OFFER,
			E_SPECIAL_PACK,
			E_STARTER_PACK,
			E_TICKET_PACK
		}
		
		string mSku;
		float mPrice;			
		bool mEnabled;			
		Currency.eType mCurrencyType;	
		string mRewards;	
		int mGroup;
		string mTIDTitle;
		string mTIDDescription;
		TFrequency mFrequency;		
		eType mType;
		
		/// <summary>
		/// Holds ";"-separated "key:value" pairs, of which the Image property reads only the
		/// "image" key.
		/// </summary>
		string mLayoutConfig;	
		
		string mLocalizedPrice;
		string mCurrencyCode = string.Empty;
		float mLocalizedPriceNoSymbol;
		
		private TItem() {}
		
		public TItem(string _sku, float _price, bool _enabled, Currency.eType _currencyType, string _rewards, int _group, string _tidTitle, string _tidDescription, string _frequency, eType _type, string _layoutConfig)
		{
			mSku = _sku;
			mPrice = _price;
			mEnabled = _enabled;
			mCurrencyType = _currencyType;
			mRewards = _rewards;
			mGroup = _group;
			mTIDTitle = _tidTitle;
			mTIDDescription = _tidDescription;
			mType = _type;
			mLocalizedPrice = string.Empty;
			// An unparseable or missing frequency is stored as null rather than as an invalid
			// object, so callers test Frequency against null.
			mFrequency = new TFrequency(_frequency);
			if(!mFrequency.IsValid)
				mFrequency = null;
			mLayoutConfig = _layoutConfig;
		}
		
		public string Sku
		{ get { return mSku; } }
		public float Price
		{ get { return mPrice; } }
		public bool Enabled
		{ get { return mEnabled; } }
		public Currency.eType CurrencyType
		{ get { return mCurrencyType; } }
		public string Rewards
		{ get { return mRewards; } }
		public int Group
		{ get { return mGroup; } }
		public string TIDTitle
		{ get { return mTIDTitle; } }
		public string TIDDescription
		{ get { return mTIDDescription; } }
		public TFrequency Frequency
		{ get { return mFrequency; } }
		public eType Type
		{ get { return mType; } }
		public string LayoutConfig
		{ get { return mLayoutConfig; } }
		public string Image
		{ 
			get 
			{
				// For example, "color:red;image:gold.png" returns "UI/Assets/Shop Art
				// Resources/gold.png". A field with more than one colon is skipped, and with no
				// image field the result is empty.
				if(LayoutConfig.Length != 0)
				{
					string[] fields = LayoutConfig.Split(';');
					foreach(string field in fields)
					{
						string[] f = field.Split(':');
						if(f.Length == 2 && f[0] == "image")
						{
							return "UI/Assets/Shop Art Resources/" + f[1];
						}
					}
				}
				return string.Empty;
			}
		}
		
		public string LocalizedPrice { get{ return mLocalizedPrice; } set{ mLocalizedPrice = value; } }
		public string CurrencyCode { get{ return mCurrencyCode; } set{ mCurrencyCode = value; } }
		public float LocalizedPriceNoSymbol { get{ return mLocalizedPriceNoSymbol; } set{ mLocalizedPriceNoSymbol = value; } }
		
		/// <summary>
		/// Starts the free-item cooldown that FreebiesManager keeps for this SKU, counted to the
		/// next day boundary, Monday or first of the month according to the unit. Frequency must
		/// not be null, which applyRewards checks before calling.
		/// </summary>
		public void setTimer()
		{
			switch(Frequency.Type)
			{
			case TFrequency.eType.E_DAY:
				FreebiesManager.Instance.setRemainingTimeShop(mSku, TimeUtils.getRemainingTimeForNextNaturalDay(Frequency.Amount));
				break;	
			case TFrequency.eType.E_WEEK:
				FreebiesManager.Instance.setRemainingTimeShop(mSku, TimeUtils.getRemainingTimeForNextMonday(Frequency.Amount));
				break;
			case TFrequency.eType.E_MONTH:
				FreebiesManager.Instance.setRemainingTimeShop(mSku, TimeUtils.getRemainingTimeForNextFirstDayOfNextMonth(Frequency.Amount));
				break;
			}
		}
	}
	
	static ShopManager sInstance;
	Dictionary<string, TItem> mItems;
	StoreListener mStoreListener;
	/// <summary>
	/// Set by inGameBuy and realBuy. Read by the spend callback and by the cancel and fail
	/// handlers, whose callbacks use this SKU to find the item.
	/// </summary>
	string mLastPurchaseSku = string.Empty;
	/// <summary>
	/// Set only by buy for real-money items. The cancel, fail and store-ready callbacks clear it.
	/// </summary>
	bool mBlocked;
	
	private ShopManager()
	{
		// The listener is created before reloadContent, so reloadContent can tell it the store is
		// ready when it already is.
		mStoreListener = new StoreListener();		
		reloadContent();
		// The catalogue must be loaded before Initialise, because only the real-money SKUs loaded
		// here are passed to the store.
		string[] SKUS = RealShopSkus;
		StoreManager.SharedInstance.AddListener(mStoreListener);
		StoreManager.SharedInstance.Initialise(ref SKUS, false);
		
		// The public key is picked from the array for the selected market, indexed by the selected
		// build environment. If there are no settings or the market is neither Google Play nor
		// Amazon, no key is sent.
		CaletySettings settings = Resources.Load("CaletySettings") as CaletySettings;
		if ( settings != null )
		{
			if ( settings.m_iAndroidMarketSelected == CaletyConstants.MARKET_GOOGLE_PLAY )
			{
				StoreManager.SharedInstance.onReceivedPublicKey(settings.m_strAndroidPublicKeysGoogle[settings.m_iBuildEnvironmentSelected]);
			} 
			else if ( settings.m_iAndroidMarketSelected == CaletyConstants.MARKET_AMAZON )
			{
				StoreManager.SharedInstance.onReceivedPublicKey(settings.m_strAndroidPublicKeysAmazon[settings.m_iBuildEnvironmentSelected]);
			}					
		}
	}
	
	/// <summary>
	/// Builds a fresh array each call, containing every catalogue SKU whose currency is E_REAL, in
	/// dictionary enumeration order. It is empty before the catalogue exists.
	/// </summary>
	public string[] RealShopSkus
	{ 
		get 
		{ 
			List<string> l = new List<string>();
			if(mItems != null)
			{
				foreach(KeyValuePair<string, TItem> kp in mItems)
				{
					if(kp.Value.CurrencyType == Currency.eType.E_REAL)
					{
						l.Add(kp.Key);
					}
				}
			}
			
			string[] array = new string[l.Count];
			for(int i = 0; i < l.Count; ++i)
			{
				array[i] = l[i];
			} 
			return array; 
		} 
	}
	public string LastPurchaseSku
	{ get{ return mLastPurchaseSku; } }
	public bool Blocked
	{ get{ return mBlocked; } set{ mBlocked = value; } }
	
	public static ShopManager Instance
	{
		get
		{
			if(sInstance == null)
			{
				// The constructor runs before sInstance is assigned. Any Instance call made during
				// construction therefore sees null.
				sInstance = new ShopManager();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}
	
	public override void reloadContent()
	{
		// Replaces the whole catalogue, so localized prices already set are lost until the
		// store-ready step runs again below.
		mItems = new Dictionary<string, TItem>();
		Dictionary<string, DefinitionNode> defs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SHOP);
		foreach(KeyValuePair<string, DefinitionNode> kp in defs)
		{
			// Definitions missing any required key are skipped silently. The optional keys are
			// rewards, frequency and layoutConfig, which default to empty strings.
			if(kp.Value.Has("enabled") && kp.Value.Has("price") && kp.Value.Has("priceType") && kp.Value.Has("tab") && 
				kp.Value.Has("tidTitle") && kp.Value.Has("tidDescription") && kp.Value.Has("uiType") )
			{
				if(!kp.Value.GetAsBool("enabled", false))
				{
					continue;
				}
				
				// Items with an unknown price currency or an unknown uiType are also skipped, so
				// every stored item has a known type and currency.
				Currency.eType cType = Currency.nameStrToEnum(kp.Value.Get("priceType"));
				if(cType == Currency.eType.E_NONE)
				{
					continue;
				}

				string type = kp.Value.Get("uiType");
				TItem.eType itemType = TItem.eType.E_HC_PACK;

				if(type == "hcPack")
				{
					itemType = TItem.eType.E_HC_PACK;
				}
				else if(type == "specialOffer")
				{
					itemType = TItem.eType.E_SPECIAL_OFFER;
				}
				else if(type == "specialPack")
				{
					itemType = TItem.eType.E_SPECIAL_PACK;
				}				
				else if(type == "starterPack")
				{
					itemType = TItem.eType.E_STARTER_PACK;
				}
				else if(type == "limitedOffer")
				{
					itemType = TItem.eType.E_LIMITED_OFFER;
				}
				else if(type == "ticketPack")
				{
					itemType = TItem.eType.E_TICKET_PACK;
				}			
				else if(type == "scPack")
				{
					itemType = TItem.eType.E_SC_PACK;
				}			
				else
				{
					continue;
				}

				string rewards = string.Empty;
				if(kp.Value.Has("rewards"))
				{
					rewards = kp.Value.Get("rewards");
				}
				string freq = string.Empty;
				if(kp.Value.Has("frequency"))
				{
					freq = kp.Value.Get("frequency");
				}
				string config = string.Empty;
				if(kp.Value.Has("layoutConfig"))
				{
					config = kp.Value.Get("layoutConfig");
				}
				
				// Keys come from a dictionary, so Add never meets a duplicate. The price falls
				// back to 1 and the tab to 0 when the value cannot be read.
				mItems.Add(kp.Key, new TItem(kp.Key, kp.Value.GetAsFloat("price", 1f), kp.Value.GetAsBool("enabled", false), cType, rewards, kp.Value.GetAsInt("tab", 0), kp.Value.Get("tidTitle"), kp.Value.Get("tidDescription"), freq, itemType, config));
			}
		}
		
		// After a reload, store prices are copied back into the new items if the store is already
		// ready.
		if(mStoreListener != null && StoreManager.SharedInstance.IsShopReady())
			mStoreListener.onStoreIsReady();
	}
	
	public List<TItem> getItemsForGroup(int _group)
	{
		List<TItem> items = new List<TItem>();
		if(mItems != null)
		{
			foreach(KeyValuePair<string, TItem> kp in mItems)
			{
				if(kp.Value.Group == _group)
				{
					items.Add(kp.Value);
				}
			}
		}
		return items;
	}	
	
	/// <summary>
	/// Only real-money items accept store prices. Unknown SKUs and in-game-currency SKUs are
	/// ignored.
	/// </summary>
	public void setLocalizedPrice(string _sku, string _localizedPrice, string _currencyCode, float _price)
	{
		if(mItems != null && mItems.ContainsKey(_sku) && mItems[_sku].CurrencyType == Currency.eType.E_REAL)
		{
			mItems[_sku].LocalizedPrice = _localizedPrice;
			mItems[_sku].CurrencyCode = _currencyCode;
			mItems[_sku].LocalizedPriceNoSymbol = _price;
		}
	}
	
	public TItem get(string _sku)
	{
		if(mItems != null && mItems.ContainsKey(_sku))
		{
			return mItems[_sku];
		}
		return null;
	}
	
	/// <summary>
	/// Parses a ";"-separated "name:amount" list and returns the first amount for the given
	/// currency, or 0 when it is absent.
	/// </summary>
	public static float getAmountFromStr(string _currenciesStr, Currency.eType _type)
	{
		// Matching compares against the currency's name string, so "a:5;b:2" with the currency
		// named "b" gives 2. Amounts are parsed with the invariant culture, so "2.5" is read the
		// same in every locale.
		string[] parsed = _currenciesStr.Split(';');
		foreach(string str in parsed)
		{
			string[] nav = str.Split(':');
			if(nav.Length == 2 && Currency.nameEnumToStr(_type) == nav[0])
			{
				return float.Parse(nav[1], System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		return 0.0f;		
	}
	
	/// <summary>
	/// Checks every currency index from 0 up to E_COUNT. An empty string asks for zero of each, so
	/// it fails only if a balance is negative.
	/// </summary>
	public static bool enought(string _currenciesStr)
	{
		for(int i = 0; i < (int)Currency.eType.E_COUNT; ++i)
		{
			if(getAmountFromStr(_currenciesStr, (Currency.eType)i) > PlayerProfile.Instance.getCurrency((Currency.eType)i))
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Unlike getAmountFromStr, amounts here go through int.Parse, so "a:2.5" throws. A name that
	/// matches no currency is ignored.
	/// </summary>
	public static void spend(string _currenciesStr)
	{
		string[] parsed = _currenciesStr.Split(';');
		foreach(string str in parsed)
		{
			string[] nav = str.Split(':');
			if(nav.Length == 2)
			{
				for(int i = 0; i < (int)Currency.eType.E_COUNT; ++i)
				{
					if(nav[0] == Currency.nameEnumToStr((Currency.eType)i))
					{
						PlayerProfile.Instance.decCurrency((Currency.eType)i, int.Parse(nav[1]), true);
					}
				}
			}
		}						
	}
	
	/// <summary>
	/// Matching here uses nameStrToEnum on the entry's name, whereas getAmountFromStr compares
	/// against nameEnumToStr.
	/// </summary>
	public static bool hasHC(string _currenciesStr)
	{
		string[] parsed = _currenciesStr.Split(';');
		foreach(string str in parsed)
		{
			string[] nav = str.Split(':');
			if(nav.Length == 2 && Currency.nameStrToEnum(nav[0]) == Currency.eType.E_HARD)
			{
				return true;
			}
		}
		return false;
	}
	
	public static int getHC(string _currenciesStr)
	{
		string[] parsed = _currenciesStr.Split(';');
		foreach(string str in parsed)
		{
			string[] nav = str.Split(':');
			if(nav.Length == 2 && Currency.nameStrToEnum(nav[0]) == Currency.eType.E_HARD)
			{
				return int.Parse(nav[1]);
			}
		}
		return 0;
	}
	
	public static bool isShopReady()
	{
		return StoreManager.SharedInstance.IsShopReady();
	}

	/// <summary>
	/// Does nothing for real-money or unknown SKUs. The spend state receives the item's price as
	/// "currencyName:price" and calls __inGameBuyDone when it finishes.
	/// </summary>
	public void inGameBuy(string _sku)
	{
		if(mItems != null && mItems.ContainsKey(_sku) && mItems[_sku].CurrencyType != Currency.eType.E_REAL)
		{
			mLastPurchaseSku = _sku;
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, new Action(__inGameBuyDone), 
				Currency.nameEnumToStr(mItems[_sku].CurrencyType) + ":" + mItems[_sku].Price, string.Empty, string.Empty, string.Empty, 
				string.Empty, string.Empty);
		}
	}
	
	private void __inGameBuyDone()
	{
		// Picks the tracking location from the item type and reports the current balance and that
		// balance minus the price.
		switch(mItems[mLastPurchaseSku].Type)
		{
		case TItem.eType.E_HC_PACK:
		case TItem.eType.E_SC_PACK:
				TrackingStatesManager.TrackRuneEcoSpent(mItems[mLastPurchaseSku].CurrencyType, TrackingStatesManager.eWhere.Currencies_Shop, mLastPurchaseSku, (int)PlayerProfile.Instance.getCurrency(mItems[mLastPurchaseSku].CurrencyType), (int)(PlayerProfile.Instance.getCurrency(mItems[mLastPurchaseSku].CurrencyType) - mItems[mLastPurchaseSku].Price));
			break;
		case TItem.eType.E_SPECIAL_OFFER:
				TrackingStatesManager.TrackRuneEcoSpent(mItems[mLastPurchaseSku].CurrencyType, TrackingStatesManager.eWhere.Special, mLastPurchaseSku, (int)PlayerProfile.Instance.getCurrency(mItems[mLastPurchaseSku].CurrencyType), (int)(PlayerProfile.Instance.getCurrency(mItems[mLastPurchaseSku].CurrencyType) - mItems[mLastPurchaseSku].Price));
			break;
		case TItem.eType.E_LIMITED_OFFER:
		case TItem.eType.E_STARTER_PACK:
		case TItem.eType.E_TICKET_PACK:
				TrackingStatesManager.TrackRuneEcoSpent(mItems[mLastPurchaseSku].CurrencyType, TrackingStatesManager.eWhere.Packs, mLastPurchaseSku, (int)PlayerProfile.Instance.getCurrency(mItems[mLastPurchaseSku].CurrencyType), (int)(PlayerProfile.Instance.getCurrency(mItems[mLastPurchaseSku].CurrencyType) - mItems[mLastPurchaseSku].Price));
			break;
		}			
		// The purchase is queued as a game-flow action with the SKU, rather than being rewarded
		// here.
		ManagerGameFlow.getThis().addActionShopPurchase(mLastPurchaseSku);
	}

	public void realBuy(string _sku)
	{
		// Quietly does nothing when the device cannot make payments or the SKU is not a real-money
		// item. The result comes back through StoreListener.
		if(StoreManager.SharedInstance.CanMakePayments() && mItems != null && mItems.ContainsKey(_sku) && 
			mItems[_sku].CurrencyType == Currency.eType.E_REAL)
		{
			mLastPurchaseSku = _sku;
			TrackingStatesManager.TrackIAPFunnel(TrackingStatesManager.eIAPStep.Started, mItems[_sku].CurrencyCode, mItems[_sku].Price, _sku);
			StoreManager.SharedInstance.RequestProduct(_sku);
		}
	}
	
	/// <summary>
	/// Ignored while Blocked is set or for a null item. Blocked is set before the readiness check,
	/// so the not-available dialog path also leaves it set.
	/// </summary>
	public void buy(TItem _item)
	{
		if(!mBlocked && _item != null)
		{
			if(_item.CurrencyType == Currency.eType.E_REAL)
			{
				mBlocked = true;
				if(!isShopReady())
				{
					PopupDialogSystemMessage.OpenDialogSystemMessage(PopupDialogSystemMessage.eType.E_SHOP_NOT_AVAILABLE);
				}
				else
				{
					realBuy(_item.Sku);
				}
			}
			else
			{
				inGameBuy(_item.Sku);
			}
		}
	}
	
	/// <summary>
	/// Grants the rewards defined for the SKU, then restarts its cooldown when FreebiesManager
	/// treats it as a free item and it has a frequency. An empty, null or unknown SKU grants
	/// nothing but still refreshes the shop screen.
	/// </summary>
	public void applyRewards(string _sku)
	{
		if(mItems != null && _sku != string.Empty && _sku != null && mItems.ContainsKey(_sku))
		{
			List<IProcessedReward> rewards = UIRewardsHelper.getRewardsDict(mItems[_sku].Rewards, IUIReward.eVictoryType.E_BOTH, 1, 1);
			UIRewardsHelper.trackRewards(rewards, TrackingStatesManager.eWhere.Currencies_Shop);
			UIRewardsHelper.getRewards(rewards, InboxTray.Letter.eSource.shp, false);
			
			if(FreebiesManager.Instance.isFreeShop(_sku) && mItems[_sku].Frequency != null)
			{
				mItems[_sku].setTimer();
			}
		}
		
		if(ScreenManager.Instance.exists("Shop"))
		{
			GameObject screen = ScreenManager.Instance.enqueue("Shop", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
			if(screen != null)
			{
				ScreenShop scr = screen.GetComponent<ScreenShop>();
				if(scr != null)
				{
					scr.refresh();
				}
			}
		}
	}
	
	public void loadPersistence(JSONNode _limitations)
	{
		if(_limitations != null && mItems != null)
		{
			ArrayList keys = _limitations.AsObject.GetKeys();
			for(int i = 0; i < keys.Count; ++i)
			{
				// Keys are converted with ToString and stripped of quotes before lookup. Entries
				// whose SKU is not in the current catalogue are ignored.
				string sku = keys[i].ToString().Replace("\"", string.Empty);
				if(_limitations[sku]!=null && mItems.ContainsKey(sku))
				{
					// The stored value is multiplied by 0.001, turning milliseconds into seconds,
					// and the current time is subtracted. For example, 1,000,000,000,000 with
					// NowDouble at 999,999,000 leaves 1,000 seconds.
					FreebiesManager.Instance.setRemainingTimeShop(sku, (_limitations[sku].AsDouble*0.001)-TimeUtils.NowDouble());
				}
			}
		}
	}
	
	private class StoreListener : StoreManager.StoreListenerBase
	{
		#region implemented abstract members of StoreListener
		public override void onPurchaseCompleted (string _sku, JSONNode _receiptJSON) 
		{
			Debug.TaggedLog(DebugTags.SHOP, "onPurchaseCompleted: " + _sku + " " + _receiptJSON.ToString());
			 
			string transactionId = string.Empty;
			if(_receiptJSON != null && _receiptJSON["transaction-id"] != null)
			{
				// The quotes that ToString adds to the JSON string are removed. The id stays empty
				// when the receipt has no "transaction-id".
				transactionId = _receiptJSON["transaction-id"].ToString().Replace("\"", string.Empty);
			}
			TItem item = ShopManager.Instance.get(_sku);
			if(item!=null)
			{
				TrackingStatesManager.TrackIAPFunnel(TrackingStatesManager.eIAPStep.Done, item.CurrencyCode, item.Price, _sku);				
			} 
			
			// This handler does not clear Blocked. It only records the purchase and queues the
			// transaction with the game flow.
			PersistenceManager.Instance.HasSuccessfullPurchases = true;

			ManagerGameFlow.getThis().addActionTransaction(_sku, transactionId);
		}

		public override void onPurchaseCancelled (string _sku, string _transactionID) 
		{
			Debug.TaggedLog(DebugTags.SHOP, "onPurchaseCancelled: " + _sku + " " + _transactionID);			
			ShopManager.Instance.Blocked = false;
			
			// The item is looked up by LastPurchaseSku, not by the _sku the store passed in.
			TItem item = ShopManager.Instance.get(ShopManager.Instance.LastPurchaseSku);
			if(item!=null)
			{
				TrackingStatesManager.TrackIAPFunnel(TrackingStatesManager.eIAPStep.Abandoned, item.CurrencyCode, item.Price, ShopManager.Instance.LastPurchaseSku);				
			} 
		}
		
		public override void onPurchaseFailed (string _sku, string _transactionID) 
		{
			Debug.TaggedLog(DebugTags.SHOP, "onPurchaseFailed: " + _sku + " " + _transactionID);
			ShopManager.Instance.Blocked = false;
				
			TItem item = ShopManager.Instance.get(ShopManager.Instance.LastPurchaseSku);
			if(item!=null)
			{
				TrackingStatesManager.TrackIAPFunnel(TrackingStatesManager.eIAPStep.Failure, item.CurrencyCode, item.Price, ShopManager.Instance.LastPurchaseSku);				
			} 			
		}
		
		public override void onStoreIsReady ()
		{
			Debug.TaggedLog(DebugTags.SHOP, "onStoreIsReady");
			// Besides clearing Blocked, copies the store's localized price, currency code and
			// numeric price into every real-money item the store knows. It then refreshes the shop
			// screen if one exists.
			ShopManager.Instance.Blocked = false;
			//for each sku, check for metadata
			string[] skus = ShopManager.Instance.RealShopSkus;
			foreach(string sku in skus)
			{
				StoreManager.StoreProduct storeProduct = StoreManager.SharedInstance.GetStoreProduct(sku);
				if(storeProduct != null)
				{
					ShopManager.Instance.setLocalizedPrice(sku, storeProduct.m_strLocalisedPrice, storeProduct.m_strCurrencyCode, storeProduct.m_fPrice);
				}
			}
			
			if(ScreenManager.Instance.exists("Shop"))
			{
				GameObject screen = ScreenManager.Instance.enqueue("Shop", string.Empty, UIManager.eUILayer.E_NORMAL_UI);
				if(screen != null)
				{
					ScreenShop scr = screen.GetComponent<ScreenShop>();
					if(scr != null)
					{
						scr.refresh();
					}
				}
			}
		}
		#endregion
	}
}
