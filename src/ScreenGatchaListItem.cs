/*
 * Drives one gacha list row: for a reward kind and size it reads owned count, timer, buyability
 * and price from GatchaManager, picks one display state, and shows or hides the price, amount,
 * lock and timer panels. configure must run first, because it finds and caches the named child
 * objects that every later step uses; recreate only re-runs the state choice against those cached
 * children. Each status setter ends by calling Update and then translate, so the countdown and the
 * labels are filled in at once. When the countdown reaches zero, Update sets mIsFree, and
 * translate turns that into the translated free label.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class ScreenGatchaListItem : IScrollBoxItem
{
	//
	// Public types
	//

	public enum eType
	{
		/// <summary>
		/// Selects which family of GatchaManager getters (chest, stone or stone part) is used for
		/// count, timer, price, texture and name.
		/// </summary>
		E_CHEST,
		E_STONE,
		E_STONE_PART
	}

	//
	// Private types
	//

	private enum eStatus
	{
		/// <summary>
		/// Listed in the order __configure tests them: an owned count wins over a timer, a timer
		/// over buyability, and locked is the fallback.
		/// </summary>
		E_COLLECTED,
		E_TIMED,
		E_BUYABLE,

		E_DISABLED
	}

	//
	// Fields
	//

	eType mType = eType.E_CHEST;

	GatchaManager.eRewardSize mSize;

	eStatus mStatus;

	/// <summary>
	/// Reset to false on every __configure; only Update sets it to true, once a timed item's
	/// countdown reaches zero.
	/// </summary>
	bool mIsFree = false;

	// Artwork
	List<GameObject> mGOOrnamentsWhenActive = null;
	/// <summary>
	/// Filled by configure from child names and null until then; the status setters draw nothing
	/// unless price, amount and timer were all found.
	/// </summary>
	GameObject mGOObjectPrice = null;
	GameObject mGOObjectAmount = null;
	GameObject mGOLockedIcon = null;
	/// <summary>
	/// Not set by configure; __setStatusTimed points it at the child named "Price" under the timer
	/// panel, and it stays set after the status changes.
	/// </summary>
	GameObject mGOTime = null;
	GameObject mGOThumb = null;
	GameObject mGOTimer = null;
	GameObject mGOItemName = null;

	//
	// Properties
	//

	public bool ItemEnabled
	{
		// Affects only the FXRays ornaments collected by configure; entries without a CanvasGroup
		// are skipped.
		set
		{
			if (mGOOrnamentsWhenActive != null)
			{
				foreach (GameObject go in mGOOrnamentsWhenActive)
				{
					if (go != null && go.GetComponent<CanvasGroup>() != null)
					{
						go.GetComponent<CanvasGroup>().alpha = (value ? 1.0f : 0.0f);
						go.GetComponent<CanvasGroup>().blocksRaycasts = value;
						go.GetComponent<CanvasGroup>().interactable = value;
					}
				}
			}
		}
	}

	public eType Type
	{ 
		get { return mType; }
	}
	
	public GatchaManager.eRewardSize Size
	{ 
		get { return mSize; }
	}

	public bool IsFree
	{
		get { return mIsFree; }
	}

	public bool IsTimed
	{
		get
		{
			return mStatus == eStatus.E_TIMED;
		}
	}

	/// <summary>
	/// Same lookup as the countdown in Update, with negatives clamped, so a manager value of -5
	/// reads as 0.
	/// </summary>
	public long Time
	{
		get { 
			long time = 0;

			switch (mType)
			{
			case eType.E_CHEST:
				time = GatchaManager.Instance.getChestTime(mSize);
				break;

			case eType.E_STONE:
				time = GatchaManager.Instance.getStoneTime(mSize);
				break;

			case eType.E_STONE_PART:
				time = GatchaManager.Instance.getStonePartTime(mSize);
				break;
			}

			if (time < 0)
			{
				time = 0;
			}

			return time;
		}
	}

	//
	// Private methods
	//

	void __enableGO(GameObject _go, bool _enabled)
	{
		// Hides through the CanvasGroup rather than deactivating, so the object stays active but
		// becomes invisible and ignores input; a null object or one without a CanvasGroup is left
		// untouched.
		if (_go != null &&
		    _go.GetComponent<CanvasGroup>() != null)
		{
			_go.GetComponent<CanvasGroup>().alpha = (_enabled ? 1.0f : 0.0f);
			_go.GetComponent<CanvasGroup>().interactable = _enabled;
			_go.GetComponent<CanvasGroup>().blocksRaycasts = _enabled;
		}
	}

	void __setStatusCollected(int _amount)
	{
		mStatus = eStatus.E_COLLECTED;

		// The lock icon is not part of this check because __enableGO tolerates null; if any of the
		// three panels is missing, only mStatus changes.
		if (mGOObjectPrice != null &&
		    mGOObjectAmount != null &&
		    mGOTimer != null)
		{
			__enableGO(mGOObjectPrice, false);
			__enableGO(mGOObjectAmount, true);
			__enableGO(mGOLockedIcon, false);
			__enableGO(mGOTimer, false);

			// GetComponentsInChildren includes the panel itself; the break keeps only the first
			// "Amount" text found.
			Transform[] trans = mGOObjectAmount.GetComponentsInChildren<Transform>();

			foreach(Transform t in trans)
			{
				if (t.name == "Amount")
				{
					t.GetComponent<Text>().text = _amount.ToString();
					break;
				}
			}
		}

		Update();
		translate();
	}

	/// <summary>
	/// Stone-part variant: besides the owned amount it also shows the price, with the stone-part
	/// texture as the price icon instead of a currency icon.
	/// </summary>
	void __setStatusCollected(int _amount, int _price, GatchaManager.eRewardSize _size)
	{
		mStatus = eStatus.E_COLLECTED;
		
		if (mGOObjectPrice != null &&
		    mGOObjectAmount != null &&
		    mGOTimer != null)
		{
			__enableGO(mGOObjectPrice, true);
			__enableGO(mGOObjectAmount, true);
			__enableGO(mGOLockedIcon, false);
			__enableGO(mGOTimer, false);

			Transform[] trans = mGOObjectPrice.GetComponentsInChildren<Transform>();
			
			foreach(Transform t in trans)
			{
				// No break here, so every child named "Price" or "RawImage" is updated.
				if (t.name == "Price")
				{
					t.GetComponent<Text>().text = _price.ToString();
				}
				else if (t.name == "RawImage")
				{
					t.GetComponent<CanvasGroup>().alpha = 1.0f;
					UIUtils.loadRawImageKeepingHeightAR(t.gameObject, GatchaManager.getGatchaStonePartTextureForSize(_size));
				}
			}
			
			trans = mGOObjectAmount.GetComponentsInChildren<Transform>();
			
			foreach(Transform t in trans)
			{
				if (t.name == "Amount")
				{
					t.GetComponent<Text>().text = _amount.ToString();
					break;
				}
			}
		}
		
		Update();
		translate();
	}

	void __setStatusTimed()
	{
		mStatus = eStatus.E_TIMED;
		
		if (mGOObjectPrice != null &&
		    mGOObjectAmount != null &&
		    mGOTimer != null)
		{
			__enableGO(mGOObjectPrice, false);
			__enableGO(mGOObjectAmount, false);
			__enableGO(mGOLockedIcon, false);
			__enableGO(mGOTimer, true);

			Transform[] trans = mGOTimer.GetComponentsInChildren<Transform>();
			
			foreach(Transform t in trans)
			{
				if (t.name == "Price")
				{
					// Reuses the "Price" text inside the timer panel as the countdown label that
					// Update and translate write to.
					mGOTime = t.gameObject;
					break;
				}
			}
		}
		
		Update();
		translate();
	}

	void __setStatusBuyable(int _price, Currency.eType _currency)
	{
		mStatus = eStatus.E_BUYABLE;
		
		if (mGOObjectPrice != null &&
		    mGOObjectAmount != null &&
		    mGOTimer != null)
		{
			__enableGO(mGOObjectPrice, true);
			__enableGO(mGOObjectAmount, false);
			__enableGO(mGOLockedIcon, false);
			__enableGO(mGOTimer, false);

			Transform[] trans = mGOObjectPrice.GetComponentsInChildren<Transform>();
			
			foreach(Transform t in trans)
			{
				if (t.name == "Price")
				{
					t.GetComponent<Text>().text = _price.ToString();
				}				
				else if (t.name == "RawImage")
				{
					t.GetComponent<CanvasGroup>().alpha = 1.0f;
					UIUtils.loadRawImageKeepingHeightAR(t.gameObject, Currency.getTexture(_currency));
				}
			}
		}
		
		Update();
		translate();
	}

	void __setStatusBuyable(int _price, GatchaManager.eRewardSize _size, int _amount)
	{
		mStatus = eStatus.E_BUYABLE;
		
		if (mGOObjectPrice != null &&
		    mGOObjectAmount != null &&
		    mGOTimer != null)
		{
			__enableGO(mGOObjectPrice, true);
			__enableGO(mGOObjectAmount, true);
			__enableGO(mGOLockedIcon, false);
			__enableGO(mGOTimer, false);
			
			Transform[] trans = mGOObjectPrice.GetComponentsInChildren<Transform>();
			
			foreach(Transform t in trans)
			{
				if (t.name == "Price")
				{
					t.GetComponent<Text>().text = _price.ToString();
				}
				else if (t.name == "RawImage")
				{
					t.GetComponent<CanvasGroup>().alpha = 1.0f;
					UIUtils.loadRawImageKeepingHeightAR(t.gameObject, GatchaManager.getGatchaStonePartTextureForSize(_size));
				}
			}

			trans = mGOObjectAmount.GetComponentsInChildren<Transform>();
			
			foreach(Transform t in trans)
			{
				if (t.name == "Amount")
				{
					t.GetComponent<Text>().text = _amount.ToString();
					break;
				}
			}
		}
		
		Update();
		translate();
	}

	void __setStatusLocked()
	{
		mStatus = eStatus.E_DISABLED;
		
		if (mGOObjectPrice != null &&
		    mGOObjectAmount != null &&
		    mGOTimer != null)
		{
			__enableGO(mGOObjectPrice, false);
			__enableGO(mGOObjectAmount, true);
			__enableGO(mGOLockedIcon, true);
			__enableGO(mGOTimer, false);

			Transform[] trans = mGOObjectAmount.GetComponentsInChildren<Transform>();
			
			foreach(Transform t in trans)
			{
				if (t.name == "Amount")
				{
					// Locked items show a literal zero, whatever the manager would report.
					t.GetComponent<Text>().text = "0";
					break;
				}
			}
		}
		
		Update();
		translate();
	}
	
	void __configure()
	{
		// Get values
		int amount = 0;
		bool timed = false;
		bool buyable = false;
		// Price stays 0 and currency stays E_HARD unless the getter overwrites them; stone parts
		// only fill price, and their branches never read currency.
		int price = 0;
		Currency.eType currency = Currency.eType.E_HARD;
		string textureName = string.Empty;

		switch (mType)
		{
		case eType.E_CHEST:
			amount = GatchaManager.Instance.getNumOfObtainedChests(mSize);
			timed = GatchaManager.Instance.isChestTimed(mSize);
			buyable = GatchaManager.Instance.isChestBuyable(mSize);
			GatchaManager.Instance.getChestPrice(mSize, ref price, ref currency);

			// The texture name is looked up only when a thumbnail exists; otherwise it stays empty
			// and the icon load below is skipped.
			if (mGOThumb != null)
			{
				textureName = GatchaManager.getGatchaChestTextureForSize(mSize);
			}
			break;

		case eType.E_STONE:
			amount = GatchaManager.Instance.getNumOfObtainedStones(mSize);
			timed = GatchaManager.Instance.isStoneTimed(mSize);
			buyable = GatchaManager.Instance.isStoneBuyable(mSize);
			GatchaManager.Instance.getStonePrice(mSize, ref price, ref currency);

			if (mGOThumb != null)
			{
				textureName = GatchaManager.getGatchaStoneTextureForSize(mSize);
			}
			break;

		case eType.E_STONE_PART:
			amount = GatchaManager.Instance.getNumOfObtainedStoneParts(mSize);
			timed = GatchaManager.Instance.isStonePartTimed(mSize);
			buyable = GatchaManager.Instance.isStonePartBuyable(mSize);
			price = GatchaManager.Instance.getStonePartPrice(mSize);
                                              
			if (mGOThumb != null)
			{
				textureName = GatchaManager.getGatchaStonePartTextureForSize(mSize);
			}
			break;
		}

		// Common Icon
		if (textureName != string.Empty &&
		    mGOThumb != null)
		{
			UIUtils.loadRawImageKeepingHeightAR(mGOThumb.gameObject, textureName);
		}

		// Operate
		mIsFree = false;
		// Example: amount 2 with timed true shows collected; amount 0, timed false, buyable true
		// shows buyable; all false shows locked.
		if (amount != 0)
		{
			// Collectable //
			if (mType != eType.E_STONE_PART)
			{
				__setStatusCollected(amount);
			}
			else
			{
				__setStatusCollected(amount, price, mSize);
			}
		}
		else if (timed)
		{
			// Timed //
			__setStatusTimed();
		}
		else if (buyable)
		{
			// Buyable //
			if (mType != eType.E_STONE_PART)
			{
				__setStatusBuyable(price, currency);	
			}
			else
			{
				// This branch is reached only when amount is 0, so the amount panel always shows 0
				// here.
				__setStatusBuyable(price, mSize, amount);

			}
		}
		else
		{
			// locked //
			__setStatusLocked();
		}
	}

	//
	// Public methods
	//

	public void recreate()
	{
		__configure();
	}

	public void configure(eType _type, GatchaManager.eRewardSize _size)
	{
		mType = _type;
		mSize = _size;

		// Load artwork
		mGOOrnamentsWhenActive = new List<GameObject>();

		// Children are matched by exact name; for the single fields, a later duplicate name
		// overwrites an earlier one, while every FXRays and FXRays2 is collected.
		Transform[] trans = gameObject.GetComponentsInChildren<Transform>();

		foreach(Transform t in trans)
		{
			if (t.name == "FXRays" ||
			    t.name == "FXRays2")
			{
				mGOOrnamentsWhenActive.Add(t.gameObject);
			}
			else if (t.name == "ObjectPrice")
			{
				mGOObjectPrice = t.gameObject;
			}
			else if (t.name == "ObjectAmount")
			{
				mGOObjectAmount = t.gameObject;
			}
			else if (t.name == "LockedIcon")
			{
				mGOLockedIcon = t.gameObject;
			}
			else if (t.name == "ItemThumbImage")
			{
				mGOThumb = t.gameObject;
			}
			else if (t.name == "Timer")
			{
				mGOTimer = t.gameObject;
			}
			else if (t.name == "ItemName")
			{
				mGOItemName = t.gameObject;
			}
		}

		// Must follow the lookup above, since the status setters work on the cached objects.
		__configure();

		if (mGOOrnamentsWhenActive != null)
		{
			foreach (GameObject go in mGOOrnamentsWhenActive)
			{
				// Each ornament gets the "AnimsGatcha" UI trigger after the state is set.
				UIUtils.uiTrigger("AnimsGatcha", go);
			}
		}
	}

	void Update()
	{
		// Only the timed status has anything to refresh; other statuses keep the text their setter
		// wrote.
		switch (mStatus)
		{
		case eStatus.E_TIMED:
			if (mGOTime != null &&
			    mGOTime.GetComponent<Text>())
			{
				long timeLeft = 0;

				switch (mType)
				{
				case eType.E_CHEST:
					timeLeft = GatchaManager.Instance.getChestTime(mSize);
					break;
					
				case eType.E_STONE:
					timeLeft = GatchaManager.Instance.getStoneTime(mSize);
					break;

				case eType.E_STONE_PART:
					timeLeft = GatchaManager.Instance.getStonePartTime(mSize);
					break;
				}
				
				if (timeLeft < 0)
				{
					timeLeft = 0;
				}

				// Once the countdown reaches zero, the flag is set until the item is configured
				// again. The text is left as is here so translate() can show the "free" label.
				if (timeLeft == 0)
				{
					mIsFree = true;
				}

				// A zero countdown leaves the last written text in place, so translate can replace
				// it instead of showing a zero time.
				if (timeLeft != 0)
				{
					mGOTime.GetComponent<Text>().text = TimeUtils.GetHMS(timeLeft);
				}
			}

			break;
		}
	}

	public override void clone(GameObject _go)
	{
	}

	public override void translate()
	{
		// Overwrites the countdown only when timed and free; otherwise the text from Update stays.
		if (mGOTime != null &&
		    mGOTime.GetComponent<Text>())
		{
			switch (mStatus)
			{
			case eStatus.E_TIMED:
				if (mIsFree)
				{
					mGOTime.GetComponent<Text>().text = TranslationsManager.Instance.get("TID_FREE");
				}
				break;
			}
		}

		if (mGOItemName != null)
		{
			// The item name key is chosen by kind and size and then translated; this assumes the
			// ItemName child has a Text component.
			switch (mType)
			{
			case eType.E_CHEST:
				mGOItemName.GetComponent<Text>().text = TranslationsManager.Instance.get(GatchaManager.getGatchaChestTIDForSize(mSize));
				break;

			case eType.E_STONE:
				mGOItemName.GetComponent<Text>().text = TranslationsManager.Instance.get(GatchaManager.getGatchaStoneTIDForSize(mSize));
				break;
				
			case eType.E_STONE_PART:
				mGOItemName.GetComponent<Text>().text = TranslationsManager.Instance.get(GatchaManager.getGatchaStonePartTIDForSize(mSize));
				break;
			}
		}
	}
}
