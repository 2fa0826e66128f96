// The base of every test: a new world from empty saved data, driven by frames as the host does.
using System;
using System.IO;
using LORVINEX;
using LORVINEX.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class GameTest : IDisposable
	{
		protected readonly string prefsPath;
		protected readonly Commands commands;

		protected GameTest()
		{
			prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			World.Build(prefsPath, null);
			commands = new Commands(TextWriter.Null);
		}

		public void Dispose()
		{
			File.Delete(prefsPath);
		}

		protected static void Seconds(float seconds)
		{
			Commands.Frames((int)Math.Round(seconds * 30f));
		}

		protected static bool IsShown(string screen)
		{
			GameObject go = Commands.FindPath("UI Root/" + screen);
			return go != null && go.activeSelf;
		}

		protected static string StateName()
		{
			return GameMgr.Instance.GetGameStateMgr().GetCurrentStateName();
		}

		/// <summary>
		/// Boots to the main menu and taps Start.
		/// </summary>
		protected void StartGame()
		{
			Seconds(10);
			Assert.True(commands.Click("UI Root/UIMainMenu/StartGroup/Start"));
			Seconds(1);
		}
	}
}
