/*
 * Runs data-driven tutorials made of groups of steps. reloadContent builds the groups from
 * tutorial definitions, and loadPersistence marks the groups already finished. Once both have run,
 * Update starts each eligible group by attaching a TutorialComponent to the GameLoop object. That
 * component advances its group each frame: when all conditions of the current step hold, the
 * step's actions run and the next step whose required steps are done becomes current. A finished
 * group's component removes itself, and the group is sent to persistence unless it is tied to
 * another group by whileUncomplete. A veil and a highlight list lift chosen UI objects above the
 * rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialManager : IContentManager
{
	/// <summary>
	/// Bit flags in _status; Update drives groups only while both bits are set.
	/// </summary>
	private static byte LOADED = 1;
	private static byte PERSISTENCE = 2;
	
	private static byte _status = 0;
	
	private static TutorialManager _instance = null;
	
	private bool _tutorialDungeonsEnabled = false;
	
	/// <summary>
	/// loadPersistence skips this sku, so a group with it is never restored as complete and runs
	/// again.
	/// </summary>
	private static readonly string TUTORIAL_GROUP_TO_TEST = string.Empty;
	
	/// <summary>
	/// Script attached to GameLoop to control tutorial behaviour.
	/// </summary>
	private class TutorialComponent : MonoBehaviour
	{
		private TutorialGroupInfo _parent = null;
		public string _name = null;
		
		
		/// <summary>
		/// Must be set right after AddComponent, because Update and Reset dereference _parent
		/// without a null check.
		/// </summary>
		public TutorialGroupInfo parent
		{ set { _parent = value; _name = _parent.Sku; } }
		
		/// <summary>
		/// Called by Unity each frame, and directly by Toggle. A complete group removes this
		/// component, and a group without whileUncomplete is first marked complete and sent to
		/// persistence. Otherwise _currentUpdatingGroup names this group only during its step
		/// update, so SendCurrentGroupToPersistence called from a step knows which group to send.
		/// </summary>
		public void Update()
		{
			if (_parent.IsComplete())
			{
				if (_parent.MustPersist)
				{
					TutorialManager.Instance.SetGroupComplete(_parent.Sku, true);
				}
				GameObject.Destroy(this);
			}
			else
			{
				TutorialManager.Instance._currentUpdatingGroup = _parent.Sku;
				_parent.Update();
				TutorialManager.Instance._currentUpdatingGroup = null;
			}
		}
		
		/// <summary>
		/// Used by ResetCurrentState: it clears the group's progress and removes the component, so
		/// the group is neither active nor complete and Update may start it again.
		/// </summary>
		public void Reset()
		{
			_parent.Reset();
			GameObject.Destroy(this);
		}
	}
	
	/// <summary>
	/// Tutorial connection.
	/// It has a list of steps and checks the current unlocked steps, when one of its conditions has been met it performs the actions and unlocks another ones.
	/// </summary>
	private class TutorialGroupInfo
	{
		private string _sku = null;
		/// <summary>
		/// Groups sharing a tracking sku share one session start time and count as one side
		/// tutorial in GetSideTutorialsCompleted.
		/// </summary>
		private string _trackingGroupSku = null;
		/// <summary>
		/// Sku of another group. While it is set, this group is not persisted and ends as soon as
		/// that group is complete.
		/// </summary>
		private string _whileUncomplete = null;
		/// <summary>
		/// Checked before starting; if it is met, Update marks the group complete without running
		/// it.
		/// </summary>
		private TutorialCondition _persistIf = null;
		private List<string> _requiredGroups = new List<string>();
		private Dictionary<string, TutorialStep> _steps = new Dictionary<string, TutorialStep>();
		private List<string> _stepsCompleted = new List<string>();
		/// <summary>
		/// Key of the step now waiting on its conditions. It is null before start, after
		/// completion, or when no step is available.
		/// </summary>
		private string _runningStep = null;
		
		/// <summary>
		/// Time.time when the current step began, in seconds.
		/// </summary>
		public float _currentStepStartingTime = 0.0f;
		/// <summary>
		/// Touches begun since the last tracked step; it is zeroed whenever a step is tracked.
		/// </summary>
		public int _clickCount = 0;
		
		#region properties
		
		public string Sku
		{
			get{ return _sku; }
			set{ _sku = value; }
		}
		
		public string TrackingGroupSku
		{
			// Falls back to the group's own sku when no trackingGroupID was given.
			get{ return _trackingGroupSku == null?_sku:_trackingGroupSku; }
			set{ _trackingGroupSku = value; }
		}
		
		public string WhileUncomplete
		{ set{ _whileUncomplete = value; } }
		
		/// <summary>
		/// Takes "name" or "name:value". For example "x:5" gives condition x with value "5", and
		/// "x" gives x with an empty value. Anything after a second colon is ignored.
		/// </summary>
		public string PersistIf
		{
			set
			{
				if (string.IsNullOrEmpty(value)){
					_persistIf = null;
				}
				else
				{
					string[] condition = value.Split(':');
					if (condition.Length == 1){
						_persistIf = TutorialFactory.GetCondition(condition[0], string.Empty);
					}
					else
					{
						_persistIf = TutorialFactory.GetCondition(condition[0], condition[1]);
					}
				}
			}
		}
		
		/// <summary>
		/// True when no whileUncomplete group is set; only such groups are sent to persistence on
		/// completion.
		/// </summary>
		public bool MustPersist
		{
			get{ return string.IsNullOrEmpty(_whileUncomplete);}
		}
		
		#endregion
		
		/// <summary>
		/// Check the required groups
		/// </summary>
		public bool CanStart()
		{
			// If the whileUncomplete group is done, this completes the group at once and returns
			// false. Otherwise it returns true only when every group named in any step's
			// requiredGroups is complete.
			bool canStart = true;
			if (!MustPersist && TutorialManager.Instance.IsGroupComplete(_whileUncomplete))
			{
				canStart = false;
				SetComplete();
			}
			else
			{
				for(int i = 0; i < _requiredGroups.Count; ++i)
				{
					if (!TutorialManager.Instance.IsGroupComplete(_requiredGroups[i]))
					{
						canStart = false;
					}
				}
			}
			return canStart;
		}
		
		/// <summary>
		/// Clean the unlocked steps.
		/// </summary>
		public void Reset()
		{
			_stepsCompleted.Clear();
			_runningStep = null;
			// -1 marks that no step timing has started yet.
			_currentStepStartingTime = -1;
			_clickCount = 0;
		}
		
		/// <summary>
		/// Adds the TutorialComponent, resets the group and starts.
		/// </summary>
		/// <returns>If still active or completed.</returns>
		public bool Start()
		{
			// Throws if no GameLoop object exists. The component added here drives this group each
			// frame until it is complete.
			GameObject gLoop = GameObject.Find("GameLoop");
			TutorialComponent comp = gLoop.AddComponent<TutorialComponent>();
			comp.parent = this;
			
			Reset();
			// Only the first start of any group with this tracking sku records the session start.
			// Later durations therefore measure from that first start until reloadContent clears
			// the table.
			if(!TutorialManager.Instance._tutorialTrackingTotalDurations.ContainsKey(TrackingGroupSku))
			{
				TutorialManager.Instance._tutorialTrackingTotalDurations[TrackingGroupSku] = Time.time;				
			}
			return (__start());
		}
		
		/// <summary>
		/// Private function to start.
		/// </summary>
		/// <returns>The start.</returns>
		private bool __start()
		{
			Debug.Log ("Starting group "+Sku);
			// NextStep activates the first available step. If none is available, the group is not
			// active and Start returns false.
			NextStep();
			return (IsActive());
		}
		
		/// <summary>
		/// If it has started and it is not completed.
		/// </summary>
		/// <returns><c>true</c> if this instance is active; otherwise, <c>false</c>.</returns>
		public bool IsActive()
		{
			return (!string.IsNullOrEmpty(_runningStep));
		}
		
		/// <summary>
		/// If it is active and has started.
		/// </summary>
		public bool IsInProgress()
		{
			// True only after the opening step has completed, so a group still waiting on its
			// first step doesn't count as running.
			return (IsActive() && _stepsCompleted.Count >= 1); //0 is starting step
		}
		
		/// <summary>
		/// If the completed steps is the same than all the steps.
		/// </summary>
		/// <returns><c>true</c> if this instance is complete; otherwise, <c>false</c>.</returns>
		public bool IsComplete()
		{
			// Steps enter _stepsCompleted only once each, because NextStep picks only undone steps
			// and SetComplete checks Contains. Equal counts therefore mean that all steps are
			// done.
			return _stepsCompleted.Count == _steps.Count;
		}
		
		/// <summary>
		/// Used to perssit until condition is not met.
		/// </summary>
		/// <returns><c>true</c> if this instance should be completed; otherwise, <c>false</c>.</returns>
		public bool ShouldBeCompleted()
		{
			return (_persistIf != null && _persistIf.IsMet());
		}

		public void SetComplete()
		{
			// Marks every step done without running its actions.
			foreach(string key in _steps.Keys)
			{
				if (!_stepsCompleted.Contains(key))
				{
					_stepsCompleted.Add(key);
				}
			}
			
			_runningStep = null;
			// Clears the last tracked group even when it is another group, so the tutorial
			// duration, step duration and click getters then return 0.
			TutorialManager.Instance._lastTrackedGroupInfo = null;
		}
		
		private static char[] TOKEN_SEPARATOR = new char[] {';'};
		private static char[] VALUE_SEPARATOR = new char[] {':'};
		
		/// <summary>
		/// Add steps to the activated steps.
		/// </summary>
		/// <param name="node">Node.</param>
		public void AddStep(DefinitionNode node)
		{
			// Each field is a ';'-separated list, and each condition or action is written as name
			// or name:value. For example, conditions "a:1;b" give condition a with "1" and
			// condition b with "". Empty entries, as from a trailing ';', are skipped.
			TutorialStep step = new TutorialStep();
			step.sku = node.Get("sku");
			step.trackingID = node.GetAsString("trackingID",null);
			// get required Groups
			string[] requiredGroups = node.GetAsString("requiredGroups", string.Empty).Split(TOKEN_SEPARATOR);
			foreach (string groupSku in requiredGroups)
			{
				if (!string.IsNullOrEmpty(groupSku) && !_requiredGroups.Contains(groupSku)) {
					_requiredGroups.Add(groupSku);
				}
			}
			// get required steps
			string[] requiredSteps = node.GetAsString("requiredSteps", string.Empty).Split(TOKEN_SEPARATOR);
			foreach (string stepSku in requiredSteps)
			{
				if (!string.IsNullOrEmpty(stepSku)){
					step._requiredSteps.Add(stepSku);
				}
			}
			// get conditions
			string[] conditions = node.GetAsString("conditions", string.Empty).Split(TOKEN_SEPARATOR);
			foreach (string condition in conditions)
			{
				if (!string.IsNullOrEmpty(condition))
				{
					string[] conditionDef = condition.Split(VALUE_SEPARATOR);
					string conditionName = conditionDef[0];
					string conditionValue = (conditionDef.Length > 1) ? conditionDef[1] : string.Empty;
					TutorialCondition newCondition = TutorialFactory.GetCondition(conditionName, conditionValue);
					step._conditions.Add(newCondition);
				}
			}
			// get actions
			string[] actions = node.GetAsString("actions", string.Empty).Split(TOKEN_SEPARATOR);
			foreach(string action in actions)
			{
				if (!string.IsNullOrEmpty(action))
				{
					string[] actionDef = action.Split(VALUE_SEPARATOR);
					string actionName = actionDef[0];
					string actionValue = (actionDef.Length > 1) ? actionDef[1] : string.Empty;
					TutorialAction newAction = TutorialFactory.GetAction(actionName, actionValue);
					step._actions.Add(newAction);
				}
			}
			// Dictionary.Add throws ArgumentException if two steps in one group share a sku.
			_steps.Add(step.sku, step);
		}
		
		/// <summary>
		/// Check all the conditions of the available steps and activates them.
		/// </summary>
		public void Update()
		{
			// Guards against a group with no current step, or with a step key missing from _steps;
			// both cases log and leave the group unchanged.
			if(_runningStep == null)
			{
				Debug.LogError("null doesn't exist in "+Sku);
				return;
			}
			else if(!_steps.ContainsKey(_runningStep))
			{
				Debug.LogError(_runningStep+" doesn't exist in "+Sku);
				return;
			}
			TutorialStep step = _steps[_runningStep];
			
			// Counts frames where the first touch begins; the count is sent with the next tracked
			// step.
			if(Input.touches.Length > 0)
			{
				if(Input.GetTouch(0).phase == TouchPhase.Began)
				{
					_clickCount++;
				}
			}
				
			// Checked before the step's conditions, so the group ends even if its current step
			// never completes.
			if (!MustPersist && TutorialManager.Instance.IsGroupComplete(_whileUncomplete))
			{
				SetComplete();
			}
			else if (step.ConditionsMet())
			{
				step.Execute();
				// For the opening step the timer starts only here, after its actions ran. Its
				// tracked duration is therefore near zero and is raised to 50 ms in
				// UpdateTracking.
				if (_stepsCompleted.Count == 0)
				{
					_currentStepStartingTime = Time.time;
				}
				// Tracking runs before the step is recorded and the next one is picked, so
				// _lastTrackedStep is the step just finished.
				UpdateTracking(step);
				_stepsCompleted.Add(_runningStep);
				NextStep();
			}
		}
		
		private void UpdateTracking(TutorialStep step)
		{
			// Only steps with a trackingID and without "lore" in their sku are reported.
			if(!step.sku.Contains("lore") && !string.IsNullOrEmpty(step.trackingID))
			{
				TutorialManager.Instance._lastTrackedGroupInfo = this;
				TutorialManager.Instance._lastTrackedStep = step;
				
				// Milliseconds, floored at 50. For example, a step done 0.03 s after it started
				// gives 30, which is sent as 50.
				float stepDuration = ((Time.time - _currentStepStartingTime)*1000);
				if(stepDuration < 50)
				{
					stepDuration = 50;
				}
				
				// Seconds since the first start of this tracking group.
				float sessionDuration = (Time.time - TutorialManager.Instance._tutorialTrackingTotalDurations[TrackingGroupSku]);
				int clicksCounter = _clickCount;
				Debug.Log("Step = "+step.sku+
					"\nTotal Time = "+sessionDuration+"s" +
					"\nStep Time = "+stepDuration+"ms" );
				
				_clickCount = 0;
				_currentStepStartingTime = Time.time;
				
				// Main or side is decided by the step's sku prefix, not the group's. A step
				// matching neither is still timed and resets the counters, but it is not sent.
				if(TutorialManager.IsSideTutorial(step.sku))
				{ 
					TrackingStatesManager.TrackSideTutoStep(step.trackingID,(int)sessionDuration, (int)stepDuration, clicksCounter);
				}
				else if(TutorialManager.IsMainTutorial(step.sku))
				{
					TrackingStatesManager.TrackMainTutoStep(step.trackingID,(int)sessionDuration, (int)stepDuration, clicksCounter);
				}
			}
		}
			
		/// <summary>
		/// Selects an available step depending on the done ones and the required ones.
		/// </summary>
		private bool NextStep()
		{
			// Scans steps in the dictionary's enumeration order and takes the first undone step
			// whose required steps are all done, then activates its conditions. The flag stops the
			// scan at that first match.
			IEnumerator<string> stepKeys = _steps.Keys.GetEnumerator();
			bool isAvailabe = true;
			_runningStep = null;
			while (isAvailabe && stepKeys.MoveNext())
			{
				string stepKey = stepKeys.Current;
				if (!_stepsCompleted.Contains(stepKey))
				{
					bool requirementsOk = true;
					TutorialStep step = _steps[stepKey];
					for (int i = 0; i < step._requiredSteps.Count; ++i)
					{
						if (!_stepsCompleted.Contains(step._requiredSteps[i]))
						{
							requirementsOk = false;
						}
					}
					if (requirementsOk)
					{
						_runningStep = stepKey;
						isAvailabe = false;
						step.Activate();
					}
				}
			}
			return (_runningStep != null);
		}
	}
	
	/// <summary>
	/// Represents a tutorial's step
	/// </summary>
	private class TutorialStep
	{
		public string sku = null;
		public string trackingID = null;
		public List<string> _requiredSteps = new List<string>();
		public List<TutorialCondition> _conditions = new List<TutorialCondition>();
		public List<TutorialAction> _actions = new List<TutorialAction>();
		
		/// <summary>
		/// Calls the activate of all the conditions to reset it if necessary.
		/// </summary>
		public void Activate()
		{
			// Lets each condition reset itself when the step becomes current.
			foreach (TutorialCondition condition in _conditions){
				condition.Activate();
			}
		}
		
		/// <summary>
		/// Returns wheter all the conditions have been met or not.
		/// </summary>
		public bool ConditionsMet()
		{
			// A step with no conditions counts as met, so it runs on the first frame it is
			// current.
			foreach (TutorialCondition condition in _conditions)
			{
				if (!condition.IsMet())
				{
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Performs all the actions.
		/// </summary>
		public void Execute()
		{
			foreach (TutorialAction action in _actions)
			{
				action.Execute();
			}
		}
	}
	
	/// <summary>
	/// TutorialManager
	/// </summary>
	private TutorialManager(){}

	public static TutorialManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TutorialManager();
				// Registered with SingletonManager once, on first access.
				SingletonManager.Instance.addSingleton(_instance);
			}
			return (_instance);
		}
	}

	public bool AreTutorialDungeonsEnabled 
	{
		get { return _tutorialDungeonsEnabled; }
		set { _tutorialDungeonsEnabled = value; }
	}

	public bool IsGroupComplete(string groupName)
	{
		// False for a null or unknown group sku.
		return (groupName != null && _tutorialGroups.ContainsKey(groupName) && _tutorialGroups[groupName].IsComplete());
	}
	public void SetGroupComplete(string groupName, bool sendToPersistence = false)
	{
		if (groupName == null){ return; }
		if (_tutorialGroups.ContainsKey(groupName))
		{
			_tutorialGroups[groupName].SetComplete();
		}
		// Sent even when the sku is unknown here; only the completion marking needs the group.
		if (sendToPersistence)
		{
			SendToPersistence(groupName);
		}
	}
	
	public void SendToPersistence(string groupName)
	{
	// The call also carries whether all main tutorial groups are now complete.
	ManagerGameFlow.getThis().addActionTutorialModuleCompleted(groupName, IsMainTutorialComplete());
	}
	
	/// <summary>
	/// Sends the current updating group to the server
	/// </summary>
	public void SendCurrentGroupToPersistence()
	{
		// Has an effect only while a TutorialComponent is updating its group.
		if (!string.IsNullOrEmpty(_currentUpdatingGroup))
		{
			SendToPersistence(_currentUpdatingGroup);
		}
	}
	
	public void DeleteTutorialComplete(string groupName)
	{
		// Throws KeyNotFoundException for an unknown group sku.
		_tutorialGroups[groupName].Reset();
	}
	
	public override void reloadContent()
	{
		// With tutorials disabled nothing is rebuilt, and LOADED stays as it was.
		if (GlobalConfiguration.TUTORIAL_ENABLED)
		{
			Dictionary<string, DefinitionNode> stepsSetup = DefinitionsManager.SharedInstance.GetDefinitions(ContentManager.CATEGORY_TUTORIAL);

			// Destroy instances in GameLoop
			TutorialManager.TutorialComponent[] components = GameObject.Find("GameLoop").GetComponents<TutorialManager.TutorialComponent>();
			// Old components point at group objects about to be discarded, so they are removed
			// first.
			foreach(TutorialManager.TutorialComponent comp in components)
			{
				GameObject.Destroy(comp);
			}
			
			//destroy current visuals
			DeleteCurrentVisualsFromLayer();
	
			// Clear previous info
			_tutorialGroups.Clear();
			_tutorialGroupsKeys.Clear();
            // Clearing the groups also drops any completions set by loadPersistence, so that call
            // must follow this one for them to hold.
            _tutorialTrackingTotalDurations.Clear();
	
			//NOTA: si la definicio es correcta els steps estan ordenats
			foreach(string key in stepsSetup.Keys)
			{
				// Each definition is one step. Its group is created on first mention, and
				// _tutorialGroupsKeys keeps groups in that first-mention order, which Update
				// follows.
				DefinitionNode def = stepsSetup[key];
				
				// get the group
				TutorialManager.TutorialGroupInfo group = null;
				if (!_tutorialGroups.TryGetValue(def.Get("group"), out group))
				{
					group = new TutorialManager.TutorialGroupInfo();
					group.Sku = def.Get("group");
					_tutorialGroupsKeys.Add(group.Sku);
					_tutorialGroups[group.Sku] = group;
				}
				
				//Set group vars
				if (group.MustPersist && def.Has("whileUncomplete"))
				{
					// Only the first whileUncomplete seen for a group counts, because setting it
					// makes MustPersist false. Later persistIf and trackingGroupID values
					// overwrite earlier ones.
					group.WhileUncomplete = def.Get("whileUncomplete");
				}
				
				if (def.Has("persistIf"))
				{
					group.PersistIf = def.Get("persistIf");
				}

				if(def.Has("trackingGroupID"))
				{
					group.TrackingGroupSku = def.Get("trackingGroupID");
				}

				group.AddStep(def);
			}
			
			// Loading is done, but Update still waits for PERSISTENCE.
			_status |= LOADED;
		}
	}
	
	#region Utils
	
	public bool IsMainTutorialComplete()
	{
		// Stays true when there are no main groups.
		bool complete = true;
		
		foreach(string key in _tutorialGroupsKeys)
		{
			if(IsMainTutorial(key))
			{
				complete &= IsGroupComplete(key);
			}
		}
		
		return complete;
	}
	
	public int GetSideTutorialsCompleted()
	{
		// Collects the distinct tracking skus of completed side groups, then drops any tracking
		// sku that still has an incomplete group of any kind. For example, with side groups A and
		// B sharing tracking sku T and only A complete, T is removed and the count is 0.
		List<string> mapTutorialsCompleted = new List<string>();
		foreach(string key in _tutorialGroupsKeys)
		{
			if(IsSideTutorial(key) && IsGroupComplete(key))
			{
				if(!mapTutorialsCompleted.Contains(_tutorialGroups[key].TrackingGroupSku))
				{
					mapTutorialsCompleted.Add(_tutorialGroups[key].TrackingGroupSku);
				}
			}
		}
		
		// Walks backwards so that RemoveAt doesn't shift entries not yet checked.
		for(int i = mapTutorialsCompleted.Count-1; i >=0 ; i--) 
		{
			string trackingGroup = mapTutorialsCompleted[i];
			foreach(string key in _tutorialGroupsKeys)
			{
				TutorialGroupInfo info = _tutorialGroups[key];
				if(info.TrackingGroupSku.Equals(trackingGroup) && !IsGroupComplete(info.Sku))
				{
					mapTutorialsCompleted.RemoveAt(i);
					break;
				}
			}
		}
		return mapTutorialsCompleted.Count;
	}
	
	public string GetLastTrackingStepCompleted()
	{
		
		// SetComplete does not clear this, so it can still name a step of a group completed since.
		if(_lastTrackedStep != null)
		{
			return _lastTrackedStep.trackingID;
		}
		return string.Empty;
	}
	
	public int GetLastTrackingTutorialDuration()
	{
		if(_lastTrackedGroupInfo != null)
		{
			if(_tutorialTrackingTotalDurations.ContainsKey(_lastTrackedGroupInfo.TrackingGroupSku))
			{ 
				// Whole seconds since the tracking group first started.
				return ((int)(Time.time - _tutorialTrackingTotalDurations[_lastTrackedGroupInfo.TrackingGroupSku]));
			} 
			else
			{
				return 0;
			}	
		}
		return 0;
	}
	
	public int GetLastTrackingStepDuration()
	{
		if(_lastTrackedGroupInfo != null)
		{
			// Milliseconds since that group's last tracked step finished.
			return (int)((Time.time - _lastTrackedGroupInfo._currentStepStartingTime) * 1000);
		}
		return 0;
	}
	
	public int GetLastTrackingStepClicksCounter()
	{
		if(_lastTrackedGroupInfo != null)
		{
			return (int)(_lastTrackedGroupInfo._clickCount);
		}
		return 0;
	}
	
	#endregion 
	
	private static bool IsMainTutorial(string groupSku)
	{
		// Skus starting with "tuto_" are main tutorials, and skus starting with "triggered_" are
		// side tutorials.
		return (groupSku.StartsWith("tuto_"));
	}
	
	private static bool IsSideTutorial(string groupSku) 
	{
		return (groupSku.StartsWith("triggered_"));
	}
	#region HIGHLIGHT MANAGEMENT
	
	/// <summary>
	/// Sets the highlight element.
	/// </summary>
	/// <param name="go">Provided go.</param>
	public void SetCurrentHighlight( GameObject go , bool inTutorialLayer = true )
	{
		if(go!= null )
		{
			// With inTutorialLayer false the object is only added to the list, yet
			// RemoveHighlights will still destroy it.
			if(inTutorialLayer)
				UIManager.Instance.addElementToLayer(go , UIManager.eUILayer.E_TUTORIAL_UI , true );
			_currentHighlight.Add(go);
		}
	}
	
	/// <summary>
	/// Gets the current highlight element.
	/// </summary>
	/// <returns>Last Selected GameObject.</returns>
	public GameObject GetCurrentHighlight()
	{    
		// The most recently added highlight, or null when there is none.
		return _currentHighlight.Count>0? _currentHighlight[_currentHighlight.Count-1] : null;
	}
	
	/// <summary>
	/// Remove all highlight elements.
	/// </summary>
	public void RemoveHighlights()
	{
		while (_currentHighlight.Count>0) 
		{
			// Each highlight is removed from its UI layer and destroyed, not just dropped from the
			// list.
			UIManager.Instance.removeElementFromLayer(_currentHighlight[0]);
			GameObject.Destroy(_currentHighlight[0]);
			_currentHighlight.RemoveAt(0);
		}
	}               
	
	#endregion

	#region VEIL MANAGEMENT
	
	/// <summary>
	/// Adds a dark veil to all the UI excluding the provided GameObject.
	/// </summary>
	/// <param name="_go">Provided GameObject.</param>
	public void VeilObject(GameObject _go)
	{
		if(_go != null)
		{
			// Instantiate the VEIL
			if(_goVeil == null)
			{
				// The veil is created once from a Resources prefab and placed first among its
				// siblings, so it draws behind everything else added to the tutorial layer.
				_goVeil = (GameObject)(GameObject.Instantiate(Resources.Load("UI/Prefabs/Tutorial/TutorialVeil")));
				UIManager.Instance.addElementToLayer(_goVeil, UIManager.eUILayer.E_TUTORIAL_UI , false);
				_goVeil.transform.localPosition = Vector3.zero;
				_goVeil.transform.localRotation = Quaternion.identity;
				_goVeil.transform.localScale = Vector3.one;
				_goVeil.transform.SetAsFirstSibling();
			}
			else
			{
				// When a veil that is fading out is reused, that fade is stopped so the appear
				// fade below can run.
				UIFXDisappearFade fxd = _goVeil.GetComponent<UIFXDisappearFade>();
				if(fxd != null && fxd.Updating)
				{
					fxd.stop(); 
				}
			}
			//Start appear
			if(_goVeil.GetComponent<UIFXAppearFade>() != null && !_goVeil.GetComponent<UIFXAppearFade>().Updating)
			{
				_goVeil.GetComponent<UIFXAppearFade>().execute();
			}
			
			Transform parent = _go.transform.parent;
			UIManager.eUILayer currentLayer = UIManager.eUILayer.E_NORMAL_UI;
			UIManager.Instance.getLayer(_go, ref currentLayer);
			
			// The original layer and parent are kept so HideVeil can put the object back.
			VeilData data = new VeilData(_go, currentLayer, parent);
			_currentVeiledObjects.Add(data);
			
			// Objects already in the tutorial layer are not moved, and HideVeil leaves them in
			// place.
			if(currentLayer != UIManager.eUILayer.E_TUTORIAL_UI)
			{
				// move it to the tutorialLayer so it will be visible
				// above the veil level
				UIManager.Instance.removeElementFromLayer(_go);
				UIManager.Instance.addElementToLayer(_go, UIManager.eUILayer.E_TUTORIAL_UI , true);
			}
			
			// Highlights move to the end of their siblings so they draw above the veil and any
			// lifted objects.
			foreach(GameObject go in _currentHighlight)
			{	
				go.transform.SetAsLastSibling();
			}
		}
	}                          
	
	/// <summary>
	/// Hides the current veils.
	/// </summary>
	public void HideVeil()
	{
		while(_currentVeiledObjects.Count > 0)
		{
			VeilData data = _currentVeiledObjects[0];
			// Objects that began in the tutorial layer are only dropped from the list.
			if(data.Layer != UIManager.eUILayer.E_TUTORIAL_UI)
			{
				UIManager.Instance.removeElementFromLayer(data.GO);
				UIManager.Instance.addElementToLayer(data.GO, data.Layer , true);
				// worldPositionStays true keeps the object's world position after reparenting.
				data.GO.transform.SetParent(data.Parent,true);
			}
			_currentVeiledObjects.RemoveAt(0);
		}
		
		//Start disappear
		if(_goVeil != null && _goVeil.GetComponent<UIFXDisappearFade>() != null)
		{
			// The veil is only faded here; _updateVeils destroys it once it is fully transparent.
			_goVeil.GetComponent<UIFXDisappearFade>().execute();
		}
	}
	
	#endregion

	#region VEIL UPDATE
	
	/// <summary>
	/// Safely destroys the veil and the veiled objects
	/// </summary>
	private void _updateVeils()
	{
		// ONLY For Highlighted
		List<VeilData> garbage = new List<VeilData>();
		
		foreach(VeilData data in _currentVeiledObjects)
		{
			// Unity reports a destroyed object as null, so this catches veiled objects whose
			// original parent is gone. Those objects are destroyed as well, since they cannot be
			// returned.
			if(data.Parent == null || data.Parent.gameObject == null)
			{
				garbage.Add(data);
			}
		}
		
		// Removal happens in a second loop because a List can't be changed while it is being
		// enumerated.
		foreach (VeilData data in garbage) 
		{
			UIManager.Instance.removeElementFromLayer(data.GO);
			GameObject.Destroy(data.GO);
			_currentVeiledObjects.Remove (data);
		}
		
		// Destroys the veil once its CanvasGroup alpha reaches 0 and no appear fade is running, so
		// a veil that is being brought back is kept.
		if(_goVeil != null && _goVeil.GetComponent<CanvasGroup>() != null && 
			_goVeil.GetComponent<CanvasGroup>().alpha == 0)
		{
			if(_goVeil.GetComponent<UIFXAppearFade>() != null && !_goVeil.GetComponent<UIFXAppearFade>().Updating)
			{
				GameObject.Destroy(_goVeil);
				_goVeil = null;
			}
		}
	}
	
	#endregion

	/// <summary>
	/// Check all the conditions for all the steps for every group.
	/// </summary>
	public void Update()
	{
		// After ResetCurrentState only LOADED remains, so nothing starts here until
		// loadPersistence runs again.
		if (_status == (LOADED|PERSISTENCE))
		{
			foreach(string key in _tutorialGroupsKeys)
			{
				TutorialGroupInfo group = _tutorialGroups[key];
				// Groups are checked in creation order, so a group completed earlier in the same
				// pass can let a later group start.
				if (!group.IsActive() && !group.IsComplete() && group.CanStart())
				{
					if (group.ShouldBeCompleted())
					{
						group.SetComplete();
					}
					else
					{
						// Clears any leftover progress before Start adds a new component.
						DeleteTutorialComplete(group.Sku);
						group.Start();
					}

				}
			}
			_currentUpdatingGroup = null;
		}
		
		// Runs on every call, whether or not the groups are loaded.
		_updateVeils();
	}

	public void translate()
	{
		// Reapplies translation to every Translator under the tutorial message object.
		Translator[] translators = TutorialFactory.MessageObject.GetComponentsInChildren<Translator>();
		foreach (Translator translator in translators)
			translator.translate();
	}

	public bool IsAnyTutorialRunning()
	{
		bool running = false;
		foreach(string key in _tutorialGroupsKeys)
		{
			TutorialGroupInfo group = _tutorialGroups[key];
			// Groups with neither prefix never count, and a group counts only after its opening
			// step is done.
			if(IsMainTutorial(group.Sku) || IsSideTutorial(group.Sku))
			{
				if (group.IsInProgress())
				{
					running = true;
				}
			}
		}
		return (running);
	}

	/// <summary>
	/// Toggle the Content flag, deletes all instances of tutorials in GameLoop and cheats to be comleted
	/// </summary>
	public void Toggle()
	{
		// Only switches tutorials off; this method never turns them back on.
		if (GlobalConfiguration.TUTORIAL_ENABLED)
		{ 
			GlobalConfiguration.TUTORIAL_ENABLED = false;
			_tutorialDungeonsEnabled = false;
			// Components are fetched before the groups are marked complete. Calling their Update
			// afterwards makes each see its group complete, send it to persistence again when it
			// has no whileUncomplete, and remove itself. Components of groups with neither prefix
			// just run a normal step update.
			TutorialManager.TutorialComponent[] components = GameObject.Find("GameLoop").GetComponents<TutorialManager.TutorialComponent>();
			foreach(string key in _tutorialGroupsKeys)
			{
				TutorialManager.TutorialGroupInfo group = _tutorialGroups[key];
				if (IsMainTutorial(group.Sku) || IsSideTutorial(group.Sku))
				{
					group.SetComplete();
					if (group.MustPersist)
					{
						Instance.SetGroupComplete(group.Sku, true);
					}
				}
			}
			
			foreach(TutorialManager.TutorialComponent comp in components)
			{
				comp.Update();
			}
		}
	}

	/// <summary>
	/// Resets all the tutorial groups to its current state.
	/// </summary>
	public void ResetCurrentState()
	{
		// Drops PERSISTENCE so that Update starts no group until loadPersistence runs again.
		_status = LOADED;
		
		TutorialManager.TutorialComponent[] components = GameObject.Find("GameLoop").GetComponents<TutorialManager.TutorialComponent>();
		foreach(TutorialManager.TutorialComponent comp in components)
		{
			// Resets each running group and removes its component.
			comp.Reset();
		}

		DeleteCurrentVisualsFromLayer();

		// Runs the unlock-all UI elements action and the 3D canvas unlock action directly, outside
		// any step.
		new TutorialActionUnlockUIElementsAll().Execute();
		new TutorialActionUnlockCanvas3D().Execute();
	}

	public void DeleteCurrentVisualsFromLayer()
	{
		if(UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_TUTORIAL_UI) != null)
		{
			// Unity defers Destroy to the end of the frame, so destroying children here doesn't
			// disturb the loop over the transform.
			foreach(Transform canvasChild in UIManager.Instance.getCanvasFromLayer(UIManager.eUILayer.E_TUTORIAL_UI).transform)
			{
				GameObject.Destroy(canvasChild.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Loads the persistence.
	/// </summary>
	/// <param name="completedSkus">Skus Completed.</param>
	public void loadPersistence(string[] completedSkus)
	{
		// Every group's progress is cleared first, so only skus listed in completedSkus end up
		// complete.
		var iterator = _tutorialGroups.Keys.GetEnumerator();
		while(iterator.MoveNext())
		{
			DeleteTutorialComplete(iterator.Current.ToString());
		}
		for (int i = 0; i < completedSkus.Length; ++i)
		{
			if (!completedSkus[i].Equals(TUTORIAL_GROUP_TO_TEST))
			{
				// Marks the group complete without sending it back to persistence; skus not among
				// the loaded groups are ignored.
				SetGroupComplete(completedSkus[i], false);
			}
		}

		// Once LOADED is also set, Update begins starting groups.
		_status |= PERSISTENCE;
	}

	/// <summary>
	/// Shared veil object, created by VeilObject and destroyed by _updateVeils.
	/// </summary>
	private GameObject _goVeil = null;
	
	/// <summary>
	/// Group skus in creation order; Update, Toggle and the counters iterate this list rather than
	/// the dictionary.
	/// </summary>
	private List <string> _tutorialGroupsKeys = new List<string>();
	
	private Dictionary <string, TutorialGroupInfo> _tutorialGroups = new Dictionary<string, TutorialGroupInfo>();

	/// <summary>
	/// Time.time of the first start of each tracking group, in seconds.
	/// </summary>
	private Dictionary <string, float> _tutorialTrackingTotalDurations = new Dictionary<string, float>() ;
	
	/// <summary>
	/// Set by UpdateTracking and read by the GetLastTracking getters.
	/// </summary>
	private TutorialGroupInfo _lastTrackedGroupInfo = null;
	private TutorialStep _lastTrackedStep = null;
	
	/// <summary>
	/// Sku of the group whose step update is in progress, or null between updates.
	/// </summary>
	private string _currentUpdatingGroup = null;
	
	private List <GameObject> _currentHighlight = new List<GameObject>();

	/// <summary>
	/// Objects lifted above the veil, each stored with its original layer and parent.
	/// </summary>
	private List <VeilData> _currentVeiledObjects = new List<VeilData>();
	
}
