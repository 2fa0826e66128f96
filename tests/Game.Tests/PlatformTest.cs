/*
 * Runs the game's platform flows end to end against a server object created for each test. The
 * constructor starts the server on port 0 and builds the game with that server's URL. Each test
 * then steps game time with Seconds and WaitCalls and taps or types into paths under UI Root.
 * Between steps it changes server-side state, such as subscription, load, promo codes, prizes or
 * awarded gems. It then checks which screens are shown and what UserDataMgr and PlayerPrefs hold.
 * Tests that play a second device rebuild the world on prefsPath plus ".2" and delete that file
 * afterwards.
 */
using System;
using System.IO;
using LORVINEX;
using LORVINEX.Host;
using PlatformServer;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The platform flows against the stand-in server, started in-process on a free loopback port;
	/// the game is built as the host does with --server.
	/// </summary>
	public class PlatformTest : GameTest, IDisposable
	{
		/// <summary>
		/// The number handed to Register in most tests. The same string keys the server's verify
		/// code, subscription and load flags, and is what the game stores as UserMIN.
		/// </summary>
		private const string Globe = "9171234567";
		/// <summary>
		/// The gate screen's path under UI Root. Its controls (Code, Verify, Subscribe, Promo,
		/// Redeem, Close) are reached by appending "/name". Gate + "_Globe" is a separate screen
		/// that the tests expect after a verify that passes the telco check.
		/// </summary>
		private const string Gate = "UIGateSubscription_Lantevia";

		/// <summary>
		/// This is not readonly because ARestartedServerCostsOneReconnect swaps in a new server on
		/// the same port; Dispose stops whichever one is current.
		/// </summary>
		private Server server;

		public PlatformTest()
		{
			// Port 0 leaves the port choice to NewServer. The port actually used is read back from
			// GetUrl, for example when restarting on the same port.
			server = NewServer(0);
			// The server has to exist first, because the game is built with its URL.
			World.Build(prefsPath, server.GetUrl());
		}

		void IDisposable.Dispose()
		{
			server.Stop();
			// Inside this explicit interface implementation, Dispose() binds to the inherited
			// method, not to this one, so there is no recursion. The server is stopped before the
			// base cleanup runs.
			Dispose();
		}

		private static TorrobexPlatformMgr Platform()
		{
			return TorrobexPlatformMgr.Instance;
		}

		private void Type(string path, string text)
		{
			// The path is relative to UI Root, and the text follows it after a space. The assert
			// fails the test if the command reports failure.
			Assert.True(commands.Run("type UI Root/" + path + " " + text));
		}

		private void Tap(string path)
		{
			Assert.True(commands.Click("UI Root/" + path));
		}

		/// <summary>
		/// Boots to the main menu and opens the gate with a registered number, verified when asked.
		/// </summary>
		private void OpenGate(string number, bool verify)
		{
			// Ten seconds of game time plus WaitCalls bring the game to the main menu with its
			// startup platform calls finished, before the number is registered.
			Seconds(10);
			WaitCalls();
			Register(server, number, verify);
		}

		/// <summary>
		/// From the main menu (its free-load screen closed) to the world map at that player level,
		/// with the run tutorial done; then the first run is started.
		/// </summary>
		private void StartRun(int playerLevel)
		{
			UserDataMgr udm = GameMgr.GetUDM();
			// Level 0 is marked finished and the run tutorial done, so Start leads to the world
			// map rather than a first-time flow.
			udm.SetInt(PrefsTypes.RobotFinishedLevel, 0);
			udm.SetInt(PrefsTypes.TutorialRunDone, 1);
			udm.SetInt(PrefsTypes.PlayerLevel, playerLevel);
			DateTime today = DateTime.Today;
			// A start date of today with a count of 1 is the state that DailyReward.Given leaves
			// behind (see RewardTest), so no daily reward screen appears on the way to the run.
			udm.SetInt(PrefsTypes.DailyRewardStartY, today.Year);
			udm.SetInt(PrefsTypes.DailyRewardStartM, today.Month);
			udm.SetInt(PrefsTypes.DailyRewardStartD, today.Day);
			udm.SetInt(PrefsTypes.DailyRewardCount, 1);
			// After boot, the free-load screen covers the main menu, and Start is not found while
			// it is up (see FreeLoadCodeAtTheMainMenuIsClaimedOnceThenStartIsEnabled), so it is
			// closed first.
			Tap("UIFreeLoadVerification_Lantevia/Close");
			Seconds(1);
			Tap("UIMainMenu/StartGroup/Start");
			Seconds(1);
			Assert.True(commands.Run("click UI Root/UIWorldMap/Run1"));
			Seconds(1);
			// This lets the platform calls made when the run starts finish, so callers see either
			// the loadout or the failure screen.
			WaitCalls();
		}

		[Fact]
		public void RunPastLevel4IsRefusedUnsubscribedAndLetThroughSubscribed()
		{
			Seconds(10);
			WaitCalls();
			// No number is registered here, so the player is unsubscribed when a level-4 run is
			// started.
			StartRun(4);
			Assert.Equal("run", StateName());
			Assert.True(IsShown("UIHeartbeatFailed"));
			Assert.False(IsShown("UIRunLoadout"));
			// The default is 0, so a 1 means the refusal recorded one gate hit.
			Assert.Equal(1, GameMgr.GetUDM().GetInt("LanteviaRegGateHit", 0));

			// A second prefs file gives a fresh device with nothing from the refused run. It is
			// deleted right after the run starts, so it is gone even if a later assert fails.
			World.Build(prefsPath + ".2", server.GetUrl());
			OpenGate(Globe, true);
			// The subscription is marked on the server after registration and before the gate
			// closes, so the next run's check sees it.
			server.MarkSubscribed(Globe);
			Tap(Gate + "/Close");
			StartRun(4);
			File.Delete(prefsPath + ".2");
			Assert.False(IsShown("UIHeartbeatFailed"));
			Assert.True(IsShown("UIRunLoadout"));
			Assert.True(Commands.FindPath("UI Root/UIRunLoadout/Play").GetComponent<UIButton>().isEnabled);
			Assert.Equal("subscribed", PlayerPrefs.GetString("LanteviaSubscribedState"));
		}

		[Fact]
		public void RegisterThenVerifyWrongAndRightCodeOpensTheCarriersGate()
		{
			OpenGate(Globe, false);
			// Registering without verify still stores the number locally and leaves a pending code
			// on the server.
			Assert.Equal(Globe, GameMgr.GetUDM().GetString("UserMIN", ""));
			Assert.NotNull(server.GetVerifyCode(Globe));

			// A code the server is expected to reject. The CodeError label shows and the carrier's
			// screen stays hidden.
			Type(Gate + "/Code", "0000");
			Tap(Gate + "/Verify");
			WaitCalls();
			Assert.True(IsShown(Gate + "/CodeError"));
			Assert.False(IsShown(Gate + "_Globe"));

			// With the telco check down, the right code leaves the default gate up.
			string telco = Platform().telcoChkApiUrl;
			// Loopback port 1 is not expected to have a listener, so the telco call fails while
			// the verify call still reaches the server.
			Platform().telcoChkApiUrl = "http://127.0.0.1:1/telcocheck";
			Type(Gate + "/Code", server.GetVerifyCode(Globe));
			Tap(Gate + "/Verify");
			WaitCalls();
			Assert.False(IsShown("UIGateConnectingToServer"));
			Assert.True(IsShown(Gate));
			Assert.False(IsShown(Gate + "_Globe"));

			Platform().telcoChkApiUrl = telco;
			// The right code is still in the Code field from the earlier step, so only Verify is
			// tapped again, now with the telco URL restored.
			Tap(Gate + "/Verify");
			WaitCalls();
			Assert.False(IsShown(Gate + "/CodeError"));
			Assert.False(IsShown("UIGateConnectingToServer"));
			Assert.True(IsShown(Gate + "_Globe"));
		}

		[Fact]
		public void AFailedTokenRequestEndsWithTheTokenInvalid()
		{
			// The server is stopped before boot, so the game's first token request fails.
			server.Stop();
			Seconds(10);
			WaitCalls();
			Assert.True(IsShown("UIHeartbeatFailed"));
			// The token state is stored as the enum's integer value.
			Assert.Equal((int)TorrobexPlatformMgr.AccessTokenState.AccessTokenInvalid, GameMgr.GetUDM().GetInt("AccessTokenState", 0));
		}

		[Fact]
		public void CarrierSubscriptionIsRefusedUntilTheNumberIsSubscribedWithLoad()
		{
			OpenGate(Globe, true);
			Tap(Gate + "/Subscribe");
			WaitCalls();
			// The server does not yet list the number as subscribed, so both the gate's and the
			// carrier screen's Subscribe are refused. The state stays "verified" and one gate hit
			// is counted.
			Assert.True(IsShown("UISubscriptionFailed"));
			Tap(Gate + "_Globe/Subscribe");
			WaitCalls();
			Assert.False(Platform().subscriptionSuccessful);
			Assert.Equal("verified", PlayerPrefs.GetString("LanteviaSubscribedState"));
			Assert.Equal(1, GameMgr.GetUDM().GetInt("LanteviaRegGateHit", 0));

			server.MarkSubscribed(Globe);
			// The number is subscribed but flagged as having insufficient load. The game shows
			// UIInsufficientLoad and keeps the "verified" state.
			server.MarkInsufficientLoad(Globe, true);
			Tap(Gate + "/Subscribe");
			WaitCalls();
			Assert.True(IsShown("UIInsufficientLoad"));
			Assert.Equal("verified", PlayerPrefs.GetString("LanteviaSubscribedState"));

			server.MarkInsufficientLoad(Globe, false);
			Tap(Gate + "/Subscribe");
			WaitCalls();
			Assert.False(IsShown(Gate));
			Assert.False(IsShown("UIInsufficientLoad"));
			Assert.Equal("subscribed", PlayerPrefs.GetString("LanteviaSubscribedState"));
			// The default here is 1, so reading 0 proves the hit counter was written back to 0
			// rather than left missing.
			Assert.Equal(0, GameMgr.GetUDM().GetInt("LanteviaRegGateHit", 1));
		}

		[Fact]
		public void PromoCodeGivesAccessAndAnInvalidOneShowsInvalidCode()
		{
			// Only "PROMO1" is known to the server, so "WRONG" gets the PromoError label with the
			// exact text "Invalid Code".
			server.AddPromoCode("PROMO1");
			OpenGate(Globe, true);
			Type(Gate + "/Promo", "WRONG");
			Tap(Gate + "/Redeem");
			WaitCalls();
			Assert.True(IsShown(Gate + "/PromoError"));
			Assert.Equal("Invalid Code", Commands.FindPath("UI Root/" + Gate + "/PromoError").GetComponent<UILabel>().text);

			Type(Gate + "/Promo", "PROMO1");
			Tap(Gate + "/Redeem");
			WaitCalls();
			Assert.True(IsShown("UIDialog"));
			Assert.False(IsShown(Gate));
			Assert.Equal("subscribed", PlayerPrefs.GetString("LanteviaSubscribedState"));
		}

		private static string FreeLoadResult()
		{
			// The result label of the free-load screen. The tests compare it with StringConstants
			// values.
			return Commands.FindPath("UI Root/UIFreeLoadVerification_Lantevia/Result").GetComponent<UILabel>().text;
		}

		[Fact]
		public void FreeLoadCodeAtTheMainMenuIsClaimedOnceThenStartIsEnabled()
		{
			Seconds(10);
			WaitCalls();
			// The default "<CODE>" makes a missing key fail the StartsWith("FL") check.
			string code = PlayerPrefs.GetString("FreeLoadCode", "<CODE>");
			Assert.StartsWith("FL", code);
			Assert.True(IsShown("UIFreeLoadVerification_Lantevia"));
			// While the free-load screen is up, the Start button is not found at all.
			Assert.Null(Commands.FindPath("UI Root/UIMainMenu/StartGroup/Start"));

			Tap("UIFreeLoadVerification_Lantevia/Check");
			WaitCalls();
			// Before the server has seen a text for the code, Check reports no text and
			// FreeLoadClaimed stays the string "false". After MarkTexted, the first Check delivers
			// and sets "true", and a third Check reports already claimed.
			Assert.Equal(StringConstants.StringUIFreeLoadNoText, FreeLoadResult());
			Assert.Equal("false", PlayerPrefs.GetString("FreeLoadClaimed", "false"));
			server.MarkTexted(code);
			Tap("UIFreeLoadVerification_Lantevia/Check");
			WaitCalls();
			Assert.Equal(StringConstants.StringUIFreeLoadGiftDelivered1, FreeLoadResult());
			Assert.Equal("true", PlayerPrefs.GetString("FreeLoadClaimed", "false"));
			Tap("UIFreeLoadVerification_Lantevia/Check");
			WaitCalls();
			Assert.Equal(StringConstants.StringUIFreeLoadGiftClaimed1, FreeLoadResult());

			Tap("UIFreeLoadVerification_Lantevia/Close");
			Seconds(1);
			Assert.True(Commands.FindPath("UI Root/UIMainMenu/StartGroup/Start").GetComponent<UIButton>().isEnabled);
		}

		[Fact]
		public void StoppedServerShowsConnectFailedAndEnablesStart()
		{
			// A token saved by an earlier session: the code call itself fails.
			GameMgr.GetUDM().SetString("AccessToken", "T0");
			// A token saved as valid lets boot skip the token request, so the first failing call
			// is the code check.
			GameMgr.GetUDM().SetInt("AccessTokenState", (int)TorrobexPlatformMgr.AccessTokenState.AccessTokenValid);
			server.Stop();
			Seconds(10);
			WaitCalls();
			Assert.True(IsShown("UIConnectFailDismissable"));
			Assert.True(IsShown("UIHeartbeatFailed"));
			Assert.False(IsShown("UIFreeLoadVerification_Lantevia"));
			// The failure still enables Start and does not show the free-load screen.
			Assert.True(Commands.FindPath("UI Root/UIMainMenu/StartGroup/Start").GetComponent<UIButton>().isEnabled);

			// Checking a code now leaves the failure on screen.
			GameMgr.Instance.GetUIMgr().ShowUI("UIFreeLoadVerification_Lantevia");
			Seconds(1);
			Tap("UIFreeLoadVerification_Lantevia/Check");
			WaitCalls();
			Assert.True(IsShown("UIHeartbeatFailed"));
			Assert.False(Platform().callSucceded());
		}

		[Fact]
		public void HeartbeatRunsWhileOnAndItsFailurePausesWithTheFailedScreen()
		{
			Seconds(10);
			WaitCalls();
			// Heartbeats are set to every second, so Until sees the failure screen soon after the
			// server stops.
			Platform().heartbeatFrequencyInSeconds = 1;
			Platform().startHeartbeat(true);
			server.Stop();
			Until(delegate { return IsShown("UIHeartbeatFailed"); });
		}

		[Fact]
		public void MysteryBoxIsGatedBySubscriptionAndShowsTheServersPrize()
		{
			// The prize's picture is downloaded from the server once the session is up.
			server.AddPrize("PRIZE01");
			string picture = Path.Combine(Application.persistentDataPath, "prizes", "PRIZE01.png");
			// The picture is deleted first, so File.Exists after OpenGate proves it was downloaded
			// when the session came up.
			File.Delete(picture);
			OpenGate(Globe, true);
			Assert.True(File.Exists(picture));
			Tap(Gate + "/Close");
			StartRun(0);
			Tap("UIRunLoadout/Play");
			// The flag is set while unsubscribed. When the run ends in the heartbeat failure
			// screen, no box is shown.
			GameMgr.GetUDM().SetBool(PrefsTypes.RunGotMysteryBox, true);
			Until(delegate { return IsShown("UIHeartbeatFailed"); });
			WaitCalls();
			Assert.False(IsShown("UIMysteryBox"));

			// Subscribed, the player reconnects and gets the box, with the server's prize.
			server.MarkSubscribed(Globe);
			// With the subscription now on the server, Reconnect brings the run back and the box
			// appears.
			Tap("UIHeartbeatFailed/Reconnect");
			Until(delegate { return IsShown("UIMysteryBox"); });
			WaitCalls();
			Tap("UIMysteryBox/Closed/Box");
			Seconds(1);
			Assert.Equal("You just won a special prize!", Commands.FindPath("UI Root/UIMysteryBox/Opened/Prize").GetComponent<UILabel>().text);
			Assert.NotNull(Commands.FindPath("UI Root/UIMysteryBox/Opened/RewardPicture").GetComponent<UITexture>().mainTexture);
		}

		[Fact]
		public void FinishedRunIsSavedOnTheServerAndKeptAtTheNextStart()
		{
			OpenGate(Globe, true);
			server.MarkSubscribed(Globe);
			Tap(Gate + "/Subscribe");
			WaitCalls();
			StartRun(0);
			Tap("UIRunLoadout/Play");
			Until(delegate { return IsShown("UIRevive"); });
			// A half-second pause comes before Skip; tapping at once is not tried here.
			Seconds(0.5f);
			Tap("UIRevive/Skip");
			WaitCalls();
			Assert.Equal(6f, Commands.FindPath("UI Root/UIRunSummary/RunSummaryWindow").transform.localPosition.x);
			int coins = GameMgr.GetUDM().GetInt(PrefsTypes.TotalCoins, 0);
			// The coins must be above zero, so the equality after the restart is a real check and
			// not 0 == 0.
			Assert.True(coins > 0);

			// The next start's sync loads the server's copy.
			PlayerPrefs.Save();
			World.Build(prefsPath, server.GetUrl());
			Seconds(10);
			WaitCalls();
			Assert.Equal(coins, GameMgr.GetUDM().GetInt(PrefsTypes.TotalCoins, 0));
		}

		[Fact]
		public void ARestartedServerCostsOneReconnect()
		{
			Seconds(10);
			WaitCalls();
			// The port is taken from the old URL, so the new server answers at the address the
			// game already uses but without the old session.
			int port = new Uri(server.GetUrl()).Port;
			server.Stop();
			server = NewServer(port);
			Tap("UIFreeLoadVerification_Lantevia/Check");
			WaitCalls();
			// The first check after the restart fails and shows the heartbeat failure. Reconnect
			// then makes the next check reach the server, which answers code incorrect.
			Assert.True(IsShown("UIHeartbeatFailed"));

			Tap("UIHeartbeatFailed/Reconnect");
			WaitCalls();
			Assert.False(IsShown("UIHeartbeatFailed"));
			Tap("UIFreeLoadVerification_Lantevia/Check");
			WaitCalls();
			Assert.False(IsShown("UIHeartbeatFailed"));
			Assert.Equal(StringConstants.StringUIFreeLoadCodeIncorrect, FreeLoadResult());
		}

		[Fact]
		public void SavedGameSyncsAwardsGemsOnceAndComesBackOnRegistration()
		{
			OpenGate(Globe, true);
			server.MarkSubscribed(Globe);
			Tap(Gate + "/Subscribe");
			WaitCalls();
			int gems = GameMgr.GetUDM().GetInt(PrefsTypes.TotalGems, 0);
			// Seven gems are awarded on the server; the game's own sync must pull them in.
			server.AwardGems(Globe, 7);
			Platform().SyncPlayerData();
			WaitCalls();
			Assert.True(IsShown("UIGemReward"));
			Assert.Equal(gems + 7, GameMgr.GetUDM().GetInt(PrefsTypes.TotalGems, 0));
			// A second sync must not pay the same award again: the total stays at gems + 7.
			Platform().SyncPlayerData();
			WaitCalls();
			Assert.Equal(gems + 7, GameMgr.GetUDM().GetInt(PrefsTypes.TotalGems, 0));

			// A new device: registering the number brings the saved game back.
			World.Build(prefsPath + ".2", server.GetUrl());
			// Registering without verify on a fresh prefs file is enough to restore the saved
			// total of gems + 7.
			OpenGate(Globe, false);
			Assert.Equal(gems + 7, GameMgr.GetUDM().GetInt(PrefsTypes.TotalGems, 0));
			File.Delete(prefsPath + ".2");
		}
	}
}
