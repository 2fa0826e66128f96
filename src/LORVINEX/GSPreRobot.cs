using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// "prerobot": loads the robot fight scene and its prefabs with the PreRobotLoader on the
	/// GameMgr object, then enters "robot".
	/// </summary>
	public class GSPreRobot : GameState
	{
		private PreRobotLoader loader;

		public GSPreRobot() : base()
		{
		}

		public override void Enter()
		{
			base.Enter();

			GameObject go = GameMgr.Instance.gameObject;
			loader = go.GetComponent<PreRobotLoader>();
			if (loader == null)
			{
				loader = go.AddComponent<PreRobotLoader>();
			}
			loader.Load();
		}

		public override void Update()
		{
			base.Update();

			if (loader != null && loader.IsDone())
			{
				SwitchToGameState("robot");
			}
		}
	}
}
