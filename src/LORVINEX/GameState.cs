using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One named state of GameStateMgr: Enter when it becomes current, Update every frame, Exit
	/// when left.
	/// </summary>
	public class GameState
	{
		public GameObject goBase;

		public GameState()
		{
		}

		public virtual void Enter()
		{
		}

		public virtual void Exit()
		{
		}

		public virtual void Update()
		{
		}

		public virtual bool IsPlaying()
		{
			return false;
		}

		/// <summary>
		/// Seconds of play since the last level-up (kept by GameStateMgr under TimeSinceLevelUp).
		/// </summary>
		public float GetTimeSinceLevelUp()
		{
			UserDataMgr udm = GetUserDataMgr();
			if (udm == null)
				return 0f;
			return udm.GetFloat(PrefsTypes.TimeSinceLevelUp);
		}

		protected void SwitchToGameState(string name)
		{
			if (GetGameStateMgr() != null)
			{
				GetGameStateMgr().SetState(name);
			}
		}

		public NotifyMgr GetNotifyMgr()
		{
			if (GameMgr.Instance == null)
				return null;
			return GameMgr.Instance.GetNotifyMgr();
		}

		public UIMgr GetUIMgr()
		{
			if (GameMgr.Instance == null)
				return null;
			return GameMgr.Instance.GetUIMgr();
		}

		public GameStateMgr GetGameStateMgr()
		{
			if (GameMgr.Instance == null)
				return null;
			return GameMgr.Instance.GetGameStateMgr();
		}

		public UserDataMgr GetUserDataMgr()
		{
			return GameMgr.GetUDM();
		}

		public TutorialMgr GetTutorialMgr()
		{
			if (GameMgr.Instance == null)
				return null;
			return GameMgr.Instance.GetTutorialMgr();
		}

		public AchievementMgr GetAchievementMgr()
		{
			if (GameMgr.Instance == null)
				return null;
			return GameMgr.Instance.GetAchievementMgr();
		}
	}
}
