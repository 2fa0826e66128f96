// The reward and store screens (rewards issue).
using UnityEngine;

namespace LORVINEX.Host
{
	public static class RewardScreens
	{
		public static void Build(GameObject uiRoot)
		{
		}
	}
}
