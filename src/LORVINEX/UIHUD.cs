using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The run's HUD: its labels read the saved run values; its pause button pauses the run.
	/// </summary>
	public class UIHUD : UIBase
	{
		public void OnPause()
		{
			UIMgr uiMgr = GetUIMgr();
			// A second pause would stack a second PauseGame.
			if (uiMgr == null || uiMgr.IsUIActive("UIPause"))
			{
				return;
			}
			uiMgr.ShowUI("UIPause");
			GetNotifyMgr().PostNotify(NotifyType.PauseGame, this);
		}
	}
}
