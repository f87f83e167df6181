using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// Timers of the free offers: the free chest, the free soul stone, the daily lottery and the free
/// shop packs. Each timer stores the moment its offer becomes free again; an offer never timed is
/// free.
/// </summary>
public class FreebiesManager
{
	public enum eType
	{
		E_GATCHA_CHEST,
		E_GATCHA_STONE,
		E_LOTTERY
	}

	private static FreebiesManager sInstance;

	private Dictionary<eType, double> mFreeAt = new Dictionary<eType, double>();
	private Dictionary<string, double> mShopFreeAt = new Dictionary<string, double>();

	private FreebiesManager() {}

	public static FreebiesManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new FreebiesManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Reads the universe "freebies" node: milliseconds left for "gatchaItem" (chest),
	/// "gatchaCreature" (stone) and "lottery". Keys left out keep their timer.
	/// </summary>
	public void loadPersistence(JSONNode _data)
	{
		if (_data["gatchaItem"] != null)		setRemainingTime(eType.E_GATCHA_CHEST, _data["gatchaItem"].AsDouble * 0.001);
		if (_data["gatchaCreature"] != null)	setRemainingTime(eType.E_GATCHA_STONE, _data["gatchaCreature"].AsDouble * 0.001);
		if (_data["lottery"] != null)			setRemainingTime(eType.E_LOTTERY, _data["lottery"].AsDouble * 0.001);
	}

	public bool isFree(eType _type)
	{
		return getRemainingTime(_type) <= 0;
	}

	/// <summary>
	/// Whole seconds left, rounded up, and never below 0.
	/// </summary>
	public long getRemainingTime(eType _type)
	{
		return mFreeAt.ContainsKey(_type) ? __secondsUntil(mFreeAt[_type]) : 0;
	}

	public void setRemainingTime(eType _type, double _seconds)
	{
		mFreeAt[_type] = TimeUtils.NowDouble() + _seconds;
	}

	public bool isFreeShop(string _sku)
	{
		return getRemainingTimeShop(_sku) <= 0;
	}

	public long getRemainingTimeShop(string _sku)
	{
		return mShopFreeAt.ContainsKey(_sku) ? __secondsUntil(mShopFreeAt[_sku]) : 0;
	}

	public void setRemainingTimeShop(string _sku, double _seconds)
	{
		mShopFreeAt[_sku] = TimeUtils.NowDouble() + _seconds;
	}

	private static long __secondsUntil(double _time)
	{
		double left = _time - TimeUtils.NowDouble();
		return left > 0 ? (long)System.Math.Ceiling(left) : 0;
	}
}
