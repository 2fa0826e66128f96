// The platform server's screens and settings (platform issue).
using UnityEngine;

namespace LORVINEX.Host
{
	public static class PlatformScreens
	{
		public static void Build(GameObject uiRoot)
		{
		}

		public static void Connect(TorrobexPlatformMgr platform, string serverUrl)
		{
		}
	}
}
