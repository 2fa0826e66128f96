// The scene parts of the fight mode: the Robot_release scene, its data and its screens (fight-mode issue).
using UnityEngine;

namespace LORVINEX.Host
{
	public static class RobotScene
	{
		public static void BuildScreens(GameObject uiRoot)
		{
		}

		public static void Register(GameMgr game)
		{
		}
	}
}
