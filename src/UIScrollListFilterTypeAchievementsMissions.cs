/*
 * Fills a ScrollBox with achievement or mission entries, chosen by a flag fixed at construction,
 * in three blocks: entries that can be granted, then entries in progress, then completed ones.
 * __getMissions fetches the three status lists from MissionsManager and trims them by group. fill
 * turns those lists into items from asynchronously loaded prefabs, and recreateElement reruns
 * __getMissions to find where a replaced entry belongs. The remaining overrides are inert stubs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIScrollListFilterTypeAchievementsMissions : IUIScrollListFilterType 
{
	// PROPERTIES -----------------------------------------------------------
	private bool mIsMissions;
	/// <summary>
	/// The private parameterless constructor forces a choice of mode: true reads missions from
	/// MissionsManager, false reads achievements.
	/// </summary>
	private UIScrollListFilterTypeAchievementsMissions() { }
	public UIScrollListFilterTypeAchievementsMissions(bool _isMissions) { mIsMissions = _isMissions; }
	
	// NON_STANDARD_METHOD --------------------------------------------------
	private static int sort(IMission _lhs, IMission _rhs)
	{
		if (_lhs == null)
		{
			if (_rhs == null)
			{
				return 0;
			}

			return -1;
		}
		
		if (_rhs == null)
		{
			return 1;
		}

		if (_lhs.Progress > _rhs.Progress)
		{
			return 1;
		}
		else if (_lhs.Progress < _rhs.Progress)
		{
			return -1;
		}

		int comparison = string.Compare(_lhs.Sku, _rhs.Sku);

		if (comparison > 0)
		{
			return -1;
		}
		else if (comparison < 0)
		{
			return 1;
		}

		return 0;
	}

	/// <summary>
	/// Reassigns all three ref lists, then sorts and trims them in place. An in-progress entry is
	/// dropped when its group also has a grantable entry. A completed entry is dropped when its
	/// group appears among the in-progress entries. Both group lists are gathered before any
	/// removal, so a completed entry is still dropped when the in-progress entry of its group was
	/// itself removed. Example: a group with one entry in each stage keeps only the grantable one.
	/// </summary>
	private void __getMissions(ref List<IMission> _toBeGranted, ref List<IMission> _inProgress, ref List<IMission> _completed)
	{
		if (!mIsMissions)
		{
			_toBeGranted	= MissionsManager.Instance.getAchievements(IMission.eStatus.E_CAN_BE_GRANTED);
			_inProgress		= MissionsManager.Instance.getAchievements(IMission.eStatus.E_IN_PROGRESS);
			_completed		= MissionsManager.Instance.getAchievements(IMission.eStatus.E_COMPLETED);
		}
		else
		{
			_toBeGranted	= MissionsManager.Instance.getMissions(IMission.eStatus.E_CAN_BE_GRANTED);
			_inProgress		= MissionsManager.Instance.getMissions(IMission.eStatus.E_IN_PROGRESS);
			_completed		= MissionsManager.Instance.getMissions(IMission.eStatus.E_COMPLETED);
		}	

		_inProgress.Sort(sort);
		_inProgress.Reverse();

		List<string> inProgressGroups = new List<string>();
		
		foreach (IMission mission in _toBeGranted)
		{
			inProgressGroups.Add(mission.Group);
		}

		List<string> completedGroups = new List<string>();
		
		foreach (IMission mission in _inProgress)
		{
			completedGroups.Add(mission.Group);
		}

		// Removals are staged in a separate list because removing from a List inside its own
		// foreach throws.
		List<IMission> toBeRemoved = new List<IMission>();
		
		foreach (IMission mission in _inProgress)
		{
			if (inProgressGroups.Contains(mission.Group))
			{
				toBeRemoved.Add(mission);
			}
		}

		foreach (IMission mission in toBeRemoved)
		{
			_inProgress.Remove(mission);
		}

		toBeRemoved.Clear();

		foreach (IMission mission in _completed)
		{
			if (completedGroups.Contains(mission.Group))
			{
				toBeRemoved.Add(mission);
			}
		}

		foreach (IMission mission in toBeRemoved)
		{
			_completed.Remove(mission);
		}
	}

	// REGION IUIScrollListFilterType IMPLEMENTATION ------------------------
	public override IEnumerator fill(ScrollBox _box, int _selected)
	{
		// Coroutine: mLoaded is false while it works and true at the end, even when _box is null.
		// Each prefab is requested with Resources.LoadAsync, and the loop yields one frame at a
		// time until it is done, so the three blocks appear across frames in a fixed order. A
		// block is skipped when its prefab fails to load or its list is null.
		mSelected = _selected;
		mLoaded = false;
		
		if (_box != null)
		{
			// Not very nice but I wanted to make a quick dirty implementation
			// of the order of the group achievements/missions from the three options
			// (can be granted, in progress, completed)
			List<IMission> toBeGranted		= null;
			List<IMission> inProgress		= null;
			List<IMission> completed		= null;

			__getMissions(ref toBeGranted, ref inProgress, ref completed);

			ResourceRequest request = Resources.LoadAsync("UI/Screens/ScreenMissions Items/ScreenMissionsItemCompleted");
			
			while (!request.isDone)
			{
				yield return 0;
			}
			
			if (request.asset != null 
			&&	toBeGranted != null)
			{
				foreach (IMission mission in toBeGranted)
				{
					GameObject achievement = (GameObject)Instantiate(request.asset);
					achievement.GetComponent<ScreenMissionsItemCompleted>().configure(mission);
					_box.add(achievement);
				}
			}

			request = Resources.LoadAsync("UI/Screens/ScreenMissions Items/ScreenMissionsItemInProgress");
			
			while (!request.isDone)
			{
				yield return 0;
			}
			
			if (request.asset != null 
			&&	inProgress != null)
			{
				inProgress.Sort(sort);
				inProgress.Reverse();

				foreach (IMission mission in inProgress)
				{
					GameObject achievement = (GameObject)Instantiate(request.asset);
					achievement.GetComponent<ScreenMissionsItemInProgress>().configure(mission);
					_box.add(achievement);
				}
			}

			request = Resources.LoadAsync("UI/Screens/ScreenMissions Items/ScreenMissionsItemCollected");

			while (!request.isDone)
			{
				yield return 0;
			}
			
			if (request.asset != null 
			&&	completed != null)
			{
				foreach (IMission mission in completed)
				{
					GameObject achievement = (GameObject)Instantiate(request.asset);
					achievement.GetComponent<ScreenMissionsItemCollected>().configure(mission);
					_box.add(achievement);
				}
			}
		}

		mLoaded = true;

		yield return null;
	}

	/// <summary>
	/// Synchronously builds one item for a mission, choosing the prefab from its Completed status
	/// with the same mapping fill uses; any other status returns null.
	/// </summary>
	private GameObject __loadResource(IMission _mission)
	{
		switch (_mission.Completed)
		{
			case IMission.eStatus.E_CAN_BE_GRANTED:
			{
				GameObject prefab		= Resources.Load<GameObject>("UI/Screens/ScreenMissions Items/ScreenMissionsItemCompleted");
				GameObject newObj		= GameObject.Instantiate<GameObject>(prefab);
				ScreenMissionsItemCompleted missionItem = newObj.GetComponent<ScreenMissionsItemCompleted>();
				missionItem.configure(_mission);	
				
				return newObj;
			}	

			case IMission.eStatus.E_IN_PROGRESS:
			{
				GameObject prefab		= Resources.Load<GameObject>("UI/Screens/ScreenMissions Items/ScreenMissionsItemInProgress");
				GameObject newObj		= GameObject.Instantiate<GameObject>(prefab);
				ScreenMissionsItemInProgress missionItem = newObj.GetComponent<ScreenMissionsItemInProgress>();
				missionItem.configure(_mission);	
				
				return newObj;
			}	
				
			
			case IMission.eStatus.E_COMPLETED:
			{
				GameObject prefab		= Resources.Load<GameObject>("UI/Screens/ScreenMissions Items/ScreenMissionsItemCollected");
				GameObject newObj		= GameObject.Instantiate<GameObject>(prefab);
				ScreenMissionsItemCollected missionItem = newObj.GetComponent<ScreenMissionsItemCollected>();
				missionItem.configure(_mission);	
				
				return newObj;
			}	
		}

		return null;
	}

	/// <summary>
	/// Acts only when _go carries ScreenMissionsItemCompleted with a mission, that is, a grantable
	/// entry. It replaces that entry with one taken from MissionsManager.get for its Sku, placed at
	/// the position its group holds.
	/// </summary>
	public override void recreateElement(GameObject _go, ScrollBox _box)
	{
		if (_go != null)
		{
			ScreenMissionsItemCompleted item = _go.GetComponent<ScreenMissionsItemCompleted>();

			if (item != null 
			&&	item.Mission != null)
			{
				// Gathers the group of every item now in the box, whatever its stage, so only
				// shown groups count toward the position.
				List<string> obtainedGroups = new List<string>();

				for (int i = 0; i < _box.Count; i++)
				{
					GameObject go = _box.getAt(i);

					if (go != null)
					{
						ScreenMissionsItemCompleted	itemCompleted	= go.GetComponent<ScreenMissionsItemCompleted>();
						ScreenMissionsItemInProgress itemProgress	= go.GetComponent<ScreenMissionsItemInProgress>();
						ScreenMissionsItemCollected itemCollected	= go.GetComponent<ScreenMissionsItemCollected>();

						if (itemCompleted != null 
						&&	itemCompleted.Mission != null)
						{
							obtainedGroups.Add(itemCompleted.Mission.Group);
						}
						else if (itemProgress != null 
						&&	itemProgress.Mission != null)
						{
							obtainedGroups.Add(itemProgress.Mission.Group);
						}
						else if (itemCollected != null 
						&&	itemCollected.Mission != null)
						{
							obtainedGroups.Add(itemCollected.Mission.Group);
						}
					}
				}

				List<IMission> toBeGranted		= null;
				List<IMission> inProgress		= null;
				List<IMission> completed		= null;
				
				__getMissions(ref toBeGranted, ref inProgress, ref completed);

				// Orders the shown missions the way fill lays them out: grantable, then in
				// progress, then completed, after the same group trimming.
				List<IMission> sortedMissions = new List<IMission>();

				foreach (IMission mission in toBeGranted)
				{
					if (obtainedGroups.Contains(mission.Group))
					{
						sortedMissions.Add(mission);
					}
				}

				foreach (IMission mission in inProgress)
				{
					if (obtainedGroups.Contains(mission.Group))
					{
						sortedMissions.Add(mission);
					}
				}

				foreach (IMission mission in completed)
				{
					if (obtainedGroups.Contains(mission.Group))
					{
						sortedMissions.Add(mission);
					}
				}

				// position is the index of the first mission sharing the item's group, or
				// sortedMissions.Count if none does. Example: sortedMissions A1, B1, C1 and an
				// item in group B give 1.
				int position = 0;

				foreach (IMission mission in sortedMissions)
				{
					if (mission.Group == item.Mission.Group)
					{
						break;
					}

					++position;
				}

				// Entries before the first one with the item's Sku are dropped. When more than one
				// remains, the item's own mission is removed too, and missions[0] becomes the
				// replacement. The list must contain that Sku, otherwise every entry is dropped
				// and missions[0] throws.
				List<IMission> missions = MissionsManager.Instance.get(item.Mission.Sku);

				List<IMission> toBeRemove = new List<IMission>();

				foreach (IMission mission in missions)
				{
					if (mission.Sku != item.Mission.Sku)
					{
						toBeRemove.Add(mission);
					}
					else
					{
						break;
					}
				}

				foreach (IMission mission in toBeRemove)
				{
					missions.Remove(mission);
				}

				if (missions.Count > 1)
				{
					missions.Remove(item.Mission);
				}

				_box.swapAndRemove(_go, __loadResource(missions[0]), position);
			}
		}
	}
	
	/// <summary>
	/// The enable, state and existence overrides are inert: setters ignore their arguments, getters
	/// report false or E_NORMAL, and existsElement reports false for every sku.
	/// </summary>
	public override void setElementEnabled (string _sku, ScrollBox _box, bool _enabled) 
	{
	}

	public override bool getElementEnabled (string _sku, ScrollBox _box)
	{
		return false;
	}
		
	public override void setElementEnabled (GameObject _go, ScrollBox _box, bool _enabled) 
	{
	}

	public override bool getElementEnabled (GameObject _go, ScrollBox _box)
	{
		return false;
	}

	public override void setElementState (string _sku, ScrollBox _box, EScrollListElementState _state) 
	{
	}

	public override EScrollListElementState getElementState (string _sku, ScrollBox _box) 
	{
		return EScrollListElementState.E_NORMAL;
	}

	public override void setElementState (GameObject _go, ScrollBox _box, EScrollListElementState _state) 
	{
	}

	public override EScrollListElementState getElementState (GameObject _go, ScrollBox _box) 
	{
		return EScrollListElementState.E_NORMAL;
	}

	public override bool existsElement (string _sku, ScrollBox _box)
	{
		return false;
	}

	public override void update()
	{
	}
}
