using UnityEngine;
using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// Holds the game states by name and drives the current one. Also counts the play time in
	/// the saved data (TotalPlayingTime, and TimeSinceLevelUp, which UserDataMgr.LevelUp zeroes).
	/// </summary>
	public class GameStateMgr
	{
		private Dictionary<string, GameState> states = new Dictionary<string, GameState>();
		private GameState currentState = null;
		private string currentStateName = string.Empty;
		private float timeElapsed;

		public void AddState(string name, GameState state)
		{
			states[name] = state;
		}

		public GameState GetGameState(string name)
		{
			GameState state;
			if (states.TryGetValue(name, out state))
				return state;
			return null;
		}

		public GameState GetCurrentState()
		{
			return currentState;
		}

		public string GetCurrentStateName()
		{
			return currentStateName;
		}

		/// <summary>
		/// Exits the current state and enters the named one at once.
		/// </summary>
		public void SetState(string name)
		{
			GameState next = GetGameState(name);
			if (next == null)
			{
				Util.LogWarning("GameStateMgr::SetState unknown state " + name);
				return;
			}

			Util.Log("GameStateMgr::SetState " + currentStateName + " -> " + name);

			if (currentState != null)
			{
				currentState.Exit();
			}

			currentState = next;
			currentStateName = name;
			timeElapsed = 0f;
			currentState.Enter();
		}

		public void Update()
		{
			float dt = Time.deltaTime;
			timeElapsed += dt;

			UserDataMgr udm = GameMgr.GetUDM();
			if (udm != null)
			{
				udm.SetFloat(PrefsTypes.TotalPlayingTime, udm.GetFloat(PrefsTypes.TotalPlayingTime) + dt);
				udm.SetFloat(PrefsTypes.TimeSinceLevelUp, udm.GetFloat(PrefsTypes.TimeSinceLevelUp) + dt);
			}

			if (currentState != null)
			{
				currentState.Update();
			}
		}

		public float GetTimeElapsed()
		{
			return timeElapsed;
		}

		public float GetTotalPlayingTime()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			if (udm == null)
				return 0f;
			return udm.GetFloat(PrefsTypes.TotalPlayingTime);
		}
	}
}
