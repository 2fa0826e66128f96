using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The scene's root singleton: creates and owns the managers, registers the game states and
	/// pumps them every frame. The data objects are set in the scene.
	/// </summary>
	public class GameMgr : MonoBehaviour
	{
		public static GameMgr Instance
		{
			get;
			private set;
		}

		public bool runningSocialTestScene;
		public int currentRanger;

		public DataConstants dataConstants;
		public DataPowerUp dataPowerUp;
		public DataEnemy dataEnemy;
		public DataRunMode dataRunMode;

		private DataRobotMode dataRobotMode;
		private UserDataMgr userDataMgr;
		private NotifyMgr notifyMgr;
		private GameStateMgr gameStateMgr;
		private UIMgr uiMgr;
		private AudioMgr audioMgr;
		private GOPoolMgr poolMgr;
		private TutorialMgr tutorialMgr;
		private AchievementMgr achievementMgr;
		private DailyReward dailyReward;

		void Awake()
		{
			Instance = this;

			userDataMgr = new UserDataMgr();
			notifyMgr = new NotifyMgr();
			gameStateMgr = new GameStateMgr();
			uiMgr = new UIMgr();
			audioMgr = new AudioMgr();
			audioMgr.Init(gameObject);
			poolMgr = new GOPoolMgr();
			tutorialMgr = new TutorialMgr();
			achievementMgr = new AchievementMgr();
			achievementMgr.Init();
			dailyReward = new DailyReward();

			gameStateMgr.AddState("splash", new GSSplash());
			gameStateMgr.AddState("loading", new GSLoading());
			gameStateMgr.AddState("mainmenu", new GSMainMenu());
			gameStateMgr.AddState("prerun", new GSPreRun());
			gameStateMgr.AddState("run", new GSRun());
			gameStateMgr.AddState("prerobot", new GSPreRobot());
			gameStateMgr.AddState("robot", new GSRobot());
		}

		/// <summary>
		/// UIMgr looks up "UI Root" here, once every scene object exists.
		/// </summary>
		void Start()
		{
			uiMgr.Init();

			// The social test scene went straight to "mainmenu" in UIMgr.Init.
			if (!runningSocialTestScene)
			{
				gameStateMgr.SetState("splash");
			}
		}

		void Update()
		{
			gameStateMgr.Update();
			tutorialMgr.Update();
		}

		public static UserDataMgr GetUDM()
		{
			if (Instance == null)
				return null;
			return Instance.userDataMgr;
		}

		public NotifyMgr GetNotifyMgr()
		{
			return notifyMgr;
		}

		public GameStateMgr GetGameStateMgr()
		{
			return gameStateMgr;
		}

		public UIMgr GetUIMgr()
		{
			return uiMgr;
		}

		public AudioMgr GetAudioMgr()
		{
			return audioMgr;
		}

		public GOPoolMgr GetPoolMgr()
		{
			return poolMgr;
		}

		public TutorialMgr GetTutorialMgr()
		{
			return tutorialMgr;
		}

		public AchievementMgr GetAchievementMgr()
		{
			return achievementMgr;
		}

		public DailyReward GetDailyReward()
		{
			return dailyReward;
		}

		public DataConstants GetDataConstants()
		{
			return dataConstants;
		}

		public DataPowerUp GetDataPowerUp()
		{
			return dataPowerUp;
		}

		public DataEnemy GetDataEnemy()
		{
			return dataEnemy;
		}

		public DataRunMode GetDataRunMode()
		{
			return dataRunMode;
		}

		public DataRobotMode GetDataRobotMode()
		{
			return dataRobotMode;
		}

		public void SetDataRobotMode(DataRobotMode data)
		{
			dataRobotMode = data;
		}

		/// <summary>
		/// The player of the current state, when it is a playable one.
		/// </summary>
		public GameObject GetPlayerGO()
		{
			PlayableGameState state = gameStateMgr.GetCurrentState() as PlayableGameState;
			if (state == null)
				return null;
			return state.GetPlayerGO();
		}
	}
}
