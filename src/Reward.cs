/*
 * Fills in a reward widget's child objects from a reward type, an amount and an optional sku. Each
 * configure method walks the active descendant Transforms once and matches exact child names
 * (Icon, Amount, Name, Description, FXRays, FXRays2, Flag) to decide what to fill. Icon images are
 * collected during that walk and loaded afterwards through the __loadIcon overloads. Colors come
 * from three static switch tables keyed on the reward type, some of which look up rune rarity,
 * potion size or stone size through the manager singletons. The instance path stores the name key
 * and type so translate can rewrite the label later, while the static configureExternal paths work
 * on any GameObject and keep no state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class Reward : IScrollBoxItem
{
/// <summary>
/// Name label found by the last configure; kept between calls so translate can refill it, and left
/// pointing at an earlier object if a later configure finds no Name child.
/// </summary>
private GameObject mGOName;
/// <summary>
/// Description label found by the last configure; translate empties its text every time it runs.
/// </summary>
private GameObject mGODesc;
/// <summary>
/// Translation key for the name label, not the displayed text; translate resolves it through
/// TranslationsManager.
/// </summary>
private string mName;
private IUIReward.eRewardType mType;
/// <summary>
/// Reward type from the last configure call; before any configure it holds the enum's default
/// value.
/// </summary>
public IUIReward.eRewardType Type
{
get
{
return this.mType;
}
}
/// <summary>
/// Loads the icon for _rewardType into every image in _t, so several Icon children all show the
/// same picture. _param1 is a sku used only by the item, creature, rune, generic potion, chest,
/// stone and stone part cases. Sized variants (small, medium, big) ignore it and get their sku or
/// icon from the matching size instead. Types with no case leave the image as it was, and a null
/// list does nothing.
/// </summary>
private static void __loadIcon(IUIReward.eRewardType _rewardType, List<GameObject> _t, string _param1)
{
    if(_t != null)
	{
		foreach(GameObject lImage in _t)
		{
			switch(_rewardType)
			{
				case IUIReward.eRewardType.E_SC_VICTORY:
				case IUIReward.eRewardType.E_SC_WAVE:
				case IUIReward.eRewardType.E_SC:
				case IUIReward.eRewardType.E_SC_DAILY:
					// Victory, wave, daily and plain variants of a currency all map to one shared
					// texture.
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_SOFT));
					break;
				case IUIReward.eRewardType.E_HC:
				case IUIReward.eRewardType.E_HC_DAILY:
				{
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_HARD));
					break;
				}
				case IUIReward.eRewardType.E_ENERGY:
                case IUIReward.eRewardType.E_ENERGY_DAILY:
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_ENERGY));
					break;
                case IUIReward.eRewardType.E_BOOK:
					UIUtils.loadRawImageKeepingHeightAR(lImage, EvolveItemsManager.getIconForBook());
					break;
                case IUIReward.eRewardType.E_INSTANT_TICKET:
                case IUIReward.eRewardType.E_INSTANT_TICKET_DAILY:
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_TICKETS));
					break;
				case IUIReward.eRewardType.E_XP_VICTORY:
				case IUIReward.eRewardType.E_XP_WAVE:
				case IUIReward.eRewardType.E_XP: 
					// The XP icon is loaded by resource path rather than through Currency.
					UIUtils.loadRawImageKeepingHeightAR(lImage, "UI/Assets/Icons/xp");
					break;
				case IUIReward.eRewardType.E_EVOLUTION_ITEM:
				case IUIReward.eRewardType.E_SMALL_EVOLUTION_ITEM:
				case IUIReward.eRewardType.E_BIG_EVOLUTION_ITEM: 
					// The three evolution item variants share one path and need _param1 as the
					// item sku.
					UIUtils.loadRawImageKeepingHeightAR(lImage, EvolveItemsManager.getIconForSku(_param1));
					break;
				case IUIReward.eRewardType.E_CREATURE:;
				{
					// An unknown creature sku returns null here, and the image keeps its previous
					// content.
					CreatureData lC = CreatureManager.Instance.get (_param1);
					if(lC != null) {
						UIUtils.loadRawImageKeepingHeightAR(lImage, lC.PortraitTexture);
					}
					break;
				}
                case IUIReward.eRewardType.E_RUNE:
                {
					RuneManager.TRune lRune = RuneManager.Instance.getRune(_param1);
					if(lRune != null) {
                        // Runes draw their own icon onto the image object instead of having a
                        // texture loaded here.
                        lRune.buildIcon(lImage, false);
					}
					break;
				}
				case IUIReward.eRewardType.E_POTION:
				{
					// The potion is looked up by sku only to learn its size; the icon depends on
					// size alone, so two potions of the same size show the same icon.
					PotionsManager.TPotionUsage lItem = PotionsManager.Instance.get(_param1);
					if(lItem != null) {
						UIUtils.loadRawImageKeepingHeightAR(lImage, PotionsManager.getIconForSize( lItem.Size ));
					}
					break;
				}
				case IUIReward.eRewardType.E_BIG_POTION:
					UIUtils.loadRawImageKeepingHeightAR(lImage, PotionsManager.getIconForSize( PotionsManager.eSize.E_BIG ));
					break;
				case IUIReward.eRewardType.E_MEDIUM_POTION:
					UIUtils.loadRawImageKeepingHeightAR(lImage, PotionsManager.getIconForSize( PotionsManager.eSize.E_MEDIUM ));
					break;
				case IUIReward.eRewardType.E_SMALL_POTION:
					UIUtils.loadRawImageKeepingHeightAR(lImage, PotionsManager.getIconForSize( PotionsManager.eSize.E_SMALL ));
					break;
                case IUIReward.eRewardType.E_GATCHA_CHEST:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaChestTextureForSku( _param1 ));
					break;
				case IUIReward.eRewardType.E_SMALL_GATCHA_CHEST:
					// Sized chests first ask GatchaManager for the chest sku of that size, then go
					// through the same texture lookup as an explicit sku.
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaChestTextureForSku( GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_SMALL) ));
					break;
				case IUIReward.eRewardType.E_MEDIUM_GATCHA_CHEST:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaChestTextureForSku( GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_MEDIUM) ));
					break;
				case IUIReward.eRewardType.E_BIG_GATCHA_CHEST:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaChestTextureForSku( GatchaManager.Instance.getChestSku(GatchaManager.eRewardSize.E_BIG) ));
					break;
				case IUIReward.eRewardType.E_GATCHA_STONE:
					// Stones and stone parts follow the chest pattern: one case takes the sku from
					// _param1, three resolve it from a size.
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStoneTextureForSku( _param1 ));
					break;
				case IUIReward.eRewardType.E_SMALL_GATCHA_STONE:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStoneTextureForSku( GatchaManager.Instance.getStoneSku(GatchaManager.eRewardSize.E_SMALL) ));
					break;
				case IUIReward.eRewardType.E_MEDIUM_GATCHA_STONE:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStoneTextureForSku( GatchaManager.Instance.getStoneSku(GatchaManager.eRewardSize.E_MEDIUM) ));
					break;
				case IUIReward.eRewardType.E_BIG_GATCHA_STONE:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStoneTextureForSku( GatchaManager.Instance.getStoneSku(GatchaManager.eRewardSize.E_BIG) ));
					break;
				case IUIReward.eRewardType.E_GATCHA_STONE_PART:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStonePartTextureForSku( _param1 ));
					break;
				case IUIReward.eRewardType.E_SMALL_GATCHA_STONE_PART:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStonePartTextureForSku( GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_SMALL) ));
					break;
				case IUIReward.eRewardType.E_MEDIUM_GATCHA_STONE_PART:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStonePartTextureForSku( GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_MEDIUM) ));
					break;
				case IUIReward.eRewardType.E_BIG_GATCHA_STONE_PART:
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStonePartTextureForSku( GatchaManager.Instance.getStonePartSku(GatchaManager.eRewardSize.E_BIG) ));
					break;
				case IUIReward.eRewardType.E_SPELL_POINT:
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_SPELL_POINTS));
					break;
				case IUIReward.eRewardType.E_REPUTATION_POINT:
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_REPUTATION_POINT));
					break;
				case IUIReward.eRewardType.E_RANKING_POINT:
					UIUtils.loadRawImageKeepingHeightAR (lImage, Currency.getTexture (Currency.eType.E_RANKING_POINT));
					break;
			}
		}
	}
}
/// <summary>
/// Same icon mapping, driven by a processed reward object whose typed subclass carries the sku or
/// size. The runtime type of _reward must match its Type: for example, Type E_RUNE on an object
/// that is not a TProcessedRewardRune throws InvalidCastException at the cast. This overload
/// handles E_XP_AVATAR but has no sized chest, stone, part, potion or evolution variants; those
/// fall through with the image untouched. _reward must be non-null whenever _t is non-null.
/// </summary>
private static void __loadIcon(IProcessedReward _reward, List<GameObject> _t) {
	if(_t != null)
	{
		foreach(GameObject lImage in _t)
		{
			switch(_reward.Type)
			{
				case IUIReward.eRewardType.E_SC_VICTORY:
				case IUIReward.eRewardType.E_SC_WAVE:
				case IUIReward.eRewardType.E_SC:
				case IUIReward.eRewardType.E_SC_DAILY:
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_SOFT));
					break;
				case IUIReward.eRewardType.E_HC:
				case IUIReward.eRewardType.E_HC_DAILY:
				{
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_HARD));
					break;
				}
				case IUIReward.eRewardType.E_ENERGY:
                case IUIReward.eRewardType.E_ENERGY_DAILY:
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_ENERGY));
					break;
                case IUIReward.eRewardType.E_BOOK:
					UIUtils.loadRawImageKeepingHeightAR(lImage, EvolveItemsManager.getIconForBook());
					break;
                case IUIReward.eRewardType.E_INSTANT_TICKET:
                case IUIReward.eRewardType.E_INSTANT_TICKET_DAILY:
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_TICKETS));
					break;
				case IUIReward.eRewardType.E_XP_VICTORY:
				case IUIReward.eRewardType.E_XP_WAVE:
				case IUIReward.eRewardType.E_XP:
				case IUIReward.eRewardType.E_XP_AVATAR: 
					UIUtils.loadRawImageKeepingHeightAR(lImage, "UI/Assets/Icons/xp");
					break;
				case IUIReward.eRewardType.E_EVOLUTION_ITEM: 
				{
					// Direct cast rather than as, so a mismatched subclass fails immediately
					// instead of passing a null sku on.
					TProcessedRewardEvolutionItem lTyped = (TProcessedRewardEvolutionItem)_reward;
					UIUtils.loadRawImageKeepingHeightAR(lImage, EvolveItemsManager.getIconForSku(lTyped.Sku));
					break;
				}
				case IUIReward.eRewardType.E_CREATURE:
				{
					TProcessedRewardCreature lTyped = (TProcessedRewardCreature)_reward;
					CreatureData lC = CreatureManager.Instance.get (lTyped.Sku);
					if(lC != null) {
						UIUtils.loadRawImageKeepingHeightAR(lImage, lC.PortraitTexture);
					}
					break;
				}
                case IUIReward.eRewardType.E_RUNE:
                {
					TProcessedRewardRune lTyped = (TProcessedRewardRune)_reward;
					RuneManager.TRune lRune = RuneManager.Instance.getRune(lTyped.Sku);
					if(lRune != null) {
                        lRune.buildIcon(lImage, false);
					}
					break;
				}
				case IUIReward.eRewardType.E_POTION:
				{
					TProcessedRewardPotion lTyped = (TProcessedRewardPotion)_reward;
					// Round trip: size to sku through getSkuForSize, sku to potion, then the icon
					// from that potion's Size. If no potion is registered for the size, the lookup
					// gives null and nothing is drawn.
					PotionsManager.TPotionUsage lItem = PotionsManager.Instance.get(PotionsManager.Instance.getSkuForSize( lTyped.Size));
					if(lItem != null) {
						UIUtils.loadRawImageKeepingHeightAR(lImage, PotionsManager.getIconForSize( lItem.Size ));
					}
					break;
				}
				case IUIReward.eRewardType.E_GATCHA_CHEST:
				{
					// Chest, stone and stone part rewards each read Sku from their own subclass,
					// never from a size.
					TProcessedRewardGatchaChest lTyped = (TProcessedRewardGatchaChest)_reward;
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaChestTextureForSku( lTyped.Sku ));
					break;
				}
				case IUIReward.eRewardType.E_GATCHA_STONE:
				{
					TProcessedRewardGatchaStone lTyped = (TProcessedRewardGatchaStone)_reward;
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStoneTextureForSku( lTyped.Sku ));
					break;
				}
				case IUIReward.eRewardType.E_GATCHA_STONE_PART:
				{
					TProcessedRewardGatchaStonePart lTyped = (TProcessedRewardGatchaStonePart)_reward;
					UIUtils.loadRawImageKeepingHeightAR(lImage, GatchaManager.getGatchaStonePartTextureForSku( lTyped.Sku ));
					break;
				}
				case IUIReward.eRewardType.E_SPELL_POINT:
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_SPELL_POINTS));
					break;
				case IUIReward.eRewardType.E_REPUTATION_POINT:
					UIUtils.loadRawImageKeepingHeightAR(lImage, Currency.getTexture(Currency.eType.E_REPUTATION_POINT));
					break;
				case IUIReward.eRewardType.E_RANKING_POINT:
					UIUtils.loadRawImageKeepingHeightAR (lImage, Currency.getTexture (Currency.eType.E_RANKING_POINT));
					break;
			}
		}
	}
}
/// <summary>
/// Colors the primary ray Image for a reward. _t must carry an Image component, since a non-null
/// object without one throws NullReferenceException at the color assignment. Types with an empty
/// case (XP, evolution items, creature) or no case at all keep their current color, so a color from
/// an earlier configuration of the same object stays.
/// </summary>
public static void tintMainRays(IUIReward.eRewardType _rewardType, GameObject _t, string _sku)
{
	if(_t != null) {
		switch(_rewardType)
		{
			case IUIReward.eRewardType.E_SC_VICTORY:
			case IUIReward.eRewardType.E_SC_WAVE:
			case IUIReward.eRewardType.E_SC:
			case IUIReward.eRewardType.E_SC_DAILY:
				// Hex strings are converted by UIUtils.hexStrtoColor; each currency group gets one
				// fixed value.
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("00a1ff");
				break;
			case IUIReward.eRewardType.E_HC:
			case IUIReward.eRewardType.E_HC_DAILY:
			{
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffb43d");
				break;
			}
			case IUIReward.eRewardType.E_ENERGY:
            case IUIReward.eRewardType.E_ENERGY_DAILY:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffd235");
				break;
            case IUIReward.eRewardType.E_BOOK:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc791");
				break;
            case IUIReward.eRewardType.E_INSTANT_TICKET:
            case IUIReward.eRewardType.E_INSTANT_TICKET_DAILY:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("00ce66");
				break;
			case IUIReward.eRewardType.E_XP_VICTORY:
			case IUIReward.eRewardType.E_XP_WAVE:
			case IUIReward.eRewardType.E_XP: 
				break;
			case IUIReward.eRewardType.E_EVOLUTION_ITEM:
			case IUIReward.eRewardType.E_SMALL_EVOLUTION_ITEM:
			case IUIReward.eRewardType.E_BIG_EVOLUTION_ITEM: 
				break;
			case IUIReward.eRewardType.E_CREATURE:;
			{
				break;
			}
            case IUIReward.eRewardType.E_RUNE:
            {
				// Rune color is chosen by the rarity's SortingOrder, 1 through 5; any other value,
				// an unknown rune or an unknown rarity leaves the color unchanged. For example, a
				// rune whose rarity has SortingOrder 3 gets "ffc231".
				RuneManager.TRune lRune = RuneManager.Instance.getRune(_sku);
				if(lRune != null) {
					RuneManager.TRuneRarity lRarity = RuneManager.Instance.getRarity(lRune.RaritySku);
					if(lRarity != null) {
                        if(lRarity.SortingOrder == 1) {
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffffff");
                        } else if(lRarity.SortingOrder == 2){
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc791");
                        } else if(lRarity.SortingOrder == 3){
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc231");
                        } else if(lRarity.SortingOrder == 4){
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("41b5ff");
                        } else if(lRarity.SortingOrder == 5){
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("d58fff");
                        }
					}
				}
				break;
			}
			case IUIReward.eRewardType.E_POTION:
			{
				// The generic potion type reads the size from the potion registered under _sku,
				// whereas the three sized potion cases below fix the color directly. In this table
				// all three sizes give the same value.
				PotionsManager.TPotionUsage lPotion = PotionsManager.Instance.get( _sku );
				if(lPotion != null) {
					switch( lPotion.Size ) {
					case PotionsManager.eSize.E_BIG:
						_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc231");
						break;
					case PotionsManager.eSize.E_MEDIUM:
						_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc231");
						break;
					case PotionsManager.eSize.E_SMALL:
						_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc231");
						break;
					}
				}
				break;
			}
			case IUIReward.eRewardType.E_BIG_POTION:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("d58fff");
				break;
			case IUIReward.eRewardType.E_MEDIUM_POTION:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc231");
				break;
			case IUIReward.eRewardType.E_SMALL_POTION:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("00ce66");
				break;
            case IUIReward.eRewardType.E_GATCHA_CHEST:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc231");
				break;
			case IUIReward.eRewardType.E_GATCHA_STONE:
			{
				// Stones are fetched through getStone, and their StoneType picks one of three
				// colors; an unknown sku leaves the color unchanged.
				GatchaManager.TCreature lStone = GatchaManager.Instance.getStone( _sku );
				if(lStone != null) {
					switch( lStone.StoneType ) {
						case GatchaManager.eRewardSize.E_BIG:
							_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("d58fff");
							break;
						case GatchaManager.eRewardSize.E_MEDIUM:
							_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc231");
							break;
						case GatchaManager.eRewardSize.E_SMALL:
							_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("00ce66");
							break;
					}
				}
				break;
			}
		}
	}
}
/// <summary>
/// Same shape and cases as tintMainRays, with a second palette for the FXRays2 layer, the same
/// Image precondition and the same no-change cases. configure and configureExternal call both on
/// sibling children, so a reward type added to one table needs a matching case in the other to tint
/// both layers.
/// </summary>
public static void tintSecondaryRays(IUIReward.eRewardType _rewardType, GameObject _t, string _sku)
{
	if(_t != null) {
		switch(_rewardType)
		{
			case IUIReward.eRewardType.E_SC_VICTORY:
			case IUIReward.eRewardType.E_SC_WAVE:
			case IUIReward.eRewardType.E_SC:
			case IUIReward.eRewardType.E_SC_DAILY:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("1af7ff");
				break;
			case IUIReward.eRewardType.E_HC:
			case IUIReward.eRewardType.E_HC_DAILY:
			{
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc000");
				break;
			}
			case IUIReward.eRewardType.E_ENERGY:
            case IUIReward.eRewardType.E_ENERGY_DAILY:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffed25");
				break;
            case IUIReward.eRewardType.E_BOOK:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc791");
				break;
            case IUIReward.eRewardType.E_INSTANT_TICKET:
            case IUIReward.eRewardType.E_INSTANT_TICKET_DAILY:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("d5ff62");
				break;
			case IUIReward.eRewardType.E_XP_VICTORY:
			case IUIReward.eRewardType.E_XP_WAVE:
			case IUIReward.eRewardType.E_XP: 
				break;
			case IUIReward.eRewardType.E_EVOLUTION_ITEM:
			case IUIReward.eRewardType.E_SMALL_EVOLUTION_ITEM:
			case IUIReward.eRewardType.E_BIG_EVOLUTION_ITEM: 
				break;
			case IUIReward.eRewardType.E_CREATURE:;
			{
				break;
			}
            case IUIReward.eRewardType.E_RUNE:
            {
				// Same rarity mapping with this layer's palette; for example, SortingOrder 5 gives
				// "f79dff" here against "d58fff" on the main rays.
				RuneManager.TRune lRune = RuneManager.Instance.getRune(_sku);
				if(lRune != null) {
					RuneManager.TRuneRarity lRarity = RuneManager.Instance.getRarity(lRune.RaritySku);
					if(lRarity != null) {
                        if(lRarity.SortingOrder == 1) {
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffffff");
                        } else if(lRarity.SortingOrder == 2){
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffbc65");
                        } else if(lRarity.SortingOrder == 3){
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffe065");
                        } else if(lRarity.SortingOrder == 4){
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("72f3ff");
                        } else if(lRarity.SortingOrder == 5){
                            _t.GetComponent<Image>().color = UIUtils.hexStrtoColor("f79dff");
                        }
					}
				}
				break;
			}
			case IUIReward.eRewardType.E_POTION:
			{
				// Here too every potion size maps to one value, so only an unknown sku changes the
				// outcome, by leaving the color as it was.
				PotionsManager.TPotionUsage lPotion = PotionsManager.Instance.get( _sku );
				if(lPotion != null) {
					switch( lPotion.Size ) {
					case PotionsManager.eSize.E_BIG:
						_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffe065");
						break;
					case PotionsManager.eSize.E_MEDIUM:
						_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffe065");
						break;
					case PotionsManager.eSize.E_SMALL:
						_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffe065");
						break;
					}
				}
				break;
			}
			case IUIReward.eRewardType.E_BIG_POTION:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("f79dff");
				break;
			case IUIReward.eRewardType.E_MEDIUM_POTION:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffe065");
				break;
			case IUIReward.eRewardType.E_SMALL_POTION:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("d5ff62");
				break;
			case IUIReward.eRewardType.E_GATCHA_CHEST:
				_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffc231");
				break;
			case IUIReward.eRewardType.E_GATCHA_STONE:
			{
				GatchaManager.TCreature lStone = GatchaManager.Instance.getStone( _sku );
				if(lStone != null) {
					switch( lStone.StoneType ) {
						case GatchaManager.eRewardSize.E_BIG:
							_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("f79dff");
							break;
						case GatchaManager.eRewardSize.E_MEDIUM:
							_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("ffe065");
							break;
						case GatchaManager.eRewardSize.E_SMALL:
							_t.GetComponent<Image>().color = UIUtils.hexStrtoColor("d5ff62");
							break;
					}
				}
				break;
			}
		}
	}
}
/// <summary>
/// Applies a color to whichever graphic is present, checking RawImage first, so an object carrying
/// both has only its RawImage tinted. With neither component nothing happens, and _go must be
/// non-null.
/// </summary>
private static void __tint(GameObject _go, Color _color) {
	if(_go.GetComponent<RawImage>() != null) {
		_go.GetComponent<RawImage>().color = _color;
	} else if(_go.GetComponent<Image>() != null) {
		_go.GetComponent<Image>().color = _color;
	}
}
/// <summary>
/// Flag palette, applied through __tint so it works on a RawImage (which callers require) or an
/// Image. It uses the same rarity, potion and stone lookups as the ray tables; here the E_POTION
/// branch does give each size its own color, matching the sized potion cases below.
/// </summary>
private static void __tintFlag(IUIReward.eRewardType _rewardType, GameObject _t, string _sku)
{
	if(_t != null) {
		switch(_rewardType)
		{
			case IUIReward.eRewardType.E_SC_VICTORY:
			case IUIReward.eRewardType.E_SC_WAVE:
			case IUIReward.eRewardType.E_SC:
			case IUIReward.eRewardType.E_SC_DAILY:
				__tint(_t, UIUtils.hexStrtoColor("00ccff"));
				break;
			case IUIReward.eRewardType.E_HC:
			case IUIReward.eRewardType.E_HC_DAILY:
			{
				__tint(_t, UIUtils.hexStrtoColor("ff9000"));
				break;
			}
			case IUIReward.eRewardType.E_ENERGY:
            case IUIReward.eRewardType.E_ENERGY_DAILY:
				__tint(_t, UIUtils.hexStrtoColor("ffb700"));
				break;
            case IUIReward.eRewardType.E_BOOK:
				__tint(_t, UIUtils.hexStrtoColor("ff7e00"));
				break;
            case IUIReward.eRewardType.E_INSTANT_TICKET:
            case IUIReward.eRewardType.E_INSTANT_TICKET_DAILY:
				__tint(_t, UIUtils.hexStrtoColor("30ff00"));
				break;
			case IUIReward.eRewardType.E_XP_VICTORY:
			case IUIReward.eRewardType.E_XP_WAVE:
			case IUIReward.eRewardType.E_XP: 
				break;
			case IUIReward.eRewardType.E_EVOLUTION_ITEM:
			case IUIReward.eRewardType.E_SMALL_EVOLUTION_ITEM:
			case IUIReward.eRewardType.E_BIG_EVOLUTION_ITEM: 
				break;
			case IUIReward.eRewardType.E_CREATURE:;
			{
				break;
			}
            case IUIReward.eRewardType.E_RUNE:
            {
				RuneManager.TRune lRune = RuneManager.Instance.getRune(_sku);
				if(lRune != null) {
					RuneManager.TRuneRarity lRarity = RuneManager.Instance.getRarity(lRune.RaritySku);
					if(lRarity != null) {
                        if(lRarity.SortingOrder == 1) {
                            __tint(_t, UIUtils.hexStrtoColor("ffffff"));
                        } else if(lRarity.SortingOrder == 2){
                            __tint(_t, UIUtils.hexStrtoColor("ff7e00"));
                        } else if(lRarity.SortingOrder == 3){
							__tint(_t, UIUtils.hexStrtoColor("ffa200"));
                        } else if(lRarity.SortingOrder == 4){
							__tint(_t, UIUtils.hexStrtoColor("3beaff"));
                        } else if(lRarity.SortingOrder == 5){
							__tint(_t, UIUtils.hexStrtoColor("c53bff"));
                        }
					}
				}
				break;
			}
			case IUIReward.eRewardType.E_POTION:
			{
				PotionsManager.TPotionUsage lPotion = PotionsManager.Instance.get( _sku );
				if(lPotion != null) {
					switch( lPotion.Size ) {
					case PotionsManager.eSize.E_BIG:
						__tint(_t, UIUtils.hexStrtoColor("c53bff"));
						break;
					case PotionsManager.eSize.E_MEDIUM:
						__tint(_t, UIUtils.hexStrtoColor("ffa200"));
						break;
					case PotionsManager.eSize.E_SMALL:
						__tint(_t, UIUtils.hexStrtoColor("30ff00"));
						break;
					}
				}
				break;
			}
			case IUIReward.eRewardType.E_BIG_POTION:
				__tint(_t, UIUtils.hexStrtoColor("c53bff"));
				break;
			case IUIReward.eRewardType.E_MEDIUM_POTION:
				__tint(_t, UIUtils.hexStrtoColor("ffa200"));
				break;
			case IUIReward.eRewardType.E_SMALL_POTION:
				__tint(_t, UIUtils.hexStrtoColor("30ff00"));
				break;
            case IUIReward.eRewardType.E_GATCHA_CHEST:
				__tint(_t, UIUtils.hexStrtoColor("ffa200"));
				break;
			case IUIReward.eRewardType.E_GATCHA_STONE:
			{
				GatchaManager.TCreature lStone = GatchaManager.Instance.getStone( _sku );
				if(lStone != null) {
					switch( lStone.StoneType ) {
						case GatchaManager.eRewardSize.E_BIG:
							__tint(_t, UIUtils.hexStrtoColor("c53bff"));
							break;
						case GatchaManager.eRewardSize.E_MEDIUM:
							__tint(_t, UIUtils.hexStrtoColor("ffa200"));
							break;
						case GatchaManager.eRewardSize.E_SMALL:
							__tint(_t, UIUtils.hexStrtoColor("30ff00"));
							break;
					}
				}
				break;
			}
		}
	}
}
/// <summary>
/// Configures this widget in one pass over GetComponentsInChildren&lt;Transform&gt;(), which
/// includes this object and skips inactive descendants. Each Transform takes at most one branch of
/// the else-if chain, chosen by exact name plus the required component. Icons are collected during
/// the pass and filled after it; the name key and type are stored before translate runs, because
/// translate reads them. _sku defaults to empty, which only matters for types that look it up.
/// </summary>
public void configure(IUIReward.eRewardType _rewardType, int _amount, string _name, string _sku = "")
{
	// Stays null when no Icon child with a RawImage exists, which skips icon loading entirely.
	List<GameObject> t = null;
	foreach(Transform lTransform in gameObject.GetComponentsInChildren<Transform>())
	{
		if(lTransform.name == "Icon" && lTransform.GetComponent<RawImage>() != null)
		{
			if(t == null)
			{
				t = new List<GameObject>();
			}
			t.Add (lTransform.gameObject);
		}
		else if(lTransform.name == "Amount" && lTransform.GetComponent<Text>() != null)
		{
			// Amount is shown through int.ToString with no formatting, for example 1500 becomes
			// "1500".
			lTransform.GetComponent<Text>().text = _amount.ToString();
		}
		else if(lTransform.name == "Name" && lTransform.GetComponent<Text>() != null)
		{
			// Only the reference is kept here; the label text is written by translate at the end.
			mGOName = lTransform.gameObject;
		}
		else if(lTransform.name == "Description" && lTransform.GetComponent<Text>() != null)
		{
			mGODesc = lTransform.gameObject;
		}
		else if(lTransform.name == "FXRays" && lTransform.GetComponent<Image>() != null)
		{
			// Tints are applied while walking, so they use the new type even though mType is
			// assigned only after the loop.
			tintMainRays(_rewardType, lTransform.gameObject, _sku);
		}
		else if(lTransform.name == "FXRays2" && lTransform.GetComponent<Image>() != null) 
		{
			tintSecondaryRays(_rewardType, lTransform.gameObject, _sku);
		}
		else if(lTransform.name == "Flag" && lTransform.GetComponent<RawImage>() != null)
		{
			__tintFlag(_rewardType, lTransform.gameObject, _sku);
		}
	}
	
	mName = _name;
	mType = _rewardType;
	if(t != null) {
		__loadIcon(_rewardType, t, _sku);
	}
	
	// Must follow the mName assignment, otherwise the label would show the translation of the
	// previous key.
	translate();
}
/// <summary>
/// Static variant for any GameObject. Unlike configure it stores no name or description, hides
/// Amount for creature and rune rewards, and restarts UIFXRotateTo on each ray layer after tinting
/// it. _go must be non-null.
/// </summary>
public static void configureExternal(GameObject _go, IUIReward.eRewardType _rewardType, int _amount, string _name = "", string _sku = "")
{
	List<GameObject> t = null;
	foreach(Transform lTransform in _go.GetComponentsInChildren<Transform>())
	{
		if(lTransform.name == "Icon" && lTransform.GetComponent<RawImage>() != null)
		{
			if(t == null)
			{
				t = new List<GameObject>();
			}
			t.Add (lTransform.gameObject);
		}
		else if(lTransform.name == "Amount" && lTransform.GetComponent<Text>() != null)
		{
			lTransform.GetComponent<Text>().text = _amount.ToString();
			// Amount is hidden for creature and rune rewards and shown for all others. Because the
			// child lookup skips inactive objects, an Amount hidden here is not reached by a later
			// configureExternal or setAmount on the same hierarchy, so it stays hidden.
			lTransform.gameObject.SetActive(_rewardType != IUIReward.eRewardType.E_CREATURE && _rewardType != IUIReward.eRewardType.E_RUNE);
		}
		else if(lTransform.name == "FXRays" && lTransform.GetComponent<Image>() != null)
		{
			tintMainRays(_rewardType, lTransform.gameObject, _sku);
            if(lTransform.GetComponent<UIFXRotateTo>() != null) {
                // The rotation effect is started with an empty string argument once the rays have
                // their color.
                lTransform.GetComponent<UIFXRotateTo>().execute(string.Empty);
            }
		}
		else if(lTransform.name == "FXRays2" && lTransform.GetComponent<Image>() != null) 
		{
			tintSecondaryRays(_rewardType, lTransform.gameObject, _sku);
            if(lTransform.GetComponent<UIFXRotateTo>() != null) {
                lTransform.GetComponent<UIFXRotateTo>().execute(string.Empty);
            }
		}
		else if(lTransform.name == "Flag" && lTransform.GetComponent<RawImage>() != null)
		{
			__tintFlag(_rewardType, lTransform.gameObject, _sku);
		}
	}
	
	if(t != null) {
		__loadIcon(_rewardType, t, _sku);
	}
}
/// <summary>
/// Processed-reward variant that sets only the icon and amount; ray and flag tints are not touched
/// and keep whatever colors they had. Amount visibility follows the same creature and rune rule as
/// the other overload.
/// </summary>
public static void configureExternal(GameObject _go, IProcessedReward _reward)
{
	List<GameObject> t = null;
	foreach(Transform lTransform in _go.GetComponentsInChildren<Transform>()) {
		if(lTransform.name == "Icon" && lTransform.GetComponent<RawImage>() != null) {
			if(t == null) {
				t = new List<GameObject>();
			}
			t.Add (lTransform.gameObject);
		} else if(lTransform.name == "Amount" && lTransform.GetComponent<Text>() != null) {
			lTransform.GetComponent<Text>().text = _reward.Amount.ToString();
			lTransform.gameObject.SetActive(_reward.Type != IUIReward.eRewardType.E_CREATURE && _reward.Type != IUIReward.eRewardType.E_RUNE);
		}
	}
	
	if(t != null) {
		// Uses the processed overload, so the sku comes from the reward's typed subclass and the
		// cast precondition there applies.
		__loadIcon(_reward, t);
	}
}
/// <summary>
/// Rewrites every active Amount text under this widget without touching icons, tints, visibility or
/// the stored type.
/// </summary>
public void setAmount(int _amount)
{
	foreach(Transform lTransform in gameObject.GetComponentsInChildren<Transform>())
	{
		if(lTransform.name == "Amount" && lTransform.GetComponent<Text>() != null)
		{
			lTransform.GetComponent<Text>().text = _amount.ToString();
		}
	}
}
public override void clone(GameObject _go)
{
}
/// <summary>
/// Rebuilds the label texts from stored state and can run again after configure: Name gets the
/// translation of mName and Description is emptied. Before any configure both references are null
/// and nothing changes.
/// </summary>
public override void translate()
{
	if(mGOName != null) {
		mGOName.GetComponent<Text>().text = TranslationsManager.Instance.get(mName);
	}
	if(mGODesc != null) {
		mGODesc.GetComponent<Text>().text = string.Empty;
	}
}
}
