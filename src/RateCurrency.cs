/*
 * Wraps one resource building so UI and game code can read its collection state. When setUp has
 * not supplied a building, it returns fallback values: Max 1, one resource per second, not full,
 * and zero seconds. addTime fast-forwards elapsed time one collection cycle at a time. When
 * auto-refill is on, Update moves a full building's energy into the player profile, pauses the
 * building at the energy cap, and resumes it once the player drops below the cap.
 */
using UnityEngine;

public class RateCurrency: MonoBehaviour
{
	private CityBuildingManager.TResourcesBuilding mBuilding = null;
	private bool mAutoRefill = false;
	private long mLastAmount = -1;
	public void startCollecting()
	{
		if (mBuilding != null)
			mBuilding.startCollecting();
	}


	public int Max
	{
		get
		{
			if (mBuilding != null)
				return mBuilding.Max;
			else
				return 1;
		}
	}

	public float ResourcesPerSecond
	{
		get
		{
			if (mBuilding != null)
				return mBuilding.ResourcesPerSecond;
			else
				return 1f;
		}
	}

	public bool IsFull
	{
		get
		{
			if (mBuilding != null)
				return mBuilding.IsFull;
			else
				return false;
		}
	}
	public int CurrentAmount
	{
		get
		{
			if (mBuilding != null)
				return mBuilding.CurrentAmount;
			else
				return 0;
		}
	}

	public double SecondsLeft
	{
		get
		{
			if (mBuilding != null)
				return mBuilding.SecondsLeft;
			else
				return 0d;
		}
		set
		{
			if (mBuilding != null)
				mBuilding.SecondsLeft = value;
		}
	}

	public double MaxSeconds
	{
		get
		{
			if (mBuilding != null)
				return mBuilding.MaxSeconds;
			else
				return 0;
		}
	}

	public bool Enabled
	{
		set
		{
			if (mBuilding != null)
				mBuilding.Enabled = value;
		}
	}


	public void setUp(CityBuildingManager.TResourcesBuilding _building, bool _autoRefill)
	{
		mBuilding = _building;
		mAutoRefill = _autoRefill;
		// -1 differs from any non-negative SecondsLeft, so the first Update after setUp sends a
		// notification.
		mLastAmount = -1;
	}

	public void addTime(double _seconds)
	{
		if (mBuilding != null)
		{
			double s = _seconds;
			// Each pass treats one cycle as completed: it subtracts MaxSeconds from the remaining
			// time and calls addMax. It repeats while the remainder exceeds the current
			// SecondsLeft and the building is enabled, so disabling at the energy cap ends the
			// loop early.
			while(  s > SecondsLeft &&  mBuilding.Enabled)
			{
				// Only E_ENERGY buildings credit currency here; other types still step through
				// cycles without paying out.
				if (mBuilding.CurrencyType == Currency.eType.E_ENERGY)
				{
					float maxEnergy = 0;

					switch (mBuilding.CurrencyType)
					{
					case Currency.eType.E_ENERGY:
						maxEnergy = AvatarManager.Instance.MaxRefillEnergy;
						break;
					case Currency.eType.E_PVP_ENERGY:
						maxEnergy = PlayerProfile.Instance.MaxPVPEnergy;
						break;
					}

					double current = PlayerProfile.Instance.getCurrency(mBuilding.CurrencyType);
					int total = mBuilding.Max;
					// The payout is clipped to the cap. With a cap of 100, 95 held and Max 10,
					// only 5 is added and the building is disabled. Landing exactly on 100 also
					// disables it.
					if (current + total < maxEnergy)
					{
						PlayerProfile.Instance.incCurrency(mBuilding.CurrencyType, total);
					}
					else if (current + total == maxEnergy)
					{
						PlayerProfile.Instance.incCurrency(mBuilding.CurrencyType, total);
						mBuilding.Enabled = false;
					}
					else
					{
						PlayerProfile.Instance.incCurrency(mBuilding.CurrencyType, maxEnergy - current);
						mBuilding.Enabled = false;
					}
				}
				s -= this.MaxSeconds;
				mBuilding.addMax();

			}
		}

	}
	void Update()
	{
		if (mAutoRefill && mBuilding != null)
		{
			float maxEnergy = 0;
			
			switch (mBuilding.CurrencyType)
			{
			case Currency.eType.E_ENERGY:
				maxEnergy = AvatarManager.Instance.MaxRefillEnergy;
				break;
			case Currency.eType.E_PVP_ENERGY:
				maxEnergy = PlayerProfile.Instance.MaxPVPEnergy;
				break;
			}
			double current = PlayerProfile.Instance.getCurrency(mBuilding.CurrencyType);
			int total = mBuilding.Max;
			if (mBuilding.Enabled)
			{
				// Energy is paid out only when the building is full, so the whole Max is credited
				// at once.
				if (mBuilding.IsFull)
				{
					if (mBuilding.CurrencyType == Currency.eType.E_ENERGY || mBuilding.CurrencyType == Currency.eType.E_PVP_ENERGY)
					{
						if (current + total < maxEnergy)
						{
							PlayerProfile.Instance.incCurrency(mBuilding.CurrencyType, total);
							// Below the cap the building restarts right away for the next cycle,
							// for example 85 held plus 10 gives 95 under a cap of 100.
							mBuilding.startCollecting();
						}
						else if (current + total == maxEnergy)
						{
							PlayerProfile.Instance.incCurrency(mBuilding.CurrencyType, total);
							mBuilding.Enabled = false;
						}
						else
						{
							PlayerProfile.Instance.incCurrency(mBuilding.CurrencyType, maxEnergy - current);
							mBuilding.Enabled = false;
						}
					}
				}
			}
			else
			{
				if (mBuilding.CurrencyType == Currency.eType.E_ENERGY || mBuilding.CurrencyType == Currency.eType.E_PVP_ENERGY)
				{
					// A building paused at the cap resumes only after spending takes the currency
					// below maxEnergy.
					if (current < maxEnergy)
					{
						mBuilding.Enabled = true;
						mBuilding.startCollecting();
					}
				}
			}
			// Only whole seconds are compared, so the notification call runs about once per second
			// of countdown rather than every frame.
			if (mLastAmount != (long)mBuilding.SecondsLeft)
			{
				GameNotificationsManager.Instance.setEnergyFull(-1);
				mLastAmount = (long)mBuilding.SecondsLeft;
			}
		}
	}

	


	
}
