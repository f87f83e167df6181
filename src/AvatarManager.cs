/*
 * Holds the player's avatar state and its spell-upgrade tree, and answers every question the game
 * asks about them. reloadContent builds the level table, base spells, upgrade nodes, main display
 * nodes, prices and skill unlock level from definition categories. Tree cells are "col,row"
 * strings grouped by a magic house sku, and an ISpellNode's Apply flag is the only part of the
 * tree that changes at run time: loadAvatar, loadPersistence, apply, applyNext and removeLastNode
 * write it, while the count, lookup and spell-building methods read it. mAvatarData stays null
 * until loadAvatar runs, so most getters fall back to fixed defaults until then. The static glow,
 * enable, disable and setupSpell methods turn that state into the look of a spell-node UI object.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using System;
using System.Linq;

public class AvatarManager : IContentManager
{
	public static readonly string NO_HOUSE_NAME = "nohouse";

	/// <summary>
	/// One row of the level table, built from a CATEGORY_AVATAR_PROGRESSION definition. Callers
	/// index the list by Level - 1, so the row's place in the list decides which level it serves,
	/// not its own Level field.
	/// </summary>
	public class TAvatarProgressionNode
	{
		private int mLevel;
		private float mMinAttack;
		private int mMaxEnergy;
		/// <summary>
		/// Only the private parameterless constructor keeps these initial values; the public
		/// constructor assigns every field.
		/// </summary>
		private float mInitialTurnTime = 1.0f;
		private float mEndTurnTime = 20.0f;
		private float mXPNeeded = 20.0f;
		private string mTID = string.Empty;
		/// <summary>
		/// Comma-separated eBuildingType names, split and searched by isBuildingObtained,
		/// unlockLevel and isBuildingCommingSoon.
		/// </summary>
		private string mBuildings = string.Empty;
		/// <summary>
		/// Stays empty when the definition has no "rewards" key, which is what Rewards returns
		/// then.
		/// </summary>
		private string mRewards = string.Empty;
		private int mVisual = 1;

		private TAvatarProgressionNode() {}
		public TAvatarProgressionNode(int _level, float _attack, float _initialTurnTime, float _endTurnTime, int _maxEnergy, float _xpNeeded, string _tid, string _buildings, string _rewards, int _visual)
		{
			mLevel = _level;
			mMinAttack = _attack;
			mInitialTurnTime = _initialTurnTime;
			mEndTurnTime = _endTurnTime;
			mMaxEnergy = _maxEnergy;
			mXPNeeded = _xpNeeded;
			mTID = _tid;
			mBuildings = _buildings;
			mRewards = _rewards;
			mVisual = _visual;
		}

		public int Level			{ get { return mLevel; } }
		public float Attack			{ get { return mMinAttack; } }
		public float InitialTurnTime	{ get { return mInitialTurnTime; } }
		public float EndTurnTime		{ get { return mEndTurnTime; } }
		public int MaxEnergy		{ get { return mMaxEnergy; } }
		public float XPNeeded		{ get { return mXPNeeded; } }
		public string TID			{ get { return mTID; } }
		public string Buildings		{ get { return mBuildings; } }
		public string Rewards		{ get { return mRewards; } }
		public int Visual			{ get { return mVisual; } }
	}

	/// <summary>
	/// A house's spell as defined, before any upgrade; ConfiguredSpell builds the usable copy with
	/// the house's applied nodes added.
	/// </summary>
	public class TAvatarBaseSpell
	{
		private AvatarSpell mSpell;
		private string mSpellParameters;
		private string mMagicHouseSku;

		private TAvatarBaseSpell() {}
		/// <summary>
		/// _tid holds "name,description": the first comma part becomes NameTID and the second
		/// DescriptionTID, and further parts are ignored. With "A" alone only NameTID is set.
		/// </summary>
		public TAvatarBaseSpell(string _image, DefinitionNode _spellConfiguration, string _parameters, string _tid, string _magicHouseSku)
		{
			mSpell = new AvatarSpell(_image, _spellConfiguration, string.Empty);
			mSpellParameters = _parameters;
			mMagicHouseSku = _magicHouseSku;

			string[] tid = _tid.Split(new char[]{','});
			if (tid.Length > 0)
				mSpell.NameTID = tid[0];

			if (tid.Length > 1)
				mSpell.DescriptionTID = tid[1];
		}

		/// <summary>
		/// Clones the template on every read, so applied upgrades are never added to mSpell itself
		/// and each call reflects the current Apply flags. Applied ingredient nodes give an
		/// ingredient and a parameter block, applied skill-up nodes give a skill-up, and speed
		/// nodes are skipped because Speed sums them instead.
		/// </summary>
		public AvatarSpell ConfiguredSpell
		{
			get
			{
				AvatarSpell	spell = mSpell.clone();
				// Nodes come grouped by the second number of their position, values 1 to 6 in
				// order, so parameter blocks are joined in that order.
				List<ISpellNode> appliedNodes = AvatarManager.Instance.getAppliedByMagicHouse(mMagicHouseSku);
				string nonBasicParameters = string.Empty;
				foreach(ISpellNode node in appliedNodes)
				{
					// The casts rely on the flags: only TSpellNodeIngredient reports IsIngredient,
					// only TSpellNodeSpeed reports IsSpeed, and a node with neither is a
					// TSpellNodeSkillUp.
					if (node.IsIngredient)
					{
						spell.addIngredient(((TSpellNodeIngredient)node).Ingredient);
						// A ';' is put only between blocks, so the joined text never starts with
						// one.
						if (nonBasicParameters.Length > 0)
							nonBasicParameters += ";";
						nonBasicParameters += ((TSpellNodeIngredient)node).Parameters;
					}
					else if (!node.IsSpeed)
					{
						spell.addSkillUp(((TSpellNodeSkillUp)node).SkillUp);
					}	
				}

				// Base parameters "a" with ingredient blocks "b" and "c" give "a;b;c"; with no
				// ingredient blocks the base text goes alone, without a trailing ';'.
				if (nonBasicParameters.Length > 0)
				{
					spell.configureIngredients(mSpellParameters + ";" + nonBasicParameters, 999);
				}
				else
				{
					spell.configureIngredients(mSpellParameters, 999);
				}

				return spell;
			}
		}

		public string MagicHouseSku									{ get { return mMagicHouseSku; } }
	}

	/// <summary>
	/// Base of the three upgrade node kinds in the spell tree. Everything except Apply is fixed by
	/// the subclass constructor. Several nodes may share one position and house, which is why the
	/// count methods and the five Charge children measure how many at a cell are applied.
	/// </summary>
	public abstract class ISpellNode
	{
		protected string mSku;
		protected string mPosition;
		protected string mTID;
		protected string mMagicHouseSku;
		protected bool mApplied;

		protected ISpellNode() {}

		/// <summary>
		/// Together these two flags tell the three subclasses apart; a node where both are false is
		/// a skill-up.
		/// </summary>
		public abstract bool IsIngredient							{ get;}
		public abstract bool IsSpeed								{ get;}
		
		public string Sku											{ get { return mSku; } }
		public string Position										{ get { return mPosition; } }
		public string TID											{ get { return mTID; } }
		public string MagicHouseSku									{ get { return mMagicHouseSku; } }
		
		/// <summary>
		/// True once the player has obtained the node; every constructor starts it at false and
		/// reloadContent builds new nodes, so loaded state must be applied again after a reload.
		/// </summary>
		public bool Apply											{ get { return mApplied; } set { mApplied = value; } }
	}

	/// <summary>
	/// Made by reloadContent when "isNewIngredient" is true; its Parameters text is appended to the
	/// base spell's parameters in ConfiguredSpell.
	/// </summary>
	public class TSpellNodeIngredient : ISpellNode
	{
		private ISpellIngredient mSpellIngredient;
		private string mParameters;

		private TSpellNodeIngredient() {}
		public TSpellNodeIngredient(string _sku, DefinitionNode _defNode, string _position, string _tid, string _magicHouseSku )
		{
			mSku = _sku;
			mApplied = false;
			mPosition = _position;
			mTID = _tid;
			mMagicHouseSku = _magicHouseSku;
			mParameters = string.Empty;

			// The parameter text is optional and stays empty without "ingredient0Parameters".
			if (_defNode.Has("ingredient0Parameters"))
			{
				mParameters = _defNode.Get("ingredient0Parameters");
			}

			List<ISpellIngredient>	ingredients = new List<ISpellIngredient>();
			// The ingredient is kept only when the definition yields exactly one; with none or
			// several, Ingredient stays null.
			ISpellIngredient.addIngredients(true, ref ingredients, _defNode);
			if (ingredients.Count == 1)
				mSpellIngredient = ingredients[0];
		}
		
		public override bool IsIngredient							{ get { return true; } }
		public override bool IsSpeed								{ get { return false;} }

		public ISpellIngredient Ingredient							{ get { return mSpellIngredient; } }
		public string Parameters									{ get { return mParameters; } }
	}

	/// <summary>
	/// The fallback kind made by reloadContent when "isNewIngredient" is false and no "speedAdd"
	/// key exists; it reads the skillUp0, skillUp0TID and skillUp0Suffix keys.
	/// </summary>
	public class TSpellNodeSkillUp : ISpellNode
	{
		private ISpellIngredientSkillUp mSkillUp;
		
		private TSpellNodeSkillUp() {}
		public TSpellNodeSkillUp(string _sku, DefinitionNode _ingredientConfiguration, string _position, string _tid, string _magicHouseSku)
		{
			mSku = _sku;
			mApplied = false;
			mPosition = _position;
			mTID = _tid;
			mMagicHouseSku = _magicHouseSku;

			List<ISpellIngredientSkillUp>	skillUps = new List<ISpellIngredientSkillUp>();
			ISpellIngredientSkillUp.addSpellSkillUp(ref skillUps, 
													_ingredientConfiguration.Get("skillUp0"), 
													_ingredientConfiguration.Get("skillUp0TID"),
													_ingredientConfiguration.Get("skillUp0Suffix"));
			
			// As with ingredients, the skill-up is kept only when exactly one was produced;
			// otherwise SkillUp stays null.
			if (skillUps.Count == 1)
				mSkillUp = skillUps[0];
		}

		public override bool IsIngredient							{ get { return false; } }
		public override bool IsSpeed								{ get { return false;} }

		public ISpellIngredientSkillUp SkillUp						{ get { return mSkillUp; } }
	}


	/// <summary>
	/// Made from a "speedAdd" definition; while applied and of the current house, Value is added to
	/// the avatar's Speed.
	/// </summary>
	public class TSpellNodeSpeed : ISpellNode
	{
		private float mValue;

		private TSpellNodeSpeed() {}
		public TSpellNodeSpeed(string _sku, float _value, string _position, string _tid, string _magicHouseSku )
		{
			mSku = _sku;
			mApplied = false;
			mPosition = _position;
			mTID = _tid;
			mMagicHouseSku = _magicHouseSku;
	
			mValue = _value;
		}
		
		public override bool IsIngredient							{ get { return false; } }
		public override bool IsSpeed								{ get { return true;} }

		public float Value											{ get { return mValue; } }
	}	

	/// <summary>
	/// Display data for one tree cell of one house, from the main-nodes category. It holds no Apply
	/// state: it is tied to the ISpellNodes at the same cell only by matching Position and
	/// MagicHouseSku.
	/// </summary>
	public class TSpellMainNode
	{
		private string mSku = string.Empty;
		private string mPosition  = string.Empty;
		private string mImage = string.Empty;
		private string mMagicHouseSku = string.Empty;
		private string mTID = string.Empty;
		private string mTIDDesc = string.Empty;
		private string mTIDBattle = string.Empty;

		private TSpellMainNode() {}
		public TSpellMainNode(string _sku, string _position, string _image, string _magicHouseSku, string _tid, string _tidDesc, string _tidBattle)
		{
			mSku = _sku;
			mPosition = _position;
			mImage = _image;
			mMagicHouseSku = _magicHouseSku;
			mTID = _tid;
			mTIDDesc = _tidDesc;
			mTIDBattle = _tidBattle;
		}

		public string Sku											{ get { return mSku; } }
		public string Position										{ get { return mPosition; } }
		public string Image											{ get { return mImage; } }
		public string MagicHouseSku									{ get { return mMagicHouseSku; } }
		public string TID											{ get { return mTID; } }
		public string TIDDesc										{ get { return mTIDDesc; } }
		public string TIDBattle										{ get { return mTIDBattle; } }
		/// <summary>
		/// Loads through Resources on every read; nothing here stores the sprite.
		/// </summary>
		public Sprite LoadedSprite									{ get { return Resources.Load<Sprite>("UI/Assets/Avatar and Magic Houses/Spell Upgrade/Upgrade Icons/Anima/" + mImage); } }
	}

	public enum eGenre
	{
		E_MALE,
		E_FEMALE,
	}

	/// <summary>
	/// Saved appearance and progress of an avatar. loadAvatarData fills one from JSON for
	/// mAvatarData, while mAvatarTempData is a separate instance edited through the Temp
	/// properties.
	/// </summary>
	public class TAvatarData
	{
		private eGenre mGenre;
		private int mLevel;
		private float mXP;
		private string mHead;
		private string mOverhead;
		private string mHouseSku;
		/// <summary>
		/// The constructor sets skin, hair and eye colours again to these same values; the
		/// secondary colour takes its value only from this initializer.
		/// </summary>
		private Color mSkinColor = new Color(0.933f, 0.784f, 0.694f, 1.0f);
		private Color mHairColor = new Color(0.525f, 0.224f, 0.153f, 1.0f);
		private Color mEyesColor = new Color(0.0f, 0.4f, 0.655f, 1.0f);
		private Color mSecondaryColor = new Color(0.0f, 0.4f, 0.655f, 1.0f);
		/// <summary>
		/// loadAvatarData never reads a name, so a loaded avatar keeps this placeholder until Name
		/// is set.
		/// </summary>
		private string mName = "AVATAR'S NAME";

		public TAvatarData()
		{
			// Level starts at 1 so that the Level - 1 lookups into the level table land on the
			// first row.
			mLevel = 1;
			mHouseSku = string.Empty;
			mGenre = eGenre.E_MALE;
			mHead = "1";
			mOverhead = "1";
			mSkinColor = new Color(0.933f, 0.784f, 0.694f, 1.0f); 
			mHairColor = new Color(0.525f, 0.224f, 0.153f, 1.0f);
			mEyesColor = new Color(0.0f, 0.4f, 0.655f, 1.0f);
		}

		public eGenre Genre													{ get { return mGenre;} set { mGenre = value; } }
		public string HouseSku												{ get { return mHouseSku;} set { mHouseSku = value; } }
		public string Head													{ get { return mHead; } set { mHead = value; } }
		public string Overhead												{ get { return mOverhead; } set { mOverhead = value; } }
		public int Level													{ get { return mLevel; } set { mLevel = value; } }
		public Color SkinColor												{ get { return mSkinColor; } set { mSkinColor = value; } }
		public Color HairColor												{ get { return mHairColor; } set { mHairColor = value; } }
		public Color EyesColor												{ get { return mEyesColor; } set { mEyesColor = value; } }
		public Color SecondaryColor											{ get { return mSecondaryColor; } set { mSecondaryColor = value; } }
		public string Name													{ get { return mName; } set { mName = value; } }
		public float XP														{ get { return mXP; } set { mXP = value; } }
	}

	/// <summary>
	/// Created by Instance on first use and kept for the rest of the run.
	/// </summary>
	private static AvatarManager		sInstance;	

	// data loaded from definitions
	private List<TAvatarProgressionNode>		mAvatarProgression;
	/// <summary>
	/// Base spells in definition order; getSpell and getBasicSpell take the first whose house
	/// matches.
	/// </summary>
	private List<TAvatarBaseSpell>				mBasicSpells;
	/// <summary>
	/// All upgrade nodes of every house, in definition order. That order is what "first" and "last"
	/// mean in getFirst, getNode and removeLastNode.
	/// </summary>
	private List<ISpellNode>					mNodes;
	private List<TSpellMainNode>				mMainNodes;
	/// <summary>
	/// Together with the two fields below, taken from the first price definition that has all three
	/// keys; they stay 0 when none does.
	/// </summary>
	private int									mHCPerHouseChange;
	private int									mSCPerNodeRemove;
	private int									mSpellPointPerNode;
	/// <summary>
	/// Taken from the first skill-button definition that has "level"; stays 0 when none does.
	/// </summary>
	private int									mSkillLevelUnlocked;

	// real data
	private TAvatarData mAvatarData;
	/// <summary>
	/// Created up front so the Temp setters work before any avatar is loaded; no code here copies
	/// it to or from mAvatarData.
	/// </summary>
	private TAvatarData mAvatarTempData = new TAvatarData();

	/// <summary>
	/// Private so that Instance is the only way in; the definitions are loaded at once, before any
	/// avatar data exists.
	/// </summary>
	private AvatarManager()
	{
		reloadContent();
	}

	public int MaxLevel
	{
		// Number of level rows that passed the key check in reloadContent; the 50 is used only
		// while the list does not exist.
		get { return mAvatarProgression != null ? mAvatarProgression.Count : 50; }
	}

	public float XP
	{
		get { return mAvatarData != null ? mAvatarData.XP : 0; }
	}

	public int HCPerHouseChange
	{
		get { return mHCPerHouseChange; }
	}

	public int SCPerNodeRemove
	{
		get { return mSCPerNodeRemove; }
	}

	public int SpellPointPerNode
	{
		get { return mSpellPointPerNode; }
	}

	/// <summary>
	/// Highest second number over every node's position, whatever its house; positions that do not
	/// split into exactly two parts are skipped. Nodes at "3,4" and "2,7" give 7, and no nodes give
	/// 0, so the row loops elsewhere then run no times. int.Parse throws on a part that is not a
	/// number.
	/// </summary>
	public int MaxRow
	{
		get
		{
			int row = 0;
			if (mNodes != null)
			{
				foreach (ISpellNode node in mNodes)
				{
					string[] positions = node.Position.Split(new char[]{','});
					if (positions.Length == 2 && row < int.Parse(positions[1]))
						row = int.Parse(positions[1]);
				}
			}
			return(row);
		}
	}

	/// <summary>
	/// Same scan as MaxRow, over the first number of each position.
	/// </summary>
	public int MaxCol
	{
		get
		{
			int col = 0;
			if (mNodes != null)
			{
				foreach (ISpellNode node in mNodes)
				{
					string[] positions = node.Position.Split(new char[]{','});
					if (positions.Length == 2 && col < int.Parse(positions[0]))
						col = int.Parse(positions[0]);
				}
			}
			return(col);
		}
	}

	/// <summary>
	/// The configured spell of the current house, or null before an avatar is loaded.
	/// </summary>
	public AvatarSpell Spell
	{
		get { return mAvatarData != null ? getSpell(mAvatarData.HouseSku) : null; }
	}

	/// <summary>
	/// Returns a freshly configured copy of the first base spell whose house equals _magicHouseSku,
	/// or null when none does. An empty sku selects the base spell defined without a "magicHouse"
	/// key.
	/// </summary>
	public AvatarSpell getSpell(string _magicHouseSku)
	{
		// Find the spell defined by the magic house param
		TAvatarBaseSpell spell = null;
		if (mBasicSpells != null)
		{

			if (_magicHouseSku == string.Empty)
			{
				foreach(TAvatarBaseSpell avatarSpell in mBasicSpells)
				{
					if (avatarSpell.MagicHouseSku == string.Empty)
					{
						spell = avatarSpell;
						break;
					}
				}
			}
			else
			{
				foreach(TAvatarBaseSpell avatarSpell in mBasicSpells)
				{
					if (avatarSpell.MagicHouseSku == _magicHouseSku)
					{
						spell = avatarSpell;
						break;
					}
				}
			}
		}

		if (spell != null)
			return spell.ConfiguredSpell;

		return null;
	}

	/// <summary>
	/// Same lookup as getSpell, but returns the stored template itself, without applying any
	/// upgrade node.
	/// </summary>
	public TAvatarBaseSpell getBasicSpell(string _magicHouseSku)
	{
		TAvatarBaseSpell spell = null;
		if (mBasicSpells != null)
		{
			if (_magicHouseSku == string.Empty)
			{
				foreach(TAvatarBaseSpell avatarSpell in mBasicSpells)
				{
					if (avatarSpell.MagicHouseSku == string.Empty)
					{
						spell = avatarSpell;
						break;
					}
				}
			}
			else
			{
				foreach(TAvatarBaseSpell avatarSpell in mBasicSpells)
				{
					if (avatarSpell.MagicHouseSku == _magicHouseSku)
					{
						spell = avatarSpell;
						break;
					}
				}
			}
		}

		return spell;
	}

	/// <summary>
	/// The level row's attack grows by a tenth for each level above 1: attack 10 at level 3 gives
	/// 10 × 1.2 = 12. The row is read by index, so Level must lie within 1..MaxLevel.
	/// </summary>
	public float MinAttack
	{
		get
		{
			if (mAvatarData != null && mAvatarProgression != null && mAvatarProgression[mAvatarData.Level - 1] != null)
			{
				return mAvatarProgression[mAvatarData.Level - 1].Attack * (1.0f + (mAvatarData.Level - 1.0f) * 0.1f);	// HARDCODED!!!!
			}
			return 0;
		}
	}

	/// <summary>
	/// Sums speedAdd over the applied speed nodes of the current house and adds it to the base: two
	/// applied nodes of 0.006 give 0.024 + 0.012 = 0.036. With no avatar, HouseSku is empty and
	/// only nodes without a house would count.
	/// </summary>
	public float Speed
	{
		get
		{
			float	speed = 0.0f;
			if (mNodes != null)
			{
				if (mNodes != null)	// GTAP-824 Avoid a null pointer exception.
				{
					foreach (ISpellNode node in mNodes)
					{
						if (node.MagicHouseSku == HouseSku && node.Apply && node.IsSpeed)
							speed += ((TSpellNodeSpeed)node).Value;
					}
				}
			}
			// Base speed plus bonus
			return 0.024f + speed;
		}
	}

	/// <summary>
	/// Reads the current level's row; Level must lie within the table, and without an avatar the
	/// value is 0. EndTurnTime and MaxRefillEnergy below follow the same rule.
	/// </summary>
	public float InitialTurnTime
	{
		get
		{
			if (mAvatarData != null && mAvatarProgression != null && mAvatarProgression[mAvatarData.Level - 1] != null)
			{
				return mAvatarProgression[mAvatarData.Level - 1].InitialTurnTime;
			}
			return 0.0f;
		}
	}

	public float EndTurnTime
	{
		get
		{
			if (mAvatarData != null && mAvatarProgression != null && mAvatarProgression[mAvatarData.Level - 1] != null)
			{
				return mAvatarProgression[mAvatarData.Level - 1].EndTurnTime;
			}
			return 0.0f;
		}
	}

	public float MaxRefillEnergy
	{
		get
		{
			if (mAvatarData != null && mAvatarProgression != null && mAvatarProgression[mAvatarData.Level - 1] != null)
			{
				return mAvatarProgression[mAvatarData.Level - 1].MaxEnergy;
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// Maps the current genre to "girl" or "boy", the same strings genreEnumToStr gives; "girl" is
	/// returned when no avatar is loaded.
	/// </summary>
	public string GenreStr
	{
		get
		{
			if (mAvatarData != null)
			{
				switch(mAvatarData.Genre)
				{
					case eGenre.E_FEMALE: return "girl";
					case eGenre.E_MALE: return "boy";
				}
			}
			return "girl";	// Default
		}
	}

	/// <summary>
	/// XP is stored as a running total. This subtracts the current level's threshold so the value
	/// counts from the start of the level: level 3 with threshold 100 and XP 130 gives 30. At level
	/// 1, or when the level has no row, the raw total is returned.
	/// </summary>
	public float XPRelative
	{
		get 
		{
			if (mAvatarData != null)
			{
				TAvatarProgressionNode node = Instance.getLevel(mAvatarData.Level);
				if (node != null)
				{
					if (mAvatarData.Level == 1)
					{
						return mAvatarData.XP;
					}
					else
					{
						return mAvatarData.XP - node.XPNeeded;
					}
				}
				return mAvatarData.XP;
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// Threshold of the next level while below MaxLevel; at the top level the current level's
	/// threshold, so it equals the XP that incXP clamps to. 0 without an avatar or a matching row.
	/// </summary>
	public float MaxXP
	{
		get 
		{
			if (mAvatarData != null)
			{
				if (mAvatarData.Level < MaxLevel)
				{
					TAvatarProgressionNode node = Instance.getLevel(mAvatarData.Level + 1);
					if (node != null)
					{
						return node.XPNeeded;
					}
				}
				else
				{
					TAvatarProgressionNode node = Instance.getLevel(mAvatarData.Level);
					if (node != null)
					{
						return node.XPNeeded;
					}
				}
			}
			return 0.0f;
		}
	}

	/// <summary>
	/// Width of the current level's band: thresholds 100 for level 3 and 180 for level 4 give 80.
	/// Level 1 counts from zero, so it returns the next threshold whole; at the top level there is
	/// no next row and the result is 0.
	/// </summary>
	public float MaxXPRelative
	{
		get 
		{
			if (mAvatarData != null)
			{
				TAvatarProgressionNode node = Instance.getLevel(mAvatarData.Level);
				TAvatarProgressionNode nodeN = Instance.getLevel(mAvatarData.Level + 1);
				if (node != null && nodeN != null && mAvatarData.Level < MaxLevel)
				{
					if (mAvatarData.Level == 1)
					{
						return nodeN.XPNeeded;
					}
					else
					{
						return nodeN.XPNeeded - node.XPNeeded;
					}
				}
			}
			return 0.0f;
		}
	}

	public string Rewards
	{
		// Unlike the stat getters, this one checks the level range and returns an empty string
		// outside it.
		get { return mAvatarData != null && mAvatarProgression != null && mAvatarData.Level >= 1 && mAvatarData.Level <= mAvatarProgression.Count ? mAvatarProgression[mAvatarData.Level - 1].Rewards : string.Empty; }
	}

	/// <summary>
	/// This and the following appearance properties forward to mAvatarData. Until loadAvatar has
	/// run they return fixed defaults and setters are silently ignored.
	/// </summary>
	public string HouseSku
	{
		get { return mAvatarData != null ? mAvatarData.HouseSku : string.Empty; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.HouseSku = value;
			}
		}
	}

	public string Head
	{
		get { return mAvatarData != null ? mAvatarData.Head : "1"; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.Head = value;
			}
		}
	}

	public string Overhead
	{
		get { return mAvatarData != null ? mAvatarData.Overhead : "1"; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.Overhead = value;
			}
		}
	}

	public Color EyesColor
	{
		get { return mAvatarData != null ? mAvatarData.EyesColor : Color.white; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.EyesColor = value;
			}
		}
	}

	public Color HairColor
	{
		get { return mAvatarData != null ? mAvatarData.HairColor : Color.white; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.HairColor = value;
			}
		}
	}

	public Color SkinColor
	{
		get { return mAvatarData != null ? mAvatarData.SkinColor : Color.white; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.SkinColor = value;
			}
		}
	}

	public Color SecondaryColor
	{
		get { return mAvatarData != null ? mAvatarData.SecondaryColor : Color.white; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.SecondaryColor = value;
			}
		}
	}

	public int Level
	{
		// Reports level 1 without an avatar, which is also what SkillLevelUnlocked compares
		// against then.
		get { return mAvatarData != null ? mAvatarData.Level : 1; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.Level = value;
			}
		}
	}

	/// <summary>
	/// Levels are 1-based: level 1 is row 0. Values outside 1..MaxLevel give null instead of
	/// throwing.
	/// </summary>
	public TAvatarProgressionNode getLevel(int _level)		{ return mAvatarProgression != null && _level >= 1 && _level <= mAvatarProgression.Count ? mAvatarProgression[_level - 1] : null; }

	public eGenre Genre
	{
		// The fallback here is female, while a new TAvatarData starts as male.
		get { return mAvatarData != null ? mAvatarData.Genre : eGenre.E_FEMALE; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.Genre = value;
			}
		}
	}

	public string Name
	{
		get { return mAvatarData != null ? mAvatarData.Name : string.Empty; }
		set
		{
			if (mAvatarData != null)
			{
				mAvatarData.Name = value;
			}
		}
	}

	public TAvatarData AvatarData
	{
		get { return mAvatarData; }
	}

	public bool SkillLevelUnlocked
	{
		// mSkillLevelUnlocked stays 0 when no definition gives a level, which makes this true at
		// every level.
		get { return Level >= mSkillLevelUnlocked; }
	}

	public int SkillLevelToUnlock
	{
		get { return mSkillLevelUnlocked; }
	}

	//! Temp data
	public string TempHead
	{
		// The Temp properties edit mAvatarTempData and never touch mAvatarData.
		get { return mAvatarTempData != null ? mAvatarTempData.Head : "1"; }
		set
		{
			if (mAvatarTempData != null)
			{
				mAvatarTempData.Head = value;
			}
		}
	}

	public string TempOverhead
	{
		get { return mAvatarTempData != null ? mAvatarTempData.Overhead : "1"; }
		set
		{
			if (mAvatarTempData != null)
			{
				mAvatarTempData.Overhead = value;
			}
		}
	}

	public Color TempEyesColor
	{
		get { return mAvatarTempData != null ? mAvatarTempData.EyesColor : Color.white; }
		set
		{
			if (mAvatarTempData != null)
			{
				mAvatarTempData.EyesColor = value;
			}
		}
	}

	public Color TempHairColor
	{
		get { return mAvatarTempData != null ? mAvatarTempData.HairColor : Color.white; }
		set
		{
			if (mAvatarTempData != null)
			{
				mAvatarTempData.HairColor = value;
			}
		}
	}

	public Color TempSkinColor
	{
		get { return mAvatarTempData != null ? mAvatarTempData.SkinColor : Color.white; }
		set
		{
			if (mAvatarTempData != null)
			{
				mAvatarTempData.SkinColor = value;
			}
		}
	}

	public Color TempSecondaryColor
	{
		get { return mAvatarTempData != null ? mAvatarTempData.SecondaryColor : Color.white; }
		set
		{
			if (mAvatarTempData != null)
			{
				mAvatarTempData.SecondaryColor = value;
			}
		}
	}

	public eGenre TempGenre
	{
		get { return mAvatarTempData != null ? mAvatarTempData.Genre : eGenre.E_FEMALE; }
		set
		{
			if (mAvatarTempData != null)
			{
				mAvatarTempData.Genre = value;
			}
		}
	}

	/// <summary>
	/// Builds the manager on first access, which also loads all definitions, and registers it with
	/// SingletonManager only at that moment.
	/// </summary>
	public static AvatarManager Instance {
		get {
			if (sInstance == null)
			{
				sInstance = new AvatarManager();
				SingletonManager.Instance.addSingleton(sInstance);
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Rebuilds every definition list from DefinitionsManager. Replacing mNodes drops all Apply
	/// flags, so applied nodes must be applied again afterwards, as loadAvatar does. Entries
	/// lacking a required key are skipped without notice, and list order follows the order the
	/// dictionaries enumerate in.
	/// </summary>
	public override void reloadContent()
	{
		mAvatarProgression = new List<TAvatarProgressionNode>();
		Dictionary<string, DefinitionNode> avatarProgression = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_AVATAR_PROGRESSION);
		foreach (KeyValuePair<string, DefinitionNode> entry in avatarProgression)
		{
			// These nine keys are required for a level row; "rewards" is optional and defaults to
			// an empty string.
			if (entry.Value.Has("level") && entry.Value.Has("attack") &&
			    entry.Value.Has("initialTurnTime") && entry.Value.Has("endTurnTime") && entry.Value.Has("energy") &&
				entry.Value.Has("xpNeeded") && entry.Value.Has("TID") &&
				entry.Value.Has("visual") && entry.Value.Has("buildings"))
			{
				string rewards = string.Empty;
				if (entry.Value.Has("rewards"))
					rewards = entry.Value.Get("rewards");

				mAvatarProgression.Add(new TAvatarProgressionNode(entry.Value.GetAsInt("level", 0), 
				                                                  entry.Value.GetAsFloat("attack", 1.0f), 
				                                                  entry.Value.GetAsFloat("initialTurnTime", 1.0f), 
				                                                  entry.Value.GetAsFloat("endTurnTime", 1.0f), 
				                                                  entry.Value.GetAsInt("energy", 0),
				                                                  entry.Value.GetAsFloat("xpNeeded", 1.0f), 
				                                                  entry.Value.Get("TID"), 
				                                                  entry.Value.Get("buildings"),
				                                                  rewards,
				                                                  entry.Value.GetAsInt("visual", 0)));
			}
		}

		mBasicSpells = new List<TAvatarBaseSpell>();
		Dictionary<string, DefinitionNode> baseSpells = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_AVATAR_PROGRESSION_SPELLS);
		if (baseSpells != null)
		{
			foreach (KeyValuePair<string, DefinitionNode> entry in baseSpells)
			{
				// Only "image" and "TID" are required; a missing "magicHouse" leaves the house
				// empty, which is the spell getSpell("") picks.
				if (entry.Value.Has("image") && entry.Value.Has("TID"))
				{	
					string magicHouse = string.Empty;
					if (entry.Value.Has("magicHouse"))
						magicHouse = entry.Value.Get("magicHouse");

					string parameters = string.Empty;
					if (entry.Value.Has("parameters"))
						parameters = entry.Value.Get("parameters");
		
					mBasicSpells.Add(new TAvatarBaseSpell(entry.Value.Get("image"), entry.Value, parameters, entry.Value.Get("TID"), magicHouse));
				}
			}
		}

		mNodes = new List<ISpellNode>();
		Dictionary<string, DefinitionNode> avatarSpellNodes = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_AVATAR_PROGRESSION_NODES);
		if (avatarSpellNodes != null)
		{
			foreach(KeyValuePair<string, DefinitionNode> entry in avatarSpellNodes)
			{
				// Sorts each node by kind: "isNewIngredient" true makes an ingredient, otherwise a
				// "speedAdd" key makes a speed node, and anything else becomes a skill-up. The
				// dictionary key is used as the node's sku.
				if (entry.Value.Has("isNewIngredient") && entry.Value.Has("position") && entry.Value.Has("TID") && entry.Value.Has("magicHouse"))
				{
					if (entry.Value.GetAsBool("isNewIngredient", false))
					{
						mNodes.Add(new TSpellNodeIngredient(entry.Key, entry.Value, 
						                                    entry.Value.Get("position"), 
						                                    entry.Value.Get("TID"), 
						                                    entry.Value.Get("magicHouse")));
					}
					else if (entry.Value.Has("speedAdd"))
					{
						mNodes.Add(new TSpellNodeSpeed(entry.Key, 
						                                    entry.Value.GetAsFloat("speedAdd", 1.0f), 
						                                    entry.Value.Get("position"), 
						                                    entry.Value.Get("TID"), 
						                                    entry.Value.Get("magicHouse")));
					}
					else
					{
						mNodes.Add(new TSpellNodeSkillUp(entry.Key, entry.Value, // Passed by value like entry.Value.Get("skillUp0") or entry.Value.Get("skillUp0Suffix")
						                                    entry.Value.Get("position"), 
						                                    entry.Value.Get("TID"), 
						                                    entry.Value.Get("magicHouse")));

					}
				}
			}
		}

		Dictionary<string, DefinitionNode> avatarProgressionPrice = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_AVATAR_PROGRESSION_PRICES);
		if (avatarProgressionPrice != null)
		{
			foreach (KeyValuePair<string, DefinitionNode> entry in avatarProgressionPrice)
			{
				// Only the first entry that has all three price keys is used; later entries are
				// ignored.
				if (entry.Value.Has("hcChangeHouse") && entry.Value.Has("scRemoveNode") && entry.Value.Has("spellPointPerNode"))
				{				
					mHCPerHouseChange = entry.Value.GetAsInt("hcChangeHouse", 0);
					mSCPerNodeRemove = entry.Value.GetAsInt("scRemoveNode", 0);
					mSpellPointPerNode = entry.Value.GetAsInt("spellPointPerNode", 0);
					break;
				}
			}
		}

		mMainNodes = new List<TSpellMainNode>();
		Dictionary<string, DefinitionNode> mainSpellNodes = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_AVATAR_PROGRESSION_MAIN_NODES);
		if (mainSpellNodes != null)
		{
			foreach (KeyValuePair<string, DefinitionNode> entry in mainSpellNodes)
			{
				// "image" and "TIDDescBattle" are optional and default to empty strings; the four
				// checked keys are required.
				if (entry.Value.Has("position") && entry.Value.Has("magicHouse") && entry.Value.Has("TID") && entry.Value.Has("TIDDesc"))
				{
					string image = string.Empty;
					if (entry.Value.Has("image"))
					{
						image = entry.Value.Get("image");
					}
				
					string tidBattle = string.Empty;
					if (entry.Value.Has("TIDDescBattle"))
					{
						tidBattle = entry.Value.Get("TIDDescBattle");
					}
					mMainNodes.Add(new TSpellMainNode(entry.Key, 
					                                    entry.Value.Get("position"), 
						                                image, 
						                                entry.Value.Get("magicHouse"), 
						                                entry.Value.Get("TID"),
						                                entry.Value.Get("TIDDesc"),
						                                tidBattle));
				}
			}
		}

		Dictionary<string, DefinitionNode> skillButtonUnlock = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_AVATAR_SKILL_BUTTON_UNLOCK);
		if (skillButtonUnlock != null)
		{
			foreach (KeyValuePair<string, DefinitionNode> entry in skillButtonUnlock)
			{
			    // Only the first entry carrying "level" is read.
			    if (entry.Value.Has("level"))
			    {
				mSkillLevelUnlocked = entry.Value.GetAsInt("level", 0);
				break;
			    }
			}
		}
	}	

	/// <summary>
	/// Sets Apply on every node at this position and house that is not applied yet, not on just one
	/// of them.
	/// </summary>
	public void applyNext(string _position, string _magicHouse)
	{
		if (mNodes != null)
		{
			foreach(ISpellNode spell in mNodes)
			{
				if (spell.MagicHouseSku == _magicHouse && spell.Position == _position && !spell.Apply)
				{
					spell.Apply = true;
				}
			}
		}
	}

	/// <summary>
	/// Matches by sku, which is a dictionary key and so names at most one node; unknown skus change
	/// nothing.
	/// </summary>
	public void apply(string _sku, bool _value)
	{
		if (mNodes != null)
		{
			foreach (ISpellNode node in mNodes)
			{
				if (node.Sku == _sku)
				{
					node.Apply = _value;
				}
			}
		}
	}

	/// <summary>
	/// Clears the flag on every node of every house, the same as removeNodes.
	/// </summary>
	public void unApplyAll()
	{
		if (mNodes != null)
		{
			foreach(ISpellNode node in mNodes)
				node.Apply = false;
		}
	}

	/// <summary>
	/// _column is compared with the second number of the position, the same part MaxRow reads. Only
	/// applied nodes of the given house whose position splits into exactly two parts are returned.
	/// </summary>
	public List<ISpellNode> getAppliedByColumnAndMagicHouse(int _column, string _magicHouse)
	{
		List<ISpellNode> nodes = new List<ISpellNode>();
		if (mNodes != null)
		{
			foreach(ISpellNode node in mNodes)
			{
				if (node.MagicHouseSku == _magicHouse && node.Apply)
				{
					string[] pos = node.Position.Split(new char[]{','});
					if (pos.Length == 2 && pos[1] == _column.ToString())
					{
						nodes.Add(node);
					}
				}
			}
		}
		return nodes;
	}

	/// <summary>
	/// Collects the groups for the values 1 through 6, in that order. A node whose second position
	/// number lies outside that range is never returned, so ConfiguredSpell never sees it.
	/// </summary>
	public List<ISpellNode> getAppliedByMagicHouse(string _magicHouse)
	{
		List<ISpellNode> nodes = new List<ISpellNode>();
		for (int i = 1; i <= 6; ++i)
		{
			List<ISpellNode> tmp = getAppliedByColumnAndMagicHouse(i, _magicHouse);
			foreach(ISpellNode node in tmp)
			{
				nodes.Add (node);
			}
		}
		return nodes;
	}

	/// <summary>
	/// Clears every flag and then applies each sku in the array. A JSON string's ToString keeps its
	/// quotes, which are stripped before the lookup. A null argument leaves the current flags
	/// unchanged.
	/// </summary>
	public void loadPersistence(JSONNode _obtained)
	{
		if (_obtained != null)
		{
			// Remove current data
			unApplyAll();

			// Load new data
			JSONArray obtained = _obtained.AsArray;
			for (int i = 0; i < obtained.Count; ++i)
			{
				apply(obtained[i].ToString().Replace("\"", string.Empty), true);
			}
		}
	}

	//! Setters / modifiers
	public void incXP(float _xp, System.Action _callbackWhenLevelUp)
	{
		if (mAvatarData != null && mAvatarData.Level < MaxLevel)
		{
			TAvatarProgressionNode node = Instance.getLevel(mAvatarData.Level + 1);
			if (node != null)
			{
				mAvatarData.XP += _xp;
				if (mAvatarData.XP > node.XPNeeded)
				{
					++mAvatarData.Level;
					MissionsManager.Instance.setAvatarLevel(mAvatarData.Level);
					if (_callbackWhenLevelUp != null)
					{
						ManagerGameFlow.getThis().addActionAvatarLevelUp();
						_callbackWhenLevelUp();

						TrackingStatesManager.TrackAvatarLevelUp();
					}
					// On reaching the top level XP is clamped to that level's threshold, matching
					// what MaxXP returns there.
					if (mAvatarData.Level == MaxLevel)
						mAvatarData.XP = node.XPNeeded;
				}
			}
		}
		// else we're on max level and nothing happens
	}

	/// <summary>
	/// Sets the total directly; Level is not recalculated.
	/// </summary>
	public void setXP(float _xp)
	{
		if (mAvatarData != null)
		{
			mAvatarData.XP = _xp;
		}
	}

	/// <summary>
	/// Any string other than "girl" or "boy" also maps to female.
	/// </summary>
	public static eGenre genreStrToEnum(string _genre)
	{
		if (_genre == "girl")
			return eGenre.E_FEMALE;
		else if (_genre == "boy")
			return eGenre.E_MALE;
		
		return eGenre.E_FEMALE;	// Default
	}

	/// <summary>
	/// Every value other than E_FEMALE maps to "boy".
	/// </summary>
	public static string genreEnumToStr(eGenre _genre)
	{
		if (_genre == eGenre.E_FEMALE)
			return "girl";
		return "boy";
	}

	/// <summary>
	/// Uses the level of the given data or, without it, the current avatar; the level must lie
	/// within the table. 1 is returned when neither path finds a row.
	/// </summary>
	public int getVisual(TAvatarData _avatarData = null)
	{
		if (_avatarData == null)
		{
			if (mAvatarData != null && mAvatarProgression != null && mAvatarProgression[mAvatarData.Level - 1] != null)
			{
				return mAvatarProgression[mAvatarData.Level - 1].Visual;
			}
		}
		else if (mAvatarProgression != null && mAvatarProgression[_avatarData.Level - 1] != null)
		{
			return mAvatarProgression[_avatarData.Level - 1].Visual;
		}
		return 1;
	}

	/// <summary>
	/// Builds a new TAvatarData and copies only the keys the JSON has. Colours are parsed from hex
	/// strings through UIUtils.hexStrtoColor. A "genre" other than "boy" means female, yet a
	/// missing key keeps the male default. Level and XP always come from the parameters, even when
	/// _avatar is null.
	/// </summary>
	public TAvatarData loadAvatarData(JSONNode _avatar, int _level, float _xp)
	{
		TAvatarData	avatarData = new TAvatarData();
		if (_avatar != null)
		{
			if (_avatar["hairColor"] != null)		avatarData.HairColor = UIUtils.hexStrtoColor((string)_avatar ["hairColor"]);
			if (_avatar["eyesColor"] != null)		avatarData.EyesColor = UIUtils.hexStrtoColor((string)_avatar["eyesColor"]);
			if (_avatar["skinColor"] != null)		avatarData.SkinColor = UIUtils.hexStrtoColor((string)_avatar["skinColor"]);
			if (_avatar["secondaryColor"] != null) 	avatarData.SecondaryColor = UIUtils.hexStrtoColor((string)_avatar["secondaryColor"]);
			if (_avatar["genre"] != null)
			{
				string gender = (string)_avatar["genre"];
				gender = gender.Replace("\"", string.Empty);
				if (gender == "boy")
				{
					avatarData.Genre = eGenre.E_MALE;
				}
				else
				{
					avatarData.Genre = eGenre.E_FEMALE;
				}
			}
			if (_avatar["head"] != null)			avatarData.Head = (string)_avatar["head"];
			if (_avatar["overHead"] != null)		avatarData.Overhead = (string)_avatar["overHead"];
			// A missing "magicHouse" explicitly leaves the avatar with no house, which disables
			// the house-only UI paths.
			if (_avatar["magicHouse"] != null)		avatarData.HouseSku = _avatar["magicHouse"].ToString().Replace("\"", string.Empty);
			else 									avatarData.HouseSku = string.Empty;
		}
		avatarData.Level = _level;
		avatarData.XP = _xp;
		return avatarData;
	}

	/// <summary>
	/// Does nothing for a null node. Otherwise it replaces mAvatarData, clears the flags of every
	/// house and applies each sku listed in "progressionNodes", with quotes stripped as in
	/// loadPersistence.
	/// </summary>
	public void loadAvatar(JSONNode _avatar, int _level, float _xp)
	{
		if (_avatar != null)
		{
			mAvatarData = loadAvatarData(_avatar, _level, _xp);

			// Odd enough, but we remove all progression and apply them back from the definitions
			// because some progression might be incorrect
			Instance.removeNodes();
			if (_avatar["progressionNodes"] != null)
			{
				JSONArray nodes = _avatar["progressionNodes"].AsArray;
				for (int i = 0; i < nodes.Count; ++i)
				{
					Instance.addNode(nodes[i].ToString().Replace("\"", string.Empty));
				}
			}
		}
	}

	// Buildings
	public bool isBuildingObtained(CityBuildingManager.eBuildingType _buildingType)
	{
		// Get the current level
		if (mAvatarData != null)
		{
			int level = mAvatarData.Level - 1;
			if (mAvatarProgression != null && level < mAvatarProgression.Count)
			{				
				List<string> buildings = mAvatarProgression[level].Buildings.Split(new char[]{','}).ToList();
				if (buildings.Contains(_buildingType.ToString()))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the 1-based level of the first row that lists the building; when no row lists it,
	/// returns the row count minus one.
	/// </summary>
	public int unlockLevel(CityBuildingManager.eBuildingType _buildingType)
	{
		if (mAvatarProgression != null)
		{
			for (int i = 0; i < mAvatarProgression.Count; ++i)
			{
				List<string> buildings = mAvatarProgression[i].Buildings.Split(new char[]{','}).ToList();
				if (buildings.Contains(_buildingType.ToString()))
				{
					return i + 1;
				}
			}
		}
		return mAvatarProgression.Count - 1;
	}

	/// <summary>
	/// True only when no level row lists the building at all.
	/// </summary>
	public bool isBuildingCommingSoon(CityBuildingManager.eBuildingType _buildingType)
	{
		if (mAvatarProgression != null)
		{
			foreach (TAvatarProgressionNode node in mAvatarProgression)
			{				
				List<string> buildings = node.Buildings.Split(new char[]{','}).ToList();
				if (buildings.Contains(_buildingType.ToString()))
				{
					return false;
				}
			}
		}
		return true;
	}

	// Spells
	public bool isFirst(int _column)
	{
		return countObtained(_column) == 0;
	}

	/// <summary>
	/// Counts applied nodes of the current house at "_col,1" through "_col,MaxRow". Positions are
	/// matched as exact strings, so definitions must be written like "2,3" with no spaces. Returns
	/// 0 before an avatar is loaded.
	/// </summary>
	public int countObtained(int _col)
	{
		int count = 0;
		if (mNodes != null && mAvatarData != null)
		{
			for (int row = 1; row <= MaxRow; ++row)
			{
				string position = _col.ToString() + "," + row.ToString();
				foreach (ISpellNode node in mNodes)
				{
					if (node.Position == position && node.Apply && node.MagicHouseSku == mAvatarData.HouseSku)
					{
						++count;
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Exact position string, current house; 0 before an avatar is loaded.
	/// </summary>
	public int countObtained(string _position)
	{
		int count = 0;
		if (mNodes != null && mAvatarData != null)
		{
			foreach (ISpellNode node in mNodes)
			{
				if (node.Position == _position && node.Apply && node.MagicHouseSku == mAvatarData.HouseSku)
				{
					++count;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Same as the column count above, but for the given house, so it needs no loaded avatar.
	/// </summary>
	public int countObtained(int _col, string _magicHouseSku)
	{
		int count = 0;
		if (mNodes != null)
		{
			for (int row = 1; row <= MaxRow; ++row)
			{
				string position = _col.ToString() + "," + row.ToString();
				foreach (ISpellNode node in mNodes)
				{
					if (node.Position == position && node.Apply && node.MagicHouseSku == _magicHouseSku)
					{
						++count;
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Counts applied nodes of the current house in the single cell "_col,_row".
	/// </summary>
	public int countObtained(int _col, int _row)
	{
		int count = 0;
		if (mNodes != null && mAvatarData != null)
		{
			string position = _col.ToString() + "," + _row.ToString();
			foreach (ISpellNode node in mNodes)
			{
				if (node.Position == position && node.Apply && node.MagicHouseSku == mAvatarData.HouseSku)
				{
					++count;
				}
			}	
		}
		return count;
	}

	/// <summary>
	/// Single-cell count for the given house; setupSpell passes this as the number of charges to
	/// show.
	/// </summary>
	public int countObtained(int _col, int _row, string _magicHouseSku)
	{
		int count = 0;
		if (mNodes != null)
		{
			string position = _col.ToString() + "," + _row.ToString();
			foreach (ISpellNode node in mNodes)
			{
				if (node.Position == position && node.Apply && node.MagicHouseSku == _magicHouseSku)
				{
					++count;
				}
			}	
		}
		return count;
	}

	/// <summary>
	/// Returns true at the first row of the column whose cell has at least one node of the current
	/// house, all of them applied. One full row is enough: row 1 with 2 of 2 applied and row 2 with
	/// 1 of 3 applied gives true. Rows without nodes are skipped.
	/// </summary>
	public bool obtainedAll(int _col)
	{
		if (mNodes != null && mAvatarData != null)
		{
			for (int row = 1; row <= MaxRow; ++row)
			{
				string position = _col + "," + row;
				int inserted = 0;
				int total = 0;
				foreach (ISpellNode node in mNodes)
				{
					if (node.Position == position && node.MagicHouseSku == mAvatarData.HouseSku)
					{
						if (node.Apply)
							++inserted;
						++total;
					}
				}
				if (total == inserted && total > 0)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Same rule as above for the given house; setupSpell uses it to decide whether the next column
	/// may glow.
	/// </summary>
	public bool obtainedAll(int _col, string _magicHouseSku)
	{
		if (mNodes != null)
		{
			for (int row = 1; row <= MaxRow; ++row)
			{
				string position = _col + "," + row;
				int inserted = 0;
				int total = 0;
				foreach (ISpellNode node in mNodes)
				{
					if (node.Position == position && node.MagicHouseSku == _magicHouseSku)
					{
						if (node.Apply)
							++inserted;
						++total;
					}
				}
				if (total == inserted && total > 0)
					return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the cell has at least one node of the current house and every one of them is
	/// applied.
	/// </summary>
	public bool obtainedAll(int _col, int _row)
	{
		if (mNodes != null && mAvatarData != null)
		{
			string position = _col + "," + _row;
			int inserted = 0;
			int total = 0;
			foreach (ISpellNode node in mNodes)
			{
				if (node.Position == position && node.MagicHouseSku == mAvatarData.HouseSku)
				{
					if (node.Apply)
						++inserted;
					++total;
				}
			}
			if (total == inserted && total > 0)
				return true;
		}
		return false;
	}

	public bool obtainedAll(int _col, int _row, string _magicHouseSku)
	{
		if (mNodes != null)
		{
			string position = _col + "," + _row;
			int inserted = 0;
			int total = 0;
			foreach (ISpellNode node in mNodes)
			{
				if (node.Position == position && node.MagicHouseSku == _magicHouseSku)
				{
					if (node.Apply)
						++inserted;
					++total;
				}
			}
			if (total == inserted && total > 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// True when any applied node of the current house sits at "_col,_row". The check runs inside
	/// the row loop, so with MaxRow 0 the result is false.
	/// </summary>
	public bool obtained(int _col, int _row)
	{
		if (mNodes != null && mAvatarData != null)
		{
			for (int row = 1; row <= MaxRow; ++row)
			{
				string position = _col + "," + _row;
				foreach (ISpellNode node in mNodes)
				{
					if (node.Position == position && node.MagicHouseSku == mAvatarData.HouseSku && node.Apply)
						return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Joins with ';' the skus of the current house's main nodes in that column, ordered by row and
	/// then by list order; the result is empty when none match.
	/// </summary>
	public string getSkusForColumn(int _col)
	{
		string sku = string.Empty;
		if (mMainNodes != null && mAvatarData != null)
		{
			for (int row = 1; row <= MaxRow; ++row)
			{
				string position = _col + "," + row;
				foreach (TSpellMainNode node in mMainNodes)
				{
					if (node.Position == position && node.MagicHouseSku == mAvatarData.HouseSku)
					{
						if (sku.Length > 0)
							sku += ";";
						sku += node.Sku;
					}
				}
			}
		}
		return sku;
	}

	/// <summary>
	/// Same join for the given house, which needs no loaded avatar.
	/// </summary>
	public string getSkusForColumn(int _col, string _magicHouseSku)
	{
		string sku = string.Empty;
		if (mMainNodes != null)
		{
			for (int row = 1; row <= MaxRow; ++row)
			{
				string position = _col + "," + row;
				foreach (TSpellMainNode node in mMainNodes)
				{
					if (node.Position == position && node.MagicHouseSku == _magicHouseSku)
					{
						if (sku.Length > 0)
							sku += ";";
						sku += node.Sku;
					}
				}
			}
		}
		return sku;
	}

	/// <summary>
	/// Sku of the first main node of the current house at that cell, or an empty string.
	/// </summary>
	public string getSku(int _col, int _row)
	{
		if (mMainNodes != null && mAvatarData != null)
		{
			string position = _col + "," + _row;
			foreach (TSpellMainNode node in mMainNodes)
			{
				if (node.Position == position  && node.MagicHouseSku == mAvatarData.HouseSku)
					return node.Sku;
			}
		}
		return string.Empty;
	}

	public string getSku(int _col, int _row, string _magicHouseSku)
	{
		if (mMainNodes != null)
		{
			string position = _col + "," + _row;
			foreach (TSpellMainNode node in mMainNodes)
			{
				if (node.Position == position && node.MagicHouseSku == _magicHouseSku)
					return node.Sku;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Counts the current house's applied nodes, clears them and returns the count times
	/// mSpellPointPerNode: 4 applied nodes at 3 points each give 12. Nodes of other houses keep
	/// their flags.
	/// </summary>
	public int getUsedSpellPointsAndReset()
	{
		int spells = 0;
		if (mNodes != null && mAvatarData != null)
		{
			foreach (ISpellNode node in mNodes)
			{
				if (node.Apply && node.MagicHouseSku == mAvatarData.HouseSku)
				{
					if (node.Apply)
					{
						++spells;
						node.Apply = false;
					}
				}
			}
		}
		return spells * mSpellPointPerNode;
	}

	/// <summary>
	/// Searches every house; skus are dictionary keys, so at most one node matches.
	/// </summary>
	public TSpellMainNode getMainNode(string _sku)
	{
		if (mMainNodes != null)
		{
			foreach(TSpellMainNode node in mMainNodes)
			{
				if (node.Sku == _sku)
				{
					return node;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Main node of the current house at an exact position; the empty string from
	/// getHighestPosition finds nothing and returns null.
	/// </summary>
	public TSpellMainNode getMainNodeAtPosition(string _position)
	{
		if (mMainNodes != null && mAvatarData != null)
		{
			foreach (TSpellMainNode node in mMainNodes)
			{
				if (node.Position == _position && node.MagicHouseSku == mAvatarData.HouseSku)
				{
					return node;
				}
			}
		}
		return null;
	}

	public TSpellMainNode getMainNodeAtPosition(string _position, string _magicHouseSku)
	{
		if (mMainNodes != null)
		{
			foreach (TSpellMainNode node in mMainNodes)
			{
				if (node.Position == _position && node.MagicHouseSku == _magicHouseSku)
				{
					return node;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Walks rows 1 upward and returns the main node at the first cell whose first node, as getNode
	/// finds it, is applied. Other nodes at that cell are not consulted.
	/// </summary>
	public TSpellMainNode getMainNodeAtPosition(int _col, string _magicHouseSku)
	{
		if (mMainNodes != null && mNodes != null)
		{
			for (int row = 1; row <= MaxRow; ++row)
			{
				string position = _col + "," + row;
				ISpellNode node = getNode(position, _magicHouseSku);
				if (node != null && node.Apply)
				{
					foreach (TSpellMainNode mainNode in mMainNodes)
					{
						if (mainNode.Position == position && mainNode.MagicHouseSku == _magicHouseSku)
						{
							return mainNode;
						}
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// "First" is definition order in mNodes; applied or not does not matter here.
	/// </summary>
	public ISpellNode getFirst(string _position)
	{
		if (mNodes != null && mAvatarData != null)
		{
			foreach(ISpellNode node in mNodes)
			{
				if (node.Position == _position && node.MagicHouseSku == mAvatarData.HouseSku)
					return node;
			}
		}
		return null;
	}

	/// <summary>
	/// First node in list order at that cell of the current house that is still unapplied; null
	/// once the cell is full.
	/// </summary>
	public ISpellNode getFirstNotApplied(string _position)
	{
		if (mNodes != null && mAvatarData != null)
		{
			foreach(ISpellNode node in mNodes)
			{
				if (node.Position == _position && node.MagicHouseSku == mAvatarData.HouseSku && !node.Apply)
					return node;
			}
		}
		return null;
	}

	// Returns "" if not found!
	public string getHighestPosition()
	{
		// Columns outrank rows: the scan runs from MaxCol down and, inside each column, from
		// MaxRow down. Applied nodes at "2,5" and "3,1" give "3,1".
		if (mNodes != null)
		{
			for (int col = MaxCol; col >= 1; --col)
			{
				for (int row = MaxRow; row >= 1; --row)
				{
					if (countObtained(col, row) > 0)
					{
						return (col.ToString() + "," + row.ToString());
					}
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Same scan as above for the given house.
	/// </summary>
	public string getHighestPosition(string _magicHouseSku)
	{
		if (mNodes != null)
		{
			for (int col = MaxCol; col >= 1; --col)
			{
				for (int row = MaxRow; row >= 1; --row)
				{
					if (countObtained(col, row, _magicHouseSku) > 0)
					{
						return (col.ToString() + "," + row.ToString());
					}
				}
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Follows obtainedAll's rule, so one fully applied row in the last column counts as a
	/// completed tree.
	/// </summary>
	public bool isTreeCompleted()
	{
		return obtainedAll(MaxCol);
	}

	/// <summary>
	/// Looks only at column 1, so the tree counts as empty while the current house has nothing
	/// applied there.
	/// </summary>
	public bool isEmpty()
	{
		return countObtained(1) == 0;
	}

	public bool isEmpty(string _magicHouseSku)
	{
		return countObtained(1, _magicHouseSku) == 0;
	}

	/// <summary>
	/// Sets the RawImage texture on _go: the base spell's image when the tree is empty, otherwise
	/// the image of the main node at the highest applied cell. _go must carry a RawImage.
	/// </summary>
	public void loadIcon(GameObject _go)
	{
		if (_go != null)
		{			
			if (Instance.isEmpty())
			{
				AvatarSpell spell = Instance.Spell;
				if (spell != null)
				{
					_go.GetComponent<UnityEngine.UI.RawImage>().texture = (Texture) Resources.Load("Scene/Avatar/UI/Spells/" + spell.ImagePath);
				}
			}
			else
			{
				string position = Instance.getHighestPosition();
				TSpellMainNode node = Instance.getMainNodeAtPosition(position);
				if (node != null)
				{
					_go.GetComponent<UnityEngine.UI.RawImage>().texture = (Texture) Resources.Load("Scene/Avatar/UI/Spells/" + node.Image);
				}
			}
		}
	}

	/// <summary>
	/// Same choice as above for the given house instead of the current one.
	/// </summary>
	public void loadIcon(GameObject _go, string _magicHouse)
	{
		if (_go != null)
		{			
			if (Instance.isEmpty(_magicHouse))
			{
				AvatarSpell spell = Instance.getSpell(_magicHouse);
				if (spell != null)
				{
					_go.GetComponent<UnityEngine.UI.RawImage>().texture = (Texture) Resources.Load("Scene/Avatar/UI/Spells/" + spell.ImagePath);
				}
			}
			else
			{
				string position = Instance.getHighestPosition(_magicHouse);
				TSpellMainNode node = Instance.getMainNodeAtPosition(position, _magicHouse);
				if (node != null)
				{
					_go.GetComponent<UnityEngine.UI.RawImage>().texture = (Texture) Resources.Load("Scene/Avatar/UI/Spells/" + node.Image);
				}
			}
		}
	}

	// Internal methods
	public void addNode(string _sku)
	{	
		if (mNodes != null)
		{
			foreach (ISpellNode node in mNodes)
			{
				if (_sku == node.Sku)
				{
					node.Apply = true;
				}
			}
		}
	}

	/// <summary>
	/// Clears every flag in every house; loadAvatar calls it before applying the saved skus.
	/// </summary>
	public void removeNodes()
	{
		if (mNodes != null)
		{
			foreach (ISpellNode node in mNodes)
				node.Apply = false;
		}
	}

	/// <summary>
	/// Clears applied nodes at the position across all houses, since the house is not compared, and
	/// returns how many were cleared.
	/// </summary>
	private int __removeAllNodesWithPosition(string _position)
	{
		int count = 0;
		if (mNodes != null)
		{
			for (int i = mNodes.Count - 1; i >= 0; --i)
			{
				if (mNodes[i].Position == _position && mNodes[i].Apply)
				{
					mNodes[i].Apply = false;
					++count;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Same selection as the removal above but only counts, leaving the flags alone.
	/// </summary>
	private int __countAllNodesWithPosition(string _position)
	{
		int count = 0;
		if (mNodes != null)
		{
			for (int i = mNodes.Count - 1; i >= 0; --i)
			{
				if (mNodes [i].Position == _position  && mNodes [i].Apply) {
					++count;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// "Last" means the applied node furthest down mNodes, which is definition order rather than
	/// the order nodes were applied. Every applied node at that node's position, in any house, is
	/// then cleared, and the count is returned.
	/// </summary>
	public int removeLastNode()
	{
		if (mNodes != null)
		{
			for (int i = mNodes.Count - 1; i >= 0; --i)
			{
				if (mNodes[i].Apply)
				{
					return __removeAllNodesWithPosition(mNodes[i].Position);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Gives the number removeLastNode would return, without changing anything.
	/// </summary>
	public int countLastNode()
	{
		if (mNodes != null)
		{
			for (int i = mNodes.Count - 1; i >= 0; --i)
			{
				if (mNodes[i].Apply)
				{
					return __countAllNodesWithPosition(mNodes[i].Position);
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// Finds the main node with this sku and fills the three outputs from its cell and house. The
	/// lists are appended to, never cleared, so callers should pass empty lists and an empty
	/// _currentSku.
	/// </summary>
	public void getNodeSkusWithSku(string _sku, 
	                               ref string _currentSku,
	                               ref List<string> _prevSkus, 
	                               ref List<string> _nextSkus)
	{
		if (mMainNodes != null)
		{
			foreach (TSpellMainNode node in mMainNodes)
			{
				if (node.Sku == _sku)
				{
					getNodeSkusWithPosition(node.Position, node.MagicHouseSku, ref _currentSku, ref _prevSkus, ref _nextSkus);
				}
			}
		}
	}

	/// <summary>
	/// Walks the cell's nodes in list order. Applied nodes go to _prevSkus, the first unapplied
	/// node after at least one applied one becomes _currentSku, and the rest go to _nextSkus.
	/// A(applied), B, C give prev [A], current B, next [C]; with none applied all three land in
	/// next and current stays empty.
	/// </summary>
	public void getNodeSkusWithPosition(string _position, 
	                                    string _magicHouseSku, 
	                                    ref string _currentSku,
	                                    ref List<string> _prevSkus, 
	                                    ref List<string> _nextSkus)
	{
		if (mNodes != null)
		{
			foreach (ISpellNode node in mNodes)
			{
				if (node.Position == _position && node.MagicHouseSku == _magicHouseSku)
				{
					if (node.Apply)
					{
						_prevSkus.Add(node.Sku);
					}
					else if (_prevSkus.Count > 0 && _currentSku == string.Empty)
					{
						_currentSku = node.Sku;
					}
					else
					{
						_nextSkus.Add(node.Sku);
					}
				}
			}
		}
	}

	/// <summary>
	/// Searches every house by sku; null when nothing matches.
	/// </summary>
	public ISpellNode getNode(string _sku)
	{
		if (mNodes != null)
		{
			foreach(ISpellNode node in mNodes)
			{
				if (node.Sku == _sku)
				{
					return node;
				}
			}
		}
		// Not found
		return null;
	}

	/// <summary>
	/// First node in list order at that cell and house, applied or not.
	/// </summary>
	public ISpellNode getNode(string _position, string _magicHouseSku)
	{
		if (mNodes != null)
		{
			foreach (ISpellNode node in mNodes)
			{
				if (node.Position == _position && node.MagicHouseSku == _magicHouseSku)
				{
					return node;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Appends the battle text id of each current-house main node whose cell has an applied node.
	/// Main nodes defined without "TIDDescBattle" add an empty string.
	/// </summary>
	public void addBattleTIDs(ref List<string> _tids)
	{
		if (mMainNodes != null && mAvatarData != null)
		{
			foreach (TSpellMainNode node in mMainNodes)
			{
				if (countObtained(node.Position) > 0 && node.MagicHouseSku == mAvatarData.HouseSku)
				{
					_tids.Add(node.TIDBattle);
				}
			}
		}
	}

	/// <summary>
	/// Styles a node the player can take next: full alpha, an optional pulsing UIFXAlpha (3 second
	/// loop starting at alpha 0.5), and house colours on named children. The charges are all shown
	/// or all hidden by _renderCharges, while LockedIcon and Amount are hidden. Nothing happens
	/// when no house is selected. Children are matched by exact name, and GetComponentsInChildren
	/// also returns _node itself.
	/// </summary>
	public static void glow(GameObject _node, string _path, bool _renderCharges, bool _glow)
	{
		if (_node != null && Instance.HouseSku != string.Empty)
		{
			_node.GetComponent<CanvasGroup>().alpha = 1.0f;
			
			if (_glow)
			{
				UIFXAlpha fx = _node.AddComponent<UIFXAlpha>();
				fx.FXTime = 3.0f;
				fx.EaseFunction = IEaseFunction.eType.E_ABS_SIN_2_PI;
				fx.LoopMode = true;
				fx.AlphaSrcValue = 0.5f;
				UIUtils.uiTrigger(string.Empty, _node);
			}
			
			MagicHouseManager.TMagicHouse house = MagicHouseManager.Instance.getMagicHouse(Instance.HouseSku);
			if (Instance.HouseSku != null)
			{
				Transform[] children = _node.GetComponentsInChildren<Transform>();
				foreach (Transform child in children)
				{
					if (child.name == "Border")
					{
						tint(child.gameObject, house.RaysColor);
					}
					else if (child.name == "Charge01")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _renderCharges ? 1.0f : 0.0f;
					}
					else if (child.name == "Charge02")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _renderCharges ? 1.0f : 0.0f;
					}
					else if (child.name == "Charge03")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _renderCharges ? 1.0f : 0.0f;
					}
					else if (child.name == "Charge04")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _renderCharges ? 1.0f : 0.0f;
					}
					else if (child.name == "Charge05")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _renderCharges ? 1.0f : 0.0f;
					}
					else if (child.name == "UpgradeIcon")
					{
						tint(child.gameObject, house.IconColor);
						Texture tex = (Texture) Resources.Load("UI/Assets/Avatar and Magic Houses/Spell Upgrade/Upgrade Icons/" + _path);
						if (tex != null)
						{
							child.gameObject.GetComponent<UnityEngine.UI.RawImage>().texture = tex;
						}
					}
					else if (child.name == "LockedIcon")
					{
						child.gameObject.GetComponent<UnityEngine.CanvasGroup>().alpha = 0.0f;
					}
					else if (child.name == "Amount")
					{
						child.gameObject.GetComponent<UnityEngine.CanvasGroup>().alpha = 0;
					}
				}
			}
			else
			{
				disable(_node, _path);
			}
		}
	}
	
	/// <summary>
	/// Prefers a RawImage and otherwise uses an Image; an object with neither keeps its colour.
	/// </summary>
	public static void tint(GameObject _go, Color _color)
	{
		if (_go != null)
		{
			if (_go.GetComponent<UnityEngine.UI.RawImage>() != null)
			{
				_go.GetComponent<UnityEngine.UI.RawImage>().color = _color;
			}
			else if (_go.GetComponent<UnityEngine.UI.Image>() != null)
			{
				_go.GetComponent<UnityEngine.UI.Image>().color = _color;
			}
		}
	}
	
	/// <summary>
	/// Styles a cell that holds _obtained applied nodes. Charge0N shows when _obtained is at least
	/// N, so 3 shows Charge01 to Charge03 and hides 04 and 05, and Amount displays the number. A
	/// glow effect left on the node is removed first, and nothing happens when no house is
	/// selected.
	/// </summary>
	public static void enable(GameObject _node, string _path, int _obtained)
	{
		if (_node != null && Instance.HouseSku != string.Empty)
		{
			_node.GetComponent<CanvasGroup>().alpha = 1.0f;

			UIFXAlpha fx = _node.GetComponent<UIFXAlpha>();
			if (fx != null)
			{
				UnityEngine.Object.Destroy(fx);
			}
			
			MagicHouseManager.TMagicHouse house = MagicHouseManager.Instance.getMagicHouse(Instance.HouseSku);
			if (Instance.HouseSku != null)
			{
				Transform[] children = _node.GetComponentsInChildren<Transform>();
				foreach (Transform child in children)
				{
					if (child.name == "Border")
					{
						tint(child.gameObject, house.RaysColor);
					}
					else if (child.name == "Charge01")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _obtained >= 1 ? 1.0f : 0.0f;
					}
					else if (child.name == "Charge02")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _obtained >= 2 ? 1.0f : 0.0f;
					}
					else if (child.name == "Charge03")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _obtained >= 3 ? 1.0f : 0.0f;
					}
					else if (child.name == "Charge04")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _obtained >= 4 ? 1.0f : 0.0f;
					}
					else if (child.name == "Charge05")
					{
						tint(child.gameObject, house.ChargeColor);
						child.GetComponent<CanvasGroup>().alpha = _obtained >= 5 ? 1.0f : 0.0f;
					}
					else if (child.name == "UpgradeIcon")
					{
						tint(child.gameObject, house.IconColor);
						Texture tex = (Texture) Resources.Load("UI/Assets/Avatar and Magic Houses/Spell Upgrade/Upgrade Icons/" + _path);
						if (tex != null)
						{
							child.gameObject.GetComponent<UnityEngine.UI.RawImage>().texture = tex;
						}
					}
					else if (child.name == "LockedIcon")
					{
						child.gameObject.GetComponent<UnityEngine.CanvasGroup>().alpha = 0.0f;
					}
					else if (child.name == "Amount")
					{
						child.gameObject.GetComponent<UnityEngine.CanvasGroup>().alpha = 1;
						child.gameObject.GetComponent<UnityEngine.UI.Text>().text = _obtained.ToString();
					}
				}
			}
			else
			{
				disable(_node, _path);
			}
		}
	}
	
	/// <summary>
	/// Locked look: alpha 0.6, white tint, charges and Amount hidden, LockedIcon shown, glow effect
	/// removed. It does not read the house, so it works with no house selected.
	/// </summary>
	public static void disable(GameObject _node, string _path)
	{
		if (_node != null)
		{
			_node.GetComponent<CanvasGroup>().alpha = 0.6f; // GTAP-824 It was using a different alpha when it was disabled because it was ".GrayTone" Moved that functionality to the color.
			
			UIFXAlpha fx = _node.GetComponent<UIFXAlpha>();
			if (fx != null)
			{
				UnityEngine.Object.Destroy(fx);
			}
			
			Transform[] children = _node.GetComponentsInChildren<Transform>();
			foreach (Transform child in children)
			{
				if (child.name == "Border")
				{
					tint(child.gameObject, Color.white);
				}
				else if (child.name == "Charge01")
				{
					tint(child.gameObject, Color.white);
					child.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
				else if (child.name == "Charge02")
				{
					tint(child.gameObject, Color.white);
					child.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
				else if (child.name == "Charge03")
				{
					tint(child.gameObject, Color.white);
					child.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
				else if (child.name == "Charge04")
				{
					tint(child.gameObject, Color.white);
					child.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
				else if (child.name == "Charge05")
				{
					tint(child.gameObject, Color.white);
					child.GetComponent<CanvasGroup>().alpha = 0.0f;
				}
				else if (child.name == "UpgradeIcon")
				{
					tint(child.gameObject, Color.white);
					Texture tex = (Texture) Resources.Load("UI/Assets/Avatar and Magic Houses/Spell Upgrade/Upgrade Icons/" + _path);
					if (tex != null)
					{
						child.gameObject.GetComponent<UnityEngine.UI.RawImage>().texture = tex;
					}
				}
				else if (child.name == "LockedIcon")
				{
					child.gameObject.GetComponent<UnityEngine.CanvasGroup>().alpha = 1.0f;
				}
				else if (child.name == "Amount")
				{
					child.gameObject.GetComponent<UnityEngine.CanvasGroup>().alpha = 0;
				}
			}
		}		
	}

	/// <summary>
	/// Picks one of three looks for the main node with this sku. A node that can be taken next
	/// glows: column 1 with nothing applied in that column, or a later column whose previous column
	/// is full by obtainedAll's one-row rule and which has nothing applied. Other nodes show as
	/// enabled with their cell's count when something there is applied. Any node outside the
	/// current house is disabled.
	/// </summary>
	public static void setupSpell(GameObject _node, string _sku, bool _renderCharges, bool _glow)
	{
		TSpellMainNode spell = Instance.getMainNode(_sku);
		if (spell != null)
		{
			string position = spell.Position;
			string[] pos = position.Split(new char[]{','});
			if (pos.Length == 2)
			{
				// int.Parse throws when a position part is not a number.
				int col = int.Parse(pos[0]);
				int row = int.Parse(pos[1]);
				// Counted for the spell's own house, not the current one, so other houses' trees
				// are judged by their own progress.
				int count = Instance.countObtained(col, spell.MagicHouseSku);
				if (col == 1 && count == 0 && Instance.HouseSku != string.Empty)
				{
					if (spell.MagicHouseSku == Instance.HouseSku)
						glow(_node, spell != null ? spell.Image : string.Empty, _renderCharges, _glow);
					else
						disable(_node, spell != null ? spell.Image : string.Empty);
				}
				else if (col > 1 && Instance.obtainedAll(col - 1, spell.MagicHouseSku) && count == 0  && Instance.HouseSku != string.Empty)
				{
					if (spell.MagicHouseSku == Instance.HouseSku)
						glow(_node, spell != null ? spell.Image : string.Empty, _renderCharges, _glow);
					else
						disable(_node, spell != null ? spell.Image : string.Empty);
				}
				else
				{
					int inserted = Instance.countObtained(col, row, spell.MagicHouseSku);
					if (inserted > 0)
					{
						if (spell.MagicHouseSku == Instance.HouseSku)
							enable(_node, spell != null ? spell.Image : string.Empty, inserted);
						else
							disable(_node, spell != null ? spell.Image : string.Empty);
					}
					else
					{
						disable(_node, spell != null ? spell.Image : string.Empty);
					}
				}
			}
		}
	}
}
