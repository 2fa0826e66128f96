// The base of every test: a new world from empty saved data, against the platform stand-in, driven by
// frames as the host does.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LORVINEX;
using LORVINEX.Host;
using PlatformServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public abstract class GameTest : IDisposable
	{
		private static Server shared;

		protected readonly string prefsPath;
		protected readonly Commands commands;

		protected GameTest()
		{
			prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
			World.Build(prefsPath, SharedServer().GetUrl());
			commands = new Commands(TextWriter.Null);
		}

		public void Dispose()
		{
			File.Delete(prefsPath);
		}

		/// <summary>
		/// The stand-in that the tests of one class share, started on a free loopback port.
		/// </summary>
		protected static Server SharedServer()
		{
			if (shared == null)
			{
				shared = NewServer(0);
			}
			return shared;
		}

		protected static Server NewServer(int port)
		{
			Server server = new Server(Server.GameClientId, Server.GameClientSecret, Server.GameUsername, Server.GamePassword);
			server.log = TextWriter.Null;
			server.Start(port);
			return server;
		}

		protected static void Seconds(float seconds)
		{
			Commands.Frames((int)Math.Round(seconds * 30f));
		}

		// Lets frames pass until cond holds (at most 20 s of real time).
		protected static void Until(Func<bool> cond)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!cond() && watch.Elapsed.TotalSeconds < 20)
			{
				Commands.Frames(1);
				Thread.Sleep(1);
			}
			Assert.True(cond());
		}

		// Lets the platform's pending calls end.
		protected static void WaitCalls()
		{
			Until(delegate { return !TorrobexPlatformMgr.Instance.hasPendingRequests(); });
			Seconds(0.5f);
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
		/// Boots to the main menu and closes its free-load screen.
		/// </summary>
		protected void Boot()
		{
			Seconds(10);
			Until(delegate { return IsShown("UIFreeLoadVerification_Lantevia"); });
			Assert.True(commands.Click("UI Root/UIFreeLoadVerification_Lantevia/Close"));
			Seconds(1);
		}

		/// <summary>
		/// Boots to the main menu and taps Start.
		/// </summary>
		protected void StartGame()
		{
			Boot();
			Assert.True(commands.Click("UI Root/UIMainMenu/StartGroup/Start"));
			Seconds(1);
		}

		/// <summary>
		/// On the fight's loadout: the tutorial's two cards in their slots, then Play.
		/// </summary>
		protected void EquipAndPlay()
		{
			commands.Click("UI Root/UIRobotLoadout/Equip");
			commands.Click("UI Root/UIRobotLoadout/Cards/Rocket");
			commands.Click("UI Root/UIRobotLoadout/Equip");
			Seconds(0.1f);
			Assert.True(commands.Click("UI Root/UIRobotLoadout/Play"));
		}

		/// <summary>
		/// Taps every attack button (or none) until the fight's summary shows, and through the
		/// comic shown on the way; returns that comic's name, or null.
		/// </summary>
		protected string FightUntilSummary(bool attack)
		{
			string comic = null;
			for (int i = 0; i < 600 && !IsShown("UIRobotSummary"); i++)
			{
				if (attack && IsShown("UIHUDRobot"))
				{
					commands.Click("UI Root/UIHUDRobot/Attack1");
					commands.Click("UI Root/UIHUDRobot/Attack2");
				}
				if (IsShown("UIComics"))
				{
					foreach (Transform t in Commands.FindPath("UI Root/UIComics").transform)
					{
						if (t.gameObject.activeSelf && t.name.StartsWith("Comics"))
						{
							comic = t.name;
						}
					}
					commands.Run("tap");
				}
				Seconds(0.2f);
			}
			Seconds(0.5f);
			Assert.True(IsShown("UIRobotSummary"));
			return comic;
		}

		/// <summary>
		/// Registers the number through the gate (opened as the world map does), verified when
		/// asked with the code the server sent.
		/// </summary>
		protected void Register(Server server, string number, bool verify)
		{
			string gate = "UI Root/UIGateSubscription_Lantevia";
			GameMgr.Instance.GetUIMgr().ShowUI("UIGateSubscription_Lantevia");
			Seconds(1);
			Assert.True(commands.Run("type " + gate + "/Number " + number));
			Assert.True(commands.Click(gate + "/Register"));
			WaitCalls();
			if (verify)
			{
				Assert.True(commands.Run("type " + gate + "/Code " + server.GetVerifyCode(number)));
				Assert.True(commands.Click(gate + "/Verify"));
				WaitCalls();
			}
		}

		/// <summary>
		/// A new number of the shared server, registered, verified and subscribed (the carrier's
		/// part is the test's own call), the gate closed.
		/// </summary>
		protected void Subscribe()
		{
			string number = "917" + new System.Random().Next(1000000, 10000000);
			Register(SharedServer(), number, true);
			SharedServer().MarkSubscribed(number);
			Assert.True(commands.Click("UI Root/UIGateSubscription_Lantevia/Subscribe"));
			WaitCalls();
			Assert.Equal("subscribed", PlayerPrefs.GetString("LanteviaSubscribedState"));
		}
	}
}
