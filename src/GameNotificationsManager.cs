/*
 * Drives in-game notification badges and schedules the platform's local push notifications. The
 * constructor sets up the shared NotificationsManager, and translate() schedules the timed pushes
 * once the player has played level 3. UI code registers a GameObject or a callback against an
 * eNotificationType through addNotification. update(), which is expected to be called repeatedly,
 * retries translate() until it succeeds. It also re-runs __execute() at intervals; __execute()
 * recomputes each type's condition from the other managers, shows or hides every registered
 * handler, and drops handlers whose GameObject is gone.
 */
using UnityEngine;

using System.Collections.Generic;

public class GameNotificationsManager
{
	/// <summary>
	/// Each value maps to one game-state condition evaluated in the switch inside __execute();
	/// values are visited in this declaration order.
	/// </summary>
	public enum eNotificationType
	{
		E_FREE_LOTTERY,
		E_MISSIONS_OR_ACHIEVEMENTS_TO_GRANT,
		E_MISSIONS_TO_GRANT,
		E_ACHIEVEMENTS_TO_GRANT,
		E_HAVE_GATCHA,
		E_HAVE_GATCHA_CHEST,
		E_HAVE_GATCHA_STONE,
		E_HAVE_NEW_CREATURES,
		E_HAVE_NEW_INBOX_ITEM,
		E_HAVE_SPELL_POINTS
	};

	private static GameNotificationsManager sInstance = null;

	/// <summary>
	/// Registered handlers grouped by condition; a key is removed once its list no longer holds any
	/// handler with a live GameObject.
	/// </summary>
	private Dictionary<eNotificationType, List<GameNotificationHandler>> mNotifications = null;

	/// <summary>
	/// Null until the first update() call, which only records the time; later calls compare against
	/// it to throttle __execute().
	/// </summary>
	private System.DateTime? mLastTime = null;
	private readonly int SECONDS_TO_RETRY_LOGIN = 1;
	/// <summary>
	/// Set by translate() only after the level-3 check passes, so update() keeps calling
	/// translate() until pushes have been scheduled once.
	/// </summary>
	private bool mNotificationsSet = false;

	/// <summary>
	/// Private so the single instance comes from Instance; the notification system is initialised,
	/// given its icons and enabled before any scheduling call can reach it.
	/// </summary>
	private GameNotificationsManager()
	{
		NotificationsManager.SharedInstance.Initialise();
		NotificationsManager.SharedInstance.SetNotificationIcons(string.Empty, "push_notifications", 0xFF39ACE4);
		NotificationsManager.SharedInstance.SetNotificationsEnabled(true);
		this.mNotifications = new Dictionary<eNotificationType, List<GameNotificationHandler>>();
	}

	/// <summary>
	/// Lazily creates the singleton on first access, which also triggers the NotificationsManager
	/// setup in the constructor.
	/// </summary>
	public static GameNotificationsManager Instance
	{
		get
		{
			if(GameNotificationsManager.sInstance == null)
			{
				GameNotificationsManager.sInstance = new GameNotificationsManager();
			}

			return GameNotificationsManager.sInstance;
		}
	}

    /// <summary>
    /// Does nothing unless both the HC and SC buildings exist and carry a RateCurrency; a
    /// _fakeSeconds of -1 means derive the delay, any other value is used as the delay directly.
    /// </summary>
    public void setBuildingFullNotification(int _fakeSeconds = -1)
    {
		if(PlayerProfile.Instance.HCBuilding != null && PlayerProfile.Instance.HCBuilding.GetComponent<RateCurrency>() != null && PlayerProfile.Instance.SCBuilding != null && PlayerProfile.Instance.SCBuilding.GetComponent<RateCurrency>() != null)
		{
			if(_fakeSeconds == -1)
			{
				// Takes the smaller of the two SecondsLeft values, so with 300 and 1200 the push
				// fires at 300 seconds, when the first building fills.
				double largestTime = Mathf.Min((float)PlayerProfile.Instance.HCBuilding.GetComponent<RateCurrency>().SecondsLeft, (float)PlayerProfile.Instance.SCBuilding.GetComponent<RateCurrency>().SecondsLeft);

				NotificationsManager.SharedInstance.ScheduleNotification(
					"LN_BUILDING_FULL",						// id
					TranslationsManager.Instance.get("TID_LN_BUILDING_FULL"),		// message
					TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),	// action
					(int)largestTime);						// seconds
			}
			else
			{
				NotificationsManager.SharedInstance.ScheduleNotification(
					"LN_BUILDING_FULL",							// id
					TranslationsManager.Instance.get("TID_LN_BUILDING_FULL"),		// message
					TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),	// action
					_fakeSeconds);						// seconds
			}
		}
    }

	/// <summary>
	/// Same building preconditions and -1 sentinel as setBuildingFullNotification, but under a
	/// different notification id.
	/// </summary>
	public void setAllBuildingsFullNotification(int _fakeSeconds = -1)
    {
		if(PlayerProfile.Instance.HCBuilding != null && PlayerProfile.Instance.HCBuilding.GetComponent<RateCurrency>() != null && PlayerProfile.Instance.SCBuilding != null && PlayerProfile.Instance.SCBuilding.GetComponent<RateCurrency>() != null)
		{
			if(_fakeSeconds == -1)
			{
				// Takes the larger SecondsLeft, so with 300 and 1200 the push fires at 1200
				// seconds, when both buildings are full.
				double largestTime = Mathf.Max((float)PlayerProfile.Instance.HCBuilding.GetComponent<RateCurrency>().SecondsLeft, (float)PlayerProfile.Instance.SCBuilding.GetComponent<RateCurrency>().SecondsLeft);

				NotificationsManager.SharedInstance.ScheduleNotification(
					"LN_ALL_BUILDINGS_FULL",						// id
					TranslationsManager.Instance.get("TID_LN_ALL_BUILDINGS_FULL"),		// message
					TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),	// action
					(int)largestTime);						// seconds
			}
			else
			{
				NotificationsManager.SharedInstance.ScheduleNotification(
					"LN_ALL_BUILDINGS_FULL",						// id
					TranslationsManager.Instance.get("TID_LN_ALL_BUILDINGS_FULL"),		// message
					TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),	// action
					_fakeSeconds);						// seconds
			}
		}
    }

	/// <summary>
	/// Without a fake delay, the delay is FreebiesManager's remaining time for the free gatcha
	/// stone, narrowed from long to int.
	/// </summary>
	public void setFreeGatchaStoneAvailableNotification(int _fakeSeconds = -1)
    {
		if(_fakeSeconds == -1)
		{
			long remainingTime = FreebiesManager.Instance.getRemainingTime(FreebiesManager.eType.E_GATCHA_STONE);

			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_FREE_STONE_GATCHA_AVAILABLE",			// id
			TranslationsManager.Instance.get("TID_LN_FREE_STONE_GATCHA_AVAILABLE"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)remainingTime);			// seconds
		}
		else
		{
			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_FREE_STONE_GATCHA_AVAILABLE",			// id
			TranslationsManager.Instance.get("TID_LN_FREE_STONE_GATCHA_AVAILABLE"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			_fakeSeconds);			// seconds
		}
    }

	/// <summary>
	/// Schedules five pushes under distinct ids at 1, 4, 7, 14 and 30 times
	/// TimeUtils.DAY_TO_SECONDS after the call.
	/// </summary>
	public void setInactivityNotifications(int _fakeSeconds = -1)
    {
		if(_fakeSeconds == -1)
		{
			double dayToSecond = TimeUtils.DAY_TO_SECONDS;

			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_1",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_1"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)dayToSecond);					// seconds

			// The cast applies to dayToSecond before the multiplication, so the product is
			// computed in int arithmetic.
			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_2",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_2"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)dayToSecond * 4);					// seconds

			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_3",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_3"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)dayToSecond * 7);					// seconds

			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_4",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_4"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)dayToSecond * 14);					// seconds

			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_5",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_5"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)dayToSecond * 30);					// seconds

		}
		else
		{
			// In fake mode all five inactivity pushes share the same delay instead of being spread
			// over days.
			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_1",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_1"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)_fakeSeconds);					// seconds

			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_2",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_2"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)_fakeSeconds);					// seconds

			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_3",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_3"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)_fakeSeconds);					// seconds

			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_4",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_4"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)_fakeSeconds);					// seconds

			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_INACTIVITY_5",					// id
			TranslationsManager.Instance.get("TID_LN_INACTIVITY_5"),	// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			(int)_fakeSeconds);					// seconds
		}
    }

	/// <summary>
	/// Without a fake delay, a push is scheduled only when more than 30% of the refill maximum is
	/// missing.
	/// </summary>
	public void setEnergyFull(int _fakeSeconds = -1)
    {
		if(_fakeSeconds == -1)
		{
			float energyDiff = AvatarManager.Instance.MaxRefillEnergy - (float)PlayerProfile.Instance.getCurrency(Currency.eType.E_ENERGY);
			// Example: max 100 and current energy 60 give energyDiff 40 and perc 0.4, which
			// passes; at energy 75, perc is 0.25 and nothing is scheduled.
			float perc = energyDiff / AvatarManager.Instance.MaxRefillEnergy;

			if(perc > 0.30f)
			{
				// Seconds to refill is the missing energy divided by the energy building's rate;
				// 40 missing at 0.5 per second gives 80 seconds, truncated by the long cast.
				long remainingTime = (long)(energyDiff / PlayerProfile.Instance.EnergyBuilding.GetComponent<RateCurrency>().ResourcesPerSecond);

				NotificationsManager.SharedInstance.ScheduleNotification(
				"LN_ENERGY_FULL",					// id
				TranslationsManager.Instance.get("TID_LN_ENERGY_FULL"),		// message
				TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
				(int)remainingTime);					// seconds
			}
		}
		else
		{
			NotificationsManager.SharedInstance.ScheduleNotification(
			"LN_ENERGY_FULL",					// id
			TranslationsManager.Instance.get("TID_LN_ENERGY_FULL"),		// message
			TranslationsManager.Instance.get("TID_NOTIFICATION_ACTION"),		// action
			_fakeSeconds);					// seconds
		}
    }

	/// <summary>
	/// Schedules every timed push in one pass and marks the work done; before level 3 has been
	/// played it does nothing and leaves mNotificationsSet false.
	/// </summary>
	public void translate()
    {
        if(LevelManager.Instance.hasPlayedLevel(3))
		{
			this.setBuildingFullNotification();
			this.setAllBuildingsFullNotification();
			this.setFreeGatchaStoneAvailableNotification();
			this.setInactivityNotifications();
            this.setEnergyFull();

            this.mNotificationsSet = true;
		}
    }

	/// <summary>
	/// Schedules every push with short staggered delays of 10 to 18 seconds, bypassing the derived
	/// times (the building ones still need both buildings present).
	/// </summary>
	public void fakeNotifications()
	{
		this.setBuildingFullNotification(10);	// 10 seconds
		this.setAllBuildingsFullNotification(12);
		this.setFreeGatchaStoneAvailableNotification(14);
		this.setInactivityNotifications(16);
        this.setEnergyFull(18);
	}

	/// <summary>
	/// Registers a handler that controls the child named "Notification" under _go; the handler is
	/// created even if no such child exists, and is then pruned by the immediate __execute().
	/// </summary>
	public void addNotification(eNotificationType _notificationType, GameObject _go)
	{
		if(_go != null && this.mNotifications != null)
		{
			if(!this.mNotifications.ContainsKey(_notificationType))
			{
				this.mNotifications.Add(_notificationType, new List<GameNotificationHandler>());
			}

			GameNotificationHandler gameNotificationHandler = new GameNotificationHandler();
			this.mNotifications[_notificationType].Add(gameNotificationHandler);

			gameNotificationHandler.addAction(_go);

			// Evaluating right away gives the new handler the current state without waiting for
			// the next throttled update().
			this.__execute();
		}
    }

	/// <summary>
	/// Registers a handler that reports the condition through _callback; if _go is null the handler
	/// stores nothing and is pruned by the following __execute().
	/// </summary>
	public void addNotification(eNotificationType _notificationType, System.Action<bool> _callback, GameObject _go)
	{
		if(_callback != null && this.mNotifications != null)
		{
			if(!this.mNotifications.ContainsKey(_notificationType))
			{
				this.mNotifications.Add(_notificationType, new List<GameNotificationHandler>());
			}

			GameNotificationHandler gameNotificationHandler = new GameNotificationHandler();
			this.mNotifications[_notificationType].Add(gameNotificationHandler);

			gameNotificationHandler.addAction(_callback, _go);

			this.__execute();
		}
    }

	/// <summary>
	/// Recomputes each registered condition, pushes the result to its handlers and removes keys
	/// whose handlers are all gone.
	/// </summary>
	private void __execute()
	{
		if(this.mNotifications != null)
		{
			List<eNotificationType> toRemove = new List<eNotificationType>();

			// Iterates enum values rather than dictionary keys, so types with no registrations are
			// skipped by the ContainsKey check.
			foreach(eNotificationType key in System.Enum.GetValues(typeof(eNotificationType)))
			{
				if(this.mNotifications.ContainsKey(key) && this.mNotifications[key] != null)
				{
					bool active = false;
	            	switch(key)
	            	{
		            	case eNotificationType.E_FREE_LOTTERY:
		            	{
		                	active = FreebiesManager.Instance.isFree(FreebiesManager.eType.E_LOTTERY);

							break;
		            	}

		            	case eNotificationType.E_MISSIONS_OR_ACHIEVEMENTS_TO_GRANT:
		            	{
		                	active = MissionsManager.Instance.haveToCollect(IMission.eMissionType.E_ACHIEVEMENT, false)
			            	        || MissionsManager.Instance.haveToCollect(IMission.eMissionType.E_MISSION, false);

		                	break;
		            	}
			
		            	case eNotificationType.E_MISSIONS_TO_GRANT:
		            	{
		                	active = MissionsManager.Instance.haveToCollect(IMission.eMissionType.E_MISSION, false);

							break;
		            	}

		            	case eNotificationType.E_ACHIEVEMENTS_TO_GRANT:
		            	{
		                	active = MissionsManager.Instance.haveToCollect(IMission.eMissionType.E_ACHIEVEMENT, false);

		                	break;
		            	}
			
				    	case eNotificationType.E_HAVE_GATCHA:
				    	{
						    active = FreebiesManager.Instance.isFree(FreebiesManager.eType.E_GATCHA_CHEST) || FreebiesManager.Instance.isFree(FreebiesManager.eType.E_GATCHA_STONE)
						             || GatchaManager.Instance.countObtainedChest() > 0 || GatchaManager.Instance.countObtainedStone() > 0 || GatchaManager.Instance.countEnoughObtainedStonePart() > 0;

							break;
				    	}
			
			        	case eNotificationType.E_HAVE_GATCHA_CHEST:
			        	{
				        	active = FreebiesManager.Instance.isFree(FreebiesManager.eType.E_GATCHA_CHEST) || GatchaManager.Instance.countObtainedChest() > 0;

				        	break;
			        	}

			        	case eNotificationType.E_HAVE_GATCHA_STONE:
			        	{
				        	active = FreebiesManager.Instance.isFree(FreebiesManager.eType.E_GATCHA_STONE) || GatchaManager.Instance.countObtainedStone() > 0 || GatchaManager.Instance.countEnoughObtainedStonePart() > 0;
					
				        	break;
			        	}

						case eNotificationType.E_HAVE_NEW_CREATURES:
						{
							active = PersistenceManager.Instance.NewCreatures;

							break;
						}

						case eNotificationType.E_HAVE_NEW_INBOX_ITEM:
						{
							InboxTray tray = InboxManager.Instance.getTray(InboxManager.eInboxCategory.E_GIFT);
							active = tray != null && tray.Count > 0;

							break;
						}

			        	case eNotificationType.E_HAVE_SPELL_POINTS:
						{
							active = PlayerProfile.Instance.getCurrency(Currency.eType.E_SPELL_POINTS) > 0;

							break;
						}
	            	}

					// Pruning before launching means no handler with a destroyed or missing
					// GameObject is asked to show or hide.
					this.mNotifications[key].RemoveAll(h => h.needsToRemove());

					// launch and unlaunch are idempotent per handler, so repeating this every pass
					// only triggers work on a state change.
					if(active)
					{
						foreach(GameNotificationHandler gameNotificationHandler in this.mNotifications[key])
			            {
			                gameNotificationHandler.launch();
			            }
		            }
					else
					{
						foreach(GameNotificationHandler gameNotificationHandler in this.mNotifications[key])
						{
							gameNotificationHandler.unlaunch();
						}
					}

					// Since pruning already ran, this stays true only when the list is empty, or
					// when a handler lost its GameObject during the launch or unlaunch above.
					bool needsToRemove = true;
					foreach(GameNotificationHandler gameNotificationHandler in this.mNotifications[key])
					{
						if(!gameNotificationHandler.needsToRemove())
						{
							needsToRemove = false;

							break;
						}
					}

					if(needsToRemove)
					{
						toRemove.Add(key);
					}
				}
			}

			// Keys are collected during the pass and removed after it finishes.
			foreach(eNotificationType key in toRemove)
			{
				this.mNotifications.Remove(key);
			}
		}
	}

	/// <summary>
	/// The first call only stamps mLastTime; later calls run __execute() once the measured gap
	/// exceeds SECONDS_TO_RETRY_LOGIN and restamp the time.
	/// </summary>
	public void update()
	{
		if(!this.mNotificationsSet)
		{
			this.translate();
		}

		if(this.mLastTime == null)
		{
			this.mLastTime = System.DateTime.Now;
		}
		else
		{
			System.DateTime currTime = System.DateTime.Now;
			System.TimeSpan diff = currTime - this.mLastTime.Value;

			// TimeSpan.Seconds is the seconds component (0 to 59) of the difference, not the total
			// elapsed seconds.
			if(diff.Seconds > this.SECONDS_TO_RETRY_LOGIN)
			{
				this.mLastTime = System.DateTime.Now;

				this.__execute();
			}
		}
	}
	
	/// <summary>
	/// Binds one condition to either a callback or a CanvasGroup's alpha and remembers the last
	/// state it applied, so repeats are ignored.
	/// </summary>
	private class GameNotificationHandler
	{
		public GameNotificationHandler()
		{
		}

		/// <summary>
		/// Searches _go and all its descendants for the first Transform named exactly
		/// "Notification"; if none is found mGO stays null.
		/// </summary>
		public void addAction(GameObject _go)
		{
			if(_go != null)
			{
				Transform[] allChildrens = _go.GetComponentsInChildren<Transform>();
                foreach(Transform child in allChildrens)
                {
                    if(child.name == "Notification")
                    {
                    	this.mGO = child.gameObject;

						break;
                    }
                }
			}
		}

		/// <summary>
		/// The callback and the GameObject are stored only as a pair; if either is null, neither is
		/// kept.
		/// </summary>
		public void addAction(System.Action<bool> _callback, GameObject _go)
		{
			if(_callback != null && _go != null)
			{
				this.mCallback = _callback;
				this.mGO = _go;
			}
		}

		/// <summary>
		/// A callback takes precedence over the GameObject; with a GameObject alone the CanvasGroup
		/// alpha is set to 1 to show it.
		/// </summary>
		public void launch()
		{
			if(this.mState != eState.E_LAUNCHED)
			{
				bool hasAnyListener = false;
				if(this.mCallback != null)
				{
					hasAnyListener = true;

					this.mCallback(true);
				}
				else if(this.mGO != null)
				{
					this.mGO.GetComponent<CanvasGroup>().alpha = 1.0f;

					hasAnyListener = true;
				}

				// The state changes only when something was notified, so a handler with neither
				// target retries on every pass.
				if(hasAnyListener)
				{
					this.mState = eState.E_LAUNCHED;
				}
			}
		}

		/// <summary>
		/// Mirror of launch: the callback receives false, or the CanvasGroup alpha goes to 0 to
		/// hide the target.
		/// </summary>
		public void unlaunch()
		{
			if(this.mState != eState.E_UNLAUNCHED)
			{
				bool hasAnyListener = false;
				if(this.mCallback != null)
				{
					this.mCallback(false);

					hasAnyListener = true;
				}
				else if(this.mGO != null)
				{
					this.mGO.GetComponent<CanvasGroup>().alpha = 0.0f;

					hasAnyListener = true;
				}

				if(hasAnyListener)
				{
					this.mState = eState.E_UNLAUNCHED;
				}
			}
		}

		/// <summary>
		/// Relies on Unity's null comparison, so a destroyed GameObject also counts as missing.
		/// </summary>
		public bool needsToRemove()
		{
			if(this.mGO == null)
			{
				return true;
			}

			return false;
		}

		private enum eState
		{
			E_UNINIT = 0,
			E_UNLAUNCHED,
			E_LAUNCHED
		};

		/// <summary>
		/// Starts at E_UNINIT so the first launch or unlaunch always acts, whichever comes first.
		/// </summary>
		private eState mState = eState.E_UNINIT;
        private GameObject mGO = null;
        private System.Action<bool> mCallback = null;
	}
}
