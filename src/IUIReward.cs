/// <summary>
/// Converts between the reward-type names found in data and eRewardType values. Both directions
/// compare against a fixed list in turn, so supporting a new type means adding a branch to each
/// method. The two lists differ: every name rewardTypeEnumToStr produces parses back to the same
/// value, but the daily names parse to types that rewardTypeEnumToStr cannot turn back into text.
/// </summary>
public static class IUIReward
{
	/// <summary>
	/// No member has an explicit value, so each one's number is its position, from E_SC_VICTORY at
	/// 0 to E_NONE at 41. Inserting or reordering members shifts every later number.
	/// UIRewardChecker's constructor also walks these values in this order.
	/// </summary>
	public enum eRewardType
	{
		E_SC_VICTORY,
		E_SC_WAVE,
		E_SC,
		E_SC_DAILY,
		E_HC,
		E_HC_DAILY,
		E_INSTANT_TICKET,
		E_INSTANT_TICKET_DAILY,
		E_XP_VICTORY,
		E_XP_WAVE,
		E_XP,
		E_XP_AVATAR,
		E_POTION,
		E_SMALL_POTION,
		E_MEDIUM_POTION,
		E_BIG_POTION,
		E_RUNE,
		E_CREATURE,
		E_BOOK,
		E_EVOLUTION_ITEM,
		E_SMALL_EVOLUTION_ITEM,
		E_BIG_EVOLUTION_ITEM,
		E_GATCHA_CHEST,
		E_GATCHA_STONE,
		E_SMALL_GATCHA_CHEST,
		E_MEDIUM_GATCHA_CHEST,
		E_BIG_GATCHA_CHEST,
		E_SMALL_GATCHA_STONE,
		E_MEDIUM_GATCHA_STONE,
		E_BIG_GATCHA_STONE,
		E_GATCHA_STONE_PART,
		E_SMALL_GATCHA_STONE_PART,
		E_MEDIUM_GATCHA_STONE_PART,
		E_BIG_GATCHA_STONE_PART,
		E_ENERGY,
		E_ENERGY_MAX,
		E_ENERGY_DAILY,
		E_SPELL_POINT,
		E_REPUTATION_POINT,
		E_RANKING_POINT,
		E_PASS_POINT,
		E_NONE
	}

	public enum eVictoryType
	{
		E_WIN,
		E_LOOSE,
		E_BOTH
	}

	/// <summary>
	/// Matches case-sensitively and exactly, so "SC" or " sc" is not recognised. A null input
	/// matches no branch, because string equality against a literal is false, and falls through to
	/// E_NONE. For example, "mediumGatchaStone" returns E_MEDIUM_GATCHA_STONE. No string maps to
	/// E_ENERGY_MAX, and "none" is not special either.
	/// </summary>
	public static eRewardType rewardTypeStrToEnum( string _type )
	{
		if( _type == "scVictory" )
		{
			return eRewardType.E_SC_VICTORY;
		}
		else if( _type == "scWave" )
		{
			return eRewardType.E_SC_WAVE;
		}
		else if( _type == "sc" )
		{
			return eRewardType.E_SC;
		}
		else if( _type == "scDaily" )
		{
			return eRewardType.E_SC_DAILY;
		}
		else if( _type == "hc" )
		{
			return eRewardType.E_HC;
		}
		else if( _type == "hcDaily" )
		{
			return eRewardType.E_HC_DAILY;
		}
		else if( _type == "instantTicket" )
		{
			return eRewardType.E_INSTANT_TICKET;
		}
		else if( _type == "instantTicketDaily" )
		{
			return eRewardType.E_INSTANT_TICKET_DAILY;
		}
		else if( _type == "xpVictory" )
		{
			return eRewardType.E_XP_VICTORY;
		}
		else if( _type == "xpWave" )
		{
			return eRewardType.E_XP_WAVE;
		}
		else if( _type == "xp" )
		{
			return eRewardType.E_XP;
		}
		else if( _type == "xpAvatar" )
		{
			return eRewardType.E_XP_AVATAR;
		}
		else if( _type == "potion" )
		{
			return eRewardType.E_POTION;
		}
		else if( _type == "smallPotion" )
		{
			return eRewardType.E_SMALL_POTION;
		}
		else if( _type == "mediumPotion" )
		{
			return eRewardType.E_MEDIUM_POTION;
		}
		else if( _type == "bigPotion" )
		{
			return eRewardType.E_BIG_POTION;
		}
		else if( _type == "rune" )
		{
			return eRewardType.E_RUNE;
		}
		else if( _type == "creature" )
		{
			return eRewardType.E_CREATURE;
		}
		else if( _type == "book" )
		{
			return eRewardType.E_BOOK;
		}
		else if( _type == "evolutionItem" )
		{
			return eRewardType.E_EVOLUTION_ITEM;
		}
		else if( _type == "smallEvolutionItem" )
		{
			return eRewardType.E_SMALL_EVOLUTION_ITEM;
		}
		else if( _type == "bigEvolutionItem" )
		{
			return eRewardType.E_BIG_EVOLUTION_ITEM;
		}
		else if( _type == "gatchaChest" )
		{
			return eRewardType.E_GATCHA_CHEST;
		}
		else if( _type == "smallGatchaChest" )
		{
			return eRewardType.E_SMALL_GATCHA_CHEST;
		}
		else if( _type == "mediumGatchaChest" )
		{
			return eRewardType.E_MEDIUM_GATCHA_CHEST;
		}
		else if( _type == "bigGatchaChest" )
		{
			return eRewardType.E_BIG_GATCHA_CHEST;
		}
		else if( _type == "gatchaStone" )
		{
			return eRewardType.E_GATCHA_STONE;
		}
		else if( _type == "smallGatchaStone" )
		{
			return eRewardType.E_SMALL_GATCHA_STONE;
		}
		else if( _type == "mediumGatchaStone" )
		{
			return eRewardType.E_MEDIUM_GATCHA_STONE;
		}
		else if( _type == "bigGatchaStone" )
		{
			return eRewardType.E_BIG_GATCHA_STONE;
		}
		else if( _type == "gatchaStonePart" )
		{
			return eRewardType.E_GATCHA_STONE_PART;
		}
		else if( _type == "smallGatchaStonePart" )
		{
			return eRewardType.E_SMALL_GATCHA_STONE_PART;
		}
		else if( _type == "mediumGatchaStonePart" )
		{
			return eRewardType.E_MEDIUM_GATCHA_STONE_PART;
		}
		else if( _type == "bigGatchaStonePart" )
		{
			return eRewardType.E_BIG_GATCHA_STONE_PART;
		}
		else if( _type == "energy" )
		{
			return eRewardType.E_ENERGY;
		}
		else if( _type == "energyDaily" )
		{
			return eRewardType.E_ENERGY_DAILY;
		}
		else if( _type == "spellPoint" )
		{
			return eRewardType.E_SPELL_POINT;
		}
		else if( _type == "reputationPoint" )
		{
			return eRewardType.E_REPUTATION_POINT;
		}
		else if( _type == "passPoint" )
		{
			return eRewardType.E_PASS_POINT;
		}
		else if( _type == "rankingPoint" )
		{
			return eRewardType.E_RANKING_POINT;
		}
		// Any name not listed above lands here, so E_NONE is the only failure signal and callers
		// cannot tell an empty string from an unknown name.
		return eRewardType.E_NONE;
	}

	/// <summary>
	/// Covers the non-daily types only. E_SC_DAILY, E_HC_DAILY, E_INSTANT_TICKET_DAILY,
	/// E_ENERGY_DAILY, E_ENERGY_MAX and E_NONE have no branch. For example, E_HC gives "hc", while
	/// E_HC_DAILY gives an empty string even though "hcDaily" parses to it.
	/// </summary>
	public static string rewardTypeEnumToStr( eRewardType _type)
	{
		if( _type == eRewardType.E_SC_VICTORY )
		{
			return "scVictory";
		}
		else if( _type == eRewardType.E_SC_WAVE )
		{
			return "scWave";
		}
		else if( _type == eRewardType.E_SC )
		{
			return "sc";
		}
		else if( _type == eRewardType.E_HC )
		{
			return "hc";
		}
		else if( _type == eRewardType.E_INSTANT_TICKET )
		{
			return "instantTicket";
		}
		else if( _type == eRewardType.E_XP_VICTORY )
		{
			return "xpVictory";
		}
		else if( _type == eRewardType.E_XP_WAVE )
		{
			return "xpWave";
		}
		else if( _type == eRewardType.E_XP )
		{
			return "xp";
		}
		else if( _type == eRewardType.E_XP_AVATAR )
		{
			return "xpAvatar";
		}
		else if( _type == eRewardType.E_POTION )
		{
			return "potion";
		}
		else if( _type == eRewardType.E_SMALL_POTION )
		{
			return "smallPotion";
		}
		else if( _type == eRewardType.E_MEDIUM_POTION )
		{
			return "mediumPotion";
		}
		else if( _type == eRewardType.E_BIG_POTION )
		{
			return "bigPotion";
		}
		else if( _type == eRewardType.E_RUNE )
		{
			return "rune";
		}
		else if( _type == eRewardType.E_CREATURE )
		{
			return "creature";
		}
		else if( _type == eRewardType.E_BOOK )
		{
			return "book";
		}
		else if( _type == eRewardType.E_EVOLUTION_ITEM )
		{
			return "evolutionItem";
		}
		else if( _type == eRewardType.E_SMALL_EVOLUTION_ITEM )
		{
			return "smallEvolutionItem";
		}
		else if( _type == eRewardType.E_BIG_EVOLUTION_ITEM )
		{
			return "bigEvolutionItem";
		}
		else if( _type == eRewardType.E_GATCHA_CHEST )
		{
			return "gatchaChest";
		}
		else if( _type == eRewardType.E_SMALL_GATCHA_CHEST )
		{
			return "smallGatchaChest";
		}
		else if( _type == eRewardType.E_MEDIUM_GATCHA_CHEST )
		{
			return "mediumGatchaChest";
		}
		else if( _type == eRewardType.E_BIG_GATCHA_CHEST )
		{
			return "bigGatchaChest";
		}
		else if( _type == eRewardType.E_GATCHA_STONE )
		{
			return "gatchaStone";
		}
		else if( _type == eRewardType.E_SMALL_GATCHA_STONE )
		{
			return "smallGatchaStone";
		}
		else if( _type == eRewardType.E_MEDIUM_GATCHA_STONE )
		{
			return "mediumGatchaStone";
		}
		else if( _type == eRewardType.E_BIG_GATCHA_STONE )
		{
			return "bigGatchaStone";
		}
		else if( _type == eRewardType.E_GATCHA_STONE_PART )
		{
			return "gatchaStonePart";
		}
		else if( _type == eRewardType.E_SMALL_GATCHA_STONE_PART )
		{
			return "smallGatchaStonePart";
		}
		else if( _type == eRewardType.E_MEDIUM_GATCHA_STONE_PART )
		{
			return "mediumGatchaStonePart";
		}
		else if( _type == eRewardType.E_BIG_GATCHA_STONE_PART )
		{
			return "bigGatchaStonePart";
		}
		else if( _type == eRewardType.E_ENERGY )
		{
			return "energy";
		}
		else if( _type == eRewardType.E_SPELL_POINT )
		{
			return "spellPoint";
		}
		else if( _type == eRewardType.E_REPUTATION_POINT )
		{
			return "reputationPoint";
		}
		else if( _type == eRewardType.E_PASS_POINT )
		{
			return "passPoint";
		}
		else if( _type == eRewardType.E_RANKING_POINT )
		{
			return "rankingPoint";
		}

		// Returned for every type without a branch. TProcessedRewardMaxEnergy therefore writes an
		// empty string as its node's type field.
		return string.Empty;
	}


}
