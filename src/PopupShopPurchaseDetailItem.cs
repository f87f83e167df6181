/*
 * A purchase-detail row that shows one reward as an amount next to its icon. setUp picks the icon
 * from the reward type and passes it to __set with the amount as text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupShopPurchaseDetailItem : IScrollBoxItem 
{
	/// <summary>
	/// Finds the children named Icon and Text, then loads the icon via
	/// UIUtils.loadRawImageKeepingHeightAR and writes the text.
	/// </summary>
	private void __set(string _text, string _itemPath)
	{
		Transform[] all = this.gameObject.GetComponentsInChildren<Transform>();		
		for (int i = 0; i < all.Length; i++)
		{
			if (all[i].name == "Icon")
				UIUtils.loadRawImageKeepingHeightAR(all[i].gameObject, _itemPath);
			else if (all[i].name == "Text")
				all[i].GetComponent<Text>().text = _text;
		}
		translate();
	}
	
	/// <summary>
	/// Returns true once the row is filled. For any other reward type it returns false and leaves
	/// the row untouched. Each case casts to the concrete reward class for its type, so a reward
	/// whose Type does not match that class throws InvalidCastException. For example, an E_HC
	/// reward with Amount 50 shows "50" with the hard currency texture.
	/// </summary>
	public bool setUp(IProcessedReward _reward)
	{	
		switch(_reward.Type)
		{
		case IUIReward.eRewardType.E_HC:
            TProcessedRewardHC hc = (TProcessedRewardHC)_reward;
			__set(hc.Amount.ToString(), Currency.getTexture(Currency.eType.E_HARD));
			break;
		case IUIReward.eRewardType.E_HC_DAILY:
            // Daily rewards use the same currency texture as their one-off versions.
            TProcessedRewardHCDaily hDaily = (TProcessedRewardHCDaily)_reward;
            __set(hDaily.Amount.ToString(), Currency.getTexture(Currency.eType.E_HARD));
			break;
		case IUIReward.eRewardType.E_SC:
            TProcessedRewardSC sc = (TProcessedRewardSC)_reward;
			__set(sc.Amount.ToString(), Currency.getTexture(Currency.eType.E_SOFT));
			break;
		case IUIReward.eRewardType.E_SC_DAILY:
            TProcessedRewardSCDaily sDaily = (TProcessedRewardSCDaily)_reward;
            __set(sDaily.Amount.ToString(), Currency.getTexture(Currency.eType.E_SOFT));
			break;
		case IUIReward.eRewardType.E_INSTANT_TICKET_DAILY:
            TProcessedRewardInstantTicketDaily iDaily = (TProcessedRewardInstantTicketDaily)_reward;
            __set(iDaily.Amount.ToString(), Currency.getTexture(Currency.eType.E_TICKETS));
			break;
		case IUIReward.eRewardType.E_ENERGY_DAILY:
            TProcessedRewardEnergyDaily eDaily = (TProcessedRewardEnergyDaily)_reward;
            __set(eDaily.Amount.ToString(), Currency.getTexture(Currency.eType.E_ENERGY));
			break;
		case IUIReward.eRewardType.E_GATCHA_STONE:
            TProcessedRewardGatchaStone stone = (TProcessedRewardGatchaStone)_reward;
            // The stone icon depends on the reward's sku, whereas the book icon is the same for
            // every book.
            __set(stone.Amount.ToString(), GatchaManager.getGatchaStoneTextureForSku(stone.Sku));
			break;
		case IUIReward.eRewardType.E_BOOK:
            TProcessedRewardBook book = (TProcessedRewardBook)_reward;
            __set(book.Amount.ToString(), EvolveItemsManager.getIconForBook());
			break;
		default:
			return false;
		}
		return true;
	}

	public override void clone(GameObject _go)
	{
	}
	
	public override void translate()
	{	
	}
}
