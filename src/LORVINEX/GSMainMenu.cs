namespace LORVINEX
{
	/// <summary>
	/// "mainmenu": the world map, from which the player picks a run or a fight.
	/// </summary>
	public class GSMainMenu : GameState
	{
		public GSMainMenu() : base()
		{
		}

		public override void Enter()
		{
			base.Enter();
			GetUIMgr().ShowUI(StringConstants.StringUIWorldMap);
		}

		public override void Exit()
		{
			GetUIMgr().HideUI(StringConstants.StringUIWorldMap);
			base.Exit();
		}
	}
}
