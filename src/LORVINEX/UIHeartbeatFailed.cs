using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The platform's connection failure screen. Its button resends the failed call when the
	/// platform asks to reconnect, otherwise it quits the game.
	/// </summary>
	public class UIHeartbeatFailed : UIBase
	{
		public void OnReconnect()
		{
			TorrobexPlatformMgr tpm = TorrobexPlatformMgr.Instance;
			if (tpm.reconnectOnPress)
			{
				tpm.resendLastRequest();
			}
			else
			{
				Application.Quit();
			}
		}
	}
}
