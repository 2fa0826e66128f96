/*
 * Pause menu whose buttons post continue, retry or quit notifications and then hide the menu,
 * leaving the game's response to the listeners.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	public class UIPause : UIBase
	{
    	public UIButton btnWorldMap;
		
		public override void OnFinishedShow()
		{
			base.OnFinishedShow();

			// Try to find this button, this is exposed so it can be assigned in the editor
			if(btnWorldMap == null)
			{
				GameObject go = Util.Find(gameObject, "WorldMapButton");
				if(go != null)
				{
					btnWorldMap = go.GetComponent<UIButton>();
				}
			}

			if(btnWorldMap != null)
			{
				// Re-enabled on every show, so only the check below can disable it.
				btnWorldMap.isEnabled = true;
				GameStateMgr state = GetGameStateMgr();
				if(state != null)
				{
					string name = state.GetCurrentStateName();
					int level = GameMgr.GetUDM().GetInt("RobotCurrentLevel", -1);
					Util.Log("UIPause OnFinishedShow " + name + ", " + level);
					// Disabled only when the stored robot level is 0 and the state name matches
					// "robot"; a missing level reads as -1 and never disables the button.
					if(level == 0 && Util.StringCompare(name, "robot", false) == 0)
					{
						btnWorldMap.isEnabled = false;
					}
				}
			}
		}

		public void OnContinue()
		{
			GetNotifyMgr().PostNotify(NotifyType.UnpauseGame, this);
			// The heartbeat restarts only under the same "true" pref that selects server prize
			// calls in the mystery box.
			if (PlayerPrefs.GetString("LanteviaCallsEnabled") == "true")
				TorrobexPlatformMgr.Instance.startHeartbeat (true);
			Hide();
		}
		
		public void OnRetry()
		{
			Hashtable param = new Hashtable();
			// Retry from pause always reports the revive as not expired.
			param.Add("reviveexpired", false);
			
			TorrobexPlatformMgr.Instance.gameWasRestarted = true;
			GetNotifyMgr().PostNotify(NotifyType.UIPauseRetry, this, param);
			Hide();
		}
		
		public void OnQuit()
		{
			GetNotifyMgr().PostNotify(NotifyType.UIPauseQuit, this);
			Hide();
		}
	}
}
