using UnityEngine;
using System;

/** @brief Class to handle a currency state every time a part of currencies of the game is modified serves to easy management */
public class Currency
{
    /**
	@brief	Enumeration of available currencies.
	
	If you create a new currency it has to be included in this enumeration
	in order to easy management.
	*/
    public enum eType {
		//If you add a new currency type PLEASE, add it to documentation @see \ref currency
		E_SOFT = 0, //!< Soft Currency.
		/// <summary>
		/// Members are numbered in sequence from E_SOFT = 0. Inserting one renumbers every later
		/// member.
		/// </summary>
		E_HARD, //!< Hard or premium Currency.
		E_BUDDY_POINTS, //!< Friend Points Currency.
		E_ENERGY, //!< Energy Currency.
		E_PVP_ENERGY, //!< PvP Energy Currency.
		E_TICKETS, //!< Tickets currency.
		E_SPELL_POINTS, //!< Spell Points currency.
        E_PASS_POINT,
        E_REPUTATION_POINT,
        E_RANKING_POINT,
		E_REAL, //!< Real-money Currency.
		/// <summary>
		/// E_COUNT equals the number of members before it. E_NONE comes after it and is not
		/// counted.
		/// </summary>
		E_COUNT,
        E_NONE
	}

    /// <summary>
    /// dec and canDec keep this from going below zero, but assign stores any value, negatives
    /// included.
    /// </summary>
    private double mAmount;
    private eType mType;

    public Currency(eType _type) { mType = _type; }

    public eType Type
    {
        get { return mType; }
    }

    public double Amount
    {
        get { return mAmount; }
    }

	/**
	@brief	Increases the amount of the currency by a specified number.
	@param	_amount	Chain Number to add.
	@return	True if the _amount is correct, false if "_amount" is negative.
	*/
    public bool inc(double _amount)
    {
        // Zero is accepted and changes nothing. NaN fails the check, so inc returns false.
        if (_amount >= 0) {
			mAmount += _amount;
			return true;
		} else { return false; }
    }
	
	/**
	@brief	Decreases the amount of the currency by a specified number.
	@param	_amount	Chain Number to substract.
	@return	True if the _amount is correct, false if "_amount" is negative or greater than the current amount.
	*/	
    public bool dec(double _amount)
    {
        // With a balance of 10, dec(10) succeeds and leaves 0, while dec(11) fails and leaves 10.
        if (_amount >= 0 && mAmount - _amount >= 0) {
			mAmount -= _amount;
			return true;
		} else { return false; }
    }
	
	/**
	@brief	Sets a specified number of currency.
	@param	_amount	Chain Number.
	@return	Always true.
	*/	
    public bool assign(double _amount)
    {
        // Unlike inc and dec, assign does no range check.
        mAmount = _amount;
        return true;
    }

    public void reset() { mAmount = 0; }

    //! @brief Returns if currency value allow the substraction of the amount specified
    //! @param _amount Chain Number
    //! @return True if the currency value allow the substraction
    public bool canDec(int _amount)
    {
        // Same rule as dec, but the argument is an int. With a balance of 2.5, canDec(3) is false
        // and canDec(2) is true.
        return _amount >= 0 && mAmount-_amount >= 0;
    }

	/**
	@brief	Returns the 2D path of a currency.
	@param	_type	Currency type.
	@return	The 2D path of the 2D resource of a currency.
	*/
    public static string get2DAsset(eType _type)
    {
        switch (_type) {
        case eType.E_SOFT: return "UI/Prefabs/Currencies/SC";
        case eType.E_HARD: return "UI/Prefabs/Currencies/HC";
        case eType.E_BUDDY_POINTS: return "UI/Prefabs/Currencies/Buddy";
        case eType.E_ENERGY: return "UI/Prefabs/Currencies/Energy";
        case eType.E_PVP_ENERGY: return "UI/Prefabs/Currencies/PVPEnergy";
        case eType.E_TICKETS: return "UI/Prefabs/Currencies/Tickets";
        // Only the first six types have a 2D prefab. Every other type, E_NONE included, gets an
        // empty path.
        default: return string.Empty;
        }
    }
	
	/**
	@brief	Returns the non touchable 2D path of a currency like in rewards shop if the are like that.
	@param	_type	Currency type.
	@return	The 2D path of the 2D resource of a currency;
	*/
    public static string get2DAssetNoTouchable(eType _type)
    {
		switch (_type) {
		//in case that some given currency doesn't have scrolllist variant you must remove that currency
        case eType.E_SOFT: return "UI/Prefabs/Currencies/ScrollList/SC";
        case eType.E_HARD: return "UI/Prefabs/Currencies/ScrollList/HC";
        case eType.E_ENERGY: return "UI/Prefabs/Currencies/ScrollList/Energy";
        case eType.E_TICKETS: return "UI/Prefabs/Currencies/ScrollList/Tickets";
        // Only four types have a scroll-list variant. Buddy and PvP energy fall through to an
        // empty path.
        default: return string.Empty;
        }
    }
	
	/**
	@brief	Returns the 2D path of the resource needed to create all currencies in shop scene.
	@return	The 2D path of the 2D resource of a shop element.
	*/
    public static string get2DShopAsset()
    {
        return "UI/Prefabs/Currencies/Shop"; //!< Shop spot
    }
	
	/**
	@brief	Returns the 3D path of a currency.
	@param	_type	Currency type.
	@return	The 3D path of the 3D resource of a currency.
	*/
    public static string get3DAsset(eType _type)
    {
        switch (_type) {
		case eType.E_SOFT: return "Scene/Rewards/SoftCurrency/SoftCurrency";
		case eType.E_HARD: return "Scene/Rewards/HardCurrency/HardCurrency";
		case eType.E_BUDDY_POINTS: return "Scene/Rewards/BuddyPoints/BuddyPoints";
		case eType.E_ENERGY: return "Scene/Rewards/Energy/Energy";
		// PvP energy and tickets reuse the energy 3D model.
		case eType.E_PVP_ENERGY: return "Scene/Rewards/Energy/Energy";
		case eType.E_TICKETS: return "Scene/Rewards/Energy/Energy";
		default: return string.Empty;
        }
    }
	
	
	/**
	@brief	Returns the 2D texture path of a currency.
	@param	_type	Currency type.
	@return	The path to the currency texture without extension.
	*/
    public static string getTexture(eType _type)
	{
		switch (_type) {
		case eType.E_SOFT: return "UI/Assets/Currencies/SC";
		case eType.E_HARD: return "UI/Assets/Currencies/HC";
		case eType.E_BUDDY_POINTS: return "UI/Assets/Currencies/Buddy-points";
		case eType.E_ENERGY: return "UI/Assets/Currencies/Energy";
		// PvP energy shares the energy texture.
		case eType.E_PVP_ENERGY: return "UI/Assets/Currencies/Energy";
		case eType.E_TICKETS: return "UI/Assets/Currencies/Ticket";
		case eType.E_SPELL_POINTS: return "UI/Assets/Icons/spellPoint";
        case eType.E_REPUTATION_POINT: return "UI/Assets/Currencies/reputation-points";
        case eType.E_RANKING_POINT: return "UI/Assets/Currencies/ranking-points";
        case eType.E_PASS_POINT: return "UI/Assets/Currencies/pass-points";
		// E_REAL, E_COUNT and E_NONE have no texture.
		default: return string.Empty;
        }
        
    }
	
	/**
	@brief	Returns the 2D texture path of a disabled currency.
	@param	_type	Currency type.
	@return	The path to the disabled currency texture without extension.
	*/
    public static string getTextureDisabled(eType _type)
    {
		switch(_type) {
        case eType.E_SOFT: return "UI/Assets/Currencies/SC-disabled";
		// Only soft currency has a disabled texture.
		default: break;
        }
		return string.Empty;
    }
	
	
	/**
	@brief	Returns the name of the anchors that contains the currency.
	@param	_type	Currency type.
	@return	The name of the currency anchor.
	*/
    public static string getAnchorName(eType _type)
    {
        switch (_type) {
        case eType.E_SOFT: return "CurrencySoftAnchor";
        case eType.E_HARD: return "CurrencyHardAnchor";
        case eType.E_BUDDY_POINTS: return "CurrencyBuddyAnchor";
        case eType.E_ENERGY: return "CurrencyEnergyAnchor";
        // PvP energy shares the energy anchor, so both resolve to the same slot.
        case eType.E_PVP_ENERGY: return "CurrencyEnergyAnchor";
        case eType.E_TICKETS: return "CurrencyTicketsAnchor";
        default: return string.Empty;
        }
    }
	
	/**
	@brief	Returns the name of the respective currency id.
	@param	_type	Currency type.
	@return	The name of the currency id.
	*/
    public static string nameEnumToStr(eType _type)
    {
        // Must stay the inverse of nameStrToEnum for every type handled there. A new type needs a
        // string added in both places.
        switch (_type) {
        case eType.E_SOFT: return "sc";
        case eType.E_HARD: return "hc";
        case eType.E_BUDDY_POINTS: return "bp";
        case eType.E_ENERGY: return "energy";
        case eType.E_PVP_ENERGY: return "pvpEnergy";
        case eType.E_REAL: return "real";
        case eType.E_TICKETS: return "instantTicket";
        case eType.E_SPELL_POINTS: return "spellPoint";
        case eType.E_PASS_POINT: return "passPoint";
        case eType.E_REPUTATION_POINT: return "reputationPoint";
        case eType.E_RANKING_POINT: return "rankingPoint";
        default: return string.Empty;
        }        
    }
	
	/**
	@brief	Returns the enum of the respective currency.
	@param	_type	Currency type.
	@return	The enum of the currency.
	*/
    public static eType nameStrToEnum(string _type)
    {
        // Comparisons are exact and case-sensitive, so "SC" does not match. A null argument
        // matches nothing.
        if (_type == "sc") return eType.E_SOFT;
        if (_type == "hc") return eType.E_HARD;
        if (_type == "bp") return eType.E_BUDDY_POINTS;
        if (_type == "energy") return eType.E_ENERGY;
        if (_type == "pvpEnergy") return eType.E_PVP_ENERGY;
        if (_type == "real") return eType.E_REAL;
        if (_type == "instantTicket") return eType.E_TICKETS;
        if (_type == "spellPoint") return eType.E_SPELL_POINTS;
        if (_type == "passPoint") return eType.E_PASS_POINT;
        if (_type == "reputationPoint") return eType.E_REPUTATION_POINT;
        if (_type == "rankingPoint") return eType.E_RANKING_POINT;

        // Unknown or null names also fall back to E_REAL, so the result cannot tell them apart
        // from "real".
        return eType.E_REAL;
    }
	
	/**
	@brief	Returns the full translation of the currency.
	@param	_type	Currency type.
	@param	_plural	Is the currency in plural or in singular.
	@return The full translation of the currency.
	*/
    public static string fullName(eType _type, bool _plural)
	{
		string t = fullTID(_type, _plural);
		if(t!=null)
			return TranslationsManager.Instance.get(t, string.Empty, string.Empty, string.Empty);
        
        return string.Empty;
    }
	
	
	/**
	@brief	Returns the id of the translation related with the specified currency type.
	@param	_type	Currency type.
	@param	_plural	Is the currency in plural or in singular.
	@return The id of the translation that you must load if you want to get the full translation of the currency.
	*/
    public static string fullTID(eType _type, bool _plural) {
        
        switch (_type)
		{
        case eType.E_SOFT : return _plural ? "TID_SOFT_CURRENCY_PLURAL" : "TID_SOFT_CURRENCY_SINGULAR";
        case eType.E_HARD : return _plural ? "TID_HARD_CURRENCY_PLURAL" : "TID_HARD_CURRENCY_SINGULAR";
        case eType.E_BUDDY_POINTS : return _plural ? "TID_BUDDY_CURRENCY_PLURAL" : "TID_BUDDY_CURRENCY_SINGULAR";
        case eType.E_ENERGY : return _plural ? "TID_ENERGY_CURRENCY_PLURAL" : "TID_ENERGY_CURRENCY_SINGULAR";
        // PvP energy shares the energy text keys.
        case eType.E_PVP_ENERGY : return _plural ? "TID_ENERGY_CURRENCY_PLURAL" : "TID_ENERGY_CURRENCY_SINGULAR";
        case eType.E_TICKETS: return _plural ? "TID_TICKETS_CURRENCY_PLURAL" : "TID_TICKETS_CURRENCY_SINGULAR";
        case eType.E_SPELL_POINTS: return _plural ? "TID_SPELL_POINT_CURRENCY_PLURAL" : "TID_SPELL_POINT_CURRENCY_SINGULAR";
        case eType.E_PASS_POINT: return _plural ? "TID_PASS_POINT_CURRENCY_PLURAL" : "TID_PASS_POINT_CURRENCY_SINGULAR";
        case eType.E_REPUTATION_POINT: return _plural ? "TID_REPUTATION_POINT_CURRENCY_PLURAL" : "TID_REPUTATION_POINT_CURRENCY_SINGULAR";
        case eType.E_RANKING_POINT: return _plural ? "TID_RANKING_POINT_CURRENCY_PLURAL" : "TID_RANKING_POINT_CURRENCY_SINGULAR";
        // E_REAL, E_COUNT and E_NONE have no text key.
        default : return string.Empty;
        }
    }
}
