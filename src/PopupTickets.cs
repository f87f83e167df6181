/*
 * Lets the player spend tickets and energy to collect a dungeon difficulty's instant rewards for a
 * chosen count. configure reads the difficulty sku from its parameter, finds the named child
 * widgets, wires the slider and OK button, and caps the slider at the smaller of tickets held and
 * energy divided by energy per run. update re-applies that cap whenever the profile's ticket or
 * energy balance changes. Pressing OK asks the game flow to spend both currencies; when that
 * completes, rewards are computed for the chosen count and an instant-dungeon action is
 * registered, whose completion hands copies of the rewards to the reward state, reloads map loot
 * and closes. Backing out or a forced close returns to the map detail state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopupTickets : IPopup
{
	private GameObject mGOMaxData;
	private GameObject mGOSlider;
	private GameObject mGOPotionsAmount;
	private GameObject mGOAmountInstantTickets;
	private GameObject mGOAmountEnergy;
	private string mLevelSku;
	private string mDifficultyLevelSku;
	private LevelManager.TDifficultyLevel mDifficultyLevel;
	private List<IProcessedReward> mRewards;
	/// <summary>
	/// Last ticket and energy balances read from the profile; update compares against them to
	/// decide when the slider cap must be recomputed.
	/// </summary>
	private int mTickets = 1;
	private int mEnergy = 1;
	/// <summary>
	/// Energy cost of one run. It stays 1 when configure gets an empty or unknown sku, so the
	/// division in __config still has a divisor.
	/// </summary>
	private int mEnergyPerLevel = 1;
	private int mValueSelected = 1;

	override public string NavBar {
		get { return "PopupPointNavigationBar"; }
	}
	
	override public INavBar.eItem[] NavBarComponents {
		get { return new INavBar.eItem[]{INavBar.eItem.E_CURRENCY_TICKETS, INavBar.eItem.E_CURRENCY_ENERGY}; }
	}

	override public Action BackCallback {
		get { return __no; }
	}

	override public ManagerBack.eBackSecondaryAction BackSecondaryAction {
		get { return ManagerBack.eBackSecondaryAction.E_NONE; }
	}

	private void __no()
	{
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_MAP_DETAIL, null);
		close();
	}
	
	override public bool IsFullyLoaded {
		get { return true; }
	}

	/// <summary>
	/// Slider values are truncated to int. The energy label shows count times cost, e.g. 3 runs at
	/// 5 energy per run shows 15.
	/// </summary>
	private void __sliderChanged(float _value) 
	{
		mValueSelected = (int)_value;
		if(mGOPotionsAmount!=null)
		{
			mGOPotionsAmount.GetComponentInChildren<Text>().text = mValueSelected.ToString();
		}
		if(mGOAmountInstantTickets!=null)
		{
			mGOAmountInstantTickets.GetComponent<Text>().text = mValueSelected.ToString();
		}
		if(mGOAmountEnergy!=null)
		{
			mGOAmountEnergy.GetComponent<Text>().text = (mValueSelected*mEnergyPerLevel).ToString();
		}
	}

	/// <summary>
	/// Fills the shared static list with a clone of each reward before switching to the
	/// instant-rewards state. Map loot is reloaded only if the MapDetail screen exists.
	/// </summary>
	private void __serverDone()
	{
		UIRewardsHelper.sTempRewards = new List<IProcessedReward>();
		foreach (var p in mRewards) 
		{
			UIRewardsHelper.sTempRewards.Add(p.clone());
		}
		ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_PLAY_INSTANT_TICKETS_REWARDS, null);
		if (ScreenManager.Instance.exists("MapDetail"))
		{
			ScreenManager.Instance.enqueue("MapDetail", string.Empty, UIManager.eUILayer.E_NORMAL_UI).GetComponent<ScreenMapDetail>().reloadMapLoot();
		}
		close();
	}
	
	/// <summary>
	/// Spend string has the form "name:amount;name:amount". With a cost of 5 and 3 selected it
	/// requests 15 energy and 3 tickets. An unknown sku spends nothing and the popup stays open.
	/// </summary>
	private void __playInstant()
	{
		LevelManager.TDifficultyLevel d = LevelManager.Instance.getDifficultyLevel(mDifficultyLevelSku);
		if(d!=null)
		{
			ManagerGameFlow.getThis().changeState(ManagerGameFlow.eGameState.E_SPEND, __playInstantDone, 
			                                      Currency.nameEnumToStr(Currency.eType.E_ENERGY)+":"+(d.Energy*mValueSelected).ToString()+";"+
			                                      Currency.nameEnumToStr(Currency.eType.E_TICKETS)+":"+mValueSelected.ToString());
		}
	}

	private void __playInstantDone()
	{
		LevelManager.TDifficultyLevel d = LevelManager.Instance.getDifficultyLevel(mDifficultyLevelSku);
		if(d!=null)
		{
			TrackingStatesManager.TrackRuneEcoSpent(TrackingStatesManager.eCurrency.Instant_Tickets, TrackingStatesManager.eWhere.Dungeon, mDifficultyLevelSku, (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS) + d.Energy*mValueSelected,
			                                        (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS));
		}

		// Rewards are built for the selected count. When this returns null, no action is
		// registered and the popup stays open.
		mRewards = UIRewardsHelper.getRewardsDict(mDifficultyLevel.RewardsInstant, global::IUIReward.eVictoryType.E_WIN, 0, mValueSelected);
		if(mRewards!=null)
		{
			ManagerGameFlow.getThis().addActionDungeonInstant(mDifficultyLevelSku, mValueSelected, mRewards, null,
			                                                  __serverDone);
		}
	}
	
	/// <summary>
	/// Integer division rounds down: 7 tickets, 23 energy and 5 per run give min(7, 4) = 4. With 0
	/// tickets the slider maximum is left as it was.
	/// </summary>
	private void __config()
	{
		mGOSlider.GetComponent<Slider>().minValue = 1;
		if(mTickets!=0)
		{
			int maxPossible = Mathf.Min(mTickets, mEnergy/mEnergyPerLevel);
			if(mGOMaxData!=null)
			{
				mGOMaxData.GetComponent<Text>().text = maxPossible.ToString();
			}
			if(mGOSlider!=null)
			{
				mGOSlider.GetComponent<Slider>().maxValue = maxPossible;
			}
		}
	}

	/// <summary>
	/// An empty parameter keeps the previous sku and energy cost.
	/// </summary>
	public override void configure(string _params = "")
	{
		if(_params.Length!=0)
		{
			mDifficultyLevelSku = _params;
			mDifficultyLevel = LevelManager.Instance.getDifficultyLevel(_params);
			if(mDifficultyLevel!=null)
			{
				mEnergyPerLevel = mDifficultyLevel.Energy;
			}
		}
		// Labels are collected in a first pass so they already exist when the second pass sets the
		// slider value, which can raise onValueChanged and call __sliderChanged.
		Transform[] t = gameObject.GetComponentsInChildren<Transform>();
		for(int i = 0; i < t.Length; ++i)
		{
			if(t[i].name == "PotionsAmount")
			{
				mGOPotionsAmount = t[i].gameObject;
				mGOPotionsAmount.GetComponentInChildren<Text>().text = mValueSelected.ToString();
			}
			else if(t[i].name == "AmountInstantTickets")
			{
				mGOAmountInstantTickets = t[i].gameObject;
			}
			else if(t[i].name == "AmountEnergy")
			{
				mGOAmountEnergy = t[i].gameObject;
			}
			else if(t[i].name == "Data2")
			{
				mGOMaxData = t[i].gameObject;
			}
		}
		for(int i = 0; i < t.Length; ++i)
		{
			if(t[i].name == "Slider")
			{
				mGOSlider = t[i].gameObject;
				mGOSlider.GetComponent<Slider>().onValueChanged.AddListener(__sliderChanged);
				mGOSlider.GetComponent<Slider>().value = mValueSelected;
			}
			else if(t[i].name == "Data1")
			{
				t[i].GetComponent<Text>().text = "1";
			}
			else if(t[i].name == "ButtonOk")
			{
				t[i].GetComponent<Button>().onClick.AddListener(__playInstant);
			}
		}
		// Balances are read only after the widgets are wired, so __config can set both the max
		// label and the slider cap.
		mTickets = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS);
		mEnergy = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
		__config();
	}
	
	public override void update()
	{
		// The cached ints are compared against the profile's current values, so any spend or gain
		// while open re-caps the slider.
		if(mTickets!=PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS) ||
		   mEnergy!=PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY))
		{
			mTickets = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_TICKETS);
			mEnergy = (int)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
			__config();
		}
	}
	
	public override void forceClose()
	{
		__no();
	}
	
	public override void translate()
	{
	}
}
