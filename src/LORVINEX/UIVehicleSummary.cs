/*
 * Summary screen: Retry posts UIPauseRetry and Continue sets the state "prerobot". Both do nothing
 * unless CanClickButtons allows it, and both hide the screen.
 */
using UnityEngine;

namespace LORVINEX
{
public class UIVehicleSummary : UIWinLose
{
	public UIVehicleSummary() { }

	public void OnRetry()
	{
		if (!CanClickButtons()) {
			return;
		}
		NotifyMgr notifyMgr = GetNotifyMgr();
		if (notifyMgr != null) {
			notifyMgr.PostNotify(NotifyType.UIPauseRetry, this);
		}
		Hide();
	}

	public void OnContinue()
	{
		if (!CanClickButtons()) {
			return;
		}
		GameStateMgr gsm = GetGameStateMgr();
		if (gsm != null) {
			gsm.SetState("prerobot");
		}
		Hide();
	}
}
}
