/*
 * Loads gatcha reward tables from the definitions categories into sku-keyed dictionaries, rolls
 * random quantities, ranks and rune skus through nested probability classes, and tracks the
 * player's obtained gatcha items for chests, stones and stone parts. Each probability class turns
 * its fractional weights into integer percents and walks a running sum against one RandomMD5 draw.
 * The singleton builds every table on first access through reloadContent, and loadPersistence
 * rebuilds them before refilling the inventory from two JSON objects of sku-to-count pairs. Most
 * size-based queries return the first dictionary entry whose size matches, and inventory counts
 * come from scanning one flat list where each owned unit is a separate entry.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Derives from IContentManager and overrides its reloadContent; instances are only made through
/// the private constructor called by Instance.
/// </summary>
public class GatchaManager : IContentManager {
	/// <summary>
	/// Set once by Instance on first access, which also registers it with SingletonManager; nothing
	/// in this class clears it.
	/// </summary>
	private static GatchaManager sInstance;

	/// <summary>
	/// Shared size scale for chests, stones, stone parts and chest rewards. The loader maps the
	/// definition strings "small", "medium" and "big" to these values and skips any entry with
	/// another string.
	/// </summary>
	public enum eRewardSize {
		E_SMALL = 0,
		E_MEDIUM,
		E_BIG,
	}

	/// <summary>
	/// This and the following eight tables hold roll definitions keyed by definition sku;
	/// existsGatchaSku picks one of them by reward type to validate chest rewards.
	/// </summary>
	private Dictionary<string, TBigEvolutionItemProbability> mBigEvolutionItems;
	private Dictionary<string, TEvolutionItemBookProbability> mBookEvolutionItems;
	private Dictionary<string, TSmallEvolutionItemProbability> mSmallEvolutionItems;
	private Dictionary<string, TRuneProbability> mRunes;
	private Dictionary<string, TEnergyProbability> mEnergies;
	private Dictionary<string, TBigPotionProbability> mBigPotions;
	private Dictionary<string, TMediumPotionProbability> mMediumPotions;
	private Dictionary<string, TSmallPotionProbability> mSmallPotions;
	private Dictionary<string, TInstantTicketProbability> mInstantTickets;

	/// <summary>
	/// Stone definitions keyed by sku; StonesSkus, the stone size lookups, prices and textures all
	/// read from here.
	/// </summary>
	private Dictionary<string, TCreature> mCreature;
	/// <summary>
	/// Stone part definitions keyed by sku; each entry's Amount is used both as its price and as
	/// the count needed in countEnoughObtainedStonePart.
	/// </summary>
	private Dictionary<string, TCreaturePart> mCreaturePart;
	/// <summary>
	/// Chest definitions keyed by sku; the keys are what isChest and ChestsSkus treat as chest
	/// skus.
	/// </summary>
	private Dictionary<string, TItem> mItem;
	/// <summary>
	/// Chest prices in soft currency, matched to chests by size rather than by sku.
	/// </summary>
	private Dictionary<string, TItemPrice> mItemPrice;
	/// <summary>
	/// Rewards a chest of a given size can contain; an entry is only kept if its gatchaSku exists
	/// in the probability table for its reward type.
	/// </summary>
	private Dictionary<string, TItemReward> mItemReward;
	/// <summary>
	/// Player inventory as a flat list with one entry per owned unit, so owning three of a sku
	/// means three equal strings; all counts are made by scanning it.
	/// </summary>
	private List<string> mObtainedGatchaItems;

	/// <summary>
	/// Rolls a quantity of 0, 1, 2 or 3 from four weights stored as whole percents.
	/// </summary>
	public class TBigPotionProbability {
		private int mProbQty0;
		private int mProbQty1;
		private int mProbQty2;
		private int mProbQty3;

		private TBigPotionProbability() {
		}

		public TBigPotionProbability( float _probQty0, float _probQty1, float _probQty2, float _probQty3 ) {
			// Each weight is a fraction scaled to a whole percent with any fraction of a percent
			// dropped, so 0.25 becomes 25; weights meant to cover the whole draw should add up to
			// 100 after this.
			this.mProbQty0 = Mathf.FloorToInt( 100f * _probQty0 );
			this.mProbQty1 = Mathf.FloorToInt( 100f * _probQty1 );
			this.mProbQty2 = Mathf.FloorToInt( 100f * _probQty2 );
			this.mProbQty3 = Mathf.FloorToInt( 100f * _probQty3 );
		}

		public int ProbQty0 {
			get {
				return this.mProbQty0;
			}
		}
		public int ProbQty1 {
			get {
				return this.mProbQty1;
			}
		}
		public int ProbQty2 {
			get {
				return this.mProbQty2;
			}
		}
		public int ProbQty3 {
			get {
				return this.mProbQty3;
			}
		}

		/// <summary>
		/// Compares one draw from nextInt(100) against running sums of the weights in order. With
		/// weights 40, 30, 20, 10, a draw of 75 is not below 40 or 70 but is below 90, giving 2.
		/// </summary>
		public int getQuantity() {
			int randProb = RandomMD5.Instance.nextInt( 100 );
			int acc = this.mProbQty0;
			if( randProb < acc ) return 0;
			acc += this.mProbQty1;
			if( randProb < acc ) return 1;
			acc += this.mProbQty2;
			if( randProb < acc ) return 2;
			acc += this.mProbQty3;
			if( randProb < acc ) return 3;
			// Reached when the draw is at or above the total of all four weights, for example
			// weights adding up to 90 and a draw of 95; here that gives the same 0 as the first
			// bucket.
			return 0;
		}
	}
	/// <summary>
	/// Rolls a quantity of 1, 2, 3 or 5 from four percent weights, the same way as the big potion
	/// roll.
	/// </summary>
	public class TMediumPotionProbability {
		private int mProbQty1;
		private int mProbQty2;
		private int mProbQty3;
		private int mProbQty5;

		private TMediumPotionProbability() {
		}

		public TMediumPotionProbability( float _probQty1, float _probQty2, float _probQty3, float _probQty5 ) {
			// Same scaling as the other rolls: 0.5 becomes 50.
			this.mProbQty1 = Mathf.FloorToInt( 100f * _probQty1 );
			this.mProbQty2 = Mathf.FloorToInt( 100f * _probQty2 );
			this.mProbQty3 = Mathf.FloorToInt( 100f * _probQty3 );
			this.mProbQty5 = Mathf.FloorToInt( 100f * _probQty5 );
		}

		public int ProbQty1 {
			get {
				return this.mProbQty1;
			}
		}
		public int ProbQty2 {
			get {
				return this.mProbQty2;
			}
		}
		public int ProbQty3 {
			get {
				return this.mProbQty3;
			}
		}
		public int ProbQty5 {
			get {
				return this.mProbQty5;
			}
		}

		/// <summary>
		/// With weights 50, 25, 15, 10 a draw of 0 to 49 gives 1, 50 to 74 gives 2, 75 to 89 gives
		/// 3 and 90 to 99 gives 5.
		/// </summary>
		public int getQuantity() {
			int randProb = RandomMD5.Instance.nextInt( 100 );
			int acc = this.mProbQty1;
			if( randProb < acc ) return 1;
			acc += this.mProbQty2;
			if( randProb < acc ) return 2;
			acc += this.mProbQty3;
			if( randProb < acc ) return 3;
			acc += this.mProbQty5;
			if( randProb < acc ) return 5;
			// Only reached when the weights add up to less than the draw, so a total of 100 never
			// gets here.
			return 0;
		}
	}
	/// <summary>
	/// Rolls a quantity of 3, 5, 7 or 10 from four percent weights.
	/// </summary>
	public class TSmallPotionProbability {
		private int mProbQty3;
		private int mProbQty5;
		private int mProbQty7;
		private int mProbQty10;

		private TSmallPotionProbability() {
		}
		
		public TSmallPotionProbability( float _probQty3, float _probQty5, float _probQty7, float _probQty10 ) {
			this.mProbQty3 = Mathf.FloorToInt( 100f * _probQty3 );
			this.mProbQty5 = Mathf.FloorToInt( 100f * _probQty5 );
			this.mProbQty7 = Mathf.FloorToInt( 100f * _probQty7 );
			this.mProbQty10 = Mathf.FloorToInt( 100f * _probQty10 );
		}

		public int ProbQty3 {
			get {
				return this.mProbQty3;
			}
		}
		public int ProbQty5 {
			get {
				return this.mProbQty5;
			}
		}
		public int ProbQty7 {
			get {
				return this.mProbQty7;
			}
		}
		public int ProbQty10 {
			get {
				return this.mProbQty10;
			}
		}

		/// <summary>
		/// Walks the running sum in the order 3, 5, 7, 10; weights 60, 20, 10, 10 with a draw of 85
		/// pass 60 and 80 and stop at 90, giving 7.
		/// </summary>
		public int getQuantity() {
			int randProb = RandomMD5.Instance.nextInt( 100 );
			int acc = this.mProbQty3;
			if( randProb < acc ) return 3;
			acc += this.mProbQty5;
			if( randProb < acc ) return 5;
			acc += this.mProbQty7;
			if( randProb < acc ) return 7;
			acc += this.mProbQty10;
			if( randProb < acc ) return 10;
			// A quantity of 0 results when the draw reaches past the summed weights.
			return 0;
		}
	}
	/// <summary>
	/// Rolls a quantity of 3, 5, 7 or 15 from four percent weights.
	/// </summary>
	public class TInstantTicketProbability {
		private int mProbQty3;
		private int mProbQty5;
		private int mProbQty7;
		private int mProbQty15;
		
		private TInstantTicketProbability() {
		}
		
		public TInstantTicketProbability( float _probQty3, float _probQty5, float _probQty7, float _probQty15 ) {
			this.mProbQty3 = Mathf.FloorToInt( 100f * _probQty3 );
			this.mProbQty5 = Mathf.FloorToInt( 100f * _probQty5 );
			this.mProbQty7 = Mathf.FloorToInt( 100f * _probQty7 );
			this.mProbQty15 = Mathf.FloorToInt( 100f * _probQty15 );
		}

		public int ProbQty3 {
			get {
				return this.mProbQty3;
			}
		}
		public int ProbQty5 {
			get {
				return this.mProbQty5;
			}
		}
		public int ProbQty7 {
			get {
				return this.mProbQty7;
			}
		}
		public int ProbQty15 {
			get {
				return this.mProbQty15;
			}
		}

		/// <summary>
		/// Same cumulative walk as the potion rolls; weights 70, 20, 5, 5 with a draw of 93 give 7
		/// because 93 is not below 90 but is below 95.
		/// </summary>
		public int getQuantity() {
			int randProb = RandomMD5.Instance.nextInt( 100 );
			int acc = this.mProbQty3;
			if( randProb < acc ) return 3;
			acc += this.mProbQty5;
			if( randProb < acc ) return 5;
			acc += this.mProbQty7;
			if( randProb < acc ) return 7;
			acc += this.mProbQty15;
			if( randProb < acc ) return 15;
			// Returns 0 when the weights sum below the draw, so callers get no tickets rather than
			// an error.
			return 0;
		}
	}

	/// <summary>
	/// Rolls a quantity of 1, 3, 5 or 8 from four percent weights.
	/// </summary>
	public class TBigEvolutionItemProbability {
		private int mProbQty1;
		private int mProbQty3;
		private int mProbQty5;
		private int mProbQty8;

		private TBigEvolutionItemProbability() {
		}

		public TBigEvolutionItemProbability( float _probQty1, float _probQty3, float _probQty5, float _probQty8 ) {
			this.mProbQty1 = Mathf.FloorToInt( 100f * _probQty1 );
			this.mProbQty3 = Mathf.FloorToInt( 100f * _probQty3 );
			this.mProbQty5 = Mathf.FloorToInt( 100f * _probQty5 );
			this.mProbQty8 = Mathf.FloorToInt( 100f * _probQty8 );
		}

		public int ProbQty1 {
			get {
				return this.mProbQty1;
			}
		}
		public int ProbQty3 {
			get {
				return this.mProbQty3;
			}
		}
		public int ProbQty5 {
			get {
				return this.mProbQty5;
			}
		}
		public int ProbQty8 {
			get {
				return this.mProbQty8;
			}
		}

		/// <summary>
		/// Weights 45, 35, 15, 5 map draws 0 to 44 to 1, 45 to 79 to 3, 80 to 94 to 5 and 95 to 99
		/// to 8.
		/// </summary>
		public int getQuantity() {
			int randProb = RandomMD5.Instance.nextInt( 100 );
			int acc = this.mProbQty1;
			if( randProb < acc ) return 1;
			acc += this.mProbQty3;
			if( randProb < acc ) return 3;
			acc += this.mProbQty5;
			if( randProb < acc ) return 5;
			acc += this.mProbQty8;
			if( randProb < acc ) return 8;
			// Zero is returned when the summed weights stop short of the draw.
			return 0;
		}
	}

	/// <summary>
	/// Holds a fixed quantity read from the definition; unlike the other classes nothing is random
	/// here.
	/// </summary>
	public class TEvolutionItemBookProbability {
		private int mQty;

		private TEvolutionItemBookProbability() {
		}

		public TEvolutionItemBookProbability( int _qty ) {
			this.mQty = _qty;
		}

		public int Qty {
			get {
				return this.mQty;
			}
		}

		/// <summary>
		/// Always returns the stored quantity, so every roll on the same definition yields the same
		/// amount.
		/// </summary>
		public int getQuantity() {
			return this.Qty;
		}
	}

	/// <summary>
	/// Chooses a rune in two steps: a weighted pick of one of five rarity buckets, then a uniform
	/// pick among the runes of that rarity.
	/// </summary>
	public class TRuneProbability {
		private int mRarity1;
		private int mRarity2;
		private int mRarity3;
		private int mRarity4;
		private int mRarity5;
		
		private TRuneProbability() {
		}
		
		public TRuneProbability( float _rarity1, float _rarity2, float _rarity3, float _rarity4, float _rarity5 ) {
			// Rarity weights use the same percent scaling as the quantity rolls, so 0.1 becomes
			// 10.
			this.mRarity1 = Mathf.FloorToInt( 100f * _rarity1 );
			this.mRarity2 = Mathf.FloorToInt( 100f * _rarity2 );
			this.mRarity3 = Mathf.FloorToInt( 100f * _rarity3 );
			this.mRarity4 = Mathf.FloorToInt( 100f * _rarity4 );
			this.mRarity5 = Mathf.FloorToInt( 100f * _rarity5 );
		}
		
		public int Rarity1 {
			get {
				return this.mRarity1;
			}
		}
		public int Rarity2 {
			get {
				return this.mRarity2;
			}
		}
		public int Rarity3 {
			get {
				return this.mRarity3;
			}
		}
		public int Rarity4 {
			get {
				return this.mRarity4;
			}
		}
		public int Rarity5 {
			get {
				return this.mRarity5;
			}
		}

		/// <summary>
		/// Returns a rune sku, or an empty string when no rarity is picked or the picked rarity has
		/// no runes.
		/// </summary>
		public string getRuneSku() {
			// Bucket N stands for the Nth non-null rarity in RuneManager's order, so the order
			// there decides which rarity each weight applies to.
			List<string> orderedRarities = new List<string>();
			
			int amountRarities = RuneManager.Instance.CountRarities;
			for( int i=0; i<amountRarities; ++i ) {
				RuneManager.TRuneRarity _rarity = RuneManager.Instance.getRarityAt( i );
				if( _rarity != null ) {
					orderedRarities.Add( _rarity.Sku );
				}
			}

			// A single draw decides the rarity bucket; the rune itself is chosen by a second,
			// separate draw.
			int randProb = RandomMD5.Instance.nextInt( 100 );

			string theRarity = string.Empty;
			int acc = this.mRarity1;
			// The Count checks make a bucket count only when that many rarities exist. The checks
			// rise with N, so a draw that lands in a bucket beyond the available rarities picks
			// nothing and the method returns an empty string.
			if( randProb < acc && orderedRarities.Count >= 1 ) {
				theRarity = orderedRarities[0];
			}
			acc += this.mRarity2;
			// The empty check keeps the first bucket that matched; without it each later bucket
			// would also match, because the running sum only grows, and would overwrite the
			// choice.
			if( theRarity == string.Empty && randProb < acc && orderedRarities.Count >= 2 ) {
				theRarity = orderedRarities[1];
			}
			acc += this.mRarity3;
			if( theRarity == string.Empty && randProb < acc && orderedRarities.Count >= 3 ) {
				theRarity = orderedRarities[2];
			}
			acc += this.mRarity4;
			if( theRarity == string.Empty && randProb < acc && orderedRarities.Count >= 4 ) {
				theRarity = orderedRarities[3];
			}
			acc += this.mRarity5;
			if( theRarity == string.Empty && randProb < acc && orderedRarities.Count >= 5 ) {
				theRarity = orderedRarities[4];
			}

			if( theRarity != string.Empty ) {
				// RuneManager supplies the runes of the chosen rarity; a null or empty list makes
				// the method fall through to the empty result.
				List<RuneManager.TRune> runes = RuneManager.Instance.getRunesByRarity( theRarity );
				if( runes != null && runes.Count > 0 ) {
					// Uniform pick over the rune list; the bounds and null checks mean an
					// out-of-range index or null entry also yields an empty string.
					int randIdx = RandomMD5.Instance.nextInt( runes.Count );
					if( randIdx >= 0 && randIdx < runes.Count && runes[randIdx] != null ) {
						return runes[randIdx].Sku;
					}
				}
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Rolls an energy amount of 10, 20 or 30 from three percent weights.
	/// </summary>
	public class TEnergyProbability {
		private int mQty10;
		private int mQty20;
		private int mQty30;

		private TEnergyProbability() {
		}

		public TEnergyProbability( float _qty10, float _qty20, float _qty30 ) {
			// Same percent scaling; the loader reads these with a default of 0 rather than the 1
			// used by the other tables.
			this.mQty10 = Mathf.FloorToInt( 100f * _qty10 );
			this.mQty20 = Mathf.FloorToInt( 100f * _qty20 );
			this.mQty30 = Mathf.FloorToInt( 100f * _qty30 );
		}

		public int Qty10 {
			get {
				return this.mQty10;
			}
		}
		public int Qty20 {
			get {
				return this.mQty20;
			}
		}
		public int Qty30 {
			get {
				return this.mQty30;
			}
		}

		/// <summary>
		/// With weights 60, 30, 10 a draw of 88 passes 60 and falls below 90, giving 20.
		/// </summary>
		public int getAmount() {
			int randProb = RandomMD5.Instance.nextInt( 100 );
			int acc = this.mQty10;
			if( randProb < acc ) return 10;
			acc += this.mQty20;
			if( randProb < acc ) return 20;
			acc += this.mQty30;
			if( randProb < acc ) return 30;
			// Reached only if the three weights sum below the draw; callers then get 0 energy.
			return 0;
		}
	}

	/// <summary>
	/// Rolls a quantity of 5, 7, 10 or 15 from four percent weights.
	/// </summary>
	public class TSmallEvolutionItemProbability {
		private int mProbQty5;
		private int mProbQty7;
		private int mProbQty10;
		private int mProbQty15;
		
		private TSmallEvolutionItemProbability() {
		}
		
		public TSmallEvolutionItemProbability( float _probQty5, float _probQty7, float _probQty10, float _probQty15 ) {
			this.mProbQty5 = Mathf.FloorToInt( 100f * _probQty5 );
			this.mProbQty7 = Mathf.FloorToInt( 100f * _probQty7 );
			this.mProbQty10 = Mathf.FloorToInt( 100f * _probQty10 );
			this.mProbQty15 = Mathf.FloorToInt( 100f * _probQty15 );
		}
		
		public int ProbQty5 {
			get {
				return this.mProbQty5;
			}
		}
		public int ProbQty7 {
			get {
				return this.mProbQty7;
			}
		}
		public int ProbQty10 {
			get {
				return this.mProbQty10;
			}
		}
		public int ProbQty15 {
			get {
				return this.mProbQty15;
			}
		}
		
		/// <summary>
		/// Weights 40, 30, 20, 10 give 5 for draws 0 to 39, 7 for 40 to 69, 10 for 70 to 89 and 15
		/// for 90 to 99.
		/// </summary>
		public int getQuantity() {
			int randProb = RandomMD5.Instance.nextInt( 100 );
			int acc = this.mProbQty5;
			if( randProb < acc ) return 5;
			acc += this.mProbQty7;
			if( randProb < acc ) return 7;
			acc += this.mProbQty10;
			if( randProb < acc ) return 10;
			acc += this.mProbQty15;
			if( randProb < acc ) return 15;
			// A 0 result means the draw fell beyond all four summed weights.
			return 0;
		}
	}

	/// <summary>
	/// One stone definition: rank weights, prices in three currencies and six kinds of gatcha part,
	/// its size, and the prefab and icon that make up its texture path.
	/// </summary>
	public class TCreature {
		private int mRank1Prob;
		private int mRank2Prob;
		private int mRank3Prob;
		private int mRank4Prob;
		private int mRank5Prob;
		private int mBP;
		private int mSC;
		private int mHC;
		private int mBigGatchaPart;
		private int mMediumGatchaPart;
		private int mFireGatchaPart;
		private int mWaterGatchaPart;
		private int mAirGatchaPart;
		private int mEarthGatchaPart;
		private eRewardSize mStoneType;
		private string mPrefab;
		private string mIcon;
		
		private TCreature() {
		}
		
		public TCreature( float _rank1Prob, float _rank2Prob, float _rank3Prob, float _rank4Prob, float _rank5Prob, int _bp, int _sc, int _hc, int _bigGatchaPart, int _mediumGatchaPart, int _fireGatchaPart, int _waterGatchaPart, int _airGatchaPart, int _earthGatchaPart, eRewardSize _stoneType, string _prefab, string _icon ) {
			// Rank chances become whole percents; the loader passes 0 for any rank whose key is
			// absent, so that rank can never be drawn.
			this.mRank1Prob = Mathf.FloorToInt( 100f * _rank1Prob );
			this.mRank2Prob = Mathf.FloorToInt( 100f * _rank2Prob );
			this.mRank3Prob = Mathf.FloorToInt( 100f * _rank3Prob );
			this.mRank4Prob = Mathf.FloorToInt( 100f * _rank4Prob );
			this.mRank5Prob = Mathf.FloorToInt( 100f * _rank5Prob );
			this.mBP = _bp;
			this.mSC = _sc;
			this.mHC = _hc;
			this.mBigGatchaPart = _bigGatchaPart;
			this.mMediumGatchaPart = _mediumGatchaPart;
			this.mFireGatchaPart = _fireGatchaPart;
			this.mWaterGatchaPart = _waterGatchaPart;
			this.mAirGatchaPart = _airGatchaPart;
			this.mEarthGatchaPart = _earthGatchaPart;
			this.mStoneType = _stoneType;
			this.mPrefab = _prefab;
			this.mIcon = _icon;
		}
		
		public int Rank1Prob {
			get {
				return this.mRank1Prob;
			}
		}
		public int Rank2Prob {
			get {
				return this.mRank2Prob;
			}
		}
		public int Rank3Prob {
			get {
				return this.mRank3Prob;
			}
		}
		public int Rank4Prob {
			get {
				return this.mRank4Prob;
			}
		}
		public int Rank5Prob {
			get {
				return this.mRank5Prob;
			}
		}
		public int BP {
			get {
				return this.mBP;
			}
		}
		public int SC {
			get {
				return this.mSC;
			}
		}
		public int HC {
			get {
				return this.mHC;
			}
		}
		public int BigGatchaPart {
			get {
				return this.mBigGatchaPart;
			}
		}
		public int MediumGatchaPart {
			get {
				return this.mMediumGatchaPart;
			}
		}
		public int FireGatchaPart {
			get {
				return this.mFireGatchaPart;
			}
		}
		public int WaterGatchaPart {
			get {
				return this.mWaterGatchaPart;
			}
		}
		public int AirGatchaPart {
			get {
				return this.mAirGatchaPart;
			}
		}
		public int EarthGatchaPart {
			get {
				return this.mEarthGatchaPart;
			}
		}
		public eRewardSize StoneType {
			get {
				return this.mStoneType;
			}
		}
		public string Prefab {
			get {
				return this.mPrefab;
			}
		}
		public string Icon {
			get {
				return this.mIcon;
			}
		}
		
		/// <summary>
		/// True only when all nine prices are zero, which is also the result when a definition has
		/// no price keys at all; isStoneBuyable reports a free stone as not buyable.
		/// </summary>
		public bool IsFree {
			get {
				return this.mBP == 0 && this.mSC == 0 && this.mHC == 0 && 
				this.mBigGatchaPart == 0 && this.mMediumGatchaPart == 0 && this.mFireGatchaPart == 0 && 
				this.mWaterGatchaPart == 0 && this.mAirGatchaPart == 0 && this.mEarthGatchaPart == 0;
			}
		}
		
		/// <summary>
		/// Picks one price by precedence: buddy points if non-zero, else soft currency if non-zero,
		/// else hard currency. A stone with BP 0, SC 200 and HC 5 reports 200 soft. With all three
		/// at zero it reports 0 in hard currency, and the part prices are never considered.
		/// </summary>
		public void getPrice( ref int _price, ref Currency.eType _currency ) {
			if( mBP != 0 ) {
				_price = mBP;
				_currency = Currency.eType.E_BUDDY_POINTS;
			} else if( mSC != 0 ) {
				_price = mSC;
				_currency = Currency.eType.E_SOFT;
			} else {
				_price = mHC;
				_currency = Currency.eType.E_HARD;
			}
		}

		/// <summary>
		/// Returns a rank from 1 to 5 with the same running-sum walk as the quantity rolls; weights
		/// 50, 30, 15, 5, 0 and a draw of 82 give 3.
		/// </summary>
		public int getRank() {
			int probRank = RandomMD5.Instance.nextInt( 100 );
			int acc = this.mRank1Prob;
			if( acc > probRank ) {
				return 1;
			} 
			acc += this.mRank2Prob;
			if( acc > probRank ) {
				return 2;
			}
			acc += this.mRank3Prob;
			if( acc > probRank ) {
				return 3;
			}
			acc += this.mRank4Prob;
			if( acc > probRank ) {
				return 4;
			}
			acc += this.mRank5Prob;
			if( acc > probRank ) {
				return 5;
			}
			// -1 signals that the rank weights add up to less than the draw, for example when
			// every chance key was missing and all weights are 0.
			return -1;
		}
	}

	/// <summary>
	/// One chest definition: its size plus the prefab and icon used for its texture path.
	/// </summary>
	public class TItem {
		private eRewardSize mChestType;
		private string mPrefab;
		private string mIcon;
		
		private TItem() {
		}
		
		public TItem( eRewardSize _chestType, string _prefab, string _icon ) {
			this.mChestType = _chestType;
			this.mPrefab = _prefab;
			this.mIcon = _icon;
		}
		
		public eRewardSize ChestType {
			get {
				return this.mChestType;
			}
		}
		public string Prefab {
			get {
				return this.mPrefab;
			}
		}
		public string Icon {
			get {
				return this.mIcon;
			}
		}
	}

	/// <summary>
	/// One stone part definition; Amount serves as its price and as the number of owned parts
	/// counted as enough.
	/// </summary>
	public class TCreaturePart {
		private eRewardSize mStonePartType;
		private string mPrefab;
		private string mIcon;
		private int mAmount;
		
		private TCreaturePart() {
		}
		
		public TCreaturePart( eRewardSize _stonePartType, string _prefab, string _icon, int _amount ) {
			this.mStonePartType = _stonePartType;
			this.mPrefab = _prefab;
			this.mIcon = _icon;
			this.mAmount = _amount;
		}
		
		public eRewardSize StonePartType {
			get {
				return this.mStonePartType;
			}
		}
		public string Prefab {
			get {
				return this.mPrefab;
			}
		}
		public string Icon {
			get {
				return this.mIcon;
			}
		}
		public int Amount {
			get {
				return this.mAmount;
			}
		}
	}

	/// <summary>
	/// A chest price in soft currency, matched to chests by size.
	/// </summary>
	public class TItemPrice {
		private eRewardSize mChestType;
		private int mSC;
		
		private TItemPrice() {
		}
		
		public TItemPrice( eRewardSize _chestType, int _sc ) {
			this.mChestType = _chestType;
			this.mSC = _sc;
		}
		
		public eRewardSize ChestType {
			get {
				return this.mChestType;
			}
		}
		public int SC {
			get {
				return this.mSC;
			}
		}
	}

	/// <summary>
	/// One possible chest reward: which probability table it refers to (type and gatchaSku), the
	/// chest size it belongs to, and five reward weights as whole percents exposed through
	/// properties; it has no draw method of its own.
	/// </summary>
	public class TItemReward {
		private int mReward1Prob;
		private int mReward2Prob;
		private int mReward3Prob;
		private int mReward4Prob;
		private int mReward5Prob;
		/// <summary>
		/// The E_NONE start value is always replaced by the constructor, and the loader never
		/// builds an entry whose type resolves to E_NONE.
		/// </summary>
		private IUIReward.eRewardType mRewardType = IUIReward.eRewardType.E_NONE;
		private string mRewardTypeStr;
		private eRewardSize mChestType;
		private string mGatchaSku;
		
		private TItemReward() {
		}
		
		public TItemReward( float _reward1Prob, float _reward2Prob, float _reward3Prob, float _reward4Prob, float _reward5Prob, IUIReward.eRewardType _rewardType, string _rewardTypeStr, eRewardSize _chestType, string _gatchaSku ) {
			// Missing reward keys arrive here as 0, giving a weight of 0 for that slot.
			this.mReward1Prob = Mathf.FloorToInt( 100f * _reward1Prob );
			this.mReward2Prob = Mathf.FloorToInt( 100f * _reward2Prob );
			this.mReward3Prob = Mathf.FloorToInt( 100f * _reward3Prob );
			this.mReward4Prob = Mathf.FloorToInt( 100f * _reward4Prob );
			this.mReward5Prob = Mathf.FloorToInt( 100f * _reward5Prob );
			this.mRewardType = _rewardType;
			this.mRewardTypeStr = _rewardTypeStr;
			this.mChestType = _chestType;
			this.mGatchaSku = _gatchaSku;
		}
		
		public int Reward1Prob {
			get {
				return this.mReward1Prob;
			}
		}
		public int Reward2Prob {
			get {
				return this.mReward2Prob;
			}
		}
		public int Reward3Prob {
			get {
				return this.mReward3Prob;
			}
		}
		public int Reward4Prob {
			get {
				return this.mReward4Prob;
			}
		}
		public int Reward5Prob {
			get {
				return this.mReward5Prob;
			}
		}
		public IUIReward.eRewardType RewardType {
			get {
				return this.mRewardType;
			}
		}
		public string RewardTypeStr {
			get {
				return this.mRewardTypeStr;
			}
		}
		public eRewardSize ChestType {
			get {
				return this.mChestType;
			}
		}
		public string GatchaSku {
			get {
				return this.mGatchaSku;
			}
		}
	}

	/// <summary>
	/// Private so Instance is the only way to get an object; the tables are built here, before
	/// Instance returns the new object.
	/// </summary>
	private GatchaManager() {
		reloadContent();
	}

	/// <summary>
	/// Copies the chest keys into a new list on every call, so callers may change it freely;
	/// isChest calls this for every check.
	/// </summary>
	public List<string> ChestsSkus {
		get {
			if( this.mItem != null ) {
				return this.mItem.Keys.ToList<string>();
			}
			return new List<string>();
		}
	}

	/// <summary>
	/// A new list of stone skus on each call, empty when the table is null.
	/// </summary>
	public List<string> StonesSkus {
		get {
			if( this.mCreature != null ) {
				return this.mCreature.Keys.ToList<string>();
			}
			return new List<string>();
		}
	}

	/// <summary>
	/// A new list of stone part skus on each call, empty when the table is null.
	/// </summary>
	public List<string> StonePartsSkus {
		get {
			if( this.mCreaturePart != null ) {
				return this.mCreaturePart.Keys.ToList<string>();
			}
			return new List<string>();
		}
	}

	/// <summary>
	/// Creates the manager on first access and registers it with SingletonManager once; later calls
	/// return the same object.
	/// </summary>
	public static GatchaManager Instance {
		get {
			if( sInstance == null ) {
				sInstance = new GatchaManager();
				SingletonManager.Instance.addSingleton( sInstance );
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Replaces every table with a new empty dictionary and then fills each from its definitions
	/// category. Entries lacking a required key, or carrying an unknown size or type, are skipped
	/// without notice. The probability tables must be filled before the chest rewards, because each
	/// reward is checked against them through existsGatchaSku. Keys come straight from the
	/// definitions dictionaries, so Add never sees a duplicate.
	/// </summary>
	private void __createTables() {
		this.mBigEvolutionItems = new Dictionary<string, TBigEvolutionItemProbability>();
		this.mBookEvolutionItems = new Dictionary<string, TEvolutionItemBookProbability>();
		this.mSmallEvolutionItems = new Dictionary<string, TSmallEvolutionItemProbability>();
		this.mRunes = new Dictionary<string, TRuneProbability>();
		this.mEnergies = new Dictionary<string, TEnergyProbability>();

		this.mCreature = new Dictionary<string, TCreature>();
		this.mCreaturePart = new Dictionary<string, TCreaturePart>();
		this.mItem = new Dictionary<string, TItem>();
		this.mItemPrice = new Dictionary<string, TItemPrice>();
		this.mItemReward = new Dictionary<string, TItemReward>();

		this.mBigPotions = new Dictionary<string, TBigPotionProbability>(); 
		this.mMediumPotions = new Dictionary<string, TMediumPotionProbability>();
		this.mSmallPotions = new Dictionary<string, TSmallPotionProbability>();
		this.mInstantTickets = new Dictionary<string, TInstantTicketProbability>();

		// Each block reads one category; a null result leaves that table empty rather than
		// failing.
		Dictionary<string, DefinitionNode> definedSmallPotions = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_SMALL_POTION_PROBABILITIES );
		if( definedSmallPotions != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedSmallPotions ) {
				// All four quantity keys must be present or the definition is left out entirely.
				if( kvp.Value.Has("quantity3") && kvp.Value.Has("quantity5") && kvp.Value.Has("quantity7") && kvp.Value.Has("quantity10") ) {
					this.mSmallPotions.Add( kvp.Key, new TSmallPotionProbability( kvp.Value.GetAsFloat("quantity3", 1f), kvp.Value.GetAsFloat("quantity5", 1f), kvp.Value.GetAsFloat("quantity7", 1f), kvp.Value.GetAsFloat("quantity10", 1f) ) );
				}
			}
		}

		Dictionary<string, DefinitionNode> definedMediumPotions = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_MEDIUM_POTION_PROBABILITIES );
		if( definedMediumPotions != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedMediumPotions ) {
				if( kvp.Value.Has("quantity1") && kvp.Value.Has("quantity2") && kvp.Value.Has("quantity3") && kvp.Value.Has("quantity5") ) {
					this.mMediumPotions.Add( kvp.Key, new TMediumPotionProbability( kvp.Value.GetAsFloat("quantity1", 1f), kvp.Value.GetAsFloat("quantity2", 1f), kvp.Value.GetAsFloat("quantity3", 1f), kvp.Value.GetAsFloat("quantity5", 1f) ) );
				}
			}
		}

		Dictionary<string, DefinitionNode> definedBigPotions = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_BIG_POTION_PROBABILITIES );
		if( definedBigPotions != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedBigPotions ) {
				if( kvp.Value.Has("quantity0") && kvp.Value.Has("quantity1") && kvp.Value.Has("quantity2") && kvp.Value.Has("quantity3") ) {
					this.mBigPotions.Add( kvp.Key, new TBigPotionProbability( kvp.Value.GetAsFloat("quantity0", 1f), kvp.Value.GetAsFloat("quantity1", 1f), kvp.Value.GetAsFloat("quantity2", 1f), kvp.Value.GetAsFloat("quantity3", 1f) ) );
				}
			}
		}

		Dictionary<string, DefinitionNode> definedInstantTickets = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_INSTANT_TICKET_PROBABILITIES );
		if( definedInstantTickets != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedInstantTickets ) {
				if( kvp.Value.Has("quantity3") && kvp.Value.Has("quantity5") && kvp.Value.Has("quantity7") && kvp.Value.Has("quantity15") ) {
					this.mInstantTickets.Add( kvp.Key, new TInstantTicketProbability( kvp.Value.GetAsFloat("quantity3", 1f), kvp.Value.GetAsFloat("quantity5", 1f), kvp.Value.GetAsFloat("quantity7", 1f), kvp.Value.GetAsFloat("quantity15", 1f) ) );
				}
			}
		}

		Dictionary<string, DefinitionNode> definedBigEvolutionItems = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_BIG_EVOLUTION_ITEM_PROBABILITIES );
		if( definedBigEvolutionItems != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedBigEvolutionItems ) {
				// Big evolution items need all four quantity keys, like the potion tables.
				if( kvp.Value.Has("quantity1") && kvp.Value.Has("quantity3") && kvp.Value.Has("quantity5") && kvp.Value.Has("quantity8") ) {
					this.mBigEvolutionItems.Add( kvp.Key, new TBigEvolutionItemProbability( kvp.Value.GetAsFloat("quantity1", 1f), kvp.Value.GetAsFloat("quantity3", 1f), kvp.Value.GetAsFloat("quantity5", 1f), kvp.Value.GetAsFloat("quantity8", 1f) ) );
				}
			}
		}
        
		Dictionary<string, DefinitionNode> definedSmallEvolutionItems = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_SMALL_EVOLUTION_ITEM_PROBABILITIES );
		if( definedSmallEvolutionItems != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedSmallEvolutionItems ) {
				if( kvp.Value.Has("quantity5") && kvp.Value.Has("quantity7") && kvp.Value.Has("quantity10") && kvp.Value.Has("quantity15") ) {
					this.mSmallEvolutionItems.Add( kvp.Key, new TSmallEvolutionItemProbability( kvp.Value.GetAsFloat("quantity5", 1f), kvp.Value.GetAsFloat("quantity7", 1f), kvp.Value.GetAsFloat("quantity10", 1f), kvp.Value.GetAsFloat("quantity15", 1f) ) );
				}
			}
		}

		Dictionary<string, DefinitionNode> definedBookItems = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_BOOK_EVOLUTION_ITEM_PROBABILITIES );
		if( definedBookItems != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedBookItems ) {
				// Book items carry a single integer quantity instead of weights.
				if( kvp.Value.Has("quantity") ) {
					this.mBookEvolutionItems.Add( kvp.Key, new TEvolutionItemBookProbability( kvp.Value.GetAsInt("quantity", 0) ) );
				}
			}
		}

		Dictionary<string, DefinitionNode> definedRunes = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_RUNE_PROBABILITIES );
		if( definedRunes != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedRunes ) {
				// Rune entries need all five rarity weights.
				if( kvp.Value.Has("rarity1") && kvp.Value.Has("rarity2") && kvp.Value.Has("rarity3") && kvp.Value.Has("rarity4") && kvp.Value.Has("rarity5") ) {
					this.mRunes.Add( kvp.Key, new TRuneProbability( kvp.Value.GetAsFloat("rarity1", 1f), kvp.Value.GetAsFloat("rarity2", 1f), kvp.Value.GetAsFloat("rarity3", 1f), kvp.Value.GetAsFloat("rarity4", 1f), kvp.Value.GetAsFloat("rarity5", 1f) ) );
				}
			}
		}
        
		Dictionary<string, DefinitionNode> definedEnergyItems = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_ENERGY_PROBABILITIES );
		if( definedEnergyItems != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedEnergyItems ) {
				// Energy entries need all three amount weights.
				if( kvp.Value.Has("quantity10") && kvp.Value.Has("quantity20") && kvp.Value.Has("quantity30") ) {
					this.mEnergies.Add( kvp.Key, new TEnergyProbability( kvp.Value.GetAsFloat("quantity10", 0f), kvp.Value.GetAsFloat("quantity20", 0f), kvp.Value.GetAsFloat("quantity30", 0f) ) );
				}
			}
		}
		
		Dictionary<string, DefinitionNode> definedCrature = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_CREATURE );
		if( definedCrature != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedCrature ) {
				// Only size, prefab and icon are required; every rank chance and price is optional
				// and defaults to 0, so a stone without price keys is free.
				if( kvp.Value.Has("stoneType") && kvp.Value.Has("prefab") && kvp.Value.Has("icon") ) {
					float rank1Prob = 0f;
					if( kvp.Value.Has("chanceRank1") ) {
						rank1Prob = kvp.Value.GetAsFloat("chanceRank1", 1f);
					}
					float rank2Prob = 0f;
					if( kvp.Value.Has("chanceRank2") ) {
						rank2Prob = kvp.Value.GetAsFloat("chanceRank2", 1f);
					}
					float rank3Prob = 0f;
					if( kvp.Value.Has("chanceRank3") ) {
						rank3Prob = kvp.Value.GetAsFloat("chanceRank3", 1f);
					}
					float rank4Prob = 0f;
					if( kvp.Value.Has("chanceRank4") ) {
						rank4Prob = kvp.Value.GetAsFloat("chanceRank4", 1f);
					}
					float rank5Prob = 0f;
					if( kvp.Value.Has("chanceRank5") ) {
						rank5Prob = kvp.Value.GetAsFloat("chanceRank5", 1f);
					}
					int bpPrice = 0;
					if( kvp.Value.Has("priceBP") ) {
						bpPrice = kvp.Value.GetAsInt("priceBP", 0);
					}
					int scPrice = 0;
					if( kvp.Value.Has("priceSC") ) {
						scPrice = kvp.Value.GetAsInt("priceSC", 0);
					}
					int hcPrice = 0;
					if( kvp.Value.Has("priceHC") ) {
						hcPrice = kvp.Value.GetAsInt("priceHC", 0);
					}
					int bigGatchaPart = 0;
					if( kvp.Value.Has("priceBigGatchaPart") ) {
						bigGatchaPart = kvp.Value.GetAsInt("priceBigGatchaPart", 0);
					}
					int mediumGatchaPart = 0;
					if( kvp.Value.Has("priceMediumGatchaPart") ) {
						mediumGatchaPart = kvp.Value.GetAsInt("priceMediumGatchaPart", 0);
					}
					int fireGatchaPart = 0;
					if( kvp.Value.Has("priceFireGatchaPart") ) {
						fireGatchaPart = kvp.Value.GetAsInt("priceFireGatchaPart", 0);
					}
					int waterGatchaPart = 0;
					if( kvp.Value.Has("priceWaterGatchaPart") ) {
						waterGatchaPart = kvp.Value.GetAsInt("priceWaterGatchaPart", 0);
					}
					int airGatchaPart = 0;
					if( kvp.Value.Has("priceAirGatchaPart") ) {
						airGatchaPart = kvp.Value.GetAsInt("priceAirGatchaPart", 0);
					}
					int earthGatchaPart = 0;
					if( kvp.Value.Has("priceEarthGatchaPart") ) {
						earthGatchaPart = kvp.Value.GetAsInt("priceEarthGatchaPart", 0);
					}

					// Any stone size string other than small, medium or big drops the entry
					// through continue.
					string stoneType = kvp.Value.Get("stoneType");
					eRewardSize stoneSize = eRewardSize.E_SMALL;
					if( stoneType == "small" ) {
						stoneSize = eRewardSize.E_SMALL;
					} else if( stoneType == "medium" ) {
						stoneSize = eRewardSize.E_MEDIUM;
					} else if( stoneType == "big" ) {
						stoneSize = eRewardSize.E_BIG;
					} else {
						continue;
					}

					this.mCreature.Add( kvp.Key, new TCreature( rank1Prob, rank2Prob, rank3Prob, rank4Prob, rank5Prob, bpPrice, scPrice, hcPrice, bigGatchaPart, mediumGatchaPart, fireGatchaPart, waterGatchaPart, airGatchaPart, earthGatchaPart, stoneSize, kvp.Value.Get("prefab"), kvp.Value.Get("icon") ) );
				}
			}
		}
		
		Dictionary<string, DefinitionNode> definedCraturePart = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_CREATURE_PART );
		if( definedCraturePart != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedCraturePart ) {
				// Parts also require amount, which later serves as both price and required count.
				if( kvp.Value.Has("stonePartType") && kvp.Value.Has("prefab") && kvp.Value.Has("icon") && kvp.Value.Has("amount") ) {
					string stonePartType = kvp.Value.Get("stonePartType");
					eRewardSize stonePartSize = eRewardSize.E_SMALL;
					if( stonePartType == "small" ) {
						stonePartSize = eRewardSize.E_SMALL;
					} else if( stonePartType == "medium" ) {
						stonePartSize = eRewardSize.E_MEDIUM;
					} else if( stonePartType == "big" ) {
						stonePartSize = eRewardSize.E_BIG;
					} else {
						continue;
					}
					
					this.mCreaturePart.Add( kvp.Key, new TCreaturePart( stonePartSize, kvp.Value.Get("prefab"), kvp.Value.Get("icon"), kvp.Value.GetAsInt("amount", 0) ) );
				}
			}
		}

		Dictionary<string, DefinitionNode> definedItems = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_ITEM );
		if( definedItems != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedItems ) {
				if( kvp.Value.Has("chestType") && kvp.Value.Has("prefab") && kvp.Value.Has("icon") ) {
					string chestType = kvp.Value.Get("chestType");
					eRewardSize chestSize = eRewardSize.E_SMALL;
					if( chestType == "small" ) {
						chestSize = eRewardSize.E_SMALL;
					} else if( chestType == "medium" ) {
						chestSize = eRewardSize.E_MEDIUM;
					} else if( chestType == "big" ) {
						chestSize = eRewardSize.E_BIG;
					} else {
						continue;
					}

					this.mItem.Add( kvp.Key, new TItem( chestSize, kvp.Value.Get("prefab"), kvp.Value.Get("icon") ) );
				}
			}
		}

		Dictionary<string, DefinitionNode> definedItemPrices = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_CHEST_PRICES );
		if( definedItemPrices != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedItemPrices ) {
				// Price entries use the keys "size" and "scPrice", not the chestType key used by
				// chest definitions.
				if( kvp.Value.Has("size") && kvp.Value.Has("scPrice") ) {
					string chestType = kvp.Value.Get("size");
					eRewardSize chestSize = eRewardSize.E_SMALL;
					if( chestType == "small" ) {
						chestSize = eRewardSize.E_SMALL;
					} else if( chestType == "medium" ) {
						chestSize = eRewardSize.E_MEDIUM;
					} else if( chestType == "big" ) {
						chestSize = eRewardSize.E_BIG;
					} else {
						continue;
					}

					this.mItemPrice.Add( kvp.Key, new TItemPrice( chestSize, kvp.Value.GetAsInt("scPrice", 0) ) );
				}
			}
		}
		
		Dictionary<string, DefinitionNode> definedItemRewards = DefinitionsManager.SharedInstance.GetDefinitions( ContentManager.CATEGORY_GATCHA_REWARD_ITEM );
		if( definedItemRewards != null ) {
			foreach( KeyValuePair<string, DefinitionNode> kvp in definedItemRewards ) {
				// Rewards go through three filters: a known chest size, a type string that
				// rewardTypeStrToEnum does not map to E_NONE, and a gatchaSku present in that
				// type's probability table.
				if( kvp.Value.Has("chestType") && kvp.Value.Has("type") && kvp.Value.Has("gatchaSku") ) {
					string chestType = kvp.Value.Get("chestType");
					eRewardSize chestSize = eRewardSize.E_SMALL;
					if( chestType == "small" ) {
						chestSize = eRewardSize.E_SMALL;
					} else if( chestType == "medium" ) {
						chestSize = eRewardSize.E_MEDIUM;
					} else if( chestType == "big" ) {
						chestSize = eRewardSize.E_BIG;
					} else {
						continue;
					}

					string typeStr = kvp.Value.Get("type");
					// The original type string is kept next to the enum and stored in the reward
					// as RewardTypeStr.
					IUIReward.eRewardType rewardType = IUIReward.rewardTypeStrToEnum( typeStr );
					if( rewardType == IUIReward.eRewardType.E_NONE ) {
						continue;
					}

					float reward1Prob = 0f;
					if( kvp.Value.Has("reward1") ) {
						reward1Prob = kvp.Value.GetAsFloat("reward1", 1f);
					}
					float reward2Prob = 0f;
					if( kvp.Value.Has("reward2") ) {
						reward2Prob = kvp.Value.GetAsFloat("reward2", 1f);
					}
					float reward3Prob = 0f;
					if( kvp.Value.Has("reward3") ) {
						reward3Prob = kvp.Value.GetAsFloat("reward3", 1f);
					}
					float reward4Prob = 0f;
					if( kvp.Value.Has("reward4") ) {
						reward4Prob = kvp.Value.GetAsFloat("reward4", 1f);
					}
					float reward5Prob = 0f;
					if( kvp.Value.Has("reward5") ) {
						reward5Prob = kvp.Value.GetAsFloat("reward5", 1f);
					}
					
					string gatchaSku = kvp.Value.Get("gatchaSku");

					// Drops rewards whose gatchaSku is missing from the matching table, for
					// example a rune reward naming a sku absent from the rune table.
					if( !this.existsGatchaSku( rewardType, gatchaSku ) ) {
						continue;
					}
					
					this.mItemReward.Add( kvp.Key, new TItemReward( reward1Prob, reward2Prob, reward3Prob, reward4Prob, reward5Prob, rewardType, typeStr, chestSize, gatchaSku ) );
				}
			}
		}
	}

	/// <summary>
	/// Clears the inventory and then rebuilds every table, so calling this on its own discards what
	/// the player owned until loadPersistence or addGatcha refills it.
	/// </summary>
	public override void reloadContent ()
	{
		mObtainedGatchaItems = new List<string>();
		__createTables();
	}

	/// <summary>
	/// Checks only the table that matches the reward type; any type without a case here returns
	/// false, so chest rewards of that type are never loaded.
	/// </summary>
	public bool existsGatchaSku( IUIReward.eRewardType _rewardType, string _sku ) {
		switch( _rewardType ) {
		case IUIReward.eRewardType.E_BIG_EVOLUTION_ITEM:
			return this.mBigEvolutionItems != null && this.mBigEvolutionItems.ContainsKey( _sku );
		case IUIReward.eRewardType.E_BOOK:
			return this.mBookEvolutionItems != null && this.mBookEvolutionItems.ContainsKey( _sku );
		case IUIReward.eRewardType.E_ENERGY:
			return this.mEnergies != null && this.mEnergies.ContainsKey( _sku );
		case IUIReward.eRewardType.E_RUNE:
			return this.mRunes != null && this.mRunes.ContainsKey( _sku );
		case IUIReward.eRewardType.E_SMALL_EVOLUTION_ITEM:
			return this.mSmallEvolutionItems != null && this.mSmallEvolutionItems.ContainsKey( _sku );
		case IUIReward.eRewardType.E_SMALL_POTION:
			return this.mSmallPotions != null && this.mSmallPotions.ContainsKey( _sku );
		case IUIReward.eRewardType.E_MEDIUM_POTION:
			return this.mMediumPotions != null && this.mMediumPotions.ContainsKey( _sku );
		case IUIReward.eRewardType.E_BIG_POTION:
			return this.mBigPotions != null && this.mBigPotions.ContainsKey( _sku );
		case IUIReward.eRewardType.E_INSTANT_TICKET:
			return this.mInstantTickets != null && this.mInstantTickets.ContainsKey( _sku );
		}
		return false;
	}

	/// <summary>
	/// Returns the key of the first chest whose size matches as the dictionary enumerates, or an
	/// empty string when none matches.
	/// </summary>
	private string getChestSkuForSize( eRewardSize _chestType ) {
		if( this.mItem != null ) {
			foreach( KeyValuePair<string, TItem> kvp in this.mItem ) {
				if( kvp.Value.ChestType == _chestType ) {
					return kvp.Key;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// First stone of the given size in enumeration order, or an empty string.
	/// </summary>
	private string getStoneSkuForSize( eRewardSize _stoneType ) {
		if( this.mCreature != null ) {
			foreach( KeyValuePair<string, TCreature> kvp in this.mCreature ) {
				if( kvp.Value.StoneType == _stoneType ) {
					return kvp.Key;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// First stone part of the given size in enumeration order, or an empty string.
	/// </summary>
	private string getStonePartSkuForSize( eRewardSize _stonePartType ) {
		if( this.mCreaturePart != null ) {
			foreach( KeyValuePair<string, TCreaturePart> kvp in this.mCreaturePart ) {
				if( kvp.Value.StonePartType == _stonePartType ) {
					return kvp.Key;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Counts inventory entries equal to the chest sku found for this size; when several chests
	/// share a size, only the one found first is counted.
	/// </summary>
	public int getNumOfObtainedChests( eRewardSize _chestType ) {
		string chestSku = getChestSkuForSize(_chestType);
		int res = 0;
		if( this.mObtainedGatchaItems != null && chestSku != null ) {
			foreach( string it in this.mObtainedGatchaItems ) {
				if( it == chestSku ) {
					res++;
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Counts inventory copies of the stone sku found for this size.
	/// </summary>
	public int getNumOfObtainedStones( eRewardSize _stoneType ) {
		string stoneSku = getStoneSkuForSize(_stoneType);
		int res = 0;
		if( this.mObtainedGatchaItems != null && stoneSku != null ) {
			foreach( string it in this.mObtainedGatchaItems ) {
				if( it == stoneSku ) {
					res++;
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Counts inventory copies of the stone part sku found for this size.
	/// </summary>
	public int getNumOfObtainedStoneParts( eRewardSize _stoneType ) {
		string stonePartSku = getStonePartSkuForSize(_stoneType);
		int res = 0;
		if( this.mObtainedGatchaItems != null && stonePartSku != null ) {
			foreach( string it in this.mObtainedGatchaItems ) {
				if( it == stonePartSku ) {
					res++;
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Only small stones are timed; getStoneTime reads the freebie timer for them.
	/// </summary>
	public bool isStoneTimed( eRewardSize _stoneType ) {
		return _stoneType == eRewardSize.E_SMALL;
	}

	/// <summary>
	/// Only small chests are timed, which decides whether getChestTime reads the freebie timer.
	/// </summary>
	public bool isChestTimed( eRewardSize _chestType ) {
		return _chestType == eRewardSize.E_SMALL;
	}

	/// <summary>
	/// Stone parts are never timed, whatever size is passed.
	/// </summary>
	public bool isStonePartTimed( eRewardSize _chestType ) {
		return false;
	}

	/// <summary>
	/// Buyable means the first stone of this size has some non-zero price; with no stone of this
	/// size the answer is false.
	/// </summary>
	public bool isStoneBuyable( eRewardSize _stoneType ) {
		if( this.mCreature != null ) {
			foreach( KeyValuePair<string, TCreature> kvp in this.mCreature ) {
				if( kvp.Value.StoneType == _stoneType ) {
					return !kvp.Value.IsFree;
				}
			}
		}
		return false;
	}
    
	/// <summary>
	/// Stone parts are reported as buyable for every size.
	/// </summary>
	public bool isStonePartBuyable( eRewardSize _stoneType ) {
		return true;
	}

	/// <summary>
	/// Chests are reported as buyable for every size.
	/// </summary>
	public bool isChestBuyable( eRewardSize _chestType ) {
		return true;
	}

	/// <summary>
	/// Fills the price and currency from the first stone of this size using its BP, SC, HC
	/// precedence. When no stone matches, both ref values keep whatever the caller passed in.
	/// </summary>
	public void getStonePrice( eRewardSize _stoneType, ref int _price, ref Currency.eType _currency ) {
		if( this.mCreature != null ) {
			foreach( KeyValuePair<string, TCreature> kvp in this.mCreature ) {
				if( kvp.Value.StoneType == _stoneType ) {
					kvp.Value.getPrice( ref _price, ref _currency );
					return;
				}
			}
		}
	}

	/// <summary>
	/// The part's Amount doubles as its price; 0 when no part of this size exists.
	/// </summary>
	public int getStonePartPrice( eRewardSize _stonePartType ) {
		if( this.mCreaturePart != null ) {
			foreach( KeyValuePair<string, TCreaturePart> kvp in this.mCreaturePart ) {
				if( kvp.Value.StonePartType == _stonePartType ) {
					return kvp.Value.Amount;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// The currency is always set to soft before the lookup, while the price is set only if a price
	/// entry of this size exists and otherwise keeps the caller's value.
	/// </summary>
	public void getChestPrice( eRewardSize _chestType, ref int _price, ref Currency.eType _currency ) {
		_currency = Currency.eType.E_SOFT;
		if( this.mItemPrice != null ) {
			foreach( KeyValuePair<string, TItemPrice> kvp in this.mItemPrice ) {
				if( kvp.Value.ChestType == _chestType ) {
					_price = kvp.Value.SC;
					return;
				}
			}
		}
	}

	/// <summary>
	/// Small chests report the remaining E_GATCHA_CHEST freebie time from FreebiesManager; other
	/// sizes report 0.
	/// </summary>
	public long getChestTime( eRewardSize _chestType ) {
		if( isChestTimed( _chestType ) ) {
			return FreebiesManager.Instance.getRemainingTime( FreebiesManager.eType.E_GATCHA_CHEST );
		}
		return 0L;
	}

	/// <summary>
	/// Small stones report the remaining E_GATCHA_STONE freebie time; other sizes report 0.
	/// </summary>
	public long getStoneTime( eRewardSize _stoneType ) {
		if( isChestTimed( _stoneType ) ) {
			return FreebiesManager.Instance.getRemainingTime( FreebiesManager.eType.E_GATCHA_STONE );
		}
		return 0L;
	}

	/// <summary>
	/// Stone parts have no timer, so this is always 0.
	/// </summary>
	public long getStonePartTime( eRewardSize _stonePartType ) {
		return 0L;
	}

	/// <summary>
	/// Rebuilds the definition tables first and then, only when both JSON objects are given,
	/// replaces the inventory with one entry per counted unit from each. If either is null the
	/// tables are still rebuilt but the inventory stays as it was.
	/// </summary>
	public void loadPersistence( JSONNode _obtainedGatcha, JSONNode _obtainedGatchaParts ) {
		__createTables();
		if( _obtainedGatcha != null && _obtainedGatchaParts != null ) {
			mObtainedGatchaItems = new List<string>();
			ArrayList listGatchasObtained = _obtainedGatcha.AsObject.GetKeys();
			for( int i=0; i<listGatchasObtained.Count; ++i ) {
				// Double quotes are removed from each key's string form before it is used both as
				// the stored sku and as the index into the JSON object.
				string gatchaSku = listGatchasObtained[i].ToString().Replace("\"", string.Empty);

				// A stored count of 2 adds the sku twice; 0 or a negative count adds nothing
				// because the loop never runs.
				int amount = _obtainedGatcha[gatchaSku].AsInt;
				for( int j=0; j<amount; ++j ) {
					mObtainedGatchaItems.Add( gatchaSku );
				}
			}
			// Parts are added to the same list as whole items, so every count and existsItem check
			// sees both kinds.
			listGatchasObtained = _obtainedGatchaParts.AsObject.GetKeys();
			for( int i=0; i<listGatchasObtained.Count; ++i ) {
				string gatchaSku = listGatchasObtained[i].ToString().Replace("\"", string.Empty);
				
				int amount = _obtainedGatchaParts[gatchaSku].AsInt;
				for( int j=0; j<amount; ++j ) {
					mObtainedGatchaItems.Add( gatchaSku );
				}
			}
		}
	}

	/// <summary>
	/// Adds one owned unit, creating the inventory list if it does not exist yet.
	/// </summary>
	public void addGatcha( string _sku ) {
		if( mObtainedGatchaItems == null ) {
			mObtainedGatchaItems = new List<string>();
		}
		mObtainedGatchaItems.Add( _sku );
	}

	/// <summary>
	/// Adds the sku _amount times; zero or a negative amount adds nothing.
	/// </summary>
	public void addGatcha( string _sku, int _amount ) {
		if( mObtainedGatchaItems == null ) {
			mObtainedGatchaItems = new List<string>();
		}
		for( int i=0; i<_amount; ++i ) {
			mObtainedGatchaItems.Add( _sku );
		}
	}

	/// <summary>
	/// Checks the player's inventory, not the definitions; use isChest, isStone or isStonePart for
	/// those.
	/// </summary>
	public bool existsItem( string _sku ) {
		return this.mObtainedGatchaItems != null && this.mObtainedGatchaItems.Contains( _sku );
	}

	/// <summary>
	/// Removes up to _amount copies one at a time; once none are left the remaining calls do
	/// nothing.
	/// </summary>
	public void removeGatcha( string _sku, int _amount ) {
		for( int i=0; i<_amount; ++i ) {
			removeGatcha( _sku );
		}
	}

	/// <summary>
	/// Removes only the first matching entry and returns; a sku that is not owned leaves the list
	/// unchanged.
	/// </summary>
	public void removeGatcha( string _sku ) {
		if( existsItem( _sku ) && mObtainedGatchaItems != null ) {
			for( int i=0; i<mObtainedGatchaItems.Count; ++i ) {
				if( mObtainedGatchaItems[i] == _sku ) {
					mObtainedGatchaItems.RemoveAt( i );
					return;
				}
			}
		}
	}

	/// <summary>
	/// Null when the sku is not a known stone, so callers must check before reading fields.
	/// </summary>
	public TCreature getStone( string _stoneSku ) {
		if( this.mCreature != null && this.mCreature.ContainsKey( _stoneSku ) ) {
			return this.mCreature[_stoneSku];
		}
		return null;
	}

	/// <summary>
	/// Null for an unknown stone part sku.
	/// </summary>
	public TCreaturePart getStonePart( string _stonePartSku ) {
		if( this.mCreaturePart != null && this.mCreaturePart.ContainsKey( _stonePartSku ) ) {
			return this.mCreaturePart[_stonePartSku];
		}
		return null;
	}

	/// <summary>
	/// Null for an unknown chest sku.
	/// </summary>
	public TItem getChest( string _chestSku ) {
		if( this.mItem != null && this.mItem.ContainsKey( _chestSku ) ) {
			return this.mItem[_chestSku];
		}
		return null;
	}

	/// <summary>
	/// First chest of this size in enumeration order, or an empty string; the static texture
	/// helpers rely on that empty result.
	/// </summary>
	public string getChestSku( eRewardSize _chestType ) {
		if( this.mItem != null ) {
			foreach( KeyValuePair<string, TItem> kvp in this.mItem ) {
				if( kvp.Value.ChestType == _chestType ) {
					return kvp.Key;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// First stone of this size, or an empty string when none exists.
	/// </summary>
	public string getStoneSku( eRewardSize _stoneType ) {
		if( this.mCreature != null ) {
			foreach( KeyValuePair<string, TCreature> kvp in this.mCreature ) {
				if( kvp.Value.StoneType == _stoneType ) {
					return kvp.Key;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// First stone part of this size, or an empty string when none exists.
	/// </summary>
	public string getStonePartSku( eRewardSize _stonePartType ) {
		if( this.mCreaturePart != null ) {
			foreach( KeyValuePair<string, TCreaturePart> kvp in this.mCreaturePart ) {
				if( kvp.Value.StonePartType == _stonePartType ) {
					return kvp.Key;
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Builds a new dictionary on each call holding only the rewards for this chest size; it is
	/// empty when none match.
	/// </summary>
	public Dictionary<string, TItemReward> getItemRewardBySize( eRewardSize _chestType ) {
		Dictionary<string, TItemReward> res = new Dictionary<string, TItemReward>();
		if( this.mItemReward != null ) {
			foreach( KeyValuePair<string, TItemReward> kvp in this.mItemReward ) {
				if( kvp.Value.ChestType == _chestType ) {
					res.Add( kvp.Key, kvp.Value );
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Null when the sku is not in the big evolution table.
	/// </summary>
	public TBigEvolutionItemProbability getBigEvolutionItem( string _sku ) {
		if( this.mBigEvolutionItems != null && this.mBigEvolutionItems.ContainsKey( _sku ) ) {
			return this.mBigEvolutionItems[ _sku ];
		}
		return null;
	}

	/// <summary>
	/// Null when the sku is not in the small evolution table.
	/// </summary>
	public TSmallEvolutionItemProbability getSmallEvolutionItem( string _sku ) {
		if( this.mSmallEvolutionItems != null && this.mSmallEvolutionItems.ContainsKey( _sku ) ) {
			return this.mSmallEvolutionItems[ _sku ];
		}
		return null;
	}

	/// <summary>
	/// Null when the sku is not in the book table.
	/// </summary>
	public TEvolutionItemBookProbability getBookEvolutionItem( string _sku ) {
		if( this.mBookEvolutionItems != null && this.mBookEvolutionItems.ContainsKey( _sku ) ) {
			return this.mBookEvolutionItems[ _sku ];
		}
		return null;
	}
	
	/// <summary>
	/// Null when the sku is not in the energy table.
	/// </summary>
	public TEnergyProbability getEnergyItem( string _sku ) {
		if( this.mEnergies != null && this.mEnergies.ContainsKey( _sku ) ) {
			return this.mEnergies[ _sku ];
		}
		return null;
	}

	/// <summary>
	/// Null when the sku is not in the rune table.
	/// </summary>
	public TRuneProbability getRuneItem( string _sku ) {
		if( this.mRunes != null && this.mRunes.ContainsKey( _sku ) ) {
			return this.mRunes[ _sku ];
		}
		return null;
	}

	/// <summary>
	/// Fills the three ref strings with translated texts for the chest size; a value outside the
	/// three sizes leaves them untouched.
	/// </summary>
	public void getChestDescriptions( eRewardSize _size, ref string _title, ref string _desc1, ref string _desc2 ) {
		switch( _size ) {
		case eRewardSize.E_SMALL:
			_title = TranslationsManager.Instance.get("TID_SMALL_CHEST_TITLE");
			_desc1 = TranslationsManager.Instance.get("TID_SMALL_CHEST_DESC1");
			_desc2 = TranslationsManager.Instance.get("TID_SMALL_CHEST_DESC2");
			break;
		case eRewardSize.E_MEDIUM:
			_title = TranslationsManager.Instance.get("TID_MEDIUM_CHEST_TITLE");
			_desc1 = TranslationsManager.Instance.get("TID_MEDIUM_CHEST_DESC1");
			_desc2 = TranslationsManager.Instance.get("TID_MEDIUM_CHEST_DESC2");
			break;
		case eRewardSize.E_BIG:
			_title = TranslationsManager.Instance.get("TID_BIG_CHEST_TITLE");
			_desc1 = TranslationsManager.Instance.get("TID_BIG_CHEST_DESC1");
			_desc2 = TranslationsManager.Instance.get("TID_BIG_CHEST_DESC2");
			break;
		}
	}

	/// <summary>
	/// Fills title and two description strings for the stone size through TranslationsManager;
	/// unknown sizes leave them unchanged.
	/// </summary>
	public void getStoneDescriptions( eRewardSize _size, ref string _title, ref string _desc1, ref string _desc2 ) {
		switch( _size ) {
		case eRewardSize.E_SMALL:
			_title = TranslationsManager.Instance.get("TID_SMALL_STONE_TITLE");
			_desc1 = TranslationsManager.Instance.get("TID_SMALL_STONE_DESC1");
			_desc2 = TranslationsManager.Instance.get("TID_SMALL_STONE_DESC2");
			break;
		case eRewardSize.E_MEDIUM:
			_title = TranslationsManager.Instance.get("TID_MEDIUM_STONE_TITLE");
			_desc1 = TranslationsManager.Instance.get("TID_MEDIUM_STONE_DESC1");
			_desc2 = TranslationsManager.Instance.get("TID_MEDIUM_STONE_DESC2");
			break;
		case eRewardSize.E_BIG:
			_title = TranslationsManager.Instance.get("TID_BIG_STONE_TITLE");
			_desc1 = TranslationsManager.Instance.get("TID_BIG_STONE_DESC1");
			_desc2 = TranslationsManager.Instance.get("TID_BIG_STONE_DESC2");
			break;
		}
	}

	/// <summary>
	/// Each size gets its own part title, while both descriptions reuse the stone description IDs
	/// for the same size.
	/// </summary>
	public void getStonePartDescriptions( eRewardSize _size, ref string _title, ref string _desc1, ref string _desc2 ) {
		switch( _size ) {
		case eRewardSize.E_SMALL:
			_title = TranslationsManager.Instance.get("TID_SMALL_STONE_PART_TITLE");
			_desc1 = TranslationsManager.Instance.get("TID_SMALL_STONE_DESC1");
			_desc2 = TranslationsManager.Instance.get("TID_SMALL_STONE_DESC2");
			break;
		case eRewardSize.E_MEDIUM:
			_title = TranslationsManager.Instance.get("TID_MEDIUM_STONE_PART_TITLE");
			_desc1 = TranslationsManager.Instance.get("TID_MEDIUM_STONE_DESC1");
			_desc2 = TranslationsManager.Instance.get("TID_MEDIUM_STONE_DESC2");
			break;
		case eRewardSize.E_BIG:
			_title = TranslationsManager.Instance.get("TID_BIG_STONE_PART_TITLE");
			_desc1 = TranslationsManager.Instance.get("TID_BIG_STONE_DESC1");
			_desc2 = TranslationsManager.Instance.get("TID_BIG_STONE_DESC2");
			break;
		}
	}

	/// <summary>
	/// Matches the sku against the chest definitions; a new key list is built on each call.
	/// </summary>
	public bool isChest( string _sku ) {
		return this.ChestsSkus.Contains( _sku );
	}

	/// <summary>
	/// Counts every owned unit that is a chest of any size; each entry builds a fresh key list
	/// through isChest.
	/// </summary>
	public int countObtainedChest() {
		int res = 0;
		if( this.mObtainedGatchaItems != null ) {
			foreach( string it in this.mObtainedGatchaItems ) {
				if( isChest( it ) ) {
					res++;
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Returns 0 for a sku that is not a chest definition, even if the inventory holds that string.
	/// </summary>
	public int countObtainedChest( string _sku ) {
		int res = 0;
		if( isChest( _sku ) && this.mObtainedGatchaItems != null ) {
			foreach( string it in this.mObtainedGatchaItems ) {
				if( it == _sku ) {
					res++;
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Matches the sku against the stone definitions.
	/// </summary>
	public bool isStone( string _sku ) {
		return this.StonesSkus.Contains( _sku );
	}
	
	/// <summary>
	/// Counts owned units that are stones of any size.
	/// </summary>
	public int countObtainedStone() {
		int res = 0;
		if( this.mObtainedGatchaItems != null ) {
			foreach( string it in this.mObtainedGatchaItems ) {
				if( isStone( it ) ) {
					res++;
				}
			}
		}
		return res;
	}
	
	/// <summary>
	/// Returns 0 when the sku is not a stone definition.
	/// </summary>
	public int countObtainedStone( string _sku ) {
		int res = 0;
		if( isStone( _sku ) && this.mObtainedGatchaItems != null ) {
			foreach( string it in this.mObtainedGatchaItems ) {
				if( it == _sku ) {
					res++;
				}
			}
		}
		return res;
	}
	
	/// <summary>
	/// Matches the sku against the stone part definitions.
	/// </summary>
	public bool isStonePart( string _sku ) {
		return this.StonePartsSkus.Contains( _sku );
	}
	
	/// <summary>
	/// Counts owned units that are stone parts of any size.
	/// </summary>
	public int countObtainedStonePart() {
		int res = 0;
		if( this.mObtainedGatchaItems != null ) {
			foreach( string it in this.mObtainedGatchaItems ) {
				if( isStonePart( it ) ) {
					res++;
				}
			}
		}
		return res;
	}
	
	/// <summary>
	/// Counts how many of the three part sizes the player owns at least Amount of, giving 0 to 3.
	/// With a big part of Amount 10 owned 12 times, a medium part of Amount 5 owned 3 times and no
	/// small part defined, the result is 1.
	/// </summary>
	public int countEnoughObtainedStonePart() {
		int res = 0;
		string bigPart = getStonePartSkuForSize( eRewardSize.E_BIG );
		if( bigPart != string.Empty ) {
			TCreaturePart part = GatchaManager.Instance.getStonePart( bigPart );
			if( part != null && countObtainedStonePart(bigPart) >= part.Amount ) {
				res++;
			}
		}
		string mediumPart = getStonePartSkuForSize( eRewardSize.E_MEDIUM );
		if( mediumPart != string.Empty ) {
			TCreaturePart part = GatchaManager.Instance.getStonePart( mediumPart );
			if( part != null && countObtainedStonePart(mediumPart) >= part.Amount ) {
				res++;
			}
		}
		string smallPart = getStonePartSkuForSize( eRewardSize.E_SMALL );
		if( smallPart != string.Empty ) {
			TCreaturePart part = GatchaManager.Instance.getStonePart( smallPart );
			if( part != null && countObtainedStonePart(smallPart) >= part.Amount ) {
				res++;
			}
		}
		return res;
	}
    
	/// <summary>
	/// Returns 0 when the sku is not a stone part definition.
	/// </summary>
	public int countObtainedStonePart( string _sku ) {
		int res = 0;
		if( isStonePart( _sku ) && this.mObtainedGatchaItems != null ) {
			foreach( string it in this.mObtainedGatchaItems ) {
				if( it == _sku ) {
					res++;
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Null when the sku is not in the small potion table.
	/// </summary>
	public TSmallPotionProbability getSmallPotionItem( string _sku ) {
		if( this.mSmallPotions != null && this.mSmallPotions.ContainsKey( _sku ) ) {
			return this.mSmallPotions[ _sku ];
		}
		return null;
	}

	/// <summary>
	/// Null when the sku is not in the medium potion table.
	/// </summary>
	public TMediumPotionProbability getMediumPotionItem( string _sku ) {
		if( this.mMediumPotions != null && this.mMediumPotions.ContainsKey( _sku ) ) {
			return this.mMediumPotions[ _sku ];
		}
		return null;
	}

	/// <summary>
	/// Null when the sku is not in the big potion table.
	/// </summary>
	public TBigPotionProbability getBigPotionItem( string _sku ) {
		if( this.mBigPotions != null && this.mBigPotions.ContainsKey( _sku ) ) {
			return this.mBigPotions[ _sku ];
		}
		return null;
	}

	/// <summary>
	/// Null when the sku is not in the instant ticket table.
	/// </summary>
	public TInstantTicketProbability getInstantTicketItem( string _sku ) {
		if( this.mInstantTickets != null && this.mInstantTickets.ContainsKey( _sku ) ) {
			return this.mInstantTickets[ _sku ];
		}
		return null;
	}

	/// <summary>
	/// Maps a chest size to its title translation ID; the same IDs appear in getChestDescriptions.
	/// </summary>
	public static string getGatchaChestTIDForSize( eRewardSize _size ) {
		switch( _size ) {
		case eRewardSize.E_BIG:
			return "TID_BIG_CHEST_TITLE";
		case eRewardSize.E_MEDIUM:
			return "TID_MEDIUM_CHEST_TITLE";
		case eRewardSize.E_SMALL:
			return "TID_SMALL_CHEST_TITLE";
		}
		return string.Empty;
	}

	/// <summary>
	/// Maps a stone size to its title translation ID.
	/// </summary>
	public static string getGatchaStoneTIDForSize( eRewardSize _size ) {
		switch( _size ) {
		case eRewardSize.E_BIG:
			return "TID_BIG_STONE_TITLE";
		case eRewardSize.E_MEDIUM:
			return "TID_MEDIUM_STONE_TITLE";
		case eRewardSize.E_SMALL:
			return "TID_SMALL_STONE_TITLE";
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Maps a stone part size to its part title translation ID.
	/// </summary>
	public static string getGatchaStonePartTIDForSize( eRewardSize _size ) {
		switch( _size ) {
		case eRewardSize.E_BIG:
			return "TID_BIG_STONE_PART_TITLE";
		case eRewardSize.E_MEDIUM:
			return "TID_MEDIUM_STONE_PART_TITLE";
		case eRewardSize.E_SMALL:
			return "TID_SMALL_STONE_PART_TITLE";
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Resolves the size to a stone sku and then to its texture path; going through Instance
	/// creates the singleton if it does not exist yet.
	/// </summary>
	public static string getGatchaStoneTextureForSize( eRewardSize _size ) {
		string sku = GatchaManager.Instance.getStoneSku( _size );
		if( sku != string.Empty ) {
			return getGatchaStoneTextureForSku( sku );
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Resolves the size to a stone part sku and then to its texture path, or an empty string.
	/// </summary>
	public static string getGatchaStonePartTextureForSize( eRewardSize _size ) {
		string sku = GatchaManager.Instance.getStonePartSku( _size );
		if( sku != string.Empty ) {
			return getGatchaStonePartTextureForSku( sku  );
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Resolves the size to a chest sku and then to its texture path, or an empty string.
	/// </summary>
	public static string getGatchaChestTextureForSize( eRewardSize _size ) {
		string sku = GatchaManager.Instance.getChestSku( _size );
		if( sku != string.Empty ) {
			return getGatchaChestTextureForSku( sku );
		}
		return string.Empty;
	}
	
	public static string getGatchaStoneTextureForSku( string _sku ) {
		TCreature creature = GatchaManager.Instance.getStone( _sku );
		if( creature != null ) {
			return "Scene/Objects/" + creature.Prefab+"/UI/"+creature.Icon;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Same path pattern as stones, using the part's prefab and icon.
	/// </summary>
	public static string getGatchaStonePartTextureForSku( string _sku ) {
		TCreaturePart creature = GatchaManager.Instance.getStonePart( _sku );
		if( creature != null ) {
			return "Scene/Objects/" + creature.Prefab+"/UI/"+creature.Icon;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Same path pattern, using the chest's prefab and icon.
	/// </summary>
	public static string getGatchaChestTextureForSku( string _sku ) {
		TItem item = GatchaManager.Instance.getChest( _sku );
		if( item != null ) {
			return "Scene/Objects/" + item.Prefab+"/UI/"+item.Icon;
		}
		return string.Empty;
	}

}
