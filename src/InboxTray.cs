/*
 * Holds inbox letters keyed by their id, built from JSON entries that each carry a source, reward
 * type, quantity and time window. Letter turns the source code string into eSource and a text id,
 * formats the remaining time, and grants its reward through UIRewardsHelper when collected.
 * Entries with an unrecognised source or reward type are dropped when the letter is added.
 */
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;

public class InboxTray
{
	public class Letter
	{
		public enum eSource
		{
			dmi = 0, // daily missions
			ach = 1, // achievements
			dlo = 2, // daily lottery
			dre = 3, // daily reward
			shp = 4, // shop
			dshp = 5, // daily shop
			ubi = 6, // valdemex
			unknown = 7,
			inb = 8, // inbox
			btl = 9, // battle
			COUNT
		};

		public enum eVisualTimeType
		{
			E_DAYS_HOURS = 0,
			E_HOURS,
			E_LESS_ONE_HOUR,
			E_UNKNOWN
		};

		public eSource Source
		{
			get{return this.mSource;}
		}

		public IUIReward.eRewardType RewardType
		{
			get{return this.mRewardType;}
		}

		public int Amount
		{
			get{return this.mAmount;}
		}

		public long Creation
		{
			get{return this.mCreation;}
		}

		public long ValidUntil
		{
			get{return this.mValidUntil;}
		}

		/// <summary>
		/// True only for creature rewards; the name refers to creatures, while IsRuneCreature
		/// checks for rune rewards.
		/// </summary>
		public bool IsRewardCreature
		{
			get{return this.mRewardType == IUIReward.eRewardType.E_CREATURE;}
		}

		public bool IsRuneCreature
		{
			get{return this.mRewardType == IUIReward.eRewardType.E_RUNE;}
		}
		
		/// <summary>
		/// The reward type's string form followed by a colon and the amount, the format passed to
		/// UIRewardsHelper.getRewards in collect().
		/// </summary>
		public string RewardStr
		{
			get{return IUIReward.rewardTypeEnumToStr(this.mRewardType) + ":" + this.mAmount;}
		}

		public string ID
		{
			get{return this.mID;}
		}

		/// <summary>
		/// Sources without a case here, such as inb, btl and unknown, give an empty string.
		/// </summary>
		public string TID
		{
			get
			{
				switch(this.mSource)
				{
					case eSource.ach: return "TID_INBOX_SOURCE_ACHIEVEMENTS";
					case eSource.dlo: return "TID_INBOX_SOURCE_DAILY_LOTTERY";
	                case eSource.dmi: return "TID_INBOX_SOURCE_DAILY_MISSIONS";
	                case eSource.dre: return "TID_INBOX_SOURCE_DAILY_REWARD";
	                case eSource.dshp: return "TID_INBOX_SOURCE_DAILY_PACKS";
	                case eSource.shp: return "TID_INBOX_SOURCE_SHOP";
	                case eSource.ubi: return "TID_INBOX_SOURCE_VALDEMEX";
					default: return string.Empty;
				}
			}
		}

		/// <summary>
		/// Matches the enum names exactly and case-sensitively; only the seven sources listed map
		/// to a value, so "inb", "btl" and any other text return unknown.
		/// </summary>
		public static eSource SourceStrToEnum(string _src)
		{
	        if(_src == eSource.dmi.ToString())
	        {
	            return eSource.dmi;
	        }

	        if(_src == eSource.ach.ToString())
	        {
	            return eSource.ach;
	        }
        
	        if(_src == eSource.dlo.ToString())
	        {
	            return eSource.dlo;
	        }
        
	        if(_src == eSource.dre.ToString())
	        {
	            return eSource.dre;
	        }
        
	        if(_src == eSource.shp.ToString())
	        {
	            return eSource.shp;
	        }
        
	        if(_src == eSource.dshp.ToString())
	        {
	            return eSource.dshp;
	        }
        
	        if(_src == eSource.ubi.ToString())
	        {
	            return eSource.ubi;
	        }
        
	        return eSource.unknown;
		}

		public void collect()
		{
			UIRewardsHelper.getRewards(this.RewardStr, eSource.inb);
		}
		
		/// <summary>
		/// Remaining time below zero is clamped to zero; more than a day, or more than an hour,
		/// both give E_DAYS_HOURS, and anything else gives E_LESS_ONE_HOUR.
		/// </summary>
		public eVisualTimeType TimeType
		{
			get
			{
				long timeLeft = (long)(this.mValidUntil - TimeUtils.NowDouble());
				if(timeLeft < 0)
				{
					timeLeft = 0;
				}

				if(timeLeft > TimeUtils.DAY_TO_SECONDS)
				{
					return eVisualTimeType.E_DAYS_HOURS;
				}
				else if(timeLeft > TimeUtils.HOUR_TO_SECONDS)
				{
					return eVisualTimeType.E_DAYS_HOURS;
				}
				else
				{
					return eVisualTimeType.E_LESS_ONE_HOUR;
				}
			}
		}

		/// <summary>
		/// Formats the clamped remaining time according to TimeType; the final empty string is
		/// reached only for a type without a case.
		/// </summary>
		public string TimeStr
		{
			get
			{
				long timeLeft = (long)(this.mValidUntil - TimeUtils.NowDouble());
				if(timeLeft < 0)
				{
					timeLeft = 0;
				}

				switch(this.TimeType)
				{
					case eVisualTimeType.E_DAYS_HOURS:
					{
						return TimeUtils.GetDH(timeLeft);
					}

					case eVisualTimeType.E_HOURS:
					{
						return TimeUtils.GetH(timeLeft);
					}

					case eVisualTimeType.E_LESS_ONE_HOUR:
					{
						return TranslationsManager.Instance.get("TID_LESS_HOUR");
					}
				}

				return string.Empty;
			}
		}
		
		/// <summary>
		/// Compares the stored expiry directly with TimeUtils.NowDouble(), so a letter counts as
		/// expired only once that time has passed.
		/// </summary>
		public bool Expired
		{
			get{return this.mValidUntil - TimeUtils.NowDouble() < 0;}
		}

		private Letter() {}

		public Letter(string _id, eSource _source, IUIReward.eRewardType _rewardType, int _amount, long _creation, long _validUntil)
		{
			this.mSource = _source;
			this.mRewardType = _rewardType;
			this.mAmount = _amount;
			// Both timestamps are divided by 1000 with integer division (90500 becomes 90),
			// putting them on the same scale as TimeUtils.NowDouble() used in the time checks.
			this.mCreation = _creation / 1000;
			this.mValidUntil = _validUntil / 1000;
			this.mID = _id;
		}

        private eSource mSource = 0;
        private IUIReward.eRewardType mRewardType = 0;
        private int mAmount = -1;
        private long mCreation = -1;
        private long mValidUntil = -1;
        private string mID = string.Empty;
    }

    private Dictionary<string, Letter> mLetters = null;

    public int Count
    {
    	get
    	{
    		return this.mLetters != null ? this.mLetters.Count : 0;
    	}
    }

    public InboxTray()
    {
        this.mLetters = new Dictionary<string, Letter>();
    }

    /// <summary>
    /// The index is a position in the dictionary's key enumeration; an out-of-range index returns
    /// null.
    /// </summary>
    public Letter getAt(int _idx)
    {
    	if(this.mLetters != null)
    	{
    		List<string> keys = this.mLetters.Keys.ToList();
    		if(_idx >= 0 && _idx < keys.Count)
    		{
    			return this.mLetters[keys[_idx]];
    		}
    	}

    	return null;
    }

    public Letter get(string _id)
    {
    	if(this.mLetters != null && this.mLetters.ContainsKey(_id))
    	{
    		return this.mLetters[_id];
    	}

    	return null;
    }

    /// <summary>
    /// Every field must be present; string values are stripped of the quotes that
    /// JSONNode.ToString() keeps.
    /// </summary>
    public void addLetter(JSONNode _letter)
    {
        if(_letter != null && _letter["id"] != null && _letter["src"] != null && _letter["type"] != null && _letter["qty"] != null && _letter["creation"] != null && _letter["validUntil"] != null)
        {
            string id = _letter["id"].ToString().Replace("\"", string.Empty);
            Letter.eSource source = Letter.SourceStrToEnum(_letter["src"].ToString().Replace("\"", string.Empty));
            IUIReward.eRewardType type = IUIReward.rewardTypeStrToEnum(_letter["type"].ToString().Replace("\"", string.Empty));
            
            // Letters with reward type E_NONE or an unknown source are dropped silently; an id
            // already in the tray makes Dictionary.Add throw an ArgumentException.
            if(type != IUIReward.eRewardType.E_NONE && source != Letter.eSource.unknown)
            {
                this.mLetters.Add(id, new Letter(id, source, type, _letter["qty"].AsInt, _letter["creation"].AsLong, _letter["validUntil"].AsLong));
            }
        }
    }

    /// <summary>
    /// A missing key is ignored.
    /// </summary>
    public void deleteLetter(string _key)
    {
    	if(this.mLetters != null && this.mLetters.ContainsKey(_key))
    	{
    		this.mLetters.Remove(_key);
    	}
    }
}
