// The scene parts of the run mode: the Run_release scene, the run's prefabs and data, and its screens (run-mode issue).
using UnityEngine;

namespace LORVINEX.Host
{
	public static class RunScene
	{
		public static void BuildScreens(GameObject uiRoot)
		{
		}

		public static void Register(GameMgr game)
		{
		}
	}
}
