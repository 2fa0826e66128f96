/*
 * Death summary screen whose retry posts the same UIPauseRetry notification as the pause menu,
 * then hides.
 */
namespace LORVINEX
{
	public class UIPlayerDeathSummary : UIBase
	{
		public void OnRetry()
		{
			GetNotifyMgr().PostNotify(NotifyType.UIPauseRetry, this);
			Hide();
		}
	}

}
