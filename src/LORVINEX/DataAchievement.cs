/*
 * Runs one achievement on a game object through the states None, Started and Completed. It keeps
 * that state, a counter for each condition, and the start and finish timing in the user data
 * store, under keys built from the object's name. Start migrates old keys, loads the saved state,
 * and may start the goal; AddListeners then hooks each configured condition to NotifyStart,
 * NotifyTrack or NotifyReset. Those handlers add event counts through IncCount and change state
 * through SetState, which saves the state and runs OnStateStart or OnStateComplete. Completion
 * posts an AchievementComplete notify and an analytics event with the elapsed time and run count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX
{
	public class DataAchievement : ALTBehaviour
	{
		/// <summary>
		/// Each entry gives a notify type a role (Start, Track or Reset) and a target count, and
		/// entries whose notify is Null are skipped everywhere except ResetData. Two entries with
		/// the same role and notify share one stored counter, since the key is built from just
		/// those two values.
		/// </summary>
		public AchievementCondition[] conditions = new AchievementCondition[1];
		[SerializeField]
		private string description;

		/// <summary>
		/// NotifyStart, NotifyTrack, NotifyLevelUp and NotifyReset return early unless this equals
		/// the stored PlayerLevel, and Start auto-starts the goal only on that same match.
		/// </summary>
		[HideInInspector]
		public int playerLevel = -1;

		/// <summary>
		/// SetState and StartIfNoStartConditions save this value; NotifyResetPrefs changes it
		/// without saving so that Start can reload it.
		/// </summary>
		public AchievementState state = AchievementState.None;
		/// <summary>
		/// GetDebugString shows these two values as track/target, and GetLocDesc also puts
		/// debugTargetValue into the description text.
		/// </summary>
		public int debugTrackValue = 0;
		public int debugTargetValue = 0;

		/// <summary>
		/// NotifyResetPrefs can run Start again, and this flag stops that rerun from registering
		/// the achievement a second time.
		/// </summary>
		private bool isRegistered = false;
		/// <summary>
		/// Zero means no start has been recorded, and OnStateStart captures the start time and run
		/// count only while it is zero.
		/// </summary>
		private float timeStarted = 0;			// Time since level up
		private float timeFinished = 0;
		private int runCountWhenStarted = 0;	// For some reason the "runs" reset after player level ups...
		private int runFinished = 0;

		/// <summary>
		/// Unity calls this when the component is added or reset in the editor. It leaves one Track
		/// condition with target 1 and a Null notify, which the listeners ignore until a notify is
		/// chosen.
		/// </summary>
		void Reset()
		{
			conditions = new AchievementCondition[1];
			conditions[0].notify = NotifyType.Null;
			conditions[0].type = AchievementCondType.Track;
			conditions[0].count = 1;
		}

		void Start()
		{
			var udm = GameMgr.GetUDM();
			if (udm == null)
			{
				Util.LogWarning("UserDataMgr is null! wtf!");
				return;
			}

			// These keys come from the object's name, so two achievements on objects with the same
			// name share their saved values.
			string prefsTimeStarted = GetPrefsName() + "_TimeStarted";
			string prefsRunCountWhenStarted = GetPrefsName() + "_StartingRunCount";
			string prefsTimeFinished = GetPrefsName() + "_TimeFinish";
			string prefsRunFinished = GetPrefsName() + "_RunFinish";

			// Migrate from old playerprefs key names to new ones
			var keys = new List<string> ();
			keys.Add (GetPrefsNameState ());
			keys.Add (prefsTimeStarted);
			keys.Add (prefsRunCountWhenStarted);
			keys.Add (prefsTimeFinished);
			keys.Add (prefsRunFinished);

			foreach (var condition in conditions) {
				keys.Add (GetPrefsNameCondition (condition));
			}

			// A key not yet in the store is copied over from its old PlayerPrefs name, and a key
			// already present is left as it is.
			foreach (var key in keys) {
				if (udm.HasKey(key) == false) {
					udm.MigratePlayerPrefsKey(key);
					continue;
				}
			}

			// A saved state always wins, so only an achievement with no saved state can be
			// auto-started here.
			if (udm.HasKey(GetPrefsNameState()))
			{
				state = (AchievementState)udm.GetInt( GetPrefsNameState() );		// Load saved state
			}
			else
			{
				if (playerLevel == udm.GetInt("PlayerLevel"))
					StartIfNoStartConditions();
			}

			timeStarted = udm.GetFloat(prefsTimeStarted);
			runCountWhenStarted = udm.GetInt(prefsRunCountWhenStarted);

			if (state == AchievementState.Completed)
			{
				timeFinished = udm.GetFloat(prefsTimeFinished);
				runFinished = udm.GetInt(prefsRunFinished);
			}

			// AddListeners removes its own handlers first, so calling it again here after OnEnable
			// still leaves one subscription per event.
			AddListeners();

			if (GetAchievementMgr() != null && !isRegistered)
			{
				isRegistered = true;
				GetAchievementMgr().Register( this );
			}

			// Debug for data display
			foreach (var condition in conditions)
			{
				if (condition.notify == NotifyType.Null)
					continue;

				if (condition.type != AchievementCondType.Track)
					continue;

				// The first Track entry with a real notify supplies the shown counter and target,
				// and this overwrites the target that AddListeners set from the last Track entry.
				string key = GetPrefsNameCondition(condition);
				debugTrackValue = udm.GetInt(key);
				debugTargetValue = condition.count;

				break;
			}
		}

		void Update()
		{
		}
		
		void OnEnable()
		{
			AddListeners();
		}

		void OnDisable()
		{
			RemoveListeners();
		}
		
		/// <summary>
		/// The goal starts, and its state is saved, unless some Start entry has a real notify and a
		/// nonzero count. For example, a Start entry with count 0 is treated as already met.
		/// </summary>
		public void StartIfNoStartConditions()
		{
			bool hasStartCondition = false;
			foreach (var condition in conditions)
			{
				if (condition.notify == NotifyType.Null)
					continue;
				if (condition.type != AchievementCondType.Start)
					continue;
				if (condition.count == 0)
					continue;

				hasStartCondition = true;
				break;
			}

			if (!hasStartCondition)
			{
				SetState(AchievementState.Started);
				GameMgr.GetUDM().SetInt( GetPrefsNameState(), (int)state);
			}		
		}

		public bool IsCompleted()
		{
			if (state == AchievementState.Completed)
				return true;
			
			return false;
		}

		public bool IsActive()
		{
			if (state == AchievementState.Started)
				return true;
			
			return false;
		}

		/// <summary>
		/// Subscribes a handler for each condition by its role, plus fixed handlers for prefs
		/// reset, level up and run count updates. Nothing is subscribed when there is no notify
		/// manager.
		/// </summary>
		void AddListeners()
		{
		    var nm = GetNotifyMgr();
		    
		    if (nm == null)
		        return;

		    // OnEnable, Start and a prefs reset's rerun of Start all add; each listener is held once.
		    RemoveListeners();

		    foreach (var condition in conditions)
		    {
		        if (condition.notify == NotifyType.Null)
		            continue;

		        switch (condition.type)
		        {
		            case AchievementCondType.Start:
		                nm.AddListener(condition.notify, NotifyStart);
		                break;
		            case AchievementCondType.Track:
		                nm.AddListener(condition.notify, NotifyTrack);
		                // Each Track entry overwrites this value, so the last Track entry with a
		                // real notify sets the target.
		                debugTargetValue = condition.count;
		                break;
		            case AchievementCondType.Reset:
		                nm.AddListener(condition.notify, NotifyReset);
		                break;
		        }
		    }

		    nm.AddListener(NotifyType.PlayerPrefsReset, NotifyResetPrefs);
		    nm.AddListener(NotifyType.PlayerLevelUp, NotifyLevelUp);
		    nm.AddListener(NotifyType.RunPlayCountUpdate, OnRunPlayCountUpdate);
        }

		void RemoveListeners()
		{
		    var nm = GetNotifyMgr();
		    if (nm == null)
		        return;

		    foreach (var condition in conditions)
		    {
		        if (condition.notify == NotifyType.Null)
		            continue;

		        switch (condition.type)
		        {
		            case AchievementCondType.Start:
		                nm.RemoveListener(condition.notify, NotifyStart);
		                break;
		            case AchievementCondType.Track:
		                nm.RemoveListener(condition.notify, NotifyTrack);
		                break;
		            case AchievementCondType.Reset:
		                nm.RemoveListener(condition.notify, NotifyReset);
		                break;
		        }
		    }

		    nm.RemoveListener(NotifyType.PlayerPrefsReset, NotifyResetPrefs);
		    nm.RemoveListener(NotifyType.PlayerLevelUp, NotifyLevelUp);
		    nm.RemoveListener(NotifyType.RunPlayCountUpdate, OnRunPlayCountUpdate);
        }

		/// <summary>
		/// Returns true when any entry of the given role with a real notify has a stored counter at
		/// or above its count.
		/// </summary>
		bool TestOR(AchievementCondType type)
		{
			UserDataMgr udm = GameMgr.GetUDM();
			foreach (var condition in conditions)
			{
				if (condition.type != type)
					continue;
				if (condition.notify == NotifyType.Null)
					continue;

				int val = udm.GetInt( GetPrefsNameCondition(condition));
				if (val >= condition.count)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Counts the entries of the given role that have a real notify.
		/// </summary>
		int CountConditions(AchievementCondType type)
		{
			int count = 0;
			foreach (var condition in conditions)
			{
				if (condition.type != type)
					continue;
				if (condition.notify == NotifyType.Null)
					continue;
				
				count++;
			}

			return count;
		}

		/// <summary>
		/// Adds the event's count to each matching condition in order and returns true as soon as
		/// one reaches its target. Matching entries after that one are not incremented for this
		/// event. For example, with target 5 and stored value 3, an event with count 2 stores 5 and
		/// returns true.
		/// </summary>
		bool IncCount(Notify n, AchievementCondType type)
		{
			if (n == null || n.data == null)
				return false;

			foreach (var condition in conditions)
			{
				if (condition.type != type)
					continue;
				if (condition.notify != n.type)
					continue;

				// check payload param to see if condition is satisfied
				if (string.IsNullOrEmpty(condition.param) == false)
				{
					// An entry with a param counts only events whose data holds that key, with a
					// value that Util.StringCompare finds equal to valString.
					if (n.data.ContainsKey(condition.param) == false)
						continue;

					string p0 = n.data[condition.param].ToString();

					if (Util.StringCompare(p0, condition.valString) != 0)
						continue;
				}

				int count = 1;
				if (n.data.ContainsKey("count"))
				{
					// A count in the payload replaces the default step of 1, and this unboxing
					// cast needs a boxed int.
					count = (int)n.data["count"];
				}

				// Load and increment the proper "track" value
				var udm = GameMgr.GetUDM();
				string key = GetPrefsNameCondition(condition);
				int val = udm.GetInt(key);
				val += count;
				udm.SetInt(key, val);

				// Debug
				if (type == AchievementCondType.Track)
				    debugTrackValue = val;

				if (val >= condition.count)
				{
					// If we only have to satisify one condition, we're done!
					return true;	
				}
				
				// We still need to check if we have to satisfy other conditions
			}
			return false;
		}

		/// <summary>
		/// Returns early when the state is unchanged, so the hooks run only on a real transition,
		/// and the new state is saved before they run.
		/// </summary>
		protected void SetState(AchievementState newState)
		{
			if (state == newState)
				return;

			state = newState;
			GameMgr.GetUDM().SetInt( GetPrefsNameState(), (int)state);

			if (state == AchievementState.Completed)
			{
				OnStateComplete();
			}
			else if (state == AchievementState.Started) 
			{
				OnStateStart();
			}
		}

		/// <summary>
		/// Returns 0 when there is no game state manager or no current state. OnStateStart then
		/// reads that 0 as a start not yet recorded.
		/// </summary>
		float GetTimeSinceLevelUp()
		{
			var sm = GameMgr.Instance.GetGameStateMgr();
			if (sm == null)
				return 0.0f;

			var cs = sm.GetCurrentState();
			if (cs == null)
				return 0.0f;

			return cs.GetTimeSinceLevelUp();
		}

		protected virtual void OnStateStart()
		{
			if (GetUserDataMgr() == null)
				return;

			if (timeStarted == 0)
			{
				timeStarted = GetTimeSinceLevelUp();
				runCountWhenStarted = GameMgr.GetUDM().GetInt("RunsSinceLevelUp");

				string prefsTimeStarted = GetPrefsName() + "_TimeStarted";
				string prefsRunCountWhenStarted = GetPrefsName() + "_StartingRunCount";

				// The values are written only when neither key exists yet, so a start time and run
				// count saved earlier are never overwritten.
				if (!GameMgr.GetUDM().HasKey(prefsTimeStarted) && !GameMgr.GetUDM().HasKey(prefsRunCountWhenStarted))
				{
					GameMgr.GetUDM().SetFloat(prefsTimeStarted, timeStarted);
					GameMgr.GetUDM().SetInt(prefsRunCountWhenStarted, runCountWhenStarted);
				}
			}
		}
		
		protected virtual void OnStateComplete()
		{
			if (GetUserDataMgr() == null)
				return;

			// Every completion effect below, including the finish values and analytics, happens
			// only when a notify manager exists.
			if (GetNotifyMgr() != null) 
			{
				string desc = GetLocDesc();

				var h = new Hashtable();
				h.Add("name", gameObject.name);
				h.Add("description", desc);

				GetNotifyMgr().PostNotify(NotifyType.AchievementComplete, this, h );

				timeFinished = GetTimeSinceLevelUp();
				GameMgr.GetUDM().SetFloat(GetPrefsName() + "_TimeFinish", timeFinished);

				// calculate time elapsed
				float elapsedTime = timeFinished - timeStarted;

				// calculate runs elapsed
				int runCount = 0;
				int currRunCount = GameMgr.GetUDM().GetInt("RunsSinceLevelUp");
				// For example, 9 runs at start and 12 now gives 3; equal counts leave runCount at
				// 0.
				if (currRunCount != runCountWhenStarted)
				{
					runCount = currRunCount - runCountWhenStarted;
				}

				runFinished = runCount;
				GameMgr.GetUDM().SetInt(GetPrefsName() + "_RunFinish", runFinished);

				// Analytics: Send that user completed a goal
				GA.Analytics.EventDataBegin();
				// The event name ends with the text from GetLocDesc, so it changes whenever that
				// text does.
				GA.Analytics.EventSetName("complete.goal." + desc);
				GA.Analytics.EventAddData("timeelapsed", elapsedTime.ToString());
				GA.Analytics.EventAddData("runstocomplete", runCount.ToString());
				GA.Analytics.EventDataEnd();
			}
		}

		/// <summary>
		/// Zeroes the counter of every condition, Null ones included, but leaves the start, finish
		/// and state keys alone.
		/// </summary>
		void ResetData()
		{
			foreach (var condition in conditions)
			{
				GameMgr.GetUDM().SetInt( GetPrefsNameCondition(condition), 0);

				if (condition.type == AchievementCondType.Track)
					debugTargetValue = condition.count;
			}
			debugTrackValue = 0;
		}

		protected string GetPrefsName()
		{
			if (gameObject != null)
			    return gameObject.name;
			return "_DataDefaultAchievement";
		}

		string GetPrefsNameState()
		{
			return GetPrefsName() + ".State";
		}

		string GetPrefsNameCondition(AchievementCondition ac)
		{
			// For example, an object named Goal with a Track condition on notify X gives the key
			// Goal.Track.X.
			return GetPrefsName() + "." + ac.type.ToString () + "." + ac.notify.ToString ();
		}

		public string GetDebugString()
		{
			return description + " " + debugTrackValue + "/" + debugTargetValue;
		}

		public string GetLocDesc()
		{
			// Passes the target count to Util.GetLocReplace as the replacement for the
			// description.
			return Util.GetLocReplace(description, debugTargetValue.ToString());
		}

		public void NotifyStart(Notify n)
		{
			if (n == null || n.data == null)
				return;

			if (playerLevel != GameMgr.GetUDM().GetInt("PlayerLevel"))
				return;

			// Once the goal has started or completed, further start events no longer add to the
			// Start counters.
			if (state == AchievementState.Started || state == AchievementState.Completed)
				return;

			if (IncCount(n, AchievementCondType.Start))
			{
				SetState(AchievementState.Started);
				Util.Log("Achievement " + GetPrefsName() + " is started");
			}
		}

		public void NotifyTrack(Notify n)
		{
			if (playerLevel != GameMgr.GetUDM().GetInt("PlayerLevel"))
				return;

			if (state == AchievementState.Completed)
				return;

			// Start behaviour - in case we don't have a start behaviour
			if (state == AchievementState.None)
			{
				// As in StartIfNoStartConditions, a Null or count-0 Start entry does not count. Only
				// goals with no other Start entry start on their first tracked event.
				bool hasStart = false;
				foreach (var condition in conditions)
				{
					if (condition.notify == NotifyType.Null || condition.count == 0)
						continue;
					if (condition.type == AchievementCondType.Start)
					{
						hasStart = true;
						break;
					}
				}
				if (!hasStart)
				{
					// The same event that starts the goal is then also counted toward its Track
					// target below.
					SetState(AchievementState.Started);
				}
				else
					return;
			}

			// Track behaviour
			if (IncCount(n, AchievementCondType.Track))
			{
				SetState(AchievementState.Completed);
				Util.Log("Achievement " + GetPrefsName() + " is complete");
			}
		}

		public void NotifyLevelUp(Notify n)
		{
			if (playerLevel != GameMgr.GetUDM().GetInt("PlayerLevel"))
				return;

			StartIfNoStartConditions();
		}

		public void NotifyReset(Notify n)
		{
			if (playerLevel != GameMgr.GetUDM().GetInt("PlayerLevel"))
				return;

			// A completed goal cannot be reset. A met Reset condition sends the state back to None
			// and zeroes every counter, the Reset ones included.
			if (state == AchievementState.Completed)
				return;

			if (IncCount(n, AchievementCondType.Reset))
			{
				SetState(AchievementState.None);
				ResetData();
				Util.Log("Achievement " + GetPrefsName() + " is reset");
			}
		}

		public void NotifyResetPrefs(Notify n)
		{
			// State is forced to None without saving, so Start reloads the saved state, or
			// auto-starts when none exists.
			state = AchievementState.None;
			Start();
		}

		public void OnRunPlayCountUpdate(Notify n)
		{
			if (GetUserDataMgr() == null)
				return;

			// This runs on every RunPlayCountUpdate whatever the state or level, and it overwrites
			// both keys with values measured from the recorded start.
			string prefsRuns = GetPrefsName() + "_Runs";
			string prefsTime = GetPrefsName() + "_Time";

            // Track the elapse time
			int runCountElapsed = GetUserDataMgr().GetRunCount() - runCountWhenStarted;
            float timeElapsed = GetTimeSinceLevelUp() - timeStarted;
            
            // The _Runs key gets the runs elapsed and the _Time key gets the seconds. For example,
            // 12 runs now minus 9 at start stores 3.
            GameMgr.GetUDM().SetInt(prefsRuns, runCountElapsed);
			GameMgr.GetUDM().SetFloat(prefsTime, timeElapsed);
		}
	}
}
