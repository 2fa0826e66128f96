using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Base of the game's components: null-safe accessors to the managers owned by GameMgr.
	/// </summary>
	public class ALTBehaviour : MonoBehaviour
	{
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

		public AudioMgr GetAudioMgr()
		{
			if (GameMgr.Instance == null)
				return null;
			return GameMgr.Instance.GetAudioMgr();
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

		public GOPoolMgr GetPoolMgr()
		{
			if (GameMgr.Instance == null)
				return null;
			return GameMgr.Instance.GetPoolMgr();
		}
	}
}
