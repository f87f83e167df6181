/*
 * Turns reward description strings into lists of processed reward objects, rolls their random
 * drops, and then merges, orders, displays, credits and tracks them. getRewardsDict parses
 * ';'-separated "type:value" entries in five passes into per-type dictionaries. It draws from
 * RandomMD5 through __filterProbs and a per-entry amount roll, expands pattern drops through
 * PatternRewardManager and RuneManager, and returns one flat list. joinRewards folds duplicates
 * into their first occurrence and sortRewards rebuilds the list in display order; addRewardsToBox
 * and the list overload of addLoot run both on a copy before they instantiate prefabs from
 * Resources and attach tooltips. getRewards credits processed rewards to the player's managers,
 * and trackRewards reads current totals from the same managers, so its place relative to
 * getRewards changes what it reports.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// Holds no instance state; every method is static and works on the lists, dictionaries and strings
/// passed in, or on manager singletons reached through their Instance properties.
/// </summary>
public class UIRewardsHelper
{
	public static List<IProcessedReward> sTempRewards = new List<IProcessedReward>();

	//-----------------------------------------------
	// Methods
	//-----------------------------------------------
	private static void __incLevel()
	{
	}

	/// <summary>
	/// Chooses the prefab that __create loads. addRewardsToBox merges and sorts the list for every
	/// value except E_BIG.
	/// </summary>
	public enum eUIType
	{
		/// <summary>
		/// Only E_INLINE has an explicit value; the rest count up from it, so E_GRID is 1 and E_BIG
		/// is 5.
		/// </summary>
		E_INLINE = 0,
		E_GRID,
		E_FLAG,
		E_GRID_NAME,
		E_GRID_AMOUNT,
		E_BIG
	}

	/// <summary>
	/// Returns null when the type has no prefab name or the prefab is not found under Resources;
	/// callers must check.
	/// </summary>
	private static GameObject __create(eUIType _uiType)
	{
		// An unlisted value, such as an int cast to eUIType outside the six members, leaves this
		// empty, so no load is attempted.
		string lsPrefab = string.Empty;
		switch (_uiType)
		{
		case eUIType.E_INLINE:		lsPrefab = "RewardInline";			break;
		case eUIType.E_GRID:		lsPrefab = "RewardGrid";			break;
		case eUIType.E_FLAG:		lsPrefab = "RewardFlag";			break;
		case eUIType.E_GRID_NAME:	lsPrefab = "RewardGridItemName";	break;
		case eUIType.E_GRID_AMOUNT:	lsPrefab = "RewardGridItemAmount";	break;
		case eUIType.E_BIG:			lsPrefab = "RewardBig";				break;
		}
		GameObject lRet = null;
		if (lsPrefab != string.Empty)
		{
			// Loads from "UI/Prefabs/Rewards/" plus the name. Resources.Load gives null for a
			// missing asset, and casting null to GameObject is allowed, so the check below catches
			// it.
			GameObject lPrefab = (GameObject)Resources.Load("UI/Prefabs/Rewards/" + lsPrefab);
			if (lPrefab != null)
			{
				// The clone is created with no parent; callers place it themselves, for example
				// through ScrollBox.add in addRewardsToBox.
				lRet = (GameObject)MonoBehaviour.Instantiate(lPrefab);
				// Translation runs right after instantiation, so labels are localized before
				// configure sets the values.
				UIUtils.autoTranslate(lRet);
			}
		}
		return lRet;
	}

	/// <summary>
	/// _sku: used only by rewards that are identified by a sku
	/// </summary>
	public static GameObject create(eUIType _uiType, IUIReward.eRewardType _rewardType, int _amount, string _name, string _sku = "")
	{
		GameObject lRet = __create(_uiType);
		// A prefab without a Reward component is still returned, but unconfigured.
		if (lRet != null 
		    && lRet.GetComponent<Reward>() != null)
		{
			// The sku is passed as given; callers of non-sku types leave the default empty string.
			lRet.GetComponent<Reward>().configure(_rewardType, _amount, _name, _sku);
		}
		return lRet;
	}

	/// <summary>
	/// Copies the list so joining and sorting do not reorder the caller's list; the reward objects
	/// themselves are shared. E_BIG shows the rewards as given, without merging or ordering.
	/// </summary>
	public static void addRewardsToBox(ScrollBox _box, List<IProcessedReward> _rewards, eUIType _uiType, GameObject _goTooltipAnchor)
	{
		// Copying means joinRewards and sortRewards only remove entries from this list. Amounts
		// are still summed into the shared objects, so the caller's first reward of each kind ends
		// up holding the merged total.
		List<IProcessedReward> lRewards = new List<IProcessedReward>();
		foreach (IProcessedReward lReward in _rewards)
		{
			lRewards.Add (lReward);
		}
		// Any eUIType not listed here is shown unmerged and in the given order, as E_BIG is.
		if (_uiType == eUIType.E_GRID 
		    || _uiType == eUIType.E_INLINE
		    || _uiType == eUIType.E_GRID_AMOUNT
		    || _uiType == eUIType.E_GRID_NAME
		    || _uiType == eUIType.E_FLAG)
		{
			// Merging runs first so each merged total is placed once by the sort. For example SC
			// 10, creature A, SC 5 become SC 15 and creature A after joining, and creature A then
			// SC 15 after sorting.
			joinRewards(ref lRewards);
			// sortRewards keeps only the types it moves; a reward of any other type, or a generic
			// chest, stone or stone part whose sku matches no size, is dropped here and gets no
			// entry.
			sortRewards(ref lRewards);
		}
		foreach (IProcessedReward lReward in lRewards)
		{
			GameObject lGo = null;
			// Each case casts to the processed class for its type and passes Amount and TID, plus
			// a sku where the type has one. A type with no case, such as E_ENERGY_MAX, leaves lGo
			// null, so nothing is added for it.
			switch (lReward.Type)
			{
			case IUIReward.eRewardType.E_ENERGY:
				TProcessedRewardEnergy lEnergy = (TProcessedRewardEnergy)lReward;
				lGo = create(_uiType, lReward.Type, lEnergy.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_SC_VICTORY:
				TProcessedRewardSCVictory lSCVictory = (TProcessedRewardSCVictory)lReward;
				lGo = create(_uiType, lReward.Type, lSCVictory.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_SC_WAVE:
				TProcessedRewardSCWave lSCWave = (TProcessedRewardSCWave)lReward;
				lGo = create(_uiType, lReward.Type, lSCWave.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_SC:
				TProcessedRewardSC lSC = (TProcessedRewardSC)lReward;
				lGo = create(_uiType, lReward.Type, lSC.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_XP_VICTORY:
				TProcessedRewardXPVictory lXPVictory = (TProcessedRewardXPVictory)lReward;
				lGo = create(_uiType, lReward.Type, lXPVictory.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_XP_WAVE:
				TProcessedRewardXPWave lXPWave = (TProcessedRewardXPWave)lReward;
				lGo = create(_uiType, lReward.Type, lXPWave.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_XP:
				TProcessedRewardXP lXP = (TProcessedRewardXP)lReward;
				lGo = create(_uiType, lReward.Type, lXP.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_XP_AVATAR:
				TProcessedRewardXP lXPAvatar = (TProcessedRewardXP)lReward;
				lGo = create(_uiType, lReward.Type, lXPAvatar.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_HC:
				TProcessedRewardHC lHC = (TProcessedRewardHC)lReward;
				lGo = create(_uiType, lReward.Type, lHC.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_CREATURE:
				TProcessedRewardCreature lCreature = (TProcessedRewardCreature)lReward;
				// Creatures always show an amount of 1, whatever their Amount after merging.
				lGo = create(_uiType, lReward.Type, 1, lReward.TID, lCreature.Sku);
				break;

			case IUIReward.eRewardType.E_RUNE:
				TProcessedRewardRune lRune = (TProcessedRewardRune)lReward;
				lGo = create(_uiType, lReward.Type, lRune.Amount, lReward.TID, lRune.Sku);
				break;

			case IUIReward.eRewardType.E_EVOLUTION_ITEM:
			// The three evolution item types share one processed class, so one cast serves all of
			// them.
			case IUIReward.eRewardType.E_SMALL_EVOLUTION_ITEM:
			case IUIReward.eRewardType.E_BIG_EVOLUTION_ITEM:
				TProcessedRewardEvolutionItem lEvolutionItem = (TProcessedRewardEvolutionItem)lReward;
				lGo = create(_uiType, lReward.Type, lEvolutionItem.Amount, lReward.TID, lEvolutionItem.Sku);
				break;

			case IUIReward.eRewardType.E_BOOK:
				TProcessedRewardBook lBook = (TProcessedRewardBook)lReward;
				lGo = create(_uiType, lReward.Type, lBook.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_POTION:
			case IUIReward.eRewardType.E_SMALL_POTION:
			case IUIReward.eRewardType.E_MEDIUM_POTION:
			case IUIReward.eRewardType.E_BIG_POTION:
				TProcessedRewardPotion lPotion = (TProcessedRewardPotion)lReward;
				// Potions are shown by the sku of their size, as they carry no sku of their own.
				lGo = create(_uiType, lReward.Type, lPotion.Amount, lReward.TID, PotionsManager.Instance.getSkuForSize(lPotion.Size));
				break;

			case IUIReward.eRewardType.E_INSTANT_TICKET:
				TProcessedRewardInstantTicket lInstantTicket = (TProcessedRewardInstantTicket)lReward;
				lGo = create(_uiType, lReward.Type, lInstantTicket.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_GATCHA_CHEST:
				TProcessedRewardGatchaChest lGatchaChest = (TProcessedRewardGatchaChest)lReward;
				lGo = create(_uiType, lReward.Type, lGatchaChest.Amount, lReward.TID, lGatchaChest.Sku);
				break;

			case IUIReward.eRewardType.E_GATCHA_STONE:
				TProcessedRewardGatchaStone lGatchaStone = (TProcessedRewardGatchaStone)lReward;
				lGo = create(_uiType, lReward.Type, lGatchaStone.Amount, lReward.TID, lGatchaStone.Sku);
				break;

			case IUIReward.eRewardType.E_GATCHA_STONE_PART:
				TProcessedRewardGatchaStonePart lGatchaStonePart = (TProcessedRewardGatchaStonePart)lReward;
				lGo = create(_uiType, lReward.Type, lGatchaStonePart.Amount, lReward.TID, lGatchaStonePart.Sku);
				break;

			case IUIReward.eRewardType.E_SPELL_POINT:
				TProcessedRewardSpellPoints lSpellPoints = (TProcessedRewardSpellPoints)lReward;
				lGo = create(_uiType, lReward.Type, lSpellPoints.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_REPUTATION_POINT:
				TProcessedRewardReputationPoint lReputationPoint = (TProcessedRewardReputationPoint)lReward;
				lGo = create(_uiType, lReward.Type, lReputationPoint.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_RANKING_POINT:
				TProcessedRewardRankingPoint lRankingPoint = (TProcessedRewardRankingPoint)lReward;
				lGo = create(_uiType, lReward.Type, lRankingPoint.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_PASS_POINT:
				TProcessedRewardPassPoint lPassPoint = (TProcessedRewardPassPoint)lReward;
				lGo = create(_uiType, lReward.Type, lPassPoint.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_ENERGY_DAILY:
				TProcessedRewardEnergyDaily lEnergyDaily = (TProcessedRewardEnergyDaily)lReward;
				lGo = create(_uiType, lReward.Type, lEnergyDaily.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_HC_DAILY:
				TProcessedRewardHCDaily lHCDaily = (TProcessedRewardHCDaily)lReward;
				lGo = create(_uiType, lReward.Type, lHCDaily.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_SC_DAILY:
				TProcessedRewardSCDaily lSCDaily = (TProcessedRewardSCDaily)lReward;
				lGo = create(_uiType, lReward.Type, lSCDaily.Amount, lReward.TID);
				break;

			case IUIReward.eRewardType.E_INSTANT_TICKET_DAILY:
				TProcessedRewardInstantTicketDaily lInstantTicketDaily = (TProcessedRewardInstantTicketDaily)lReward;
				lGo = create(_uiType, lReward.Type, lInstantTicketDaily.Amount, lReward.TID);
				break;
			}

			// Null when the prefab was missing, the type had no case above, or create returned
			// null; the reward is then skipped without error.
			if (lGo != null)
			{
				_box.add(lGo, true);
				// Only inline and grid entries get a tooltip.
				if (_uiType == eUIType.E_INLINE ||
					_uiType == eUIType.E_GRID)
				{
					// The tooltip text key is the reward's TID.
					TooltipManager.Instance.add(lGo, _goTooltipAnchor, TooltipManager.eAnchorType.E_CENTER, TooltipManager.eTooltipType.E_SHORT_DESC, TooltipManager.eOffsetType.E_LIST, null, new string[] { lReward.TID });
				}
			}
		}
	}

	/// <summary>
	/// Passed as the Comparison to List.Sort on each pattern list in getRewardsDict. string.Compare
	/// uses the current culture; for example pattern "a" sorts before "b", and a null Pattern
	/// string before either.
	/// </summary>
	private static int patternCompare(IPatternReward _lhs, IPatternReward _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}
		if(_rhs == null)
		{
			return 1;
		}

		// Nulls sort first; the same null rule is used by the sku comparers below.
		return string.Compare(_lhs.Pattern, _rhs.Pattern);
	}

	/// <summary>
	/// Orders creature rewards by sku, with the same null rule as patternCompare; its signature
	/// fits Comparison&lt;TProcessedRewardCreature&gt; for List.Sort.
	/// </summary>
	private static int creatureSort(TProcessedRewardCreature _lhs, TProcessedRewardCreature _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}
		if(_rhs == null)
		{
			return 1;
		}

		return string.Compare(_lhs.Sku, _rhs.Sku);
	}

	/// <summary>
	/// The same sku ordering and null rule, for runes.
	/// </summary>
	private static int runeSort(TProcessedRewardRune _lhs, TProcessedRewardRune _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}
		if(_rhs == null)
		{
			return 1;
		}

		return string.Compare(_lhs.Sku, _rhs.Sku);
	}

	/// <summary>
	/// The same sku ordering and null rule, for evolution items.
	/// </summary>
	private static int evoSort(TProcessedRewardEvolutionItem _lhs, TProcessedRewardEvolutionItem _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}
		if(_rhs == null)
		{
			return 1;
		}

		return string.Compare(_lhs.Sku, _rhs.Sku);
	}

	/// <summary>
	/// Orders potions by size with the same null rule; for example E_BIG, E_MEDIUM and E_SMALL come
	/// out in that order because their names sort alphabetically.
	/// </summary>
	private static int potionSort(TProcessedRewardPotion _lhs, TProcessedRewardPotion _rhs)
	{
		if(_lhs == null)
		{
			if(_rhs == null)
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}
		if(_rhs == null)
		{
			return 1;
		}

		// Compares sizes by their enum names, not by their numeric values.
		return string.Compare(_lhs.Size.ToString(), _rhs.Size.ToString());
	}

	/// <summary>
	/// E_BOTH always succeeds without drawing a number. Otherwise the draw from nextInt(_max) must
	/// be strictly below _rewardProbability.
	/// </summary>
	public static bool calculateProbability(int _max, float _rewardProbability, IUIReward.eVictoryType _victoryType)
	{
		if( _victoryType == IUIReward.eVictoryType.E_BOTH )
		{
			return true;
		}

		// The int draw is stored in a float only for the comparison; with a probability of 25, a
		// draw of 24 returns true and a draw of 25 returns false.
		float random = RandomMD5.Instance.nextInt( _max );
		if(random < _rewardProbability)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// True when any entry's type part contains "daily", ignoring case. Entries without ':' are
	/// tested as a whole.
	/// </summary>
	private static bool __hasDaily( string _rewards )
	{
		// A null _rewards throws here. Empty entries from a trailing ';' are tested too but cannot
		// contain "daily".
		string[] lRewards = _rewards.Split(';');
		foreach (string lReward in lRewards)
		{
			string[] lStrings = lReward.Split(':');
			// Split returns at least one element, so the Length check never fails and lStrings[0]
			// is always readable.
			if(lStrings.Length > 0 && lStrings[0].ToLower().Contains("daily"))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Keeps exactly one entry chosen by a cumulative roll, or clears the list when the roll passes
	/// the total. It does nothing for E_BOTH or for an empty list. With roll r, entry i is kept for
	/// the first i where r &lt;= sum of probabilities up to and including i. For example, with
	/// probabilities 30 and 50: r=30 keeps the first, r=31..80 keeps the second, r=81 or more
	/// clears. Probabilities are truncated to int.
	/// </summary>
	private static void __filterProbs(ref List<IPatternReward> _pattern, IUIReward.eVictoryType _victoryType, int _diceRollMax)
	{
		// A null list is left alone as well, and none of these early-out cases consumes a
		// RandomMD5 number, so empty lists do not shift the draw sequence.
		if(_pattern != null && _pattern.Count > 0 && _victoryType != IUIReward.eVictoryType.E_BOTH)
		{
			// Stays -1 when the roll passes the sum of all probabilities, which clears the list
			// below.
			int idx = -1;
			// One draw per call decides the single survivor.
			int diceRoll = RandomMD5.Instance.nextInt( _diceRollMax );
			int total = 0;
			for(int i = 0; i < _pattern.Count; i++)
			{
				// An entry with probability 0 is kept only when the roll equals the running total,
				// for example a first entry of 0 on a roll of 0. When probabilities add up past
				// the roll range, the last entries cover every remaining roll: with 60 and 60,
				// rolls up to 60 keep the first and 61 to 120 keep the second.
				if(diceRoll <= total + (int)_pattern[i].Probability)
				{
					idx = i;
					break;
				}
				else
				{
					// Totals use truncated probabilities, so 12.9 and 12.9 add up to 24 rather
					// than 25.
					total += (int)_pattern[i].Probability;
				}
			}
			if(idx != -1)
			{
				// The tail after idx is removed by deleting at idx+1 repeatedly. The head is then
				// removed from the highest index down, so the indices still to be removed do not
				// shift.
				int tailCount = _pattern.Count - (idx + 1);
				// After both loops the list holds only the chosen entry, at index 0. For example,
				// with four entries and idx 1, two tail removals leave three, and removing index 0
				// leaves the chosen one.
				for(int i = 0; i < tailCount; i++)
				{
					_pattern.RemoveAt(idx + 1);
				}
				for(int i = (idx-1); i >= 0; i--)
				{
					_pattern.RemoveAt(i);
				}
			}
			else
			{
				// No entry won, so this list produces nothing.
				_pattern.Clear();
			}
		}
	}

	/// <summary>
	/// Same cumulative single pick as the IPatternReward overload, for amount rewards.
	/// </summary>
	private static void __filterProbs(ref List<IAmountReward> _pattern, IUIReward.eVictoryType _victoryType, int _diceRollMax)
	{
		// getRewardsDict calls this overload on the stone-part lists; apart from the element type
		// it keeps the same rules, draw and removal steps.
		if(_pattern != null && _pattern.Count > 0 && _victoryType != IUIReward.eVictoryType.E_BOTH)
		{
			int idx = -1;
			int diceRoll = RandomMD5.Instance.nextInt( _diceRollMax );
			int total = 0;
			for(int i = 0; i < _pattern.Count; i++)
			{
				if(diceRoll <= total + (int)_pattern[i].Probability)
				{
					idx = i;
					break;
				}
				else
				{
					total += (int)_pattern[i].Probability;
				}
			}
			if(idx != -1)
			{
				int tailCount = _pattern.Count - (idx + 1);
				for(int i = 0; i < tailCount; i++)
				{
					_pattern.RemoveAt(idx + 1);
				}
				for(int i = (idx-1); i >= 0; i--)
				{
					_pattern.RemoveAt(i);
				}
			}
			else
			{
				_pattern.Clear();
			}
		}
	}

	/// <summary>
	/// Parses a reward string of entries "type:value" separated by ';', where value is a comma list
	/// whose meaning depends on the type, and returns the rewards won. With E_BOTH nothing is
	/// rolled and every entry is returned in full, so callers use it to list or grant everything.
	/// With E_WIN or E_LOOSE the random drops are rolled. The whole parse and roll runs _times
	/// times and the results are appended, so duplicates are expected; joinRewards merges them.
	/// </summary>
	public static List<IProcessedReward> getRewardsDict(string _rewards, IUIReward.eVictoryType _victoryType, int _wave, int _times = 1)
	{
		// This check runs once, before the loop, so a daily entry triggers a single inbox call
		// however large _times is. Any type key containing "daily" in any letter case counts.
		if( __hasDaily(_rewards) )
		{
			// The flag is raised before any parsing, so it is set even when a later int.Parse
			// throws.
			InboxManager.Instance.Timer.needCallInbox();
		}

		// Collects the results of every repetition; with _times 0 or less the loop never runs and
		// the list is empty, though the inbox flag may already be set.
		List<IProcessedReward> lProcessedRewards = new List<IProcessedReward>();
		// Each pass builds fresh dictionaries, so every repetition rolls on its own and shares no
		// state with the others.
		for (int i = 0; i < _times; i++)
		{
			// Keyed by the type string exactly as written; if two spellings map to the same enum
			// they keep separate lists.
			Dictionary<string,List<IVictoryDefeatReward>> lRewardsDictVictoryDefeat = new Dictionary<string, List<IVictoryDefeatReward>>();
			Dictionary<string,List<IPatternReward>> lRewardsDictPatterns = new Dictionary<string, List<IPatternReward>>();
			Dictionary<string,List<IAmountReward>> lRewardsDictGatcha = new Dictionary<string, List<IAmountReward>>();
			Dictionary<string,List<IAmountReward>> lRewardsDictAmount = new Dictionary<string, List<IAmountReward>>();
			Dictionary<string,List<IDailyReward>> lRewardsDictDaily = new Dictionary<string, List<IDailyReward>>();
			// A trailing ';' or an empty string yields an empty entry, which fails the two-part
			// check in every pass and is ignored.
			string[] lRewards = _rewards.Split(';');
			
			// At most one soft-currency entry (victory or wave) and one XP entry (victory or wave)
			// are accepted per pass. The first match in string order wins.
			bool hasWavedRewards = false;
			bool hasWavedXP = false;
			foreach (string lReward in lRewards)
			{
				// Only "type:value" with exactly one ':' is read; "a:b:c" has three parts and is
				// skipped by every pass.
				string[] lStrings = lReward.Split(':');
				if(lStrings.Length == 2)
				{
					// The key is added before the type check, so types that map to E_NONE also
					// leave an empty list, which produces nothing later.
					if(!lRewardsDictVictoryDefeat.ContainsKey( lStrings[0] ))
					{
						lRewardsDictVictoryDefeat.Add( lStrings[0], new List<IVictoryDefeatReward>() );
					}
					
					// Entries that map to E_NONE are skipped here and in every other pass.
					IUIReward.eRewardType type = IUIReward.rewardTypeStrToEnum(lStrings[0]);
					if(type == IUIReward.eRewardType.E_NONE)
					{
						continue;
					}
					else
					{
						string[] reward = lStrings[1].Split(',');
						// E_SC_VICTORY and E_XP_VICTORY take the whole value as one int. The wave
						// types take "wave,amount" and only count when wave equals _wave.
						if(!hasWavedRewards && type == IUIReward.eRewardType.E_SC_VICTORY)
						{
							// On E_LOOSE this condition fails, the entry is ignored, and the flag
							// stays clear for a later entry.
							if(_victoryType == IUIReward.eVictoryType.E_WIN || _victoryType == IUIReward.eVictoryType.E_BOTH)
							{
								// int.Parse throws FormatException on a value such as "10,5", so a
								// malformed victory value aborts the whole call.
								TRewardSCVictory SCVictory = new TRewardSCVictory( int.Parse( lStrings[1] ));
								lRewardsDictVictoryDefeat[lStrings[0]].Add( SCVictory );
								hasWavedRewards = true;
								continue;
							}
						}
						else if(!hasWavedRewards && type == IUIReward.eRewardType.E_SC_WAVE)
						{
							if(_victoryType == IUIReward.eVictoryType.E_LOOSE || _victoryType == IUIReward.eVictoryType.E_BOTH)
							{
								// A wave value without exactly two comma parts is skipped without
								// error.
								if(reward.Length == 2)
								{
									// For example, with _wave 3 the value "3,50" gives 50 soft
									// currency tied to wave 3, while "2,50" is passed over.
									if(int.Parse( reward[0] ) == _wave)
									{
										TRewardSCWave SCWave = new TRewardSCWave( int.Parse( reward[1] ), _wave);
										lRewardsDictVictoryDefeat[lStrings[0]].Add( SCWave );
										hasWavedRewards = true;
									}
								}
								// On a loss an E_SC_WAVE entry whose wave does not match is
								// skipped, so a later wave entry for the right wave can still set
								// the flag.
								continue;
							}
						}
						else if(!hasWavedXP && type == IUIReward.eRewardType.E_XP_VICTORY)
						{
							// The same win-only rule as the soft-currency victory entry, but with
							// its own flag, so one currency entry and one XP entry can both be
							// taken in a pass.
							if(_victoryType == IUIReward.eVictoryType.E_WIN || _victoryType == IUIReward.eVictoryType.E_BOTH)
							{
								TRewardXPVictory XPVictory = new TRewardXPVictory( int.Parse( lStrings[1] ));
								lRewardsDictVictoryDefeat[lStrings[0]].Add( XPVictory );
								hasWavedXP = true;
								continue;
							}
						}
						else if(!hasWavedXP && type == IUIReward.eRewardType.E_XP_WAVE)
						{
							// There is no continue here, but nothing follows in the loop body. A
							// wave that does not match leaves hasWavedXP clear, as for soft
							// currency.
							if(_victoryType == IUIReward.eVictoryType.E_LOOSE || _victoryType == IUIReward.eVictoryType.E_BOTH)
							{
								if(reward.Length == 2)
								{
									// A wave part that is not a number throws before the
									// comparison with _wave.
									if(int.Parse( reward[0] ) == _wave)
									{
										TRewardXPWave XPWave = new TRewardXPWave( int.Parse( reward[1] ), _wave);
										lRewardsDictVictoryDefeat[lStrings[0]].Add( XPWave );
										hasWavedXP = true;
									}
								}
							}
						}
					}
				}
			}
			// Second pass: pattern drops (potion, rune, creature, evolution item). They are given
			// as "pattern,probability"; with no probability they default to 100. They are parsed
			// only on victory or E_BOTH.
			foreach (string lReward in lRewards)
			{
				// Each pass re-splits the same entries independently; an entry is seen by every
				// pass, but only the pass handling its type adds it.
				string[] lStrings = lReward.Split(':');
				if(lStrings.Length == 2)
				{
					IUIReward.eRewardType type = IUIReward.rewardTypeStrToEnum(lStrings[0]);
					if(type == IUIReward.eRewardType.E_NONE)
					{
						continue;
					}
					else
					{
						// The key is added for every type that maps to something, even ones this
						// pass ignores; those lists stay empty and later cost no draws, because
						// __filterProbs returns on empty lists.
						if(!lRewardsDictPatterns.ContainsKey( lStrings[0] ))
						{
							lRewardsDictPatterns.Add( lStrings[0], new List<IPatternReward>() );
						}
						// On E_LOOSE pattern drops are not parsed at all, so a loss yields none.
						if(_victoryType == IUIReward.eVictoryType.E_BOTH || _victoryType == IUIReward.eVictoryType.E_WIN)
						{
							string[] reward = lStrings[1].Split(',');
							// Exactly two comma parts read the second as the probability. One
							// part, or three and more, fall to the default branch, which takes
							// only the first part with probability 100: "p,25" gives 25, while "p"
							// and "p,25,x" give 100.
							if(reward.Length == 2)
							{
								switch(type)
								{
								case IUIReward.eRewardType.E_POTION:
									// InvariantCulture makes "12.5" parse as twelve and a half
									// whatever the device locale.
									lRewardsDictPatterns[lStrings[0]].Add( new TRewardPotion(reward[0],float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )) );
									break;
								case IUIReward.eRewardType.E_RUNE:
									lRewardsDictPatterns[lStrings[0]].Add( new TRewardRune(reward[0],float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )) );
									break;
								case IUIReward.eRewardType.E_CREATURE:
									lRewardsDictPatterns[lStrings[0]].Add( new TRewardCreature(reward[0],float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )) );
									break;
								case IUIReward.eRewardType.E_EVOLUTION_ITEM:
									lRewardsDictPatterns[lStrings[0]].Add( new TRewardEvolutionItem(reward[0],float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )) );
									break;
								}
							}
							else
							{
								switch(type)
								{
								case IUIReward.eRewardType.E_POTION:
									lRewardsDictPatterns[lStrings[0]].Add( new TRewardPotion(reward[0],100) );
									break;
								case IUIReward.eRewardType.E_RUNE:
									lRewardsDictPatterns[lStrings[0]].Add( new TRewardRune(reward[0],100) );
									break;
								case IUIReward.eRewardType.E_CREATURE:
									lRewardsDictPatterns[lStrings[0]].Add( new TRewardCreature(reward[0],100) );
									break;
								case IUIReward.eRewardType.E_EVOLUTION_ITEM:
									lRewardsDictPatterns[lStrings[0]].Add( new TRewardEvolutionItem(reward[0],100) );
									break;
								}
							}
						}
						
					}
				}
			}
			// Third pass: stone parts. They are given as "sku,amount,probability" for the generic
			// type, or "amount,probability" / "amount" for the sized types, where the sku comes
			// from GatchaManager. The probability defaults to 100.
			foreach (string lReward in lRewards)
			{
				string[] lStrings = lReward.Split(':');
				if(lStrings.Length == 2)
				{
					IUIReward.eRewardType type = IUIReward.rewardTypeStrToEnum(lStrings[0]);
					if(type == IUIReward.eRewardType.E_NONE)
					{
						continue;
					}
					else
					{
						if(_victoryType == IUIReward.eVictoryType.E_BOTH || _victoryType == IUIReward.eVictoryType.E_WIN)
						{
							string[] reward = lStrings[1].Split(',');
							// Unlike the other passes, the key is added only on a win or E_BOTH,
							// so on a loss this dictionary stays empty.
							if(!lRewardsDictGatcha.ContainsKey( lStrings[0] ))
							{
								lRewardsDictGatcha.Add( lStrings[0], new List<IAmountReward>() );
							}
							// A three-part value is read only for the generic type; a sized type
							// written with three parts is dropped.
							if(reward.Length == 3)
							{
								if(type == IUIReward.eRewardType.E_GATCHA_STONE_PART)
								{
									lRewardsDictGatcha[lStrings[0]].Add( new TRewardGatchaStonePart(reward[0],int.Parse(reward[1]),float.Parse(reward[2], System.Globalization.CultureInfo.InvariantCulture)) );
								}
							}
							else if(reward.Length == 2)
							{
								// Two parts mean "amount,probability" for the sized types, but
								// "sku,amount" with probability 100 for the generic type.
								switch(type)
								{
								case IUIReward.eRewardType.E_BIG_GATCHA_STONE_PART:
									lRewardsDictGatcha[lStrings[0]].Add( new TRewardGatchaStonePart(GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_BIG),int.Parse(reward[0]),float.Parse(reward[1], System.Globalization.CultureInfo.InvariantCulture)) );
									break;
								case IUIReward.eRewardType.E_MEDIUM_GATCHA_STONE_PART:
									lRewardsDictGatcha[lStrings[0]].Add( new TRewardGatchaStonePart(GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_MEDIUM),int.Parse(reward[0]),float.Parse(reward[1], System.Globalization.CultureInfo.InvariantCulture)) );
									break;
								case IUIReward.eRewardType.E_SMALL_GATCHA_STONE_PART:
									lRewardsDictGatcha[lStrings[0]].Add( new TRewardGatchaStonePart(GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_SMALL),int.Parse(reward[0]),float.Parse(reward[1], System.Globalization.CultureInfo.InvariantCulture)) );
									break;
								case IUIReward.eRewardType.E_GATCHA_STONE_PART:
									lRewardsDictGatcha[lStrings[0]].Add( new TRewardGatchaStonePart(reward[0],int.Parse(reward[1]),100) );
									break;
								}
							}
							else if(reward.Length == 1)
							{
								// A single part is read only for the sized types; a generic entry
								// with one part is dropped.
								switch(type)
								{
								case IUIReward.eRewardType.E_BIG_GATCHA_STONE_PART:
									lRewardsDictGatcha[lStrings[0]].Add( new TRewardGatchaStonePart(GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_BIG),int.Parse(reward[0]),100) );
									break;
								case IUIReward.eRewardType.E_MEDIUM_GATCHA_STONE_PART:
									lRewardsDictGatcha[lStrings[0]].Add( new TRewardGatchaStonePart(GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_MEDIUM),int.Parse(reward[0]),100) );
									break;
								case IUIReward.eRewardType.E_SMALL_GATCHA_STONE_PART:
									lRewardsDictGatcha[lStrings[0]].Add( new TRewardGatchaStonePart(GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_SMALL),int.Parse(reward[0]),100) );
									break;
								}
							}
						}
					}
				}
			}
			// Fourth pass: plain amounts, as "amount,probability" or "amount" with a default
			// probability of 100. Chests, stones, avatar XP and spell points only accept the
			// single-value form. For energy, the literal "addMax" yields a max-energy reward
			// instead of an amount.
			foreach (string lReward in lRewards)
			{
				string[] lStrings = lReward.Split(':');
				if(lStrings.Length == 2)
				{
					IUIReward.eRewardType type = IUIReward.rewardTypeStrToEnum(lStrings[0]);
					if(type == IUIReward.eRewardType.E_NONE)
					{
						continue;
					}
					else
					{
						if(!lRewardsDictAmount.ContainsKey( lStrings[0] ))
						{
							lRewardsDictAmount.Add( lStrings[0], new List<IAmountReward>() );
						}
						if(_victoryType == IUIReward.eVictoryType.E_BOTH || _victoryType == IUIReward.eVictoryType.E_WIN)
						{
							string[] reward = lStrings[1].Split(',');
							if(reward.Length == 2)
							{
								switch(type)
								{
								case IUIReward.eRewardType.E_BOOK:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardBook(int.Parse( reward[0] ),float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )) );
									break;
								case IUIReward.eRewardType.E_HC:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardHC(int.Parse( reward[0] ),float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )) );
									break;
								case IUIReward.eRewardType.E_INSTANT_TICKET:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardInstantTicket(int.Parse( reward[0] ),float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )));
									break;
								case IUIReward.eRewardType.E_ENERGY:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardEnergy(int.Parse( reward[0] ),float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )));
									break;
								case IUIReward.eRewardType.E_SC:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardSC(int.Parse( reward[0] ),float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )));
									break;
								case IUIReward.eRewardType.E_REPUTATION_POINT:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardReputationPoint(int.Parse( reward[0] ),float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )));
									break;
								case IUIReward.eRewardType.E_RANKING_POINT:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardRankingPoint(int.Parse( reward[0] ),float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )));
									break;
								case IUIReward.eRewardType.E_PASS_POINT:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardPassPoint(int.Parse( reward[0] ),float.Parse( reward[1], System.Globalization.CultureInfo.InvariantCulture )));
									break;
								}
							}
							else if(reward.Length == 1)
							{
								switch(type)
								{
								case IUIReward.eRewardType.E_BOOK:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardBook(int.Parse( reward[0] ),100) );
									break;
								case IUIReward.eRewardType.E_HC:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardHC(int.Parse( reward[0] ),100) );
									break;
								case IUIReward.eRewardType.E_INSTANT_TICKET:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardInstantTicket(int.Parse( reward[0] ),100) );
									break;
								case IUIReward.eRewardType.E_ENERGY:
									// Compared case-sensitively before any int.Parse, so "addMax"
									// never reaches the parse, while "AddMax" would reach it and
									// throw.
									if(reward[0] == "addMax")
									{
										lRewardsDictAmount[lStrings[0]].Add( new TRewardMaxEnergy() );
									}
									else
									{
										lRewardsDictAmount[lStrings[0]].Add( new TRewardEnergy(int.Parse( reward[0] ),100) );
									}
									break;
								case IUIReward.eRewardType.E_SC:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardSC(int.Parse( reward[0] ),100) );
									break;
								case IUIReward.eRewardType.E_REPUTATION_POINT:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardReputationPoint(int.Parse( reward[0] ),100) );
									break;
								case IUIReward.eRewardType.E_RANKING_POINT:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardRankingPoint(int.Parse( reward[0] ),100) );
									break;
								case IUIReward.eRewardType.E_PASS_POINT:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardPassPoint(int.Parse( reward[0] ),100) );
									break;
								// The sku comes from GatchaManager for the size named by the type,
								// and the single part is the amount. No probability is passed, and
								// the roll in the amount loop compares against whatever
								// Probability the object reports.
								case IUIReward.eRewardType.E_SMALL_GATCHA_CHEST:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardGatchaChest(GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_SMALL), int.Parse(reward[0])) );
									break;
								case IUIReward.eRewardType.E_MEDIUM_GATCHA_CHEST:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardGatchaChest(GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_MEDIUM), int.Parse(reward[0])) );
									break;
								case IUIReward.eRewardType.E_BIG_GATCHA_CHEST:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardGatchaChest(GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_BIG), int.Parse(reward[0])) );
									break;
								case IUIReward.eRewardType.E_SMALL_GATCHA_STONE:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardGatchaStone(GatchaManager.Instance.getStoneSku(GatchaManager.eRewardSize.E_SMALL), int.Parse(reward[0])) );
									break;
								case IUIReward.eRewardType.E_MEDIUM_GATCHA_STONE:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardGatchaStone(GatchaManager.Instance.getStoneSku(GatchaManager.eRewardSize.E_MEDIUM), int.Parse(reward[0])) );
									break;
								case IUIReward.eRewardType.E_BIG_GATCHA_STONE:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardGatchaStone(GatchaManager.Instance.getStoneSku(GatchaManager.eRewardSize.E_BIG), int.Parse(reward[0])) );
									break;
								// Avatar XP and spell points also take only a bare amount, with no
								// probability argument.
								case IUIReward.eRewardType.E_XP_AVATAR:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardXPAvatar(int.Parse(reward[0])));
									break;
								case IUIReward.eRewardType.E_SPELL_POINT:
									lRewardsDictAmount[lStrings[0]].Add( new TRewardSpellPoints(int.Parse(reward[0]) ));
									break;
								}
							}
						}
						
					}
				}
			}
			// Fifth pass: daily rewards. Unlike the others, these are kept on any outcome and need
			// two comma values; int.Parse throws when either is missing or not a number.
			foreach (string lReward in lRewards)
			{
				string[] lStrings = lReward.Split(':');
				if(lStrings.Length == 2)
				{
					// As in the first pass, the key is added before the type check.
					if(!lRewardsDictDaily.ContainsKey( lStrings[0] ))
					{
						lRewardsDictDaily.Add( lStrings[0], new List<IDailyReward>() );
					}
					IUIReward.eRewardType type = IUIReward.rewardTypeStrToEnum(lStrings[0]);
					if(type == IUIReward.eRewardType.E_NONE)
					{
						continue;
					}
					else
					{
						string[] reward = lStrings[1].Split(',');
						if(type == IUIReward.eRewardType.E_SC_DAILY)
						{
							TRewardSCDaily SCDaily = new TRewardSCDaily( int.Parse( reward[0] ), int.Parse( reward[1] ));
							lRewardsDictDaily[lStrings[0]].Add( SCDaily );
						}
						else if(type == IUIReward.eRewardType.E_HC_DAILY)
						{
							TRewardHCDaily HCDaily = new TRewardHCDaily( int.Parse( reward[0] ), int.Parse( reward[1] ));
							lRewardsDictDaily[lStrings[0]].Add( HCDaily );
						}
						else if(type == IUIReward.eRewardType.E_ENERGY_DAILY)
						{
							TRewardEnergyDaily EnergyDaily = new TRewardEnergyDaily( int.Parse( reward[0] ), int.Parse( reward[1] ));
							lRewardsDictDaily[lStrings[0]].Add( EnergyDaily );
						}
						else if(type == IUIReward.eRewardType.E_INSTANT_TICKET_DAILY)
						{
							TRewardInstantTicketDaily InstantTicketDaily = new TRewardInstantTicketDaily( int.Parse( reward[0] ), int.Parse( reward[1] ));
							lRewardsDictDaily[lStrings[0]].Add( InstantTicketDaily );
						}
					}
				}
			}
			// Sorting by pattern name makes the cumulative roll in __filterProbs walk the entries
			// in a fixed order, independent of where they appear in the string.
			foreach (KeyValuePair<string,List<IPatternReward>> lRewardPattern in lRewardsDictPatterns)
			{
				// List.Sort is not stable, so entries with the same pattern name can end up in
				// either order, and their probabilities then apply in that order.
				lRewardPattern.Value.Sort( patternCompare );
			}
			// Victory and wave results take no random draws, so the enumeration order here only
			// affects where they sit in the output, ahead of all rolled drops.
			foreach (KeyValuePair<string,List<IVictoryDefeatReward>> lRewardVictoryDefeat in lRewardsDictVictoryDefeat)
			{
				foreach( IVictoryDefeatReward lVictoryDefeatReward in lRewardVictoryDefeat.Value)
				{
					switch(lVictoryDefeatReward.Type)
					{
					case IUIReward.eRewardType.E_SC_VICTORY:
						TRewardSCVictory lsSCVictory = (TRewardSCVictory)lVictoryDefeatReward;
						lProcessedRewards.Add( new TProcessedRewardSCVictory( lsSCVictory.Amount ) );
						break;
					case IUIReward.eRewardType.E_SC_WAVE:
						TRewardSCWave lsSCWave = (TRewardSCWave)lVictoryDefeatReward;
						lProcessedRewards.Add( new TProcessedRewardSCWave( lsSCWave.Amount, lsSCWave.Wave ) );
						break;
					case IUIReward.eRewardType.E_XP_VICTORY:
						TRewardXPVictory lsXPVictory = (TRewardXPVictory)lVictoryDefeatReward;
						// The XP amount is cast to int for the processed reward.
						lProcessedRewards.Add( new TProcessedRewardXPVictory( (int)lsXPVictory.AmountXP ) );
						break;
					case IUIReward.eRewardType.E_XP_WAVE:
						TRewardXPWave lsXPWave = (TRewardXPWave)lVictoryDefeatReward;
						lProcessedRewards.Add( new TProcessedRewardXPWave( (int)lsXPWave.AmountXP, lsXPWave.Wave ) );
						break;
					}
				}
			}
			// Type keys are sorted for the same reason: the order of RandomMD5 draws, and so the
			// result, does not depend on string order.
			List<string> lPatternTypes = lRewardsDictPatterns.Keys.ToList();
			// The default string comparer orders the type keys.
			lPatternTypes.Sort();
			
			// These four lists gather the results of every pattern key in this pass before they
			// are appended below.
			List<TProcessedRewardCreature> lCreatures = new List<TProcessedRewardCreature>();
			List<TProcessedRewardRune> lRunes = new List<TProcessedRewardRune>();
			List<TProcessedRewardPotion> lPotions = new List<TProcessedRewardPotion>();
			List<TProcessedRewardEvolutionItem> lEvoItems = new List<TProcessedRewardEvolutionItem>();
			
			foreach (string lType in lPatternTypes)
			{
				// Each key's entries are split by enum type. The order of the filters below,
				// creatures, evolution items, potions, then runes, fixes the order of RandomMD5
				// draws within a key.
				List<IPatternReward> lsCreatures = new List<IPatternReward>();
				List<IPatternReward> lsRunes = new List<IPatternReward>();
				List<IPatternReward> lsPotions = new List<IPatternReward>();
				List<IPatternReward> lsEvoItems = new List<IPatternReward>();
				List<IPatternReward> lsPattern = lRewardsDictPatterns[lType];
				foreach (IPatternReward lReward in lsPattern)
				{
					switch (lReward.Type)
					{
					case IUIReward.eRewardType.E_CREATURE:
						lsCreatures.Add( lReward );
						break;
					case IUIReward.eRewardType.E_EVOLUTION_ITEM:
						lsEvoItems.Add( lReward );
						break;
					case IUIReward.eRewardType.E_POTION:
						lsPotions.Add( lReward );
						break;
					case IUIReward.eRewardType.E_RUNE:
						lsRunes.Add( lReward);
						break;
					}
				}
				
				// The creature roll uses a range of 1000 and the other pattern rolls use 100, so
				// creature probabilities in the data are per mille.
				__filterProbs(ref lsCreatures, _victoryType, 1000);
				foreach (IPatternReward lReward in lsCreatures)
				{
					TRewardCreature lCreature = (TRewardCreature)lReward;
					// A pattern with no profile yields nothing, though its roll has already been
					// drawn.
					PatternRewardManager.TCreaturesPatternReward lProfile = PatternRewardManager.Instance.getCreaturePatternReward( lCreature.Pattern );
					
					if (lProfile != null)
					{
						string lCreaturesSku = lProfile.Creatures;
						
						// An empty creature list in the profile also yields nothing.
						if (lCreaturesSku.Length > 0)
						{
							List<string> lCreaturesSkus = new List<string>();
							// Split keeps empty items, so "a,,b" gives three candidates, one of
							// them empty.
							string[] lCreaturesSkusArray = lCreaturesSku.Split(',');
							foreach (string lSku in lCreaturesSkusArray) 
							{
								lCreaturesSkus.Add(lSku);
							}
							
							// When rolling, one creature is picked at random from the profile's
							// comma list. E_BOTH lists every candidate, flagged false.
							if(_victoryType != IUIReward.eVictoryType.E_BOTH)
							{
								// A second draw picks the candidate by index; a profile with a
								// single sku still consumes this draw.
								int lRand = RandomMD5.Instance.nextInt(lCreaturesSkus.Count);
								lCreatures.Add(new TProcessedRewardCreature(lCreaturesSkus[lRand],true));
							}
							else
							{
								foreach (string lSku in lCreaturesSkus)
								{
									lCreatures.Add(new TProcessedRewardCreature(lSku,false));
								}
							}
						}
					}
				}

				// Evolution items roll on 100, and a won pattern can give two rewards, one big and
				// one small.
				__filterProbs(ref lsEvoItems, _victoryType, 100);
				foreach (IPatternReward lReward in lsEvoItems)
				{
					TRewardEvolutionItem lEvoItem = (TRewardEvolutionItem)lReward;
					PatternRewardManager.TEvolutionItemsPatternReward lProfile = PatternRewardManager.Instance.getEvolutionItemPatternReward( lEvoItem.Pattern );
					
					if (lProfile != null)
					{
						// Amounts of zero or less are skipped, so a profile with both amounts at
						// zero gives nothing.
						int lBigAmount = lProfile.BigAmount;
						if (lBigAmount > 0)
						{
							// The same rewards are added in E_BOTH, since evolution profiles have
							// fixed amounts and no random pick.
							lEvoItems.Add(new TProcessedRewardEvolutionItem(lProfile.BigSku, lBigAmount));
						}
						
						int lSmallAmount = lProfile.SmallAmount;
						if (lSmallAmount > 0)
						{
							lEvoItems.Add(new TProcessedRewardEvolutionItem(lProfile.SmallSku, lSmallAmount));
						}
					}
				}
				
				// Potions also roll on 100; a won profile can give up to three rewards, big,
				// medium and small, each only when its amount is positive.
				__filterProbs(ref lsPotions, _victoryType, 100);
				foreach (IPatternReward lReward in lsPotions)
				{
					TRewardPotion lPotion = (TRewardPotion)lReward;
					PatternRewardManager.TPotionPatternReward lProfile = PatternRewardManager.Instance.getPotionPatternReward( lPotion.Pattern );
					
					if (lProfile != null)
					{
						int lBigAmount = lProfile.BigAmount;
						int lMediumAmount = lProfile.MediumAmount;
						int lSmallAmount = lProfile.SmallAmount;
						
						if (lBigAmount > 0)
						{
							lPotions.Add(new TProcessedRewardPotion(lBigAmount, PotionsManager.eSize.E_BIG));
						}
						
						if (lMediumAmount > 0)
						{
							lPotions.Add(new TProcessedRewardPotion(lMediumAmount, PotionsManager.eSize.E_MEDIUM));
						}
						
						if (lSmallAmount > 0)
						{
							lPotions.Add(new TProcessedRewardPotion(lSmallAmount, PotionsManager.eSize.E_SMALL));
						}
					}
				}
				__filterProbs(ref lsRunes, _victoryType, 100);
				foreach (IPatternReward lReward in lsRunes)
				{
					TRewardRune lRune = (TRewardRune)lReward;
					PatternRewardManager.TRunePatternReward lProfile = PatternRewardManager.Instance.getRunePatternReward( lRune.Pattern );
					
					if (lProfile != null)
					{
						// The chosen rune profile filters RuneManager's runes by type, rarity and
						// the shape list.
						string lTypeSku = lProfile.TypeSku;
						string lRarity = lProfile.RaritySku;
						List<string> lShapes = lProfile.ShapeSkus;
						
						List<RuneManager.TRune> lShapeRunes = RuneManager.Instance.getRunesByTypeRarityAndShape(lTypeSku, lRarity, lShapes);
						// When rolling, one match is picked at random, and none is added when there
						// are no matches. E_BOTH only shows the first match, if any.
						if(_victoryType != IUIReward.eVictoryType.E_BOTH)
						{
							if(lShapeRunes.Count > 0)
							{
								// The pick among matching runes is a further draw, made only when
								// there is at least one match.
								int lRand = RandomMD5.Instance.nextInt(lShapeRunes.Count);
								lRunes.Add(new TProcessedRewardRune(lShapeRunes[lRand].Sku,true));
							}
						}
						else
						{
							if(lShapeRunes.Count > 0)
							{
								lRunes.Add(new TProcessedRewardRune(lShapeRunes[0].Sku, false));
							}
						}
					}
				}
			}                 	

			// Output order: victory/wave entries, creatures, evolution items, potions, runes, then
			// at most one stone part, then amounts, then dailies.
			foreach(TProcessedRewardCreature lReward in lCreatures)
			{
				lProcessedRewards.Add( lReward );
			}
			foreach(TProcessedRewardEvolutionItem lReward in lEvoItems)
			{
				lProcessedRewards.Add( lReward );
			}
			foreach(TProcessedRewardPotion lReward in lPotions)
			{
				lProcessedRewards.Add( lReward );
			}
			foreach(TProcessedRewardRune lReward in lRunes)
			{
				lProcessedRewards.Add( lReward );
			}
			
			
			
			// These keys are not sorted, and the first stone part added stops both loops. Across
			// all stone-part types, at most one reward is produced per pass.
			List<string> lGatchaTypes = lRewardsDictGatcha.Keys.ToList();
			// Set by the first stone part added and checked by both loops to stop them.
			bool lGatchaAdded = false;
			foreach (string lType in lGatchaTypes)
			{
				List<IAmountReward> lsGatcha = lRewardsDictGatcha[lType];
				
				if(lsGatcha.Count > 0)
				{
					// The roll range is 1000 here, as for creatures.
					__filterProbs(ref lsGatcha, _victoryType, 1000);
					// Only entries whose Type is E_GATCHA_STONE_PART produce a reward; any other
					// entry leaves the flag clear, and the next type is tried.
					foreach (IAmountReward lReward in lsGatcha)
					{
						switch (lReward.Type)
						{
						case IUIReward.eRewardType.E_GATCHA_STONE_PART:
							TRewardGatchaStonePart lsStonePart = (TRewardGatchaStonePart)lReward;
							lProcessedRewards.Add( new TProcessedRewardGatchaStonePart(lsStonePart.Amount, lsStonePart.Sku));
							lGatchaAdded = true;
							break;
						}
						if (lGatchaAdded)
						{
							break;
						}
					}
				}
				if (lGatchaAdded)
				{
					break;
				}
			}
			
			
			List<string> lAmountTypes = lRewardsDictAmount.Keys.ToList();
			// Sorted so the per-entry draws below happen in a fixed key order.
			lAmountTypes.Sort();
			
			// Unlike patterns, each amount entry rolls on its own against its probability out of
			// 100. Several can be won, or none. For example, probability 25 is won when the roll
			// is below 25.
			foreach (string lType in lAmountTypes)
			{
				// Entries within one key keep string order, with one draw each.
				List<IAmountReward> lsAmounts = lRewardsDictAmount[lType];
				foreach (IAmountReward lReward in lsAmounts)
				{
					bool lbSend = false;
					// E_BOTH grants every amount entry without a draw.
					if(_victoryType == IUIReward.eVictoryType.E_BOTH)
					{
						lbSend = true;
					}
					else
					{
						float random = RandomMD5.Instance.nextInt( 100 );
						if(random < lReward.Probability)
						{
							lbSend = true;
						}
					}
					if(lbSend)
					{
						switch (lReward.Type)
						{
						case IUIReward.eRewardType.E_BOOK:
							TRewardBook lsBook = (TRewardBook)lReward;
							lProcessedRewards.Add( new TProcessedRewardBook(lsBook.Amount) );
							break;
						case IUIReward.eRewardType.E_HC:
							TRewardHC lsHC = (TRewardHC)lReward;
							lProcessedRewards.Add( new TProcessedRewardHC(lsHC.Amount) );
							break;
						case IUIReward.eRewardType.E_INSTANT_TICKET:
							TRewardInstantTicket lsInstantTicket = (TRewardInstantTicket)lReward;
							lProcessedRewards.Add( new TProcessedRewardInstantTicket(lsInstantTicket.Amount) );
							break;
						case IUIReward.eRewardType.E_ENERGY:
							TRewardEnergy lsEnergy = (TRewardEnergy)lReward;
							lProcessedRewards.Add( new TProcessedRewardEnergy(lsEnergy.Amount) );
							break;
						// Max-energy entries come from the "addMax" energy value and carry no
						// amount from the string.
						case IUIReward.eRewardType.E_ENERGY_MAX:
							lProcessedRewards.Add( new TProcessedRewardMaxEnergy() );
							break;
						case IUIReward.eRewardType.E_SC:
							TRewardSC lsSC = (TRewardSC)lReward;
							lProcessedRewards.Add( new TProcessedRewardSC(lsSC.Amount) );
							break;
						case IUIReward.eRewardType.E_REPUTATION_POINT:
							TRewardReputationPoint lsReputationPoint = (TRewardReputationPoint)lReward;
							lProcessedRewards.Add( new TProcessedRewardReputationPoint(lsReputationPoint.Amount) );
							break;
						case IUIReward.eRewardType.E_RANKING_POINT:
							TRewardRankingPoint lsRankingPoint = (TRewardRankingPoint)lReward;
							lProcessedRewards.Add( new TProcessedRewardRankingPoint(lsRankingPoint.Amount) );
							break;
						case IUIReward.eRewardType.E_PASS_POINT:
							TRewardPassPoint lsPassPoint = (TRewardPassPoint)lReward;
							lProcessedRewards.Add( new TProcessedRewardPassPoint(lsPassPoint.Amount) );
							break;
						case IUIReward.eRewardType.E_GATCHA_CHEST:
							TRewardGatchaChest lsGatchaChest = (TRewardGatchaChest)lReward;
							lProcessedRewards.Add( new TProcessedRewardGatchaChest(lsGatchaChest.Amount, lsGatchaChest.Sku));
							break;
						case IUIReward.eRewardType.E_GATCHA_STONE:
							TRewardGatchaStone lsGatchaStone = (TRewardGatchaStone)lReward;
							lProcessedRewards.Add( new TProcessedRewardGatchaStone(lsGatchaStone.Amount, lsGatchaStone.Sku));
							break;
						case IUIReward.eRewardType.E_XP_AVATAR:
							TRewardXPAvatar lsXPAvatar = (TRewardXPAvatar)lReward;
							lProcessedRewards.Add( new TProcessedRewardXPAvatar(lsXPAvatar.Amount));
							break;
						case IUIReward.eRewardType.E_SPELL_POINT:
							TRewardSpellPoints lsSpellPoints = (TRewardSpellPoints)lReward;
							lProcessedRewards.Add( new TProcessedRewardSpellPoints(lsSpellPoints.Amount) );
							break;
						}
					}
				}
			}
			// Daily results take no draws and are appended last, in dictionary enumeration order.
			foreach (KeyValuePair<string,List<IDailyReward>> lReward in lRewardsDictDaily)
			{
				foreach( IDailyReward lDailyReward in lReward.Value)
				{
					switch(lDailyReward.Type)
					{
					case IUIReward.eRewardType.E_SC_DAILY:
						TRewardSCDaily lSCDaily = (TRewardSCDaily)lDailyReward;
						lProcessedRewards.Add( new TProcessedRewardSCDaily( lSCDaily.Amount ) );
						break;
					case IUIReward.eRewardType.E_HC_DAILY:
						TRewardHCDaily lHCDaily = (TRewardHCDaily)lDailyReward;
						lProcessedRewards.Add( new TProcessedRewardHCDaily( lHCDaily.Amount ) );
						break;
					case IUIReward.eRewardType.E_INSTANT_TICKET_DAILY:
						TRewardInstantTicketDaily lInstantTicketDaily = (TRewardInstantTicketDaily)lDailyReward;
						lProcessedRewards.Add( new TProcessedRewardInstantTicketDaily( lInstantTicketDaily.Amount ) );
						break;
					case IUIReward.eRewardType.E_ENERGY_DAILY:
						TRewardEnergyDaily lEnergyDaily = (TRewardEnergyDaily)lDailyReward;
						lProcessedRewards.Add( new TProcessedRewardEnergyDaily( lEnergyDaily.Amount ) );
						break;
					}
				}
			}
		}

		// A new list on each call, never null; it is empty when nothing was won or _times is not
		// positive.
		return lProcessedRewards;
	}

	/// <summary>
	/// Sums victory and wave XP and splits it. _creatures is decremented before dividing, so it
	/// must be at least 2. For example, 900 XP with _creatures 4 gives 300 per creature and 90
	/// (30%) per avatar, plus any E_XP_AVATAR amounts. Integer division drops remainders.
	/// </summary>
	public static void getXPReward(List<IProcessedReward> _rewards, ref long _xpPerCreature, ref long _xpPerAvatar, long _creatures)
	{
		// Only victory and wave XP feed the split; plain E_XP rewards are not counted.
		long lXP = 0;
		if (_rewards != null) 
		{
			foreach (IProcessedReward lReward in _rewards)
			{
				if(lReward.Type == IUIReward.eRewardType.E_XP_VICTORY)
				{
					TProcessedRewardXPVictory lsReward = (TProcessedRewardXPVictory)lReward;
					lXP = lXP + lsReward.Amount;
				}
				else if(lReward.Type == IUIReward.eRewardType.E_XP_WAVE)
				{
					TProcessedRewardXPWave lsReward = (TProcessedRewardXPWave)lReward;
					lXP = lXP + lsReward.Amount;
				}
			}
		}
		// Changes only the local copy; the caller's value is untouched.
		_creatures--;
		// Long integer division; for example 1000 XP with _creatures 4 divides by 3 and gives 333,
		// dropping the remainder.
		_xpPerCreature = lXP / _creatures;
		_xpPerAvatar = lXP / _creatures;
		// The avatar share is 30% of the truncated per-creature share, cast back to long, so 333
		// becomes 99 from 99.9.
		_xpPerAvatar = (long)(_xpPerAvatar * 0.3f);
		// Avatar XP rewards are added in full, not divided or scaled.
		if (_rewards != null) 
		{
			foreach (IProcessedReward lReward in _rewards)
			{
				if(lReward.Type == IUIReward.eRewardType.E_XP_AVATAR)
				{
					TProcessedRewardXPAvatar lsReward = (TProcessedRewardXPAvatar)lReward;
					_xpPerAvatar = _xpPerAvatar + lsReward.Amount;
				}
			}
		}
	}

	/// <summary>
	/// Throws on a duplicate ID, because Dictionary.Add does not overwrite.
	/// </summary>
	public static void getNumCreaturesReward(List<IProcessedReward> _rewards, ref Dictionary<int,string> _newCreatures)
	{
		// A null list or null dictionary leaves everything unchanged.
		if (_rewards != null && _newCreatures != null) 
		{
			foreach (IProcessedReward lReward in _rewards) 
			{
				if (lReward.Type == IUIReward.eRewardType.E_CREATURE) 
				{
					TProcessedRewardCreature lsReward = (TProcessedRewardCreature)lReward;
					// Keyed by the reward's ID with its sku as the value; the dictionary is
					// changed in place.
					_newCreatures.Add (lsReward.ID, lsReward.Sku);
				}
			}
		}
	}

	/// <summary>
	/// Collects runes by ID and sku in the same way; Dictionary.Add throws on a repeated ID here
	/// too.
	/// </summary>
	public static void getNumRunesReward(List<IProcessedReward> _rewards, ref Dictionary<int,string> _numNewRunes)
	{
		if (_rewards != null && _numNewRunes != null) 
		{
			foreach (IProcessedReward lReward in _rewards)
			{
				if(lReward.Type == IUIReward.eRewardType.E_RUNE)
				{
					TProcessedRewardRune lsReward = (TProcessedRewardRune)lReward;
					_numNewRunes.Add( lsReward.ID, lsReward.Sku );
				}
			}
		}
	}

	/// <summary>
	/// Sums amounts per sku into the caller's dictionary, adding to counts already present.
	/// </summary>
	public static void getEvolveItemsReward(List<IProcessedReward> _rewards, ref Dictionary<string,int> _evolveItems)
	{
		// Only rewards whose Type is E_EVOLUTION_ITEM are counted; E_SMALL_EVOLUTION_ITEM and
		// E_BIG_EVOLUTION_ITEM are not matched.
		if (_rewards != null && _evolveItems != null) 
		{
			foreach (IProcessedReward lReward in _rewards)
			{
				if(lReward.Type == IUIReward.eRewardType.E_EVOLUTION_ITEM)
				{
					TProcessedRewardEvolutionItem lsReward = (TProcessedRewardEvolutionItem)lReward;
					
					if (!_evolveItems.ContainsKey(lsReward.Sku)) 
					{
						_evolveItems.Add (lsReward.Sku, 0);
					}
					
					// For example, sku a with amounts 2 and 3 in the list, and a count of 1
					// already present, leaves a at 6.
					_evolveItems[lsReward.Sku] += lsReward.Amount;
				}
			}
		}
	}

	/// <summary>
	/// Sums potion amounts per sku taken from the size, adding to existing counts; only the
	/// E_POTION type is matched.
	/// </summary>
	public static void getPotionsReward(List<IProcessedReward> _rewards, ref Dictionary<string,int> _potions)
	{
		if (_rewards != null && _potions != null) 
		{
			foreach (IProcessedReward lReward in _rewards)
			{
				if(lReward.Type == IUIReward.eRewardType.E_POTION)
				{
					TProcessedRewardPotion lsReward = (TProcessedRewardPotion)lReward;
					
					string lSku = PotionsManager.Instance.getSkuForSize(lsReward.Size);
					// An empty sku is not added as a key, so the indexer below needs the key to
					// exist already for that case.
					if (lSku != string.Empty && !_potions.ContainsKey(lSku)) 
					{
						_potions.Add (lSku, 0);
					}
					
					// For example, two medium potions of 2 and 1 add 3 under the medium sku.
					_potions[lSku] += lsReward.Amount;
				}
			}
		}
	}

	/// <summary>
	/// Moves the element at _idx to the end of _newRewards; an index outside _rewards throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public static void swapItem(ref List<IProcessedReward> _newRewards, ref List<IProcessedReward> _rewards, int _idx)
	{
		_newRewards.Add (_rewards [_idx]);
		_rewards.RemoveAt (_idx);
	}

	/// <summary>
	/// Moves every reward of _type, in order, from _rewards to the end of _newRewards. After each
	/// removal the index steps back, so the element that slid into its slot is not skipped.
	/// </summary>
	public static void __add(ref List<IProcessedReward> _newRewards, ref List<IProcessedReward> _rewards, IUIReward.eRewardType _type)
	{
		for(int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == _type)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
	}

	/// <summary>
	/// Order: big items by type, then generic items whose sku is big, then the small type, then
	/// generic small. Generic items of any other size stay behind.
	/// </summary>
	public static void __addEvoItems(ref List<IProcessedReward> _newRewards, ref List<IProcessedReward> _rewards)
	{
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if (_rewards[i].Type == IUIReward.eRewardType.E_BIG_EVOLUTION_ITEM)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_EVOLUTION_ITEM)
			{
				TProcessedRewardEvolutionItem lsItem = (TProcessedRewardEvolutionItem)_rewards[i];
				// The size comes from EvolveItemsManager per sku, so a generic item is placed only
				// when that lookup returns big or small.
				if(EvolveItemsManager.Instance.getSizeBySku( lsItem.Sku ) == EvolveItemsManager.TEvolveItem.eSize.E_BIG)
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_SMALL_EVOLUTION_ITEM)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_EVOLUTION_ITEM)
			{
				TProcessedRewardEvolutionItem lsItem = (TProcessedRewardEvolutionItem)_rewards[i];
				if(EvolveItemsManager.Instance.getSizeBySku( lsItem.Sku ) == EvolveItemsManager.TEvolveItem.eSize.E_SMALL)
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
	}

	/// <summary>
	/// Big, medium, then small, each as its sized type followed by the generic type matched on sku.
	/// Generic stones whose sku matches no size stay behind.
	/// </summary>
	public static void __addStone(ref List<IProcessedReward> _newRewards, ref List<IProcessedReward> _rewards)
	{
		// Six passes over what is left of the list. For example, small stone, generic stone with
		// the big sku, big stone comes out as big stone, generic big, small stone.
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if (_rewards[i].Type == IUIReward.eRewardType.E_BIG_GATCHA_STONE)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_GATCHA_STONE)
			{
				TProcessedRewardGatchaStone lsItem = (TProcessedRewardGatchaStone)_rewards[i];
				// GatchaManager is asked for the big sku again for every generic stone checked.
				if(lsItem.Sku == GatchaManager.Instance.getStoneSku(GatchaManager.eRewardSize.E_BIG))
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_MEDIUM_GATCHA_STONE)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_GATCHA_STONE)
			{
				TProcessedRewardGatchaStone lsItem = (TProcessedRewardGatchaStone)_rewards[i];
				if(lsItem.Sku == GatchaManager.Instance.getStoneSku(GatchaManager.eRewardSize.E_MEDIUM))
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_SMALL_GATCHA_STONE)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_GATCHA_STONE)
			{
				TProcessedRewardGatchaStone lsItem = (TProcessedRewardGatchaStone)_rewards[i];
				if(lsItem.Sku == GatchaManager.Instance.getStoneSku(GatchaManager.eRewardSize.E_SMALL))
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
	}

	/// <summary>
	/// Same big-medium-small order for stone parts, matched the same way as stones.
	/// </summary>
	public static void __addStonePart(ref List<IProcessedReward> _newRewards, ref List<IProcessedReward> _rewards)
	{
		// Stone-part sizes come from getStonePartSku, which is separate from the stone skus used
		// above.
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if (_rewards[i].Type == IUIReward.eRewardType.E_BIG_GATCHA_STONE_PART)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_GATCHA_STONE_PART)
			{
				TProcessedRewardGatchaStonePart lsItem = (TProcessedRewardGatchaStonePart)_rewards[i];
				if(lsItem.Sku == GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_BIG))
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_MEDIUM_GATCHA_STONE_PART)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_GATCHA_STONE_PART)
			{
				TProcessedRewardGatchaStonePart lsItem = (TProcessedRewardGatchaStonePart)_rewards[i];
				if(lsItem.Sku == GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_MEDIUM))
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_SMALL_GATCHA_STONE_PART)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_GATCHA_STONE_PART)
			{
				TProcessedRewardGatchaStonePart lsItem = (TProcessedRewardGatchaStonePart)_rewards[i];
				if(lsItem.Sku == GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_SMALL))
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
	}

	/// <summary>
	/// Same big-medium-small order for chests.
	/// </summary>
	public static void __addChest(ref List<IProcessedReward> _newRewards, ref List<IProcessedReward> _rewards)
	{
		// Chest sizes come from getChestSku and are matched on exact sku equality.
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if (_rewards[i].Type == IUIReward.eRewardType.E_BIG_GATCHA_CHEST)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_GATCHA_CHEST)
			{
				TProcessedRewardGatchaChest lsItem = (TProcessedRewardGatchaChest)_rewards[i];
				if(lsItem.Sku == GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_BIG))
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_MEDIUM_GATCHA_CHEST)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_GATCHA_CHEST)
			{
				TProcessedRewardGatchaChest lsItem = (TProcessedRewardGatchaChest)_rewards[i];
				if(lsItem.Sku == GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_MEDIUM))
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_SMALL_GATCHA_CHEST)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_GATCHA_CHEST)
			{
				TProcessedRewardGatchaChest lsItem = (TProcessedRewardGatchaChest)_rewards[i];
				if(lsItem.Sku == GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_SMALL))
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
	}
	
	/// <summary>
	/// Same order for potions, using Size instead of sku for the generic type.
	/// </summary>
	public static void __addPotion(ref List<IProcessedReward> _newRewards, ref List<IProcessedReward> _rewards)
	{
		// Generic potions are matched on Size, so every E_POTION with one of the three sizes is
		// placed.
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if (_rewards[i].Type == IUIReward.eRewardType.E_BIG_POTION)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_POTION)
			{
				TProcessedRewardPotion lsItem = (TProcessedRewardPotion)_rewards[i];
				if(lsItem.Size == PotionsManager.eSize.E_BIG)
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_MEDIUM_POTION)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_POTION)
			{
				TProcessedRewardPotion lsItem = (TProcessedRewardPotion)_rewards[i];
				if(lsItem.Size == PotionsManager.eSize.E_MEDIUM)
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_SMALL_POTION)
			{
				swapItem(ref _newRewards, ref _rewards, i);
				--i;
			}
		}
		for (int i = 0; i < _rewards.Count; ++i)
		{
			if(_rewards[i].Type == IUIReward.eRewardType.E_POTION)
			{
				TProcessedRewardPotion lsItem = (TProcessedRewardPotion)_rewards[i];
				if(lsItem.Size == PotionsManager.eSize.E_SMALL)
				{
					swapItem(ref _newRewards, ref _rewards, i);
					--i;
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the list in display order by moving items category by category. Anything that no
	/// step picks up is left in the old list and is discarded when the list is replaced below.
	/// </summary>
	public static void sortRewards(ref List<IProcessedReward> _rewards)
	{
		// Starts empty; each step moves items out of _rewards, so a reward ends up in at most one
		// place. Order within a step keeps the input order: SC 10, creature A, SC 5 becomes
		// creature A, SC 10, SC 5.
		List<IProcessedReward> lRewards = new List<IProcessedReward>();
		// Creatures come first, then runes and spell points, then evolution items and books.
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_CREATURE);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_RUNE);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_SPELL_POINT);
		// also adds E_EVOLUTION_ITEM by any size
		__addEvoItems (ref lRewards, ref _rewards);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_BOOK);
		__addStone (ref lRewards, ref _rewards);
		__addStonePart (ref lRewards, ref _rewards);
		__addChest (ref lRewards, ref _rewards);
		// also adds E_POTION by any size
		__addPotion (ref lRewards, ref _rewards);
		// After all items come energy, points, tickets, XP, soft currency and, last, hard
		// currency.
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_ENERGY);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_ENERGY_MAX);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_ENERGY_DAILY);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_REPUTATION_POINT);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_RANKING_POINT);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_PASS_POINT);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_INSTANT_TICKET);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_INSTANT_TICKET_DAILY);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_XP_AVATAR);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_XP_VICTORY);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_XP_WAVE);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_XP);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_SC_VICTORY);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_SC_WAVE);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_SC);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_SC_DAILY);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_HC);
		__add (ref lRewards, ref _rewards, IUIReward.eRewardType.E_HC_DAILY);
		
		// The list object is refilled rather than replaced, so other references to it see the new
		// order.
		_rewards.Clear ();
		foreach (IProcessedReward item in lRewards) 
		{
			_rewards.Add(item);
		}
	}

	/// <summary>
	/// Merges rewards of the same type into the first occurrence. Sku- or size-keyed types only
	/// merge when the sku or size is equal. Amounts are added into the existing reward object
	/// itself, which is the same object any other list holding it sees. Types with no case here,
	/// such as max energy and avatar XP, are left unmerged.
	/// </summary>
	public static void joinRewards(ref List<IProcessedReward> _rewards)
	{
		// Walks every enum value in declaration order; for each, the i loop finds occurrences and
		// the j loop folds later matches into the one at i.
		foreach (IUIReward.eRewardType type in System.Enum.GetValues(typeof(IUIReward.eRewardType))) 
		{
			int loc_id = -1;
			for(int i = 0; i < _rewards.Count; ++i)
			{
				if(_rewards[i].Type == type)
				{
					// loc_id follows i, so for sku- or size-keyed types each distinct sku gets its
					// own merge target. For example runes A, B, A, B become A at index 0 with both
					// A amounts and B at index 1 with both B amounts.
					loc_id = i;
					for(int j = loc_id + 1; j < _rewards.Count; ++j)
					{
						if(_rewards[j].Type == type)
						{
							switch(type)
							{
							case IUIReward.eRewardType.E_BOOK:
								TProcessedRewardBook book = (TProcessedRewardBook)_rewards[loc_id];
								TProcessedRewardBook other_book = (TProcessedRewardBook)_rewards[j];
								// For example, books of 3 and 4 leave one book of 7 in the first
								// position.
								book.Amount += other_book.Amount;
								_rewards.RemoveAt(j);
								// Stepping j back after RemoveAt keeps the element that slid into
								// slot j from being skipped.
								j--;
								break;
							case IUIReward.eRewardType.E_CREATURE:
								TProcessedRewardCreature creature = (TProcessedRewardCreature)_rewards[loc_id];
								TProcessedRewardCreature other_creature = (TProcessedRewardCreature)_rewards[j];
								// Creatures merge only on equal sku; different skus stay as
								// separate entries.
								if(creature.Sku == other_creature.Sku)
								{
									creature.Amount += other_creature.Amount;
									_rewards.RemoveAt(j);
									j--;
								}
								break;
							case IUIReward.eRewardType.E_ENERGY:
								TProcessedRewardEnergy energy = (TProcessedRewardEnergy)_rewards[loc_id];
								TProcessedRewardEnergy other_energy = (TProcessedRewardEnergy)_rewards[j];
								energy.Amount += other_energy.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;

							case IUIReward.eRewardType.E_ENERGY_DAILY:
								TProcessedRewardEnergyDaily energyDaily = (TProcessedRewardEnergyDaily)_rewards[loc_id];
								TProcessedRewardEnergyDaily other_energyDaily = (TProcessedRewardEnergyDaily)_rewards[j];
								energyDaily.Amount += other_energyDaily.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_EVOLUTION_ITEM:
								TProcessedRewardEvolutionItem item = (TProcessedRewardEvolutionItem)_rewards[loc_id];
								TProcessedRewardEvolutionItem other_item = (TProcessedRewardEvolutionItem)_rewards[j];
								if(item.Sku == other_item.Sku)
								{
									item.Amount += other_item.Amount;
									_rewards.RemoveAt(j);
									j--;
								}
								break;
							case IUIReward.eRewardType.E_HC:
								TProcessedRewardHC hc = (TProcessedRewardHC)_rewards[loc_id];
								TProcessedRewardHC other_hc = (TProcessedRewardHC)_rewards[j];
								hc.Amount += other_hc.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;

							case IUIReward.eRewardType.E_HC_DAILY:
								TProcessedRewardHCDaily hcDaily = (TProcessedRewardHCDaily)_rewards[loc_id];
								TProcessedRewardHCDaily other_hcDaily = (TProcessedRewardHCDaily)_rewards[j];
								hcDaily.Amount += other_hcDaily.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_INSTANT_TICKET:
								TProcessedRewardInstantTicket it = (TProcessedRewardInstantTicket)_rewards[loc_id];
								TProcessedRewardInstantTicket other_it = (TProcessedRewardInstantTicket)_rewards[j];
								it.Amount += other_it.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_INSTANT_TICKET_DAILY:
								TProcessedRewardInstantTicketDaily itDaily = (TProcessedRewardInstantTicketDaily)_rewards[loc_id];
								TProcessedRewardInstantTicketDaily other_itDaily = (TProcessedRewardInstantTicketDaily)_rewards[j];
								itDaily.Amount += other_itDaily.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_POTION:
								TProcessedRewardPotion potion = (TProcessedRewardPotion)_rewards[loc_id];
								TProcessedRewardPotion other_potion = (TProcessedRewardPotion)_rewards[j];
								// Potions merge on equal Size, so a big and a small potion stay
								// apart.
								if(potion.Size == other_potion.Size)
								{
									potion.Amount += other_potion.Amount;
									_rewards.RemoveAt(j);
									j--;
								}
								break;
							case IUIReward.eRewardType.E_RUNE:
								TProcessedRewardRune rune = (TProcessedRewardRune)_rewards[loc_id];
								TProcessedRewardRune other_rune = (TProcessedRewardRune)_rewards[j];
								if(rune.Sku == other_rune.Sku)
								{
									rune.Amount += other_rune.Amount;
									_rewards.RemoveAt(j);
									j--;
								}
								break;
							case IUIReward.eRewardType.E_SC_VICTORY:
								TProcessedRewardSCVictory scVictory = (TProcessedRewardSCVictory)_rewards[loc_id];
								TProcessedRewardSCVictory other_scVictory = (TProcessedRewardSCVictory)_rewards[j];
								scVictory.Amount += other_scVictory.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_SC_WAVE:
								TProcessedRewardSCWave scWave = (TProcessedRewardSCWave)_rewards[loc_id];
								TProcessedRewardSCWave other_scWave = (TProcessedRewardSCWave)_rewards[j];
								// Wave rewards merge on type alone, without comparing their waves.
								scWave.Amount += other_scWave.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_SC_DAILY:
								TProcessedRewardSCDaily scDaily = (TProcessedRewardSCDaily)_rewards[loc_id];
								TProcessedRewardSCDaily other_scDaily = (TProcessedRewardSCDaily)_rewards[j];
								scDaily.Amount += other_scDaily.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_XP_VICTORY:
								TProcessedRewardXPVictory xpVictory = (TProcessedRewardXPVictory)_rewards[loc_id];
								TProcessedRewardXPVictory other_xpVictory = (TProcessedRewardXPVictory)_rewards[j];
								xpVictory.Amount += other_xpVictory.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_XP_WAVE:
								TProcessedRewardXPWave xpWave = (TProcessedRewardXPWave)_rewards[loc_id];
								TProcessedRewardXPWave other_xpWave = (TProcessedRewardXPWave)_rewards[j];
								xpWave.Amount += other_xpWave.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_SPELL_POINT:
								TProcessedRewardSpellPoints spellPoints = (TProcessedRewardSpellPoints)_rewards[loc_id];
								TProcessedRewardSpellPoints other_spellPoints = (TProcessedRewardSpellPoints)_rewards[j];
								spellPoints.Amount += other_spellPoints.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							case IUIReward.eRewardType.E_GATCHA_STONE:
								TProcessedRewardGatchaStone gatchaStone = (TProcessedRewardGatchaStone)_rewards[loc_id];
								TProcessedRewardGatchaStone other_gatchaStone = (TProcessedRewardGatchaStone)_rewards[j];
								if(gatchaStone.Sku == other_gatchaStone.Sku)
								{
									gatchaStone.Amount += other_gatchaStone.Amount;
									_rewards.RemoveAt(j);
									j--;
								}
								break;
							case IUIReward.eRewardType.E_GATCHA_CHEST:
								TProcessedRewardGatchaChest gatcha = (TProcessedRewardGatchaChest)_rewards[loc_id];
								TProcessedRewardGatchaChest other_gatcha = (TProcessedRewardGatchaChest)_rewards[j];
								if(gatcha.Sku == other_gatcha.Sku)
								{
									gatcha.Amount += other_gatcha.Amount;
									_rewards.RemoveAt(j);
									j--;
								}
								break;
							case IUIReward.eRewardType.E_GATCHA_STONE_PART:
								TProcessedRewardGatchaStonePart gatchaSP = (TProcessedRewardGatchaStonePart)_rewards[loc_id];
								TProcessedRewardGatchaStonePart other_gatchaSP = (TProcessedRewardGatchaStonePart)_rewards[j];
								if(gatchaSP.Sku == other_gatchaSP.Sku)
								{
									gatchaSP.Amount += other_gatchaSP.Amount;
									_rewards.RemoveAt(j);
									j--;
								}
								break;

							case IUIReward.eRewardType.E_REPUTATION_POINT:
								TProcessedRewardReputationPoint rep = (TProcessedRewardReputationPoint)_rewards[loc_id];
								TProcessedRewardReputationPoint other_rep = (TProcessedRewardReputationPoint)_rewards[j];
								rep.Amount += other_rep.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;

							case IUIReward.eRewardType.E_RANKING_POINT:
								TProcessedRewardRankingPoint rank = (TProcessedRewardRankingPoint)_rewards[loc_id];
								TProcessedRewardRankingPoint other_rank = (TProcessedRewardRankingPoint)_rewards[j];
								rank.Amount += other_rank.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;

							case IUIReward.eRewardType.E_PASS_POINT:
								TProcessedRewardPassPoint pass = (TProcessedRewardPassPoint)_rewards[loc_id];
								TProcessedRewardPassPoint other_pass = (TProcessedRewardPassPoint)_rewards[j];
								pass.Amount += other_pass.Amount;
								_rewards.RemoveAt(j);
								j--;
								break;
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// _source: use to discern what rewards call this method
	/// </summary>
	//-----------------------------------------------
	public static void getRewards(string _rewards, InboxTray.Letter.eSource _source)
	{
		// E_BOTH means nothing is rolled: every listed reward, including all creature candidates,
		// is granted.
		List<IProcessedReward> lProcessedrewards = getRewardsDict (_rewards, IUIReward.eVictoryType.E_BOTH, 1);
		// The list is credited by the list overload with _excludeAvatarXP false, so avatar XP is
		// included.
		if (lProcessedrewards != null) 
		{
			getRewards (lProcessedrewards, _source);
		}
	}

	/// <summary>
	/// Credits each reward to the player. Types without a case, including the daily types, are not
	/// credited here.
	/// </summary>
	public static void getRewards(List<IProcessedReward> _rewards, InboxTray.Letter.eSource _source, bool _excludeAvatarXP = false)
	{
		// Goes in list order; each case casts to the processed class for its type and hands the
		// amount or sku to the matching manager.
		for (int i = 0; i < _rewards.Count; ++i)
		{
			IUIReward.eRewardType type = _rewards[i].Type;
			switch (type)
			{
			case IUIReward.eRewardType.E_BOOK:
				TProcessedRewardBook lBook = (TProcessedRewardBook)_rewards[i];
				EvolveItemsManager.Instance.addBook (lBook.Amount);
				break;
			case IUIReward.eRewardType.E_CREATURE:
				TProcessedRewardCreature lCreature = (TProcessedRewardCreature)_rewards[i];
				// The ID as a string is the creature's key, and MissionsManager is told of the
				// same ID.
				CreatureManager.Instance.addCreature (lCreature.ID.ToString (), lCreature.Sku);
                MissionsManager.Instance.obtainCreature (lCreature.ID.ToString());
                break;
			case IUIReward.eRewardType.E_ENERGY:
                    // Energy is not credited for these sources.
                    if ((_source != InboxTray.Letter.eSource.COUNT
                        && _source != InboxTray.Letter.eSource.ach
                        && _source != InboxTray.Letter.eSource.dlo
                        && _source != InboxTray.Letter.eSource.dre
                        && _source != InboxTray.Letter.eSource.shp))
				{
					// Every other source, including any value not named in the condition, receives
					// the energy.
					TProcessedRewardEnergy lEnergy = (TProcessedRewardEnergy)_rewards [i];
					PlayerProfile.Instance.incCurrency (Currency.eType.E_ENERGY, lEnergy.Amount);
				}
				break;
			case IUIReward.eRewardType.E_EVOLUTION_ITEM:
				TProcessedRewardEvolutionItem lEvolutionItem = (TProcessedRewardEvolutionItem)_rewards [i];
				EvolveItemsManager.Instance.addObtainedItem (lEvolutionItem.Sku, lEvolutionItem.Amount);
				break;
			case IUIReward.eRewardType.E_HC:
				TProcessedRewardHC lHC = (TProcessedRewardHC)_rewards [i];
				PlayerProfile.Instance.incCurrency (Currency.eType.E_HARD, lHC.Amount);
				break;
			case IUIReward.eRewardType.E_INSTANT_TICKET:
				TProcessedRewardInstantTicket lInstantTicket = (TProcessedRewardInstantTicket)_rewards[i];
				PlayerProfile.Instance.incCurrency(Currency.eType.E_TICKETS, lInstantTicket.Amount);
				break;
			case IUIReward.eRewardType.E_POTION:
				TProcessedRewardPotion lPotion = (TProcessedRewardPotion)_rewards [i];
				// Potions are credited under the sku for their size.
				PotionsManager.Instance.addObtainedItem (PotionsManager.Instance.getSkuForSize (lPotion.Size), lPotion.Amount);
				break;
			case IUIReward.eRewardType.E_RUNE:
				TProcessedRewardRune lRune = (TProcessedRewardRune)_rewards [i];
				// Runes are keyed by ID as a string, like creatures, and reported to
				// MissionsManager.
				RuneManager.Instance.addRune (lRune.ID.ToString (), lRune.Sku);
                MissionsManager.Instance.obtainRune (lRune.ID.ToString());
                break;
			case IUIReward.eRewardType.E_SC_VICTORY:
				TProcessedRewardSCVictory lSCVictory = (TProcessedRewardSCVictory)_rewards [i];
				PlayerProfile.Instance.incCurrency (Currency.eType.E_SOFT, lSCVictory.Amount);
				break;
			case IUIReward.eRewardType.E_SC_WAVE:
				TProcessedRewardSCWave lSCWave = (TProcessedRewardSCWave)_rewards [i];
				PlayerProfile.Instance.incCurrency (Currency.eType.E_SOFT, lSCWave.Amount);
				break;
			case IUIReward.eRewardType.E_SC:
				TProcessedRewardSC lSC = (TProcessedRewardSC)_rewards [i];
				PlayerProfile.Instance.incCurrency (Currency.eType.E_SOFT, lSC.Amount);
				break;
			case IUIReward.eRewardType.E_GATCHA_CHEST:
				TProcessedRewardGatchaChest lGatchaChest = (TProcessedRewardGatchaChest)_rewards [i];
				// Chests, stones and stone parts all go through addGatcha with their sku and
				// amount.
				GatchaManager.Instance.addGatcha (lGatchaChest.Sku, lGatchaChest.Amount);
				break;
			case IUIReward.eRewardType.E_GATCHA_STONE:
				TProcessedRewardGatchaStone lGatchaStone = (TProcessedRewardGatchaStone)_rewards [i];
				GatchaManager.Instance.addGatcha (lGatchaStone.Sku, lGatchaStone.Amount);
				break;
			case IUIReward.eRewardType.E_GATCHA_STONE_PART:
				TProcessedRewardGatchaStonePart lGatchaStonePart = (TProcessedRewardGatchaStonePart)_rewards [i];
				GatchaManager.Instance.addGatcha (lGatchaStonePart.Sku, lGatchaStonePart.Amount);
				break;

			case IUIReward.eRewardType.E_ENERGY_MAX:
				TProcessedRewardMaxEnergy newMaxEnergy = (TProcessedRewardMaxEnergy)_rewards[i];
				// Max energy is credited as an energy currency increase using the object's Amount
				// as a float.
				PlayerProfile.Instance.incCurrency(Currency.eType.E_ENERGY, (float)newMaxEnergy.Amount);
				break;

			case IUIReward.eRewardType.E_XP_AVATAR:
				// Lets callers that grant avatar XP separately, for example through
				// getXPAvatarRewards, avoid crediting it twice.
				if (!_excludeAvatarXP)
				{
					TProcessedRewardXPAvatar lXPAvatar = (TProcessedRewardXPAvatar)_rewards[i];
					AvatarManager.Instance.incXP(lXPAvatar.Amount, __incLevel);
				}
				break;

			case IUIReward.eRewardType.E_SPELL_POINT:
				TProcessedRewardSpellPoints spellPoints = (TProcessedRewardSpellPoints)_rewards [i];
				PlayerProfile.Instance.incCurrency (Currency.eType.E_SPELL_POINTS, spellPoints.Amount);
				break;


			case IUIReward.eRewardType.E_REPUTATION_POINT:
				TProcessedRewardReputationPoint rep = (TProcessedRewardReputationPoint)_rewards [i];
				PlayerProfile.Instance.incCurrency (Currency.eType.E_REPUTATION_POINT, rep.Amount);
				break;
			case IUIReward.eRewardType.E_RANKING_POINT:
				TProcessedRewardRankingPoint rank = (TProcessedRewardRankingPoint)_rewards [i];
				PlayerProfile.Instance.incCurrency (Currency.eType.E_RANKING_POINT, rank.Amount);
				break;
			case IUIReward.eRewardType.E_PASS_POINT:
				TProcessedRewardPassPoint pass = (TProcessedRewardPassPoint)_rewards [i];
				PlayerProfile.Instance.incCurrency (Currency.eType.E_PASS_POINT, pass.Amount);
				break;
		}
	}
	}

	//-----------------------------------------------
	// Methods
	//-----------------------------------------------
	public static void getXPAvatarRewards(List<IProcessedReward> _rewards, InboxTray.Letter.eSource _source)
	{
		// Credits only E_XP_AVATAR, passing __incLevel as the callback to incXP, and ignores every
		// other type.
		for(int i = 0; i < _rewards.Count; ++i)
		{
			IUIReward.eRewardType type = _rewards[i].Type;
			switch(type)
			{
			case IUIReward.eRewardType.E_XP_AVATAR:
				TProcessedRewardXPAvatar lXPAvatar = (TProcessedRewardXPAvatar)_rewards[i];
				AvatarManager.Instance.incXP(lXPAvatar.Amount, __incLevel);
				break;
			}
		}
	}

	//-----------------------------------------------
	// Methods
	//-----------------------------------------------
	public static List<IProcessedReward> jsonToList(JSONArray _array)
	{
		// A null _array throws at Count.
		List<IProcessedReward> lRet = new List<IProcessedReward> ();
		for (int i = 0; i < _array.Count; i++)
		{
			// Empty objects are skipped. Unknown types and entries missing their fields are
			// dropped silently.
			if (_array [i] != null && _array [i].AsObject.GetKeys().Count > 0)
			{
				JSONNode lsObj = _array[i];
				// The "type" field is cast to string and mapped like the reward strings; only the
				// listed kinds are built, each when its required fields exist.
				switch(IUIReward.rewardTypeStrToEnum((string)lsObj["type"]))
				{
				case IUIReward.eRewardType.E_SMALL_EVOLUTION_ITEM:
				case IUIReward.eRewardType.E_BIG_EVOLUTION_ITEM:
					// Only the small and big evolution types are read here; the generic
					// E_EVOLUTION_ITEM has no case.
					if (lsObj["sku"] != null 
					    && lsObj["quantity"] != null)
					{
						// ToString on a JSON string node keeps the surrounding quotes, so they are
						// stripped to get the bare sku.
						string lSku = lsObj["sku"].ToString().Replace("\"", string.Empty);
						lRet.Add( new TProcessedRewardEvolutionItem(lSku, lsObj["quantity"].AsInt));
					}
					break;
				case IUIReward.eRewardType.E_BOOK:
					if (lsObj["quantity"] != null)
					{
						lRet.Add( new TProcessedRewardBook(lsObj["quantity"].AsInt) );
					}
					break;
				case IUIReward.eRewardType.E_ENERGY:
					if (lsObj["quantity"] != null)
					{
						lRet.Add( new TProcessedRewardEnergy(lsObj["quantity"].AsInt) );
					}
					break;
				// Both sku and id must be present, and only the sku is passed on, with the flag
				// false.
				case IUIReward.eRewardType.E_RUNE:
					if (lsObj["sku"] != null 
					    && lsObj["id"] != null)
					{
						string lSku = lsObj["sku"].ToString().Replace("\"", string.Empty);
						lRet.Add( new TProcessedRewardRune(lSku, false) );
					}
					break;
				case IUIReward.eRewardType.E_SMALL_POTION:
					if (lsObj["quantity"] != null)
					{
						// The sized potion types all become the one processed potion class, with
						// the matching size.
						lRet.Add( new TProcessedRewardPotion(lsObj["quantity"].AsInt, PotionsManager.eSize.E_SMALL) );
					}
					break;
				case IUIReward.eRewardType.E_MEDIUM_POTION:
					if (lsObj["quantity"] != null)
					{
						lRet.Add( new TProcessedRewardPotion(lsObj["quantity"].AsInt, PotionsManager.eSize.E_MEDIUM) );
					}
					break;
				case IUIReward.eRewardType.E_BIG_POTION:
					if (lsObj["quantity"] != null)
					{
						lRet.Add( new TProcessedRewardPotion(lsObj["quantity"].AsInt, PotionsManager.eSize.E_BIG) );
					}
					break;
				case IUIReward.eRewardType.E_INSTANT_TICKET:
					if (lsObj["quantity"] != null)
					{
						lRet.Add( new TProcessedRewardInstantTicket(lsObj["quantity"].AsInt));
					}
					break;
				}
			}
		}
		return lRet;
	}

	/// <summary>
	/// Reports before and after totals as current and current plus amount, so it must run before
	/// the rewards are credited; otherwise both values include the reward.
	/// </summary>
	public static void trackRewards(List<IProcessedReward> _rewards, TrackingStatesManager.eWhere _where)
	{
		// Walks in list order and sends one tracking event per tracked type; creatures, max energy
		// and runes are cast but send nothing, and types with no case are skipped.
		for (int i = 0; i < _rewards.Count; ++i)
		{
			IUIReward.eRewardType type = _rewards [i].Type;
			switch (type) 
			{
			case IUIReward.eRewardType.E_BOOK:
				TProcessedRewardBook book = (TProcessedRewardBook)_rewards [i];
				// For example, with 40 books owned and a reward of 5, this reports 40, then 45.
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.eCurrency.Book, _where, EvolveItemsManager.Instance.ObtainedBook, EvolveItemsManager.Instance.ObtainedBook + book.Amount );
				break;
			case IUIReward.eRewardType.E_CREATURE:
				TProcessedRewardCreature creature = (TProcessedRewardCreature)_rewards [i];

				break;
			case IUIReward.eRewardType.E_ENERGY:
				TProcessedRewardEnergy energy = (TProcessedRewardEnergy)_rewards [i];
				// Currency totals are read from PlayerProfile and cast to int before the amount is
				// added.
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.eCurrency.PvE_NRG, _where, (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_ENERGY ), (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_ENERGY ) + energy.Amount );
				break;
			case IUIReward.eRewardType.E_ENERGY_MAX:
				TProcessedRewardMaxEnergy energyMax = (TProcessedRewardMaxEnergy)_rewards [i];
				
				break;
			case IUIReward.eRewardType.E_EVOLUTION_ITEM:
				TProcessedRewardEvolutionItem item = (TProcessedRewardEvolutionItem)_rewards [i];
				// Evolution items report under the tracking currency that TrackingStatesManager
				// maps from their sku.
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.getEvolutionItemCurrencyType( item.Sku ), _where, EvolveItemsManager.Instance.countObtainedItem( item.Sku ), EvolveItemsManager.Instance.countObtainedItem( item.Sku ) + item.Amount );
				break;
			case IUIReward.eRewardType.E_HC:
				TProcessedRewardHC hc = (TProcessedRewardHC)_rewards [i];
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.eCurrency.HC, _where, (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_HARD ), (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_HARD ) + hc.Amount );
				break;
			case IUIReward.eRewardType.E_INSTANT_TICKET:
				TProcessedRewardInstantTicket ticket = (TProcessedRewardInstantTicket)_rewards [i];
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.eCurrency.Instant_Tickets, _where, (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_TICKETS ), (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_TICKETS ) + ticket.Amount );
				break;
			case IUIReward.eRewardType.E_POTION:
				TProcessedRewardPotion potion = (TProcessedRewardPotion)_rewards [i];
				string potionSku = PotionsManager.Instance.getSkuForSize( potion.Size );
				// Potions use their size both for the tracking currency and for the sku whose
				// count is read.
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.getPotionCurrencyType ( potion.Size ), _where, PotionsManager.Instance.countObtained( potionSku ), PotionsManager.Instance.countObtained( potionSku ) + potion.Amount );
				break;
			case IUIReward.eRewardType.E_RUNE:
				TProcessedRewardRune rune = (TProcessedRewardRune)_rewards [i];
				break;
			case IUIReward.eRewardType.E_SC_VICTORY:
				TProcessedRewardSCVictory scVictory = (TProcessedRewardSCVictory)_rewards [i];
				// All three soft-currency kinds report under SC.
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.eCurrency.SC, _where, (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ), (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ) + scVictory.Amount );
				break;
			case IUIReward.eRewardType.E_SC_WAVE:
				TProcessedRewardSCWave scWave = (TProcessedRewardSCWave)_rewards [i];
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.eCurrency.SC, _where, (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ), (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ) + scWave.Amount );
				break;
			case IUIReward.eRewardType.E_SC:
				TProcessedRewardSC sc = (TProcessedRewardSC)_rewards [i];
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.eCurrency.SC, _where, (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ), (int)PlayerProfile.Instance.getCurrency( Currency.eType.E_SOFT ) + sc.Amount );
				break;
			case IUIReward.eRewardType.E_GATCHA_CHEST:
				TProcessedRewardGatchaChest chest = (TProcessedRewardGatchaChest)_rewards [i];
				// Chests and stones read GatchaManager's separate counts for each.
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.getGatchaChestType( chest.Sku ), _where, GatchaManager.Instance.countObtainedChest( chest.Sku ), GatchaManager.Instance.countObtainedChest( chest.Sku ) + chest.Amount );
				break;
			case IUIReward.eRewardType.E_GATCHA_STONE:
				TProcessedRewardGatchaStone stone = (TProcessedRewardGatchaStone)_rewards [i];
				TrackingStatesManager.TrackRuneEcoEarn( TrackingStatesManager.getGatchaStoneType( stone.Sku ), _where, GatchaManager.Instance.countObtainedStone( stone.Sku ), GatchaManager.Instance.countObtainedStone( stone.Sku ) + stone.Amount );
				break;
			}
		}
	}

	/// <summary>
	/// Always uses E_BOTH, so every listed reward is shown. They are added in reverse order of the
	/// list.
	/// </summary>
	public static void addLoot(string _rewards, GameObject _parent, GameObject _goTooltipAnchor)
	{
		// Parsed with wave 1 and one repetition; the result is neither merged nor sorted, unlike
		// the list overload.
		List<IProcessedReward> rewards = getRewardsDict(_rewards, IUIReward.eVictoryType.E_BOTH, 1);
		for(int i = rewards.Count - 1; i >= 0; --i)
		{
			addLoot(rewards[i], _parent, _goTooltipAnchor);
		}
		// Forces the layout to recompute now, so the size fitters reflect the new children in this
		// frame.
		foreach (ContentSizeFitter lLayoutGroup in _parent.GetComponentsInChildren<ContentSizeFitter>() ) 
		{
			LayoutRebuilder.ForceRebuildLayoutImmediate (lLayoutGroup.GetComponent<RectTransform> ());
		}
	}

	/// <summary>
	/// Creates a Loot GameObject as a child of the given parent and attaches its tooltip.
	/// </summary>
	/// <param name="_parent">Parent.</param>
	public static void addLoot(IProcessedReward _reward, GameObject _parent, GameObject _goTooltipAnchor)
	{
		// The inline prefab is loaded on each call; a missing prefab adds nothing.
		GameObject lPrefab = (GameObject)Resources.Load ("UI/Prefabs/Rewards/RewardInline");
		if (lPrefab != null) 
		{
			GameObject lGo = (GameObject)MonoBehaviour.Instantiate(lPrefab);
			// Unlike create, the object is filled by configureExternal straight from the reward.
			Reward.configureExternal( lGo, _reward );
			
			// Passing false keeps the prefab's local layout values instead of keeping its world
			// position.
			lGo.transform.SetParent(_parent.transform, false);
			
			// The tooltip key is the reward's TID; the list overload passes a null anchor.
			TooltipManager.Instance.add(lGo, _goTooltipAnchor, TooltipManager.eAnchorType.E_CENTER, TooltipManager.eTooltipType.E_SHORT_DESC, TooltipManager.eOffsetType.E_LIST, null, new string[] { _reward.TID });
		}
	}

	/// <summary>
	/// Shows a merged and ordered copy of the list. Without a layout object nothing is created.
	/// Merging still changes the amounts in the shared reward objects.
	/// </summary>
	public static void addLoot(List<IProcessedReward> _rewards, GameObject _goLayout)
	{
		if (_goLayout != null) 
		{
			List<IProcessedReward> lRewards = new List<IProcessedReward>();
			foreach (IProcessedReward lReward in _rewards)
			{
				lRewards.Add (lReward);
			}
			joinRewards(ref lRewards);
			sortRewards(ref lRewards);
			foreach (IProcessedReward lReward in lRewards)
			{
				// Shown in the sorted order, each with a null tooltip anchor.
				addLoot(lReward, _goLayout, null );
			}
		}
	}
}
