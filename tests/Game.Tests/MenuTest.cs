/*
 * Each test starts from the fresh world that GameTest builds. Values are saved through
 * GameMgr.GetUDM before booting where a case needs them. Screens are then driven by clicking paths
 * under "UI Root" and letting frames pass. The private helpers build on each other: ToSecondFight
 * grants cards and goes through ToWorldMap, which goes through StartGame. The checks read label
 * text, button enabled state, Time.timeScale, saved ints and whether a path is found.
 */
using System.Collections;
using System.Collections.Generic;
using LORVINEX;
using LORVINEX.Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Tutorials, pause, quit prompt, settings, dialogs and cheat panel.
	/// </summary>
	public class MenuTest : GameTest
	{
		/// <summary>
		/// Boots to the world map (the first fight counted as done).
		/// </summary>
		private void ToWorldMap()
		{
			// Saved before StartGame so the boot already sees it. The assert below holds it to the
			// world map, while ToFirstFight, which leaves it unset, lands in the fight.
			GameMgr.GetUDM().SetInt("RobotFinishedLevel", 0);
			StartGame();
			Assert.True(IsShown("UIWorldMap"));
		}

		// The first fight (the tutorial), past its comic and title card.
		private void ToFirstFight()
		{
			StartGame();
			// The four seconds let the comic appear before the tap advances it. The 1.5 s after
			// that let the title card show before Continue, and Click asserts that the click
			// succeeded.
			Seconds(4);
			commands.Run("tap");
			Seconds(1.5f);
			Click("UIRobotTitleCard/Continue");
		}

		// Fight 1, from the world map with the tutorial's two cards, past its loadout.
		private void ToSecondFight()
		{
			Seconds(1);
			// Both cards are owned before booting so the loadout offers Rocket. The Equip, Rocket,
			// Equip clicks below keep the order of GameTest.EquipAndPlay.
			GSRobot.GetDataRobotMode().GetAttack("Punch").SetOwnedByPlayer(true);
			GSRobot.GetDataRobotMode().GetAttack("Rocket").SetOwnedByPlayer(true);
			ToWorldMap();
			// Run, unlike Click, neither asserts nor waits, so the fight choice comes straight
			// after.
			commands.Run("click UI Root/UIWorldMap/Fight1");
			Click("UIKaijuSelect/Fight");
			Seconds(3);
			Click("UIRobotTitleCard/Continue");
			Click("UIRobotLoadout/Equip");
			Click("UIRobotLoadout/Cards/Rocket");
			Click("UIRobotLoadout/Equip");
			Click("UIRobotLoadout/Play");
			Assert.True(IsShown("UIHUDRobot"));
		}

		/// <summary>
		/// Asserts the click, then waits 0.5 s, which Seconds rounds to 15 frames at 30 per second.
		/// </summary>
		private void Click(string path)
		{
			Assert.True(commands.Click("UI Root/" + path));
			Seconds(0.5f);
		}

		private void ClickCheat(string label)
		{
			Click("UICheat/Scroll/Grid/" + label);
		}

		/// <summary>
		/// FindPath giving null makes this throw, so a path that may be absent needs Active checked
		/// first.
		/// </summary>
		private static string Text(string path)
		{
			return Commands.FindPath("UI Root/" + path).GetComponent<UILabel>().text;
		}

		/// <summary>
		/// True whenever FindPath returns an object. Unlike IsShown, it does not check activeSelf,
		/// and it takes any path under UI Root, not just a screen.
		/// </summary>
		private static bool Active(string path)
		{
			return Commands.FindPath("UI Root/" + path) != null;
		}

		private static UIButton Button(string path)
		{
			return Commands.FindPath("UI Root/" + path).GetComponent<UIButton>();
		}

		/// <summary>
		/// Counts frames, not real time: 600 frames are 20 s of game time. There is no sleep
		/// between frames, unlike GameTest.Until, which caps real time.
		/// </summary>
		private static void WaitFor(System.Func<bool> condition)
		{
			for (int i = 0; i < 600 && !condition(); i++)
			{
				Commands.Frames(1);
			}
			Assert.True(condition());
		}

		[Fact]
		public void FirstFightWalksThroughItsTutorial()
		{
			ToFirstFight();
			Assert.Equal("Tutorial/Robot_Attack", Text("UITutorial/Box/Label1"));
			Assert.False(Button("UIHUDRobot/Pause").isEnabled);
			// After four more seconds Attack2 is still disabled, so only Attack1 is tapped, and
			// that moves the tutorial to its next text.
			Seconds(4);
			Assert.False(Button("UIHUDRobot/Attack2").isEnabled);
			Click("UIHUDRobot/Attack1");
			Assert.Equal("Tutorial/Robot_Fight", Text("UITutorial/Box/Label1"));
			Seconds(3);
			Assert.False(IsShown("UITutorial"));

			// Paused, the tutorial fight cannot be left for the map; retry starts it again, its
			// tutorial too.
			Click("UIHUDRobot/Pause");
			Assert.False(Button("UIPause/WorldMapButton").isEnabled);
			// Pause sets timeScale to 0 (see the fight test below), so Retry must restore it to 1.
			Click("UIPause/Retry");
			Assert.Equal(1f, Time.timeScale);
			Assert.True(IsShown("UIRobotTitleCard"));
			Seconds(3);
			Click("UIRobotTitleCard/Continue");
			Assert.True(IsShown("UITutorial"));
			Assert.Equal("Tutorial/Robot_Attack", Text("UITutorial/Box/Label1"));
		}

		[Fact]
		public void ADoneTutorialIsSkipped()
		{
			GameMgr.GetUDM().SetInt("TutorialRobotDone", 1);
			ToFirstFight();
			// Only three frames pass. The check is that the tutorial is absent right after the
			// title card, and that Pause, disabled during the tutorial above, is enabled.
			Commands.Frames(3);
			Assert.False(IsShown("UITutorial"));
			Assert.True(Button("UIHUDRobot/Pause").isEnabled);
		}

		[Fact]
		public void FirstRunWalksThroughItsTutorialThenShowsTheLoadout()
		{
			ToWorldMap();
			// Clicked through Run, so there is no assert and no wait; the three seconds below give
			// the run time to load.
			commands.Run("click UI Root/UIWorldMap/Run0");
			Seconds(3);
			Assert.True(IsShown("UITapToStart"));
			commands.Run("tap");

			// The section's first trigger pauses the run until a tap.
			WaitFor(delegate() { return IsShown("UITutorial"); });
			Assert.Equal("Tutorial/Run_Jump", Text("UITutorial/Tap/Label1"));
			Assert.Equal(0f, Time.timeScale);
			// No frame passes between this tap and the check, so timeScale must be back to 1
			// within the tap itself.
			commands.Run("tap");
			Assert.Equal(1f, Time.timeScale);
			// The HUD shows the section's text, then the next section clears it.
			WaitFor(delegate() { return Text("UIHUD/TutorialText") == "Tutorial/Run_Section"; });
			// Active guards Text, which would throw while the label's path is not found.
			WaitFor(delegate() { return Active("UITutorial/Box/Label1") && Text("UITutorial/Box/Label1") == "Tutorial/Run_Done"; });
			WaitFor(delegate() { return !IsShown("UITutorial"); });
			WaitFor(delegate() { return Text("UIHUD/TutorialText") == ""; });
			WaitFor(delegate() { return GameMgr.GetUDM().GetInt("TutorialRunDone", 0) == 1; });

			// The run tutorial is now saved as done, so a retry skips it and opens on the run
			// loadout.
			Click("UIHUD/Pause");
			Click("UIPause/Retry");
			Seconds(3);
			Assert.True(IsShown("UIRunLoadout"));
			Assert.False(IsShown("UITutorial"));
		}

		[Fact]
		public void RunQuitFromPauseMidTutorialEndsTheTutorial()
		{
			ToWorldMap();
			commands.Run("click UI Root/UIWorldMap/Run0");
			Seconds(3);
			commands.Run("tap");
			WaitFor(delegate() { return IsShown("UITutorial"); });
			commands.Run("tap");
			Click("UIHUD/Pause");
			Assert.Equal(0f, Time.timeScale);
			Click("UIPause/WorldMapButton");
			Seconds(1);
			// The world map belongs to the state named "mainmenu", as the fight test below also
			// shows with UIWorldMap visible. Leaving must also undo the pause's timeScale of 0 and
			// end the tutorial manager.
			Assert.Equal("mainmenu", StateName());
			Assert.Equal(1f, Time.timeScale);
			Assert.False(IsShown("UITutorial"));
			Assert.False(GameMgr.Instance.GetTutorialMgr().IsActive());
		}

		[Fact]
		public void PausedFightWaitsForContinueAndQuitsToTheMap()
		{
			// The second fight is used because in the tutorial fight the pause screen's
			// WorldMapButton is disabled.
			ToSecondFight();
			Click("UIHUDRobot/Pause");
			Assert.True(IsShown("UIPause"));
			Assert.Equal(0f, Time.timeScale);
			Click("UIPause/Continue");
			Assert.False(IsShown("UIPause"));
			Assert.Equal(1f, Time.timeScale);

			Click("UIHUDRobot/Pause");
			Click("UIPause/WorldMapButton");
			Seconds(1);
			Assert.Equal("mainmenu", StateName());
			Assert.True(IsShown("UIWorldMap"));
			Assert.Equal(1f, Time.timeScale);
		}

		[Fact]
		public void BackKeyOnTheWorldMapAsksBeforeQuitting()
		{
			ToWorldMap();
			commands.Run("key Escape");
			Seconds(0.5f);
			Assert.True(IsShown("UIQuitPrompt"));
			Click("UIQuitPrompt/No");
			Assert.False(IsShown("UIQuitPrompt"));
			// No must leave the quit flag unset; only Yes sets it.
			Assert.False(EngineHost.QuitRequested);

			commands.Run("key Escape");
			Seconds(0.5f);
			Click("UIQuitPrompt/Yes");
			Assert.True(EngineHost.QuitRequested);
		}

		[Fact]
		public void MusicAndSoundStayOffAfterARestart()
		{
			ToWorldMap();
			Click("UIWorldMap/Settings");
			Click("UISettings/Music");
			Click("UISettings/Sfx");
			Assert.True(Active("UISettings/Music/MusicOff"));
			Assert.False(Active("UISettings/Music/MusicOn"));

			// Rebuilding from the same prefs file acts as the restart, so only what the settings
			// saved comes back. The server URL, given in the GameTest constructor, is null here.
			World.Build(prefsPath, null);
			ToWorldMap();
			Assert.False(GameMgr.Instance.GetAudioMgr().IsBGMusicEnabled());
			Assert.False(GameMgr.Instance.GetAudioMgr().IsSfxEnabled());
			Click("UIWorldMap/Settings");
			Assert.True(Active("UISettings/Music/MusicOff"));
			Assert.True(Active("UISettings/Sfx/SfxOff"));

			// One more click turns music back on; Sfx was not clicked again and stays off.
			Click("UISettings/Music");
			Assert.True(GameMgr.Instance.GetAudioMgr().IsBGMusicEnabled());
			Assert.True(Active("UISettings/Music/MusicOn"));
		}

		[Fact]
		public void ResetDataAsksFirstAndNoKeepsTheData()
		{
			ToWorldMap();
			GameMgr.GetUDM().SetInt("PlayerLevel", 3);
			Click("UIWorldMap/Settings");
			// Music is turned off here so that the reset's last check can show that Yes turns it
			// back on.
			Click("UISettings/Music");

			Click("UISettings/ResetData");
			Assert.Equal("Reset Data", Text("UIDialog/Title"));
			// This dialog has Yes and No but no OK, the reverse of ShowOKDialog's dialog below.
			Assert.False(Active("UIDialog/OK"));
			Click("UIDialog/No");
			Assert.False(IsShown("UIDialog"));
			Assert.Equal(3, GameMgr.GetUDM().GetInt("PlayerLevel", 0));

			Click("UISettings/ResetData");
			Click("UIDialog/Yes");
			Assert.False(IsShown("UIDialog"));
			// Yes closes the settings as well as the dialog.
			Assert.False(IsShown("UISettings"));
			Assert.Equal(0, GameMgr.GetUDM().GetInt("PlayerLevel", 0));
			Assert.True(GameMgr.Instance.GetAudioMgr().IsBGMusicEnabled());
		}

		[Fact]
		public void FacebookLogsInAndOutThroughTheSettings()
		{
			ToWorldMap();
			Click("UIWorldMap/Settings");
			Assert.Equal("Connect", Text("UISettings/Login/Label"));

			// Logging in asks nothing; logging out opens a confirmation dialog first.
			Click("UISettings/Login");
			Assert.True(GameMgr.GetUDM().IsFBLoggedIn());
			Assert.Equal("Log Out", Text("UISettings/Login/Label"));
			Assert.False(IsShown("UIDialog"));

			Click("UISettings/Login");
			Assert.Equal("Log Out", Text("UIDialog/Title"));
			Click("UIDialog/Yes");
			Assert.False(GameMgr.GetUDM().IsFBLoggedIn());
			Assert.Equal("Connect", Text("UISettings/Login/Label"));

			// The button state is read back when the settings open again.
			Click("UISettings/Login");
			// Logged in again without a dialog, the settings are closed and reopened, so the label
			// must come from the saved login state.
			Click("UISettings/Back");
			Click("UIWorldMap/Settings");
			Assert.Equal("Log Out", Text("UISettings/Login/Label"));
		}

		[Fact]
		public void SettingsOpenCreditsAndTheTermsPage()
		{
			ToWorldMap();
			Click("UIWorldMap/Settings");
			Assert.StartsWith("Version ", Text("UISettings/Version"));
			Click("UISettings/Credits");
			Assert.True(IsShown("UICredits"));
			Click("UICredits/Back");
			Click("UISettings/Terms");
			Assert.Equal("http://terms.example/LORVINEX/termsandconditions.html", Text("UIWebView/Url"));
			Click("UIWebView/Back");
			Assert.False(IsShown("UIWebView"));
			Assert.True(IsShown("UISettings"));
			// An event without data reaches the analytics service too.
			Click("UISettings/Feedback");
			Assert.Contains("TrackEvent complete.feedback.settings =", UA.Analytics.Instance.calls);
		}

		[Fact]
		public void DialogsShowOneAtATimeAndTooltipsWaitBeforeClosing()
		{
			ToWorldMap();
			UIMgr ui = GameMgr.Instance.GetUIMgr();
			// Two requests in a row: only the first, an OK dialog without Yes, shows. After OK, no
			// dialog remains shown half a second later.
			ui.ShowOKDialog("First", "one", null);
			ui.ShowDialog("Second", "two", null);
			Seconds(0.5f);
			Assert.Equal("First", Text("UIDialog/Title"));
			Assert.False(Active("UIDialog/Yes"));
			Click("UIDialog/OK");
			Assert.False(IsShown("UIDialog"));

			Hashtable param = new Hashtable();
			param.Add("label", "Tip");
			ui.ShowUI("UITooltip", param);
			// A tap two frames after opening leaves the tooltip up; a tap half a second later
			// closes it.
			Commands.Frames(2);
			commands.Run("tap");
			Assert.True(IsShown("UITooltip"));
			Assert.Equal("Tip", Text("UITooltip/Label"));
			Seconds(0.5f);
			commands.Run("tap");
			Seconds(0.5f);
			Assert.False(IsShown("UITooltip"));
		}

		[Fact]
		public void CheatPanelAddsGemsAndShowsTheDebugLine()
		{
			ToWorldMap();
			Seconds(1);
			// A fresh save starts at 0 gems. The cheats below add 100 and take 10, so 100 - 10
			// gives "Gems 90", while 1000 coins read "1000(c)".
			Assert.Equal("Gems 0", Text("UIWorldMap/Gems"));
			Assert.False(Active("UIWorldMap/Debug/Info"));

			Click("UIWorldMap/Cheat");
			ClickCheat("Add Gems 100");
			ClickCheat("Sub Gems 10");
			ClickCheat("Add Coins 1000");
			ClickCheat("Toggle Debug Display");
			Click("UICheat/Back");
			Assert.False(IsShown("UICheat"));
			Assert.Equal("Gems 90", Text("UIWorldMap/Gems"));
			Assert.Equal("1000(c)", Text("UIWorldMap/Coins"));
			Assert.True(Active("UIWorldMap/Debug/Info"));

			Click("UIWorldMap/Cheat");
			ClickCheat("Toggle Debug Display");
			Assert.False(Active("UIWorldMap/Debug/Info"));
			// One Level Up opens UILevelUp, and the map's label then reads "Level 1".
			ClickCheat("Level Up");
			Assert.True(IsShown("UILevelUp"));
			Assert.Equal("Level 1", Text("UIWorldMap/Level"));
		}

		[Fact]
		public void CheatPanelResetSaveDataLeavesEachGoalCountingOnce()
		{
			ToWorldMap();
			Click("UIWorldMap/Cheat");
			ClickCheat("Reset Save Data");
			ClickCheat("Play Run Ep 0");
			Seconds(3);
			Assert.Equal("run", StateName());
			// After the reset, one run must add exactly 1 to this goal's saved counter; 2 would
			// mean the goal was counted twice.
			Assert.Equal(1, GameMgr.GetUDM().GetInt("_Goal00Runs.Track.RunPlayCountUpdate"));
		}

		[Fact]
		public void CheatPanelPlaysTheChosenEpisodeWithTheChosenRunner()
		{
			ToWorldMap();
			Click("UIWorldMap/Cheat");
			ClickCheat("Use Blue Spade");
			ClickCheat("Play Run Ep 1");
			Seconds(3);
			Assert.Equal("run", StateName());
			// Ep 1 is saved as run level 1, and the blue runner chosen above as the ground runner.
			Assert.Equal(1, GameMgr.GetUDM().GetInt("RunCurrentLevel", 0));
			// The run keeps the chosen runner instead of setting GameMgr.currentRanger's, and that
			// runner, not the sky's, runs.
			Assert.Equal("BlueSpade", PlayerPrefs.GetString("CurrentRunnerGround", ""));
			commands.Run("tap");
			Assert.IsType<RunnerGround>(((GSRun)GameMgr.Instance.GetGameStateMgr().GetCurrentState()).GetCurrentRunner());
		}

		[Fact]
		public void CheatPanelRunStateFallsBackToTheSceneFirstRunnerAndEpisode()
		{
			// A saved run level past the scene's episodes, and runners that the scene lacks.
			GameMgr.GetUDM().SetInt("RunCurrentLevel", 7);
			// With the run tutorial marked done, the run opens on UIRunLoadout, as the retry in
			// FirstRunWalksThroughItsTutorialThenShowsTheLoadout shows, so Play is clicked below.
			GameMgr.GetUDM().SetInt(PrefsTypes.TutorialRunDone, 1);
			ToWorldMap();
			Click("UIWorldMap/Cheat");
			ClickCheat("Use Yellow Diamond");
			ClickCheat("Use Tank");
			ClickCheat("Run State");
			Seconds(3);
			Click("UIRunLoadout/Play");
			Seconds(3);
			// The first runner runs episode 0's sections and picks up their coins.
			Assert.True(GameMgr.GetUDM().GetInt(PrefsTypes.CurrentCoins) > 0);
		}
	}
}
