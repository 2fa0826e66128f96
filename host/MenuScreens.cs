// Pause, settings, dialogs, tutorials and the cheat panel (pause-and-settings issue).
using UnityEngine;

namespace LORVINEX.Host
{
	public static class MenuScreens
	{
		public static void Build(GameObject uiRoot)
		{
		}
	}
}
