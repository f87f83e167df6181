/*
 * Builds daily missions and achievements from definition data, groups them by their "group" key
 * and sorts each group by "order", then tracks the player's progress toward them. Progress lives
 * in two JSON trees, one for daily missions and one for achievements, that loadPersistence sets.
 * Game events such as summonCreature, winPVE or usePotions bump counters in both trees through the
 * static inc/set helpers, then call __setGranted, which asks every in-progress mission to check
 * itself against its tree. Query methods report, for each group, the first mission in a given
 * status. showInGameNotificationWhenCompleted queues mission types, and update drives a small
 * state machine that shows one popup at a time for them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;
using UnityEngine;

public class MissionsManager : IContentManager
{
	/// <summary>
	/// Daily progress tree, keyed first by event name ("summonCreature", "win", "useItem"...) and
	/// then by category levels. It stays null until loadPersistence receives a "progress" node, and
	/// while it is null the event methods record nothing into it. resetMissions replaces it with an
	/// empty object.
	/// </summary>
	private JSONNode mDailyMissionsProgress;
	/// <summary>
	/// Achievement progress tree, with the same layout as the daily one. loadPersistence sets it
	/// only when the achievement data has both "progress" and "completed".
	/// </summary>
	private JSONNode mAchievementsProgress;
	/// <summary>
	/// Holder for the MissionsTimer component. loadPersistence creates it the first time a
	/// "timeLeft" arrives and reuses it on later loads.
	/// </summary>
	private GameObject mGOMissionsTimer;
	/// <summary>
	/// Popup instance that update creates when it shows a notification and destroys when it hides
	/// it.
	/// </summary>
	private GameObject mGONotification;

	/// <summary>
	/// Group name mapped to its missions, kept in ascending Order after reloadContent.
	/// </summary>
	private Dictionary<string, 	List<IMission>> mDailyMissions;
	/// <summary>
	/// Same layout as mDailyMissions, holding the achievement definitions.
	/// </summary>
	private Dictionary<string, 	List<IMission>> mAchievements;

	// Visual stuff 
	private enum eVisualNotificationState {
		E_NOT_SHOWN = 0,
		E_NEED_TO_SHOW,
		E_SHOWING,
		E_NEED_TO_HIDE,
	};

	/// <summary>
	/// Starts at E_NOT_SHOWN, the enum's zero value.
	/// </summary>
	private eVisualNotificationState mState;
	/// <summary>
	/// Created with 4.0f when a popup appears; update hides the popup once Finished reports true.
	/// </summary>
	private Crono mCrono;
	/// <summary>
	/// FIFO queue of mission types still waiting for a popup. showInGameNotificationWhenCompleted
	/// appends to it and update removes from the front.
	/// </summary>
	private List<IMission.eMissionType> mLastMissionTypes;

	// Singleton
	private static MissionsManager sInstance;

	// Flag para mostrar o no notificaciones
	private bool mCanShowNotifications;

	/// <summary>
	/// Only the Instance getter calls this constructor. Definitions are loaded right away, so the
	/// groups exist before loadPersistence needs them.
	/// </summary>
	private MissionsManager() {
		reloadContent();
	}

	/// <summary>
	/// update checks this flag in E_NEED_TO_SHOW. While it is false, queued popups wait and the
	/// state stays at E_NEED_TO_SHOW.
	/// </summary>
	public bool CanShowNotifications 
	{
		get 	{
			return mCanShowNotifications;
		}

		set	{
			mCanShowNotifications = value;
		}
	}

	/// <summary>
	/// Comparison for List.Sort. Nulls come before non-null missions, and the rest sort by
	/// ascending Order, so Orders 3,1,2 become 1,2,3. Equal orders return 0, and because List.Sort
	/// is not stable, such missions may swap places.
	/// </summary>
	private static int sort(IMission _lhs, IMission _rhs) {
		
		if (_lhs == null) {
			if (_rhs == null){
				return 0;	
			}
			return -1;	
		}
		
		if (_rhs == null) {
			return 1;	
		}
		
		if (_lhs.Order > _rhs.Order) {
			return 1;	
		}
		if (_lhs.Order < _rhs.Order) {
			return -1;	
		}
		
		return 0;			
	}

	/// <summary>
	/// Turns one definition into a mission and appends it to its group's list, creating the list on
	/// first use. A definition is skipped without error when it lacks type, rewards, group or
	/// order, lacks a key its own type needs, has an invalid value, or has a type that no branch
	/// handles. Optional keys fall back to defaults: tutorial is false and shortcut is E_NONE.
	/// </summary>
	void __addMission(IMission.eMissionType _missionType, ref Dictionary<string, List<IMission>> _container, KeyValuePair<string, DefinitionNode> _kvp ) {

		if (_container != null && 
		    _kvp.Value.Has("type") && 
		    _kvp.Value.Has("rewards") &&
		    _kvp.Value.Has("group") && 
		    _kvp.Value.Has("order"))
		{
			bool isTuto = false;
			if (_kvp.Value.Has("tutorial"))
			{
				isTuto = _kvp.Value.GetAsBool("tutorial");
			}
			string type = _kvp.Value.Get("type");
			IMission.eShortcut shortcut = IMission.eShortcut.E_NONE;
			if(_kvp.Value.Has("shortcut"))
			{
				shortcut = IMission.CategoryShortcutStrToEnum(_kvp.Value.Get("shortcut"));
			}
			
			// obtainCreature needs "amount". A missing category becomes an empty string.
			if (type == "obtainCreature") {
				if (_kvp.Value.Has("amount"))
				{
					string category = string.Empty;
					if (_kvp.Value.Has("category"))
					{
						category = _kvp.Value.Get("category");
					}
					string group = _kvp.Value.Get("group");
					if (!_container.ContainsKey(group) ) {
						_container.Add(group, new List<IMission>());
					}
					_container[group].Add(new MissionObtainCreature( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount", 0), _kvp.Value.Get("rewards"), category));
				} 
			} else if (type == "obtainRune") {
				if (_kvp.Value.Has("amount"))
				{
					// A missing rune type or class becomes "*", the same wildcard that
					// countTypeRarityNode treats as "match any key".
					string runeType = "*";
					if (_kvp.Value.Has("category"))
					{
						runeType = _kvp.Value.Get("category");
					}
					string runeClass = "*";
					if (_kvp.Value.Has("class"))
					{
						runeClass = _kvp.Value.Get("class");
					}
					string group = _kvp.Value.Get("group");
					if (!_container.ContainsKey(group) ) {
						_container.Add(group, new List<IMission>());
					}
					_container[group].Add(new MissionObtainRune( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount", 0), _kvp.Value.Get("rewards"), runeType, runeClass));
				} 
			} else if (type == "summonCreature") {
				// summonCreature follows the same rules as obtainCreature: "amount" is required
				// and category is optional.
				if (_kvp.Value.Has("amount"))
				{
					string category = string.Empty;
					if (_kvp.Value.Has("category"))
					{
						category = _kvp.Value.Get("category");
					}
					string group = _kvp.Value.Get("group");
					if (!_container.ContainsKey(group) ) {
						_container.Add(group, new List<IMission>());
					}
					_container[group].Add(new MissionSummonCreature( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount", 0), _kvp.Value.Get("rewards"), category));
				} 
			} else if (type == "evolveCreature") {
				// evolveCreature follows the same rules, with an optional category that defaults
				// to empty.
				if (_kvp.Value.Has("amount"))
				{
					string category = string.Empty;
					if (_kvp.Value.Has("category"))
					{
						category = _kvp.Value.Get("category");
					}
					string group = _kvp.Value.Get("group");
					if (!_container.ContainsKey(group) ) {
						_container.Add(group, new List<IMission>());
					}
					_container[group].Add(new MissionEvolveCreature( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount", 0), _kvp.Value.Get("rewards"), category));
				} 
			} else if (type == "rankUpCreature") {
				if (_kvp.Value.Has("amount") && 
				    _kvp.Value.Has("level")) 
				{
					// The level must fall within 1..5. With "level": 6, the definition is dropped
					// even though every required key is present.
					int level = _kvp.Value.GetAsInt("level");
					if (level >= 1 && level <= 5) {
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionRankUpCreature( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount"), level, _kvp.Value.Get("rewards")));
					}
				} 
			} else if (type == "rankUpCreatureDistinctElement") {
				if (_kvp.Value.Has("amount") && 
				    _kvp.Value.Has("level")) 
				{
					// Same 1..5 level limit as rankUpCreature, applied here to the
					// distinct-element variant.
					int level = _kvp.Value.GetAsInt("level");
					if (level >= 1 && level <= 5) {
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionRankUpCreatureDistinctElement( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount"), level, _kvp.Value.Get("rewards")));
					}
				} 
			} else if (type == "win") {
				if (_kvp.Value.Has("amount") && 
				    _kvp.Value.Has("category") ) 
				{
					// The category must map to a play type other than E_NONE, otherwise no mission
					// is built.
					IMission.ePlayType category = IMission.CategoryPlayTypeStrToEnum(_kvp.Value.Get("category"));
					if (category != IMission.ePlayType.E_NONE) {

						// El dungeon type es opcional
						IMission.eDungeonType region = IMission.eDungeonType.E_ANY;
						if (_kvp.Value.Has("location") )
						{
							region = IMission.CategoryDungeonTypeStrToEnum(_kvp.Value.Get("location"));
						}

						// La region es opcional
						string subRegion = "*";
						if (_kvp.Value.Has("region") )
						{
							subRegion = _kvp.Value.Get("region");
						}

						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionWin( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount"), category, region, subRegion, _kvp.Value.Get("rewards")));
					}
				} 
			} else if (type == "fight") {
				if (_kvp.Value.Has("amount") && 
				    _kvp.Value.Has("category") ) 
				{
					// fight follows the same rules as win: a valid play type, an optional location
					// that defaults to E_ANY, and a region that defaults to "*".
					IMission.ePlayType category = IMission.CategoryPlayTypeStrToEnum(_kvp.Value.Get("category"));
					if (category != IMission.ePlayType.E_NONE) {
						
						// El dungeon type es opcional
						IMission.eDungeonType region = IMission.eDungeonType.E_ANY;
						if (_kvp.Value.Has("location") )
						{
							region = IMission.CategoryDungeonTypeStrToEnum(_kvp.Value.Get("location"));
						}
						
						// La region es opcional
						string subRegion = "*";
						if (_kvp.Value.Has("region") )
						{
							subRegion = _kvp.Value.Get("region");
						}
						
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionFight( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount"), category, region, subRegion, _kvp.Value.Get("rewards")));
					}
				} 
			} else if (type == "useItem") {
				if (_kvp.Value.Has("amount") && 
				    _kvp.Value.Has("category") ) 
				{
					// Only instant tickets, potions and lottery build missions. Any other item
					// category falls through the switch and adds nothing.
					IMission.eItem category = IMission.CategoryItemStrToEnum(_kvp.Value.Get("category"));
					switch(category){
					case IMission.eItem.E_INSTANT_TICKETS:
					{
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionUseItem_InstantTickets( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount"), _kvp.Value.Get("rewards")));
					}
					break;
					case IMission.eItem.E_POTION:
					{
						// Without a "class" key, the mission targets E_ANY, which countPotions
						// sums across all potion sizes.
						IMission.ePotion potion = IMission.ePotion.E_ANY;
						if (_kvp.Value.Has("class")) {
							potion = IMission.CategoryPotionStrToEnum(_kvp.Value.Get("class"));
						}
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionUseItem_Potions( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), potion, _kvp.Value.GetAsInt("amount"), _kvp.Value.Get("rewards")));
					}
					break;
					case IMission.eItem.E_LOTTERY:
					{
						// Without a "class" key, the lottery type stays E_ANY, which countLottery
						// sums across every lottery key.
						IMission.eLotteryType lottery = IMission.eLotteryType.E_ANY;
						if (_kvp.Value.Has("class")) {
							lottery = IMission.CategoryLotteryStrToEnum(_kvp.Value.Get("class"));
						}
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionUseItem_Lottery( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), lottery, _kvp.Value.GetAsInt("amount"), _kvp.Value.Get("rewards")));
					}
					break;
					}

				} 
			} else if (type == "useGatcha") {
				if (_kvp.Value.Has("amount") && 
				    _kvp.Value.Has("category") ) 
				{
					// The gatcha category is converted without any check, so every such definition
					// with amount and category produces a mission.
					IMission.eGatchaType gatcha = IMission.CategoryGatchaStrToEnum(_kvp.Value.Get("category"));
					{
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionUseGatcha( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount"), gatcha, _kvp.Value.Get("rewards")));

					}
				} 
			} else if (type == "reachLevel") {
				if (_kvp.Value.Has("level") && 
				    _kvp.Value.Has("category") ) 
				{
					// Only avatar and rune levels are supported. Other categories add nothing.
					IMission.eReachLevelOf category = IMission.CategoryLevelOfStrToEnum(_kvp.Value.Get("category"));
					switch(category){
					case IMission.eReachLevelOf.E_AVATAR:
					{
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionReachLevel_Avatar( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("level"), _kvp.Value.Get("rewards")));
					}
					break;
					case IMission.eReachLevelOf.E_RUNE:
					{
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionReachLevel_Rune( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("level"), _kvp.Value.Get("rewards")));
					}
					break;
					}				
				} 
			} else if (type == "upgrade") {
				if (_kvp.Value.Has("amount") && 
				    _kvp.Value.Has("category") ) 
				{
					// Three upgrade kinds each build their own mission class. Any other value is
					// ignored.
					IMission.eUpgradeType category = IMission.CategoryUpgradeStrToEnum(_kvp.Value.Get("category"));
					switch(category){
					case IMission.eUpgradeType.E_RUNE:
					{
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionUpgrade_Rune( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount"), _kvp.Value.Get("rewards")));
					}
					break;
					case IMission.eUpgradeType.E_SPELL:
					{
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionUpgrade_Spell( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount"), _kvp.Value.Get("rewards")));
					}
					break;
					case IMission.eUpgradeType.E_ALL_SPELLS:
					{
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionUpgrade_AllSpells( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.GetAsInt("amount"), _kvp.Value.Get("rewards")));
					}				
					break;
					}				
				} 
			} else if (type == "reachDungeon") {
				// The named region must exist: normal dungeons are looked up in LevelManager and
				// special ones in SpecialDungeonManager. An unknown region, or any other location
				// type, drops the definition.
				if (_kvp.Value.Has("region") && 
				    _kvp.Value.Has("level") &&
				    _kvp.Value.Has("location") ) 
				{
					IMission.eReachDungeonType location = IMission.CategoryReachDungeonTypeStrToEnum(_kvp.Value.Get("location"));

					switch(location){
					case IMission.eReachDungeonType.E_NORMAL:
					{
						LevelManager.TRegion region = LevelManager.Instance.getRegion(_kvp.Value.Get("region"));
						if ( region != null ) {
							string group = _kvp.Value.Get("group");
							if (!_container.ContainsKey(group) ) {
								_container.Add(group, new List<IMission>());
							}
							_container[group].Add(new MissionReachDungeon( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), location, _kvp.Value.Get("region"), _kvp.Value.GetAsInt("level"), _kvp.Value.Get("rewards")));
						}
					}
					break;
					case IMission.eReachDungeonType.E_SPECIAL:
					{
						SpecialDungeonManager.TRegion region = SpecialDungeonManager.Instance.getRegion(_kvp.Value.Get("region"));
						if ( region != null ) {
							string group = _kvp.Value.Get("group");
							if (!_container.ContainsKey(group) ) {
								_container.Add(group, new List<IMission>());
							}
							_container[group].Add(new MissionReachDungeon( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), location, _kvp.Value.Get("region"), _kvp.Value.GetAsInt("level"), _kvp.Value.Get("rewards")));
						}
					}
					break;
					}
				} 
			} else if (type == "completeRegion") {
				if (_kvp.Value.Has("region") && 
				    _kvp.Value.Has("difficulty") )
				{
					// The difficulty must map to something other than E_NONE.
					IMission.eDifficulty difficulty = IMission.CategoryDifficultyStrToEnum(_kvp.Value.Get("difficulty"));
					if(difficulty != IMission.eDifficulty.E_NONE){
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						_container[group].Add(new MissionCompleteRegion( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), difficulty, _kvp.Value.Get("region"), _kvp.Value.Get("rewards")));
					}

				} 
			} else if (type == "get") {
				if (_kvp.Value.Has("category") && 
				    _kvp.Value.Has("item") )
				{
					// Any category other than E_NONE builds a MissionGet_Rune. "amount" is
					// optional and defaults to 1.
					IMission.eGet get = IMission.CategoryGetStrToEnum(_kvp.Value.Get("category"));
					// Como que no me coge el switch el enum, usa  IMission.eGet.E_NONE -> me coge el "E_NONE" sólo...
					if(get != IMission.eGet.E_NONE){
						string group = _kvp.Value.Get("group");
						if (!_container.ContainsKey(group) ) {
							_container.Add(group, new List<IMission>());
						}
						int amount = 1;
						if(_kvp.Value.Has("amount")){
							amount = _kvp.Value.GetAsInt("amount");
						}
						_container[group].Add(new MissionGet_Rune( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.Get("item"), _kvp.Value.Get("rewards"), amount));
					}
					
				} 
			} else if (type == "completeRuneSet") {
				if (_kvp.Value.Has("amount") ) 
				{
					// A missing category becomes "*", the wildcard bonus type.
					string bonusType = "*";
					if(_kvp.Value.Has("category")){
						bonusType = _kvp.Value.Get("category");
					}
					string group = _kvp.Value.Get("group");
					if (!_container.ContainsKey(group) ) {
						_container.Add(group, new List<IMission>());
					}
					_container[group].Add(new MissionCompleteRuneSet( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), bonusType, _kvp.Value.GetAsInt("amount"), _kvp.Value.Get("rewards")));
				} 
			} 
		} 

		
		// Second pass over the same definition. It re-checks the required keys and handles only
		// completeAllDaily, and only for daily missions. An achievement definition with that type
		// is never added.
		if ( _container != null && 
		    _kvp.Value.Has("type") && 
		    _kvp.Value.Has("rewards") &&
		    _kvp.Value.Has("group") && 
		    _kvp.Value.Has("order"))
		{
			bool isTuto = false;
			if (_kvp.Value.Has("tutorial"))
			{
				isTuto = _kvp.Value.GetAsBool("tutorial");
			}
			string type = _kvp.Value.Get("type");
			IMission.eShortcut shortcut = IMission.eShortcut.E_NONE;
			if(_kvp.Value.Has("shortcut"))
			{
				shortcut = IMission.CategoryShortcutStrToEnum(_kvp.Value.Get("shortcut"));
			}
			if (_missionType == IMission.eMissionType.E_MISSION && type == "completeAllDaily") {
				string group = _kvp.Value.Get("group");
				if (!_container.ContainsKey(group) ) {
					_container.Add(group, new List<IMission>());
				}
				_container[group].Add(new MissionCompleteAllDaily( isTuto, shortcut, _missionType, _kvp.Key, _kvp.Value.Get("group"), _kvp.Value.GetAsInt("order", 0), _kvp.Value.Get("rewards")));
			}
		}
		
		
		}
		
	/// <summary>
	/// Sets E_COMPLETED on every mission whose Sku appears in the completed array. Each entry is
	/// stringified and its quotes removed, so "\"m1\"" matches sku m1. Cost is missions × entries.
	/// Missions not in the list keep their current status.
	/// </summary>
	void __setCompleted(ref Dictionary<string, List<IMission>> _container, JSONArray _completed) {
		if (_container != null) {
			// Keys are copied before looping, so the loop never enumerates the dictionary's live
			// key collection.
			var arrays = _container.Keys.ToArray();
			foreach( string key in arrays ) {
				if ( _container.ContainsKey(key) && _container[key] != null ) {
					foreach(IMission mission in _container[key] ) {
						for (int j = 0; j<_completed.Count; j++)
						{
							string str = _completed[j].ToString().Replace("\"", string.Empty);
							if (mission.Sku == str)
							{
								// From server, this mission is completed
								mission.Completed = IMission.eStatus.E_COMPLETED;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only missions still E_IN_PROGRESS are asked to check their goal against the progress tree.
	/// Grantable or completed missions are left untouched. _track is passed straight through to
	/// checkGranted.
	/// </summary>
	void __setGranted(ref Dictionary<string, List<IMission>> _container, JSONNode _progress, bool _track )
	{
		if (_container != null) {
			var arrays = _container.Keys.ToArray();
			foreach( string key in arrays ) {
				if ( _container.ContainsKey(key) && _container[key] != null ) {
					foreach (IMission mission in _container[key] )
					{
						// Only grant missions not granted previously
						if (mission.Completed == IMission.eStatus.E_IN_PROGRESS)
						{
							mission.checkGranted(_progress, _track);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Rebuilds both mission dictionaries from definitions and sorts each group, also pointing the
	/// singleton at this object. New mission objects replace the old ones, so statuses set earlier
	/// by loadPersistence are not carried over here. The progress trees are left as they are.
	/// </summary>
	public override void reloadContent() {
		sInstance = this;

		// Crear list de missions, agruparlo por "group" con list de missions
		mDailyMissions = new Dictionary<string, List<IMission>> ();
		// If no definitions exist for the category, the result is null and the daily dictionary
		// stays empty.
		Dictionary<string, DefinitionNode> defs = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_IN_GAME_MISSIONS);
		if (defs != null) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in defs) {
				__addMission(IMission.eMissionType.E_MISSION, ref mDailyMissions, kvp);
			}
		}

		// Sorting happens after every definition has been added, so a mission's position comes
		// from its "order" value and not from definition order.
		foreach (var element in mDailyMissions) {
			element.Value.Sort(sort);
		}

		
		// Crear list de achievements, agruparlo por "group" con list de achievements
		mAchievements = new Dictionary<string, List<IMission>> ();
		Dictionary<string, DefinitionNode> def = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_IN_GAME_ACHIEVEMENTS);
		if (def != null) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in def) {
				__addMission(IMission.eMissionType.E_ACHIEVEMENT, ref mAchievements, kvp);
			}
		}
		
		foreach (var element in mAchievements) {
			element.Value.Sort(sort);
		}
	}
	
	public static MissionsManager Instance { 
		// Created lazily on first access and registered with SingletonManager. The constructor's
		// reloadContent already sets sInstance to the same object.
		get {
			// no existe el singleton
			if ( sInstance == null ) {
				sInstance = new MissionsManager();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}	

	/// <summary>
	/// Applies saved state: the daily progress tree, completed skus and a reload countdown, plus
	/// achievement progress and completions. It needs the groups built by reloadContent first,
	/// because completions are matched against existing missions. It ends with an untracked grant
	/// check, so missions whose goals are already met become grantable.
	/// </summary>
	public void loadPersistence(JSONNode _dailyMissionsProgress, JSONNode _achievementsProgress) {

		if(_dailyMissionsProgress != null) {
			// DailyMissions
			if (_dailyMissionsProgress["progress"] != null) {
				mDailyMissionsProgress = _dailyMissionsProgress["progress"];
			}
			if (_dailyMissionsProgress["completed"] != null) {
				__setCompleted(ref mDailyMissions, _dailyMissionsProgress["completed"].AsArray);
			}
			if (_dailyMissionsProgress["timeLeft"] != null) {
				// Esto que inicie un countdown
				if ( mGOMissionsTimer == null ) {
					mGOMissionsTimer = new GameObject();
					GameLoop.getThis().makeObjectPersistent(mGOMissionsTimer);
				}
				mGOMissionsTimer.name = "MissionsTimer";
				if ( mGOMissionsTimer.GetComponent<MissionsTimer>() == null ) {
					mGOMissionsTimer.AddComponent<MissionsTimer>();
				}
				// The stored value is scaled by a thousandth before setUp, so 90000 becomes 90.0.
				mGOMissionsTimer.GetComponent<MissionsTimer>().setUp(_dailyMissionsProgress["timeLeft"].AsDouble*.001);
			}
		}
		// Achievements
		if (_achievementsProgress != null && _achievementsProgress["progress"] != null && _achievementsProgress["completed"] != null ) { 
			mAchievementsProgress = _achievementsProgress["progress"];
			__setCompleted( ref mAchievements, _achievementsProgress["completed"].AsArray);
		}

		// Check cleared missions
		__setGranted(false);
	}
	
	/// <summary>
	/// Ensures the path _container[_parent][element][class] exists, creating empty objects and a 0
	/// leaf as needed, then adds 1 to the leaf. On an empty tree the first call leaves
	/// {parent:{E:{C:1}}}, where E and C are the strings from the category converters. A second
	/// call makes the leaf 2.
	/// </summary>
	public static void incElementClassNode(JSONNode _container, string _parent, IMission.eElement _element, IMission.eClass _class) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel: element
		string sElement = IMission.CategoryElementEnumToStr(_element);
		JSONNode node2 = node[sElement];
		if ( node2 == null ) {
			node2 = JSONNode.Parse("{}");
			node[sElement] = node2;
		}
		
		// Tercer nivel: class
		string sClass = IMission.CategoryClassEnumToStr(_class);
		JSONNode node3 = node2[sClass];
		if ( node3 == null ) {
			node3 = new JSONData(0);
			node2[sClass] = node3;
		}	
		
		// Incrementing AsInt writes the new value back into the leaf node, so the tree itself is
		// updated.
		node3.AsInt++;
		
	}
	
	/// <summary>
	/// Same three-level counter, but the type and rarity strings are used as keys exactly as given.
	/// </summary>
	public static void incTypeRarityNode(JSONNode _container, string _parent, string _type, string _rarity) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel: type
		JSONNode node2 = node[_type];
		if ( node2 == null ) {
			node2 = JSONNode.Parse("{}");
			node[_type] = node2;
		}
		
		// Tercer nivel: rarity
		JSONNode node3 = node2[_rarity];
		if ( node3 == null ) {
			node3 = new JSONData(0);
			node2[_rarity] = node3;
		}	
		
		node3.AsInt++;
	}
	
	/// <summary>
	/// Levels here run rank first, then element, which is the reverse of the element/class helper.
	/// The rank is stored as its decimal string, so 3 becomes "3".
	/// </summary>
	public static void incRankElementNode(JSONNode _container, string _parent, IMission.eElement _element, int _rank) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel: rank
		string sRank = _rank.ToString();
		JSONNode node2 = node[sRank];
		if ( node2 == null ) {
			node2 = JSONNode.Parse("{}");
			node[sRank] = node2;
		}
		
		// Tercer nivel: element
		string sElement = IMission.CategoryElementEnumToStr(_element);
		JSONNode node3 = node2[sElement];
		if ( node3 == null ) {
			node3 = new JSONData(0);
			node2[sElement] = node3;
		}
		
		node3.AsInt++;
	}
	/// <summary>
	/// Four levels: parent, then the PVE play-type key, then the dungeon-type key, then the region
	/// string. PVP wins are stored as a plain counter under the PVP key of the same parent, so
	/// "win" holds both kinds.
	/// </summary>
	public static void incPVERegionNode(JSONNode _container, string _parent, IMission.eDungeonType _dungeonType, string _region) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel:
		string sType = IMission.CategoryPlayTypeEnumToStr(IMission.ePlayType.E_PVE);
		JSONNode node2 = node[sType];
		if ( node2 == null ) {
			node2 = JSONNode.Parse("{}");
			node[sType] = node2;
		}
		
		// Tercer nivel: region del dungeon
		string sRegion = IMission.CategoryDungeonTypeEnumToStr(_dungeonType);
		JSONNode node3 = node2[sRegion];
		if ( node3 == null ) {
			node3 = JSONNode.Parse("{}");
			node2[sRegion] = node3;
		}
		
		// Cuarto nivel: Sub región
		string sSubRegion = _region;
		JSONNode node4 = node3[sSubRegion];
		if ( node4 == null ) {
			node4 = new JSONData(0);
			node3[sSubRegion] = node4;
		}
		
		node4.AsInt++;
	}
	/// <summary>
	/// The PVP counter sits directly at the second level, with no dungeon or region split.
	/// </summary>
	public static void incPVP(JSONNode _container, string _parent) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel:
		string sType = IMission.CategoryPlayTypeEnumToStr(IMission.ePlayType.E_PVP);
		JSONNode node2 = node[sType];
		if ( node2 == null ) {
			node2 = new JSONData(0);
			node[sType] = node2;
		}		
		node2.AsInt++;
	}
	/// <summary>
	/// Adds _amount rather than 1. A negative amount lowers the counter.
	/// </summary>
	public static void incInstantTickets(JSONNode _container, string _parent, int _amount) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel:
		string sType = IMission.CategoryItemEnumToStr(IMission.eItem.E_INSTANT_TICKETS);
		JSONNode node2 = node[sType];
		if ( node2 == null ) {
			node2 = new JSONData(0);
			node[sType] = node2;
		}		
		node2.AsInt += _amount;
	}
	
	/// <summary>
	/// Potions go three levels deep: parent, the potion item key, then the size key. The count
	/// rises by _amount.
	/// </summary>
	public static void incPotions(JSONNode _container, string _parent, IMission.ePotion _potionType, int _amount) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel:
		string sItem = IMission.CategoryItemEnumToStr(IMission.eItem.E_POTION);
		JSONNode node2 = node[sItem];
		if ( node2 == null ) {
			node2 = JSONNode.Parse("{}");
			node[sItem] = node2;
		}	
			
		// Tercer nivel: SmallPotion/BigPotion/Elixir
		string sPotion = IMission.CategoryPotionEnumToStr(_potionType);
		JSONNode node3 = node2[sPotion];
		if ( node3 == null ) {
			node3 = new JSONData(0);
			node2[sPotion] = node3;
		}		
		node3.AsInt += _amount;
	}
	
	/// <summary>
	/// Lottery uses the lottery item key, then the lottery-type key, and adds 1 per call.
	/// </summary>
	public static void incLotteries(JSONNode _container, string _parent, IMission.eLotteryType _lotteryType) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel:
		string sItem = IMission.CategoryItemEnumToStr(IMission.eItem.E_LOTTERY);
		JSONNode node2 = node[sItem];
		if ( node2 == null ) {
			node2 = JSONNode.Parse("{}");
			node[sItem] = node2;
		}	
		
		// Tercer nivel: SmallLu/BigLu
		string sLu = IMission.CategoryLotteryEnumToStr(_lotteryType);
		JSONNode node3 = node2[sLu];
		if ( node3 == null ) {
			node3 = new JSONData(0);
			node2[sLu] = node3;
		}		
		node3.AsInt++;
	}
	
	/// <summary>
	/// The gatcha key sits directly under the parent, with no item level in between, which matches
	/// how countGatchas reads it.
	/// </summary>
	public static void incGatcha(JSONNode _container, string _parent, IMission.eGatchaType _gatchaType) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel:
		string sGatcha = IMission.CategoryGatchaEnumToStr(_gatchaType);
		JSONNode node2 = node[sGatcha];
		if ( node2 == null ) {
			node2 = new JSONData(0);
			node[sGatcha] = node2;
		}		
		node2.AsInt++;
	}
	
	/// <summary>
	/// Keeps only the maximum: with 7 stored, setting 5 leaves 7 and setting 9 stores 9. A missing
	/// leaf starts at 0, so a zero or negative amount leaves it at 0.
	/// </summary>
	public static void setAmount(JSONNode _container, string _parent, string _item, int _amount) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel:
		JSONNode node2 = node[_item];
		if ( node2 == null ) {
			node2 = new JSONData(0);
			node[_item] = node2;
		}		
		if (_amount > node2.AsInt) {
			node2.AsInt = _amount;
		}
	}
	
	/// <summary>
	/// Two-level counter that adds 1. It pairs with getAmount, which reads the same path.
	/// </summary>
	public static void incAmount(JSONNode _container, string _parent, string _item) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel:
		JSONNode node2 = node[_item];
		if ( node2 == null ) {
			node2 = new JSONData(0);
			node[_item] = node2;
		}		
		node2.AsInt++;
	}
	
	/// <summary>
	/// Subtracts 1 with no floor. A missing leaf is created at 0 and ends at -1.
	/// </summary>
	public static void decAmount(JSONNode _container, string _parent, string _item) {
		
		// Primer nivel, identificador de mission
		JSONNode node = _container[_parent];
		if ( node == null ) {
			node = JSONNode.Parse("{}");
			_container[_parent] = node;
		}
		
		// Segundo nivel:
		JSONNode node2 = node[_item];
		if ( node2 == null ) {
			node2 = new JSONData(0);
			node[_item] = node2;
		}		
		node2.AsInt--;
	}
	
	/// <summary>
	/// Sums the leaf counters under _parent whose element and class match. E_ANY matches every key
	/// at its level. Given {fire:{a:2,b:3},water:{a:1}}, asking for fire with any class gives 5,
	/// and any element with class a gives 3. Quotes are stripped from each key before it is
	/// compared or used as an index. A null container or a missing parent gives 0.
	/// </summary>
	public static int countElementClassNode(JSONNode _container, string _parent, IMission.eElement _element = IMission.eElement.E_ANY, IMission.eClass _class = IMission.eClass.E_ANY) {
		
		// Llegar al nivel "class"
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null) {
				
				// Filtro del nivel del elemento
				ArrayList elementKeys = node.AsObject.GetKeys();
				for (int i = 0; i < elementKeys.Count; ++i) {
					string elementKey = elementKeys[i].ToString().Replace("\"", string.Empty);
					if (_element == IMission.CategoryElementStrToEnum(elementKey) || _element == IMission.eElement.E_ANY) {
						
						// Filtro del nivel de la specie
						ArrayList classKeys = node[elementKey].AsObject.GetKeys();
						for (int j = 0; j < classKeys.Count; ++j) {
							string classKey = classKeys[j].ToString().Replace("\"", string.Empty);
							if (_class == IMission.CategoryClassStrToEnum(classKey) || _class == IMission.eClass.E_ANY) {
								count += node[elementKey][classKey].AsInt;
							}
						}
					}
				}
			}
		}
		return count;
	}
	
	/// <summary>
	/// Same two-level sum, but it matches raw strings and uses "*" as the wildcard at each level.
	/// </summary>
	public static int countTypeRarityNode(JSONNode _container, string _parent, string _type = "*", string _rarity = "*") {
		
		// Llegar al nivel "rarity"
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null) {
				
				// Filtro del nivel del type
				ArrayList typeKeys = node.AsObject.GetKeys();
				for (int i = 0; i < typeKeys.Count; ++i) {
					string typeKey = typeKeys[i].ToString().Replace("\"", string.Empty);
					if (_type == typeKey || _type == "*") {
						
						// Filtro del nivel de la rarity
						ArrayList rarityKeys = node[typeKey].AsObject.GetKeys();
						for (int j = 0; j < rarityKeys.Count; ++j) {
							string classKey = rarityKeys[j].ToString().Replace("\"", string.Empty);
							if (_rarity == classKey || _rarity == "*") {
								count += node[typeKey][classKey].AsInt;
							}
						}
					}
				}
			}
		}
		return count;
	}
	/// <summary>
	/// The rank must match exactly, with no wildcard, while the element accepts E_ANY. Rank keys
	/// are parsed as integers, as incRankElementNode writes them.
	/// </summary>
	public static int countRankElementNode(JSONNode _container, string _parent, int _rank, IMission.eElement _element = IMission.eElement.E_ANY) {
		
		// Llegar al nivel "element"
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null) {
				
				// Filtro del nivel de los ranks
				ArrayList rankKeys = node.AsObject.GetKeys();
				for (int i = 0; i < rankKeys.Count; ++i) {
					int rankKey = int.Parse(rankKeys[i].ToString().Replace("\"", string.Empty));
					if (_rank == rankKey) {
						
						// Filtro del nivel del elemento
						ArrayList elementKeys = node[rankKey.ToString()].AsObject.GetKeys();
						for (int j = 0; j < elementKeys.Count; ++j) {
							string elementKey = elementKeys[j].ToString().Replace("\"", string.Empty);
							if (_element == IMission.CategoryElementStrToEnum(elementKey) || _element == IMission.eElement.E_ANY) {
								count += node[rankKey.ToString()][elementKey].AsInt;
							}
						}
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Reads only below the PVE key. E_ANY matches every dungeon type and "*" matches every region.
	/// With no PVE data it returns 0.
	/// </summary>
	public static int countPVEDungeonNode(JSONNode _container, string _parent, IMission.eDungeonType _dungeonType, string _region) {
		
		// Llegar al nivel "sub-region"
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null && node[IMission.CategoryPlayTypeEnumToStr(IMission.ePlayType.E_PVE)] != null ) {
				
				// Filtro del nivel de la región del dungeon
				ArrayList regionKeys = node[IMission.CategoryPlayTypeEnumToStr(IMission.ePlayType.E_PVE)].AsObject.GetKeys();
				for (int i = 0; i < regionKeys.Count; ++i) {
					string regionKey = regionKeys[i].ToString().Replace("\"", string.Empty);
					if (_dungeonType == IMission.CategoryDungeonTypeStrToEnum(regionKey) || _dungeonType == IMission.eDungeonType.E_ANY) {
						
						// Filtro del nivel de la sub-region
						ArrayList subRegionKeys = node[IMission.CategoryPlayTypeEnumToStr(IMission.ePlayType.E_PVE)][regionKey].AsObject.GetKeys();
						for (int j = 0; j < subRegionKeys.Count; ++j) {
							string subRegionKey = subRegionKeys[j].ToString().Replace("\"", string.Empty);
							if (_region == subRegionKey || _region == "*") {
								count += node[IMission.CategoryPlayTypeEnumToStr(IMission.ePlayType.E_PVE)][regionKey][subRegionKey].AsInt;
							}
						}
					}
				}
			}
		}
		return count;
	}
	
	/// <summary>
	/// Returns the single PVP counter under _parent, or 0 when it is absent.
	/// </summary>
	public static int countPVPDungeonNode(JSONNode _container, string _parent) {		
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null && node[IMission.CategoryPlayTypeEnumToStr(IMission.ePlayType.E_PVP)] != null ) {
				count += node[IMission.CategoryPlayTypeEnumToStr(IMission.ePlayType.E_PVP)].AsInt;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Returns the instant-ticket counter, or 0 when the parent or the key is missing.
	/// </summary>
	public static int countInstantTickets(JSONNode _container, string _parent) {
		
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null && node[IMission.CategoryItemEnumToStr(IMission.eItem.E_INSTANT_TICKETS)] != null ) {
				count += node[IMission.CategoryItemEnumToStr(IMission.eItem.E_INSTANT_TICKETS)].AsInt;
			}
		}
		return count;
	}
	
	/// <summary>
	/// Sums potion counts for one size, or for every size when given E_ANY.
	/// </summary>
	public static int countPotions(JSONNode _container, string _parent, IMission.ePotion _potionType) {
		
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null && node[IMission.CategoryItemEnumToStr(IMission.eItem.E_POTION)] != null ) {
				
				// Filtro del nivel del tipo de poción
				ArrayList potionKeys = node[IMission.CategoryItemEnumToStr(IMission.eItem.E_POTION)].AsObject.GetKeys();
				for (int i = 0; i < potionKeys.Count; ++i) {
					string potionKey = potionKeys[i].ToString().Replace("\"", string.Empty);
					if (_potionType == IMission.CategoryPotionStrToEnum(potionKey) || _potionType == IMission.ePotion.E_ANY) {
						count += node[IMission.CategoryItemEnumToStr(IMission.eItem.E_POTION)][potionKey].AsInt;
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Sums lottery counts for one type, or for every type when given E_ANY.
	/// </summary>
	public static int countLottery(JSONNode _container, string _parent, IMission.eLotteryType _lotteryType) {
		
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null && node[IMission.CategoryItemEnumToStr(IMission.eItem.E_LOTTERY)] != null ) {
				
				// Filtro del nivel del tipo de lotería
				ArrayList lotteryKeys = node[IMission.CategoryItemEnumToStr(IMission.eItem.E_LOTTERY)].AsObject.GetKeys();
				for (int i = 0; i < lotteryKeys.Count; ++i) {
					string lotteryKey = lotteryKeys[i].ToString().Replace("\"", string.Empty);
					if (_lotteryType == IMission.CategoryLotteryStrToEnum(lotteryKey) || _lotteryType == IMission.eLotteryType.E_ANY) {
						count += node[IMission.CategoryItemEnumToStr(IMission.eItem.E_LOTTERY)][lotteryKey].AsInt;
					}
				}
			}
		}
		return count;		
	}
	
	/// <summary>
	/// Sums the gatcha counters stored directly under _parent, with E_ANY covering all of them.
	/// </summary>
	public static int countGatchas(JSONNode _container, string _parent, IMission.eGatchaType _gatchaType) {
		
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null) {
				
				// Filtro del nivel del tipo de gatcha
				ArrayList gatchaKeys = node.AsObject.GetKeys();
				for (int i = 0; i < gatchaKeys.Count; ++i) {
					string gatchaKey = gatchaKeys[i].ToString().Replace("\"", string.Empty);
					if (_gatchaType == IMission.CategoryGatchaStrToEnum(gatchaKey) || _gatchaType == IMission.eGatchaType.E_ANY) {
						count += node[gatchaKey].AsInt;
					}
				}
			}
		}
		return count;
	}	
	
	/// <summary>
	/// Reads one two-level leaf, or 0 when any level is missing. It serves the trees written by
	/// setAmount, incAmount and decAmount.
	/// </summary>
	public static int getAmount(JSONNode _container, string _parent, string _item) {
		
		int count = 0;
		if (_container != null) {
			JSONNode node = _container[_parent];
			if (node != null) {
				JSONNode node2 = node[_item];
				if (node2 != null) {
					count = node2.AsInt;
				}
			}
		}
		return count;
	}
	
	/// <summary>
	/// Records the summon in each progress tree that is loaded.
	/// </summary>
	void __summonCreature(IMission.eElement _element, IMission.eClass _class) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incElementClassNode(mDailyMissionsProgress, "summonCreature", _element, _class);			
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incElementClassNode(mAchievementsProgress, "summonCreature", _element, _class);			
		}
	}

	/// <summary>
	/// Looks up the creature and converts its element and class. If either maps to E_ANY, or the id
	/// is unknown, nothing is recorded and no grant check runs.
	/// </summary>
	public void summonCreature( string _creatureID) {
		
		CreatureData data = CreatureManager.Instance.get(_creatureID);
		if (data != null) {
			// Sacarme sku a CreatureData
			IMission.eElement elem = IMission.CategoryElementStrToEnum(data.Element);
			if (elem == IMission.eElement.E_ANY) {
				return;
			}
			IMission.eClass charClass = IMission.CategoryClassStrToEnum(data.Class);
			if (charClass == IMission.eClass.E_ANY) {
				return;
			}
			__summonCreature(elem, charClass);
			__setGranted(true);
		}
		
	}
	
	/// <summary>
	/// Records the obtained creature in each progress tree that is loaded.
	/// </summary>
	void __obtainCreature(IMission.eElement _element, IMission.eClass _class) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incElementClassNode(mDailyMissionsProgress, "obtainCreature", _element, _class);			
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incElementClassNode(mAchievementsProgress, "obtainCreature", _element, _class);			
		}
	}
	
	/// <summary>
	/// Same lookup and E_ANY early exits as summonCreature, recorded under "obtainCreature".
	/// </summary>
	public void obtainCreature( string _creatureID) {
		
		CreatureData data = CreatureManager.Instance.get(_creatureID);
		if (data != null) {
			// Sacarme sku a CreatureData
			IMission.eElement elem = IMission.CategoryElementStrToEnum(data.Element);
			if (elem == IMission.eElement.E_ANY) {
				return;
			}
			IMission.eClass charClass = IMission.CategoryClassStrToEnum(data.Class);
			if (charClass == IMission.eClass.E_ANY) {
				return;
			}
			__obtainCreature(elem, charClass);
			__setGranted(true);
		}
		
	}
	
	/// <summary>
	/// Records the rune's type and rarity in each progress tree that is loaded.
	/// </summary>
	void __obtainRune(string _type, string _rarity) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incTypeRarityNode(mDailyMissionsProgress, "obtainRune", _type, _rarity);			
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incTypeRarityNode(mAchievementsProgress, "obtainRune", _type, _rarity);			
		}
	}
	
	/// <summary>
	/// Records the rune's type and rarity skus. An unknown rune id does nothing.
	/// </summary>
	public void obtainRune( string _runeID) {
		RuneManager.TRune rune = RuneManager.Instance.getRune(_runeID);
		if (rune != null) {
			__obtainRune(rune.TypeSku, rune.RaritySku);
			__setGranted(true);
		}
	}
	
	/// <summary>
	/// Records the evolution in each progress tree that is loaded.
	/// </summary>
	void __evolveCreature(IMission.eElement _element, IMission.eClass _class) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incElementClassNode(mDailyMissionsProgress, "evolveCreature", _element, _class);			
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incElementClassNode(mAchievementsProgress, "evolveCreature", _element, _class);			
		}
	}
	
	/// <summary>
	/// Same lookup and early exits as summonCreature, recorded under "evolveCreature".
	/// </summary>
	public void evolveCreature( string _creatureID) {
		
		CreatureData data = CreatureManager.Instance.get(_creatureID);
		if (data != null) {
			// Sacarme sku a CreatureData
			IMission.eElement elem = IMission.CategoryElementStrToEnum(data.Element);
			if (elem == IMission.eElement.E_ANY) {
				return;
			}
			IMission.eClass charClass = IMission.CategoryClassStrToEnum(data.Class);
			if (charClass == IMission.eClass.E_ANY) {
				return;
			}
			__evolveCreature(elem, charClass);
			__setGranted(true);
		}
		
	}
	
	/// <summary>
	/// Records the rank-up in each progress tree that is loaded.
	/// </summary>
	void __rankUpCreature(IMission.eElement _element, int _rank) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incRankElementNode(mDailyMissionsProgress, "rankUpCreature", _element, _rank);			
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incRankElementNode(mAchievementsProgress, "rankUpCreature", _element, _rank);			
		}
	}
	
	/// <summary>
	/// Only the element is validated here; the class is not read.
	/// </summary>
	public void rankUpCreature( string _creatureID) {
		
		CreatureData data = CreatureManager.Instance.get(_creatureID);
		if (data != null) {
			// Sacarme sku a CreatureData
			IMission.eElement elem = IMission.CategoryElementStrToEnum(data.Element);
			if (elem == IMission.eElement.E_ANY) {
				return;
			}
			// So rank is the next, +1
			__rankUpCreature(elem, data.Rank+1);
			__setGranted(true);
		}
		
	}


	/// <summary>
	/// Records the win under its dungeon type and region, then runs a tracked grant check even if
	/// neither tree is loaded.
	/// </summary>
	public void winPVE(IMission.eDungeonType _dungeonType, string _region) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incPVERegionNode(mDailyMissionsProgress, "win", _dungeonType, _region);
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incPVERegionNode(mAchievementsProgress, "win", _dungeonType, _region);
		}

		__setGranted(true);
	}
	
	/// <summary>
	/// Adds 1 to the PVP counter under "win" in each loaded tree.
	/// </summary>
	public void winPVP() { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incPVP(mDailyMissionsProgress, "win");
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incPVP(mAchievementsProgress, "win");
		}
		
		__setGranted(true);
	}

	/// <summary>
	/// Same as winPVE, but counted under "fight".
	/// </summary>
	public void fightPVE(IMission.eDungeonType _dungeonType, string _region) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incPVERegionNode(mDailyMissionsProgress, "fight", _dungeonType, _region);
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incPVERegionNode(mAchievementsProgress, "fight", _dungeonType, _region);
		}
		
		__setGranted(true);
	}
	
	/// <summary>
	/// Adds 1 to the PVP counter under "fight" in each loaded tree.
	/// </summary>
	public void fightPVP() 
	{ 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incPVP(mDailyMissionsProgress, "fight");
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incPVP(mAchievementsProgress, "fight");
		}

		__setGranted(true);
	}
	/// <summary>
	/// Adds the whole used amount at once, rather than 1 per ticket.
	/// </summary>
	public void useInstantTickets(int _amount) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incInstantTickets(mDailyMissionsProgress, "useItem", _amount);
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incInstantTickets(mAchievementsProgress, "useItem", _amount);
		}

		__setGranted(true);
	}

	/// <summary>
	/// incBonus and decBonus move the same "completeRuneSet" counter up and down by 1, so the
	/// stored value reflects the current count rather than a running total of completions.
	/// </summary>
	public void incBonus(string _bonusType) {

		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incAmount(mDailyMissionsProgress, "completeRuneSet", _bonusType);
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incAmount(mAchievementsProgress, "completeRuneSet", _bonusType);
		}
		
		__setGranted(true);	
	}

	public void decBonus(string _bonusType) {
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			decAmount(mDailyMissionsProgress, "completeRuneSet", _bonusType);
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			decAmount(mAchievementsProgress, "completeRuneSet", _bonusType);
		}
		
		__setGranted(true);	
	}

	/// <summary>
	/// Maps the potion's size onto the mission's potion enum, then adds _amount. A size not listed
	/// keeps E_ANY and is recorded under that key. An unknown sku records nothing and skips the
	/// grant check.
	/// </summary>
	public void usePotions(string _sku, int _amount) { 
		
		PotionsManager.TPotionUsage _potion = PotionsManager.Instance.get(_sku);
		if ( _potion != null ) {

			// Size Type to IMission Type
			IMission.ePotion pot = IMission.ePotion.E_ANY;
			switch (_potion.Size) {
			case PotionsManager.eSize.E_BIG:
				pot = IMission.ePotion.E_BIG;
				break;
			case PotionsManager.eSize.E_MEDIUM:
				pot = IMission.ePotion.E_MEDIUM;
				break;
			case PotionsManager.eSize.E_SMALL:
				pot = IMission.ePotion.E_SMALL;
				break;
			}

			// Si se tiene que recompensar la mission diaria:
			if (mDailyMissionsProgress != null)  {
				incPotions(mDailyMissionsProgress, "useItem", pot, _amount);
			}
			
			// Si se tiene que recompensar el achievement:
			if (mAchievementsProgress != null)  {
				incPotions(mAchievementsProgress, "useItem", pot, _amount);
			}
			
			__setGranted(true);
		}
	}
	
	public void useLottery(IMission.eLotteryType _lotteryType) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incLotteries(mDailyMissionsProgress, "useItem", _lotteryType);
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incLotteries(mAchievementsProgress, "useItem", _lotteryType);
		}
		
		__setGranted(true);
	}
	
	public void useGatcha(IMission.eGatchaType _gatchaType) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incGatcha(mDailyMissionsProgress, "useGatcha", _gatchaType);
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incGatcha(mAchievementsProgress, "useGatcha", _gatchaType);
		}
		
		__setGranted(true);
	}
	
	/// <summary>
	/// Stores the highest avatar level seen, so reporting a lower level never lowers the stored
	/// value.
	/// </summary>
	public void setAvatarLevel(int _level) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			setAmount(mDailyMissionsProgress, "reachLevel", IMission.CategoryLevelOfEnumToStr(IMission.eReachLevelOf.E_AVATAR), _level);
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			setAmount(mAchievementsProgress, "reachLevel", IMission.CategoryLevelOfEnumToStr(IMission.eReachLevelOf.E_AVATAR), _level);
		}
		
		__setGranted(true);
	}
	
	/// <summary>
	/// Stores the highest rune level reported, using the same max rule.
	/// </summary>
	public void setRuneLevel(int _level) { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			setAmount(mDailyMissionsProgress, "reachLevel", IMission.CategoryLevelOfEnumToStr(IMission.eReachLevelOf.E_RUNE), _level);
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			setAmount(mAchievementsProgress, "reachLevel", IMission.CategoryLevelOfEnumToStr(IMission.eReachLevelOf.E_RUNE), _level);
		}
		
		__setGranted(true);
	}
	
	
	/// <summary>
	/// Adds 1 to the rune-upgrade counter under "upgrade".
	/// </summary>
	public void upgradeRune() { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incAmount(mDailyMissionsProgress, "upgrade", IMission.CategoryUpgradeEnumToStr(IMission.eUpgradeType.E_RUNE));
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incAmount(mAchievementsProgress, "upgrade", IMission.CategoryUpgradeEnumToStr(IMission.eUpgradeType.E_RUNE));
		}
		
		__setGranted(true);
	}
	
	/// <summary>
	/// Adds 1 to the spell-upgrade counter under "upgrade".
	/// </summary>
	public void upgradeSpell() { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incAmount(mDailyMissionsProgress, "upgrade", IMission.CategoryUpgradeEnumToStr(IMission.eUpgradeType.E_SPELL));
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incAmount(mAchievementsProgress, "upgrade", IMission.CategoryUpgradeEnumToStr(IMission.eUpgradeType.E_SPELL));
		}
		
		__setGranted(true);
	}
	
	/// <summary>
	/// Adds 1 to the all-spells upgrade counter under "upgrade".
	/// </summary>
	public void upgradeAllSpells() { 
		
		// Si se tiene que recompensar la mission diaria:
		if (mDailyMissionsProgress != null)  {
			incAmount(mDailyMissionsProgress, "upgrade", IMission.CategoryUpgradeEnumToStr(IMission.eUpgradeType.E_ALL_SPELLS));
		}
		
		// Si se tiene que recompensar el achievement:
		if (mAchievementsProgress != null)  {
			incAmount(mAchievementsProgress, "upgrade", IMission.CategoryUpgradeEnumToStr(IMission.eUpgradeType.E_ALL_SPELLS));
		}
		
		__setGranted(true);
	}

	/// <summary>
	/// Re-runs the tracked grant check without changing any progress.
	/// </summary>
	public void checkMissions() {
		__setGranted(true);
	}

	/// <summary>
	/// Achievements are checked before daily missions. Event methods pass true and loadPersistence
	/// passes false.
	/// </summary>
	void __setGranted(bool _track = true) {
		
		__setGranted(ref mAchievements, mAchievementsProgress, _track);
		__setGranted(ref mDailyMissions, mDailyMissionsProgress, _track);
		
	}

	/// <summary>
	/// E_IN_PROGRESS and E_CAN_BE_GRANTED are true when any mission matches. E_COMPLETED is true
	/// only when the list is non-empty and every mission is completed. An empty list, a null list
	/// or any other status gives false.
	/// </summary>
	private bool __isInStatus(List<IMission> _missions, IMission.eStatus _status) {
		if (_missions != null) {
			switch(_status) {
			case IMission.eStatus.E_IN_PROGRESS: {
				if (_missions.Count > 0) {
					bool found = false;
					foreach (IMission mission in _missions) {
						if (mission.Completed == IMission.eStatus.E_IN_PROGRESS) {
							found = true;
							break;
						}
					}
					return found;
				}
				break;
			}
			case IMission.eStatus.E_CAN_BE_GRANTED: {
				foreach (IMission mission in _missions) {
					if (mission.Completed == IMission.eStatus.E_CAN_BE_GRANTED) {
						return true;
					}
				}
				break;
			}
			case IMission.eStatus.E_COMPLETED: {
				if (_missions.Count > 0) {
					bool found = true;
					foreach (IMission mission in _missions) {
						if (mission.Completed != IMission.eStatus.E_COMPLETED) {
							found = false;
							break;
						}
					}
					return found;
				}
				break;
			}
			}
		}
		return false;
	}

	/// <summary>
	/// For in-progress and grantable statuses it returns the first match in Order. For E_COMPLETED
	/// it returns the last mission without checking its status, relying on __isInStatus having
	/// already confirmed the whole group is complete.
	/// </summary>
	private IMission __getFirstInStatus(List<IMission> _missions, IMission.eStatus _status) {
		if (_missions != null) {
			switch(_status) {
			case IMission.eStatus.E_IN_PROGRESS: {
				foreach (IMission mission in _missions) {
					if (mission.Completed == IMission.eStatus.E_IN_PROGRESS) {
						return mission;
					}
				}
				break;
			}
			case IMission.eStatus.E_CAN_BE_GRANTED: {
				foreach (IMission mission in _missions) {
					if (mission.Completed == IMission.eStatus.E_CAN_BE_GRANTED) {
						return mission;
					}
				}
				break;
			}
			case IMission.eStatus.E_COMPLETED: {
				if (_missions.Count > 0) {
					return _missions[_missions.Count-1];
				}
				break;
			}
			}
		}
		return null;
	}

	/// <summary>
	/// Gives at most one achievement per group. When no tutorial achievement is grantable or in
	/// progress, every group can contribute. Otherwise only tutorial achievements are returned, so
	/// the tutorial is shown first.
	/// </summary>
	public List<IMission> getAchievements(IMission.eStatus _status) {
		List<IMission> missions = new List<IMission>();
		if ( !haveToCollectOrInProgress(IMission.eMissionType.E_ACHIEVEMENT, true)) {
			if (mAchievements != null) {
				List<string> keys = mAchievements.Keys.ToList();
				foreach (var key in keys) {
					if (__isInStatus( mAchievements[key], _status) ) {
						IMission mis = __getFirstInStatus(mAchievements[key], _status);
						if (mis != null) {
							missions.Add(mis);
						}
					}				
				}
			}
		} else {
			if (mAchievements != null) {
				bool added = false;
				List<string> keys = mAchievements.Keys.ToList();
				foreach (var key in keys) {
					if (__isInStatus( mAchievements[key], _status) ) {
						IMission mis = __getFirstInStatus(mAchievements[key], _status);
						if (mis != null) {
							if (mis.IsTutorial) {							
								if (mis.Completed == IMission.eStatus.E_IN_PROGRESS) {
									// Among tutorial achievements only one in-progress entry is
									// added, the first reached in dictionary order. Grantable or
									// completed tutorial entries are all added.
									if (!added) {
										missions.Add(mis);
										added = true;
									}
								} else {
									missions.Add(mis);
								}
							}
						}
					}				
				}
			}
		}
		return missions;
	}

	/// <summary>
	/// Gives at most one daily mission per group, namely the first one in that group with the
	/// requested status.
	/// </summary>
	public List<IMission> getMissions(IMission.eStatus _status) {
		List<IMission> missions = new List<IMission>();
		if (mDailyMissions != null) {
			List<string> keys = mDailyMissions.Keys.ToList();
			foreach (var key in keys) {
				if (__isInStatus( mDailyMissions[key], _status) ) {
					IMission mis = __getFirstInStatus(mDailyMissions[key], _status);
					if (mis != null) {
						missions.Add(mis);
					}
				}				
			}
		}
		return missions;
	}

	/// <summary>
	/// Returns true when the mission's group holds more than one mission. Missions are matched by
	/// reference, so an equal copy is not found, and a mission that is not found gives false.
	/// </summary>
	public bool isInGroup(IMission _mission) {
		
		Dictionary<string, List<IMission>> collection = null; 
		switch (_mission.MissionType) {
		case IMission.eMissionType.E_ACHIEVEMENT: {
			collection = mAchievements;
			break;
		}
		case IMission.eMissionType.E_MISSION: {
			collection = mDailyMissions;
			break;
		}
		}
		
		if (collection != null) {
			foreach (KeyValuePair<string, List<IMission>> pair in collection) {
				foreach (IMission mission in pair.Value) {
					if (mission == _mission) {
						if (pair.Value.Count > 1) {
							return true;
						}
						return false;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the live internal list of the group containing the sku, so changes made by the
	/// caller affect this manager. Achievements are searched before daily missions, and an unknown
	/// sku gives null.
	/// </summary>
	public List<IMission> get(string _sku) {
		if (mAchievements != null) {
			foreach (KeyValuePair<string, List<IMission>> pair in mAchievements) {
				foreach (IMission mission in pair.Value) {
					if (mission.Sku == _sku) {
						return pair.Value;
					}
				}
			}
		}
		if (mDailyMissions != null) {
			foreach (KeyValuePair<string, List<IMission>> pair in mDailyMissions) {
				foreach (IMission mission in pair.Value) {
					if (mission.Sku == _sku) {
						return pair.Value;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Only daily state is cleared: the progress tree becomes an empty object and each daily
	/// mission is reset. Achievements are left as they are. After this call the daily tree is no
	/// longer null, so events start recording into it.
	/// </summary>
	public void resetMissions() {
		mDailyMissionsProgress = JSONNode.Parse("{}");
		if (mDailyMissions != null) {
			foreach (KeyValuePair<string, List<IMission>> pair in mDailyMissions) {
				if (pair.Value != null) {
					foreach (IMission mission in pair.Value) {
						if (mission != null) {
							mission.reset();
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Empty until a "timeLeft" has created the timer.
	/// </summary>
	public string getReloadTime() {
		if (mGOMissionsTimer != null) {
			return mGOMissionsTimer.GetComponent<MissionsTimer> ().getReloadTime();
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns true at the first mission that is grantable or in progress. With _onlyTuto, only
	/// tutorial missions count. An unhandled mission type leaves the collection null and gives
	/// false.
	/// </summary>
	public bool haveToCollectOrInProgress(IMission.eMissionType _missionType, bool _onlyTuto = false) {
		Dictionary<string, List<IMission>> collection = null; 
		switch (_missionType) {
		case IMission.eMissionType.E_ACHIEVEMENT: {
			collection = mAchievements;
			break;
		}
		case IMission.eMissionType.E_MISSION: {
			collection = mDailyMissions;
			break;
		}
		}
		
		if (collection != null) {
			foreach (KeyValuePair<string, List<IMission>> pair in collection) {
				if (pair.Value != null) {
					foreach (IMission mission in pair.Value) {
						if (mission != null) {
							if(_onlyTuto){
								if (mission.Completed == IMission.eStatus.E_CAN_BE_GRANTED || mission.Completed == IMission.eStatus.E_IN_PROGRESS) {
									if(mission.IsTutorial){
										return true;
									}
								}
							}else{
								if (mission.Completed == IMission.eStatus.E_CAN_BE_GRANTED || mission.Completed == IMission.eStatus.E_IN_PROGRESS) {
									return true;
								}
							}
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same scan as haveToCollectOrInProgress, but only the grantable status counts.
	/// </summary>
	public bool haveToCollect(IMission.eMissionType _missionType, bool _onlyTuto = false) {
		Dictionary<string, List<IMission>> collection = null; 
		switch (_missionType) {
		case IMission.eMissionType.E_ACHIEVEMENT: {
			collection = mAchievements;
			break;
		}
		case IMission.eMissionType.E_MISSION: {
			collection = mDailyMissions;
			break;
		}
		}
		
		if (collection != null) {
			foreach (KeyValuePair<string, List<IMission>> pair in collection) {
				if (pair.Value != null) {
					foreach (IMission mission in pair.Value) {
						if (mission != null) {
							if(_onlyTuto){
								if (mission.Completed == IMission.eStatus.E_CAN_BE_GRANTED) {
									if(mission.IsTutorial){
										return true;
									}
								}
							}else{
								if (mission.Completed == IMission.eStatus.E_CAN_BE_GRANTED) {
									return true;
								}
							}
						}
					}
				}
			}
		}
		return false;
	}

	// Mission notification: funcionalidad de mostrar notificaciones cuando se igancian misiones
	public void showInGameNotificationWhenCompleted(IMission _mission) {
		// Each sku triggers a notification at most once ever, tracked in a persisted
		// comma-separated list. For example, "a,b" followed by mission c is saved as "a,b,c" and
		// c's type is queued. Calling again with c does nothing.
		if (_mission != null) {
			bool show = false;
			string shownMissions = PersistenceManager.Instance.MissionsShown;
			// An empty list is handled apart from the split, because splitting "" gives one empty
			// entry and would need a leading comma check.
			if (shownMissions.Length == 0) {
				show = true;
			} else {
				List<string> missions = shownMissions.Split(',').ToList();
				if (!missions.Contains(_mission.Sku)) {
					show = true;
				}
			}
			if(show)
			{
				// Almacenar la misión lograda
				if (shownMissions.Length != 0)
				{
					shownMissions += ",";
				}
				shownMissions += _mission.Sku;
				PersistenceManager.Instance.MissionsShown = shownMissions;

				if (mLastMissionTypes == null) {
					mLastMissionTypes = new List<IMission.eMissionType>();
				}
				mLastMissionTypes.Add(_mission.MissionType);
			}
		}
	}
	
	// handle notifications
	public void update() {
		// Advances at most one state per call, so it has to be called repeatedly. The cycle is:
		// queue non-empty, then load and show the popup, then wait for the timer, then destroy the
		// popup, then return to idle and pick up the next queued type.
		switch (mState) {
		case eVisualNotificationState.E_NOT_SHOWN: {
			if (mLastMissionTypes != null) {
				if (mLastMissionTypes.Count > 0) {
					mState = eVisualNotificationState.E_NEED_TO_SHOW;	
				}
			}
			break;
		}
		case eVisualNotificationState.E_NEED_TO_SHOW: {
			// Solo se muestra cuando se permiten notificaciones
			if (mCanShowNotifications) {
				// After Destroy, Unity's null comparison reports the popup as null, so the next
				// notification can be created. If the prefab fails to load, the state stays put
				// and the load is retried on the next call.
				if ( mGONotification == null ) {
					GameObject prefab = (GameObject)Resources.Load("UI/Prefabs/Screens & Popups/AchievementCompleted");
					if ( prefab != null ) {
						mGONotification = GameObject.Instantiate(prefab) as GameObject;
						UIManager.Instance.addElementToLayer(mGONotification, UIManager.eUILayer.E_FRONT_UI);
						// Configures the popup with the oldest queued type, which is removed from
						// the queue only after the popup has been created.
						mGONotification.GetComponent<AchievementCompleted>().configure(mLastMissionTypes[0]);
						UIUtils.uiTrigger(string.Empty, mGONotification);
						
						// Lanzar timer
						mState = eVisualNotificationState.E_SHOWING;
						mCrono = new Crono(4.0f);
						
						// Marcar elementos como ya mostrados
						mLastMissionTypes.RemoveAt(0);
					}
				}
			}
			break;
		}
		case eVisualNotificationState.E_SHOWING: {
			// Esperar hasta que se pase el tiempo para quitarlo
			if (mCrono != null && mCrono.Finished) 
			{
				mState = eVisualNotificationState.E_NEED_TO_HIDE;
			}
			break;
		}
		case eVisualNotificationState.E_NEED_TO_HIDE: {
			// Returning to E_NOT_SHOWN lets the next call notice any remaining queued types and
			// show them one after another.
			Object.Destroy( mGONotification );
			mState = eVisualNotificationState.E_NOT_SHOWN;
			break;
		}
		}
	}

}
