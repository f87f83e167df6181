/*
 * Loads instant-ticket limitation records from the definitions data into a table keyed by
 * definition key, behind a lazily created singleton. Each record holds a difficulty, a maximum
 * usage count, a validity in hours, and a hard-currency reset price with its multiplier.
 * reloadContent replaces the whole table, so calling it again picks up changed definitions.
 */
using UnityEngine;
using System.Collections.Generic;

public class LimitationsManager : IContentManager {
	
	public class TInstantTicketLimitation {
		private LevelManager.eDifficulty mDifficulty;
		
		private int mMaxUsage;
		private int mHoursValid;
		
		private int mHCPriceToReset;
		private int mHCPriceMultiplier;
		
		/// <summary>
		/// Being private, this leaves the five-argument constructor as the only way to build a
		/// record, so each record gets every value set.
		/// </summary>
		private TInstantTicketLimitation() {
			
		}
		
		public TInstantTicketLimitation(LevelManager.eDifficulty _difficulty, int _maxUsage, int _hoursValid, int _hcPriceToReset, int _hcPriceMultiplier) {
			mDifficulty = _difficulty;
			
			mMaxUsage = _maxUsage;
			mHoursValid = _hoursValid;
			
			mHCPriceToReset = _hcPriceToReset;
			mHCPriceMultiplier = _hcPriceMultiplier;
		}
		
		// GETTERS AND SETTERS
		public LevelManager.eDifficulty Difficulty {
			get { return mDifficulty; }
		}
		
		public int MaxUsage {
			get { return mMaxUsage; }
		}
		
		public int HoursValid {
			get { return mHoursValid; }
		}
		
		public int HCPriceToReset {
			get { return mHCPriceToReset; }
		}
		
		public int HCPriceMultiplier {
			get { return mHCPriceMultiplier; }
		}
	}
	
	
	/// <summary>
	/// Starts as a new empty table on every reload, so entries from an earlier load never carry
	/// over.
	/// </summary>
	private Dictionary<string, TInstantTicketLimitation> mTicketLimitations;
	
	private static LimitationsManager sInstance;
	public static LimitationsManager Instance {
		get {
			// The first access creates the instance, and its constructor loads the content before
			// the instance is registered with SingletonManager.
			if(sInstance == null) {
				sInstance = new LimitationsManager();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}
	
	private LimitationsManager() {
		this.reloadContent();
	}
	
	public override void reloadContent() {
		mTicketLimitations = new Dictionary<string, TInstantTicketLimitation>();
		
		Dictionary<string, DefinitionNode> dictTicketLimitData = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_LIMITATIONS_INSTANT_TICKETS);
		// If the category is absent, the table stays empty.
		if(dictTicketLimitData != null) {
			foreach(KeyValuePair<string, DefinitionNode> ticketLimitPair in dictTicketLimitData) {
				DefinitionNode data = ticketLimitPair.Value;
				
				// Entries missing any of the five fields are skipped.
				if(data.Has("difficulty") &&  data.Has("max") && data.Has("hour") && data.Has("resetPriceHc") && data.Has("resetPriceMultiplier")) {
					// Values 1, 2 and 3 map to easy, normal and hard, and any other value adds
					// nothing. A missing or unreadable value gives 0, which is also skipped.
					int difficulty = data.GetAsInt("difficulty", 0);
					
					if(difficulty == 1) {
						mTicketLimitations.Add(ticketLimitPair.Key, new TInstantTicketLimitation(LevelManager.eDifficulty.E_EASY, data.GetAsInt("max", 0), data.GetAsInt("hour", 0), data.GetAsInt("resetPriceHc", 0), data.GetAsInt("resetPriceMultiplier", 0)));
					} else if(difficulty == 2) {
						mTicketLimitations.Add(ticketLimitPair.Key, new TInstantTicketLimitation(LevelManager.eDifficulty.E_NORMAL, data.GetAsInt("max", 0), data.GetAsInt("hour", 0), data.GetAsInt("resetPriceHc", 0), data.GetAsInt("resetPriceMultiplier", 0)));
					} else if(difficulty == 3) {
						mTicketLimitations.Add(ticketLimitPair.Key, new TInstantTicketLimitation(LevelManager.eDifficulty.E_HARD, data.GetAsInt("max", 0), data.GetAsInt("hour", 0), data.GetAsInt("resetPriceHc", 0), data.GetAsInt("resetPriceMultiplier", 0)));
					}
				}
			}
		}
	}
}
