using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// End of a run, shown as a loss: the run's coins and distance (labels reading CurrentCoins
	/// and RunPlayerDistance) and continue, which leaves the run.
	/// </summary>
	public class UIRunSummary : UIWinLose
	{
		public void OnContinue()
		{
			if (!CanClickButtons())
			{
				return;
			}
			GetNotifyMgr().PostNotify(NotifyType.UISummaryContinue, this);
			Hide();
		}
	}
}
