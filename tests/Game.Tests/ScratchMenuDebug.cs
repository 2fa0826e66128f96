using System;
using System.Reflection;
using LORVINEX;
using LORVINEX.Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
	public class ScratchMenuDebug : GameTest
	{
		ITestOutputHelper o;
		public ScratchMenuDebug(ITestOutputHelper o) { this.o = o; }

		[Fact]
		public void Debug()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			udm.SetInt(PrefsTypes.RobotFinishedLevel, 0);
			udm.SetInt(PrefsTypes.TutorialRunDone, 0);
			DateTime today = DateTime.Today;
			udm.SetInt(PrefsTypes.DailyRewardStartY, today.Year);
			udm.SetInt(PrefsTypes.DailyRewardStartM, today.Month);
			udm.SetInt(PrefsTypes.DailyRewardStartD, today.Day);
			udm.SetInt(PrefsTypes.DailyRewardCount, 1);
			StartGame();
			commands.Run("send UI Root/UIWorldMap OnRun 1");
			Seconds(2);
			GameMgr.Instance.GetNotifyMgr().AddListener(NotifyType.RunPlayerJump, delegate(Notify n) { o.WriteLine("JUMP at " + Time.frameCount + " " + Environment.StackTrace); });
			GSRun run = (GSRun)GameMgr.Instance.GetGameStateMgr().GetCurrentState();
			o.WriteLine("before tap frame " + Time.frameCount + " jumps " + run.GetJumps() + " ts=" + Time.timeScale + " tut=" + GameMgr.Instance.GetTutorialMgr().IsActive());
			commands.Run("tap");
			o.WriteLine("after tap frame " + Time.frameCount + " jumps " + run.GetJumps());
			Commands.Frames(2);
			o.WriteLine("after 2 frame " + Time.frameCount + " jumps " + run.GetJumps() + " hovered=" + UICamera.hoveredObject);
		}
	}
}
