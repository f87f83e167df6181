/*
 * Builds two spell-keyed tables of icon info, one for buffs and one for debuffs, from the
 * spell-icon definitions. Callers can look up an entry by spell or list either table. Like the
 * other content managers, it is a lazy singleton registered with SingletonManager, and each
 * reloadContent replaces both tables with fresh ones.
 */
using System.Collections.Generic;
using System.Linq;

public class InGameIconsManager : IContentManager {
	//Constructors
	private InGameIconsManager() {
		reloadContent();
	}

	//Vars
	private Dictionary<string, TIconInfo> mBuffs;
	private Dictionary<string, TIconInfo> mDebuffs;

	//get Instance
	private static InGameIconsManager sInstance;

	public static InGameIconsManager Instance {
		get {	
			if (sInstance == null) {
				//Create singleton if it doesn't exists	
				sInstance = new InGameIconsManager();
				//And add it to the SingletonManager
				SingletonManager.Instance.addSingleton(sInstance);
			}
			
			return sInstance;
		}
	}

	//reloadContent
	public override void reloadContent() {
		// Fresh dictionaries on each reload drop entries whose definitions are gone. Lists already
		// returned by getBuffs or getDebuffs are separate copies and are not changed.
		mBuffs = new Dictionary<string, TIconInfo>();
		mDebuffs = new Dictionary<string, TIconInfo>();
		
		Dictionary<string, DefinitionNode> defs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_SPELL_ICONS);
		if(defs != null && mBuffs != null && mDebuffs != null) {
			foreach(KeyValuePair<string, DefinitionNode> pair in defs) {
				// A definition missing any of these five keys is skipped without notice.
				if(pair.Value.Has("spell") && pair.Value.Has("icon") && pair.Value.Has("buff") && pair.Value.Has("tidTitle") && pair.Value.Has("tidDesc")) {
					if(pair.Value.GetAsBool("buff", false)) {
						// Dictionary.Add throws when two definitions give the same spell to the
						// same table, and the reload then stops partway.
						mBuffs.Add(pair.Value.Get("spell"),
						           new TIconInfo(pair.Value.Get("icon"), pair.Value.Get("tidTitle"), pair.Value.Get("tidDesc")));
					}
					else {
						mDebuffs.Add(pair.Value.Get("spell"),
						             new TIconInfo(pair.Value.Get("icon"), pair.Value.Get("tidTitle"), pair.Value.Get("tidDesc")));
					}
				}
			}
		}
	}

	public TIconInfo getBySpell(string _spell) {
		// Buffs are checked first, so a spell present in both tables returns its buff entry. An
		// unknown spell returns null.
		if(mBuffs != null && mBuffs.ContainsKey(_spell)) return mBuffs[_spell];
		if(mDebuffs != null && mDebuffs.ContainsKey(_spell)) return mDebuffs[_spell];
		return null;
	}

	public List<TIconInfo> getBuffs() {
		if(mBuffs != null) return mBuffs.Values.ToList();
		return null;
	}

	public List<TIconInfo> getDebuffs() {
		if(mDebuffs != null) return mDebuffs.Values.ToList();
		return null;
	}

	/// <summary>
	/// Holds an icon name plus title and description text ids, set only by the constructor.
	/// </summary>
	public class TIconInfo {
		private TIconInfo() { }

		public TIconInfo(string _icon, string _tidTitle, string _tidDesc) {
			mIcon = _icon;
			mTIDTitle = _tidTitle;
			mTIDDesc = _tidDesc;
		}

		//Vars
		private string mIcon;
		private bool mIsBuff;
		private string mTIDTitle;
		private string mTIDDesc;

		//Getters
		public string Icon {
			get { return mIcon; }
		}

		public string TIDTitle {
			get { return mTIDTitle; }
		}

		public string TIDDesc {
			get { return mTIDDesc; }
		}
	}
}
