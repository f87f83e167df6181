/*
 * One row in the trade offers list. configure keeps the offer, scans named children and writes the
 * player name. It places a circular card for the offered creature and a wanted-creature prefab in
 * each of the WantedCreature1 to WantedCreature3 slots. Update then rewrites the remaining-time
 * label every frame from the stored offer, so changes to its LeftTime show without reconfiguring.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScreenTradeSystemTradeItem : IScrollBoxItem
{
	//-----------------------------------------------
	// Attributes
	//-----------------------------------------------
	private GameObject mGOPlayerName;
	private GameObject mGOLeftTime;
	private GameObject mGOOfferedCreature;
	/// <summary>
	/// Filled in hierarchy order during configure, and rebuilt on each call.
	/// </summary>
	private List<GameObject> mGOWantedCreatures;

	private ManagerTrades.TTradeOffer mTradeOffer;

	//-----------------------------------------------
	// Methods
	//-----------------------------------------------
	
	private void __configOfferedCreature(GameObject _offeredCreatureAnchor)
	{
		if(_offeredCreatureAnchor != null)
		{
			GameObject GOOfferedCard = (GameObject)Resources.Load("UI/Prefabs/Screens & Popups/CreatureCircularCard");
			
			if(GOOfferedCard != null)
			{
				GOOfferedCard = UnityEngine.Object.Instantiate(GOOfferedCard);
				
				// worldPositionStays is false, so the card keeps the prefab's local layout inside
				// the anchor.
				GOOfferedCard.transform.SetParent(_offeredCreatureAnchor.transform, false);
				
				GOOfferedCard.GetComponent<ListCreatureCircularCard>().setUp(mTradeOffer.OfferedCreatureSku, CreatureStats.eMode.E_CLASS_ELEMENT_LEVEL, false, false);
				GOOfferedCard.GetComponent<ListCreatureCircularCard>().StatsVisible = false;
			}
		}
	}

	private void __configWantedCreature(GameObject _wantedCreatureAnchor, int _idx)
	{
		// The index picks the entry in WantedCreatureSkus. 0, 1 and 2 match the WantedCreature1, 2
		// and 3 slots, and any other value adds nothing.
		if(_wantedCreatureAnchor != null && _idx >= 0 && _idx < 3)
		{
			GameObject GOWantedCreature = (GameObject)Resources.Load("UI/Screens/ScreenTradeSystem Items/ScreenTradeSystemWantedCreature");
			
			if(GOWantedCreature != null)
			{
				GOWantedCreature = GameObject.Instantiate(GOWantedCreature);
				
				GOWantedCreature.transform.SetParent(_wantedCreatureAnchor.transform, false);

				GOWantedCreature.GetComponent<ScreenTradeSystemWantedCreature>().configure(mTradeOffer.WantedCreatureSkus[_idx]);
			}
		}
	}

	/// <summary>
	/// Set item params.
	/// </summary>
	/// <param name="_tradeOffer">Trade offer to show.</param>
	public void configure(ManagerTrades.TTradeOffer _tradeOffer)
	{
		mTradeOffer = _tradeOffer;

		mGOWantedCreatures = new List<GameObject>();

		Transform[] childs = gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0; i < childs.Length; i++)
		{
			if(childs[i].name == "PlayerName")
			{
				// Uses the first Text found under PlayerName, including on the PlayerName object
				// itself.
				childs[i].gameObject.GetComponentInChildren<Text>().text = _tradeOffer.PlayerName;
			}
			else if(childs[i].name == "OfferedCreature")
			{	
				mGOOfferedCreature = childs[i].gameObject;
				__configOfferedCreature(childs[i].gameObject);
			}
			else if(childs[i].name == "WantedCreature1")
			{	
				mGOWantedCreatures.Add(childs[i].gameObject);
				__configWantedCreature(childs[i].gameObject, 0);
			}
			else if(childs[i].name == "WantedCreature2")
			{		
				mGOWantedCreatures.Add(childs[i].gameObject);
				__configWantedCreature(childs[i].gameObject, 1);
			}
			else if(childs[i].name == "WantedCreature3")
			{		
				mGOWantedCreatures.Add(childs[i].gameObject);
				__configWantedCreature(childs[i].gameObject, 2);
			}
			else if(childs[i].name == "TimeRemaining")
			{		
				mGOLeftTime = childs[i].gameObject;
			}
		}
	}

	private void Update()
	{
		if(mGOLeftTime != null)
		{
			// The long cast truncates LeftTime toward zero before GetHMS formats it.
			mGOLeftTime.GetComponent<Text>().text = TimeUtils.GetHMS ((long)mTradeOffer.LeftTime);
		}
	}
	
	public override void clone(GameObject _go)
	{
		// Reuses the same offer object, not a copy, so both rows show the same remaining time.
		configure (_go.GetComponent<ScreenTradeSystemTradeItem>().mTradeOffer);
	}

	public override void translate()
	{

	}
}
