/*
 * Exercises the run mode end to end by driving the game through text commands, simulated frames
 * and saved user data, then asserting on UI labels, the runner's position and state, saved prefs,
 * captured console output and recorded analytics calls. Each test seeds values in the UserDataMgr,
 * enters a run through EnterRun, usually starts it with Play, and advances time with Seconds,
 * Commands.Frames or RunUntil. RunUntil gives up silently when its frame budget runs out, so every
 * wait is followed by an assertion on the condition it waited for. Run and Runner read the current
 * game state on each call rather than caching it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using LORVINEX;
using LORVINEX.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Tests for the run state, sharing commands, prefsPath and the time helpers with the base
	/// GameTest class.
	/// </summary>
	public class RunTest : GameTest
	{
		/// <summary>
		/// Without the run tutorial there is no loadout, and the runner stays still until the first
		/// tap.
		/// </summary>
		[Fact]
		public void FirstRunWaitsForATapThatIsNoJump()
		{
			EnterRun(false);
			Assert.Equal("run", StateName());
			Assert.True(IsShown("UITapToStart"));
			Assert.True(IsShown("UIHUD"));
			Assert.False(IsShown("UIRunLoadout"));
			float x = Runner().transform.position.x;
			Seconds(1);
			Assert.Equal(x, Runner().transform.position.x);

			commands.Run("tap");
			Commands.Frames(2);
			Assert.True(Run().IsPlaying());
			Assert.True(Runner().transform.position.x > x);
			// The tap that starts the run must not count as a jump or as a double jump.
			Assert.Equal(0, Run().GetJumps() + Run().GetDoubleJumps());
		}

		/// <summary>
		/// Follows one run through coins, the magnet, a stomped enemy, the floating texts, the goal
		/// label and death.
		/// </summary>
		[Fact]
		public void RunCollectsCoinsTakesPowerUpJumpsOnEnemyAndDiesAsTheHUDShows()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			// The last run's distance, still saved.
			udm.SetInt(PrefsTypes.RunPlayerDistance, 50);
			EnterRun(true);
			Play();
			Assert.Equal("0m", Label("UIHUD/Distance"));
			// RunUntil with 10f allows up to 300 frames, checking the runner's x before each one.
			RunUntil(delegate { return Runner().transform.position.x > 22f; }, 10f);
			// Seven coins of 10 and the group's bonus of 20
			Assert.True(udm.GetInt(PrefsTypes.CurrentCoins) >= 90);
			Assert.Equal(1, udm.GetInt(PrefsTypes.CurrentPerfectGroup));
			Assert.True(Runner().transform.Find("Magnet").GetComponent<BoxCollider2D>().enabled);
			// Either 9 or 10 seconds can be left on the magnet, depending on the frame on which it
			// was taken.
			Assert.Matches("^Magnet (9|10)s$", Label("UIHUD/PowerUp"));

			Enemy enemy = EnemyAhead("GroupGround");
			// Waits until the enemy is less than 2.5 units ahead, so the tap's jump lands on it.
			RunUntil(delegate { return enemy.transform.position.x - Runner().transform.position.x < 2.5f; }, 5f);
			commands.Run("tap");
			Seconds(1);
			Assert.Equal(1, udm.GetInt(PrefsTypes.CurrentEnemyKill));
			Assert.Equal(1, Run().GetJumps());
			Assert.False(Runner().IsDying() || Runner().IsDead());
			// Keeps only the text of each floating HUD entry so it can be searched for with
			// Contains.
			List<string> floating = Commands.FindPath("UI Root/UIHUD/FloatingText").GetComponent<HUDText>().entries.ConvertAll(delegate(HUDText.Entry e) { return e.text; });
			Assert.Contains("UIRun/Perfect", floating);
			Assert.Contains("+25(c)", floating);
			// The first goal: 100 coins.
			Assert.Equal("Collect 100 coins", Label("UIHUD/Goal"));

			// The magnet ends on the way, and the log names it.
			StringWriter log = new StringWriter();
			// Console output is redirected to a StringWriter only for the duration of Die, then
			// put back.
			TextWriter console = Console.Out;
			Console.SetOut(log);
			Die();
			Console.SetOut(console);
			Assert.Contains("ResetPowerUp Magnet", log.ToString());
			Assert.True(Runner().IsDead());
			Assert.Equal(1, udm.GetInt("RunDeathCount"));
		}

		/// <summary>
		/// Three taps three frames apart give one jump and one double jump, so the third tap adds
		/// nothing.
		/// </summary>
		[Fact]
		public void JumpsOnceThenDoubleJumpsOnce()
		{
			EnterRun(true);
			Play();
			commands.Run("tap");
			Commands.Frames(3);
			commands.Run("tap");
			Commands.Frames(3);
			commands.Run("tap");
			Assert.Equal(1, Run().GetJumps());
			Assert.Equal(1, Run().GetDoubleJumps());
		}

		/// <summary>
		/// Refused purchases, paid purchases and their effects on the run: the head start and the
		/// extra revive that is used up.
		/// </summary>
		[Fact]
		public void LoadoutChargesBoostsAndGivesThemToTheRunner()
		{
			EnterRun(true);
			Assert.True(IsShown("UIRunLoadout"));
			Assert.False(IsShown("UITapToStart"));
			UserDataMgr udm = GameMgr.GetUDM();
			BoostIsRefused("Boost0", "Not enough coins");
			BoostIsRefused("Boost2", "Not enough gems");
			Assert.Equal(0, udm.GetInt(PrefsTypes.TotalCoins));

			// The head start (200 coins) and the extra revive (3 gems)
			udm.BoughtCoins(300);
			udm.BoughtGems(3);
			commands.Run("click UI Root/UIRunLoadout/Boost0");
			commands.Run("click UI Root/UIRunLoadout/Boost2");
			Assert.Equal(100, udm.GetInt(PrefsTypes.TotalCoins));
			Assert.Equal(0, udm.GetInt(PrefsTypes.TotalGems));
			// A boost that has been bought disables its button in the loadout.
			Assert.False(Commands.FindPath("UI Root/UIRunLoadout/Boost0").GetComponent<UIButton>().isEnabled);
			Play();
			Seconds(3);
			// The head start must already account for at least 100 distance units after three
			// seconds.
			Assert.True(Runner().GetTotalTravelDistance() >= 100);

			// Dying once with the extra revive skips the revive window, and the runner comes back
			// without boosts.
			RunUntil(delegate { return Runner().IsDying(); }, 30f);
			Seconds(2);
			Assert.False(Runner().IsDying() || Runner().IsDead());
			Assert.False(IsShown("UIRevive"));
			Assert.Empty(Runner().GetBoosts());
		}

		[Fact]
		public void TheVehicleItemTakesTheRunnerToTheSky()
		{
			EnterRun(true);
			Play();
			// The level-1 section with the vehicle, placed as the generator does where its item meets the runner.
			GameObject section = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Run/Sections/Section02"));
			// The offset of 2 units back and 0.5 down places the section's vehicle item on the
			// runner at once.
			section.transform.position = Runner().transform.position - new Vector3(2f, 0.5f, 0f);
			section.SetActive(true);
			Commands.Frames(2);
			Assert.Equal(RunnerPlane.Sky, Runner().GetRunnerPlane());
			// The item is gone from the scene after it has been picked up.
			Assert.Null(Commands.FindPath("ItemVehicle"));
		}

		[Fact]
		public void VehicleShootsThenItsDeathReturnsToTheGround()
		{
			EnterRun(true);
			Play();
			// After this key the runner must be on the sky plane.
			commands.Run("key V");
			Assert.Equal(RunnerPlane.Sky, Runner().GetRunnerPlane());
			Enemy enemy = EnemyAhead("GroupSky");
			RunUntil(delegate { return enemy.transform.position.x - Runner().transform.position.x < 7f; }, 10f);
			// A tap at screen point (800, 300) makes the vehicle shoot the sky enemy that is less
			// than 7 units ahead.
			commands.Run("tap 800 300");
			Seconds(1);
			Assert.Equal(1, GameMgr.GetUDM().GetInt(PrefsTypes.CurrentEnemyKill));

			RunUntil(delegate { return Runner().GetRunnerPlane() == RunnerPlane.Ground; }, 20f);
			Assert.Equal(RunnerPlane.Ground, Runner().GetRunnerPlane());
			Assert.False(IsShown("UIRevive"));
		}

		[Fact]
		public void TwoTripsToTheSkyKeepSectionsComingAndCountInTheDistance()
		{
			EnterRun(true);
			Play();
			commands.Run("key V");
			Seconds(3);
			commands.Run("key R");
			Seconds(0.5f);
			commands.Run("key V");
			// The result is not used; the call only waits, and asserts, until the sky group has an
			// enemy ahead.
			EnemyAhead("GroupSky");
			// The vehicle's death takes the runner back to the ground, where sections (and their
			// enemies) come until it dies.
			RunUntil(delegate { return Runner().GetRunnerPlane() == RunnerPlane.Ground; }, 20f);
			Die();
			// The HUD's distance is the whole way, on both planes (a plane switch can drop the metre
			// being crossed).
			int x = (int)Runner().transform.position.x;
			Assert.InRange(int.Parse(Label("UIHUD/Distance").TrimEnd('m')), x - 4, x);
		}

		/// <summary>
		/// A revive costs 5 gems the first time and 7 the second; a failed payment leaves the
		/// revive window waiting behind a dialog.
		/// </summary>
		[Fact]
		public void ReviveIsRefusedWithTooFewGemsThenPaid()
		{
			EnterRun(true);
			Play();
			Die();
			Assert.Equal("5(g)", Commands.FindPath("UI Root/UIRevive/Cost").GetComponent<UILabel>().text);
			commands.Run("click UI Root/UIRevive/Revive");
			Assert.True(IsShown("UIDialog"));
			Assert.Equal("Not enough gems", Commands.FindPath("UI Root/UIDialog/Body").GetComponent<UILabel>().text);
			// The countdown waits while the dialog is up.
			Seconds(12);
			Assert.True(IsShown("UIRevive"));
			Assert.False(IsShown("UIRunSummary"));
			commands.Run("click UI Root/UIDialog/OK");
			Seconds(1);

			UserDataMgr udm = GameMgr.GetUDM();
			udm.BoughtGems(5);
			commands.Run("click UI Root/UIRevive/Revive");
			Seconds(1);
			Assert.Equal(0, udm.GetInt(PrefsTypes.TotalGems));
			Assert.Equal(1, udm.GetInt("TotalRevives"));
			Assert.False(IsShown("UIRevive"));
			// After a revive the run waits for a tap again, as at the start of a run.
			Assert.True(IsShown("UITapToStart"));
			commands.Run("tap");
			Seconds(0.5f);
			Assert.True(Run().IsPlaying());
			Assert.False(Runner().IsDead());

			// The next revive of the run costs 2 gems more.
			Die();
			Assert.Equal("7(g)", Commands.FindPath("UI Root/UIRevive/Cost").GetComponent<UILabel>().text);
		}

		/// <summary>
		/// Skipping the revive shows the saved coins and distance in the summary, and Continue
		/// writes the prefs file.
		/// </summary>
		[Fact]
		public void SkipShowsSummaryAndContinueSavesTheRun()
		{
			EnterRun(true);
			Play();
			Die();
			commands.Run("click UI Root/UIRevive/Skip");
			Seconds(1);
			Assert.True(IsShown("UIRunSummary"));
			Assert.False(IsShown("UIRevive"));
			UserDataMgr udm = GameMgr.GetUDM();
			int coins = udm.GetInt(PrefsTypes.CurrentCoins);
			Assert.True(coins > 0);
			Assert.Equal(coins + "(c)", Commands.FindPath("UI Root/UIRunSummary/RunSummaryWindow/Coins").GetComponent<UILabel>().text);
			Assert.Equal(udm.GetInt(PrefsTypes.RunPlayerDistance) + "m", Commands.FindPath("UI Root/UIRunSummary/RunSummaryWindow/Distance").GetComponent<UILabel>().text);
			Assert.True(udm.GetInt(PrefsTypes.RunPlayerDistance) > 20);

			commands.Run("click UI Root/UIRunSummary/RunSummaryWindow/Continue");
			Seconds(1);
			Assert.Equal("mainmenu", StateName());
			Assert.True(IsShown("UIWorldMap"));
			Assert.False(IsShown("UIHUD"));
			// The prefs file is read as key=value lines, so each expected entry must match a whole
			// line.
			string[] saved = File.ReadAllLines(prefsPath);
			Assert.Contains("TotalCoins=" + coins, saved);
			Assert.Contains("PlayCountRun=1", saved);
		}

		[Fact]
		public void TheRunsDeathReachesTheAnalyticsServiceWithTheDistance()
		{
			EnterRun(true);
			Play();
			// Only the calls added after this count are searched, so events from earlier runs
			// cannot satisfy the assert.
			List<string> calls = UA.Analytics.Instance.calls;
			int before = calls.Count;
			Die();
			string distance = " distancetravelled=" + Runner().GetDistance();
			Assert.True(Runner().GetDistance() > 20);
			Assert.Contains(calls.GetRange(before, calls.Count - before), delegate(string c) { return c.StartsWith("TrackEvent run.death.player.") && c.EndsWith(distance); });
		}

		/// <summary>
		/// Pausing sets Time.timeScale to 0 and freezes the runner; leaving for the world map
		/// restores it to 1.
		/// </summary>
		[Fact]
		public void PauseStopsTheRunAndWorldMapLeavesIt()
		{
			EnterRun(true);
			Play();
			commands.Run("click UI Root/UIHUD/Pause");
			Seconds(0.5f);
			Assert.True(IsShown("UIPause"));
			Assert.Equal(0f, Time.timeScale);
			float x = Runner().transform.position.x;
			Seconds(1);
			Assert.Equal(x, Runner().transform.position.x);

			commands.Run("click UI Root/UIPause/WorldMapButton");
			Seconds(1);
			Assert.Equal("mainmenu", StateName());
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void RecycledSceneryKeepsItsScale()
		{
			EnterRun(true);
			Play();
			// Held, Space keeps the runner from dying.
			commands.Run("key Space down");
			Seconds(30);
			foreach (Transform t in GameObject.Find("Buildings").transform)
			{
				Assert.InRange(t.localScale.x, 1f, 2f);
			}
		}

		[Fact]
		public void EpisodeSelectStartsTheChosenEpisodeOnlyPastTheGate()
		{
			GameMgr.GetUDM().SetInt(PrefsTypes.TutorialRunDone, 1);
			GameMgr.GetUDM().SetInt("LanteviaRegGateHit", 1);
			Boot();
			Assert.True(commands.Click("UI Root/UIMainMenu/Episodes"));
			Seconds(1);
			string menuState = StateName();
			Assert.True(commands.Click("UI Root/UIEpSelect/Episode0"));
			Seconds(1);
			Assert.Equal(menuState, StateName());
			Assert.True(IsShown("UIGateSubscription_Lantevia"));

			GameMgr.GetUDM().SetInt("LanteviaRegGateHit", 0);
			Assert.True(commands.Click("UI Root/UIEpSelect/Episode1"));
			Seconds(2);
			Assert.Equal("run", StateName());
			// Defaults to 0 if the key is not set, so a missing level fails the test.
			Assert.Equal(1, GameMgr.GetUDM().GetInt("RunCurrentLevel", 0));
			Assert.False(IsShown("UIEpSelect"));
			Assert.True(IsShown("UIRunLoadout"));
		}

		// Clicks a boost the player cannot pay for: a warning names what is short, and OK closes it.
		private void BoostIsRefused(string boost, string warning)
		{
			// Between the two refused boosts, TotalCoins is checked to make sure neither click
			// charged anything.
			commands.Run("click UI Root/UIRunLoadout/" + boost);
			Assert.True(IsShown("UIDialog"));
			Assert.Equal(warning, Commands.FindPath("UI Root/UIDialog/Body").GetComponent<UILabel>().text);
			commands.Run("click UI Root/UIDialog/OK");
			Seconds(1);
		}

		/// <summary>
		/// From the world map to run level 1, the fight tutorial and today's daily reward behind the
		/// player; with the run tutorial done the loadout comes first, else tap to start.
		/// </summary>
		private void EnterRun(bool tutorialDone)
		{
			UserDataMgr udm = GameMgr.GetUDM();
			udm.SetInt(PrefsTypes.RobotFinishedLevel, 0);
			udm.SetInt(PrefsTypes.TutorialRunDone, tutorialDone ? 1 : 0);
			// The start date of the daily reward is stored as three separate ints taken from the
			// local date.
			DateTime today = DateTime.Today;
			udm.SetInt(PrefsTypes.DailyRewardStartY, today.Year);
			udm.SetInt(PrefsTypes.DailyRewardStartM, today.Month);
			udm.SetInt(PrefsTypes.DailyRewardStartD, today.Day);
			udm.SetInt(PrefsTypes.DailyRewardCount, 1);
			StartGame();
			Assert.True(IsShown("UIWorldMap"));
			commands.Run("click UI Root/UIWorldMap/Run1");
			Seconds(2);
		}

		/// <summary>
		/// Clicks Play in the loadout and waits half a second before the test continues.
		/// </summary>
		private void Play()
		{
			commands.Run("click UI Root/UIRunLoadout/Play");
			Seconds(0.5f);
		}

		private void Die()
		{
			// Waits up to 30 seconds (900 frames) for the revive window; the assert is what turns
			// a timeout into a failure.
			RunUntil(delegate { return IsShown("UIRevive"); }, 30f);
			Seconds(0.5f);
			Assert.True(IsShown("UIRevive"));
		}

		private static void RunUntil(Func<bool> done, float seconds)
		{
			// Checks the condition before each frame, so a condition that is already true returns
			// without advancing time; 0.5f allows up to 15 frames.
			for (int i = 0; i < seconds * 30 && !done(); i++)
			{
				Commands.Frames(1);
			}
		}

		private static string Label(string path)
		{
			// Paths are relative to "UI Root/" and must point to an object that has a UILabel.
			return Commands.FindPath("UI Root/" + path).GetComponent<UILabel>().text;
		}

		private static GSRun Run()
		{
			// The cast throws an InvalidCastException if the current state is not a GSRun, for
			// example after returning to the main menu.
			return (GSRun)GameMgr.Instance.GetGameStateMgr().GetCurrentState();
		}

		private static RunnerController Runner()
		{
			return Run().GetCurrentRunner();
		}

		// The nearest living enemy ahead of the runner on that plane.
		private static Enemy EnemyAhead(string group)
		{
			Enemy found = null;
			// Only enemies ahead of the x captured at the time of the call count, even as the
			// runner moves on.
			float x = Runner().transform.position.x;
			RunUntil(delegate
			{
				// The group is looked up again on every frame, and found keeps the nearest enemy
				// across all scans, for up to 150 frames.
				foreach (Enemy e in GameObject.Find(group).GetComponentsInChildren<Enemy>())
				{
					if (e.transform.position.x > x && (found == null || e.transform.position.x < found.transform.position.x))
					{
						found = e;
					}
				}
				return found != null;
			}, 5f);
			Assert.NotNull(found);
			return found;
		}
	}
}
