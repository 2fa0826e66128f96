namespace LORVINEX
{
	/// <summary>
	/// "loading": lets UIMgr cache the screens under "UI Root", then shows the main menu over the
	/// loading screen (UILoading hides itself once the main menu is shown).
	/// </summary>
	public class GSLoading : GameState
	{
		public GSLoading() : base()
		{
		}

		public override void Enter()
		{
			base.Enter();

			GetNotifyMgr().PostNotify(NotifyType.LoadFinished, this);

			// Caching deactivated every screen, the loading one too.
			GetUIMgr().ShowUI("UILoading");
			GetUIMgr().ShowUI(StringConstants.StringUIMainMenu);
		}
	}
}
